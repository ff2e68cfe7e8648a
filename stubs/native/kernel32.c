/* Stand-in for the two kernel32.dll calls SyvoZo makes: both report success. */
#include <stdint.h>

uint32_t WaitForSingleObject(uint32_t handle, int milliseconds) { return 0; }
int SetProcessWorkingSetSize(void *process, int minimum, int maximum) { return 1; }
