/* Stand-in for the B-series vendor codec library HH5KDecoder.dll, as 001 b900Decoder (Decoder.cs,
 * Encoder.cs) calls it: HHVideo_* decodes one frame, HHAudio_* decodes or encodes audio, all through
 * Debian's FFmpeg (libavcodec 59, libswscale 6). A frame may start with the vendor's 12-byte
 * HV_FRAME_HEAD (00 00 01 flag, byte count, timestamp) and a 32-byte extension head (flag 0x06070809);
 * both are skipped, as is the 4-byte HiSilicon audio head (00 01 words 00).
 * Video codec from HHAV_INFO.nVideoEncodeType (ENCODE_VIDEO_TYPE: MPEG4_CMP 2, MJPEG_CMP 4, JPEG_CMP 5,
 * anything else H.264); output by the mode set with HHVideo_SetDecoderMode: 1 RGB24, 2 YUYV, 3 planar
 * YUV 4:2:0, rows packed. Audio codec by the device's audio encoder number: 1 G.726, 3 G.711 A-law,
 * 7 G.711 mu-law, otherwise A-law; decoded audio is 16-bit PCM.
 * Mono reaches it through the dllmap in bin/b900Decoder.dll.config. */
#include <stdint.h>
#include <string.h>
#include <libavcodec/avcodec.h>
#include <libavutil/imgutils.h>
#include <libswscale/swscale.h>

typedef struct { uint32_t nVideoEncodeType, nVideoHeight, nVideoWidth,
                 nAudioEncodeType, nAudioChannels, nAudioBits, nAudioSamples; } HHAV_INFO;
typedef struct { uint16_t nAudioEncodeType, nAudioChannels, nAudioBits; uint8_t szReserve[2];
                 int32_t nAudioSamples, nAudioBitrate; } EXT_FRAME_AUDIO;

typedef struct { AVCodecContext *ctx; AVPacket *pkt; AVFrame *frame; struct SwsContext *sws; int mode; } codec;

static codec *codec_new(void)
{
    codec *c = av_mallocz(sizeof(codec));
    if (c) { c->pkt = av_packet_alloc(); c->frame = av_frame_alloc(); c->mode = 3; }
    return c;
}

static int codec_release(codec *c)
{
    if (!c) return -1;
    avcodec_free_context(&c->ctx);
    av_packet_free(&c->pkt);
    av_frame_free(&c->frame);
    sws_freeContext(c->sws);
    av_free(c);
    return 0;
}

/* (Re)opens the context when the codec changes; bits is the G.726 code size. */
static int codec_open(codec *c, enum AVCodecID id, int encoder, int rate, int channels, int bits)
{
    if (c->ctx && c->ctx->codec_id == id) return 0;
    avcodec_free_context(&c->ctx);
    const AVCodec *codec = encoder ? avcodec_find_encoder(id) : avcodec_find_decoder(id);
    if (!codec || !(c->ctx = avcodec_alloc_context3(codec))) return -1;
    c->ctx->flags |= AV_CODEC_FLAG_LOW_DELAY;
    c->ctx->thread_count = 1;
    if (codec->type == AVMEDIA_TYPE_AUDIO) {
        c->ctx->sample_rate = rate > 0 ? rate : 8000;
        av_channel_layout_default(&c->ctx->ch_layout, channels > 0 ? channels : 1);
        c->ctx->sample_fmt = AV_SAMPLE_FMT_S16;
        c->ctx->bits_per_coded_sample = bits;
        c->ctx->bit_rate = (int64_t)bits * c->ctx->sample_rate;
    }
    if (avcodec_open2(c->ctx, codec, NULL) < 0) { avcodec_free_context(&c->ctx); return -1; }
    return 0;
}

/* Skips HV_FRAME_HEAD, the extension head and a HiSilicon audio head in front of the payload. */
static const uint8_t *payload(const uint8_t *p, int *len)
{
    if (*len >= 12 && p[0] == 0 && p[1] == 0 && p[2] == 1 && p[3] >= 0x0B && p[3] <= 0x0E) { p += 12; *len -= 12; }
    if (*len >= 32 && p[0] == 0x09 && p[1] == 0x08 && p[2] == 0x07 && p[3] == 0x06) { p += 32; *len -= 32; }
    if (*len > 4 && p[0] == 0 && p[1] == 1 && p[3] == 0 && p[2] * 2 == *len - 4) { p += 4; *len -= 4; }
    return p;
}

static int decode(codec *c, const uint8_t *data, int len)
{
    c->pkt->data = (uint8_t *)data;
    c->pkt->size = len;
    if (avcodec_send_packet(c->ctx, c->pkt) < 0) return -1;
    return avcodec_receive_frame(c->ctx, c->frame) < 0 ? -1 : 0;
}

