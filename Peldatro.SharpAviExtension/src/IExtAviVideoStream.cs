/*
 * Extends SharpAvi's video stream with frame writes from a native pointer or a byte array,
 * carrying a key-frame flag and count that default to true and 1.
 */
namespace Peldatro.SharpAviExtension
{
    using System;

    using SharpAvi.Output;

    public interface IExtAviVideoStream : IAviVideoStream
    {
        #region Public Methods

        void WriteFrame(IntPtr framePtr, Int32 frameLength, Boolean isKeyFrame = true, Int32 count = 1);

        void WriteFrame(Byte[] frameData, Int32 frameLength, Int32 startIndex = 0, Boolean isKeyFrame = true, Int32 count = 1);

        #endregion Public Methods
    }
}
