/* Stand-in for the maker's SpatialMedia library: reads per-file values (heading, stitch parameter, SN, stitch distance, rotation vectors…) from the file's XMP packets (JPEG APP1 incl. extended XMP, MP4 boxes, or raw in the first MB). */
#define _GNU_SOURCE
#define _FILE_OFFSET_BITS 64
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <pthread.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))
#define RAW_SCAN (4u << 20)     /* raw search window at the start of any file */
#define MAX_BOX (64u << 20)     /* largest MP4 top-level box searched */
#define MAX_XMP (16u << 20)

/* ---- XMP text of one file, cached by path, inode, size and mtime ---- */
typedef struct { char *s; size_t n, cap; } Str;

static void put(Str *o, const void *p, size_t n) {
    if (o->n + n + 2 > MAX_XMP) return;
    if (o->n + n + 2 > o->cap) {
        size_t c = (o->n + n + 2) * 2;
        char *s = realloc(o->s, c);
        if (!s) return;
        o->s = s; o->cap = c;
    }
    memcpy(o->s + o->n, p, n); o->n += n; o->s[o->n++] = '\n'; o->s[o->n] = 0;
}

/* Appends every XMP packet ("<x:xmpmeta"…"</x:xmpmeta>", spherical-video V1 "<rdf:SphericalVideo"…) in buf. */
static void scan(Str *o, const uint8_t *b, size_t n) {
    static const char *marks[][2] = { { "<x:xmpmeta", "</x:xmpmeta>" }, { "<x:xapmeta", "</x:xapmeta>" },
                                      { "<rdf:SphericalVideo", "</rdf:SphericalVideo>" } };
    for (size_t m = 0; m < sizeof marks / sizeof *marks; m++) {
        const uint8_t *p = b, *end = b + n;
        size_t ol = strlen(marks[m][0]), cl = strlen(marks[m][1]);
        while ((p = memmem(p, (size_t)(end - p), marks[m][0], ol))) {
            const uint8_t *q = memmem(p, (size_t)(end - p), marks[m][1], cl);
            if (!q) break;
            put(o, p, (size_t)(q + cl - p));
            p = q + cl;
        }
    }
}

static uint32_t be32(const uint8_t *p) { return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3]; }

/* JPEG: the standard XMP APP1 segment and the extended-XMP chunks, reassembled. */
static int jpeg_xmp(FILE *f, Str *o) {
    static const char std[] = "http://ns.adobe.com/xap/1.0/", ext[] = "http://ns.adobe.com/xmp/extension/";
    uint8_t h[4], *seg = malloc(65536), *ext_buf = NULL;
    uint32_t ext_len = 0;
    int found = 0;
    if (!seg || fseeko(f, 2, SEEK_SET)) { free(seg); return 0; }
    while (fread(h, 1, 2, f) == 2 && h[0] == 0xFF) {
        while (h[1] == 0xFF && fread(h + 1, 1, 1, f) == 1) {} /* fill bytes */
        if (h[1] == 0xD9 || h[1] == 0xDA) break;           /* EOI, SOS */
        if (h[1] == 0x01 || (h[1] >= 0xD0 && h[1] <= 0xD7)) continue;
        if (fread(h + 2, 1, 2, f) != 2) break;
        size_t len = ((size_t)h[2] << 8 | h[3]);
        if (len < 2) break;
        len -= 2;
        if (h[1] != 0xE1) { if (fseeko(f, (off_t)len, SEEK_CUR)) break; continue; }
        if (fread(seg, 1, len, f) != len) break;
        if (len > sizeof std && !memcmp(seg, std, sizeof std)) { put(o, seg + sizeof std, len - sizeof std); found = 1; }
        else if (len > sizeof ext + 40 && !memcmp(seg, ext, sizeof ext)) {
            const uint8_t *c = seg + sizeof ext + 32; /* after the GUID: full length, offset, data */
            uint32_t full = be32(c), off = be32(c + 4), dl = (uint32_t)(len - sizeof ext - 40);
            if (full > MAX_XMP) continue;
            if (!ext_buf) { ext_buf = calloc(1, full + 1); ext_len = full; }
            if (ext_buf && full == ext_len && off <= full && dl <= full - off) memcpy(ext_buf + off, c + 8, dl);
        }
    }
    if (ext_buf) { put(o, ext_buf, strlen((char *)ext_buf)); found = 1; }
    free(ext_buf); free(seg);
    return found;
}

