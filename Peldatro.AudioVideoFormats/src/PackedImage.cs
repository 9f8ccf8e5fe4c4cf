using System;

namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// A single-plane image: pointer and line stride in bytes; the memory is not owned.
    /// </summary>
    public struct PackedImage
    {
        public PackedImage(IntPtr ptr, int stride)
        {
            Ptr = ptr;
            Stride = stride;
        }

        public IntPtr Ptr { get; set; }

        public int Stride { get; set; }

        public bool IsInitialized()
        {
            return Ptr != IntPtr.Zero && Stride != 0;
        }
    }
}
