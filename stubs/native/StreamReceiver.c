/* Stand-in for the maker's StreamReceiver library: receives rtmp/rtsp/http(s) streams with libavformat, decodes them with libavcodec on a worker thread and fills an ARGB32 texture in the render event. */
#define _POSIX_C_SOURCE 200809L
#include <libavformat/avformat.h>
#include <libavcodec/avcodec.h>
#include <libswscale/swscale.h>
#include <libavutil/time.h>
#include <libavutil/imgutils.h>
#include <pthread.h>
#include <netdb.h>
#include <errno.h>
#include <stdio.h>
#include <stdarg.h>
#include <time.h>
#include <stdlib.h>
#include <string.h>

typedef void (*ParamCb)(const char *buf, int size, int videoCount, int width, int height);
typedef void (*TexCb)(int index, int width, int height, int isHardware, void *y, void *u, void *v);
typedef void (*AudioCfgCb)(int sampleRate, int mode);
typedef void (*BufCb)(const void *buf, int size);
typedef void (*DistCb)(float distance);
typedef void (*EndCb)(int isPause);
typedef void (*LogCb)(int level, const char *msg);

enum { ST_STOPED, ST_CONNECTING, ST_PLAYING };
enum { E_NONE = 0, E_OPEN_CONNECT_STREAM = -3, E_DNS = -6, E_SOCKET_CONNECT = -7, E_CONNECT = -13,
       E_CONN_LOST = -14, E_CORRUPT = -16, E_MEM = -17, E_NO_PROTOCOL = -22, E_GENERIC = -26, E_STREAM_END = -28 };

static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t cv = PTHREAD_COND_INITIALIZER;
static pthread_t worker;
static volatile int stop_req;
static int joinable, state, error, pkts, vframes, aframes, bitrate, codec_id, buffer_ms = 3000;
static int64_t last_vframe_us, last_rate_us, io_start_us, io_limit_us;
static char *url;
static struct { ParamCb param; TexCb tex; AudioCfgCb audio; BufCb mark; DistCb dist; EndCb end; LogCb log; BufCb cmd, diy; } cb;
/* latest decoded frame (ARGB, top-down) and the texture buffer handed to the C# side (ARGB32, rows bottom-up) */
static uint8_t *stage; static int sw, sh; static unsigned seq, shown;
static uint8_t *tex[4]; static int tw, th, tl, lenses = 1;   /* one texture per lens, each a column of the frame */
/* the receiver parameters that the stream's metadata (FLV onMetaData) names; a non-empty param means four fisheye lenses */
static char meta[1024];
static void *ext[3];   /* buffers set by SetTextureIdFromUnity (index 0) */
/* decoded audio: interleaved float ring */
static float *ring; static int rcap, rlen, rpos, rch;

static void logf_(int level, const char *fmt, ...) {
    char b[512]; va_list ap; va_start(ap, fmt); vsnprintf(b, sizeof b, fmt, ap); va_end(ap);
    LogCb f = cb.log; if (f) f(level, b);
}
static int set_error(int e) { pthread_mutex_lock(&mx); error = e; state = ST_STOPED; pthread_mutex_unlock(&mx); return e; }

static int interrupt_cb(void *opaque) {
    (void)opaque;
    return stop_req || (io_start_us && av_gettime_relative() - io_start_us > io_limit_us);
}

/* waits until the wall clock reaches t (us), or a stop request; returns nonzero on stop */
static int wait_until(int64_t t) {
    pthread_mutex_lock(&mx);
    while (!stop_req) {
        int64_t d = t - av_gettime_relative();
        if (d <= 0) break;
        if (d > 100000) d = 100000;
        struct timespec ts; clock_gettime(CLOCK_REALTIME, &ts);
        int64_t ns = ts.tv_nsec + d * 1000; ts.tv_sec += ns / 1000000000; ts.tv_nsec = ns % 1000000000;
        pthread_cond_timedwait(&cv, &mx, &ts);
    }
    int s = stop_req; pthread_mutex_unlock(&mx); return s;
}

