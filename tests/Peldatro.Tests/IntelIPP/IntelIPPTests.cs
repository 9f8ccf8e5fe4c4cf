/*
 * Checks Peldatro.IntelIPP in two ways. The first runs a real H.264 decode whose pictures are
 * scaled to 160x120 BGRA, then samples each picture's centre for the source colour. The second
 * gives the resizer-converter a format pair it can't convert and checks that a later run fails as
 * uninitialized.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using Peldatro.FFmpegWrapper;
using Peldatro.IntelIPP;
using Peldatro.Tests.FFmpeg;
using Xunit;

namespace Peldatro.Tests.IntelIPP
{
    public class IntelIPPTests
    {
        // Live view (Peldatro.Player GroundPlayer.SetDisplayedArea): the decoder's picture is scaled to the window through
        // VideoDecoder57.InitSwsScale, which chains Peldatro.IntelIPP's converter and resizer (YUV 4:2:0 at 320x240 to BGRA at 160x120).
        [Fact]
        public void DecodedFrame_ScaledForDisplay_KeepsStreamColour()
        {
            int decoded = 0;
            using (var decoder = new VideoDecoder57(StreamFormat.H264, 320, 240, CommonPixelFormat.BGRA32))
            {
                decoder.InitSwsScale(Point.Empty, new Size(320, 240), 160, 120, CommonPixelFormat.BGRA32);
                foreach (var (data, isKey) in FFmpegWrapperTests.EncodeTestStream("color=c=0x2040C0"))
                {
                    IntPtr frame = Marshal.AllocHGlobal(data.Length);
                    Marshal.Copy(data, 0, frame, data.Length);
                    IntPtr picture = decoder.DecodeFrameToPtr(frame, data.Length, isKey, out int length);
                    Marshal.FreeHGlobal(frame);
                    // A zero pointer means this packet gave no picture, so it is skipped and not
                    // counted.
                    if (picture == IntPtr.Zero)
                        continue;
                    decoded++;

                    // The picture is Dst_Stride bytes a row for 120 rows, so the stride, not 160 *
                    // 4, sets its size.
                    Assert.Equal(decoder.Dst_Stride * 120, length);
                    // Row 60 and column 80 are the middle of 160x120, with 4 bytes per BGRA pixel;
                    // with a 640-byte stride, for example, the offset is 60 * 640 + 320 = 38720.
                    IntPtr centre = picture + 60 * decoder.Dst_Stride + 80 * 4;
                    Assert.InRange(Marshal.ReadByte(centre, 0), 0xC0 - 8, 0xC0 + 8);   // blue
                    Assert.InRange(Marshal.ReadByte(centre, 1), 0x40 - 8, 0x40 + 8);   // green
                    Assert.InRange(Marshal.ReadByte(centre, 2), 0x20 - 8, 0x20 + 8);   // red
                }
            }
            Assert.True(decoded >= 5, decoded + " frames decoded");
        }

        // A pair with no conversion path fails Init and leaves nothing to run.
        [Fact]
        public void ResizerAndConverter_UnsupportedFormatPair_FailsInit()
        {
            using (var resizerAndConverter = new IntelIPPImageResizerAndConverter())
            {
                Assert.Throws<IntelIPPImageResizerAndConverterInitException>(() =>
                    resizerAndConverter.Init(new Size(4, 2), new Size(8, 4), CommonPixelFormat.YUV422P, CommonPixelFormat.Nv12));

                // The failed Init leaves the object unset, so running it throws with an
                // ObjectNotInitializedException inside.
                var e = Assert.Throws<IntelIPPImageResizeAndConvertException>(() => resizerAndConverter.ResizeAndConvert(new PlanarImage(1)));
                Assert.IsType<ObjectNotInitializedException>(e.InnerException);
            }
        }
    }
}
