/* Stand-in for the maker's PiReceiver library: a libavformat/libavcodec file and stream player (MediaPlayer_*) that hands real-time paced I420 frames to the caller's decode callback. */
#define _GNU_SOURCE
#include <stdarg.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <stdatomic.h>
#include <pthread.h>
#include <time.h>
#include <unistd.h>
#include <libavformat/avformat.h>
#include <libavcodec/avcodec.h>
#include <libswscale/swscale.h>
#include <libavutil/imgutils.h>
#include <libavutil/time.h>

#define EXPORT __attribute__((visibility("default")))

/* PIRecState and PIRecErrorCode as PiMediaPlayerCtrl.cs declares them. */
enum { ST_NOT_READY = 0, ST_RUNNING, ST_STOPPED, ST_FINISHING, ST_PAUSED };
enum { E_OK = 0, E_FAILED = -1, E_CANNOT_CONNECT = -2, E_NO_MORE_INPUT = -3, E_NO_VIDEO = -5,
       E_VDEC = -7, E_PARAMS = -10, E_DISCONNECT = -11, E_INVALID_CALL = -12, E_SEEK = -13,
       E_UNSUPPORTED = -14, EV_END_OF_STREAM = 101 };
enum { FRAME_I420 = 0 };

typedef void (*state_cb)(void *ctx, int64_t jsdk, int state, int err);
typedef void (*decode_cb)(void *ctx, int64_t jsdk, uint8_t *frame, int type, int w, int h, int64_t pts, int64_t vpts);

typedef struct Player {
    uintptr_t id;
    pthread_t thr;
    pthread_mutex_t mu;
    pthread_cond_t cv;
    /* control and reported values, under mu */
    int stop, paused, seek_req, show_one, eof, failed, self_free, state;
    int64_t seek_ms, pos_ms, dur_ms, dl_ms, live_delay_ms;
    int w, h;
    double fps;
    /* fixed at open */
    int is_file, timeout_ms;
    state_cb scb; void *sctx; decode_cb dcb; void *dctx; int64_t jsdk;
    /* worker only */
    AVFormatContext *fmt; AVCodecContext *dec; AVStream *st; int vidx;
    AVFrame *frm; AVPacket *pkt; struct SwsContext *sws;
    uint8_t *buf; int ow, oh, draining;
    int64_t start_ts, last_ms, deadline_us;
    atomic_int abort_io;
} Player;

#define MAXP 64
static Player *g_players[MAXP];
static pthread_mutex_t g_mu = PTHREAD_MUTEX_INITIALIZER;
static uintptr_t g_next_id = 0x5a000;
static void *g_failed_ctx; /* the decode context whose open failure was last reported; a stop forgets it */
static pthread_once_t g_once = PTHREAD_ONCE_INIT;

static void init_once(void) { av_log_set_level(AV_LOG_ERROR); avformat_network_init(); }

static int64_t now_ms(void) { struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t); return (int64_t)t.tv_sec * 1000 + t.tv_nsec / 1000000; }

/* Handles are ids, never pointers: a stale or foreign IntPtr simply finds nothing. Caller holds g_mu. */
static Player *find(void *h) {
    for (int i = 0; i < MAXP; i++) if (g_players[i] && g_players[i]->id == (uintptr_t)h) return g_players[i];
    return NULL;
}

static int io_interrupt(void *o) {
    Player *p = o;
    if (atomic_load(&p->abort_io)) return 1;
    return p->deadline_us && av_gettime_relative() > p->deadline_us;
}

static void arm_deadline(Player *p, int ms) { p->deadline_us = ms > 0 ? av_gettime_relative() + (int64_t)ms * 1000 : 0; }

static void destroy(Player *p) {
    if (p->sws) sws_freeContext(p->sws);
    av_frame_free(&p->frm);
    av_packet_free(&p->pkt);
    avcodec_free_context(&p->dec);
    if (p->fmt) avformat_close_input(&p->fmt);
    free(p->buf);
    pthread_mutex_destroy(&p->mu);
    pthread_cond_destroy(&p->cv);
    free(p);
}