static int open_error(int r) {
    if (r == AVERROR(ECONNREFUSED) || r == AVERROR(ETIMEDOUT) || r == AVERROR(EHOSTUNREACH) || r == AVERROR(ENETUNREACH)) return E_SOCKET_CONNECT;
    if (r == AVERROR_PROTOCOL_NOT_FOUND) return E_NO_PROTOCOL;
    if (r == AVERROR(ENOMEM)) return E_MEM;
    if (r == AVERROR_INVALIDDATA || r == AVERROR_STREAM_NOT_FOUND || r == AVERROR_EOF || r == AVERROR(ENOENT) || r == AVERROR_EXIT ||
        r == AVERROR_HTTP_BAD_REQUEST ||
        r == AVERROR_HTTP_UNAUTHORIZED || r == AVERROR_HTTP_FORBIDDEN || r == AVERROR_HTTP_NOT_FOUND || r == AVERROR_HTTP_OTHER_4XX || r == AVERROR_HTTP_SERVER_ERROR) return E_OPEN_CONNECT_STREAM;
    return E_CONNECT;
}

static int flv_codec_id(enum AVCodecID id) {
    switch (id) { case AV_CODEC_ID_H264: return 7; case AV_CODEC_ID_HEVC: return 12; case AV_CODEC_ID_FLV1: return 2;
                  case AV_CODEC_ID_VP6F: return 4; case AV_CODEC_ID_VP6A: return 5; default: return 0; }
}

/* publishes a decoded video frame: converts to ARGB, swaps it in, reports params/texture on the first frame of a size */
static void publish(AVFrame *f, struct SwsContext **sws, uint8_t **work, AVStream *st) {
    int w = f->width, h = f->height;
    *sws = sws_getCachedContext(*sws, w, h, f->format, w, h, AV_PIX_FMT_ARGB, SWS_BILINEAR, NULL, NULL, NULL);
    if (!*sws) return;
    pthread_mutex_lock(&mx);
    int resized = (w != sw || h != sh);
    if (resized) { av_free(*work); *work = av_malloc((size_t)w * h * 4); av_free(stage); stage = av_malloc((size_t)w * h * 4); sw = w; sh = h; }
    pthread_mutex_unlock(&mx);
    if (!*work || !stage) return;
    uint8_t *dst[4] = { *work }; int ls[4] = { w * 4 };
    sws_scale(*sws, (const uint8_t *const *)f->data, f->linesize, 0, h, dst, ls);
    int newtex = 0;
    pthread_mutex_lock(&mx);
    uint8_t *t = stage; stage = *work; *work = t; seq++;
    vframes += lenses; last_vframe_us = av_gettime_relative();   /* a fisheye frame is one decode per lens */
    if (w / lenses != tw || h != th || lenses != tl) {   /* old buffers stay allocated: a Texture2D may still read them */
        tw = w / lenses; th = h; tl = lenses; newtex = 1;
        for (int i = 0; i < lenses; i++) tex[i] = calloc((size_t)tw * h, 4);
    }
    int first = state != ST_PLAYING; state = ST_PLAYING;
    pthread_mutex_unlock(&mx);
    if (first || newtex) {
        AVRational fr = st->avg_frame_rate.num ? st->avg_frame_rate : st->r_frame_rate;
        char p[1400];
        int n = snprintf(p, sizeof p, "%swidth=%d\nheight=%d\nfps=%.2f\ncodec=%s\n", meta, w, h, fr.den ? av_q2d(fr) : 0.0, avcodec_get_name(st->codecpar->codec_id));
        if (cb.param) cb.param(p, n, tl, w, h);
        for (int i = 0; i < tl; i++) if (cb.tex) cb.tex(i, tw, th, 1, tex[i], NULL, NULL);
        logf_(0, "StreamReceiver: playing %dx%d", w, h);
    }
}

