using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using b900Decoder;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.CamSettings;
using Peldatro.Tests.FFmpeg;
using Xunit;

namespace Peldatro.Tests.B900Decoder
{
    public class BSeriesDecoderTests
    {
        // Intercom preview of a B-series record (011 PreviewFactory): frames as an .mp6 file holds them
        // (HV_FRAME_HEAD, then H.264) become 32-bit pictures through the vendor decoder (stubs/HH5KDecoder).
        [Fact]
        public void BSeriesVideoDecoder_RecordedH264Frames_GivePreviewBitmaps()
        {
            int pictures = 0;
            using (var decoder = new BSeriesVideoDecoder((int)ENCODE_VIDEO_TYPE.H264_CMP, new VideoResolution(320, 240), PixelFormat.Format32bppRgb))
            {
                foreach (var (data, isKey) in FFmpegWrapperTests.EncodeTestStream())
                {
                    byte[] frame = new byte[12 + data.Length];   // 00 00 01 flag, byte count, time stamp
                    frame[2] = 1;
                    frame[3] = (byte)(isKey ? 0x0E : 0x0B);
                    BitConverter.GetBytes(data.Length).CopyTo(frame, 4);
                    data.CopyTo(frame, 12);
                    GCHandle pin = GCHandle.Alloc(frame, GCHandleType.Pinned);
                    using (Bitmap picture = decoder.DecodeFrame(pin.AddrOfPinnedObject(), frame.Length, isKey))
                    {
                        if (picture != null)
                        {
                            pictures++;
                            Assert.Equal(new Size(320, 240), picture.Size);
                        }
                    }
                    pin.Free();
                }
            }
            Assert.True(pictures >= 5, pictures + " pictures");
        }

        // Intercom remote record of a B-series camera (011 RemoteRecord, g711B audio): A-law becomes 16-bit samples.
        [Fact]
        public void BSeriesAudioDecoder_ALaw_GivesSigned16BitSamples()
        {
            byte[] alaw = new byte[160];
            for (int i = 0; i < alaw.Length; i++) alaw[i] = 0xD5;   // the code of the sample +8
            using (var decoder = new BSeriesAudioDecoder(3, 8000, 8, 1))   // 3: the devices' number of G.711 A-law
            {
                GCHandle pin = GCHandle.Alloc(alaw, GCHandleType.Pinned);
                IntPtr pcm = decoder.DecodeFrame(pin.AddrOfPinnedObject(), alaw.Length, out int length);
                pin.Free();

                Assert.Equal(320, length);
                Assert.Equal(8, Marshal.ReadInt16(pcm, 318));
            }
        }
    }
}
