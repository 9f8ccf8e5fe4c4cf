/*
 * Exposes image routines under Intel IPP names and signatures, each forwarding to one of five
 * private helpers that call Ippi and cast its int result to IppStatus. Copies, channel swaps and
 * fills go through Swap and Set with the channel count fixed by the name. YCbCr and YUV
 * conversions go through ToRgb and ToYCbCr, with flags for 4:2:0 or 4:2:2, BGR order and
 * destination channels. Resizing needs an order: GetSize, allocate the spec, one Init that stores
 * source size and filter in it, then Resize calls on that spec.
 */
using System;
using System.Drawing;
using Ipp;

namespace Peldatro.IntelIPP
{
    /// <summary>
    /// The Intel IPP functions used by this assembly, under their IPP names and signatures. IPP itself
    /// cannot be had here, so they run on the managed stand-in of stubs/IntelIPP.
    /// </summary>
    public static class IntelIPPWrapper
    {
        /// <summary>
        /// Only success has a name; any nonzero int from Ippi becomes an unnamed IppStatus, so
        /// callers test against ippStsNoErr rather than for particular errors.
        /// </summary>
        public enum IppStatus
        {
            ippStsNoErr = 0
        }

        /// <summary>
        /// Members hold the same numbers as the Ippi filter constants that the Init wrappers pass,
        /// so values can be cast between the two.
        /// </summary>
        public enum IppiInterpolationType
        {
            ippNearest = Ippi.Nearest,
            ippLinear = Ippi.Linear,
            ippCubic = Ippi.Cubic,
            ippSuper = Ippi.Super,
            ippLanczos = Ippi.Lanczos
        }

        public enum IppiBorderType
        {
            ippBorderRepl = 1
        }

        /// <summary>
        /// Built from a System.Drawing.Size in pixels; the helpers hand width and height to Ippi
        /// separately.
        /// </summary>
        public struct IppiSize
        {
            public int width;
            public int height;

            public IppiSize(Size size)
            {
                width = size.Width;
                height = size.Height;
            }
        }

        /// <summary>
        /// Offset of the destination tile; callers always resize whole images, at Zero.
        /// </summary>
        public struct IppiPoint
        {
            /// <summary>
            /// The default struct with no fields; it only fills the dstOffset slot of the Resize
            /// signatures, which the helper does not receive.
            /// </summary>
            public static readonly IppiPoint Zero = new IppiPoint();
        }

        /// <summary>
        /// An identity order, so destination channel i takes source channel i and the Copy
        /// functions reuse Swap with no reordering.
        /// </summary>
        private static readonly int[] copyOrder = { 0, 1, 2, 3 };

        /// <summary>
        /// Buffers from ippMalloc and from every ippiMalloc function are released through
        /// Ippi.Free, so ippFree and ippiFree do the same.
        /// </summary>
        public static IntPtr ippMalloc(int length) => Ippi.Malloc(length);
        public static void ippFree(IntPtr ptr) => Ippi.Free(ptr);
        /// <summary>
        /// The row stride comes back in stepBytes; later calls on this image should get that value
        /// as their step.
        /// </summary>
        public static IntPtr ippiMalloc_8u_C1(int widthPixels, int heightPixels, out int stepBytes) => Ippi.MallocImage(widthPixels, heightPixels, 1, out stepBytes);
        public static IntPtr ippiMalloc_8u_C2(int widthPixels, int heightPixels, out int stepBytes) => Ippi.MallocImage(widthPixels, heightPixels, 2, out stepBytes);
        public static IntPtr ippiMalloc_8u_C3(int widthPixels, int heightPixels, out int stepBytes) => Ippi.MallocImage(widthPixels, heightPixels, 3, out stepBytes);
        public static IntPtr ippiMalloc_8u_C4(int widthPixels, int heightPixels, out int stepBytes) => Ippi.MallocImage(widthPixels, heightPixels, 4, out stepBytes);
        public static void ippiFree(IntPtr ptr) => Ippi.Free(ptr);

        /// <summary>
        /// Same channel count on both sides, and the fill byte stays at its default 0 because no
        /// channel is added.
        /// </summary>
        public static IppStatus ippiCopy_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => Swap(pSrc, srcStep, 1, pDst, dstStep, 1, roiSize, copyOrder);
        public static IppStatus ippiCopy_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => Swap(pSrc, srcStep, 3, pDst, dstStep, 3, roiSize, copyOrder);
        public static IppStatus ippiCopy_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => Swap(pSrc, srcStep, 4, pDst, dstStep, 4, roiSize, copyOrder);

