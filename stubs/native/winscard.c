/* Stand-in for the Windows smart card library (winscard.dll) as 002_PortalPluginsManager imports
 * it (winscard/winscard.cs): Windows sizes (DWORD and LONG 32-bit, handles pointer-sized,
 * SCARD_READERSTATE 64 bytes with a 36-byte ATR). One reader, READER_NAME, is attached while the
 * folder $PORTAL_DEVICES/omnikey exists (PORTAL_DEVICES unset: the devices folder beside this
 * library); the card on it is the file omnikey/card, plain "KEY=value" lines:
 *   ATR=<hex>  UID=<hex>  PACS=<the credential's bits, 0/1>  C0..C7=<hex>  MIFARE=<hex>
 * No file (or no ATR line), no card. The card answers:
 *   FF CA 00 00 00            -> UID 90 00 (6A 81 without a UID)
 * and, through the plain session envelope of the SecureChannel stand-in (CLA 80):
 *   E1 open: 8-byte host nonce N -> card nonce R 90 00     E2 confirm: R -> N 90 00 (session open)
 *   E3 wrapped card command -> its reply (ending 90 00), then 90 00
 *   E4 PACS -> 03 LL UU <bits, left-aligned> 90 00, then 90 00 (6A 82 without PACS bits)
 *   E5 close -> 90 00
 * Wrapped card commands (Seos card, ATR 3B80800101): select A006A504A6028000, authenticate
 * A0..A1.., read object A0..A2 04 80 02 00 Cx, put data A0..A3.. 80 01 Cx 81 n <data>; a put
 * rewrites the Cx line of the card file. Escapes (SCardControl) answer with no data. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

#define READER_NAME "OMNIKEY Card Reader 0"
#define SEOS_ATR "3B80800101"

#define SCARD_S_SUCCESS 0
#define SCARD_E_CANCELLED 0x80100002
#define SCARD_E_INVALID_HANDLE 0x80100003
#define SCARD_E_INSUFFICIENT_BUFFER 0x80100008
#define SCARD_E_UNKNOWN_READER 0x80100009
#define SCARD_E_TIMEOUT 0x8010000A
#define SCARD_E_NO_SMARTCARD 0x8010000C
#define SCARD_E_NO_READERS_AVAILABLE 0x8010002E
#define SCARD_W_REMOVED_CARD 0x80100069

#define STATE_CHANGED 0x2
#define STATE_UNKNOWN 0x4
#define STATE_EMPTY 0x10
#define STATE_PRESENT 0x20
#define STATE_INUSE 0x100

typedef struct {
    const char *reader;
    void *user;
    uint32_t current;
    uint32_t event;
    uint32_t atrLen;
    unsigned char atr[36];
} READERSTATE;

typedef struct { int32_t protocol; int32_t pciLength; } IO_REQUEST;

/* One connection: the session envelope's state (0 closed, 1 opened, 2 confirmed), the nonces,
 * and the Seos application's state (1 selected, 2 authenticated). */
typedef struct {
    int used, session, seos;
    unsigned char n[8], r[8];
} CONNECTION;

#define MAX_CONNECTIONS 16
static CONNECTION connections[MAX_CONNECTIONS];
static int cancelled[64];
static intptr_t next_context = 0x1000;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* $PORTAL_DEVICES/omnikey/<name>, or the devices folder beside this library. */
static void device_path(char *out, size_t size, const char *name)
{
    const char *devices = getenv("PORTAL_DEVICES");
    char dir[4096];
    if (!devices || !*devices) {
        Dl_info info;
        dladdr((void *)device_path, &info);
        snprintf(dir, sizeof dir, "%s", info.dli_fname);
        char *slash = strrchr(dir, '/');
        if (slash) strcpy(slash, "/devices"); else strcpy(dir, "devices");
        devices = dir;
    }
    snprintf(out, size, "%s/omnikey%s%s", devices, *name ? "/" : "", name);
}

