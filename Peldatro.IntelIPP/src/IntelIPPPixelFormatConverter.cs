/*
 * Converts images between packed RGB-family layouts (3 or 4 bytes per pixel) and planar YUV 4:2:0
 * or 4:2:2 layouts by dispatching to Intel IPP copy, channel-swap and color-conversion routines.
 * GetConversion is the single lookup that maps a source and destination format pair to a delegate,
 * or to null for pairs it does not handle, and Init, ConvertToBuffer and IsConversionSupported all
 * go through it. An instance must be set up with Init before Convert is called: Init picks the
 * delegate, records the size and source plane count, and allocates the destination planes that
 * every later Convert writes into. ConvertToBuffer is the static path that writes into planes
 * supplied by the caller instead. Init and Convert serialize on the dispose lock, and Free
 * releases the destination planes on re-initialization and on disposal.
 */
using System;
using System.Drawing;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.IntelIPP;
using static Peldatro.IntelIPP.IntelIPPWrapper;

#region CommonPixelFormat

namespace Peldatro.IntelIPP
{
    /// <summary>
    /// Stateful converter for one format pair and frame size at a time; it owns the destination
    /// planes it allocates and releases them through Free.
    /// </summary>
    public class IntelIPPPixelFormatConverter : CheckDisposable
    {

        #region  CommonPixelFormat to CommonPixelFormat

        /// <summary>
        /// Channel-order tables for the IPP swap routines: entry i is the source byte index copied
        /// into destination byte i. For RGB24 to BGR24, {2, 1, 0} puts source byte 2 (B) first,
        /// then G, then source byte 0 (R).
        /// </summary>
        private static readonly int[] RGB24_to_BGR24  = new int[] {2, 1, 0};
        /// <summary>
        /// In a three-to-four table, index 3 names no source byte; the C3C4R routine fills that
        /// destination slot with the constant passed after the table, 0 in every call here. Tracing
        /// {3, 0, 1, 2}: destination byte 0 gets the filler as alpha, and bytes 1 to 3 get source
        /// R, G and B.
        /// </summary>
        private static readonly int[] RGB24_to_ARGB   = new int[] {3, 0, 1, 2};
        private static readonly int[] RGB24_to_RGBA   = new int[] {0, 1, 2, 3};
        private static readonly int[] RGB24_to_ABGR   = new int[] {3, 2, 1, 0};
        private static readonly int[] RGB24_to_BGRA   = new int[] {2, 1, 0, 3};


        private static readonly int[] BGR24_to_RGB24 = new int[] {2, 1, 0};
        /// <summary>
        /// Tracing {3, 2, 1, 0} from B, G, R: destination byte 0 gets the filler as alpha, byte 1
        /// gets source byte 2 (R), byte 2 gets G and byte 3 gets source byte 0 (B).
        /// </summary>
        private static readonly int[] BGR24_to_ARGB  = new int[] {3, 2, 1, 0};
        private static readonly int[] BGR24_to_RGBA  = new int[] {2, 1, 0, 3};
        private static readonly int[] BGR24_to_ABGR  = new int[] {3, 0, 1, 2};
        /// <summary>
        /// Keeps B, G and R in bytes 0 to 2 and puts the filler into byte 3 as alpha.
        /// </summary>
        private static readonly int[] BGR24_to_BGRA  = new int[] {0, 1, 2, 3};


        /// <summary>
        /// Four-to-three tables drop one source byte by leaving its index out: {1, 2, 3} skips byte
        /// 0, the alpha of ARGB, and keeps R, G and B in order.
        /// </summary>
        private static readonly int[] ARGB_to_RGB24  = new int[] {1, 2, 3};
        private static readonly int[] ARGB_to_BGR24  = new int[] {3, 2, 1};
        private static readonly int[] ARGB_to_RGBA   = new int[] {1, 2, 3, 0};
        /// <summary>
        /// Four-channel tables are full permutations: {0, 3, 2, 1} keeps alpha at byte 0 and
        /// reverses the three color bytes.
        /// </summary>
        private static readonly int[] ARGB_to_ABGR   = new int[] {0, 3, 2, 1};
        private static readonly int[] ARGB_to_BGRA   = new int[] {3, 2, 1, 0};


