using System;

namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// An image given by one pointer and one line stride (bytes) per plane; the memory is not owned.
    /// </summary>
    public struct PlanarImage
    {
        public PlanarImage(uint planeCount)
        {
            Ptr = new IntPtr[planeCount];
            Stride = new int[planeCount];
        }

        public PlanarImage(IntPtr[] ptr, int[] stride)
        {
            Ptr = ptr;
            Stride = stride;
        }

        /// <summary>
        /// A single-plane (packed) image.
        /// </summary>
        public PlanarImage(IntPtr ptr, int stride)
            : this(new[] { ptr }, new[] { stride })
        {
        }

        public IntPtr[] Ptr { get; set; }

        public int[] Stride { get; set; }

        /// <summary>
        /// True when the first planeCount planes all have a pointer and a stride.
        /// </summary>
        public bool IsInitialized(uint planeCount)
        {
            if (Ptr == null || Stride == null || Ptr.Length < planeCount || Stride.Length < planeCount)
            {
                return false;
            }
            for (int i = 0; i < planeCount; i++)
            {
                if (Ptr[i] == IntPtr.Zero || Stride[i] == 0)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The first plane as a packed image.
        /// </summary>
        public PackedImage ToPacked()
        {
            return new PackedImage(Ptr[0], Stride[0]);
        }
    }
}