static int reader_present(void)
{
    char path[4200];
    struct stat st;
    device_path(path, sizeof path, "");
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

/* The card file's text, malloc'ed; NULL when there is no card file. */
static char *read_card(void)
{
    char path[4200];
    device_path(path, sizeof path, "card");
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    fseek(f, 0, SEEK_END);
    long size = ftell(f);
    fseek(f, 0, SEEK_SET);
    char *text = malloc(size + 1);
    text[fread(text, 1, size, f)] = 0;
    fclose(f);
    return text;
}

/* The value of KEY= in the card text, blanks removed, into out; 0 when the key is absent. */
static int card_value(const char *text, const char *key, char *out, size_t size)
{
    size_t klen = strlen(key);
    for (const char *line = text; line && *line; line = strchr(line, '\n') ? strchr(line, '\n') + 1 : NULL) {
        while (*line == ' ' || *line == '\t') line++;
        if (strncasecmp(line, key, klen) != 0 || line[klen] != '=') continue;
        size_t n = 0;
        for (const char *p = line + klen + 1; *p && *p != '\n'; p++)
            if (*p != ' ' && *p != '\t' && *p != '\r' && n + 1 < size) out[n++] = *p;
        out[n] = 0;
        return 1;
    }
    return 0;
}

static int hex_to_bytes(const char *hex, unsigned char *out, int max)
{
    int n = 0;
    for (; hex[0] && hex[1] && n < max; hex += 2) {
        unsigned int b;
        if (sscanf(hex, "%2x", &b) != 1) break;
        out[n++] = (unsigned char)b;
    }
    return n;
}

/* The card's ATR, 0 bytes when no card is on the reader. */
static int card_atr(unsigned char *atr, char *hex)
{
    char value[128];
    char *text = read_card();
    int n = 0;
    if (text && card_value(text, "ATR", value, sizeof value)) {
        n = hex_to_bytes(value, atr, 36);
        if (hex) strcpy(hex, value);
    }
    free(text);
    return n;
}

/* Rewrites the card file with KEY=value in place of the key's old line. */
static void write_card_value(const char *key, const char *value)
{
    char path[4200], tmp[4300];
    char *text = read_card();
    if (!text) return;
    device_path(path, sizeof path, "card");
    snprintf(tmp, sizeof tmp, "%s.tmp", path);
    FILE *f = fopen(tmp, "wb");
    if (!f) { free(text); return; }
    size_t klen = strlen(key);
    for (char *line = text; *line; ) {
        char *end = strchr(line, '\n');
        size_t len = end ? (size_t)(end - line + 1) : strlen(line);
        const char *p = line;
        while (*p == ' ' || *p == '\t') p++;
        if (!(strncasecmp(p, key, klen) == 0 && p[klen] == '=')) {
            fwrite(line, 1, len, f);
            if (!end) fputc('\n', f);
        }
        line += len;
    }
    fprintf(f, "%s=%s\n", key, value);
    fclose(f);
    rename(tmp, path);
    free(text);
}

static uint32_t reader_state(unsigned char *atr, uint32_t *atrLen)
{
    if (!reader_present()) return STATE_UNKNOWN;
    int n = card_atr(atr, NULL);
    if (atrLen) *atrLen = n;
    if (n == 0) return STATE_EMPTY;
    uint32_t state = STATE_PRESENT;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CONNECTIONS; i++)
        if (connections[i].used) state |= STATE_INUSE;
    pthread_mutex_unlock(&lock);
    return state;
}

int SCardEstablishContext(uint32_t scope, void *reserved1, void *reserved2, intptr_t *context)
{
    pthread_mutex_lock(&lock);
    *context = next_context++;
    cancelled[*context & 63] = 0;
    pthread_mutex_unlock(&lock);
    return SCARD_S_SUCCESS;
}

int SCardReleaseContext(intptr_t context) { return SCARD_S_SUCCESS; }

int SCardCancel(intptr_t context)
{
    cancelled[context & 63] = 1;
    return SCARD_S_SUCCESS;
}

