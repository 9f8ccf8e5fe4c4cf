using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using Peldatro.IntelIPP;
using Xunit;

namespace Peldatro.Tests.IntelIPP
{
    public unsafe class IntelIPPTests
    {
        private static byte[] Read(IntPtr ptr, int stride, int rowBytes, int rows)
        {
            byte[] result = new byte[rowBytes * rows];
            for (int y = 0; y < rows; y++)
                Marshal.Copy(ptr + y * stride, result, y * rowBytes, rowBytes);
            return result;
        }

        // The players shrink decoded frames with the resizer (070 GroundPlayer, 051 VideoDecoder57).
        [Fact]
        public void Resizer_LinearHalving_AveragesEachTwoByTwoBlock()
        {
            // 4x2 RGB24: each output pixel is the mean of a 2x2 block.
            byte[] src =
            {
                0, 0, 0,   100, 10, 20,   200, 0, 40,   50, 50, 50,
                20, 40, 60, 80, 10, 100,  0, 100, 200,  150, 150, 10,
            };
            using (var resizer = new IntelIPPImageResizer())
            fixed (byte* p = src)
            {
                resizer.Init(new Size(4, 2), new Size(2, 1), CommonPixelFormat.RGB24, IntelIPPImageResizerInterpolation.Linear);
                PlanarImage dst = resizer.Resize(new PlanarImage((IntPtr)p, 12));

                Assert.Equal(new byte[] { 50, 15, 45, 100, 75, 75 }, Read(dst.Ptr[0], dst.Stride[0], 6, 1));
            }
        }

        // Decoded YUV 4:2:0 becomes RGB for display and snapshots (070 GroundPlayer.GetPicture).
        [Fact]
        public void Converter_Yuv420ToRgb24_GivesBt601Colours()
        {
            // 4x2 image: the left chroma block is grey (black and white luma), the right one red.
            byte[] y = { 16, 235, 81, 81, 235, 16, 81, 81 };
            byte[] u = { 128, 90 };
            byte[] v = { 128, 240 };
            using (var converter = new IntelIPPPixelFormatConverter())
            fixed (byte* py = y, pu = u, pv = v)
            {
                converter.Init(CommonPixelFormat.YUV420P, CommonPixelFormat.RGB24, new Size(4, 2));
                PlanarImage rgb = converter.Convert(new PlanarImage(new[] { (IntPtr)py, (IntPtr)pu, (IntPtr)pv }, new[] { 4, 2, 2 }));

                Assert.Equal(new byte[]
                {
                    0, 0, 0,   255, 255, 255,   254, 0, 0,   254, 0, 0,
                    255, 255, 255,   0, 0, 0,   254, 0, 0,   254, 0, 0,
                }, Read(rgb.Ptr[0], rgb.Stride[0], 12, 2));
            }
        }

        // A pair with no conversion path fails Init and leaves nothing to run.
        [Fact]
        public void ResizerAndConverter_UnsupportedFormatPair_FailsInit()
        {
            using (var resizerAndConverter = new IntelIPPImageResizerAndConverter())
            {
                Assert.Throws<IntelIPPImageResizerAndConverterInitException>(() =>
                    resizerAndConverter.Init(new Size(4, 2), new Size(8, 4), CommonPixelFormat.YUV422P, CommonPixelFormat.Nv12));

                var e = Assert.Throws<IntelIPPImageResizeAndConvertException>(() => resizerAndConverter.ResizeAndConvert(new PlanarImage(1)));
                Assert.IsType<ObjectNotInitializedException>(e.InnerException);
            }
        }
    }
}
