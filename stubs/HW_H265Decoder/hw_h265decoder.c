/* Stand-in for the HiSilicon/Huawei H.265 decoder HW_H265dec.dll (IHW265D_Create, IHW265D_DecodeFrame,
 * IHW265D_Delete), as 051 HiH265Decoder calls it: decodes H.265 (Annex-B) through Debian's FFmpeg
 * (libavcodec 59) and hands out the decoder's own 8-bit 4:2:0 planes, valid until the next call.
 * The structs follow the layouts declared in 051 HiH265DecoderWrapper.cs. Memory comes from FFmpeg,
 * not the init callbacks; nothing is logged.
 * Mono reaches it through a dllmap (HW_H265dec -> libHW_H265Decoder.so) in bin/Peldatro.FFmpegWrapper.dll.config. */
#include <stdint.h>
#include <string.h>
#include <libavcodec/avcodec.h>

enum { OK = 0, NEED_MORE_BITS = 1, INVALID_ARGUMENT = -264237056, SLICEDATA_ERR = -264224762 };
enum { GETDISPLAY = 0, STATUS_NEED_MORE_BITS = 1, NO_PICTURE = 2 };
enum { DECODE = 0, DECODE_END = 1 };

typedef struct {
    uint32_t uiChannelID; int32_t iMaxWidth, iMaxHeight, iMaxRefNum, iMaxVPSNum, iMaxSPSNum, iMaxPPSNum;
    uint32_t uiBitDepth; int32_t uiMvcEnable, eThreadType, eOutputOrder;
    void *pstUserData, *MallocFxn, *FreeFxn, *LogFxn;
} InitParams;

typedef struct { const uint8_t *pStream; uint32_t uiStreamLen; uint64_t uiTimeStamp; int32_t eDecodeMode; } InArgs;

typedef struct {
    uint32_t uiChannelID, uiBytesConsumed; uint64_t uiTimeStamp; int32_t eFrameType, eDecodeStatus;
    uint32_t uiDecWidth, uiDecHeight, uiYStride, uiUVStride, uiBitDepthY, uiBitDepthC;
    int32_t iDisplayMastering[12];
    uint8_t *pucOutYUV[3];
    uint32_t uiCodingBytesOfCurFrm;
    struct { uint32_t uiUserDataType, uiUserDataSize; void *pucData, *pNext; } stUserData;
    uint32_t uiAspectRatioIdc, uiSarWidth, uiSarHeight, uiVpsNumUnitsInTick, uiVpsTimeScale;
    uint32_t stCuOutInfo[18];
    int32_t bIsError; uint32_t uiLayerIdx, uiPoc;
} OutArgs;

typedef struct { AVCodecContext *ctx; AVPacket *pkt; AVFrame *frame; uint32_t channel; } decoder;

int IHW265D_Create(decoder **handle, const InitParams *init)
{
    const AVCodec *codec = avcodec_find_decoder(AV_CODEC_ID_HEVC);
    decoder *d;
    if (!handle || !init || !codec || !(d = av_mallocz(sizeof(decoder)))) return INVALID_ARGUMENT;
    d->ctx = avcodec_alloc_context3(codec);
    d->ctx->flags |= AV_CODEC_FLAG_LOW_DELAY;
    d->ctx->thread_count = init->eThreadType == 1 ? 0 : 1;
    d->pkt = av_packet_alloc();
    d->frame = av_frame_alloc();
    d->channel = init->uiChannelID;
    if (avcodec_open2(d->ctx, codec, NULL) < 0) {
        avcodec_free_context(&d->ctx); av_packet_free(&d->pkt); av_frame_free(&d->frame); av_free(d);
        return INVALID_ARGUMENT;
    }
    *handle = d;
    return OK;
}

int IHW265D_Delete(decoder *d)
{
    if (!d) return INVALID_ARGUMENT;
    avcodec_free_context(&d->ctx);
    av_packet_free(&d->pkt);
    av_frame_free(&d->frame);
    av_free(d);
    return OK;
}

int IHW265D_DecodeFrame(decoder *d, const InArgs *in, OutArgs *out)
{
    if (!d || !in || !out) return INVALID_ARGUMENT;
    memset(out, 0, sizeof(OutArgs));
    out->uiChannelID = d->channel;
    out->uiTimeStamp = in->uiTimeStamp;
    if (in->eDecodeMode == DECODE_END) {
        avcodec_send_packet(d->ctx, NULL);
    } else {
        d->pkt->data = (uint8_t *)in->pStream;
        d->pkt->size = (int)in->uiStreamLen;
        if (avcodec_send_packet(d->ctx, d->pkt) < 0) { out->bIsError = 1; return SLICEDATA_ERR; }
        out->uiBytesConsumed = in->uiStreamLen;
    }
    AVFrame *f = d->frame;
    if (avcodec_receive_frame(d->ctx, f) < 0) {
        out->eDecodeStatus = in->eDecodeMode == DECODE_END ? NO_PICTURE : STATUS_NEED_MORE_BITS;
        return NEED_MORE_BITS;
    }
    if (f->format != AV_PIX_FMT_YUV420P && f->format != AV_PIX_FMT_YUVJ420P) { out->bIsError = 1; return SLICEDATA_ERR; }
    out->eDecodeStatus = GETDISPLAY;
    out->eFrameType = f->pict_type == AV_PICTURE_TYPE_I ? 0 : f->pict_type == AV_PICTURE_TYPE_P ? 1 : f->pict_type == AV_PICTURE_TYPE_B ? 2 : 3;
    out->uiDecWidth = f->width;
    out->uiDecHeight = f->height;
    out->uiYStride = f->linesize[0];
    out->uiUVStride = f->linesize[1];
    out->uiBitDepthY = out->uiBitDepthC = 8;
    for (int i = 0; i < 3; i++) out->pucOutYUV[i] = f->data[i];
    out->uiSarWidth = f->sample_aspect_ratio.num;
    out->uiSarHeight = f->sample_aspect_ratio.den;
    return OK;
}
