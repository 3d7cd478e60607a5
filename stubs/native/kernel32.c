/* Stand-in for the two Windows kernel32.dll calls of 002_PortalPluginsManager's DLLImportHelper:
 * SetDllDirectory names the folder where LoadLibrary looks for a library, and LoadLibrary loads
 * the named file from there. Paths arrive as UTF-16 (CharSet.Unicode), possibly with Windows
 * backslashes. A failure sets the last error that Marshal.GetLastWin32Error reads (errno here). */
#include <dirent.h>
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>

#define ERROR_FILE_NOT_FOUND 2
#define ERROR_MOD_NOT_FOUND 126

static char dll_directory[4096];

/* UTF-16 to a Unix path: ASCII only, '\' becomes '/'. */
static void to_path(const uint16_t *s, char *out, size_t size)
{
    size_t i = 0;
    for (; s[i] && i + 1 < size; i++)
        out[i] = s[i] == '\\' ? '/' : (char)s[i];
    out[i] = 0;
}

int SetDllDirectory(const uint16_t *lpPathName)
{
    char path[4096];
    struct stat st;

    if (lpPathName == NULL) {
        dll_directory[0] = 0;
        return 1;
    }
    to_path(lpPathName, path, sizeof path);
    if (stat(path, &st) != 0 || !S_ISDIR(st.st_mode)) {
        errno = ERROR_FILE_NOT_FOUND;
        return 0;
    }
    snprintf(dll_directory, sizeof dll_directory, "%s", path);
    return 1;
}

/* The file of that name in the DLL directory, compared without case as Windows does. */
static int find_in_directory(const char *name, char *found, size_t size)
{
    DIR *dir;
    struct dirent *e;
    int ok = 0;

    if (dll_directory[0] == 0 || (dir = opendir(dll_directory)) == NULL)
        return 0;
    while (!ok && (e = readdir(dir)) != NULL) {
        if (strcasecmp(e->d_name, name) == 0) {
            snprintf(found, size, "%s/%s", dll_directory, e->d_name);
            ok = 1;
        }
    }
    closedir(dir);
    return ok;
}

void *LoadLibrary(const uint16_t *lpFileName)
{
    char name[4096], file[8192];
    void *handle;

    to_path(lpFileName, name, sizeof name);
    if (strchr(name, '/') != NULL)
        snprintf(file, sizeof file, "%s", name);
    else if (!find_in_directory(name, file, sizeof file)) {
        errno = ERROR_MOD_NOT_FOUND;
        return NULL;
    }
    handle = dlopen(file, RTLD_NOW);
    if (handle == NULL) {
        errno = ERROR_MOD_NOT_FOUND;
        return NULL;
    }
    return handle;
}