static int64_t ts_to_ms(Player *p, int64_t ts) { return av_rescale_q(ts - p->start_ts, p->st->time_base, (AVRational){1, 1000}); }

/* 1: a frame is in p->frm, 0: end of stream, <0: read error. */
static int next_frame(Player *p) {
    for (;;) {
        int r = avcodec_receive_frame(p->dec, p->frm);
        if (r == 0) return 1;
        if (r == AVERROR_EOF) return 0;
        if (r != AVERROR(EAGAIN)) return r;
        if (p->draining) return 0;
        arm_deadline(p, p->is_file ? 0 : (p->timeout_ms > 0 ? p->timeout_ms : 0));
        r = av_read_frame(p->fmt, p->pkt);
        if (r == AVERROR_EOF || (r < 0 && p->is_file && avio_feof(p->fmt->pb))) {
            avcodec_send_packet(p->dec, NULL);
            p->draining = 1;
            continue;
        }
        if (r < 0) return atomic_load(&p->abort_io) ? 0 : r;
        if (p->pkt->stream_index == p->vidx) {
            if (p->pkt->pts != AV_NOPTS_VALUE) {
                int64_t ms = ts_to_ms(p, p->pkt->pts);
                pthread_mutex_lock(&p->mu);
                if (ms > p->dl_ms) p->dl_ms = ms;
                pthread_mutex_unlock(&p->mu);
            }
            avcodec_send_packet(p->dec, p->pkt); /* damaged packets are skipped */
        }
        av_packet_unref(p->pkt);
    }
}

/* Packs the frame tightly as I420 at the session size fixed by the first frame (even width and height). */
static int convert(Player *p) {
    AVFrame *f = p->frm;
    if (!p->buf) {
        p->ow = f->width & ~1; p->oh = f->height & ~1;
        if (p->ow < 2 || p->oh < 2) return -1;
        if (!(p->buf = malloc((size_t)p->ow * p->oh * 3 / 2))) return -1;
        pthread_mutex_lock(&p->mu); p->w = p->ow; p->h = p->oh; pthread_mutex_unlock(&p->mu);
    }
    int ow = p->ow, oh = p->oh;
    uint8_t *dst[4] = { p->buf, p->buf + ow * oh, p->buf + ow * oh + (ow / 2) * (oh / 2), NULL };
    int dls[4] = { ow, ow / 2, ow / 2, 0 };
    if ((f->format == AV_PIX_FMT_YUV420P || f->format == AV_PIX_FMT_YUVJ420P) && f->width >= ow && f->height >= oh && f->width <= ow + 1 && f->height <= oh + 1) {
        for (int pl = 0; pl < 3; pl++) {
            int cw = pl ? ow / 2 : ow, ch = pl ? oh / 2 : oh;
            for (int y = 0; y < ch; y++) memcpy(dst[pl] + y * cw, f->data[pl] + (ptrdiff_t)y * f->linesize[pl], cw);
        }
        return 0;
    }
    p->sws = sws_getCachedContext(p->sws, f->width, f->height, f->format, ow, oh, AV_PIX_FMT_YUV420P, SWS_BILINEAR, NULL, NULL, NULL);
    if (!p->sws) return -1;
    sws_scale(p->sws, (const uint8_t *const *)f->data, f->linesize, 0, f->height, dst, dls);
    return 0;
}

static int do_seek(Player *p, int64_t ms) {
    int64_t ts = av_rescale_q(ms, (AVRational){1, 1000}, p->st->time_base) + p->start_ts;
    int r = av_seek_frame(p->fmt, p->vidx, ts, AVSEEK_FLAG_BACKWARD);
    if (r < 0) r = avformat_seek_file(p->fmt, -1, INT64_MIN, av_rescale(ms, AV_TIME_BASE, 1000) + (p->fmt->start_time == AV_NOPTS_VALUE ? 0 : p->fmt->start_time), INT64_MAX, 0);
    avcodec_flush_buffers(p->dec);
    p->draining = 0;
    return r;
}