/* the camera's data rides in user-data SEI before a picture: a 16-byte UUID names it, the rest goes to the C# side as it is */
static const char DIY_UUID[] = "streamrx-diydata", CMD_UUID[] = "streamrx-command";
static void camera_data(const AVFrame *f) {
    for (int i = 0; i < f->nb_side_data; i++) {
        const AVFrameSideData *sd = f->side_data[i];
        if (sd->type != AV_FRAME_DATA_SEI_UNREGISTERED || sd->size <= 16) continue;
        BufCb to = !memcmp(sd->data, DIY_UUID, 16) ? cb.diy : !memcmp(sd->data, CMD_UUID, 16) ? cb.cmd : NULL;
        if (to) to(sd->data + 16, (int)sd->size - 16);
    }
}

static float sample_at(const AVFrame *f, int fmt, int ch, int i, int nch) {
    int planar = av_sample_fmt_is_planar(fmt);
    const uint8_t *b = planar ? f->extended_data[ch] : f->extended_data[0];
    int k = planar ? i : i * nch + ch;
    switch (av_get_packed_sample_fmt(fmt)) {
    case AV_SAMPLE_FMT_U8: return (b[k] - 128) / 128.0f;
    case AV_SAMPLE_FMT_S16: return ((const int16_t *)b)[k] / 32768.0f;
    case AV_SAMPLE_FMT_S32: return ((const int32_t *)b)[k] / 2147483648.0f;
    case AV_SAMPLE_FMT_FLT: return ((const float *)b)[k];
    case AV_SAMPLE_FMT_DBL: return (float)((const double *)b)[k];
    default: return 0;
    }
}

static void push_audio(const AVFrame *f, int nch) {
    pthread_mutex_lock(&mx);
    aframes++;
    if (ring && rch) {
        for (int i = 0; i < f->nb_samples; i++) {
            if (rlen + rch > rcap) { rpos = (rpos + rch) % rcap; rlen -= rch; }   /* drop the oldest */
            for (int c = 0; c < rch; c++) ring[(rpos + rlen + c) % rcap] = sample_at(f, f->format, c < nch ? c : nch - 1, i, nch);
            rlen += rch;
        }
    }
    pthread_mutex_unlock(&mx);
}

