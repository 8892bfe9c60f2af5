/* Stand-in for the maker's Mp4Analyzer library: parses the MP4/QuickTime boxes (mvhd, tkhd, mdhd, hdlr, stsd, stts, stsz, udta ©mak/©mod/FIRM, meta keys/ilst) of a file for VideoInfoView. */
#define _GNU_SOURCE
#define _FILE_OFFSET_BITS 64
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))
#define MAX_MOOV (512u << 20)

typedef struct {
    uint32_t ctime, mtime, dur_ms, frames;
    int64_t fsize;
    int32_t w, h;
    double fps;
    char code[5];
    char *mak, *mod, *firm;
} Mp4Info;

typedef struct { /* one trak while parsing */
    char handler[5], code[5];
    uint32_t timescale, tkhd_w, tkhd_h, stsd_w, stsd_h, samples;
    uint64_t mdhd_dur, stts_dur, stts_count;
} Track;

#define MAXO 64
static Mp4Info *g_objs[MAXO];
static pthread_mutex_t g_mu = PTHREAD_MUTEX_INITIALIZER;

static uint32_t be16(const uint8_t *p) { return (uint32_t)p[0] << 8 | p[1]; }
static uint32_t be32(const uint8_t *p) { return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3]; }
static uint64_t be64(const uint8_t *p) { return (uint64_t)be32(p) << 32 | be32(p + 4); }

/* Steps to the next child box in [b, b+n): type, body and body length. Returns 0 at the end or on a broken box. */
static int next_box(const uint8_t *b, uint64_t n, uint64_t *off, const uint8_t **type, const uint8_t **body, uint64_t *len) {
    if (*off + 8 > n) return 0;
    const uint8_t *p = b + *off;
    uint64_t size = be32(p), hdr = 8;
    if (size == 1) { if (*off + 16 > n) return 0; size = be64(p + 8); hdr = 16; }
    else if (size == 0) size = n - *off;
    if (size < hdr || size > n - *off) return 0;
    *type = p + 4; *body = p + hdr; *len = size - hdr; *off += size;
    return 1;
}

static int is(const uint8_t *t, const char *s) { return !memcmp(t, s, 4); }

/* Copies text, dropping NULs and surrounding whitespace. */
static char *text(const uint8_t *p, uint64_t n) {
    while (n && (p[n - 1] == 0 || p[n - 1] == ' ' || p[n - 1] == '\n' || p[n - 1] == '\r')) n--;
    while (n && (*p == 0 || *p == ' ')) { p++; n--; }
    if (!n) return NULL;
    char *s = malloc(n + 1), *o = s;
    if (!s) return NULL;
    for (uint64_t i = 0; i < n; i++) if (p[i]) *o++ = (char)p[i];
    *o = 0;
    return s;
}

/* Value of an iTunes-style item: its 'data' child ([type 4][locale 4][text]). */
static char *data_text(const uint8_t *b, uint64_t n) {
    uint64_t off = 0, len; const uint8_t *t, *body;
    while (next_box(b, n, &off, &t, &body, &len)) if (is(t, "data") && len >= 8) return text(body + 8, len - 8);
    return NULL;
}

/* A QuickTime ©xxx user-data entry: [u16 length][u16 language][text], or an iTunes 'data' child. */
static char *qt_text(const uint8_t *b, uint64_t n) {
    if (n >= 8 && is(b + 4, "data")) return data_text(b, n);
    if (n < 4) return NULL;
    uint64_t l = be16(b);
    if (l > n - 4) l = n - 4;
    return text(b + 4, l);
}

static void set_once(char **dst, char *v) { if (!*dst) *dst = v; else free(v); }

