/*
 * Converts audio between sample rates, sample formats and mono or stereo layouts through an FFmpeg
 * software resampler context. The constructor builds the context and a one-second destination
 * buffer. It then records the bytes per sample and the channel counts, which the byte-based
 * ResampleFrame uses to turn byte lengths into sample counts and back. Every public ResampleFrame
 * overload ends in the private pointer overload, which converts into the one shared destination
 * buffer under the dispose lock. Dispose frees the context and then the buffer, publishing any
 * failure instead of throwing it.
 */
using Peldatro.AudioVideoFormats;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using VideoSource;

namespace Peldatro.FFmpegWrapper
{
    public unsafe class AudioResampler57 : BaseAudioResampler
    {
        #region Private Members
        /// <summary>
        /// Native resampler context; null before creation and after disposal, which the properties
        /// and Dispose check.
        /// </summary>
        private FFmpeg57.SwrContext* swrContext = null;
        /// <summary>
        /// Array of per-plane pointers into one destination allocation; each successful conversion
        /// writes here, so the pointer handed back is overwritten by the next call.
        /// </summary>
        private byte** dst_data = null;
        /// <summary>
        /// Capacity of each destination plane in samples, passed to swr_convert as the output
        /// limit.
        /// </summary>
        private int dstDataSizeInSamples;
        private int dst_linesize;
        private int srcBytesPerSample;
        private int dstBytesPerSample;
        #endregion Private Members

        #region Public Properties
        /// <summary>
        /// Read straight from the native context; 0 when no context exists, for instance after
        /// Dispose.
        /// </summary>
        public override int SrcSampleRate
        {
            get { return (swrContext != null) ? swrContext->in_sample_rate : 0; }
        }

        public override int DstSampleRate
        {
            get { return (swrContext != null) ? swrContext->out_sample_rate : 0; }
        }

        /// <summary>
        /// Falls back to AV_SAMPLE_FMT_NONE when there is no context, and that value goes through
        /// ToCommonSampleFormat.
        /// </summary>
        public override CommonSampleFormat SrcSampleFormat
        {
            get { return (swrContext != null ? swrContext->in_sample_fmt : FFmpeg57.AVSampleFormat.AV_SAMPLE_FMT_NONE).ToCommonSampleFormat(); }
        }

        public override CommonSampleFormat DstSampleFormat
        {
            get { return (swrContext != null ? swrContext->out_sample_fmt : FFmpeg57.AVSampleFormat.AV_SAMPLE_FMT_NONE).ToCommonSampleFormat(); }
        }
        #endregion Public Properties

        #region Constructors
        /// <summary>
        /// Maps the common sample formats to FFmpeg values and defers to the FFmpeg-format
        /// constructor.
        /// </summary>
        public AudioResampler57(int srcChannels, int dstChannels, int srcSampleRate, int dstSampleRate, CommonSampleFormat srcSampleFormat, CommonSampleFormat dstSampleFormat)
            : this(srcChannels, dstChannels, srcSampleRate, dstSampleRate, srcSampleFormat.ToFFmpeg57AVSampleFormat(), dstSampleFormat.ToFFmpeg57AVSampleFormat())
        { }