static void *run(void *arg) {
    (void)arg;
    AVFormatContext *fc = NULL; AVCodecContext *vc = NULL, *ac = NULL; AVPacket *pkt = av_packet_alloc(); AVFrame *fr = av_frame_alloc();
    struct SwsContext *sws = NULL; uint8_t *work = NULL; AVDictionary *opt = NULL;
    int tmo_ms = buffer_ms > 0 ? buffer_ms : 3000, ended = 0, r, vi, ai;
    char proto[16], host[256], path[8];
    int port;
    if (!pkt || !fr) { set_error(E_MEM); goto done; }
    if (!strstr(url, "://")) { set_error(E_NO_PROTOCOL); goto done; }
    av_url_split(proto, sizeof proto, NULL, 0, host, sizeof host, &port, path, sizeof path, url);
    if (host[0]) {
        struct addrinfo hints = { .ai_socktype = SOCK_STREAM }, *ai0 = NULL;
        if (getaddrinfo(host, NULL, &hints, &ai0) != 0) { logf_(2, "StreamReceiver: cannot resolve %s", host); set_error(E_DNS); goto done; }
        freeaddrinfo(ai0);
    }
    if (!(fc = avformat_alloc_context())) { set_error(E_MEM); goto done; }
    fc->interrupt_callback.callback = interrupt_cb;
    if (!strncmp(proto, "rtmp", 4)) av_dict_set_int(&opt, "rtmp_buffer", tmo_ms, 0);
    av_dict_set_int(&opt, "analyzeduration", 1000000, 0);   /* live: start after a second of stream, not five */
    /* the TCP connect keeps libavformat's own limit; a server that accepts and never answers is given up after 20 s, past the player's own 15 s wait */
    io_limit_us = 20000000; io_start_us = av_gettime_relative();
    r = avformat_open_input(&fc, url, NULL, &opt);
    if (r < 0) { logf_(2, "StreamReceiver: open %s failed: %s", url, av_err2str(r)); set_error(stop_req ? E_NONE : open_error(r)); fc = NULL; goto done; }
    io_limit_us = (int64_t)(tmo_ms + 2000) * 1000; io_start_us = av_gettime_relative();   /* no data for that long: a stall */
    r = avformat_find_stream_info(fc, NULL);
    io_start_us = 0;
    vi = av_find_best_stream(fc, AVMEDIA_TYPE_VIDEO, -1, -1, NULL, 0);
    if (stop_req) goto done;
    if (r < 0 || vi < 0) { logf_(2, "StreamReceiver: no video stream in %s", url); set_error(r == AVERROR_EXIT ? E_CONN_LOST : E_OPEN_CONNECT_STREAM); goto done; }
    AVStream *vst = fc->streams[vi];
    static const char *keys[] = { "stitch_distance", "sn", "logo_size", "model", "focus_area" };
    const AVDictionaryEntry *me = av_dict_get(fc->metadata, "param", NULL, 0);
    int fisheye = me && me->value[0], ml = snprintf(meta, sizeof meta, "param=%s\n", me ? me->value : "");
    for (int k = 0; k < 5; k++)
        if ((me = av_dict_get(fc->metadata, keys[k], NULL, 0)) && ml < (int)sizeof meta) ml += snprintf(meta + ml, sizeof meta - ml, "%s=%s\n", keys[k], me->value);
    pthread_mutex_lock(&mx); lenses = fisheye ? 4 : 1; pthread_mutex_unlock(&mx);
    const AVCodec *dec = avcodec_find_decoder(vst->codecpar->codec_id);
    if (!dec || !(vc = avcodec_alloc_context3(dec)) || avcodec_parameters_to_context(vc, vst->codecpar) < 0 || avcodec_open2(vc, dec, NULL) < 0) {
        logf_(2, "StreamReceiver: no decoder for %s", avcodec_get_name(vst->codecpar->codec_id)); set_error(E_GENERIC); goto done;
    }
    pthread_mutex_lock(&mx); codec_id = flv_codec_id(vst->codecpar->codec_id); pthread_mutex_unlock(&mx);
    ai = av_find_best_stream(fc, AVMEDIA_TYPE_AUDIO, -1, vi, NULL, 0);
    if (ai >= 0) {
        const AVCodec *adec = avcodec_find_decoder(fc->streams[ai]->codecpar->codec_id);
        if (adec && (ac = avcodec_alloc_context3(adec)) && avcodec_parameters_to_context(ac, fc->streams[ai]->codecpar) >= 0 && avcodec_open2(ac, adec, NULL) >= 0 && ac->sample_rate > 0) {
            int nch = ac->ch_layout.nb_channels > 0 ? ac->ch_layout.nb_channels : 1;
            pthread_mutex_lock(&mx);
            rch = nch > 2 ? 2 : nch; rcap = ac->sample_rate * rch * 2; rlen = rpos = 0; free(ring); ring = malloc(sizeof(float) * rcap);
            pthread_mutex_unlock(&mx);
            if (cb.audio) cb.audio(ac->sample_rate, rch == 1 ? 1 : 2);
        } else { avcodec_free_context(&ac); ai = -1; }
    }
    logf_(0, "StreamReceiver: opened %s (%s%s)", url, avcodec_get_name(vst->codecpar->codec_id), ai >= 0 ? ", audio" : "");
    int64_t base_pts = AV_NOPTS_VALUE, base_wall = 0, rate_bytes = 0;
    last_rate_us = av_gettime_relative();
    while (!stop_req) {
        io_start_us = av_gettime_relative();
        r = av_read_frame(fc, pkt);
        io_start_us = 0;
        if (r == AVERROR(EAGAIN)) { av_usleep(5000); continue; }
        if (r < 0) {
            if (stop_req) break;
            if (fc->pb && fc->pb->error < 0 && fc->pb->error != AVERROR_EOF) r = fc->pb->error;   /* an I/O error surfaces as EOF */
            else if (r == AVERROR_EOF || (fc->pb && avio_feof(fc->pb))) ended = 1;
            if (!ended) {
                logf_(2, "StreamReceiver: read failed: %s", av_err2str(r));
                set_error(r == AVERROR_EXIT || r == AVERROR(ETIMEDOUT) || r == AVERROR(EIO) || r == AVERROR(ECONNRESET) || r == AVERROR(EPIPE) ? E_CONN_LOST : E_CORRUPT);
                break;
            }
            av_packet_unref(pkt); /* flush the decoder below */
        }
        int64_t now = av_gettime_relative();
        pthread_mutex_lock(&mx);
        if (!ended) { pkts++; rate_bytes += pkt->size; }
        if (now - last_rate_us >= 1000000) { bitrate = (int)(rate_bytes * 1000000 / (now - last_rate_us)); rate_bytes = 0; last_rate_us = now; }
        pthread_mutex_unlock(&mx);
        if (ended || pkt->stream_index == vi) {
            avcodec_send_packet(vc, ended ? NULL : pkt);
            while (!stop_req && avcodec_receive_frame(vc, fr) == 0) {
                int64_t pts = fr->best_effort_timestamp;
                if (pts != AV_NOPTS_VALUE) {   /* pace in real time by the frame's timestamp */
                    int64_t t = av_rescale_q(pts, vst->time_base, AV_TIME_BASE_Q), wall = av_gettime_relative();
                    if (base_pts == AV_NOPTS_VALUE || t - base_pts + base_wall > wall + 2000000 || t - base_pts + base_wall < wall - 1000000) { base_pts = t; base_wall = wall; }
                    if (wait_until(base_wall + t - base_pts)) break;
                }
                camera_data(fr);
                publish(fr, &sws, &work, vst);
                av_frame_unref(fr);
            }
        } else if (pkt->stream_index == ai && ac) {
            if (avcodec_send_packet(ac, pkt) >= 0)
                while (avcodec_receive_frame(ac, fr) == 0) { push_audio(fr, ac->ch_layout.nb_channels > 0 ? ac->ch_layout.nb_channels : 1); av_frame_unref(fr); }
        }
        av_packet_unref(pkt);
        if (ended) break;
    }
    if (ended && !stop_req) {
        int got; pthread_mutex_lock(&mx); got = vframes; pthread_mutex_unlock(&mx);
        logf_(got ? 0 : 2, "StreamReceiver: end of stream after %d frames", got);
        set_error(got ? E_STREAM_END : E_OPEN_CONNECT_STREAM);
        if (cb.end) cb.end(0);
    }
done:
    av_dict_free(&opt);
    avcodec_free_context(&vc); avcodec_free_context(&ac);
    if (fc) avformat_close_input(&fc);
    av_packet_free(&pkt); av_frame_free(&fr); sws_freeContext(sws); av_free(work);
    pthread_mutex_lock(&mx); if (state != ST_STOPED) state = ST_STOPED; bitrate = 0; pthread_mutex_unlock(&mx);
    return NULL;
}

