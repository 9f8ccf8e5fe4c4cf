/*
 * Encodes interleaved signed 16-bit PCM into a compressed audio format with FFmpeg. Four
 * constructors fill or adopt a codec context: from explicit parameters, from a WaveFormatEx, from
 * a codec id alone, or from an external context. The first three pass the context through
 * CoInitCodecContext for codec-specific defaults, then open it. A resampler is added when the
 * opened encoder wants a sample format other than S16 or S16P. Both EncodeFrame overloads run
 * under the dispose lock and call EncodeFrameInternal, which sends one frame and takes at most one
 * packet. Dispose frees the frame, packet, resampler and context, but not a context supplied from
 * outside.
 */
using System;
using System.Runtime.InteropServices;
using log4net;
using VideoSource;
using Peldatro.AudioVideoFormats;
using System.Runtime.ExceptionServices;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using static Peldatro.FFmpegWrapper.FFmpeg57;

namespace Peldatro.FFmpegWrapper
{
    internal class AudioEncoder57 : BaseAudioEncoder
    {
        #region Resampler

        private AudioResampler57 audioResampler;

        #endregion

        #region Public Properties

        /// <summary>
        /// These properties dereference codecContext without a null check, so they are only usable
        /// on a constructed, undisposed encoder.
        /// </summary>
        public override StreamFormat DstFormat
        {
            get
            {
                unsafe
                {
                    return codecContext->codec_id.ToStreamFormat();
                }
            }
        }
        public override int FrameSize
        {
            get
            {
                unsafe
                {
                    return codecContext->frame_size;
                }
            }
        }
        /// <summary>
        /// Byte width of the encoder's own sample format, which can differ from the S16 input; for
        /// example, AAC is set to FLTP, which is 4 bytes.
        /// </summary>
        public override int SampleSize
        {
            get
            {
                unsafe
                {
                    return av_get_bytes_per_sample(codecContext->sample_fmt);
                }
            }
        }
        public override int Channels
        {
            get
            {
                unsafe
                {
                    return codecContext->channels;
                }
            }
        }
        public override int SampleRate
        {
            get
            {
                unsafe
                {
                    return codecContext->sample_rate;
                }
            }
        }
        public override int BitsPerSample
        {
            get
            {
                unsafe
                {
                    return codecContext->bits_per_coded_sample;
                }
            }
        }
        public override int Bitrate
        {
            get
            {
                unsafe
                {
                    return (int)codecContext->bit_rate;
                }
            }
        }
        public override CommonSampleFormat SrcSampleFormat
        {
            get
            {
                unsafe
                {
                    return codecContext->sample_fmt.ToCommonSampleFormat();
                }
            }
        }

        /// <summary>
        /// Works like the decoder's extradata property: the setter owns one HGlobal block with 32
        /// zeroed padding bytes. Dispose detects that block by comparing the context's pointer with
        /// extradataPtr.
        /// </summary>
        public override byte[] CodecExtraData
        {
            get
            {
                unsafe
                {
                    if ((codecContext->extradata_size > 0) && ((IntPtr)codecContext->extradata != IntPtr.Zero))
                    {
                        byte[] result = new byte[codecContext->extradata_size];
                        Marshal.Copy((IntPtr)codecContext->extradata, result, 0, codecContext->extradata_size);
                        return result;
                    }

                    return null;
                }
            }
            set
            {
                unsafe
                {
                    if (extradataPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(extradataPtr);
                        extradataPtr = IntPtr.Zero;
                        codecContext->extradata_size = 0;
                    }

                    if ((value != null) && (value.Length > 0))
                    {
                        codecContext->extradata_size = value.Length;
                        extradataPtr = Marshal.AllocHGlobal(value.Length + 32);
                        Marshal.Copy(value, 0, extradataPtr, value.Length);
                        ToolsClass.memset(extradataPtr + value.Length, 0, 32);
                    }

                    codecContext->extradata = (byte*)extradataPtr;
                }
            }
        }

        /// <summary>
        /// Set to 1/90000 by CoInitCodecContext, except for an external context, which keeps
        /// whatever time base it already had.
        /// </summary>
        public AVRational CodecTimeBase
        {
            get
            {
                unsafe
                {
                    return codecContext->time_base;
                }
            }
        }

        #endregion

        #region Construction

