/*
 * Writes raw frames to one AVI video stream. Each frame is copied from unmanaged memory into a
 * reusable managed buffer, then written.
 */
using System;
using System.Runtime.InteropServices;
using SharpAvi.Output;

namespace Peldatro.AVIWrapper
{
    /// <summary>
    /// Video stream of an <see cref="AviFileManager"/>.
    /// </summary>
    public class VideoStream
    {
        private readonly IAviVideoStream stream;
        private byte[] buffer;

        internal VideoStream(IAviVideoStream stream)
        {
            this.stream = stream;
        }

        public void AddFrame(IntPtr frame, int length, bool isKeyFrame)
        {
            // The buffer only grows, so later frames of equal or smaller size need no new
            // allocation.
            if (buffer == null || buffer.Length < length) buffer = new byte[length];
            Marshal.Copy(frame, buffer, 0, length);
            stream.WriteFrame(isKeyFrame, buffer, 0, length);
        }
    }
}