static void report(Player *p, int state, int err) { if (p->scb) p->scb(p->sctx, p->jsdk, state, err); }

static void *worker(void *arg) {
    Player *p = arg;
    int64_t base_wall = 0, base_ms = 0, skip_before = INT64_MIN;
    int rebase = 1;
    report(p, ST_RUNNING, 0);
    for (;;) {
        pthread_mutex_lock(&p->mu);
        while (!p->stop && !p->seek_req && ((p->paused && !p->show_one) || p->eof || p->failed))
            pthread_cond_wait(&p->cv, &p->mu);
        if (p->stop) { pthread_mutex_unlock(&p->mu); break; }
        if (p->seek_req) {
            int64_t ms = p->seek_ms;
            p->seek_req = 0;
            pthread_mutex_unlock(&p->mu);
            if (do_seek(p, ms) < 0) {
                pthread_mutex_lock(&p->mu); int st = p->state; pthread_mutex_unlock(&p->mu);
                report(p, st, E_SEEK);
            }
            skip_before = ms; rebase = 1;
            continue;
        }
        pthread_mutex_unlock(&p->mu);

        int r = next_frame(p);
        if (r <= 0) {
            pthread_mutex_lock(&p->mu);
            int stopping = p->stop || p->seek_req;
            if (!stopping) {
                if (r == 0) { p->eof = 1; p->state = ST_FINISHING; if (p->dur_ms > 0) p->pos_ms = p->dur_ms; }
                else { p->failed = 1; p->state = ST_STOPPED; }
            }
            pthread_mutex_unlock(&p->mu);
            if (!stopping) report(p, r == 0 ? ST_FINISHING : ST_STOPPED, r == 0 ? EV_END_OF_STREAM : (p->is_file ? E_FAILED : E_DISCONNECT));
            continue;
        }
        int64_t ts = p->frm->best_effort_timestamp;
        int64_t ms = ts == AV_NOPTS_VALUE ? p->last_ms + (p->fps > 0 ? (int64_t)(1000 / p->fps) : 40) : ts_to_ms(p, ts);
        p->last_ms = ms;
        if (ms < skip_before) { av_frame_unref(p->frm); continue; }
        skip_before = INT64_MIN;
        int cr = convert(p);
        av_frame_unref(p->frm);
        if (cr < 0) continue;

        /* Real-time pacing: frame ms maps to wall time base_wall + (ms - base_ms). */
        pthread_mutex_lock(&p->mu);
        int drop = 0;
        if (!p->show_one) {
            int64_t now = now_ms();
            if (rebase || ms - base_ms + base_wall > now + 2000 || now - (ms - base_ms + base_wall) > 1000) { base_wall = now; base_ms = ms; rebase = 0; }
            int64_t target = base_wall + (ms - base_ms);
            while (!p->stop && !p->seek_req && !p->paused && (now = now_ms()) < target) {
                struct timespec t; clock_gettime(CLOCK_MONOTONIC, &t);
                int64_t ns = t.tv_nsec + (target - now) * 1000000;
                t.tv_sec += ns / 1000000000; t.tv_nsec = ns % 1000000000;
                pthread_cond_timedwait(&p->cv, &p->mu, &t);
            }
            while (!p->stop && !p->seek_req && p->paused) { pthread_cond_wait(&p->cv, &p->mu); rebase = 1; }
            if (rebase) { base_wall = now_ms(); base_ms = ms; rebase = 0; }
            drop = p->stop || p->seek_req;
        }
        if (!drop) { p->show_one = 0; p->pos_ms = ms; }
        pthread_mutex_unlock(&p->mu);
        if (!drop && p->dcb) p->dcb(p->dctx, p->jsdk, p->buf, FRAME_I420, p->ow, p->oh, ms, ms);
    }
    pthread_mutex_lock(&p->mu);
    int self_free = p->self_free;
    pthread_mutex_unlock(&p->mu);
    if (self_free) destroy(p);
    return NULL;
}