/* QuickTime 'meta' (keys + ilst, mdta handler) or an iTunes 'meta' (ilst with ©mak/©mod). */
static void parse_meta(Mp4Info *m, const uint8_t *b, uint64_t n) {
    if (n >= 8 && !is(b + 4, "hdlr") && !is(b + 4, "keys") && !is(b + 4, "ilst")) { b += 4; n -= 4; } /* full-box form */
    const uint8_t *keys = NULL; uint64_t keys_n = 0, off = 0, len; const uint8_t *t, *body;
    while (next_box(b, n, &off, &t, &body, &len)) if (is(t, "keys")) { keys = body; keys_n = len; }
    off = 0;
    while (next_box(b, n, &off, &t, &body, &len)) {
        if (!is(t, "ilst")) continue;
        uint64_t io = 0, il; const uint8_t *it, *ib;
        while (next_box(body, len, &io, &it, &ib, &il)) {
            char **dst = NULL;
            if (it[0] == 0xA9 && !memcmp(it + 1, "mak", 3)) dst = &m->mak;
            else if (it[0] == 0xA9 && !memcmp(it + 1, "mod", 3)) dst = &m->mod;
            else if (keys && keys_n >= 8) { /* 1-based index into keys */
                uint32_t idx = be32(it), count = be32(keys + 4);
                const uint8_t *k = keys + 8; uint64_t left = keys_n - 8;
                for (uint32_t i = 1; i <= count && left >= 8; i++) {
                    uint32_t ks = be32(k);
                    if (ks < 8 || ks > left) break;
                    if (i == idx) {
                        const char *name = (const char *)k + 8; size_t nl = ks - 8;
                        const char *dot = memrchr(name, '.', nl);
                        if (dot) { nl -= (size_t)(dot + 1 - name); name = dot + 1; }
                        if (nl == 4 && !memcmp(name, "make", 4)) dst = &m->mak;
                        else if (nl == 5 && !memcmp(name, "model", 5)) dst = &m->mod;
                        else if (nl == 8 && !memcmp(name, "firmware", 8)) dst = &m->firm;
                        break;
                    }
                    k += ks; left -= ks;
                }
            }
            if (dst) set_once(dst, data_text(ib, il));
        }
    }
}

static void parse_udta(Mp4Info *m, const uint8_t *b, uint64_t n) {
    uint64_t off = 0, len; const uint8_t *t, *body;
    while (next_box(b, n, &off, &t, &body, &len)) {
        if (t[0] == 0xA9 && !memcmp(t + 1, "mak", 3)) set_once(&m->mak, qt_text(body, len));
        else if (t[0] == 0xA9 && !memcmp(t + 1, "mod", 3)) set_once(&m->mod, qt_text(body, len));
        else if (is(t, "FIRM")) set_once(&m->firm, text(body, len));
        else if (is(t, "meta")) parse_meta(m, body, len);
    }
}

static void parse_stbl(Track *k, const uint8_t *b, uint64_t n) {
    uint64_t off = 0, len; const uint8_t *t, *body;
    while (next_box(b, n, &off, &t, &body, &len)) {
        if (is(t, "stsd") && len >= 16) {
            uint64_t eo = 0, el; const uint8_t *et, *eb;
            if (next_box(body + 8, len - 8, &eo, &et, &eb, &el)) {
                memcpy(k->code, et, 4); k->code[4] = 0;
                if (el >= 28) { k->stsd_w = be16(eb + 24); k->stsd_h = be16(eb + 26); } /* VisualSampleEntry */
            }
        } else if (is(t, "stts") && len >= 8) {
            uint32_t cnt = be32(body + 4);
            for (uint64_t i = 0; i < cnt && 8 + i * 8 + 8 <= len; i++) {
                uint64_t c = be32(body + 8 + i * 8), d = be32(body + 12 + i * 8);
                k->stts_count += c; k->stts_dur += c * d;
            }
        } else if (is(t, "stsz") && len >= 12) k->samples = be32(body + 8);
        else if (is(t, "stz2") && len >= 12) k->samples = be32(body + 8);
    }
}

static void parse_trak(Mp4Info *m, Track *k, const uint8_t *b, uint64_t n) {
    uint64_t off = 0, len; const uint8_t *t, *body;
    while (next_box(b, n, &off, &t, &body, &len)) {
        if (is(t, "tkhd")) {
            uint64_t wpos = body[0] == 1 ? 88 : 76; /* after the version-dependent times, reserved, layer…matrix */
            if (len >= wpos + 8) { k->tkhd_w = be32(body + wpos) >> 16; k->tkhd_h = be32(body + wpos + 4) >> 16; }
        } else if (is(t, "mdia") || is(t, "minf")) parse_trak(m, k, body, len);
        else if (is(t, "mdhd") && len >= 24) {
            if (body[0] == 1 && len >= 32) { k->timescale = be32(body + 20); k->mdhd_dur = be64(body + 24); }
            else { k->timescale = be32(body + 12); k->mdhd_dur = be32(body + 16); }
        } else if (is(t, "hdlr") && len >= 12) { memcpy(k->handler, body + 8, 4); k->handler[4] = 0; }
        else if (is(t, "stbl")) parse_stbl(k, body, len);
        else if (is(t, "udta")) parse_udta(m, body, len);
    }
}