        private unsafe AVCodecContext* codecContext = null;
        private unsafe AVFrame* frame = av_frame_alloc();
        private unsafe AVPacket* packet = av_packet_alloc();
        /// <summary>
        /// True only for a context passed in by the caller; Dispose then leaves the context alone
        /// and frees only what this instance allocated.
        /// </summary>
        private readonly bool isCodecContextExternal = false;
        private IntPtr extradataPtr = IntPtr.Zero;

        /// <summary>
        /// S16 is requested up front, but CoInitCodecContext may replace it, and it may also change
        /// the sample rate and channel count.
        /// </summary>
        public unsafe AudioEncoder57(AVCodecID codecId, int bitRate, int sampleRate, int channels, byte[] extradata = null)
        {
            try
            {
                codecContext = avcodec_alloc_context3(GetEncoder(codecId));
                codecContext->codec_id = codecId;
                codecContext->codec_type = AVMediaType.AVMEDIA_TYPE_AUDIO;
                codecContext->sample_rate = sampleRate;
                codecContext->bit_rate = bitRate;
                codecContext->channels = channels;
                codecContext->sample_fmt = AVSampleFormat.AV_SAMPLE_FMT_S16;
                CodecExtraData = extradata;
                CoInitCodecContext(codecContext);
                // The channel layout is set after CoInitCodecContext because that call can force
                // mono. Mono and stereo get their layouts, and any other channel count gets 0.
                codecContext->channel_layout = (codecContext->channels == 1)
                    ? (ulong)AV_CH_LAYOUT._MONO
                    : ((codecContext->channels == 2) ? (ulong)AV_CH_LAYOUT._STEREO : 0);
                OpenCodec(codecId);

                // The encoder's format is read after opening. Any format other than S16 or S16P
                // gets a resampler that converts the S16 input at the same rate and channel count.
                if (!codecContext->sample_fmt.In(AVSampleFormat.AV_SAMPLE_FMT_S16, AVSampleFormat.AV_SAMPLE_FMT_S16P))
                {
                    audioResampler = new AudioResampler57(
                        codecContext->channels, codecContext->channels, codecContext->sample_rate, codecContext->sample_rate,
                        AVSampleFormat.AV_SAMPLE_FMT_S16, codecContext->sample_fmt
                    );
                }
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new AudioEncoderCreationException(ex);
            }
        }
        /// <summary>
        /// codec_tag comes from wFormatTag. The bit rate falls back to rate × bits × channels, so
        /// 8000 Hz, 16-bit mono gives 128000. No channel layout is set here.
        /// </summary>
        public unsafe AudioEncoder57(AVCodecID codecId, WaveFormatEx waveFormat, int bitRate = 0)
        {
            try
            {
                codecContext = avcodec_alloc_context3(GetEncoder(codecId));
                codecContext->codec_type = AVMediaType.AVMEDIA_TYPE_AUDIO;
                codecContext->codec_id = codecId;
                codecContext->codec_tag = (uint)waveFormat.wFormatTag;
                codecContext->sample_rate = waveFormat.nSamplesPerSec;
                codecContext->bit_rate = (bitRate > 0) ? bitRate : (codecContext->sample_rate * waveFormat.wBitsPerSample * waveFormat.nChannels);
                codecContext->channels = waveFormat.nChannels;
                codecContext->block_align = waveFormat.nBlockAlign;
                codecContext->bits_per_coded_sample = waveFormat.wBitsPerSample;
                codecContext->sample_fmt = AVSampleFormat.AV_SAMPLE_FMT_S16;
                CoInitCodecContext(codecContext);
                OpenCodec(codecId);

                if (!codecContext->sample_fmt.In(AVSampleFormat.AV_SAMPLE_FMT_S16, AVSampleFormat.AV_SAMPLE_FMT_S16P))
                {
                    audioResampler = new AudioResampler57(
                        codecContext->channels, codecContext->channels, codecContext->sample_rate, codecContext->sample_rate,
                        AVSampleFormat.AV_SAMPLE_FMT_S16, codecContext->sample_fmt
                    );
                }
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new AudioEncoderCreationException(ex);
            }
        }
        /// <summary>
        /// Relies entirely on CoInitCodecContext for parameters. For example, PCM_ALAW gets 8000 Hz
        /// mono with 8-bit samples. MP3 starts at sample rate 0, which is below 22050, so it
        /// becomes 22050 Hz mono at 64000 bit/s.
        /// </summary>
        public unsafe AudioEncoder57(AVCodecID codecId)
        {
            try
            {
                codecContext = avcodec_alloc_context3(GetEncoder(codecId));
                CoInitCodecContext(codecContext);
                OpenCodec(codecId);

                if (!codecContext->sample_fmt.In(AVSampleFormat.AV_SAMPLE_FMT_S16, AVSampleFormat.AV_SAMPLE_FMT_S16P))
                {
                    audioResampler = new AudioResampler57(
                        codecContext->channels, codecContext->channels, codecContext->sample_rate, codecContext->sample_rate,
                        AVSampleFormat.AV_SAMPLE_FMT_S16, codecContext->sample_fmt
                    );
                }
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new AudioEncoderCreationException(ex);
            }
        }
        /// <summary>
        /// The null check sits outside the try so a null argument surfaces as ArgumentNullException
        /// rather than AudioEncoderCreationException. The external context skips CoInitCodecContext
        /// and is opened with its own codec_id.
        /// </summary>
        public unsafe AudioEncoder57(AVCodecContext* codecContext)
        {
            if (codecContext == null)
            {
                throw new ArgumentNullException("codecContext");
            }

            this.codecContext = codecContext;
            isCodecContextExternal = true;

            try
            {
                OpenCodec(codecContext->codec_id);

                if (!codecContext->sample_fmt.In(AVSampleFormat.AV_SAMPLE_FMT_S16, AVSampleFormat.AV_SAMPLE_FMT_S16P))
                {
                    audioResampler = new AudioResampler57(
                        codecContext->channels, codecContext->channels, codecContext->sample_rate, codecContext->sample_rate,
                        AVSampleFormat.AV_SAMPLE_FMT_S16, codecContext->sample_fmt
                    );
                }
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new AudioEncoderCreationException(ex);
            }
        }
        /// <summary>
        /// The encoder is looked up again by id; a negative avcodec_open2 result becomes a
        /// CodecOpeningException carrying that code.
        /// </summary>
        protected unsafe void OpenCodec(AVCodecID codecId)
        {
            try
            {
                int openRet = avcodec_open2(codecContext, GetEncoder(codecId), null);
                if (openRet < 0)
                {
                    throw new CodecOpeningException(codecId.ToString(), openRet);
                }
            }
            catch (CodecOpeningException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CodecOpeningException(codecId.ToString(), 0, ex);
            }
        }