        /// <summary>
        /// The single byte is wrapped in an array so all three fills share Ippi.Set with one value
        /// per channel; the C3 and C4 forms pass the caller's array as is.
        /// </summary>
        public static IppStatus ippiSet_8u_C1R(byte value, IntPtr pDst, int dstStep, IppiSize roiSize) => (IppStatus)Ippi.Set(new[] { value }, pDst, dstStep, roiSize.width, roiSize.height, 1);
        public static IppStatus ippiSet_8u_C3R(byte[] value, IntPtr pDst, int dstStep, IppiSize roiSize) => (IppStatus)Ippi.Set(value, pDst, dstStep, roiSize.width, roiSize.height, 3);
        public static IppStatus ippiSet_8u_C4R(byte[] value, IntPtr pDst, int dstStep, IppiSize roiSize) => (IppStatus)Ippi.Set(value, pDst, dstStep, roiSize.width, roiSize.height, 4);

        /// <summary>
        /// dstOrder lists, for each destination channel, the source channel it takes: with three
        /// channels, {2, 1, 0} turns RGB into BGR.
        /// </summary>
        public static IppStatus ippiSwapChannels_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, int[] dstOrder) => Swap(pSrc, srcStep, 3, pDst, dstStep, 3, roiSize, dstOrder);
        public static IppStatus ippiSwapChannels_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, int[] dstOrder) => Swap(pSrc, srcStep, 4, pDst, dstStep, 4, roiSize, dstOrder);
        /// <summary>
        /// C4C3 writes three channels, so dstOrder picks three of the four source channels and the
        /// fourth is dropped.
        /// </summary>
        public static IppStatus ippiSwapChannels_8u_C4C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, int[] dstOrder) => Swap(pSrc, srcStep, 4, pDst, dstStep, 3, roiSize, dstOrder);
        /// <summary>
        /// C3C4 adds a fourth output channel, and val is handed to Swap as the fill byte for it.
        /// </summary>
        public static IppStatus ippiSwapChannels_8u_C3C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, int[] dstOrder, byte val) => Swap(pSrc, srcStep, 3, pDst, dstStep, 4, roiSize, dstOrder, val);

        /// <summary>
        /// The two flags pick 4:2:0 (true) or 4:2:2 (false) chroma and RGB (false) or BGR (true)
        /// output; pSrc and srcStep hold the Y, Cb and Cr planes with a step each.
        /// </summary>
        public static IppStatus ippiYCbCr420ToRGB_8u_P3C3R(IntPtr[] pSrc, int[] srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => ToRgb(pSrc, srcStep, pDst, dstStep, roiSize, true, false, 3);
        public static IppStatus ippiYCbCr420ToBGR_8u_P3C3R(IntPtr[] pSrc, int[] srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => ToRgb(pSrc, srcStep, pDst, dstStep, roiSize, true, true, 3);
        /// <summary>
        /// The only conversion with a caller alpha: aval, 0 to 255, replaces the -1 the other
        /// conversions pass, which no byte can equal.
        /// </summary>
        public static IppStatus ippiYCbCr420ToBGR_8u_P3C4R(IntPtr[] pSrc, int[] srcStep, IntPtr pDst, int dstStep, IppiSize roiSize, byte aval) => ToRgb(pSrc, srcStep, pDst, dstStep, roiSize, true, true, 4, aval);
        /// <summary>
        /// The only caller that sets the yuv flag; it writes four channels and leaves alpha at -1.
        /// </summary>
        public static IppStatus ippiYUV420ToRGB_8u_P3AC4R(IntPtr[] pSrc, int[] srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => ToRgb(pSrc, srcStep, pDst, dstStep, roiSize, true, false, 4, -1, true);
        public static IppStatus ippiYCbCr422ToRGB_8u_P3C3R(IntPtr[] pSrc, int[] srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => ToRgb(pSrc, srcStep, pDst, dstStep, roiSize, false, false, 3);
        public static IppStatus ippiYCbCr422ToBGR_8u_P3C3R(IntPtr[] pSrc, int[] srcStep, IntPtr pDst, int dstStep, IppiSize roiSize) => ToRgb(pSrc, srcStep, pDst, dstStep, roiSize, false, true, 3);

        /// <summary>
        /// srcChannels is 3 for C3 input and 4 for the AC4 forms, the BGR flag gives the byte order
        /// of source pixels, and the last flag picks 4:2:0 (true) or 4:2:2 (false) planes in pDst.
        /// </summary>
        public static IppStatus ippiRGBToYCbCr420_8u_C3P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int[] dstStep, IppiSize roiSize) => ToYCbCr(pSrc, srcStep, 3, false, pDst, dstStep, roiSize, true);
        public static IppStatus ippiBGRToYCbCr420_8u_C3P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int[] dstStep, IppiSize roiSize) => ToYCbCr(pSrc, srcStep, 3, true, pDst, dstStep, roiSize, true);
        public static IppStatus ippiBGRToYCbCr420_8u_AC4P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int[] dstStep, IppiSize roiSize) => ToYCbCr(pSrc, srcStep, 4, true, pDst, dstStep, roiSize, true);
        public static IppStatus ippiRGBToYCbCr422_8u_C3P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int[] dstStep, IppiSize roiSize) => ToYCbCr(pSrc, srcStep, 3, false, pDst, dstStep, roiSize, false);
        public static IppStatus ippiBGRToYCbCr422_8u_C3P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int[] dstStep, IppiSize roiSize) => ToYCbCr(pSrc, srcStep, 3, true, pDst, dstStep, roiSize, false);
        public static IppStatus ippiBGRToYCbCr422_8u_AC4P3R(IntPtr pSrc, int srcStep, IntPtr[] pDst, int[] dstStep, IppiSize roiSize) => ToYCbCr(pSrc, srcStep, 4, true, pDst, dstStep, roiSize, false);

        /// <summary>
        /// The stand-in keeps its filter in the spec and needs no work or init buffer; one byte is
        /// asked for each, since IntelIPPCommon.Malloc takes only positive lengths.
        /// </summary>
        public static IppStatus ippiResizeGetSize_8u(IppiSize srcSize, IppiSize dstSize, IppiInterpolationType interpolation, uint antialiasing, out int specSize, out int initBufSize)
        {
            // A fixed value from Ippi, the same for every image size, filter and antialiasing
            // setting.
            specSize = Ippi.SpecSize;
            initBufSize = 1;
            return IppStatus.ippStsNoErr;
        }

        public static IppStatus ippiResizeGetBufferSize_8u(IntPtr pSpec, IppiSize dstSize, uint numChannels, out int bufSize)
        {
            // One byte whatever the spec, destination size or channel count, for the same
            // positive-length reason as initBufSize.
            bufSize = 1;
            return IppStatus.ippStsNoErr;
        }

        /// <summary>
        /// Destination size is passed to Init but not stored, so the later Resize call's dstSize
        /// alone decides the output size.
        /// </summary>
        public static IppStatus ippiResizeNearestInit_8u(IppiSize srcSize, IppiSize dstSize, IntPtr pSpec) => Init(pSpec, srcSize, Ippi.Nearest, false);
        public static IppStatus ippiResizeLinearInit_8u(IppiSize srcSize, IppiSize dstSize, IntPtr pSpec) => Init(pSpec, srcSize, Ippi.Linear, false);
        /// <summary>
        /// Cubic forwards valueB and valueC into the spec; Lanczos forwards numLobes with B and C
        /// left at 0.
        /// </summary>
        public static IppStatus ippiResizeCubicInit_8u(IppiSize srcSize, IppiSize dstSize, float valueB, float valueC, IntPtr pSpec, IntPtr pInitBuf) => Init(pSpec, srcSize, Ippi.Cubic, false, valueB, valueC);
        public static IppStatus ippiResizeLanczosInit_8u(IppiSize srcSize, IppiSize dstSize, uint numLobes, IntPtr pSpec, IntPtr pInitBuf) => Init(pSpec, srcSize, Ippi.Lanczos, false, 0, 0, numLobes);
        public static IppStatus ippiResizeSuperInit_8u(IppiSize srcSize, IppiSize dstSize, IntPtr pSpec) => Init(pSpec, srcSize, Ippi.Super, false);
        /// <summary>
        /// The antialiasing Inits store the same filters with the antialiasing flag true; their
        /// names lack the _8u suffix, as in IPP.
        /// </summary>
        public static IppStatus ippiResizeAntialiasingLinearInit(IppiSize srcSize, IppiSize dstSize, IntPtr pSpec, IntPtr pInitBuf) => Init(pSpec, srcSize, Ippi.Linear, true);
        public static IppStatus ippiResizeAntialiasingCubicInit(IppiSize srcSize, IppiSize dstSize, float valueB, float valueC, IntPtr pSpec, IntPtr pInitBuf) => Init(pSpec, srcSize, Ippi.Cubic, true, valueB, valueC);
        public static IppStatus ippiResizeAntialiasingLanczosInit(IppiSize srcSize, IppiSize dstSize, uint numLobes, IntPtr pSpec, IntPtr pInitBuf) => Init(pSpec, srcSize, Ippi.Lanczos, true, 0, 0, numLobes);

        /// <summary>
        /// The filter in a Resize name plays no part: Nearest, Super and the rest call the same
        /// helper, so the spec from Init alone sets the filter; dstOffset and pBuffer are not
        /// passed on.
        /// </summary>
        public static IppStatus ippiResizeNearest_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 1, pSpec);
        public static IppStatus ippiResizeNearest_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 3, pSpec);
        public static IppStatus ippiResizeNearest_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 4, pSpec);
        public static IppStatus ippiResizeSuper_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 1, pSpec);
        public static IppStatus ippiResizeSuper_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 3, pSpec);
        public static IppStatus ippiResizeSuper_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 4, pSpec);
        /// <summary>
        /// Border type and pBorderValue are not passed on either, so these calls act like the
        /// Nearest and Super ones given the same spec.
        /// </summary>
        public static IppStatus ippiResizeLinear_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 1, pSpec);
        public static IppStatus ippiResizeLinear_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 3, pSpec);
        public static IppStatus ippiResizeLinear_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 4, pSpec);
        public static IppStatus ippiResizeCubic_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 1, pSpec);
        public static IppStatus ippiResizeCubic_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 3, pSpec);
        public static IppStatus ippiResizeCubic_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 4, pSpec);
        public static IppStatus ippiResizeLanczos_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 1, pSpec);
        public static IppStatus ippiResizeLanczos_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 3, pSpec);
        public static IppStatus ippiResizeLanczos_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 4, pSpec);
        public static IppStatus ippiResizeAntialiasing_8u_C1R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 1, pSpec);
        public static IppStatus ippiResizeAntialiasing_8u_C3R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 3, pSpec);
        public static IppStatus ippiResizeAntialiasing_8u_C4R(IntPtr pSrc, int srcStep, IntPtr pDst, int dstStep, IppiPoint dstOffset, IppiSize dstSize, IppiBorderType border, IntPtr pBorderValue, IntPtr pSpec, IntPtr pBuffer) => Resize(pSrc, srcStep, pDst, dstStep, dstSize, 4, pSpec);

        private static IppStatus Swap(IntPtr src, int srcStep, int srcChannels, IntPtr dst, int dstStep, int dstChannels, IppiSize size, int[] dstOrder, byte fill = 0)
            => (IppStatus)Ippi.Swap(src, srcStep, srcChannels, dst, dstStep, dstChannels, size.width, size.height, dstOrder, fill);

        private static IppStatus ToRgb(IntPtr[] src, int[] srcStep, IntPtr dst, int dstStep, IppiSize size, bool is420, bool bgr, int dstChannels, int alpha = -1, bool yuv = false)
            => (IppStatus)Ippi.YCbCrToRgb(src, srcStep, dst, dstStep, size.width, size.height, is420, bgr, dstChannels, alpha, yuv);

        private static IppStatus ToYCbCr(IntPtr src, int srcStep, int srcChannels, bool bgr, IntPtr[] dst, int[] dstStep, IppiSize size, bool is420)
            => (IppStatus)Ippi.RgbToYCbCr(src, srcStep, srcChannels, bgr, dst, dstStep, size.width, size.height, is420);

        /// <summary>
        /// valueB, valueC and numLobes default to 0 for the filters that have none.
        /// </summary>
        private static IppStatus Init(IntPtr spec, IppiSize srcSize, int interpolation, bool antialiasing, float valueB = 0, float valueC = 0, uint numLobes = 0)
            => (IppStatus)Ippi.ResizeInit(spec, srcSize.width, srcSize.height, interpolation, antialiasing, valueB, valueC, numLobes);

        /// <summary>
        /// channels comes from the wrapper name, 1, 3 or 4, and must match the image the spec was
        /// initialised for.
        /// </summary>
        private static IppStatus Resize(IntPtr src, int srcStep, IntPtr dst, int dstStep, IppiSize dstSize, int channels, IntPtr spec)
            => (IppStatus)Ippi.Resize(src, srcStep, dst, dstStep, dstSize.width, dstSize.height, channels, spec);
    }
}