/* Opens the source and its video decoder; returns E_OK or a negative PIRecErrorCode. */
static int open_source(Player *p, const char *url) {
    char *name = NULL;
    int r;
    if (!strncasecmp(url, "file://", 7) || !strstr(url, "://")) {
        const char *path = strncasecmp(url, "file://", 7) ? url : url + 7;
        p->is_file = 1;
        char *alt = strdup(path);
        if (!alt) return E_FAILED;
        if (access(path, R_OK) != 0) {
            for (char *c = alt; *c; c++) if (*c == '\\') *c = '/';
            if (access(alt, R_OK) != 0) { free(alt); return E_CANNOT_CONNECT; }
            path = alt;
        }
        name = malloc(strlen(path) + 6);
        if (name) { strcpy(name, "file:"); strcat(name, path); }
        free(alt);
        if (!name) return E_FAILED;
    } else if (!(name = strdup(url))) return E_FAILED;

    if (!(p->fmt = avformat_alloc_context())) { free(name); return E_FAILED; }
    p->fmt->interrupt_callback = (AVIOInterruptCB){ io_interrupt, p };
    arm_deadline(p, p->timeout_ms);
    r = avformat_open_input(&p->fmt, name, NULL, NULL);
    free(name);
    if (r < 0) return E_CANNOT_CONNECT;
    if (avformat_find_stream_info(p->fmt, NULL) < 0) return p->is_file ? E_FAILED : E_NO_MORE_INPUT;
    p->deadline_us = 0;
    const AVCodec *codec = NULL;
    p->vidx = av_find_best_stream(p->fmt, AVMEDIA_TYPE_VIDEO, -1, -1, &codec, 0);
    if (p->vidx == AVERROR_DECODER_NOT_FOUND) return E_UNSUPPORTED;
    if (p->vidx < 0) return E_NO_VIDEO;
    p->st = p->fmt->streams[p->vidx];
    if (!codec) return E_UNSUPPORTED;
    if (!(p->dec = avcodec_alloc_context3(codec)) || avcodec_parameters_to_context(p->dec, p->st->codecpar) < 0) return E_VDEC;
    p->dec->thread_count = 0;
    if (avcodec_open2(p->dec, codec, NULL) < 0) return E_VDEC;
    if (!(p->frm = av_frame_alloc()) || !(p->pkt = av_packet_alloc())) return E_FAILED;

    p->start_ts = p->st->start_time != AV_NOPTS_VALUE ? p->st->start_time : 0;
    if (p->fmt->duration > 0) p->dur_ms = av_rescale(p->fmt->duration, 1000, AV_TIME_BASE);
    else if (p->st->duration > 0) p->dur_ms = av_rescale_q(p->st->duration, p->st->time_base, (AVRational){1, 1000});
    AVRational fr = av_guess_frame_rate(p->fmt, p->st, NULL);
    p->fps = fr.num > 0 && fr.den > 0 ? av_q2d(fr) : 0;
    p->w = p->st->codecpar->width & ~1;
    p->h = p->st->codecpar->height & ~1;
    return E_OK;
}

/* One native symbol serves UNJniDecoder's three declarations: (…, decodeCb, ctx), (…, decodeCb, ctx, useHwDec) and
   (…, decodeCb, audioCb, lastPtsCb, seiCb, variableMsg, videoDecodeCtx, isMute, jSdkObject, isResample, isExport).
   Argument 7 is the decode context in the short layouts and the (null) audio callback in the long one. The trailing
   arguments are unnamed and read through va_arg only when it is null: named parameters past the 7th would let the
   compiler store into stack slots that a short-layout caller never passed (its own frame). */
