using System;

namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// A single-plane image that also knows its buffer size in bytes, so readers can stay inside it.
    /// </summary>
    public struct SafePackedImage
    {
        public SafePackedImage(IntPtr ptr, int stride, int size)
        {
            Ptr = ptr;
            Stride = stride;
            Size = size;
        }

        public IntPtr Ptr { get; private set; }

        public int Stride { get; private set; }

        public int Size { get; private set; }

        /// <summary>
        /// True when there is a buffer holding at least one line.
        /// </summary>
        public bool IsInitialized()
        {
            return Ptr != IntPtr.Zero && Stride > 0 && Size >= Stride;
        }
    }
}