        public AudioResampler57(int srcChannels, int dstChannels, int srcSampleRate, int dstSampleRate, FFmpeg57.AVSampleFormat srcSampleFormat, FFmpeg57.AVSampleFormat dstSampleFormat)
        {
            // Any failure, including an invalid channel count, disposes whatever was allocated so
            // far and is rethrown wrapped in ObjectConstructorException; Dispose tolerates the
            // null fields of a partial build.
            try
            {
                // Create audio resampler context
                CreateSwrContext(srcChannels, dstChannels, srcSampleRate, dstSampleRate, srcSampleFormat, dstSampleFormat);

                //****************************************************************
                // Create destination data buffer
                //****************************************************************
                // Destination data buffer can hold up to the 1 second of destination audio
                dstDataSizeInSamples = dstSampleRate;

                // Allocates the pointer array and the sample storage together, pinning dst_data
                // and dst_linesize so FFmpeg can write through their addresses; with 48000 Hz
                // output each plane holds 48000 samples.
                fixed (byte*** dst_data_ptr = &dst_data)
                fixed (int *dst_linesize_ptr = &dst_linesize)
                    FFmpeg57.av_samples_alloc_array_and_samples(dst_data_ptr, dst_linesize_ptr, dstChannels, dstDataSizeInSamples, dstSampleFormat, 0);
                //****************************************************************

                // Calculate the number of bytes per sample
                srcBytesPerSample = FFmpeg57.av_get_bytes_per_sample(srcSampleFormat);
                dstBytesPerSample = FFmpeg57.av_get_bytes_per_sample(dstSampleFormat);

                // Used by the byte-based ResampleFrame to turn byte lengths into sample counts and
                // back.
                SrcChannels = srcChannels;
                DstChannels = dstChannels;
            }
            catch (Exception ex)
            {
                // Cleaning
                Dispose();

                // Throw constructor exception
                throw new ObjectConstructorException(MethodBase.GetCurrentMethod().DeclaringType.Name, ex);
            }
        }
        #endregion Constructors

        /// <summary>
        /// Rejects channel counts other than 1 or 2 before allocating, then allocates the context
        /// with the output settings first and the input settings second, and initializes it.
        /// </summary>
        private void CreateSwrContext(int srcChannels, int dstChannels, int srcSampleRate, int dstSampleRate, FFmpeg57.AVSampleFormat srcSampleFormat, FFmpeg57.AVSampleFormat dstSampleFormat)
        {
            var srcChannelDesc = GetChannelLayout(srcChannels);
            if (srcChannelDesc == FFmpeg57.AV_CH_LAYOUT._NONE)
                throw new ArgumentInvalidException("srcChannels");

            var dstChannelDesc = GetChannelLayout(dstChannels);
            if (dstChannelDesc == FFmpeg57.AV_CH_LAYOUT._NONE)
                throw new ArgumentInvalidException("dstChannels");

            swrContext = FFmpeg57.swr_alloc_set_opts(null, dstChannelDesc, dstSampleFormat, dstSampleRate, srcChannelDesc, srcSampleFormat, srcSampleRate, 0, IntPtr.Zero);
            FFmpeg57.swr_init(swrContext);
        }

        /// <summary>
        /// Only mono and stereo are recognized; any other count yields _NONE, which
        /// CreateSwrContext treats as invalid.
        /// </summary>
        private FFmpeg57.AV_CH_LAYOUT GetChannelLayout(int channels)
        {
            switch (channels)
            {
                case 1: return FFmpeg57.AV_CH_LAYOUT._MONO;
                case 2: return FFmpeg57.AV_CH_LAYOUT._STEREO;
                default: return FFmpeg57.AV_CH_LAYOUT._NONE;
            }
        }

        #region Public Methods
        /// <summary>
        /// Works on one data plane given as a byte length. For 4096 bytes of stereo 16-bit input,
        /// samples = 4096 / (2 * 2) = 1024; if 1100 samples come out as stereo 32-bit float,
        /// outFrameLength = 1100 * 2 * 4 = 8800. Integer division drops any trailing partial
        /// sample.
        /// </summary>
        public override IntPtr ResampleFrame(IntPtr inFramePtr, int inFrameLength, out int outFrameLength)
        {
            // Get number of audio samples in the source buffer
            var samples = inFrameLength / (this.SrcChannels * this.srcBytesPerSample);

            IntPtr dstDataPtr;
            int dstSamples;

            this.ResampleFrame(inFramePtr, samples, out dstDataPtr, out dstSamples);
            // Audio resampler buffer size in bytes
            outFrameLength = dstSamples * this.DstChannels * this.dstBytesPerSample;
            // Return resampler buffer
            return dstDataPtr;
        }

        public void ResampleFrame(IntPtr srcDataPtr, int srcSamples, out IntPtr dstDataPtr, out int dstSamples)
        {
            // The address of the parameter acts as a one-element plane array, so only a single
            // input plane is supplied.
            dstDataPtr = this.ResampleFrame((byte**)&srcDataPtr, srcSamples, out dstSamples);
        }

