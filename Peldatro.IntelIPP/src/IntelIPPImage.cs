/*
 * Allocates, frees, copies and fills 8-bit-per-channel images in IPP-managed memory, describing
 * each image as a PackedImage of pointer plus row stride in bytes. Malloc picks the ippiMalloc
 * variant for 1 to 4 channels and returns the stride IPP chose. Copy and Set pass that stride back
 * to the IPP row functions. Buffers from Malloc must be released with Free. Copy and Set validate
 * their arguments inside a try block, so argument errors and failed IPP calls alike reach the
 * caller wrapped in IntelIPPImageCopyException or IntelIPPImageSetException, while
 * ThreadAbortException passes through unchanged.
 */
using System;
using System.Threading;
using log4net;
using Peldatro.AudioVideoFormats;
using System.Drawing;


namespace Peldatro.IntelIPP
{
    public static class IntelIPPImage
    {
        /// <summary>
        /// Packages the pointer and the stride IPP returned into a PackedImage, ready for Copy, Set
        /// or Free.
        /// </summary>
        public static PackedImage Malloc(Size sizePixels, uint numChannels)
        {
            int stepBytes;
            IntPtr ptr = Malloc(sizePixels, numChannels, out stepBytes);
            return new PackedImage(ptr, stepBytes);
        }
        /// <summary>
        /// stepBytes is the byte distance between row starts chosen by IPP; use it rather than
        /// width times channels, because 3 channels at width 100 need 300 bytes per row but the
        /// step may be larger for alignment.
        /// </summary>
        public static IntPtr Malloc(Size sizePixels, uint numChannels, out int stepBytes)
        {
            if (sizePixels.Width <= 0 || sizePixels.Height <= 0)
                throw new ArgumentOutOfRangeException("sizePixels");
            IntPtr ptr = IntPtr.Zero;
            // Each channel count maps to its own ippiMalloc_8u_Cn entry point; any count outside 1
            // to 4 throws before anything is allocated.
            switch (numChannels)
            {
                case 1:
                    ptr = IntelIPPWrapper.ippiMalloc_8u_C1(sizePixels.Width, sizePixels.Height, out stepBytes);
                    break;
                case 2:
                    ptr = IntelIPPWrapper.ippiMalloc_8u_C2(sizePixels.Width, sizePixels.Height, out stepBytes);
                    break;
                case 3:
                    ptr = IntelIPPWrapper.ippiMalloc_8u_C3(sizePixels.Width, sizePixels.Height, out stepBytes);
                    break;
                case 4:
                    ptr = IntelIPPWrapper.ippiMalloc_8u_C4(sizePixels.Width, sizePixels.Height, out stepBytes);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("numChannels");
            }
            // A zero pointer from IPP means the allocation failed.
            if (ptr == IntPtr.Zero)
                throw new OutOfMemoryException();
            return ptr;
        }

        public static void Free(PackedImage image)
        {
            Free(image.Ptr);
            // After freeing, the pointer and stride are zeroed so this instance no longer holds
            // the released address.
            image.Ptr = IntPtr.Zero;
            image.Stride = 0;
        }
        public static void Free(IntPtr ptr)
        {
            IntelIPPWrapper.ippiFree(ptr);
        }

