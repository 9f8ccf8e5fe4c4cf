// Stands in for Intel IPP (ippcore, ippi, ippcc), which cannot be had here. It does the work of the
// IPP functions that Peldatro.IntelIPP.IntelIPPWrapper calls, on 8-bit images given by a pointer and
// a row step in bytes. Functions return an IPP status: 0 means no error.
using System;
using System.Runtime.InteropServices;

namespace Ipp
{
    public static unsafe class Ippi
    {
        // IppiInterpolationType values.
        public const int Nearest = 1, Linear = 2, Cubic = 6, Super = 8, Lanczos = 16;

        // Bytes of the resize spec that ResizeInit fills.
        public const int SpecSize = 32;

        public static IntPtr Malloc(int length)
        {
            return Marshal.AllocHGlobal(length);
        }

        public static void Free(IntPtr ptr)
        {
            if (ptr != IntPtr.Zero)
                Marshal.FreeHGlobal(ptr);
        }

        // Rows are padded to 32 bytes, as ippiMalloc does.
        public static IntPtr MallocImage(int width, int height, int channels, out int step)
        {
            step = (width * channels + 31) & ~31;
            return Malloc(step * height);
        }

        public static int Set(byte[] value, IntPtr dst, int dstStep, int width, int height, int channels)
        {
            for (int y = 0; y < height; y++)
            {
                byte* d = (byte*)dst + y * dstStep;
                for (int i = 0; i < width * channels; i++)
                    d[i] = value[i % channels];
            }
            return 0;
        }

        // Destination channel c takes source channel dstOrder[c]; an order equal to the source channel
        // count writes fill, a larger one leaves the channel as it is (ippiSwapChannels, ippiCopy).
        public static int Swap(IntPtr src, int srcStep, int srcChannels, IntPtr dst, int dstStep, int dstChannels, int width, int height, int[] dstOrder, byte fill)
        {
            for (int y = 0; y < height; y++)
            {
                byte* s = (byte*)src + y * srcStep;
                byte* d = (byte*)dst + y * dstStep;
                for (int x = 0; x < width; x++, s += srcChannels, d += dstChannels)
                    for (int c = 0; c < dstChannels; c++)
                    {
                        int o = dstOrder[c];
                        if (o < srcChannels)
                            d[c] = s[o];
                        else if (o == srcChannels)
                            d[c] = fill;
                    }
            }
            return 0;
        }

        // Planar Y, U, V with chroma at half width (and half height for 4:2:0) to packed R, G, B (or
        // B, G, R) and an optional fourth byte, set to alpha unless alpha < 0. BT.601 YCbCr (16..235)
        // as ippiYCbCrToRGB, or analog YUV as ippiYUVToRGB.
        public static int YCbCrToRgb(IntPtr[] src, int[] srcStep, IntPtr dst, int dstStep, int width, int height, bool halfHeight, bool bgr, int dstChannels, int alpha, bool yuv)
        {
            for (int y = 0; y < height; y++)
            {
                int cy = halfHeight ? y / 2 : y;
                byte* py = (byte*)src[0] + y * srcStep[0];
                byte* pu = (byte*)src[1] + cy * srcStep[1];
                byte* pv = (byte*)src[2] + cy * srcStep[2];
                byte* d = (byte*)dst + y * dstStep;
                for (int x = 0; x < width; x++, d += dstChannels)
                {
                    double l = yuv ? py[x] : 1.164 * (py[x] - 16), u = pu[x / 2] - 128, v = pv[x / 2] - 128;
                    d[bgr ? 2 : 0] = Clip(l + (yuv ? 1.140 : 1.596) * v);
                    d[1] = Clip(l - (yuv ? 0.394 : 0.392) * u - (yuv ? 0.581 : 0.813) * v);
                    d[bgr ? 0 : 2] = Clip(l + (yuv ? 2.032 : 2.017) * u);
                    if (dstChannels == 4 && alpha >= 0)
                        d[3] = (byte)alpha;
                }
            }
            return 0;
        }

        // Packed R, G, B (or B, G, R; a fourth byte is skipped) to planar BT.601 Y, Cb, Cr; each
        // chroma sample is the mean of its 2x1 (4:2:2) or 2x2 (4:2:0) block (ippiRGBToYCbCr4xx).
        public static int RgbToYCbCr(IntPtr src, int srcStep, int srcChannels, bool bgr, IntPtr[] dst, int[] dstStep, int width, int height, bool halfHeight)
        {
            int blockHeight = halfHeight ? 2 : 1;
            for (int cy = 0; cy * blockHeight < height; cy++)
                for (int cx = 0; cx * 2 < width; cx++)
                {
                    double sr = 0, sg = 0, sb = 0;
                    int n = 0;
                    for (int y = cy * blockHeight; y < Math.Min((cy + 1) * blockHeight, height); y++)
                        for (int x = cx * 2; x < Math.Min(cx * 2 + 2, width); x++, n++)
                        {
                            byte* s = (byte*)src + y * srcStep + x * srcChannels;
                            double r = s[bgr ? 2 : 0], g = s[1], b = s[bgr ? 0 : 2];
                            ((byte*)dst[0] + y * dstStep[0])[x] = Clip(0.257 * r + 0.504 * g + 0.098 * b + 16);
                            sr += r;
                            sg += g;
                            sb += b;
                        }
                    ((byte*)dst[1] + cy * dstStep[1])[cx] = Clip((-0.148 * sr - 0.291 * sg + 0.439 * sb) / n + 128);
                    ((byte*)dst[2] + cy * dstStep[2])[cx] = Clip((0.439 * sr - 0.368 * sg - 0.071 * sb) / n + 128);
                }
            return 0;
        }