        private static readonly int[] RGBA_to_RGB24  = new int[] {0, 1, 2};
        private static readonly int[] RGBA_to_BGR24  = new int[] {2, 1, 0};
        private static readonly int[] RGBA_to_ARGB   = new int[] {3, 0, 1, 2};
        private static readonly int[] RGBA_to_ABGR   = new int[] {3, 2, 1, 0};
        private static readonly int[] RGBA_to_BGRA   = new int[] {2, 1, 0, 3};


        private static readonly int[] ABGR_to_RGB24  = new int[] {3, 2, 1};
        /// <summary>
        /// Skips byte 0, the alpha of ABGR, and copies bytes 1 to 3 in their existing B, G, R
        /// order.
        /// </summary>
        private static readonly int[] ABGR_to_BGR24  = new int[] {1, 2, 3};
        private static readonly int[] ABGR_to_ARGB   = new int[] {0, 3, 2, 1};
        private static readonly int[] ABGR_to_RGBA   = new int[] {3, 2, 1, 0};
        private static readonly int[] ABGR_to_BGRA   = new int[] {1, 2, 3, 0};


        private static readonly int[] BGRA_to_RGB24  = new int[] {2, 1, 0};
        private static readonly int[] BGRA_to_BGR24  = new int[] {0, 1, 2};
        private static readonly int[] BGRA_to_ARGB   = new int[] {3, 2, 1, 0};
        /// <summary>
        /// Swaps bytes 0 and 2, turning B, G, R into R, G, B, and leaves alpha at byte 3.
        /// </summary>
        private static readonly int[] BGRA_to_RGBA   = new int[] {2, 1, 0, 3};
        private static readonly int[] BGRA_to_ABGR   = new int[] {3, 0, 1, 2};

        #endregion

        /// <summary>
        /// Number of planes the source format has; Convert checks each incoming image against this
        /// count before handing it to IPP.
        /// </summary>
        private uint srcPlaneCount;
        /// <summary>
        /// Frame dimensions in the form the IPP calls take; set by Init and passed unchanged to
        /// each conversion.
        /// </summary>
        private IppiSize size;
        /// <summary>
        /// Delegate chosen by Init for the current format pair; for equal formats it returns the
        /// source image untouched.
        /// </summary>
        private Conversion conversion;
        /// <summary>
        /// Destination planes allocated by Init and reused by every Convert call, so each result
        /// overwrites the previous one. Not allocated when source and destination formats are
        /// equal.
        /// </summary>
        private PlanarImage dstImage;
        /// <summary>
        /// Set only at the end of a successful Init and cleared by Free; Convert refuses to run
        /// while it is false.
        /// </summary>
        private bool isInitialized;

        public CommonPixelFormat SrcPixelFormat { get; private set; }
        public CommonPixelFormat DstPixelFormat { get; private set; }
        /// <summary>
        /// Builds a new System.Drawing.Size from the stored IPP size on every read.
        /// </summary>
        public Size Size { get { return new Size(size.width, size.height); } }
        /// <summary>
        /// Row strides of the internally allocated planes, as written by IntelIPPImage.Malloc
        /// during Init.
        /// </summary>
        public int[] DstStride { get { return dstImage.Stride; } }