        /// <summary>
        /// Copies a sizePixels region from src to dst, using each image's own stride so the two
        /// buffers may have different row padding; only 1, 3 and 4 channels are handled, so a
        /// 2-channel image from Malloc is rejected here.
        /// </summary>
        public static void Copy(PackedImage src, PackedImage dst, Size sizePixels, uint numChannels)
        {
            try
            {
                // These checks sit inside the try, so they too surface as
                // IntelIPPImageCopyException, with the original exception kept as InnerException.
                if (!src.IsInitialized())
                    throw new ArgumentNullException("src");
                if (!dst.IsInitialized())
                    throw new ArgumentNullException("dst");
                if (sizePixels.Width <= 0 || sizePixels.Height <= 0)
                    throw new ArgumentOutOfRangeException("sizePixels");
                IntelIPPWrapper.IppiSize stSizePixels = new IntelIPPWrapper.IppiSize(sizePixels);
                IntelIPPWrapper.IppStatus status;
                switch (numChannels)
                {
                    case 1:
                        status = IntelIPPWrapper.ippiCopy_8u_C1R(src.Ptr, src.Stride, dst.Ptr, dst.Stride, stSizePixels);
                        // IPP reports errors as negative statuses, so zero and positive warning
                        // statuses are treated as success.
                        if (status < 0)
                            throw new IntelIPPFunctionFailedException("ippiCopy_8u_C1R", status);
                        break;
                    case 3:
                        status = IntelIPPWrapper.ippiCopy_8u_C3R(src.Ptr, src.Stride, dst.Ptr, dst.Stride, stSizePixels);
                        if (status < 0)
                            throw new IntelIPPFunctionFailedException("ippiCopy_8u_C3R", status);
                        break;
                    case 4:
                        status = IntelIPPWrapper.ippiCopy_8u_C4R(src.Ptr, src.Stride, dst.Ptr, dst.Stride, stSizePixels);
                        if (status < 0)
                            throw new IntelIPPFunctionFailedException("ippiCopy_8u_C4R", status);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("numChannels");
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Every other exception, including IntelIPPFunctionFailedException, is wrapped
                // once; an existing IntelIPPImageCopyException passes on without a second wrapper.
                if (!(ex is IntelIPPImageCopyException))
                    ex = new IntelIPPImageCopyException(sizePixels, ex);
                throw ex;
            }
        }

        /// <summary>
        /// Four zero bytes are enough for any channel count Set accepts, so passing this array
        /// fills an image with zeros.
        /// </summary>
        public static readonly byte[] SetZeroValue = new byte[4] { 0, 0, 0, 0 };
        /// <summary>
        /// Fills a sizePixels region with one pixel value, and value must hold at least numChannels
        /// bytes; for example, 3 channels with {10, 20, 30} writes those three bytes into every
        /// pixel.
        /// </summary>
        public static void Set(PackedImage image, Size sizePixels, uint numChannels, byte[] value)
        {
            try
            {
                if (!image.IsInitialized())
                    throw new ArgumentNullException("image");
                if (sizePixels.Width <= 0 || sizePixels.Height <= 0)
                    throw new ArgumentOutOfRangeException("sizePixels");
                // A null or too-short value is reported as ArgumentNullException, which is then
                // wrapped like any other failure.
                if (value == null || value.Length < numChannels)
                    throw new ArgumentNullException("value");
                IntelIPPWrapper.IppiSize stSizePixels = new IntelIPPWrapper.IppiSize(sizePixels);
                IntelIPPWrapper.IppStatus status;
                switch (numChannels)
                {
                    case 1:
                        // The single-channel call takes the byte itself, while the 3- and
                        // 4-channel calls take the array and read its first numChannels bytes.
                        status = IntelIPPWrapper.ippiSet_8u_C1R(value[0], image.Ptr, image.Stride, stSizePixels);
                        if (status < 0)
                            throw new IntelIPPFunctionFailedException("ippiSet_8u_C1R", status);
                        break;
                    case 3:
                        status = IntelIPPWrapper.ippiSet_8u_C3R(value, image.Ptr, image.Stride, stSizePixels);
                        if (status < 0)
                            throw new IntelIPPFunctionFailedException("ippiSet_8u_C3R", status);
                        break;
                    case 4:
                        status = IntelIPPWrapper.ippiSet_8u_C4R(value, image.Ptr, image.Stride, stSizePixels);
                        if (status < 0)
                            throw new IntelIPPFunctionFailedException("ippiSet_8u_C4R", status);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("numChannels");
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Wraps failures the same way as Copy: all of them except ThreadAbortException
                // leave as IntelIPPImageSetException carrying the size.
                if (!(ex is IntelIPPImageSetException))
                    ex = new IntelIPPImageSetException(sizePixels, ex);
                throw ex;
            }
        }
    }
}
