using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using Peldatro.FFmpegWrapper;
using Peldatro.Tests.FFmpeg;
using Peldatro.VideoDisplay;
using Xunit;

namespace Peldatro.Tests.RenveBex
{
    public class RenveBexTests
    {
        // A cell's live picture (070 GroundPlayer) is decoded into the display's pixel format (035), drawn through
        // Format32bppRgb and, for the camera menu's captured picture, wrapped as a Format32bppRgb bitmap: both keep
        // the stream's colours.
        [Fact]
        public void LivePictureInTheDisplaysFormat_ReadAsTheCapturedBitmap_KeepsStreamColour()
        {
            int decoded = 0;
            using (var decoder = new VideoDecoder57(StreamFormat.H264, 320, 240, RGBDisplay.GetDisplayPixelFormat(0)))
            {
                decoder.InitSwsScale(Point.Empty, new Size(320, 240), 160, 120, RGBDisplay.GetDisplayPixelFormat(0));
                foreach (var (data, isKey) in FFmpegWrapperTests.EncodeTestStream("color=c=0xC02040"))
                {
                    IntPtr frame = Marshal.AllocHGlobal(data.Length);
                    Marshal.Copy(data, 0, frame, data.Length);
                    IntPtr picture = decoder.DecodeFrameToPtr(frame, data.Length, isKey, out int length);
                    Marshal.FreeHGlobal(frame);
                    if (picture == IntPtr.Zero)
                        continue;
                    decoded++;

                    using (var captured = new Bitmap(160, 120, decoder.Dst_Stride, PixelFormat.Format32bppRgb, picture))
                    {
                        Color centre = captured.GetPixel(80, 60);
                        Assert.InRange(centre.R, 0xC0 - 8, 0xC0 + 8);
                        Assert.InRange(centre.G, 0x20 - 8, 0x20 + 8);
                        Assert.InRange(centre.B, 0x40 - 8, 0x40 + 8);
                    }
                }
            }
            Assert.True(decoded >= 5, decoded + " frames decoded");
        }
    }
}