        /// <summary>
        /// Takes one pointer per input plane; the array stays pinned only while the conversion
        /// runs.
        /// </summary>
        public IntPtr ResampleFrame(byte*[] srcData, int srcSamples, out int dstSamples)
        {
            // Fix source data pointers
            fixed (byte** src_data_ptr = srcData)
            {
                // Call resampler
                return this.ResampleFrame(src_data_ptr, srcSamples, out dstSamples);
            }
        }

        /// <summary>
        /// Lets an access violation raised inside native code reach the catch block, where it is
        /// wrapped as FFmpegInternalException inside AudioResamplingException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        private IntPtr ResampleFrame(byte** srcData, int srcSamples, out int dstSamples)
        {
            // Set output to default
            dstSamples = 0;

            // Conversion runs under the base class dispose lock; once disposed, the call returns
            // IntPtr.Zero with zero samples.
            lock (InternalDisposeLockObject)
            {
                //****************************************************************
                // Check whether it is disposed already
                //****************************************************************
                if (IsDisposed)
                    return IntPtr.Zero;

                // A count of zero passes a null input, which makes swr_convert drain samples still
                // held in the context. Output is capped at dstDataSizeInSamples per call. A zero
                // or negative result returns IntPtr.Zero, with that count left in dstSamples.
                try
                {
                    //****************************************************************
                    // Convert and resampling audio
                    //****************************************************************
                    // Check whether input sample number was not specified
                    if (srcSamples == 0)
                    {
                        // Set input buffer to NULL to flush remained samples
                        srcData = null;
                    }

                    // Resample input data
                    dstSamples = FFmpeg57.swr_convert(swrContext, dst_data, dstDataSizeInSamples, srcData, srcSamples);
                    //****************************************************************

                    if (dstSamples > 0)
                        return new IntPtr(*dst_data);
                }
                catch (System.Threading.ThreadAbortException)
                {
                    // Thread aborts are rethrown unchanged rather than wrapped.
                    throw;
                }
                catch (Exception ex)
                {
                    // Throw AudioResamplingException
                    throw new AudioResamplingException(((ex is AccessViolationException) ? new FFmpegInternalException(((AccessViolationException)ex).GetType().Name, ex.Message) : ex));
                }
            }

            // Reached when no samples were produced.
            return IntPtr.Zero;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // The base Dispose runs first; the frees below check for null, so repeated calls and
            // calls after a partial construction skip what is already gone.
            base.Dispose(disposing);

            // Free Audio resampler context
            if (swrContext != null)
            {
                try
                {
                    // swr_free takes the field's address and clears it; the finally block clears
                    // it again even if freeing threw.
                    fixed (FFmpeg57.SwrContext** swrContextPtr = &swrContext)
                        FFmpeg57.swr_free(swrContextPtr);
                }
                catch (Exception ex)
                {
                    // Failures are published instead of thrown, so the remaining frees still run.
                    ExceptionManager.Publish(new AudioResamplerDisposeException((ex is AccessViolationException) ? new FFmpegInternalException(((AccessViolationException)ex).GetType().Name, ex.Message) : ex));
                }
                finally
                {
                    swrContext = null;
                }
            }

            // Free destination sample buffer
            if (dst_data != null)
            {
                // Free array of samples
                if (*dst_data != ((byte*)0x0))
                {
                    try
                    {
                        // Frees the sample storage that the first plane pointer refers to and
                        // nulls that entry; this must come before freeing the pointer array, which
                        // holds the only reference to that storage.
                        FFmpeg57.av_freep(new IntPtr(dst_data));
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new AudioResamplerDisposeException((ex is AccessViolationException) ? new FFmpegInternalException(((AccessViolationException)ex).GetType().Name, ex.Message) : ex));
                    }
                }

                // Free destination audio sample buffer
                try
                {
                    // Frees the pointer array itself and sets dst_data to null through its pinned
                    // address.
                    fixed (byte*** dst_data_ptr = &dst_data)
                        FFmpeg57.av_freep(new IntPtr(dst_data_ptr));
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new AudioResamplerDisposeException((ex is AccessViolationException) ? new FFmpegInternalException(((AccessViolationException)ex).GetType().Name, ex.Message) : ex));
                }
            }
        }
        #endregion Public Methods
    }
}