static void network_init(void) { avformat_network_init(); if (av_log_get_level() > AV_LOG_ERROR) av_log_set_level(AV_LOG_ERROR); }

void Release(void) {
    pthread_mutex_lock(&mx); stop_req = 1; pthread_cond_broadcast(&cv); pthread_mutex_unlock(&mx);
    if (joinable) { pthread_join(worker, NULL); joinable = 0; }
    pthread_mutex_lock(&mx);
    stop_req = 0; state = ST_STOPED; error = E_NONE; pkts = vframes = aframes = bitrate = codec_id = 0; last_vframe_us = 0;
    av_free(stage); stage = NULL; sw = sh = 0; seq = shown = 0; rlen = rpos = 0;
    free(url); url = NULL; memset(&cb, 0, sizeof cb);
    pthread_mutex_unlock(&mx);
}

int Init(const char *u, int bufferTimeMs, int tryHWDecode, ParamCb p, TexCb t, AudioCfgCb a, BufCb w, DistCb d, EndCb e, LogCb l) {
    BufCb cmd = cb.cmd, diy = cb.diy;
    Release();
    static pthread_once_t once = PTHREAD_ONCE_INIT; pthread_once(&once, network_init);
    if (!u) return -1;
    pthread_mutex_lock(&mx);
    url = strdup(u); if (bufferTimeMs > 0) buffer_ms = bufferTimeMs;
    cb.param = p; cb.tex = t; cb.audio = a; cb.mark = w; cb.dist = d; cb.end = e; cb.log = l; cb.cmd = cmd; cb.diy = diy;
    state = ST_CONNECTING; error = E_NONE;
    pthread_mutex_unlock(&mx);
    logf_(0, "StreamReceiver: connecting %s (buffer %d ms, hardware decode %s: decoding in software)", u, buffer_ms, tryHWDecode ? "requested" : "off");
    if (pthread_create(&worker, NULL, run, NULL) != 0) { set_error(E_GENERIC); return -1; }
    joinable = 1;
    return 0;
}

