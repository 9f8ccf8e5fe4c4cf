/*
 * Extends SharpAvi's audio stream with a WaveFormatEx description and frame writes from either a
 * native pointer or a managed byte array with an optional start offset.
 */
namespace Peldatro.SharpAviExtension
{
    using System;

    using Peldatro.AudioVideoFormats;

    using SharpAvi.Output;

    public interface IExtAviAudioStream : IAviAudioStream
    {
        #region Public Methods

        Peldatro.AudioVideoFormats.WaveFormatEx WaveFormat { get; }

        void WriteFrame(IntPtr framePtr, Int32 frameLength);

        void WriteFrame(Byte[] frameData, Int32 frameLength, Int32 startIndex = 0);

        #endregion Public Methods
    }
}
