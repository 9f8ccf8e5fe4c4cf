/* Stand-in for the HiSilicon voice codec library lib_VoiceEngine.dll, as 051 HiG726Encoder calls it:
 * HI_VOICE_EncReset readies a G.726 encoder (16-40 kbit/s; the MEDIA_ kinds pack the codes
 * little-endian, the others big-endian) and HI_VOICE_EncodeFrame codes 16-bit 8 kHz mono samples
 * through Debian's FFmpeg (libavcodec 59), writing the HiSilicon frame head (00 01 words 00) and the
 * codes. The caller's 128-byte state block carries the codec type and the FFmpeg context, which has
 * no release call in this interface.
 * Mono reaches it through the dllmap in bin/Peldatro.FFmpegWrapper.dll.config. */
#include <stdint.h>
#include <string.h>
#include <libavcodec/avcodec.h>

#define SUCCESS 0
#define ERR_VOICE_ENC_TYPE 0xA1200001u
#define ERR_VOICE_ENC_FRAMESIZE 0xA1200002u
#define ERR_VOICE_INVALID_DEVICE 0xA1200101u

typedef struct { AVCodecContext *ctx; } g726_state;   /* lies in the caller's int[32] */

uint32_t HI_VOICE_EncReset(g726_state *state, int16_t coder)
{
    int bits = coder >= 4 && coder <= 7 ? coder - 2 : coder >= 0x24 && coder <= 0x27 ? coder - 0x22 : 0;
    if (!state) return ERR_VOICE_INVALID_DEVICE;
    if (!bits) return ERR_VOICE_ENC_TYPE;
    const AVCodec *codec = avcodec_find_encoder(coder >= 0x24 ? AV_CODEC_ID_ADPCM_G726LE : AV_CODEC_ID_ADPCM_G726);
    AVCodecContext *ctx = codec ? avcodec_alloc_context3(codec) : NULL;
    if (!ctx) return ERR_VOICE_ENC_TYPE;
    ctx->sample_rate = 8000;
    ctx->sample_fmt = AV_SAMPLE_FMT_S16;
    ctx->bit_rate = bits * 8000;
    av_channel_layout_default(&ctx->ch_layout, 1);
    if (avcodec_open2(ctx, codec, NULL) < 0) { avcodec_free_context(&ctx); return ERR_VOICE_ENC_TYPE; }
    state->ctx = ctx;
    return SUCCESS;
}

/* len: samples in; out: 4-byte head, then the codes. */
uint32_t HI_VOICE_EncodeFrame(g726_state *state, const int16_t *in, uint8_t *out, int16_t len)
{
    if (!state || !state->ctx) return ERR_VOICE_INVALID_DEVICE;
    if (len <= 0 || len > 480) return ERR_VOICE_ENC_FRAMESIZE;
    AVCodecContext *ctx = state->ctx;
    AVFrame *frame = av_frame_alloc();
    AVPacket *pkt = av_packet_alloc();
    uint32_t ret = ERR_VOICE_ENC_FRAMESIZE;
    frame->format = AV_SAMPLE_FMT_S16;
    frame->nb_samples = len;
    av_channel_layout_copy(&frame->ch_layout, &ctx->ch_layout);
    ctx->frame_size = len;   /* any block length, as the device codec takes */
    if (av_frame_get_buffer(frame, 0) >= 0) {
        memcpy(frame->data[0], in, len * 2);
        if (avcodec_send_frame(ctx, frame) >= 0 && avcodec_receive_packet(ctx, pkt) >= 0) {
            out[0] = 0; out[1] = 1; out[2] = (uint8_t)(pkt->size / 2); out[3] = 0;
            memcpy(out + 4, pkt->data, pkt->size);
            ret = SUCCESS;
        }
    }
    av_packet_free(&pkt);
    av_frame_free(&frame);
    return ret;
}