        // Keeps the source size and the filter in the spec block of SpecSize bytes (ippiResize*Init).
        public static int ResizeInit(IntPtr spec, int srcWidth, int srcHeight, int interpolation, bool antialiasing, float cubicB, float cubicC, uint lanczosLobes)
        {
            int* p = (int*)spec;
            p[0] = srcWidth;
            p[1] = srcHeight;
            p[2] = interpolation;
            p[3] = antialiasing ? 1 : 0;
            p[4] = (int)lanczosLobes;
            ((float*)p)[5] = cubicB;
            ((float*)p)[6] = cubicC;
            return 0;
        }

        // Resamples the whole source to dstWidth x dstHeight along rows, then along columns; pixels
        // beyond the edge repeat the edge one (ippBorderRepl).
        public static int Resize(IntPtr src, int srcStep, IntPtr dst, int dstStep, int dstWidth, int dstHeight, int channels, IntPtr spec)
        {
            int* p = (int*)spec;
            int srcHeight = p[1], rowLength = dstWidth * channels;
            Taps(p[0], dstWidth, p, out int[][] xi, out float[][] xw);
            Taps(srcHeight, dstHeight, p, out int[][] yi, out float[][] yw);
            float[] rows = new float[srcHeight * rowLength];
            for (int y = 0; y < srcHeight; y++)
            {
                byte* s = (byte*)src + y * srcStep;
                for (int x = 0; x < dstWidth; x++)
                    for (int c = 0; c < channels; c++)
                    {
                        float sum = 0;
                        for (int k = 0; k < xi[x].Length; k++)
                            sum += xw[x][k] * s[xi[x][k] * channels + c];
                        rows[y * rowLength + x * channels + c] = sum;
                    }
            }
            for (int y = 0; y < dstHeight; y++)
            {
                byte* d = (byte*)dst + y * dstStep;
                for (int i = 0; i < rowLength; i++)
                {
                    float sum = 0;
                    for (int k = 0; k < yi[y].Length; k++)
                        sum += yw[y][k] * rows[yi[y][k] * rowLength + i];
                    d[i] = Clip(sum);
                }
            }
            return 0;
        }

        // Source indices and normalised weights of each destination position, with pixel centres
        // mapped so that both images cover the same area. Super sampling and antialiasing widen the
        // filter by the downscale factor; Super weighs each source pixel by the area it covers.
        private static void Taps(int srcLength, int dstLength, int* spec, out int[][] index, out float[][] weight)
        {
            int interpolation = spec[2];
            double scale = (double)srcLength / dstLength;
            double stretch = interpolation == Super || spec[3] != 0 ? Math.Max(scale, 1) : 1;
            double radius = stretch * (interpolation == Linear ? 1 : interpolation == Cubic ? 2 : interpolation == Lanczos ? spec[4] : 0.5);
            index = new int[dstLength][];
            weight = new float[dstLength][];
            for (int i = 0; i < dstLength; i++)
            {
                double centre = (i + 0.5) * scale - 0.5;
                int first = (int)Math.Ceiling(centre - radius - 0.5), count = (int)Math.Floor(centre + radius + 0.5) - first + 1;
                if (interpolation == Nearest)
                {
                    first = (int)Math.Min(Math.Floor((i + 0.5) * scale), srcLength - 1);
                    count = 1;
                }
                index[i] = new int[count];
                weight[i] = new float[count];
                double total = 0;
                for (int k = 0; k < count; k++)
                {
                    int j = first + k;
                    double w = interpolation == Nearest ? 1
                        : interpolation == Super ? Math.Max(0, Math.Min(j + 0.5, centre + radius) - Math.Max(j - 0.5, centre - radius))
                        : Kernel(interpolation, Math.Abs(j - centre) / stretch, spec);
                    index[i][k] = Math.Min(Math.Max(j, 0), srcLength - 1);
                    weight[i][k] = (float)w;
                    total += w;
                }
                for (int k = 0; k < count; k++)
                    weight[i][k] = (float)(weight[i][k] / total);
            }
        }

        private static double Kernel(int interpolation, double t, int* spec)
        {
            if (interpolation == Linear)
                return Math.Max(0, 1 - t);
            if (interpolation == Lanczos)
            {
                int lobes = spec[4];
                return t == 0 ? 1 : t < lobes ? lobes * Math.Sin(Math.PI * t) * Math.Sin(Math.PI * t / lobes) / (Math.PI * Math.PI * t * t) : 0;
            }
            // Cubic: the Mitchell-Netravali family with the caller's B and C.
            double b = ((float*)spec)[5], c = ((float*)spec)[6];
            if (t < 1)
                return ((12 - 9 * b - 6 * c) * t * t * t + (-18 + 12 * b + 6 * c) * t * t + (6 - 2 * b)) / 6;
            if (t < 2)
                return ((-b - 6 * c) * t * t * t + (6 * b + 30 * c) * t * t + (-12 * b - 48 * c) * t + (8 * b + 24 * c)) / 6;
            return 0;
        }

        private static byte Clip(double value)
        {
            return value <= 0 ? (byte)0 : value >= 255 ? (byte)255 : (byte)(value + 0.5);
        }
    }
}
