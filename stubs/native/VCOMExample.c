/* Stand-in for the fingerprint sensor's native library VCOMExample.dll, as 003_VCOMWrapper imports it
 * (cdecl, 003's struct layouts) and 004_VCOMBiometrics calls it: the 25 functions 004 uses.
 *
 * One sensor is plugged in while the folder $PORTAL_DEVICES/allavan/ exists (<this library's
 * folder>/devices/allavan/ when PORTAL_DEVICES is unset). A finger on the sensor is a binary PGM
 * image (P5, 8-bit grey, any size) in that folder; it is scaled to the sensor's 352x544 frame.
 * With several images, each capture takes the next one in name order (a different finger on each
 * touch), starting again with the first at V100_Open. An optional file "serial" holds the serial
 * number. An armed acquisition reports the finger's position, then processing, then done; with no
 * image it times out after the command's TimeOut seconds.
 * The template is the frame's ridge contrast on a 32x48 grid; V100_Match scores two templates by
 * their correlation (65535 for the same image, near 0 for unrelated ones). The ID databases live
 * in memory for as long as the process runs. */
#define _GNU_SOURCE
#include <dirent.h>
#include <dlfcn.h>
#include <libgen.h>
#include <math.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

/* V100_GENERAL_ERROR_CODES */
enum { GEN_OK = 0, GEN_ERROR_PARAMETER = 134, GEN_NOT_SUPPORTED = 135, GEN_ERROR_TIMEOUT = 137,
       GEN_ERROR_RECORD_NOT_FOUND = 147, GEN_ERROR_APP_BUSY = 152, GEN_ERROR_DB_DOESNOT_EXIST = 156,
       GEN_ERROR_DEVICE_NOT_FOUND = 162, GEN_ERROR_DATA_UNAVAILABLE = 168, GEN_ERROR_CAPTURE_CANCELLED = 170 };
/* V100_ACQ_STATUS_TYPE */
enum { ACQ_DONE = 0, ACQ_PROCESSING = 1, ACQ_TIMEOUT = 3, ACQ_NO_FINGER_PRESENT = 4,
       ACQ_FINGER_POSITION_OK = 9, ACQ_CANCELLED_BY_USER = 10, ACQ_NOOP = 99 };
/* V100_OP_MODE, V100_OP_ERROR, V100_TRIGGER_MODE, V100_IMAGE_TYPE, V100_COMMAND_SET, sensor type */
enum { NO_OP = 0, OP_IN_PROGRESS = 1, OP_COMPLETE = 3 };
enum { STATUS_OK = 0, ERROR_ID_DB_EXISTS = 17, ERROR_ID_USER_EXISTS = 18, STATUS_ID_MATCH = 20,
       STATUS_ID_NO_MATCH = 21, ERROR_ID_DB_FULL = 26, ERROR_ID_DB_DOESNT_EXIST = 27,
       ERROR_CAPTURE_TIMEOUT = 48, ERROR_CAPTURE_CANCELLED = 50 };
enum { TRIGGER_OFF = 0, CANCEL_VERIFICATION = 153 };
enum { IMAGE_NATIVE_1 = 1, IMAGE_COMPOSITE = 13 };
enum { CMD_CAPTURE = 0, CMD_ID_CREATE_DB = 112, CMD_ID_SET_WORKING_DB = 113, CMD_ID_ENROLL_USER_RECORD = 118,
       CMD_ID_DELETE_DB = 120, CMD_ID_IDENTIFY = 121, CMD_ID_GET_DB_METRICS = 122, CMD_ID_DELETE_USER_RECORD = 124 };
#define SENSOR_TYPE 3          /* entry 3 of 003's _V100_SENSOR_TYPE: a sensor whose preview frames are Bayer */

#define CX 352                 /* composite frame, portrait */
#define CY 544
#define NX CY                  /* native frame: the composite transposed, as the preview turns it back */
#define NY CX
#define GX 32                  /* template grid */
#define GY 48
#define TPL_SIZE (4 + GX * GY)
#define MATCH_THRESHOLD 30000  /* an identify match, as 004's enrolment uses it */
#define MAX_GROUPS 16
#define MAX_RECORDS 256

