/*
 * Decodes compressed audio packets with FFmpeg into interleaved signed 16-bit PCM. The constructor
 * maps the stream format to a codec id, builds and opens a codec context, and creates a resampler
 * only when the decoder's native sample format is not S16. Each DecodeFrame overload funnels into
 * one pointer-based method, which sends one packet and takes at most one frame. That method
 * returns either the frame's first plane or the resampler's output. The codec context, packet,
 * frame, resampler and a separately allocated extradata buffer are owned here and released in
 * Dispose, which also runs when construction fails.
 */
using Peldatro.AudioVideoFormats;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using VideoSource;
using static Peldatro.FFmpegWrapper.FFmpeg57;

namespace Peldatro.FFmpegWrapper
{
    public class AudioDecoder57 : BaseAudioDecoder
    {
        #region Resampler

        private AudioResampler57 audioResampler;

        #endregion

        #region Support

        private Exception lastException;
        private DateTime lastExceptionTime = DateTime.MinValue;

        #endregion

        #region Public Properties

        /// <summary>
        /// Each format property reads the live codec context when one exists and otherwise falls
        /// back to the base class value.
        /// </summary>
        public override StreamFormat SrcFormat
        {
            get
            {
                unsafe
                {
                    return codecContext == null ? base.SrcFormat : codecContext->codec_id.ToStreamFormat();
                }
            }
        }
        public override int Channels
        {
            get
            {
                unsafe
                {
                    return codecContext == null ? base.Channels : codecContext->channels;
                }
            }
        }
        public override int SampleRate
        {
            get
            {
                unsafe
                {
                    return codecContext == null ? base.SampleRate : codecContext->sample_rate;
                }
            }
        }
        public override int BitsPerSample
        {
            get
            {
                unsafe
                {
                    return codecContext == null ? base.BitsPerSample : codecContext->bits_per_coded_sample;
                }
            }
        }
        public override int Bitrate
        {
            get
            {
                unsafe
                {
                    return codecContext == null ? base.Bitrate : (int)codecContext->bit_rate;
                }
            }
        }
        public override CommonSampleFormat DstSampleFormat
        {
            get
            {
                unsafe
                {
                    // Reports the codec context's own sample format, not the S16 format produced
                    // after resampling; with no context the cast yields -1, which FFmpeg uses for
                    // AV_SAMPLE_FMT_NONE.
                    return ((AVSampleFormat)(codecContext == null ? -1 : (int)codecContext->sample_fmt)).ToCommonSampleFormat();
                }
            }
        }

        /// <summary>
        /// Caches the S16 byte width, computed on first use (zero means not yet asked); DecodeFrame
        /// multiplies it by samples and channels to size its output.
        /// </summary>
        private int bytesPerSampleFromFfmpeg;
        private int BytesPerSample
        {
            get
            {
                unsafe
                {
                    if (bytesPerSampleFromFfmpeg == 0)
                    {
                        bytesPerSampleFromFfmpeg = av_get_bytes_per_sample(AVSampleFormat.AV_SAMPLE_FMT_S16);
                    }

                    return bytesPerSampleFromFfmpeg;
                }
            }
        }
        /// <summary>
        /// Returns a managed copy of the context's extradata, or null when its size is zero or its
        /// pointer is null.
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
                        byte* sP = codecContext->extradata;
                        for (int i = 0; i < codecContext->extradata_size; i++)
                        {
                            result[i] = *sP;
                            sP++;
                        }

                        return result;
                    }