/* The reader names as a multi-string (each name NUL-ended, then one more NUL). */
int SCardListReadersA(intptr_t context, const char *groups, char *readers, uint32_t *length)
{
    static const char list[] = READER_NAME "\0";
    if (!reader_present()) return SCARD_E_NO_READERS_AVAILABLE;
    if (readers && *length < sizeof list) { *length = sizeof list; return SCARD_E_INSUFFICIENT_BUFFER; }
    if (readers) memcpy(readers, list, sizeof list);
    *length = sizeof list;
    return SCARD_S_SUCCESS;
}

/* Reports each reader's state; waits up to timeout ms (-1: no limit) for one to differ from the
 * state the caller last saw. */
int SCardGetStatusChange(intptr_t context, int32_t timeout, READERSTATE *states, uint32_t count)
{
    struct timespec start, now;
    clock_gettime(CLOCK_MONOTONIC, &start);
    for (;;) {
        int changed = 0;
        for (uint32_t i = 0; i < count; i++) {
            READERSTATE *s = &states[i];
            uint32_t atrLen = 0;
            uint32_t state = (s->reader && strcmp(s->reader, READER_NAME) == 0) ? reader_state(s->atr, &atrLen) : STATE_UNKNOWN;
            s->atrLen = atrLen;
            s->event = state;
            if (state != (s->current & ~STATE_CHANGED)) {
                s->event |= STATE_CHANGED;
                changed = 1;
            }
        }
        if (changed) return SCARD_S_SUCCESS;
        if (cancelled[context & 63]) { cancelled[context & 63] = 0; return SCARD_E_CANCELLED; }
        clock_gettime(CLOCK_MONOTONIC, &now);
        long elapsed = (now.tv_sec - start.tv_sec) * 1000 + (now.tv_nsec - start.tv_nsec) / 1000000;
        if (timeout >= 0 && elapsed >= timeout) return SCARD_E_TIMEOUT;
        usleep(50000);
    }
}

int SCardGetStatusChangeW(intptr_t context, int32_t timeout, READERSTATE *states, uint32_t count)
{
    return SCardGetStatusChange(context, timeout, states, count);
}

int SCardConnect(intptr_t context, const char *reader, uint32_t share, uint32_t protocols, intptr_t *card, intptr_t *active)
{
    unsigned char atr[36];
    if (!reader || strcmp(reader, READER_NAME) != 0 || !reader_present()) return SCARD_E_UNKNOWN_READER;
    /* Direct access (share mode 3) reaches the reader without a card. */
    if (share != 3 && card_atr(atr, NULL) == 0) return SCARD_E_NO_SMARTCARD;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < MAX_CONNECTIONS; i++) {
        if (connections[i].used) continue;
        memset(&connections[i], 0, sizeof connections[i]);
        connections[i].used = 1;
        *card = 0x100 + i;
        *active = share == 3 ? 0 : (protocols & 2) ? 2 : 1;
        pthread_mutex_unlock(&lock);
        return SCARD_S_SUCCESS;
    }
    pthread_mutex_unlock(&lock);
    return SCARD_E_INVALID_HANDLE;
}

static CONNECTION *connection(intptr_t card)
{
    intptr_t i = card - 0x100;
    return (i >= 0 && i < MAX_CONNECTIONS && connections[i].used) ? &connections[i] : NULL;
}

int SCardDisconnect(intptr_t card, int32_t disposition)
{
    pthread_mutex_lock(&lock);
    CONNECTION *c = connection(card);
    if (c) c->used = 0;
    pthread_mutex_unlock(&lock);
    return c ? SCARD_S_SUCCESS : SCARD_E_INVALID_HANDLE;
}

int SCardControl(intptr_t card, uint32_t code, const unsigned char *in, uint32_t inLength, unsigned char *out, uint32_t outSize, uint32_t *returned)
{
    *returned = 0;
    return connection(card) ? SCARD_S_SUCCESS : SCARD_E_INVALID_HANDLE;
}