static void parse_moov(Mp4Info *m, const uint8_t *b, uint64_t n) {
    uint64_t off = 0, len, mvhd_dur = 0, mehd_dur = 0; uint32_t mvhd_ts = 0;
    const uint8_t *t, *body;
    Track video = {0};
    int have_video = 0;
    while (next_box(b, n, &off, &t, &body, &len)) {
        if (is(t, "mvhd") && len >= 20) {
            if (body[0] == 1 && len >= 32) { /* 64-bit times; the caller reads 4 bytes, so they are truncated */
                m->ctime = (uint32_t)be64(body + 4); m->mtime = (uint32_t)be64(body + 12);
                mvhd_ts = be32(body + 20); mvhd_dur = be64(body + 24);
            } else { m->ctime = be32(body + 4); m->mtime = be32(body + 8); mvhd_ts = be32(body + 12); mvhd_dur = be32(body + 16); }
            if (mvhd_dur == 0xffffffffu || mvhd_dur == UINT64_MAX) mvhd_dur = 0;
        } else if (is(t, "trak")) {
            Track k = {0};
            parse_trak(m, &k, body, len);
            if (!have_video && !strcmp(k.handler, "vide")) { video = k; have_video = 1; }
        } else if (is(t, "udta")) parse_udta(m, body, len);
        else if (is(t, "meta")) parse_meta(m, body, len);
        else if (is(t, "mvex")) {
            uint64_t o2 = 0, l2; const uint8_t *t2, *b2;
            while (next_box(body, len, &o2, &t2, &b2, &l2))
                if (is(t2, "mehd") && l2 >= 8) mehd_dur = b2[0] == 1 && l2 >= 12 ? be64(b2 + 4) : be32(b2 + 4);
        }
    }
    if (mvhd_ts && (mvhd_dur || mehd_dur)) m->dur_ms = (uint32_t)((mvhd_dur ? mvhd_dur : mehd_dur) * 1000 / mvhd_ts);
    if (!have_video) return;
    if (!m->dur_ms && video.timescale) m->dur_ms = (uint32_t)(video.mdhd_dur * 1000 / video.timescale);
    m->w = (int32_t)(video.tkhd_w ? video.tkhd_w : video.stsd_w);
    m->h = (int32_t)(video.tkhd_h ? video.tkhd_h : video.stsd_h);
    m->frames = video.samples ? video.samples : (uint32_t)video.stts_count;
    if (video.timescale && video.stts_dur) m->fps = (double)video.stts_count * video.timescale / (double)video.stts_dur;
    else if (video.timescale && video.mdhd_dur) m->fps = (double)m->frames * video.timescale / (double)video.mdhd_dur;
    /* The 4CC as stored, except that the alternative H.264/H.265 entry names are reported under the
       name the viewer recognises (avc3 → avc1, hev1 → hvc1). */
    if (!strcmp(video.code, "avc3") || !strcmp(video.code, "avc2") || !strcmp(video.code, "avc4")) strcpy(m->code, "avc1");
    else if (!strcmp(video.code, "hev1")) strcpy(m->code, "hvc1");
    else memcpy(m->code, video.code, 5);
}

static int analyze(Mp4Info *m, const char *path) {
    FILE *f = fopen(path, "rb");
    if (!f) return -1;
    struct stat sb;
    if (fstat(fileno(f), &sb) == 0) m->fsize = sb.st_size;
    uint64_t pos = 0;
    uint8_t h[16];
    int found = 0;
    while (!found && fseeko(f, (off_t)pos, SEEK_SET) == 0 && fread(h, 1, 8, f) == 8) {
        uint64_t size = be32(h), hdr = 8;
        if (size == 1) { if (fread(h + 8, 1, 8, f) != 8) break; size = be64(h + 8); hdr = 16; }
        else if (size == 0) size = (uint64_t)m->fsize - pos;
        if (size < hdr) break;
        if (is(h + 4, "moov")) {
            uint64_t n = size - hdr;
            if (n > MAX_MOOV || pos + size > (uint64_t)m->fsize) break;
            uint8_t *b = malloc(n ? n : 1);
            if (b && fread(b, 1, n, f) == n) { parse_moov(m, b, n); found = 1; }
            free(b);
        }
        pos += size;
    }
    fclose(f);
    return found ? 0 : -2;
}