/* MP4/QuickTime: searches every top-level box except the media data (moov, uuid, meta…). */
static void mp4_xmp(FILE *f, Str *o, off_t fsize) {
    off_t pos = 0;
    uint8_t h[16];
    while (fseeko(f, pos, SEEK_SET) == 0 && fread(h, 1, 8, f) == 8) {
        uint64_t size = be32(h), hdr = 8;
        if (size == 1) { if (fread(h + 8, 1, 8, f) != 8) return; size = (uint64_t)be32(h + 8) << 32 | be32(h + 12); hdr = 16; }
        else if (size == 0) size = (uint64_t)(fsize - pos);
        if (size < hdr || pos + (off_t)size > fsize) return;
        if (memcmp(h + 4, "mdat", 4) && memcmp(h + 4, "free", 4) && memcmp(h + 4, "skip", 4) && size - hdr <= MAX_BOX) {
            uint8_t *b = malloc(size - hdr + 1);
            if (b && fread(b, 1, size - hdr, f) == size - hdr) scan(o, b, size - hdr);
            free(b);
        }
        pos += (off_t)size;
    }
}

static pthread_mutex_t g_mu = PTHREAD_MUTEX_INITIALIZER;
static struct { char *path; dev_t dev; ino_t ino; off_t size; struct timespec mtime; Str xmp; } g_cache;

/* The XMP text of path (cached); NULL when the file cannot be read. Caller holds g_mu. */
static const char *xmp_of(const char *path) {
    struct stat sb;
    if (!path || stat(path, &sb) != 0) return NULL;
    if (g_cache.path && !strcmp(g_cache.path, path) && g_cache.dev == sb.st_dev && g_cache.ino == sb.st_ino &&
        g_cache.size == sb.st_size && g_cache.mtime.tv_sec == sb.st_mtim.tv_sec && g_cache.mtime.tv_nsec == sb.st_mtim.tv_nsec)
        return g_cache.xmp.s ? g_cache.xmp.s : "";
    FILE *f = fopen(path, "rb");
    if (!f) return NULL;
    free(g_cache.path); free(g_cache.xmp.s);
    memset(&g_cache, 0, sizeof g_cache);
    Str o = {0};
    uint8_t *b = malloc(RAW_SCAN);
    size_t n = b ? fread(b, 1, RAW_SCAN, f) : 0;
    int jpeg = n >= 2 && b[0] == 0xFF && b[1] == 0xD8;
    if (!(jpeg && jpeg_xmp(f, &o)) && b) scan(&o, b, n);
    if (n >= 8 && (!memcmp(b + 4, "ftyp", 4) || !memcmp(b + 4, "moov", 4) || !memcmp(b + 4, "mdat", 4))) mp4_xmp(f, &o, sb.st_size);
    free(b);
    fclose(f);
    g_cache.path = strdup(path); g_cache.dev = sb.st_dev; g_cache.ino = sb.st_ino; g_cache.size = sb.st_size;
    g_cache.mtime = sb.st_mtim; g_cache.xmp = o;
    return o.s ? o.s : "";
}

/* ---- property lookup by local name, any namespace prefix ---- */
static int name_ch(int c) { return isalnum(c) || c == '_' || c == '-' || c == '.'; }