/* render event: copies the newest frame into the lens textures (and the caller's buffer, if set) */
static void on_render(int eventId) {
    (void)eventId;
    pthread_mutex_lock(&mx);
    if (seq != shown && stage) {
        if (tl && tw == sw / tl && th == sh)
            for (int i = 0; i < tl; i++)
                for (int y = 0; y < sh; y++) memcpy(tex[i] + (size_t)(sh - 1 - y) * tw * 4, stage + (size_t)y * sw * 4 + (size_t)i * tw * 4, (size_t)tw * 4);
        if (ext[0])
            for (int y = 0; y < sh; y++) memcpy((uint8_t *)ext[0] + (size_t)(sh - 1 - y) * sw * 4, stage + (size_t)y * sw * 4, (size_t)sw * 4);
        shown = seq;
    }
    pthread_mutex_unlock(&mx);
}
void *GetRenderEventFunc(void) { return (void *)on_render; }

void GetState(int *s, int *e) { pthread_mutex_lock(&mx); if (s) *s = state; if (e) *e = error; pthread_mutex_unlock(&mx); }
void GetDebugInfo(int *rtmpCount, int *decodedVideo, int *decodedAudio) {
    pthread_mutex_lock(&mx);
    if (rtmpCount) *rtmpCount = pkts;
    if (decodedVideo) *decodedVideo = vframes;
    if (decodedAudio) *decodedAudio = aframes;
    pthread_mutex_unlock(&mx);
}
int IsDecoding(void) {
    pthread_mutex_lock(&mx); int r = state == ST_PLAYING && av_gettime_relative() - last_vframe_us < 3000000; pthread_mutex_unlock(&mx); return r;
}
void SetBufferTimeMs(int ms) { pthread_mutex_lock(&mx); if (ms > 0) buffer_ms = ms; pthread_mutex_unlock(&mx); }
int GetCurrentStreamBitrate(void) {
    pthread_mutex_lock(&mx); int r = (state != ST_STOPED && av_gettime_relative() - last_rate_us < 3000000) ? bitrate : 0; pthread_mutex_unlock(&mx); return r;
}
int GetCurrentVideoCodeId(void) { pthread_mutex_lock(&mx); int r = codec_id; pthread_mutex_unlock(&mx); return r; }

/* fills `size` floats of interleaved audio for `channels` output channels; silence when nothing is buffered */
void CopyAudioData(float *data, int size, int channels) {
    if (!data || size <= 0) return;
    if (channels <= 0) channels = 1;
    pthread_mutex_lock(&mx);
    for (int i = 0; i + channels <= size; i += channels) {
        if (ring && rch && rlen >= rch) {
            for (int c = 0; c < channels; c++) data[i + c] = ring[(rpos + (c < rch ? c : rch - 1)) % rcap];
            rpos = (rpos + rch) % rcap; rlen -= rch;
        } else for (int c = 0; c < channels; c++) data[i + c] = 0;
    }
    pthread_mutex_unlock(&mx);
}

int SetTextureIdFromUnity(int index, void *y, void *u, void *v) {
    if (index != 0) return -1;   /* an equirect stream has one texture */
    pthread_mutex_lock(&mx); ext[0] = y; ext[1] = u; ext[2] = v; shown = seq - 1; pthread_mutex_unlock(&mx);
    return 0;
}
void SetOnCommandCallback(BufCb f) { pthread_mutex_lock(&mx); cb.cmd = f; pthread_mutex_unlock(&mx); }
void SetDiyDataCallback(BufCb f) { pthread_mutex_lock(&mx); cb.diy = f; pthread_mutex_unlock(&mx); }