/* Reads a BER length (one byte, or 81 xx / 82 xx xx); returns the bytes it took. */
static int ber_length(const unsigned char *p, int left, int *length)
{
    if (left < 1) return 0;
    if (p[0] < 0x80) { *length = p[0]; return 1; }
    if (p[0] == 0x81 && left >= 2) { *length = p[1]; return 2; }
    if (p[0] == 0x82 && left >= 3) { *length = p[1] << 8 | p[2]; return 3; }
    return 0;
}

/* Finds the first tag in p: its tag byte, value and value length. */
static int tlv(const unsigned char *p, int left, int *tag, const unsigned char **value, int *length)
{
    if (left < 2) return 0;
    int n = ber_length(p + 1, left - 1, length);
    if (!n || 1 + n + *length > left) return 0;
    *tag = p[0];
    *value = p + 1 + n;
    return 1;
}

static int sw(unsigned char *out, int b1, int b2) { out[0] = b1; out[1] = b2; return 2; }

/* A wrapped card command: A0 { A5 { A6 { <operation> } } }. */
static int card_command(CONNECTION *c, const unsigned char *cmd, int len, unsigned char *out)
{
    int tag, length;
    const unsigned char *v = cmd;
    for (int level = 0; level < 3; level++) {
        static const int expected[] = { 0xA0, 0xA5, 0xA6 };
        if (!tlv(v, len, &tag, &v, &length) || tag != expected[level]) return sw(out, 0x6A, 0x80);
        len = length;
    }
    if (!tlv(v, len, &tag, &v, &length)) return sw(out, 0x6A, 0x80);

    char atr[128] = "";
    unsigned char atrBytes[36];
    card_atr(atrBytes, atr);
    if (tag == 0x80) {                                  /* select the Seos application */
        if (strcasecmp(atr, SEOS_ATR) != 0) return sw(out, 0x6A, 0x82);
        c->seos = 1;
        return sw(out, 0x90, 0x00);
    }
    if (tag == 0xA1) {                                  /* authenticate to the application */
        if (c->seos < 1) return sw(out, 0x69, 0x85);
        c->seos = 2;
        return sw(out, 0x90, 0x00);
    }
    if (tag != 0xA2 && tag != 0xA3) return sw(out, 0x6D, 0x00);
    if (c->seos < 2) return sw(out, 0x69, 0x82);

    /* read: 80 02 00 Cx; put: 80 01 Cx 81 n <data> */
    int t, l, dl;
    const unsigned char *id, *data;
    if (!tlv(v, length, &t, &id, &l) || t != 0x80 || l < 1 || (id[l - 1] & 0xF8) != 0xC0) return sw(out, 0x6A, 0x80);
    char key[3];
    snprintf(key, sizeof key, "C%d", id[l - 1] & 7);
    if (tag == 0xA2) {
        char *text = read_card();
        static char hex[8192];
        int n = text && card_value(text, key, hex, sizeof hex) ? hex_to_bytes(hex, out, 1024) : -1;
        free(text);
        return n < 0 ? sw(out, 0x6A, 0x82) : n + sw(out + n, 0x90, 0x00);
    }
    const unsigned char *rest = id + l;
    if (!tlv(rest, length - (int)(rest - v), &t, &data, &dl) || t != 0x81) return sw(out, 0x6A, 0x80);
    char *hex = malloc(dl * 2 + 1);
    for (int i = 0; i < dl; i++) sprintf(hex + 2 * i, "%02X", data[i]);
    hex[dl * 2] = 0;
    write_card_value(key, hex);
    free(hex);
    return sw(out, 0x90, 0x00);
}