static void unescape(Str *o, const char *p, size_t n) {
    char tmp[8];
    for (size_t i = 0; i < n; i++) {
        if (p[i] == '&') {
            const char *semi = memchr(p + i, ';', n - i);
            if (semi && semi - (p + i) <= 10) {
                size_t l = (size_t)(semi - (p + i)) + 1;
                long cp = -1;
                if (!strncmp(p + i, "&lt;", l)) cp = '<';
                else if (!strncmp(p + i, "&gt;", l)) cp = '>';
                else if (!strncmp(p + i, "&amp;", l)) cp = '&';
                else if (!strncmp(p + i, "&quot;", l)) cp = '"';
                else if (!strncmp(p + i, "&apos;", l)) cp = '\'';
                else if (p[i + 1] == '#') cp = p[i + 2] == 'x' ? strtol(p + i + 3, NULL, 16) : strtol(p + i + 2, NULL, 10);
                if (cp > 0 && cp < 0x80) { tmp[0] = (char)cp; put(o, tmp, 1); o->n--; i += l - 1; continue; }
            }
        }
        put(o, p + i, 1); o->n--; /* put appends a newline; drop it */
    }
    if (o->s) o->s[o->n] = 0;
}

/* The value of property `name` (attribute form or element form; an rdf:Seq/Bag/Alt gives its items joined by ',').
   Returns a malloc'd trimmed string, or NULL. */
static char *prop(const char *x, const char *name) {
    size_t nl = strlen(name);
    for (const char *p = x; x && (p = strstr(p, name)); p += nl) {
        if (p == x || p[-1] != ':') continue;
        const char *q = p - 1;
        while (q > x && name_ch((unsigned char)q[-1])) q--;
        if (q == p - 1 || q == x) continue;
        const char *e = p + nl;
        Str o = {0};
        if (isspace((unsigned char)q[-1]) && (*e == '=' || isspace((unsigned char)*e))) {      /* prefix:Name="value" */
            while (isspace((unsigned char)*e)) e++;
            if (*e++ != '=') continue;
            while (isspace((unsigned char)*e)) e++;
            char quote = *e;
            if (quote != '"' && quote != '\'') continue;
            const char *v = e + 1, *ve = strchr(v, quote);
            if (!ve) continue;
            unescape(&o, v, (size_t)(ve - v));
        } else if (q[-1] == '<' && (*e == '>' || isspace((unsigned char)*e))) {              /* <prefix:Name>value</prefix:Name> */
            const char *gt = strchr(e, '>');
            if (!gt || gt[-1] == '/') continue;
            char close[160];
            if ((size_t)(e - q) + 4 > sizeof close) continue;
            snprintf(close, sizeof close, "</%.*s>", (int)(e - q), q);
            const char *v = gt + 1, *ve = strstr(v, close);
            if (!ve) continue;
            if (memmem(v, (size_t)(ve - v), "<rdf:li", 7)) {
                for (const char *li = v; (li = memmem(li, (size_t)(ve - li), "<rdf:li", 7)); ) {
                    const char *s = strchr(li, '>'), *t = s ? strstr(s, "</rdf:li>") : NULL;
                    if (!s || !t || t > ve) break;
                    if (o.n) { put(&o, ",", 1); o.n--; }
                    if (s[-1] != '/') unescape(&o, s + 1, (size_t)(t - s - 1));
                    li = t;
                }
            } else if (!memchr(v, '<', (size_t)(ve - v))) unescape(&o, v, (size_t)(ve - v));
            else continue; /* a structure, not a simple value */
        } else continue;
        if (!o.s) continue;
        char *s = o.s, *t = s + o.n;
        while (isspace((unsigned char)*s)) s++;
        while (t > s && isspace((unsigned char)t[-1])) t--;
        *t = 0;
        if (!*s) { free(o.s); continue; }
        memmove(o.s, s, (size_t)(t - s) + 1);
        return o.s;
    }
    return NULL;
}

static char *first_prop(const char *path, const char *const *names) {
    pthread_mutex_lock(&g_mu);
    const char *x = xmp_of(path);
    char *v = NULL;
    for (; x && *names && !v; names++) v = prop(x, *names);
    pthread_mutex_unlock(&g_mu);
    return v;
}