static enum AVCodecID g726_or_g711(uint32_t type)
{
    return type == 1 ? AV_CODEC_ID_ADPCM_G726 : type == 7 ? AV_CODEC_ID_PCM_MULAW : AV_CODEC_ID_PCM_ALAW;
}

void *HHVideo_InitDecoder(void) { return codec_new(); }
int HHVideo_ReleaseDecoder(void *h) { return codec_release(h); }
int HHVideo_SelectNewH264(void *h, int newH264) { return h ? 0 : -1; }

int HHVideo_SetDecoderMode(void *h, int stride, int format)
{
    codec *c = h;
    if (!c || format < 1 || format > 3) return -1;
    c->mode = format;
    return 0;
}

int HHVideo_DecodeOneFrame(void *h, const uint8_t *enc, int len, uint8_t *out, int *outLen, const HHAV_INFO *info)
{
    static const enum AVPixelFormat modes[] = { AV_PIX_FMT_NONE, AV_PIX_FMT_RGB24, AV_PIX_FMT_YUYV422, AV_PIX_FMT_YUV420P };
    codec *c = h;
    uint32_t type = info ? info->nVideoEncodeType : 3;
    enum AVCodecID id = type == 2 ? AV_CODEC_ID_MPEG4 : (type == 4 || type == 5) ? AV_CODEC_ID_MJPEG : AV_CODEC_ID_H264;
    *outLen = 0;
    if (!c || codec_open(c, id, 0, 0, 0, 0) < 0) return -1;
    enc = payload(enc, &len);
    if (decode(c, enc, len) < 0) return -1;
    AVFrame *f = c->frame;
    uint8_t *dst[4];
    int lines[4];
    av_image_fill_arrays(dst, lines, out, modes[c->mode], f->width, f->height, 1);
    c->sws = sws_getCachedContext(c->sws, f->width, f->height, f->format, f->width, f->height, modes[c->mode],
                                  SWS_POINT, NULL, NULL, NULL);
    if (!c->sws) return -1;
    sws_scale(c->sws, (const uint8_t *const *)f->data, f->linesize, 0, f->height, dst, lines);
    *outLen = av_image_get_buffer_size(modes[c->mode], f->width, f->height, 1);
    return 0;
}

void *HHAudio_InitDecoder(void) { return codec_new(); }
int HHAudio_ReleaseDecoder(void *h) { return codec_release(h); }

int HHAudio_DecodeData(void *h, const uint8_t *enc, int len, uint8_t *out, int *outLen, const HHAV_INFO *info)
{
    codec *c = h;
    *outLen = 0;
    if (!c || codec_open(c, g726_or_g711(info ? info->nAudioEncodeType : 3), 0, info ? info->nAudioSamples : 0,
                         info ? info->nAudioChannels : 1, info && info->nAudioBits >= 2 && info->nAudioBits <= 5 ? info->nAudioBits : 2) < 0)
        return -1;
    enc = payload(enc, &len);
    if (decode(c, enc, len) < 0) return -1;
    *outLen = c->frame->nb_samples * c->frame->ch_layout.nb_channels * 2;
    memcpy(out, c->frame->data[0], *outLen);
    return 0;
}

void *HHAudio_InitEncoder(void) { return codec_new(); }
int HHAudio_ReleaseEncoder(void *h) { return codec_release(h); }

/* 16-bit PCM in; out: the 4-byte HiSilicon head (00 01 words 00), then the coded bytes. */
int HHAudio_EncodeData(void *h, const uint8_t *pcm, int len, uint8_t *out, int *outLen, const EXT_FRAME_AUDIO *info)
{
    codec *c = h;
    int rate = info->nAudioSamples > 0 ? info->nAudioSamples : 8000, bits = info->nAudioBitrate / rate;
    *outLen = 0;
    if (!c || codec_open(c, g726_or_g711(info->nAudioEncodeType), 1, rate, info->nAudioChannels,
                         bits >= 2 && bits <= 5 ? bits : 2) < 0)
        return -1;
    AVFrame *f = c->frame;
    av_frame_unref(f);
    f->format = AV_SAMPLE_FMT_S16;
    f->nb_samples = len / 2 / c->ctx->ch_layout.nb_channels;
    av_channel_layout_copy(&f->ch_layout, &c->ctx->ch_layout);
    c->ctx->frame_size = f->nb_samples;  /* any block length, as the device codec takes */
    if (av_frame_get_buffer(f, 0) < 0) return -1;
    memcpy(f->data[0], pcm, len);
    if (avcodec_send_frame(c->ctx, f) < 0 || avcodec_receive_packet(c->ctx, c->pkt) < 0) return -1;
    out[0] = 0; out[1] = 1; out[2] = (uint8_t)(c->pkt->size / 2); out[3] = 0;
    memcpy(out + 4, c->pkt->data, c->pkt->size);
    *outLen = c->pkt->size + 4;
    av_packet_unref(c->pkt);
    return 0;
}