/* The PACS record 03 LL UU <bits> 90 00 from the card's PACS bits; 0 without bits. */
static int pacs_record(unsigned char *out)
{
    char bits[1024];
    char *text = read_card();
    int found = text && card_value(text, "PACS", bits, sizeof bits);
    free(text);
    int count = found ? (int)strlen(bits) : 0;
    if (count == 0) return 0;
    int bytes = (count + 7) / 8;
    out[0] = 0x03;
    out[1] = bytes + 1;
    out[2] = bytes * 8 - count;
    memset(out + 3, 0, bytes);
    for (int i = 0; i < count; i++)
        if (bits[i] == '1') out[3 + i / 8] |= 0x80 >> (i % 8);
    return 3 + bytes + sw(out + 3 + bytes, 0x90, 0x00);
}

static void random_bytes(unsigned char *out, int n)
{
    FILE *f = fopen("/dev/urandom", "rb");
    if (!f || fread(out, 1, n, f) != (size_t)n)
        for (int i = 0; i < n; i++) out[i] = (unsigned char)rand();
    if (f) fclose(f);
}

static int apdu(CONNECTION *c, const unsigned char *in, int len, unsigned char *out)
{
    if (len < 4) return sw(out, 0x67, 0x00);
    if (in[0] == 0xFF && in[1] == 0xCA) {               /* get the card's UID */
        char uid[128];
        char *text = read_card();
        int n = text && card_value(text, "UID", uid, sizeof uid) ? hex_to_bytes(uid, out, 64) : 0;
        free(text);
        return n ? n + sw(out + n, 0x90, 0x00) : sw(out, 0x6A, 0x81);
    }
    if (in[0] != 0x80) return sw(out, 0x6E, 0x00);
    /* Lc: one byte, or 00 HH LL */
    const unsigned char *data = in + 5;
    int lc = len > 4 ? in[4] : 0;
    if (len > 6 && in[4] == 0 && len == 7 + (in[5] << 8 | in[6])) { lc = in[5] << 8 | in[6]; data = in + 7; }
    switch (in[1]) {
    case 0xE1:
        if (lc != 8) return sw(out, 0x67, 0x00);
        memcpy(c->n, data, 8);
        random_bytes(c->r, 8);
        c->session = 1;
        c->seos = 0;
        memcpy(out, c->r, 8);
        return 8 + sw(out + 8, 0x90, 0x00);
    case 0xE2:
        if (c->session != 1 || lc != 8 || memcmp(data, c->r, 8) != 0) { c->session = 0; return sw(out, 0x69, 0x82); }
        c->session = 2;
        memcpy(out, c->n, 8);
        return 8 + sw(out + 8, 0x90, 0x00);
    case 0xE3: {
        if (c->session != 2) return sw(out, 0x69, 0x82);
        int n = card_command(c, data, lc, out);
        return n + sw(out + n, 0x90, 0x00);
    }
    case 0xE4: {
        if (c->session != 2) return sw(out, 0x69, 0x82);
        int n = pacs_record(out);
        return n ? n + sw(out + n, 0x90, 0x00) : sw(out, 0x6A, 0x82);
    }
    case 0xE5:
        c->session = 0;
        c->seos = 0;
        return sw(out, 0x90, 0x00);
    }
    return sw(out, 0x6D, 0x00);
}

int SCardTransmit(intptr_t card, IO_REQUEST *sendPci, const unsigned char *send, int32_t sendLength, IO_REQUEST *recvPci, unsigned char *recv, int32_t *recvLength)
{
    static unsigned char reply[2048];
    unsigned char atr[36];
    pthread_mutex_lock(&lock);
    CONNECTION *c = connection(card);
    int rv = SCARD_S_SUCCESS;
    if (!c) rv = SCARD_E_INVALID_HANDLE;
    else if (card_atr(atr, NULL) == 0) rv = SCARD_W_REMOVED_CARD;
    else {
        int n = apdu(c, send, sendLength, reply);
        if (n > *recvLength) rv = SCARD_E_INSUFFICIENT_BUFFER;
        else memcpy(recv, reply, n);
        *recvLength = n;
    }
    pthread_mutex_unlock(&lock);
    return rv;
}
