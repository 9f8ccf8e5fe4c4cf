using System;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.Player
{
    /// <summary>
    /// A reusable frame of the players' own queues: Fill copies an incoming frame into it, FillPtr a
    /// decoded picture. Its buffers are kept between fills and grow only when too small.
    /// </summary>
    public class CoreFrame : BaseFrame
    {
        /// <summary>
        /// Size of a decoded picture carried by the frame.
        /// </summary>
        public VideoResolution FrameResolution { get; set; }

        /// <summary>
        /// Copies the description and the data of source, the data into the managed array
        /// (toByteArray) or else into the frame's unmanaged block.
        /// </summary>
        public void Fill(BaseFrame source, bool toByteArray)
        {
            source.CopyTo(this, false);
            type = source.Type;
            length = source.Length;
            FrameResolution = (source as CoreFrame)?.FrameResolution;
            if (toByteArray)
            {
                if (content == null || content.Length != length)
                    content = new byte[length];
                if (source.IsPtrContent)
                    Marshal.Copy(source.ContentPtr, content, 0, length);
                else
                    Buffer.BlockCopy(source.Content, 0, content, 0, length);
                isByteArrValid = true;
            }
            else if (source.IsPtrContent)
                FillPtr(source.ContentPtr, length, stride);
            else
            {
                Reserve(length);
                Marshal.Copy(source.Content, 0, contentPtr, length);
                isByteArrValid = false;
            }
        }

        /// <summary>
        /// Copies size bytes of a picture with the given row stride into the unmanaged block.
        /// </summary>
        public void FillPtr(IntPtr data, int size, int stride)
        {
            Reserve(size);
            ToolsClass.memcpy(contentPtr, data, size);
            length = size;
            this.stride = stride;
            isByteArrValid = false;
        }

        private void Reserve(int size)
        {
            if (contentPtrLength >= size)
                return;
            if (contentPtr != IntPtr.Zero)
                Marshal.FreeHGlobal(contentPtr);
            contentPtr = Marshal.AllocHGlobal(size);
            contentPtrLength = size;
        }
    }
}
