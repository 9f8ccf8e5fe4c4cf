using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using System;

namespace Peldatro.Camera.TalkHandler
{
    public class FrameProvidedArgs : EventArgs
    {
        /// <summary>
        /// Gets the frame buffer.
        /// </summary>
        /// <value>The frame buffer.</value>
        public byte[] FrameBuffer { get; private set; }

        public IntPtr FrameBufferPtr { get; private set; }

        /// <summary>
        /// Gets the frame offset.
        /// </summary>
        /// <value>The frame offset.</value>
        public int FrameOffset { get; private set; }

        /// <summary>
        /// Gets the frame length.
        /// </summary>
        /// <value>The frame length.</value>
        public int FrameLength { get; private set; }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <value>The parameters.</value>
        public AudioVideoStreamParameters Parameters { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameProvidedArgs"/> class.
        /// </summary>
        /// <param name="frameBuffer">The frame buffer.</param>
        public FrameProvidedArgs(byte[] frameBuffer, AudioVideoStreamParameters parameters)
        {
            FrameBuffer = frameBuffer;
            FrameOffset = 0;
            FrameLength = FrameBuffer.Length;
            Parameters = parameters;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FrameProvidedArgs"/> class.
        /// </summary>
        /// <param name="frameBuffer">The frame buffer.</param>
        /// <param name="frameOffset">The frame offset.</param>
        /// <param name="frameLength">The frame length.</param>
        public FrameProvidedArgs(byte[] frameBuffer, int frameOffset, int frameLength, AudioVideoStreamParameters parameters)
        {
            FrameBuffer = frameBuffer;
            FrameOffset = frameOffset;
            FrameLength = frameLength;
            Parameters = parameters;
        }

        public FrameProvidedArgs(IntPtr frameBufferPtr, int frameLength, AudioVideoStreamParameters parameters)
        {
            FrameBufferPtr = frameBufferPtr;
            FrameLength = frameLength;
            Parameters = parameters;
        }
    }
}