EXPORT int MediaPlayer_Create(void **out, const char *url, int timeout_ms, state_cb scb, void *sctx, decode_cb dcb, void *a7, ...) {
    void *dctx = a7;
    int64_t jsdk = 0;
    if (!a7) {
        va_list ap;
        va_start(ap, a7);
        for (int i = 8; i <= 10; i++) (void)va_arg(ap, void *); /* lastPtsCb, seiCb, variableMsg */
        dctx = va_arg(ap, void *);                              /* videoDecodeCtx */
        (void)va_arg(ap, int);                                  /* isMute */
        jsdk = va_arg(ap, int64_t);                             /* jSdkObject */
        va_end(ap);
    }
    pthread_once(&g_once, init_once);
    if (!out) return E_PARAMS;
    *out = NULL;
    if (!url || !*url) return E_PARAMS;
    Player *p = calloc(1, sizeof *p);
    if (!p) return E_FAILED;
    pthread_mutex_init(&p->mu, NULL);
    pthread_condattr_t ca; pthread_condattr_init(&ca); pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
    pthread_cond_init(&p->cv, &ca); pthread_condattr_destroy(&ca);
    p->scb = scb; p->sctx = sctx; p->dcb = dcb; p->dctx = dctx; p->jsdk = jsdk; p->timeout_ms = timeout_ms;
    int r = open_source(p, url);
    if (r == E_OK) {
        p->state = ST_RUNNING;
        pthread_mutex_lock(&g_mu);
        int slot = -1;
        for (int i = 0; i < MAXP && slot < 0; i++) if (!g_players[i]) slot = i;
        if (slot >= 0) { p->id = g_next_id++; g_players[slot] = p; }
        if (slot >= 0 && pthread_create(&p->thr, NULL, worker, p) != 0) { g_players[slot] = NULL; slot = -1; }
        pthread_mutex_unlock(&g_mu);
        if (slot >= 0) { *out = (void *)p->id; return E_OK; }
        r = E_FAILED;
    }
    /* Failures the caller's retry cannot cure (a local file, no video, no decoder) are also reported through the
       state callback so the player's error dialog appears, once: the retries of the same caller (its decode
       context) fail silently until a stop, after which that context may be handed to the next open. Connection
       failures are left to the retry loop. */
    int is_file = p->is_file;
    destroy(p);
    if (scb && (is_file || (r != E_CANNOT_CONNECT && r != E_NO_MORE_INPUT))) {
        pthread_mutex_lock(&g_mu);
        int again = dctx == g_failed_ctx;
        g_failed_ctx = dctx;
        pthread_mutex_unlock(&g_mu);
        if (!again) scb(sctx, jsdk, ST_STOPPED, r);
    }
    return r;
}

/* Stops and frees the player; returns only after the worker (and any decode callback) has finished. */
EXPORT int MediaPlayer_Stop(void *h) {
    pthread_mutex_lock(&g_mu);
    g_failed_ctx = NULL;
    Player *p = find(h);
    for (int i = 0; p && i < MAXP; i++) if (g_players[i] == p) g_players[i] = NULL;
    pthread_mutex_unlock(&g_mu);
    if (!p) return E_INVALID_CALL;
    int self = pthread_equal(pthread_self(), p->thr);
    pthread_mutex_lock(&p->mu);
    p->stop = 1; p->state = ST_STOPPED; p->self_free = self;
    pthread_cond_broadcast(&p->cv);
    pthread_mutex_unlock(&p->mu);
    atomic_store(&p->abort_io, 1);
    if (self) { pthread_detach(p->thr); return E_OK; }
    pthread_join(p->thr, NULL);
    destroy(p);
    return E_OK;
}