/* A decimal number as the C# side's Convert.ToSingle reads it: [+-]digits[.digits][e[+-]digits]. */
static int is_number(const char *s, size_t n) {
    size_t i = 0, d = 0;
    if (i < n && (s[i] == '+' || s[i] == '-')) i++;
    while (i < n && isdigit((unsigned char)s[i])) { i++; d++; }
    if (i < n && s[i] == '.') { i++; while (i < n && isdigit((unsigned char)s[i])) { i++; d++; } }
    if (d && i < n && (s[i] == 'e' || s[i] == 'E')) {
        i++;
        if (i < n && (s[i] == '+' || s[i] == '-')) i++;
        if (i >= n || !isdigit((unsigned char)s[i])) return 0;
        while (i < n && isdigit((unsigned char)s[i])) i++;
    }
    return d && i == n;
}

/* Rewrites a list of numbers separated by commas, blanks or semicolons as "a,b,c"; NULL if any item is not a number. */
static char *number_list(char *v) {
    if (!v) return NULL;
    char *o = v, *p = v;
    while (*p) {
        while (*p && (isspace((unsigned char)*p) || *p == ',' || *p == ';')) p++;
        if (!*p) break;
        char *s = p;
        while (*p && !isspace((unsigned char)*p) && *p != ',' && *p != ';') p++;
        if (!is_number(s, (size_t)(p - s))) { free(v); return NULL; }
        if (o != v) *o++ = ',';
        memmove(o, s, (size_t)(p - s)); o += p - s;
    }
    *o = 0;
    if (!*v) { free(v); return NULL; }
    return v;
}

/* Result strings live in a per-thread, per-function buffer until that function is called again on the same thread. */
enum { R_HEADING, R_PARAM, R_SN, R_DIST, R_ROT, R_VERT, R_COUNT };
static __thread char *tl_result[R_COUNT];

static const char *keep(int slot, char *v) {
    free(tl_result[slot]);
    return tl_result[slot] = v;
}

static const char *const N_HEADING[] = { "PoseHeadingDegrees", NULL };
static const char *const N_PARAM[] = { "PiStitchParam", "StitchParam", NULL };
static const char *const N_SN[] = { "DeviceSN", "SerialNumber", "BodySerialNumber", "CameraSerialNumber", NULL };
static const char *const N_DIST[] = { "StitchDistance", NULL };
static const char *const N_ROT[] = { "RotationVector", NULL };
static const char *const N_VERT[] = { "VerticalVector", NULL };
static const char *const N_FLOW[] = { "UseOpticalFlow", NULL };
static const char *const N_FIRST_US[] = { "FirstFrameUsUTC", NULL };
static const char *const N_FIRST_DATE[] = { "FirstPhotoDate", NULL };

/* Degrees as a number string, e.g. "123.5". */
EXPORT const char *getHeading(const char *path) {
    char *v = first_prop(path, N_HEADING);
    if (v && !is_number(v, strlen(v))) { free(v); v = NULL; }
    return keep(R_HEADING, v);
}

EXPORT const char *getPiStitchParam(const char *path) { return keep(R_PARAM, first_prop(path, N_PARAM)); }
EXPORT const char *getDeviceSN(const char *path) { return keep(R_SN, first_prop(path, N_SN)); }

/* "distance[;…]": the text before the first ';' must be a number (-1 means automatic). */
EXPORT const char *getStitchDistance(const char *path) {
    char *v = first_prop(path, N_DIST);
    if (v && !is_number(v, strcspn(v, ";"))) { free(v); v = NULL; }
    return keep(R_DIST, v);
}

/* "x,y,z" */
EXPORT const char *getRotationVector(const char *path) { return keep(R_ROT, number_list(first_prop(path, N_ROT))); }
EXPORT const char *getVerticalVector(const char *path) { return keep(R_VERT, number_list(first_prop(path, N_VERT))); }

