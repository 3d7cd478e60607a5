/* Stand-in for SerialCommDll.dll, the tag reader library that 002_PortalPluginsManager loads from
 * its mde plugin folder (PluginHelpers.readTagFromMDE / configureMDE).
 * The tag in front of the reader is the file tag in the reader's folder $PORTAL_DEVICES/mde/
 * (else "devices" beside this library or beside its folder): one tag per line, "<type> <hex code>",
 * type being the card type number the program uses (14 = a 13.56 MHz tag, any other = a low
 * frequency tag). readTagFromMDE answers "LFtype:LFnumber;HFtype:HFnumber" with the decimal value
 * of the first tag of each kind, "0:0" for a kind not present. configureMDE configures the reader
 * when it is plugged in: it writes the configuration applied to the file configured there. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <libgen.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define HIGH_FREQUENCY_TYPE 14

static char reply[128];

static int is_dir(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

/* The reader's folder: $PORTAL_DEVICES/mde, else devices/mde beside this library or its folder. */
static void reader_folder(char *out, size_t size)
{
    const char *devices = getenv("PORTAL_DEVICES");
    Dl_info info;
    char self[4096];

    if (devices != NULL && devices[0] != 0) {
        snprintf(out, size, "%s/mde", devices);
        return;
    }
    if (dladdr((void *)reader_folder, &info) && info.dli_fname != NULL) {
        snprintf(self, sizeof self, "%s", info.dli_fname);
        snprintf(out, size, "%s/devices/mde", dirname(self));
        if (!is_dir(out)) {
            snprintf(self, sizeof self, "%s", info.dli_fname);
            snprintf(out, size, "%s/../devices/mde", dirname(self));
        }
        return;
    }
    snprintf(out, size, "devices/mde");
}

const char *readTagFromMDE(void)
{
    char folder[4096], path[4200], line[256], code[64];
    char lf[48] = "0:0", hf[48] = "0:0";
    int type;
    FILE *f;

    reader_folder(folder, sizeof folder);
    snprintf(path, sizeof path, "%s/tag", folder);
    if ((f = fopen(path, "r")) != NULL) {
        while (fgets(line, sizeof line, f) != NULL) {
            char *end;
            unsigned long long number;
            size_t n;

            if (sscanf(line, "%d %63s", &type, code) != 2 || type <= 0)
                continue;
            /* A code longer than 64 bits keeps its last 16 hex digits. */
            n = strlen(code);
            number = strtoull(n > 16 ? code + n - 16 : code, &end, 16);
            if (*end != 0 || number == 0)
                continue;
            if (type == HIGH_FREQUENCY_TYPE && strcmp(hf, "0:0") == 0)
                snprintf(hf, sizeof hf, "%d:%llu", type, number);
            else if (type != HIGH_FREQUENCY_TYPE && strcmp(lf, "0:0") == 0)
                snprintf(lf, sizeof lf, "%d:%llu", type, number);
        }
        fclose(f);
    }
    snprintf(reply, sizeof reply, "%s;%s", lf, hf);
    return reply;
}

void configureMDE(void)
{
    char folder[4096], path[4200], when[32];
    time_t now = time(NULL);
    FILE *f;

    reader_folder(folder, sizeof folder);
    if (!is_dir(folder))
        return;
    snprintf(path, sizeof path, "%s/configured", folder);
    if ((f = fopen(path, "w")) == NULL)
        return;
    strftime(when, sizeof when, "%Y-%m-%d %H:%M:%S", localtime(&now));
    fprintf(f, "%s\nreports low and high frequency tags as LFtype:LFnumber;HFtype:HFnumber\n", when);
    fclose(f);
}
