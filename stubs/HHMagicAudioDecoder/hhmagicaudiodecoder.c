/* Stand-in for the B-series vendor library HHMagicAudioDecoder.dll, as 001 b900Decoder (Decoder.cs)
 * calls it: HH5KDecoder_DecodeData_G726 decodes a block of G.726 at 16 kbit/s (2 bits a sample, 8 kHz,
 * mono, as the B-series records it) into 16-bit PCM through Debian's FFmpeg (libavcodec 59), skipping
 * a leading 4-byte HiSilicon audio head (00 01 words 00). One decoder serves all calls, as the
 * vendor function takes no handle. Returns the decoded byte count, 0 on failure.
 * Mono reaches it through the dllmap in bin/b900Decoder.dll.config. */
#include <stdint.h>
#include <string.h>
#include <pthread.h>
#include <libavcodec/avcodec.h>

static AVCodecContext *ctx;
static AVPacket *pkt;
static AVFrame *frame;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

int HH5KDecoder_DecodeData_G726(const uint8_t *in, int len, uint8_t *out)
{
    int n = 0;
    pthread_mutex_lock(&lock);
    if (!ctx) {
        const AVCodec *codec = avcodec_find_decoder(AV_CODEC_ID_ADPCM_G726);
        ctx = avcodec_alloc_context3(codec);
        ctx->sample_rate = 8000;
        ctx->bits_per_coded_sample = 2;
        av_channel_layout_default(&ctx->ch_layout, 1);
        pkt = av_packet_alloc();
        frame = av_frame_alloc();
        if (avcodec_open2(ctx, codec, NULL) < 0) avcodec_free_context(&ctx);
    }
    if (len > 4 && in[0] == 0 && in[1] == 1 && in[3] == 0 && in[2] * 2 == len - 4) { in += 4; len -= 4; }
    if (ctx) {
        pkt->data = (uint8_t *)in;
        pkt->size = len;
        if (avcodec_send_packet(ctx, pkt) >= 0 && avcodec_receive_frame(ctx, frame) >= 0) {
            n = frame->nb_samples * 2;
            memcpy(out, frame->data[0], n);
        }
    }
    pthread_mutex_unlock(&lock);
    return n;
}
