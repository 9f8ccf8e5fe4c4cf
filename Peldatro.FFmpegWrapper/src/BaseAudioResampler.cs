/*
 * Abstract base for audio resamplers. It holds the channel counts that derived constructors set,
 * exposes sample rates and formats for derived classes to override, and leaves the byte-based
 * ResampleFrame to them.
 */
using Peldatro.AudioVideoFormats;
using System;

namespace Peldatro.FFmpegWrapper
{
    public abstract class BaseAudioResampler : CheckDisposable, IAudioResampler
    {
        #region Static
        public static long createdAudioResamplerCounter, disposedAudioResamplerCounter;
        #endregion Static

        #region Public Properties
        public int SrcChannels { get; protected set; }

        public int DstChannels { get; protected set; }

        /// <summary>
        /// Without an override, these get-only properties return default values (0 or the enum's
        /// default).
        /// </summary>
        public virtual int SrcSampleRate { get; }

        public virtual int DstSampleRate { get; }

        public virtual CommonSampleFormat SrcSampleFormat { get; }

        public virtual CommonSampleFormat DstSampleFormat { get; }
        #endregion Public Properties

        #region Constructors
        public BaseAudioResampler() { }
        #endregion Constructors

        #region Public Methods
        public abstract IntPtr ResampleFrame(IntPtr inFramePtr, int inFrameLength, out int outFrameLength);

        /// <summary>
        /// Releases nothing here; derived classes free their native resources in their own
        /// overrides.
        /// </summary>
        protected override void Dispose(bool disposing)
        { }
        #endregion Public Methods
    }
}