        /// <summary>
        /// Prepares the converter for one format pair and frame size, replacing any earlier setup.
        /// The disposed and size checks run before Free, so they leave the previous buffers alone;
        /// once Free has run, any later failure leaves the converter uninitialized until an Init
        /// succeeds.
        /// </summary>
        public void Init(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, Size size)
        {
            // Init and Convert share this lock, so a Convert never runs while Init is freeing or
            // reallocating the planes it would write into.
            lock (InternalDisposeLockObject)
            {
                try
                {
                    if (IsDisposed)
                        throw new ObjectDisposedException(GetType().FullName);

                    if (size.Width <= 0 || size.Height <= 0)
                        throw new ArgumentOutOfRangeException("size");

                    // Releases planes from a previous Init before new ones are allocated and
                    // clears isInitialized, so a failure below leaves nothing marked usable.
                    Free();

                    // Uses the Convert method so that equal formats resolve to the identity
                    // delegate; a null result means the pair has no IPP routine here.
                    this.conversion = GetConversion(srcPixelFormat, dstPixelFormat,IntelIPPPixelFormatConversionMethod.Convert);
                    if (this.conversion == null)
                        throw new IntelIPPPixelFormatConversionNotSupportedException(srcPixelFormat, dstPixelFormat);

                    SrcPixelFormat = srcPixelFormat;
                    // Cached so Convert can validate the source against it on every frame.
                    this.srcPlaneCount = SrcPixelFormat.GetPlaneCount();

                    DstPixelFormat = dstPixelFormat;
                    // Stored for the IPP calls; it also defines what Size reports and the plane
                    // sizes allocated below.
                    this.size = new IppiSize(size);

                    // With equal formats the identity delegate hands back the caller's image, so
                    // no destination planes are needed and none are allocated.
                    if (srcPixelFormat == dstPixelFormat) //no conversion required
                    {
                        isInitialized = true;
                        return;
                    }
                        
                    // One entry per destination plane; the switch below fills in each plane
                    // pointer and its stride.
                    dstImage = new PlanarImage(DstPixelFormat.GetPlaneCount());

                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.RGB24:
                        case CommonPixelFormat.BGR24:
                            // Packed 24-bit formats use one plane at 3 bytes per pixel; Malloc
                            // returns the pointer and writes the row stride it chose.
                            dstImage.Ptr[0] = IntelIPPImage.Malloc(size, 3, out dstImage.Stride[0]);
                            break;

                        case CommonPixelFormat.ARGB32:       
                        case CommonPixelFormat.RGBA32:       
                        case CommonPixelFormat.ABGR32:       
                        case CommonPixelFormat.BGRA32:
                            // All four 32-bit layouts share the same allocation of 4 bytes per
                            // pixel; they differ only in byte order inside a pixel.
                            dstImage.Ptr[0] = IntelIPPImage.Malloc(size, 4, out dstImage.Stride[0]);
                            break;

                        case CommonPixelFormat.YUV420P:        
                            dstImage.Ptr[0] = IntelIPPImage.Malloc(size, 1, out dstImage.Stride[0]);
                            // 4:2:0 chroma planes are half width and half height, rounded up so
                            // odd sizes keep a sample for the last column and row: a 641 by 481
                            // frame gets 321 by 241 Cb and Cr planes beside a 641 by 481 Y plane.
                            dstImage.Ptr[1] = IntelIPPImage.Malloc(new Size((size.Width + 1) / 2, (size.Height + 1) / 2), 1, out dstImage.Stride[1]);
                            dstImage.Ptr[2] = IntelIPPImage.Malloc(new Size((size.Width + 1) / 2, (size.Height + 1) / 2), 1, out dstImage.Stride[2]);
                            break;

                        case CommonPixelFormat.YUV422P:        
                            dstImage.Ptr[0] = IntelIPPImage.Malloc(size, 1, out dstImage.Stride[0]);
                            // 4:2:2 halves only the width: a 641 by 480 frame gets 321 by 480
                            // chroma planes.
                            dstImage.Ptr[1] = IntelIPPImage.Malloc(new Size((size.Width + 1) / 2, size.Height), 1, out dstImage.Stride[1]);
                            dstImage.Ptr[2] = IntelIPPImage.Malloc(new Size((size.Width + 1) / 2, size.Height), 1, out dstImage.Stride[2]);
                            break;

                        default:
                            // Reaching this would mean GetConversion accepted a destination format
                            // with no allocation case here, so adding a destination format needs
                            // an entry in both places.
                            throw new EnumValueIsUnexpectedException<CommonPixelFormat>(dstPixelFormat);
                    }
                    
                    // Set only after every plane is allocated, so an allocation failure leaves
                    // Convert rejecting calls.
                    isInitialized = true;
                }
                catch (ThreadAbortException) { }
                catch(Exception ex)
                {
                    // Other failures, such as the disposed and size exceptions above, are wrapped
                    // with the requested formats and size, and the original travels as the inner
                    // exception; an exception that already is an init exception passes through
                    // unwrapped.
                    if (!(ex is IntelIPPPixelFormatConverterInitException))
                        ex = new IntelIPPPixelFormatConverterInitException(srcPixelFormat, dstPixelFormat, size, ex);

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Converts one frame with the delegate chosen by Init. The result is either src itself
        /// (equal formats) or the converter's own dstImage, whose planes are overwritten by the
        /// next Convert and freed by the next Init or by disposal, so callers must copy data they
        /// need to keep.
        /// </summary>
        public PlanarImage Convert(PlanarImage src)
        {
            lock (InternalDisposeLockObject)
            {
                try
                {
                    if (IsDisposed)
                        throw new ObjectDisposedException(GetType().FullName);

                    // Covers both a converter that was never set up and one whose last Init failed
                    // after Free.
                    if (!isInitialized)
                        throw new ObjectNotInitializedException(GetType().FullName);

                    // src must have the planes the source format needs; a missing plane is
                    // reported as ArgumentNullException on src.
                    if (!src.IsInitialized(this.srcPlaneCount))
                        throw new ArgumentNullException("src");

                    // size and dstImage come from Init, so the planes of src must cover the frame
                    // size given there; IPP reads that many rows through the strides of src.
                    return this.conversion(src, dstImage, size);
                }
                catch (ThreadAbortException) { throw; }
                catch(Exception ex)
                {
                    // Failures are reported with the converter's current formats and size, keeping
                    // an existing convert exception as it is.
                    if (!(ex is IntelIPPPixelFormatConvertException))
                        ex = new IntelIPPPixelFormatConvertException(this.SrcPixelFormat, this.DstPixelFormat, Size, ex);

                    throw ex;
                }
            }
        }

        /// <summary>
        /// Converts into planes the caller owns and has sized for dstPixelFormat; nothing is
        /// allocated or kept, so it needs no instance and takes no lock.
        /// </summary>
        public static void ConvertToBuffer(PlanarImage src, PlanarImage dst, CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, Size size)
        {
            try
            {
                // Both images are checked against their format's plane count before any IPP call
                // touches their pointers.
                if (!src.IsInitialized(srcPixelFormat.GetPlaneCount()))
                    throw new ArgumentNullException("src");

                if (!dst.IsInitialized(dstPixelFormat.GetPlaneCount()))
                    throw new ArgumentNullException("dst");

                if (size.Width <= 0 || size.Height <= 0)
                    throw new ArgumentOutOfRangeException("size");

                // The ConvertToBuffer method skips the identity shortcut, because returning src
                // would leave the caller's dst unwritten; equal packed formats resolve to an IPP
                // copy instead, and equal YUV formats have no entry and are rejected as
                // unsupported.
                Conversion conversion = GetConversion(srcPixelFormat, dstPixelFormat, IntelIPPPixelFormatConversionMethod.ConvertToBuffer);
                if (conversion == null)
                    throw new IntelIPPPixelFormatConversionNotSupportedException(srcPixelFormat, dstPixelFormat);

                // The delegate returns dst here, so its result is dropped and the caller reads the
                // converted data from its own planes.
                conversion(src, dst, new IppiSize(size));
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                if (!(ex is IntelIPPPixelFormatConvertException))
                    ex = new IntelIPPPixelFormatConvertException(srcPixelFormat, dstPixelFormat, size, ex);

                throw ex;
            }
        }

        /// <summary>
        /// Asks GetConversion without running anything. With the default Convert method any format
        /// paired with itself reports true, while under ConvertToBuffer YUV420P to YUV420P and
        /// YUV422P to YUV422P report false.
        /// </summary>
        public static bool IsConversionSupported(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, IntelIPPPixelFormatConversionMethod conversionMethod = IntelIPPPixelFormatConversionMethod.Convert)
        {
            return GetConversion(srcPixelFormat, dstPixelFormat, conversionMethod) != null;
        }

        /// <summary>
        /// Maps a format pair to a delegate that performs the conversion through one IPP routine,
        /// or returns null when none is wired up. Packed 3- and 4-byte formats convert among
        /// themselves in every combination; BGR24, RGB24 and BGRA32 can also produce YUV420P and
        /// YUV422P; YUV420P can produce RGB24, BGR24, RGBA32 and BGRA32; YUV422P can produce RGB24
        /// and BGR24.
        /// </summary>
        private static Conversion GetConversion(CommonPixelFormat srcPixelFormat, CommonPixelFormat dstPixelFormat, IntelIPPPixelFormatConversionMethod conversionMethod)
        {
            // Only the Convert path may return src unchanged, because Convert hands the delegate's
            // result straight back to the caller; dst and size are ignored by this delegate.
            if (srcPixelFormat == dstPixelFormat && conversionMethod == IntelIPPPixelFormatConversionMethod.Convert)
                return (PlanarImage src, PlanarImage dst, IppiSize size) => src;

            // The outer switch selects by source layout and the inner one by destination; packed
            // images are passed as plane 0 alone, planar ones as their full pointer and stride
            // arrays.
            switch (srcPixelFormat)
            {
                #region BGR24
                case CommonPixelFormat.BGR24:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // Equal packed formats reach this copy only through
                                // ConvertToBuffer, since the Convert path has already returned the
                                // identity delegate.
                                IppStatus status = IntelIPPWrapper.ippiCopy_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size);
                                // IPP reports errors as negative status codes; zero and positive
                                // warning codes are accepted and the result is returned.
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiCopy_8u_C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // Same-width swap: the three bytes of each source pixel are
                                // reordered into three destination bytes using the table.
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGR24_to_RGB24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ARGB32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // Widening to four bytes per pixel; the trailing 0 is the value
                                // written into the slot the table marks with 3, so every produced
                                // alpha byte is 0.
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGR24_to_ARGB, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGBA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGR24_to_RGBA, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ABGR32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGR24_to_ABGR, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };


                        case CommonPixelFormat.BGRA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGR24_to_BGRA, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.YUV420P:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // Packed BGR to planar 4:2:0: the full Ptr and Stride arrays of
                                // dst are passed so IPP writes Y, Cb and Cr into planes 0, 1 and
                                // 2, which must have the sizes Init allocates.
                                IppStatus status = IntelIPPWrapper.ippiBGRToYCbCr420_8u_C3P3R(src.Ptr[0], src.Stride[0], dst.Ptr, dst.Stride, size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiBGRToYCbCr420_8u_C3P3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.YUV422P:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiBGRToYCbCr422_8u_C3P3R(src.Ptr[0], src.Stride[0], dst.Ptr, dst.Stride, size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiBGRToYCbCr422_8u_C3P3R", status);

                                return dst;
                            };

                        // Any destination not listed yields null, which callers report as an
                        // unsupported conversion.
                        default: return null;
                    }
                #endregion

                #region RGB24
                case CommonPixelFormat.RGB24:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiCopy_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiCopy_8u_C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGB24_to_BGR24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ARGB32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGB24_to_ARGB, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGBA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGB24_to_RGBA, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ABGR32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGB24_to_ABGR, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };


                        case CommonPixelFormat.BGRA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C3C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGB24_to_BGRA, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C3C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.YUV420P:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiRGBToYCbCr420_8u_C3P3R(src.Ptr[0], src.Stride[0], dst.Ptr, dst.Stride, size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiRGBToYCbCr420_8u_C3P3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.YUV422P:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiRGBToYCbCr422_8u_C3P3R(src.Ptr[0], src.Stride[0], dst.Ptr, dst.Stride, size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiRGBToYCbCr422_8u_C3P3R", status);

                                return dst;
                            };

                        default: return null;
                    }
                #endregion

                #region ARGB32
                case CommonPixelFormat.ARGB32:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.ARGB32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiCopy_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiCopy_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // Narrowing from four to three bytes per pixel; the byte left out
                                // of the table, alpha here, is discarded.
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ARGB_to_RGB24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ARGB_to_BGR24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGBA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // Four to four bytes: the table only permutes bytes, so each alpha
                                // value carries over to its new position.
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ARGB_to_RGBA);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ABGR32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ARGB_to_ABGR);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGRA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ARGB_to_BGRA);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        default: return null;
                    }
                #endregion

                #region RGBA32
                case CommonPixelFormat.RGBA32:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.RGBA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiCopy_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiCopy_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGBA_to_RGB24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGBA_to_BGR24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ARGB32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGBA_to_ARGB);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ABGR32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGBA_to_ABGR);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGRA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, RGBA_to_BGRA);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        default: return null;
                    }
                #endregion

                #region ABGR32
                case CommonPixelFormat.ABGR32:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.ABGR32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiCopy_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiCopy_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ABGR_to_RGB24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ABGR_to_BGR24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ARGB32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ABGR_to_ARGB);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGBA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ABGR_to_RGBA);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGRA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, ABGR_to_BGRA);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        default: return null;
                    }
                #endregion

                #region BGRA32
                case CommonPixelFormat.BGRA32:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.BGRA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiCopy_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiCopy_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGRA_to_RGB24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4C3R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGRA_to_BGR24);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ARGB32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGRA_to_ARGB);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGBA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGRA_to_RGBA);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.ABGR32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiSwapChannels_8u_C4R(src.Ptr[0], src.Stride[0], dst.Ptr[0], dst.Stride[0], size, BGRA_to_ABGR);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiSwapChannels_8u_C4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.YUV420P:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // The AC4 form reads four-byte pixels and leaves the fourth byte,
                                // alpha in BGRA, out of the color conversion.
                                IppStatus status = IntelIPPWrapper.ippiBGRToYCbCr420_8u_AC4P3R(src.Ptr[0], src.Stride[0], dst.Ptr, dst.Stride, size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiBGRToYCbCr420_8u_AC4P3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.YUV422P:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiBGRToYCbCr422_8u_AC4P3R(src.Ptr[0], src.Stride[0], dst.Ptr, dst.Stride, size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiBGRToYCbCr422_8u_AC4P3R", status);

                                return dst;
                            };

                        default: return null;
                    }
                #endregion

                #region I_420
                case CommonPixelFormat.YUV420P:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // Planar sources pass their whole pointer and stride arrays so IPP
                                // reads Y, Cb and Cr from planes 0 to 2.
                                IppStatus status = IntelIPPWrapper.ippiYCbCr420ToRGB_8u_P3C3R(src.Ptr, src.Stride, dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiYCbCr420ToRGB_8u_P3C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiYCbCr420ToBGR_8u_P3C3R(src.Ptr, src.Stride, dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiYCbCr420ToBGR_8u_P3C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.RGBA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // The AC4 destination form writes the three color bytes of each
                                // pixel and leaves the fourth byte as the buffer already held it,
                                // so alpha here is not set by the conversion.
                                IppStatus status = IntelIPPWrapper.ippiYUV420ToRGB_8u_P3AC4R(src.Ptr, src.Stride, dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiYUV420ToRGB_8u_P3AC4R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGRA32:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                // The trailing 0 is the alpha value written into every BGRA32
                                // pixel.
                                IppStatus status = IntelIPPWrapper.ippiYCbCr420ToBGR_8u_P3C4R(src.Ptr, src.Stride, dst.Ptr[0], dst.Stride[0], size, 0);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiYCbCr420ToBGR_8u_P3C4R", status);

                                return dst;
                            };

                        default: return null;
                    }
                #endregion

                #region I_422
                // YUV422P has no four-byte destinations here, so those pairs fall to the default
                // null.
                case CommonPixelFormat.YUV422P:
                    switch (dstPixelFormat)
                    {
                        case CommonPixelFormat.RGB24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiYCbCr422ToRGB_8u_P3C3R(src.Ptr, src.Stride, dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiYCbCr422ToRGB_8u_P3C3R", status);

                                return dst;
                            };

                        case CommonPixelFormat.BGR24:
                            return (PlanarImage src, PlanarImage dst, IppiSize size) =>
                            {
                                IppStatus status = IntelIPPWrapper.ippiYCbCr422ToBGR_8u_P3C3R(src.Ptr, src.Stride, dst.Ptr[0], dst.Stride[0], size);
                                if (status < 0)
									throw new IntelIPPFunctionFailedException("ippiYCbCr422ToBGR_8u_P3C3R", status);

                                return dst;
                            };

                        default: return null;
                    }
                    #endregion

            }


            // Reached for source formats outside every case above; the nested switches otherwise
            // return from within.
            return null;
        }

        #region dispose

        /// <summary>
        /// Returns the converter to the uninitialized state and frees each destination plane.
        /// Nulling Ptr afterwards makes a second call, as from Init followed by disposal, skip the
        /// frees.
        /// </summary>
        private void Free()
        {
            isInitialized = false;

            if(dstImage.Ptr != null)
            {
                // Each plane pointer from IntelIPPImage.Malloc is released with the matching
                // IntelIPPImage.Free.
                Array.ForEach(dstImage.Ptr, p => IntelIPPImage.Free(p));
                dstImage.Ptr = null;
            }
        }

        /// <summary>
        /// Frees the destination planes regardless of the disposing flag, so planes allocated by
        /// IntelIPPImage.Malloc are released on either path.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Free();
        }
        #endregion
        /// <summary>
        /// Shape shared by all conversion routines: reads src, writes dst for size pixels and
        /// returns the image holding the result, which is dst except for the identity delegate that
        /// returns src.
        /// </summary>
        private delegate PlanarImage Conversion(PlanarImage src, PlanarImage dst, IppiSize size);
    }
}
#endregion