                    return null;
                }
            }
            // Frees any buffer this instance allocated earlier before allocating a new one, so
            // only one HGlobal block is owned at a time. A null or empty value leaves the
            // context's extradata pointer null with size zero.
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
                        // Allocates 32 extra bytes and zeroes them, because FFmpeg expects
                        // extradata to be followed by zero padding that parsers may read past the
                        // stated size.
                        extradataPtr = Marshal.AllocHGlobal(value.Length + 32);
                        Marshal.Copy(value, 0, extradataPtr, value.Length);
                        ToolsClass.memset(extradataPtr + value.Length, 0, 32);
                    }

                    codecContext->extradata = (byte*)extradataPtr;
                    // Records that extradata was assigned through this setter, even when cleared,
                    // so Dispose knows to release it before freeing the context.
                    isCodecExtraDataForceSet = true;
                }
            }
        }
        #endregion

        #region Construction

        private unsafe AVCodecContext* codecContext = null;
        private unsafe AVPacket* packet = null;
        /// <summary>
        /// Allocated in the field initializer, so the frame exists before the constructor body
        /// runs, and Dispose frees it even when construction throws.
        /// </summary>
        private unsafe AVFrame* frame = av_frame_alloc();

        /// <summary>
        /// Any failure disposes whatever was already allocated and rethrows wrapped in
        /// AudioDecoderCreationException, so a half-built decoder is never returned.
        /// </summary>
        public unsafe AudioDecoder57(StreamFormat format, int samplesPerSec, int bitsPerSample, int channels, int bitrate = 0, byte[] extradata = null)
        {
            try
            {
                var codecId = format.ToFFmpeg57CodecID();
                if (codecId == AVCodecID.AV_CODEC_ID_NONE)
                {
                    throw new MediaFormatNotSupportedException(format.ToString());
                }

                OpenCodec(codecId, samplesPerSec, bitsPerSample, channels, bitrate, extradata);

                // The sample format is read after the codec is opened because the decoder picks it
                // during opening. Channel count and rate stay the same, so the resampler only
                // converts the sample layout to S16.
                if (codecContext->sample_fmt != AVSampleFormat.AV_SAMPLE_FMT_S16)
                {
                    audioResampler = new AudioResampler57(
                        channels, channels, samplesPerSec, samplesPerSec,
                        codecContext->sample_fmt, AVSampleFormat.AV_SAMPLE_FMT_S16
                    );
                }

                packet = av_packet_alloc();
                av_init_packet(packet);
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new AudioDecoderCreationException(ex);
            }
        }
        /// <summary>
        /// Extradata is attached after the context exists, because the setter writes through
        /// codecContext. It is attached before avcodec_open2, so the decoder sees it while it
        /// initialises. Errors other than CodecOpeningException are wrapped in one with code 0.
        /// </summary>
        private unsafe void OpenCodec(AVCodecID codecId, int samplesPerSec, int bitsPerSample, int channels, int bitrate, byte[] extradata)
        {
            try
            {
                var codec = GetDecoder(codecId);
                if (codec == null)
                {
                    throw new CodecNotFoundException(codecId.ToString());
                }

                CreateCodecContext(codec, codecId, samplesPerSec, bitsPerSample, channels, bitrate);
                if (extradata != null)
                {
                    this.CodecExtraData = extradata;
                }

                int openRet = avcodec_open2(codecContext, codec, null);
                if (openRet < 0)
                {
                    throw new CodecOpeningException(codecId.ToString(), openRet);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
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
        /// Derives a missing bit rate from sample rate, bits and channels; for example, 8000 Hz ×
        /// 16 bits × 1 channel gives 128000. When both bitsPerSample and bitrate are zero, neither
        /// field is derived.
        /// </summary>
        private unsafe void CreateCodecContext(AVCodec* codec, AVCodecID codecId, int samplesPerSec, int bitsPerSample, int channels, int bitrate)
        {
            codecContext = avcodec_alloc_context3(codec);
            codecContext->codec_type = AVMediaType.AVMEDIA_TYPE_AUDIO;
            codecContext->codec_id = codecId;
            codecContext->sample_rate = samplesPerSec;
            codecContext->channels = channels;
            codecContext->bits_per_coded_sample = bitsPerSample;
            codecContext->bit_rate = bitrate;
            if ((codecContext->bit_rate == 0) && (bitsPerSample > 0))
            {
                codecContext->bit_rate = codecContext->sample_rate * bitsPerSample * codecContext->channels;
            }
            else if ((bitsPerSample == 0) && (bitrate > 0) && (samplesPerSec > 0) && (channels > 0))
            {
                // An RTSP source knows only the bitrate (G726-16..40); G.726 opens with its bits per sample.
                codecContext->bits_per_coded_sample = bitrate / (samplesPerSec * channels);
            }
        }

        #endregion Construction

        #region Public Method

        public override int DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, ref byte[] decodedData)
        {
            unsafe
            {
                return DecodeFrame((byte*)encodedDataPtr, encodedDataLength, ref decodedData);
            }
        }
        public override IntPtr DecodeFrame(IntPtr encodedDataPtr, int encodedDataLength, out int decodedDataLength)
        {
            unsafe
            {
                return DecodeFrame((byte*)encodedDataPtr, encodedDataLength, out decodedDataLength);
            }
        }
        /// <summary>
        /// The array overloads pin the array only for the call and add encodedDataOffset to the
        /// pinned address; encodedDataLength counts from that offset.
        /// </summary>
        public override int DecodeFrame(byte[] encodedData, int encodedDataLength, ref byte[] decodedData, int encodedDataOffset = 0)
        {
            unsafe
            {
                fixed (byte* data = encodedData)
                    return DecodeFrame(data + encodedDataOffset, encodedDataLength, ref decodedData);
            }
        }
        public override IntPtr DecodeFrame(byte[] encodedData, int encodedDataLength, out int decodedDataLength, int encodedDataOffset = 0)
        {
            unsafe
            {
                fixed (byte* data = encodedData)
                    return DecodeFrame(data + encodedDataOffset, encodedDataLength, out decodedDataLength);
            }
        }
        /// <summary>
        /// Copies the decoder-owned result into a managed buffer, which is reallocated only when it
        /// is null or too short. A longer buffer is reused, so the caller must rely on the returned
        /// length rather than decodedData.Length.
        /// </summary>
        private unsafe int DecodeFrame(byte* encodedData, int encodedDataLength, ref byte[] decodedData)
        {
            var decodedDataPtr = DecodeFrame(encodedData, encodedDataLength, out var decodedDataLength);
            if ((decodedDataPtr != IntPtr.Zero) && (decodedDataLength > 0))
            {
                if ((decodedData == null) || (decodedData.Length < decodedDataLength))
                {
                    decodedData = new byte[decodedDataLength];
                }

                fixed (byte* dataPtr = decodedData)
                {
                    ToolsClass.memcpy((IntPtr)dataPtr, decodedDataPtr, decodedDataLength);
                }
            }

            return decodedDataLength;
        }

        /// <summary>
        /// HandleProcessCorruptedStateExceptions lets the catch below see AccessViolationException
        /// raised inside native FFmpeg code.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        private unsafe IntPtr DecodeFrame(byte* encodedData, int encodedDataLength, out int decodedDataLength)
        {
            decodedDataLength = 0;
            if (encodedData == null)
            {
                return IntPtr.Zero;
            }

            if (IsDisposed)
            {
                return IntPtr.Zero;
            }

            // IsDisposed is checked again under the lock because disposal may have happened
            // between the first check and acquiring it.
            lock (InternalDisposeLockObject)
            {
                if (IsDisposed)
                {
                    return IntPtr.Zero;
                }

                try
                {
                    // The packet points straight at the caller's memory without copying, so that
                    // memory must stay valid until avcodec_send_packet returns.
                    packet->data = encodedData;
                    packet->size = encodedDataLength;
                    if (avcodec_send_packet(codecContext, packet) >= 0)
                    {
                        // Only one frame is taken per packet; if the decoder needs more input
                        // first, receive fails and the method returns IntPtr.Zero with length
                        // zero.
                        if (avcodec_receive_frame(codecContext, frame) >= 0)
                        {
                            // The output is always S16, so for example 160 samples × 2 bytes × 1
                            // channel gives 320 bytes.
                            decodedDataLength = frame->nb_samples * BytesPerSample * codecContext->channels;

                            if (audioResampler != null)
                            {
                                return audioResampler.ResampleFrame(frame->DataAsArray, frame->nb_samples, out var _);
                            }

                            // S16 is an interleaved format, so all channels sit in plane 0. The
                            // pointer refers to decoder-owned frame memory that the next decode
                            // may overwrite.
                            return (IntPtr)frame->DataAsArray[0];
                        }
                    }
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    Exception e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                    // Throttles errors: an exception is rethrown only when its type differs from
                    // the last one or more than a minute has passed. Otherwise it is swallowed and
                    // the method returns zero.
                    if ((lastException == null) || (lastException.GetType() != e.GetType()) || ((DateTime.Now - lastExceptionTime).TotalMinutes > 1))
                    {
                        lastException = e;
                        lastExceptionTime = DateTime.Now;
                        throw new VideoFrameDecodingException(encodedDataLength, decodedDataLength, lastException);
                    }
                }
            }

            decodedDataLength = 0;
            return IntPtr.Zero;
        }


        #endregion Public Method

        #region Private Methods

        /// <summary>
        /// avcodec_free_context receives the field's address so it can release the context and null
        /// it; the finally block nulls it again even if the call throws.
        /// </summary>
        protected unsafe void FreeCodecContext()
        {
            if (codecContext != null)
            {
                try
                {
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
        }
        #endregion Private Methods

        #region Dispose

        /// <summary>
        /// Holds the HGlobal block created by the CodecExtraData setter; it is released through
        /// that setter and never by FFmpeg.
        /// </summary>
        private IntPtr extradataPtr = IntPtr.Zero;

        [HandleProcessCorruptedStateExceptions()]
        protected override unsafe void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (codecContext != null)
            {
                try
                {
                    // Clearing extradata first frees the HGlobal block and nulls the context's
                    // pointer. avcodec_free_context then does not try to release memory that came
                    // from Marshal.AllocHGlobal.
                    if (CodecExtraData != null && isCodecExtraDataForceSet)
                    {
                        CodecExtraData = null;
                    }

                    FreeCodecContext();
                }
                catch (Exception ex)
                {
                    var e = (ex is AccessViolationException) ? new FFmpegInternalException("AccessViolationException", ex.Message) : ex;
                    ExceptionManager.Publish(new AudioDecoderDisposeException("codecContext", e));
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
                    ExceptionManager.Publish(new AudioDecoderDisposeException("packet", e));
                }
                finally
                {
                    packet = null;
                }
            }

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
                ExceptionManager.Publish(new AudioDecoderDisposeException("frame", e));
            }

            if (audioResampler != null)
            {
                try
                {
                    audioResampler.Dispose();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new AudioDecoderDisposeException("audioResampler", ex));
                }
                finally
                {
                    audioResampler = null;
                }
            }
        }

        #endregion Dispose

    }
}
