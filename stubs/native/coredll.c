/* Stand-in for coredll.dll, the Pocket PC system library: the calls Tortavo ToGo makes.
   Strings arrive as UTF-8. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <limits.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <stdio.h>
#include <strings.h>
#include <sys/statvfs.h>
#include <sys/wait.h>
#include <unistd.h>

static void slashes(char *s) { for (; *s; s++) if (*s == '\\') *s = '/'; }

/* Free and total bytes of the file system that holds the folder; 0 when it does not exist. */
int GetDiskFreeSpaceEx(const char *path, unsigned long long *freeToCaller, unsigned long long *total,
                       unsigned long long *totalFree)
{
    char *p = strdup(path ? path : "");
    struct statvfs st;
    slashes(p);
    int ok = statvfs(p, &st) == 0;
    free(p);
    if (!ok) return 0;
    *freeToCaller = (unsigned long long)st.f_bavail * st.f_frsize;
    *total = (unsigned long long)st.f_blocks * st.f_frsize;
    *totalFree = (unsigned long long)st.f_bfree * st.f_frsize;
    return 1;
}

/* Finds the program beside this library (which ships beside the exe), else on PATH. */
static int find(const char *name, char *out)
{
    Dl_info info;
    if (strchr(name, '/')) { strncpy(out, name, PATH_MAX - 1); return access(out, F_OK) == 0; }
    if (dladdr((void *)find, &info) && info.dli_fname) {
        strncpy(out, info.dli_fname, PATH_MAX - 1);
        char *cut = strrchr(out, '/');
        if (cut) { strcpy(cut + 1, name); if (access(out, F_OK) == 0) return 1; }
    }
    const char *env = getenv("PATH");
    char *paths = strdup(env ? env : ""), *save = NULL;
    for (char *dir = strtok_r(paths, ":", &save); dir; dir = strtok_r(NULL, ":", &save)) {
        snprintf(out, PATH_MAX, "%s/%s", dir, name);
        if (access(out, F_OK) == 0) { free(paths); return 1; }
    }
    free(paths);
    return 0;
}

/* Starts the named program with the command line as its one argument; a managed .exe runs
   under mono. Returns non-zero when it started. */
intptr_t CreateProcess(const char *imageName, const char *cmdLine, void *pa, void *ta, int inherit,
                       int flags, void *env, void *dir, void *si, void *pi)
{
    char path[PATH_MAX];
    char *image = strdup(imageName ? imageName : "");
    slashes(image);
    int found = find(image, path);
    free(image);
    if (!found) return 0;
    size_t n = strlen(path);
    int managed = n > 4 && strcasecmp(path + n - 4, ".exe") == 0;
    int pipefd[2];
    if (pipe(pipefd) != 0) return 0;
    pid_t child = fork();
    if (child < 0) return 0;
    if (child == 0) {
        close(pipefd[0]);
        if (fork() == 0) {
            setsid();
            if (managed) execlp("mono", "mono", path, cmdLine ? cmdLine : "", (char *)NULL);
            else execl(path, path, cmdLine ? cmdLine : "", (char *)NULL);
            char failed = 1;
            write(pipefd[1], &failed, 1);
            _exit(127);
        }
        _exit(0);
    }
    close(pipefd[1]);
    waitpid(child, NULL, 0);
    char failed = 0;
    int got = read(pipefd[0], &failed, 1);
    close(pipefd[0]);
    return got == 1 ? 0 : 1;
}

/* The started program has no handle here to close. */
int CloseHandle(void *handle) { return 1; }

/* The list view's gradient style and mouse capture have no meaning here. */
int SendMessage(void *hWnd, unsigned int msg, int wParam, int lParam) { return 0; }
void *GetCapture(void) { return NULL; }