/* 4-byte BOOL */
EXPORT int getUseOpticalFlow(const char *path) {
    char *v = first_prop(path, N_FLOW);
    int r = v && (!strcasecmp(v, "true") || !strcasecmp(v, "yes") || (is_number(v, strlen(v)) && atof(v) != 0));
    free(v);
    return r;
}

/* Microseconds since 1970 UTC of the first frame: FirstFrameUsUTC, else GPano:FirstPhotoDate (ISO 8601); 0 if absent. */
EXPORT int64_t getFirstFrameUsUTC(const char *path) {
    char *v = first_prop(path, N_FIRST_US);
    int64_t r = 0;
    if (v && is_number(v, strlen(v))) r = strtoll(v, NULL, 10);
    free(v);
    if (r || !(v = first_prop(path, N_FIRST_DATE))) return r;
    struct tm tm = {0};
    int y, mo, d, h = 0, mi = 0, n = 0, consumed = 0;
    double sec = 0;
    if (sscanf(v, "%d-%d-%d%n", &y, &mo, &d, &consumed) == 3) {
        const char *p = v + consumed;
        if (*p == 'T' && sscanf(p + 1, "%d:%d%n", &h, &mi, &n) == 2) {
            p += 1 + n;
            if (*p == ':' && sscanf(p + 1, "%lf%n", &sec, &n) == 1) p += 1 + n;
        }
        tm.tm_year = y - 1900; tm.tm_mon = mo - 1; tm.tm_mday = d; tm.tm_hour = h; tm.tm_min = mi;
        int64_t t = (int64_t)timegm(&tm);
        long oh = 0, om = 0;
        int sign = *p == '+' ? 1 : *p == '-' ? -1 : 0;
        if (sign && sscanf(p + 1, "%2ld:%2ld", &oh, &om) >= 1) t -= sign * (oh * 3600 + om * 60);
        r = t * 1000000 + (int64_t)(sec * 1e6);
    }
    free(v);
    return r;
}

/* Street View publishes 360 video with a Camera Motion Metadata track: true when a trak has a 'camm' sample entry. */
static int has_camm(const uint8_t *b, uint64_t n, int depth) {
    uint64_t off = 0;
    while (off + 8 <= n) {
        uint64_t size = be32(b + off);
        if (size < 8 || size > n - off) return 0;
        const uint8_t *t = b + off + 4, *body = b + off + 8;
        if (!memcmp(t, "stsd", 4) && size >= 24 && !memcmp(body + 12, "camm", 4)) return 1;
        if (depth < 6 && (!memcmp(t, "moov", 4) || !memcmp(t, "trak", 4) || !memcmp(t, "mdia", 4) || !memcmp(t, "minf", 4) || !memcmp(t, "stbl", 4)) &&
            has_camm(body, size - 8, depth + 1)) return 1;
        off += size;
    }
    return 0;
}

EXPORT int isGoogleStreetViewVideo(const char *path) {
    FILE *f = path ? fopen(path, "rb") : NULL;
    if (!f) return 0;
    uint8_t h[16];
    off_t pos = 0;
    int r = 0;
    while (!r && fseeko(f, pos, SEEK_SET) == 0 && fread(h, 1, 8, f) == 8) {
        uint64_t size = be32(h), hdr = 8;
        if (size == 1) { if (fread(h + 8, 1, 8, f) != 8) break; size = (uint64_t)be32(h + 8) << 32 | be32(h + 12); hdr = 16; }
        if (size < hdr) break;
        if (!memcmp(h + 4, "moov", 4) && size - hdr <= MAX_BOX) {
            uint8_t *b = malloc(size - hdr);
            if (b && fread(b, 1, size - hdr, f) == size - hdr) r = has_camm(b, size - hdr, 1);
            free(b);
            break;
        }
        pos += (off_t)size;
    }
    fclose(f);
    return r;
}