typedef struct { uint32_t DeviceNumber; void *hRead, *hWrite; uint32_t nCOMIndex, nBaudRate; void *hInstance; } TRANSPORT;
typedef struct {
    uint16_t Vendor_Id, Product_Id, Device_Serial_Number, Hardware_Rev, Firmware_Rev, Spoof_Rev, PreProc_Rev,
             Feature_Extractor_Rev, Matcher_Rev, ID_Rev, Imager_Chip_Version, Number_Image_Planes,
             Native_Image_Size_X, Native_Image_Size_Y, Native_DPI, Composite_Image_Size_X, Composite_Image_Size_Y,
             Composite_DPI, Image_Format, misc[18], Phy_Interface_Available, PreProc_Available,
             Feature_Extract_Available, Template_Match_Available, Template_Format_Available, Template_ID_Available,
             Presence_Detect_Available, FW_Flash_Available, Spoof_Available, Struct_Size;
    uint32_t buffers[5];
    uint16_t Device_Serial_Number_Ex, MfgStateFlag, reserved[4];
} CONFIG;
typedef struct { uint16_t Trigger_Delay, TimeOut, rest[30]; } COMMAND;
typedef struct { int32_t eMacroCommand, nMode; uint32_t nParameter; int32_t eAcqStatus; } OP_STATUS;
typedef struct { uint32_t nGroupID, nUsers, nFingersPerUser, nInstancesPerFinger, nFlags, reserved[3]; } DB_INIT;
typedef struct { uint32_t nGroupID, nMaxUsers, nFingersPerUser, nInstancesPerFinger; int32_t nFlags,
                 nCurEnrolledUserFingers, nCurEnrolledUsers; } DB_METRICS;
typedef struct { uint32_t nGroupID; char szUserID[32]; uint32_t nFinger, nInstances; } USER_RECORD;
typedef struct { int32_t eLastStatus; char szUserID[32]; uint32_t nFinger; int32_t nIDScore, nM1Score, nM2Score,
                 nSpoofScore, nIDTime, nC1Time, nC2Time; } ID_RESULT;
typedef struct { unsigned char p378Template[2048]; } TEMPLATE_INSTANCE;
_Static_assert(sizeof(TRANSPORT) == 40 && sizeof(CONFIG) == 128 && sizeof(COMMAND) == 64 && sizeof(OP_STATUS) == 16
               && sizeof(DB_METRICS) == 28 && sizeof(USER_RECORD) == 44 && sizeof(ID_RESULT) == 68
               && __builtin_offsetof(CONFIG, PreProc_Available) == 76 && __builtin_offsetof(CONFIG, Struct_Size) == 92,
               "003's struct layouts");

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static COMMAND command = { 0, 10, { 0 } };
static int armed, polls, acq = ACQ_NOOP, captures;
static struct timespec armed_at;
static unsigned char composite[CX * CY], template[TPL_SIZE];
static int captured;
static OP_STATUS op = { 0, NO_OP, 0, ACQ_NOOP };
static int op_acquires;                 /* the operation in progress waits for a finger */
static USER_RECORD op_record;
static ID_RESULT result;
static DB_METRICS groups[MAX_GROUPS];
static int ngroups;
static uint32_t working_group;
static struct { USER_RECORD r; unsigned char t[TPL_SIZE]; } records[MAX_RECORDS];
static int nrecords;

/* ---- the device folder and the finger images ---- */

static void device_dir(char *out, size_t size)
{
    const char *env = getenv("PORTAL_DEVICES");
    Dl_info info;
    char self[4096];

    if (env && *env)
        snprintf(out, size, "%s/allavan", env);
    else if (dladdr((void *)device_dir, &info) && info.dli_fname) {
        snprintf(self, sizeof self, "%s", info.dli_fname);
        snprintf(out, size, "%s/devices/allavan", dirname(self));
    } else
        snprintf(out, size, "devices/allavan");
}

