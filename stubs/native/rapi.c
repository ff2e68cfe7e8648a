/* Stand-in for rapi.dll, ActiveSync's remote API to a docked Pocket PC. The device is a stand-in
   too: the environment variable TORTAVO_DEVICE_REGISTRY names a file that lists the device's
   registry keys, one key path per line. Without it no device is docked and CeRapiInitEx fails.
   Strings arrive as UTF-16. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define E_FAIL 0x80004005u
#define ERROR_FILE_NOT_FOUND 2u

typedef struct { uint32_t cbSize, heRapiInit, hrRapiInit; } RAPIINIT;

uint32_t CeRapiInitEx(RAPIINIT *init)
{
    const char *file = getenv("TORTAVO_DEVICE_REGISTRY");
    if (!file || !*file) return E_FAIL;
    init->heRapiInit = 1; /* an event that is already set */
    init->hrRapiInit = 0;
    return 0;
}

int CeRapiUninit(void) { return 0; }

static void trim(char *s)
{
    size_t n = strlen(s);
    while (n && (s[n - 1] == '\n' || s[n - 1] == '\r' || s[n - 1] == ' ' || s[n - 1] == '\\')) s[--n] = 0;
}

/* Opens a key of the docked device's registry: 0 when the key is listed. */
uint32_t CeRegOpenKeyEx(uint32_t hkey, const uint16_t *subKey, int options, int sam, uint32_t *result)
{
    char want[1024], line[1024];
    size_t i = 0;
    for (; subKey && subKey[i] && i < sizeof want - 1; i++) want[i] = subKey[i] < 128 ? (char)subKey[i] : '?';
    want[i] = 0;
    trim(want);
    const char *name = getenv("TORTAVO_DEVICE_REGISTRY");
    FILE *f = name ? fopen(name, "r") : NULL;
    if (!f) return ERROR_FILE_NOT_FOUND;
    uint32_t status = ERROR_FILE_NOT_FOUND;
    while (fgets(line, sizeof line, f)) {
        trim(line);
        if (strcasecmp(line, want) == 0) { status = 0; *result = 1; break; }
    }
    fclose(f);
    return status;
}

int CeRegCloseKey(uint32_t hkey) { return 0; }