        /// <summary>
        /// Fills missing parameters in place before opening. It is static and public, so it can
        /// prepare a context that is later handed to the external-context constructor. Codecs
        /// outside the two groups below get only the time base.
        /// </summary>
        public static unsafe void CoInitCodecContext(AVCodecContext* codecContext)
        {
            codecContext->time_base.den = 90000;
            codecContext->time_base.num = 1;

            switch (codecContext->codec_id)
            {
                case AVCodecID.AV_CODEC_ID_PCM_ALAW:
                case AVCodecID.AV_CODEC_ID_PCM_MULAW:
                case AVCodecID.AV_CODEC_ID_ADPCM_G726:
                    {
                        codecContext->sample_rate = (codecContext->sample_rate == 0)
                            ? 8000 : codecContext->sample_rate;

                        codecContext->channels = (codecContext->channels == 0)
                            ? 1 : codecContext->channels;

                        // For G.726 a missing bit depth is derived as bit_rate / sample_rate /
                        // channels, so 32000 / 8000 / 1 gives 4, or 2 when bit_rate is also zero.
                        // A-law and µ-law always get 8.
                        if (codecContext->bits_per_coded_sample == 0)
                        {
                            int bit_per_sample2 = (codecContext->bit_rate == 0) ? 2 : (int)(codecContext->bit_rate /
                                codecContext->sample_rate / codecContext->channels);
                            codecContext->bits_per_coded_sample = (codecContext->codec_id == AVCodecID.AV_CODEC_ID_ADPCM_G726)
                                ? bit_per_sample2 : 8;
                        }

                        // Computed after the bit depth, so the default is 8000 × 8 × 1 = 64000 for
                        // A-law and µ-law, and 8000 × 2 × 1 = 16000 for G.726 with nothing given.
                        if (codecContext->bit_rate == 0)
                        {
                            codecContext->bit_rate = codecContext->sample_rate * codecContext->bits_per_coded_sample *
                                codecContext->channels;
                        }

                        // An existing tag, such as one from wFormatTag, is kept; otherwise each
                        // codec gets its own fixed tag of the same kind.
                        if (codecContext->codec_tag == 0)
                        {
                            switch (codecContext->codec_id)
                            {
                                case AVCodecID.AV_CODEC_ID_PCM_ALAW: codecContext->codec_tag = 6; break;
                                case AVCodecID.AV_CODEC_ID_PCM_MULAW: codecContext->codec_tag = 7; break;
                                case AVCodecID.AV_CODEC_ID_ADPCM_G726: codecContext->codec_tag = 69; break;
                            }
                        }

                        // -1 is FFmpeg's FF_COMPLIANCE_UNOFFICIAL, one level less strict than the
                        // default of 0.
                        codecContext->strict_std_compliance = -1;
                        codecContext->block_align = (codecContext->block_align == 0)
                            ? 1 : codecContext->block_align;

                        codecContext->sample_fmt = (codecContext->sample_fmt == AVSampleFormat.AV_SAMPLE_FMT_NONE)
                            ? AVSampleFormat.AV_SAMPLE_FMT_S16 : codecContext->sample_fmt;
                        break;
                    }

                case AVCodecID.AV_CODEC_ID_MP2:
                case AVCodecID.AV_CODEC_ID_MP3:
                case AVCodecID.AV_CODEC_ID_AAC:
                    {
                        // Rates below 22050 are replaced by 22050 and force mono. For example,
                        // 8000 Hz stereo becomes 22050 Hz mono.
                        if (codecContext->sample_rate < 22050)
                        {
                            codecContext->channels = 1;
                            codecContext->sample_rate = 22050;
                        }

                        // The default is 64000 per channel, capped at 128000, so stereo defaults
                        // to exactly the cap and three channels, 192000, are lowered to 128000.
                        codecContext->bit_rate = (codecContext->bit_rate == 0)
                            ? 64000 * codecContext->channels : codecContext->bit_rate;

                        if (codecContext->bit_rate > 128000)
                        {
                            codecContext->bit_rate = 128000;
                        }

                        if (codecContext->codec_id == AVCodecID.AV_CODEC_ID_AAC)
                        {
                            // Forcing planar float for AAC means the constructors will always add
                            // a resampler from S16 for this codec.
                            codecContext->sample_fmt = AVSampleFormat.AV_SAMPLE_FMT_FLTP;
                        }
                        break;
                    }

            }
        }
        /// <summary>
        /// Flushes the encoder's internal buffers under the dispose lock; a disposed encoder is
        /// left untouched.
        /// </summary>
        public override void Reset()
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return;
                }