static int plugged_in(void)
{
    char dir[4096];
    struct stat st;
    device_dir(dir, sizeof dir);
    return stat(dir, &st) == 0 && S_ISDIR(st.st_mode);
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

/* The n-th finger image (counting round the images in name order) read and scaled into a
 * composite frame; 0 when there is none or it is not a whole 8-bit P5 PGM. */
static int finger_image(int n, unsigned char *frame)
{
    char dir[4096], path[8192], *names[256];
    int count = 0, ok = 0, w, h, maxval, x, y, i;
    DIR *d;
    struct dirent *e;
    FILE *f;
    unsigned char *pixels;

    device_dir(dir, sizeof dir);
    if ((d = opendir(dir)) == NULL)
        return 0;
    while ((e = readdir(d)) != NULL && count < 256) {
        size_t len = strlen(e->d_name);
        if (len > 4 && strcmp(e->d_name + len - 4, ".pgm") == 0)
            names[count++] = strdup(e->d_name);
    }
    closedir(d);
    if (count == 0)
        return 0;
    qsort(names, count, sizeof names[0], by_name);
    snprintf(path, sizeof path, "%s/%s", dir, names[n % count]);
    for (i = 0; i < count; i++)
        free(names[i]);

    if ((f = fopen(path, "rb")) == NULL)
        return 0;
    if (fscanf(f, "P5 %d %d %d", &w, &h, &maxval) == 3 && w > 0 && h > 0 && maxval > 0 && maxval < 256
        && fgetc(f) != EOF && (pixels = malloc((size_t)w * h)) != NULL) {
        if (fread(pixels, 1, (size_t)w * h, f) == (size_t)w * h) {
            for (y = 0; y < CY; y++)
                for (x = 0; x < CX; x++)
                    frame[y * CX + x] = pixels[(size_t)(y * h / CY) * w + x * w / CX] * 255 / maxval;
            ok = 1;
        }
        free(pixels);
    }
    fclose(f);
    return ok;
}

/* ---- templates ---- */

/* Block means on the grid, less the mean of their 3x3 neighbourhood (the ridge contrast, free of
 * the finger's outline), normalised to signed bytes. */
static void make_template(const unsigned char *frame, unsigned char *t)
{
    static double m[GY][GX], f[GY * GX];
    double mean = 0, var = 0;
    int gx, gy, x, y, i;

    for (gy = 0; gy < GY; gy++)
        for (gx = 0; gx < GX; gx++) {
            double s = 0;
            int n = 0;
            for (y = gy * CY / GY; y < (gy + 1) * CY / GY; y++)
                for (x = gx * CX / GX; x < (gx + 1) * CX / GX; x++, n++)
                    s += frame[y * CX + x];
            m[gy][gx] = s / n;
        }
    for (gy = 0; gy < GY; gy++)
        for (gx = 0; gx < GX; gx++) {
            double s = 0;
            int n = 0;
            for (y = gy - 1; y <= gy + 1; y++)
                for (x = gx - 1; x <= gx + 1; x++)
                    if (y >= 0 && y < GY && x >= 0 && x < GX) {
                        s += m[y][x];
                        n++;
                    }
            f[gy * GX + gx] = m[gy][gx] - s / n;
            mean += f[gy * GX + gx];
        }
    mean /= GX * GY;
    for (i = 0; i < GX * GY; i++)
        var += (f[i] - mean) * (f[i] - mean);
    var /= GX * GY;
    t[0] = 'F'; t[1] = 'T'; t[2] = GX; t[3] = GY;
    for (i = 0; i < GX * GY; i++) {
        double v = var > 0 ? (f[i] - mean) / sqrt(var) * 32 : 0;
        t[4 + i] = (unsigned char)(signed char)(v > 127 ? 127 : v < -127 ? -127 : lround(v));
    }
}

static uint32_t score(const unsigned char *a, uint32_t na, const unsigned char *b, uint32_t nb)
{
    double ab = 0, aa = 0, bb = 0;
    int i;

    if (!a || !b || na < TPL_SIZE || nb < TPL_SIZE || memcmp(a, b, 4) != 0 || a[0] != 'F' || a[1] != 'T')
        return 0;
    for (i = 4; i < TPL_SIZE; i++) {
        double x = (signed char)a[i], y = (signed char)b[i];
        ab += x * y; aa += x * x; bb += y * y;
    }
    return aa > 0 && bb > 0 && ab > 0 ? (uint32_t)lround(65535 * ab / sqrt(aa * bb)) : 0;
}

/* ---- acquisition (callers hold the lock) ---- */

static void arm(void)
{
    armed = 1;
    polls = 0;
    acq = ACQ_NO_FINGER_PRESENT;
    clock_gettime(CLOCK_MONOTONIC, &armed_at);
}

/* One look at the sensor while armed: a finger is positioned, processed, then captured. */
static void advance(void)
{
    static unsigned char frame[CX * CY];
    struct timespec now;

    if (!armed)
        return;
    clock_gettime(CLOCK_MONOTONIC, &now);
    if (command.TimeOut > 0 && now.tv_sec - armed_at.tv_sec + (now.tv_nsec - armed_at.tv_nsec) / 1e9 > command.TimeOut) {
        armed = 0;
        acq = ACQ_TIMEOUT;
    } else if (!finger_image(captures, frame)) {
        polls = 0;
        acq = ACQ_NO_FINGER_PRESENT;
    } else if (++polls < 3)
        acq = polls == 1 ? ACQ_FINGER_POSITION_OK : ACQ_PROCESSING;
    else {
        memcpy(composite, frame, sizeof composite);
        make_template(composite, template);
        captured = 1;
        captures++;
        armed = 0;
        acq = ACQ_DONE;
    }
}

static void complete(int macro, uint32_t error)
{
    op.eMacroCommand = macro;
    op.nMode = OP_COMPLETE;
    op.nParameter = error;
    op_acquires = 0;
}

static DB_METRICS *group(uint32_t id)
{
    int i;
    for (i = 0; i < ngroups; i++)
        if (groups[i].nGroupID == id)
            return &groups[i];
    return NULL;
}

/* The enrolment or identification waiting for this capture. */
static void finish_operation(void)
{
    int i, best = -1;
    uint32_t s, best_score = 0;
    DB_METRICS *g = group(op_record.nGroupID);

    if (op.eMacroCommand == CMD_ID_ENROLL_USER_RECORD) {
        if (!g) {
            complete(op.eMacroCommand, ERROR_ID_DB_DOESNT_EXIST);
            return;
        }
        for (i = 0; i < nrecords; i++)
            if (records[i].r.nGroupID == g->nGroupID && records[i].r.nFinger == op_record.nFinger
                && strncmp(records[i].r.szUserID, op_record.szUserID, 32) == 0) {
                complete(op.eMacroCommand, ERROR_ID_USER_EXISTS);
                return;
            }
        if (nrecords == MAX_RECORDS || (uint32_t)g->nCurEnrolledUserFingers >= g->nMaxUsers * g->nFingersPerUser) {
            complete(op.eMacroCommand, ERROR_ID_DB_FULL);
            return;
        }
        records[nrecords].r = op_record;
        memcpy(records[nrecords++].t, template, TPL_SIZE);
        complete(op.eMacroCommand, STATUS_OK);
    } else if (op.eMacroCommand == CMD_ID_IDENTIFY) {
        for (i = 0; i < nrecords; i++)
            if (records[i].r.nGroupID == working_group
                && (s = score(template, TPL_SIZE, records[i].t, TPL_SIZE)) > best_score) {
                best_score = s;
                best = i;
            }
        memset(&result, 0, sizeof result);
        result.nIDScore = (int32_t)best_score;
        if (best >= 0 && best_score >= MATCH_THRESHOLD) {
            result.eLastStatus = STATUS_ID_MATCH;
            memcpy(result.szUserID, records[best].r.szUserID, 32);
            result.nFinger = records[best].r.nFinger;
            complete(op.eMacroCommand, STATUS_OK);
        } else {
            result.eLastStatus = STATUS_ID_NO_MATCH;
            complete(op.eMacroCommand, STATUS_ID_NO_MATCH);
        }
    } else
        complete(op.eMacroCommand, STATUS_OK);
}

static int start_operation(int macro)
{
    if (op.nMode == OP_IN_PROGRESS)
        return GEN_ERROR_APP_BUSY;
    op.eMacroCommand = macro;
    op.nMode = OP_IN_PROGRESS;
    op.eAcqStatus = ACQ_NO_FINGER_PRESENT;
    op_acquires = 1;
    arm();
    return GEN_OK;
}

/* ---- connection and configuration ---- */

int V100_Get_Num_USB_Devices(int32_t *n)
{
    *n = plugged_in() ? 1 : 0;
    return GEN_OK;
}

int V100_Open(TRANSPORT *dev)
{
    if (!plugged_in() || dev->DeviceNumber != 0)
        return GEN_ERROR_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    captures = 0;
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_Get_Config(TRANSPORT *dev, CONFIG *c)
{
    char path[4096];
    FILE *f;
    unsigned serial = 0;

    if (!plugged_in())
        return GEN_ERROR_DEVICE_NOT_FOUND;
    device_dir(path, sizeof path - 8);
    strcat(path, "/serial");
    if ((f = fopen(path, "r")) != NULL) {
        if (fscanf(f, "%u", &serial) != 1)
            serial = 0;
        fclose(f);
    }
    memset(c, 0, sizeof *c);
    c->Device_Serial_Number = (uint16_t)serial;
    c->ID_Rev = 1;
    c->Native_Image_Size_X = NX;
    c->Native_Image_Size_Y = NY;
    c->Composite_Image_Size_X = CX;
    c->Composite_Image_Size_Y = CY;
    c->PreProc_Available = 1;
    return GEN_OK;
}

int V100_Get_Sensor_Type(TRANSPORT *dev, int32_t *type)
{
    *type = SENSOR_TYPE;
    return plugged_in() ? GEN_OK : GEN_ERROR_DEVICE_NOT_FOUND;
}

int V100_Get_Cmd(TRANSPORT *dev, COMMAND *cmd)
{
    pthread_mutex_lock(&lock);
    *cmd = command;
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_Set_Cmd(TRANSPORT *dev, COMMAND *cmd)
{
    pthread_mutex_lock(&lock);
    command = *cmd;
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

/* ---- acquisition, images, templates ---- */

int V100_Arm_Trigger(TRANSPORT *dev, int mode)
{
    if (!plugged_in())
        return GEN_ERROR_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    if (mode == CANCEL_VERIFICATION || mode == TRIGGER_OFF) {
        if (armed)
            acq = ACQ_CANCELLED_BY_USER;
        armed = 0;
        if (op.nMode == OP_IN_PROGRESS && op_acquires)
            complete(op.eMacroCommand, ERROR_CAPTURE_CANCELLED);
    } else
        arm();
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_Get_Acq_Status(TRANSPORT *dev, int32_t *status)
{
    if (!plugged_in())
        return GEN_ERROR_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    advance();
    *status = acq;
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

/* The native frame (the preview): the finger being captured, else the last capture, else an
 * empty (white) sensor; stored transposed. The composite type gives the last capture. */
int V100_Get_Image(TRANSPORT *dev, int type, unsigned char *image, uint32_t *size)
{
    static unsigned char frame[CX * CY];
    int x, y;

    if (type != IMAGE_NATIVE_1 && type != IMAGE_COMPOSITE)
        return GEN_NOT_SUPPORTED;
    pthread_mutex_lock(&lock);
    if (!(armed && finger_image(captures, frame))) {
        if (captured)
            memcpy(frame, composite, sizeof frame);
        else
            memset(frame, 255, sizeof frame);
    }
    if (type == IMAGE_COMPOSITE)
        memcpy(image, frame, sizeof frame);
    else
        for (y = 0; y < NY; y++)
            for (x = 0; x < NX; x++)
                image[y * NX + x] = frame[x * CX + y];
    pthread_mutex_unlock(&lock);
    *size = CX * CY;
    return GEN_OK;
}

int V100_Get_Composite_Image(TRANSPORT *dev, unsigned char *image, int32_t *spoof, uint32_t *size)
{
    int ok;
    pthread_mutex_lock(&lock);
    if ((ok = captured))
        memcpy(image, composite, sizeof composite);
    pthread_mutex_unlock(&lock);
    *spoof = 0;
    *size = ok ? CX * CY : 0;
    return ok ? GEN_OK : GEN_ERROR_DATA_UNAVAILABLE;
}

int V100_Get_Template(TRANSPORT *dev, unsigned char *tpl, uint32_t *size)
{
    int ok;
    pthread_mutex_lock(&lock);
    if ((ok = captured))
        memcpy(tpl, template, TPL_SIZE);
    pthread_mutex_unlock(&lock);
    *size = ok ? TPL_SIZE : 0;
    return ok ? GEN_OK : GEN_ERROR_DATA_UNAVAILABLE;
}

int V100_Match(TRANSPORT *dev, unsigned char *probe, uint32_t nprobe, unsigned char *gallery, uint32_t ngallery, uint32_t *match)
{
    *match = score(probe, nprobe, gallery, ngallery);
    return GEN_OK;
}

/* A whole capture in one call: waits for the finger (or the timeout), then hands over the
 * composite image and the template. */
int V100_Capture(TRANSPORT *dev, unsigned char *image, uint32_t *width, uint32_t *height, unsigned char *tpl,
                 uint32_t *tpl_size, int32_t *spoof, int get_composite, int get_template)
{
    int status;

    if (!plugged_in())
        return GEN_ERROR_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    arm();
    while (armed) {
        advance();
        pthread_mutex_unlock(&lock);
        usleep(20000);
        pthread_mutex_lock(&lock);
    }
    status = acq;
    if (status == ACQ_DONE) {
        if (get_composite) {
            memcpy(image, composite, sizeof composite);
            *width = CX;
            *height = CY;
        }
        if (get_template) {
            memcpy(tpl, template, TPL_SIZE);
            *tpl_size = TPL_SIZE;
        }
    }
    *spoof = 0;
    complete(CMD_CAPTURE, status == ACQ_DONE ? STATUS_OK : status == ACQ_TIMEOUT ? ERROR_CAPTURE_TIMEOUT : ERROR_CAPTURE_CANCELLED);
    pthread_mutex_unlock(&lock);
    return status == ACQ_DONE ? GEN_OK : status == ACQ_TIMEOUT ? GEN_ERROR_TIMEOUT : GEN_ERROR_CAPTURE_CANCELLED;
}

/* ---- operations and the ID databases ---- */

int V100_Get_OP_Status(TRANSPORT *dev, OP_STATUS *status)
{
    pthread_mutex_lock(&lock);
    if (op.nMode == OP_IN_PROGRESS && op_acquires) {
        advance();
        op.eAcqStatus = acq;
        if (acq == ACQ_DONE)
            finish_operation();
        else if (acq == ACQ_TIMEOUT)
            complete(op.eMacroCommand, ERROR_CAPTURE_TIMEOUT);
    }
    *status = op;
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_ID_Get_System_Metrics(TRANSPORT *dev, DB_METRICS **metrics, uint32_t *count)
{
    int i;
    pthread_mutex_lock(&lock);
    *metrics = calloc(ngroups + 1, sizeof **metrics);
    for (i = 0; i < ngroups; i++)
        (*metrics)[i] = groups[i];
    *count = ngroups;
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_ID_Release_System_Metrics(TRANSPORT *dev, DB_METRICS *metrics)
{
    free(metrics);
    return GEN_OK;
}

int V100_ID_Create_DB(TRANSPORT *dev, DB_INIT init)
{
    DB_METRICS *g;
    pthread_mutex_lock(&lock);
    if (group(init.nGroupID))
        complete(CMD_ID_CREATE_DB, ERROR_ID_DB_EXISTS);
    else if (ngroups == MAX_GROUPS)
        complete(CMD_ID_CREATE_DB, ERROR_ID_DB_FULL);
    else {
        g = &groups[ngroups++];
        memset(g, 0, sizeof *g);
        g->nGroupID = init.nGroupID;
        g->nMaxUsers = init.nUsers;
        g->nFingersPerUser = init.nFingersPerUser;
        g->nInstancesPerFinger = init.nInstancesPerFinger;
        g->nFlags = (int32_t)init.nFlags;
        complete(CMD_ID_CREATE_DB, STATUS_OK);
    }
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_ID_Delete_DB(TRANSPORT *dev, uint32_t id)
{
    DB_METRICS *g;
    int i, kept = 0;
    pthread_mutex_lock(&lock);
    if ((g = group(id)) == NULL)
        complete(CMD_ID_DELETE_DB, ERROR_ID_DB_DOESNT_EXIST);
    else {
        *g = groups[--ngroups];
        for (i = 0; i < nrecords; i++)
            if (records[i].r.nGroupID != id)
                records[kept++] = records[i];
        nrecords = kept;
        complete(CMD_ID_DELETE_DB, STATUS_OK);
    }
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_ID_Set_Working_DB(TRANSPORT *dev, uint32_t id)
{
    pthread_mutex_lock(&lock);
    if (group(id)) {
        working_group = id;
        complete(CMD_ID_SET_WORKING_DB, STATUS_OK);
    } else
        complete(CMD_ID_SET_WORKING_DB, ERROR_ID_DB_DOESNT_EXIST);
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}

int V100_ID_Get_DB_Metrics(TRANSPORT *dev, DB_METRICS *metrics, int32_t current)
{
    DB_METRICS *g;
    int i, j, users = 0, fingers = 0;
    pthread_mutex_lock(&lock);
    if ((g = group(current ? working_group : metrics->nGroupID)) != NULL) {
        for (i = 0; i < nrecords; i++)
            if (records[i].r.nGroupID == g->nGroupID) {
                fingers++;
                for (j = 0; j < i && !(records[j].r.nGroupID == g->nGroupID
                                       && strncmp(records[j].r.szUserID, records[i].r.szUserID, 32) == 0); j++)
                    ;
                users += j == i;
            }
        g->nCurEnrolledUserFingers = fingers;
        g->nCurEnrolledUsers = users;
        *metrics = *g;
    }
    complete(CMD_ID_GET_DB_METRICS, g ? STATUS_OK : ERROR_ID_DB_DOESNT_EXIST);
    pthread_mutex_unlock(&lock);
    return g ? GEN_OK : GEN_ERROR_DB_DOESNOT_EXIST;
}

/* The index-th record of the record's group, its template in every instance slot. */
int V100_ID_Get_User_Record(TRANSPORT *dev, int16_t index, USER_RECORD *record, TEMPLATE_INSTANCE *instances)
{
    DB_METRICS *g;
    int i, n = 0, rc = GEN_ERROR_RECORD_NOT_FOUND;
    uint32_t k;
    pthread_mutex_lock(&lock);
    g = group(record->nGroupID);
    for (i = 0; g && i < nrecords; i++)
        if (records[i].r.nGroupID == record->nGroupID && n++ == index) {
            *record = records[i].r;
            record->nInstances = g->nInstancesPerFinger;
            for (k = 0; instances && k < g->nInstancesPerFinger; k++) {
                memset(instances[k].p378Template, 0, sizeof instances[k].p378Template);
                memcpy(instances[k].p378Template, records[i].t, TPL_SIZE);
            }
            rc = GEN_OK;
            break;
        }
    pthread_mutex_unlock(&lock);
    return rc;
}

int V100_ID_Delete_User_Record(TRANSPORT *dev, USER_RECORD record, int32_t all_fingers)
{
    int i, kept = 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < nrecords; i++)
        if (!(records[i].r.nGroupID == record.nGroupID && strncmp(records[i].r.szUserID, record.szUserID, 32) == 0
              && (all_fingers || records[i].r.nFinger == record.nFinger)))
            records[kept++] = records[i];
    i = kept < nrecords;
    nrecords = kept;
    complete(CMD_ID_DELETE_USER_RECORD, STATUS_OK);
    pthread_mutex_unlock(&lock);
    return i ? GEN_OK : GEN_ERROR_RECORD_NOT_FOUND;
}

int V100_ID_Enroll_User_Record(TRANSPORT *dev, USER_RECORD record)
{
    int rc;
    if (!plugged_in())
        return GEN_ERROR_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    if (group(record.nGroupID) == NULL)
        rc = GEN_ERROR_DB_DOESNOT_EXIST;
    else if ((rc = start_operation(CMD_ID_ENROLL_USER_RECORD)) == GEN_OK)
        op_record = record;
    pthread_mutex_unlock(&lock);
    return rc;
}

int V100_ID_Identify(TRANSPORT *dev)
{
    int rc;
    if (!plugged_in())
        return GEN_ERROR_DEVICE_NOT_FOUND;
    pthread_mutex_lock(&lock);
    rc = group(working_group) ? start_operation(CMD_ID_IDENTIFY) : GEN_ERROR_DB_DOESNOT_EXIST;
    pthread_mutex_unlock(&lock);
    return rc;
}

int V100_ID_Get_Result(TRANSPORT *dev, ID_RESULT *res)
{
    pthread_mutex_lock(&lock);
    *res = result;
    pthread_mutex_unlock(&lock);
    return GEN_OK;
}