#define WITH_PLAYER(h, missing) Player *p; pthread_mutex_lock(&g_mu); if (!(p = find(h))) { pthread_mutex_unlock(&g_mu); missing; return E_INVALID_CALL; } pthread_mutex_lock(&p->mu);
#define DONE pthread_mutex_unlock(&p->mu); pthread_mutex_unlock(&g_mu); return E_OK;

EXPORT int MediaPlayer_GetVideoInfo(void *h, int *w, int *hh, double *fps) {
    WITH_PLAYER(h, { if (w) *w = 0; if (hh) *hh = 0; if (fps) *fps = 0; })
    if (w) *w = p->w;
    if (hh) *hh = p->h;
    if (fps) *fps = p->fps;
    DONE
}

EXPORT int MediaPlayer_GetFileDuration(void *h, int *ms) {
    WITH_PLAYER(h, { if (ms) *ms = 0; })
    if (ms) *ms = (int)p->dur_ms;
    DONE
}

EXPORT int MediaPlayer_GetCurrentPosition(void *h, int *ms) {
    WITH_PLAYER(h, { if (ms) *ms = 0; })
    if (ms) *ms = (int)(p->pos_ms < 0 ? 0 : p->pos_ms);
    DONE
}

/* Files are wholly available; for streams it is the newest video packet read. */
EXPORT int MediaPlayer_GetCurrentDownloadPosition(void *h, int *ms) {
    WITH_PLAYER(h, { if (ms) *ms = 0; })
    if (ms) *ms = (int)(p->is_file && p->dur_ms > 0 ? p->dur_ms : (p->dl_ms < 0 ? 0 : p->dl_ms));
    DONE
}

/* No player: -1, which the callers' retry loop reads as "create again". */
EXPORT int MediaPlayer_GetCurrentState(void *h, int *state) {
    WITH_PLAYER(h, { if (state) *state = -1; })
    if (state) *state = p->state;
    DONE
}

EXPORT int MediaPlayer_Seek(void *h, int64_t ms) {
    WITH_PLAYER(h, {})
    int r = E_OK;
    if (!p->is_file && p->dur_ms <= 0) r = E_SEEK; /* live stream */
    else {
        if (ms < 0) ms = 0;
        if (p->dur_ms > 0 && ms > p->dur_ms) ms = p->dur_ms;
        p->seek_req = 1; p->seek_ms = ms; p->pos_ms = ms;
        p->show_one = p->paused; /* a seek while paused shows the frame at the new position */
        if (p->eof) { p->eof = 0; p->state = p->paused ? ST_PAUSED : ST_RUNNING; }
        pthread_cond_broadcast(&p->cv);
    }
    pthread_mutex_unlock(&p->mu); pthread_mutex_unlock(&g_mu);
    return r;
}

EXPORT int MediaPlayer_Pause(void *h) {
    WITH_PLAYER(h, {})
    if (!p->failed) { p->paused = 1; p->state = ST_PAUSED; pthread_cond_broadcast(&p->cv); }
    DONE
}

/* Resuming at the end of the stream plays again from the start. */
EXPORT int MediaPlayer_Resume(void *h) {
    WITH_PLAYER(h, {})
    if (!p->failed) {
        p->paused = 0; p->show_one = 0; p->state = ST_RUNNING;
        if (p->eof) { p->eof = 0; p->seek_req = 1; p->seek_ms = 0; p->pos_ms = 0; }
        pthread_cond_broadcast(&p->cv);
    }
    DONE
}

EXPORT int MediaPlayer_SetLiveMaxDelay(void *h, int ms) {
    WITH_PLAYER(h, {})
    p->live_delay_ms = ms;
    DONE
}

/* There is no Android surface on the desktop. */
EXPORT int MediaPlayer_SetAndroidSurfaceForVideoDecoder(void *h, void *surface) {
    (void)h; (void)surface;
    return E_INVALID_CALL;
}
