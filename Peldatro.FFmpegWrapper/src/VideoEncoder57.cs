/*
 * Wraps an FFmpeg 57 video encoder. The encoder is driven by a codec context it creates itself or
 * one handed in from outside. The constructors call InitEncoder. InitEncoder opens the codec
 * through CreateCodecContext and CoInitCodecContext, captures extra data, computes the timestamp
 * step, and allocates a reusable frame, a packet and an optional pixel format converter.
 * EncodeFrame stamps each frame and binds its planes. It then converts pixels if needed, sends the
 * frame and receives at most one packet, under the lock that Reset also takes. An external context
 * is never freed or rebuilt here.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using Peldatro.AudioVideoFormats;
using Peldatro.IntelIPP;
using Peldatro.CameraStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.ExceptionServices;
using log4net;
using System.Reflection;
using System.Threading;

namespace Peldatro.FFmpegWrapper
{
    public class VideoEncoder57 : BaseVideoEncoder
    {
        private readonly FFmpeg57.AVCodecID dstCodecId;
        private  unsafe FFmpeg57.AVCodecContext* codecContext = null;
        private  unsafe FFmpeg57.AVFrame* frame = null;
        private  unsafe FFmpeg57.AVPacket* packet = null;
        /// <summary>
        /// This is true only for a context passed into the constructor. FreeCodecContext and Reset
        /// then leave that context alone.
        /// </summary>
        private readonly bool isCodecContextExternal;

        private IntelIPPPixelFormatConverter pixelFormatConverter = null;
        /// <summary>
        /// This stays 0 when Framerate is not positive, so every timestamp after the first remains
        /// 0.
        /// </summary>
        private int timestampIncrement;
        protected override int TimestampIncrement
        {
            get
            {
                return timestampIncrement;
            }
        }


        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public unsafe VideoEncoder57(StreamFormat dstFormat, VideoResolution resolution, int framerate = 25, int gopSize = 12, bool isCodecGlobalHeaderUsed = false, int bitrate = 6000000, CommonPixelFormat srcPixelFormat = CommonPixelFormat.YUV420P)
        {
            try
            {

                this.dstCodecId = dstFormat.ToFFmpeg57CodecID();
                // The resolution is cloned so that later changes to the caller's object do not
                // reach the encoder.
                this.resolution = (VideoResolution)resolution.Clone();
                this.Framerate = framerate;
                this.GopSize = gopSize;
                this.Bitrate = bitrate;
                this.isCodecGlobalHeaderUsed = isCodecGlobalHeaderUsed;
                this.srcPixelFormat = srcPixelFormat;

                InitEncoder();
            }
            catch (Exception ex)
            {
                // Dispose releases whatever InitEncoder had allocated before the failure. The
                // error is then wrapped with the format, resolution and rate.
                this.Dispose();
                throw new VideoEncoderCreationException(dstCodecId.ToStreamFormat(), resolution, Framerate, ex);
            }
        }


        public unsafe VideoEncoder57(FFmpeg57.AVCodecContext* codecContext)
        {
            if (codecContext == null)
            {
                throw new ArgumentNullException("codecContext");
            }

            // The context is stored and flagged as external before InitEncoder runs. That way, a
            // failure's Dispose does not free the caller's context.
            this.codecContext = codecContext;
            this.isCodecContextExternal = true;

            try
            {
                this.dstCodecId = codecContext->codec_id;
                this.resolution = new VideoResolution(codecContext->width, codecContext->height);
                // The frame rate is truncated by integer division; for example, 30000 / 1001 gives
                // 29. A zero denominator gives 0.
                this.Framerate = codecContext->framerate.den != 0 ? codecContext->framerate.num / codecContext->framerate.den : 0;
                this.GopSize = codecContext->gop_size;
                this.Bitrate = (int)codecContext->bit_rate;
                this.srcPixelFormat = codecContext->pix_fmt.ToCommonPixelFormat();

                InitEncoder();
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new VideoEncoderCreationException(dstCodecId.ToStreamFormat(), resolution, Framerate, ex);
            }
        }


        private unsafe void InitEncoder()
        {
            OpenCodec();

            if (Framerate > 0)
            {
                // With the 1/Framerate time base that CreateCodecContext sets, den / num /
                // Framerate is 1. For an external 1/90000 time base at 25 fps, it is 3600. The
                // Math.Max keeps the step at 1 or more. An unset time base falls back to
                // CLOCK_RATE_DEFAULT / Framerate.
                timestampIncrement = codecContext->time_base.num > 0 && codecContext->time_base.den > 0 ? Math.Max(codecContext->time_base.den / codecContext->time_base.num / Framerate, 1) : CLOCK_RATE_DEFAULT / Framerate;
            }

            frame = FFmpeg57.av_frame_alloc();
            // The frame carries the source format and the context size. Its plane pointers and
            // strides are filled in on each EncodeFrame call.
            frame->format = (int)srcPixelFormat.ToFFmpeg57PixelFormat();
            frame->width = codecContext->width;
            frame->height = codecContext->height;

            packet = FFmpeg57.av_packet_alloc();

            // A converter is built only when the source and destination pixel formats differ.
            // EncodeAVFrame then converts every frame before sending it.
            if (srcPixelFormat != dstPixelFormat)
            {
                pixelFormatConverter = new IntelIPPPixelFormatConverter();
                pixelFormatConverter.Init(this.srcPixelFormat, this.dstPixelFormat, new System.Drawing.Size(codecContext->width, codecContext->height));
            }
        }

        [HandleProcessCorruptedStateExceptions()]
        private unsafe void OpenCodec()
        {
            // If no encoder exists for the codec id, nothing is opened and no exception is raised
            // here.
            FFmpeg57.AVCodec* codec = FFmpeg57.GetEncoder(dstCodecId);
            if (codec != null)
            {
                try
                {
                    // A new context is built only when none exists, which is the internal case or
                    // the case after Reset freed it. The global header flag is forced on or off to
                    // match isCodecGlobalHeaderUsed. An external context keeps its own flags.
                    if (this.codecContext == null)
                    {
                        this.codecContext = CreateCodecContext(codec);
                        if (this.isCodecGlobalHeaderUsed)
                        {
                            if ((this.codecContext->flags & FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER) != FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER)
                            {
                                this.codecContext->flags |= FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER;
                            }
                        }
                        else
                        {
                            if ((this.codecContext->flags & FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER) == FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER)
                            {
                                this.codecContext->flags = this.codecContext->flags & (~(FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER));
                            }
                        }
                    }
                    int openRes = FFmpeg57.avcodec_open2(this.codecContext, codec, null);
                    if (openRes < 0)
                    {
                        throw new CodecOpeningException(dstCodecId.ToString(), openRes);
                    }

                    // Extra data is read only after a successful open, because the encoder
                    // produces it during opening.
                    FillCodecExtraData(this.codecContext, codec);
                }
                catch (ThreadAbortException)
                {
                    // nothing to do in this case
                }
                catch (CodecOpeningException)
                {
                    // Open failures are rethrown as they are. Other errors below are wrapped with
                    // the codec id and size. HandleProcessCorruptedStateExceptions lets an access
                    // violation reach that handler.
                    throw;
                }
                catch (Exception e)
                {
                    throw new OpenVideoCodecException(dstCodecId, codecContext->width, codecContext->height, e);
                }
            }
        }
        
        /// <summary>
        /// Every generic setting is written before CoInitCodecContext runs, so the codec-specific
        /// values there win. An example is MJPEG's pixel format.
        /// </summary>
        private unsafe FFmpeg57.AVCodecContext* CreateCodecContext(FFmpeg57.AVCodec* codec)
        {
            FFmpeg57.AVCodecContext* codecContext = FFmpeg57.avcodec_alloc_context3(codec);

            codecContext->codec_type = FFmpeg57.AVMediaType.AVMEDIA_TYPE_VIDEO;
            codecContext->codec_id = dstCodecId;

            codecContext->pix_fmt = dstPixelFormat.ToFFmpeg57PixelFormat();

            codecContext->width = resolution.Width;
            codecContext->height = resolution.Height;
            codecContext->time_base.num = 1;
            // The time base is one tick per frame. MPEG-2 later overrides the denominator with 25.
            codecContext->time_base.den = Framerate;

            // A non-positive bitrate uses DEFAULT_BITRATE, and a non-positive GOP size uses 12.
            codecContext->bit_rate = 0 < Bitrate ? Bitrate : DEFAULT_BITRATE;
            codecContext->gop_size = 0 < GopSize ? GopSize : 12;

            CoInitCodecContext(codecContext);


            return codecContext;
        }

        [HandleProcessCorruptedStateExceptions()]
        private unsafe void FillCodecExtraData(FFmpeg57.AVCodecContext* codecContext, FFmpeg57.AVCodec* codec)
        {
            // When the opened context has no extra data, a second context is built and opened with
            // the global header flag. With that flag, FFmpeg encoders place stream headers in
            // extradata, which is then read from the temporary context.
            FFmpeg57.AVCodecContext* tmpCodecContext = null;

            if (codecContext->extradata_size == 0)
            {
                tmpCodecContext = CreateCodecContext(codec);
                if ((tmpCodecContext->flags & FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER) != FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER)
                {
                    tmpCodecContext->flags |= FFmpeg57.AV_CODEC_FLAG_GLOBAL_HEADER;
                }

                try
                {
                    int openRes = FFmpeg57.avcodec_open2(tmpCodecContext, codec, null);
                    if (openRes >= 0)
                    {
                        // Only the local parameter is replaced. The caller's context is untouched,
                        // and the reads below use the temporary context.
                        codecContext = tmpCodecContext;
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Exception logException = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                    ExceptionManager.Publish(logException);
                }
            }

            // The bytes are copied into a managed array, so CodecExtraData stays valid after the
            // temporary context is freed.
            if (codecContext->extradata_size > 0 && codecContext->extradata != null)
            {
                CodecExtraData = new byte[codecContext->extradata_size];
                Marshal.Copy((IntPtr)codecContext->extradata, CodecExtraData, 0, codecContext->extradata_size);
            }

            // The temporary context is always freed once its extra data has been copied. Failures
            // here are published rather than thrown.
            if (tmpCodecContext != null)
            {
                try
                {
                    FFmpeg57.avcodec_free_context(&tmpCodecContext);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    Exception logException = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                    ExceptionManager.Publish(logException);
                }
            }
        }

        /// <summary>
        /// Applies per-codec tuning to a context that has not been opened yet. It must run before
        /// avcodec_open2 for the settings to take effect. Codecs not listed keep the generic
        /// values.
        /// </summary>
        public unsafe static void CoInitCodecContext(FFmpeg57.AVCodecContext* codecContext)
        {
            switch (codecContext->codec_id)
            {
                case FFmpeg57.AVCodecID.AV_CODEC_ID_MPEG2VIDEO:
                    codecContext->max_b_frames = 2;
                    // This overrides the 1/Framerate time base from CreateCodecContext, so MPEG-2
                    // always runs on a 1/25 time base.
                    codecContext->time_base.den = 25;
                    codecContext->rc_max_rate = 9000000;
                    codecContext->rc_buffer_size = 1835008;

                    break;
                case FFmpeg57.AVCodecID.AV_CODEC_ID_MPEG1VIDEO:
                    codecContext->mb_decision = 2;
                    break;
                case FFmpeg57.AVCodecID.AV_CODEC_ID_FLV1:
                    if ((codecContext->flags & FFmpeg57.AV_CODEC_FLAG_QSCALE) != FFmpeg57.AV_CODEC_FLAG_QSCALE)
                    {
                        codecContext->flags |= FFmpeg57.AV_CODEC_FLAG_QSCALE;
                    }
                    // The minimum quantizer depends on width: frames wider than 320 get 6, and
                    // smaller ones get 3.
                    codecContext->qmin = codecContext->width > 320 ? 6 : 3;

                    break;
                case FFmpeg57.AVCodecID.AV_CODEC_ID_H264:
                    codecContext->me_range = 16;
                    codecContext->max_qdiff = 4;
                    codecContext->qmin = 10;
                    codecContext->qmax = 51;
                    codecContext->qcompress = 0.6F;
                    codecContext->profile = 66;  // AVCodecContext.FF_PROFILE_H264_BASELINE;
                    codecContext->thread_count = 1;

                    FFmpeg57.av_opt_set((void*)(codecContext->priv_data), "tune", "zerolatency", 0);
                    // The quality target also depends on width: "35" above 320 pixels and "23"
                    // otherwise.
                    FFmpeg57.av_opt_set((void*)(codecContext->priv_data), "crf", codecContext->width > 320 ? "35" : "23", 1);
                    FFmpeg57.av_opt_set((void*)(codecContext->priv_data), "preset", "superfast", 0);

                    break;
                case FFmpeg57.AVCodecID.AV_CODEC_ID_THEORA:
                    codecContext->sample_aspect_ratio.num = codecContext->width;
                    codecContext->sample_aspect_ratio.den = codecContext->height;

                    break;
                case FFmpeg57.AVCodecID.AV_CODEC_ID_MJPEG:
                    codecContext->global_quality = 118;
                    if ((codecContext->flags & FFmpeg57.AV_CODEC_FLAG_QSCALE) != FFmpeg57.AV_CODEC_FLAG_QSCALE)
                    {
                        codecContext->flags |= FFmpeg57.AV_CODEC_FLAG_QSCALE;
                    }
                    // This replaces the pixel format set from dstPixelFormat. The converter
                    // decision in InitEncoder still compares against dstPixelFormat.
                    codecContext->pix_fmt = FFmpeg57.AVPixelFormat.AV_PIX_FMT_YUVJ420P;
                    break;
                case FFmpeg57.AVCodecID.AV_CODEC_ID_HEVC:
                    // The four characters are packed into one value with 'H' in the lowest byte
                    // and 'C' in the highest.
                    codecContext->codec_tag = (uint)(((byte)('C') << 24) | ((byte)('V') << 16) | ((byte)('E') << 8) | ((byte)('H')));
                    codecContext->thread_count = 1;
                    FFmpeg57.av_opt_set((void*)(codecContext->priv_data), "tune", "zerolatency", 0);
                    FFmpeg57.av_opt_set((void*)(codecContext->priv_data), "crf", "28", 1);
                    FFmpeg57.av_opt_set((void*)(codecContext->priv_data), "preset", "ultrafast", 0);
                    break;
            }


            
        }


        public override unsafe IntPtr EncodeFrame(IntPtr data, int stride, out int encodedDataLength, out bool isKeyFrame)
        {
            // A single plane is wrapped into one-element arrays and handled by the planar
            // overload.
            return this.EncodeFrame(new IntPtr[] {data}, new int[] {stride}, out encodedDataLength, out isKeyFrame);
        }

        /// <summary>
        /// The timestamp must advance before the frame is stamped: the first call gives 0, and each
        /// later call adds TimestampIncrement.
        /// </summary>
        public override unsafe IntPtr EncodeFrame(IntPtr[] data, int[] stride, out int encodedDataLength, out bool isKeyFrame)
        {
            this.CalculateCurrentTimestamp();

            // The caller's plane pointers are bound directly into the shared frame, so the data
            // must stay valid until the encode call returns.
            frame->DataAsIntPtrArray = data;
            frame->LinesizeAsArray = stride;

            frame->pts = this.CurrentTimestamp;

            this.Stride = frame->LinesizeAsArray;

            return this.EncodeAVFrame(frame, out encodedDataLength, out isKeyFrame);
        }

        /// <summary>
        /// Only one packet is received per frame sent. If the encoder holds the frame back, the
        /// result is IntPtr.Zero with a length of 0. The returned pointer refers to the packet's
        /// buffer, which the next receive reuses, so callers should copy the data before encoding
        /// again.
        /// </summary>
        public unsafe IntPtr EncodeAVFrame(FFmpeg57.AVFrame* inputFrame, out int codedDataLength, out bool isKeyFrame)
        {
            if (this.pixelFormatConverter != null)
            {
                PlanarImage convertedPlanarImage = this.pixelFormatConverter.Convert(new PlanarImage(inputFrame->DataAsIntPtrArray, inputFrame->LinesizeAsArray));
                inputFrame->DataAsIntPtrArray = convertedPlanarImage.Ptr;
                inputFrame->LinesizeAsArray = convertedPlanarImage.Stride;
            }

            codedDataLength = 0;
            isKeyFrame = false;

            IntPtr result = IntPtr.Zero;

            // IsDisposed is checked again inside the lock. A Dispose or Reset running between the
            // two checks then cannot leave a freed context being used.
            if (!this.IsDisposed)
            {
                lock (this.InternalDisposeLockObject)
                {
                    if (!this.IsDisposed)
                    {
                        int res = FFmpeg57.avcodec_send_frame(this.codecContext, inputFrame);
                        if (res >= 0)
                        {
                            res = FFmpeg57.avcodec_receive_packet(this.codecContext, packet);
                            if (res >= 0)
                            {
                                result = (IntPtr)packet->data;
                                codedDataLength = packet->size;
                                isKeyFrame = (packet->flags & FFmpeg57.AV_PKT_FLAG_KEY) == FFmpeg57.AV_PKT_FLAG_KEY;
                            }
                        }
                    }
                }
            }

            return result;
        }

        private void CalculateCurrentTimestamp()
        {
            // long.MinValue marks that no frame has been encoded yet. For example, with a step of
            // 3600 the timestamps are 0, 3600, 7200 and so on.
            if (this.CurrentTimestamp == long.MinValue)
            {
                this.CurrentTimestamp = 0;
                return;
            }

            this.CurrentTimestamp += TimestampIncrement;
        }


        /// <summary>
        /// The codec context is rebuilt under the encode lock. The frame, packet and converter are
        /// kept. An external context cannot be rebuilt, so the call does nothing for one.
        /// </summary>
        public override void Reset()
        {
            if (this.IsDisposed)
            {
                return;
            }

            if (this.isCodecContextExternal)
            {
                return;
            }

            lock (this.InternalDisposeLockObject)
            {
                // Freeing the context sets it to null, which makes OpenCodec create and configure
                // a fresh one.
                FreeCodecContext();
                OpenCodec();
            }
        }


        [HandleProcessCorruptedStateExceptions()]
        protected unsafe void FreeCodecContext()
        {
            if (this.codecContext != null && !this.isCodecContextExternal)
            {
                try
                {
                    // The field is pinned so that avcodec_free_context can clear the pointer
                    // through its address. The finally block nulls it even if freeing throws.
                    fixed (FFmpeg57.AVCodecContext** codecContextPtr = &(this.codecContext))
                    {
                        FFmpeg57.avcodec_free_context(codecContextPtr);
                    }
                }
                finally
                {
                    this.codecContext = null;
                }
            }
        }


        [HandleProcessCorruptedStateExceptions()]
        protected override unsafe void Dispose(bool disposing)
        {
            // The packet and frame are native memory, so they are freed whatever the value of
            // disposing. The managed converter is disposed only when disposing is true.
            base.Dispose(disposing);


            if (this.codecContext != null)
            {
                try
                {
                    if (this.CodecExtraData != null)
                    {
                        this.CodecExtraData = null;
                    }

                    this.FreeCodecContext();
                }
                catch (Exception e)
                {
                    ExceptionManager.Publish(new VideoEncoderDisposeException("codecContext", e));
                }
            }

            // Each native object is freed in its own try block. The pointer is nulled in finally,
            // so a second Dispose skips it.
            if (this.packet != null)
            {
                try
                {
                    fixed (FFmpeg57.AVPacket** packetPtr = &(this.packet))
                    {
                        FFmpeg57.av_packet_free(packetPtr);
                    }
                }
                catch (Exception e)
                {
                    Exception internalException = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                    ExceptionManager.Publish(new VideoEncoderDisposeException("packet", internalException));
                }
                finally
                {
                    this.packet = null;
                }

            }

            if (this.frame != null)
            {
                try
                {
                    fixed (FFmpeg57.AVFrame** framePtr = &(this.frame))
                    {
                        FFmpeg57.av_frame_free(framePtr);
                    }
                }
                catch (Exception e)
                {
                    Exception internalException = e is AccessViolationException ? new FFmpegInternalException("AccessViolationException", e.Message) : e;
                    ExceptionManager.Publish(new VideoEncoderDisposeException("frame", internalException));
                }
                finally
                {
                    this.frame = null;
                }
            }


            if (disposing)
            {
                if (this.pixelFormatConverter != null)
                {
                    try
                    {
                        this.pixelFormatConverter.Dispose();
                    }
                    catch
                    {
                    }
                    finally
                    {
                        this.pixelFormatConverter = null;
                    }
                }
            }
        }
    }
}