static Mp4Info *lookup(void *o) { /* caller holds g_mu */
    for (int i = 0; i < MAXO; i++) if (o && g_objs[i] == o) return o;
    return NULL;
}

/* 0 and a handle on success; -1 unreadable file, -2 no moov box, -3 out of handles. */
EXPORT int32_t PiMp4Analyzer_Create(void **out, const char *path) {
    if (!out) return -1;
    *out = NULL;
    if (!path) return -1;
    Mp4Info *m = calloc(1, sizeof *m);
    if (!m) return -1;
    int r = analyze(m, path);
    if (r == 0) {
        pthread_mutex_lock(&g_mu);
        r = -3;
        for (int i = 0; i < MAXO && r; i++) if (!g_objs[i]) { g_objs[i] = m; r = 0; }
        pthread_mutex_unlock(&g_mu);
    }
    if (r) { free(m->mak); free(m->mod); free(m->firm); free(m); return r; }
    *out = m;
    return 0;
}

EXPORT int32_t PiMp4Analyzer_Release(void *o) {
    pthread_mutex_lock(&g_mu);
    Mp4Info *m = lookup(o);
    for (int i = 0; m && i < MAXO; i++) if (g_objs[i] == m) g_objs[i] = NULL;
    pthread_mutex_unlock(&g_mu);
    if (!m) return -1;
    free(m->mak); free(m->mod); free(m->firm); free(m);
    return 0;
}

/* Getters: on an unknown handle the outputs are zeroed and -1 is returned. */
#define GET(o, zero, body) { pthread_mutex_lock(&g_mu); Mp4Info *m = lookup(o); if (!m) { zero; } else { body; } pthread_mutex_unlock(&g_mu); return m ? 0 : -1; }

EXPORT int32_t PiMp4Analyzer_GetResolution(void *o, int32_t *w, int32_t *h)
    GET(o, if (w) *w = 0; if (h) *h = 0, if (w) *w = m->w; if (h) *h = m->h)
EXPORT int32_t PiMp4Analyzer_GetDuration(void *o, uint32_t *ms) GET(o, if (ms) *ms = 0, if (ms) *ms = m->dur_ms)
EXPORT int32_t PiMp4Analyzer_GetCreateionTime(void *o, uint32_t *t) GET(o, if (t) *t = 0, if (t) *t = m->ctime)
EXPORT int32_t PiMp4Analyzer_GetModificationTime(void *o, uint32_t *t) GET(o, if (t) *t = 0, if (t) *t = m->mtime)
EXPORT int32_t PiMp4Analyzer_GetFrameCount(void *o, uint32_t *n) GET(o, if (n) *n = 0, if (n) *n = m->frames)
EXPORT int32_t PiMp4Analyzer_GetFileSize(void *o, int64_t *n) GET(o, if (n) *n = 0, if (n) *n = m->fsize)
EXPORT int32_t PiMp4Analyzer_GetFps(void *o, double *fps) GET(o, if (fps) *fps = 0, if (fps) *fps = m->fps)

/* Strings live in the object until PiMp4Analyzer_Release; NULL when absent. */
static const char *str_of(void *o, int which) {
    pthread_mutex_lock(&g_mu);
    Mp4Info *m = lookup(o);
    const char *s = !m ? NULL : which == 0 ? (m->code[0] ? m->code : NULL) : which == 1 ? m->mak : which == 2 ? m->mod : m->firm;
    pthread_mutex_unlock(&g_mu);
    return s;
}
EXPORT const char *PiMp4Analyzer_GetVideoCode(void *o) { return str_of(o, 0); }
EXPORT const char *PiMp4Analyzer_GetMak(void *o) { return str_of(o, 1); }
EXPORT const char *PiMp4Analyzer_GetMod(void *o) { return str_of(o, 2); }
EXPORT const char *PiMp4Analyzer_GetFirm(void *o) { return str_of(o, 3); }