                unsafe
                {
                    avcodec_flush_buffers(codecContext);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Pins inBuffer with a GCHandle for the whole call and frees it in finally. Array.Resize
        /// keeps existing bytes when it grows outBuffer, and a longer outBuffer is reused as is, so
        /// the returned length marks where valid data ends.
        /// </summary>
        public override int EncodeFrame(byte[] inBuffer, int inDataLength, ref byte[] outBuffer)
        {
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return 0;
                }

                var inBufferGch = GCHandle.Alloc(inBuffer, GCHandleType.Pinned);
                IntPtr inBufferPtr = inBufferGch.AddrOfPinnedObject();

                try
                {
                    EncodeFrameInternal(inBufferPtr, inDataLength,
                        out IntPtr encodedFramePtr, out int encodedFrameLength
                    );

                    if (encodedFrameLength > 0)
                    {
                        if ((encodedFramePtr != IntPtr.Zero))
                        {
                            if ((outBuffer == null) || (outBuffer.Length < encodedFrameLength))
                            {
                                Array.Resize(ref outBuffer, encodedFrameLength);
                            }

                            Marshal.Copy(encodedFramePtr, outBuffer, 0, encodedFrameLength);
                        }
                    }

                    return encodedFrameLength;
                }
                finally
                {
                    inBufferGch.Free();
                }
            }
        }
        /// <summary>
        /// Returns a pointer into the encoder's packet, which the next encode may overwrite; copy
        /// the data before calling again.
        /// </summary>
        public override IntPtr EncodeFrame(IntPtr inBufferPtr, int inDataLength, out int encodedFrameLength)
        {
            encodedFrameLength = 0;
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return IntPtr.Zero;
                }

                EncodeFrameInternal(inBufferPtr, inDataLength,
                    out IntPtr encodedFramePtr, out encodedFrameLength
                );

                return encodedFramePtr;
            }
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets access violations from native code reach the
        /// catch block below.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private unsafe void EncodeFrameInternal(IntPtr inBufferPtr, int inDataLength,
            out IntPtr encodedFramePtr, out int encodedFrameLength
        )
        {
            encodedFramePtr = IntPtr.Zero;
            encodedFrameLength = 0;

            try
            {
                // The input is taken as interleaved 16-bit samples, so for example 320 bytes of
                // mono give 160 samples. The count is computed before resampling because the rate
                // and channels do not change.
                int sampleCount = inDataLength / (2 * codecContext->channels);
                IntPtr encoderInPtr = inBufferPtr;

                // When a resampler exists, encoderInPtr is replaced by its converted output;
                // otherwise the caller's buffer goes to the encoder directly.
                audioResampler?.ResampleFrame(inBufferPtr, sampleCount, out encoderInPtr, out var _);

                // A single data plane is set, pointing at either the caller's buffer or the
                // resampler output.
                frame->DataAsArray = new byte*[] { (byte*)encoderInPtr };
                frame->nb_samples = sampleCount;
                frame->format = (int)codecContext->sample_fmt;
                frame->sample_rate = codecContext->sample_rate;
                frame->channels = codecContext->channels;

                if (avcodec_send_frame(codecContext, frame) >= 0)
                {
                    // Only one packet is taken per frame; if the encoder is still buffering input,
                    // receive fails and the outputs stay zero.
                    if (avcodec_receive_packet(codecContext, packet) >= 0)
                    {
                        encodedFramePtr = (IntPtr)packet->data;
                        encodedFrameLength = packet->size;
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                if (ex is AccessViolationException)
                {
                    ex = new FFmpegInternalException("AccessViolationException", ex.Message);
                }

                // Throws only when ExceptionManager grants permission for this exception and
                // instance over a one-minute span; otherwise the error is swallowed and the
                // outputs stay zero.
                if (ExceptionManager.GetPublishPermission(ex, this, TimeSpan.FromMinutes(1), 0))
                {
                    throw new AudioEncodingException(ex);
                }
            }
        }

        #endregion Public Methods

        #region Public Methods

        /// <summary>
        /// Delegates to the shared audio helper using this encoder's output format, so the fill
        /// pattern matches the codec being produced.
        /// </summary>
        public override int FillEmptyFrame(byte[] buffer, int length, int offset = -1)
        {
            return Peldatro.AudioVideoFormats.Audio.FillEmptyFrame(DstFormat, buffer, length, offset);
        }

        #endregion

        #region Dispose

        [HandleProcessCorruptedStateExceptions()]
        protected override unsafe void Dispose(bool disposing)
        {
            if ((codecContext != null) && (!isCodecContextExternal))
            {
                try
                {
                    // A pointer match means the extradata is the HGlobal block from the setter. It
                    // is released here so avcodec_free_context does not try to free memory it did
                    // not allocate.
                    if ((IntPtr)codecContext->extradata == extradataPtr)
                    {
                        CodecExtraData = null;
                    }
                    fixed (AVCodecContext** ctxPP = &codecContext)
                    {
                        avcodec_free_context(ctxPP);
                    }
                }
                finally
                {
                    codecContext = null;
                }
            }

            // Frame and packet come from the field initializers, so they are freed even after a
            // failed construction; errors are published, not thrown.
            if (frame != null)
            {
                try
                {
                    fixed (AVFrame** fP = &frame)
                    {
                        av_frame_free(fP);
                    }
                }
                catch (Exception ex)
                {
                    var e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                    ExceptionManager.Publish(new AudioEncoderDisposeException("frame", e));
                }
                finally
                {
                    frame = null;
                }
            }

            if (packet != null)
            {
                try
                {
                    fixed (AVPacket** pP = &packet)
                    {
                        av_packet_free(pP);
                    }
                }
                catch (Exception ex)
                {
                    var e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                    ExceptionManager.Publish(new AudioEncoderDisposeException("packet", e));
                }
                finally
                {
                    packet = null;
                }
            }

            // The resampler is managed, so it is disposed only on an explicit Dispose and not from
            // a finalizer path.
            if (disposing && audioResampler != null)
            {
                try
                {
                    audioResampler.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new AudioEncoderDisposeException("audioResampler", ex));
                }
                finally
                {
                    audioResampler = null;
                }
            }

            // The base class is disposed last, after every native object held here has been
            // released.
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
