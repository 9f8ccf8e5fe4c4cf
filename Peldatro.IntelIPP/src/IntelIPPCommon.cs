/*
 * Thin wrappers over the IPP general allocator: Malloc rejects non-positive lengths and turns a
 * zero pointer into OutOfMemoryException, and Free hands the pointer back to ippFree, which must
 * release it.
 */
using System;
using log4net;
using Peldatro.AudioVideoFormats;


namespace Peldatro.IntelIPP
{
    public static class IntelIPPCommon
    {
        public static IntPtr Malloc(int length)
        {
            if (length <= 0)
                throw new ArgumentOutOfRangeException("length");
            IntPtr ptr = IntelIPPWrapper.ippMalloc(length);
            if (ptr == IntPtr.Zero)
                throw new OutOfMemoryException();
            return ptr;
        }
        public static void Free(IntPtr ptr)
        {
            IntelIPPWrapper.ippFree(ptr);
        }
    }
}
