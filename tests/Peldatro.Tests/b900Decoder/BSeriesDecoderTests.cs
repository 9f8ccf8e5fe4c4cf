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
        // Intercom preview of a B-series record (Peldatro.Intercom PreviewFactory): frames as an .mp6 file holds them
        // (HV_FRAME_HEAD, then H.264) become 32-bit pictures: the decoder's YUV 4:2:0 block is split into its
        // planes by b900Decoder and converted to RGB, so the picture keeps the recorded colour.
        [Fact]
        public void BSeriesVideoDecoder_RecordedH264Frames_GivePreviewBitmapsOfRecordedColour()
        {
            int pictures = 0;
            using (var decoder = new BSeriesVideoDecoder((int)ENCODE_VIDEO_TYPE.H264_CMP, new VideoResolution(320, 240), PixelFormat.Format32bppRgb))
            {
                foreach (var (data, isKey) in FFmpegWrapperTests.EncodeTestStream("color=c=0x2040C0"))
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
                            Color centre = picture.GetPixel(160, 120);
                            Assert.InRange(centre.R, 0x20 - 8, 0x20 + 8);
                            Assert.InRange(centre.G, 0x40 - 8, 0x40 + 8);
                            Assert.InRange(centre.B, 0xC0 - 8, 0xC0 + 8);
                        }
                    }
                    pin.Free();
                }
            }
            Assert.True(pictures >= 5, pictures + " pictures");
        }

        // A record whose first frame is too short for an extension head, then frames whose extension head names the
        // normal codec (decoded through RGB): the decoder made for the first frame is replaced, so pictures still come.
        [Fact]
        public void BSeriesVideoDecoder_ExtensionHeadAfterShortFirstFrame_StillGivesPictures()
        {
            int pictures = 0;
            using (var decoder = new BSeriesVideoDecoder((int)ENCODE_VIDEO_TYPE.H264_CMP, new VideoResolution(320, 240), PixelFormat.Format32bppRgb))
            {
                var frames = FFmpegWrapperTests.EncodeTestStream("color=c=0x2040C0");
                frames.Insert(0, (new byte[] { 0, 0, 0, 1, 9, 0xF0 }, false));   // an access unit delimiter alone
                for (int n = 0; n < frames.Count; n++)
                {
                    byte[] data = frames[n].Data;
                    int ext = n == 0 ? 0 : 32;
                    byte[] frame = new byte[12 + ext + data.Length];
                    frame[2] = 1;
                    frame[3] = (byte)(frames[n].IsKey ? 0x0E : 0x0B);
                    BitConverter.GetBytes(ext + data.Length).CopyTo(frame, 4);
                    if (ext > 0)
                    {
                        BitConverter.GetBytes(0x06070809).CopyTo(frame, 12);
                        BitConverter.GetBytes((ushort)ENCODE_VIDEO_TYPE.NORMAL_CMP_VBR).CopyTo(frame, 20);
                        BitConverter.GetBytes((ushort)320).CopyTo(frame, 22);
                        BitConverter.GetBytes((ushort)240).CopyTo(frame, 24);
                        BitConverter.GetBytes(0x0A0B0C0D).CopyTo(frame, 40);
                    }
                    data.CopyTo(frame, 12 + ext);
                    GCHandle pin = GCHandle.Alloc(frame, GCHandleType.Pinned);
                    using (Bitmap picture = decoder.DecodeFrame(pin.AddrOfPinnedObject(), frame.Length, frames[n].IsKey))
                    {
                        if (picture != null)
                        {
                            pictures++;
                            Color centre = picture.GetPixel(160, 120);
                            Assert.InRange(centre.B, 0xC0 - 8, 0xC0 + 8);
                        }
                    }
                    pin.Free();
                }
            }
            Assert.True(pictures >= 5, pictures + " pictures");
        }

        // Talk to a B-series camera in subframes: 320 bytes of PCM become 160 bytes of A-law after the codec's 4-byte head,
        // sent as two 80-byte subframes, each behind its own 4-byte head; the length given back covers both of them.
        [Fact]
        public void BSeriesAudioEncoder_Subframes_LengthCoversEverySubframe()
        {
            var format = new EXT_FRAME_AUDIO { nAudioEncodeType = 3, nAudioChannels = 1, nAudioBits = 16, szReserve = new byte[2], nAudioSamples = 8000, nAudioBitrate = 64000 };
            using (var encoder = new BSeriesAudioEncoder(format) { SubframeSize = 80 })
            {
                byte[] encoded = new byte[0];
                int length = encoder.EncodeFrame(new byte[320], 320, ref encoded);

                Assert.Equal(2 * (4 + 80), length);
                Assert.Equal(new byte[] { 0, 1, 40, 0 }, new[] { encoded[84], encoded[85], encoded[86], encoded[87] });
            }
        }

        // Intercom remote record of a B-series camera (Peldatro.Intercom RemoteRecord, g711B audio): packets are taken from the
        // caller's array at the given offset, and the caller's sample buffer grows when a packet needs more room.
        [Fact]
        public void BSeriesAudioDecoder_PacketsAtOffset_FillGrowingBuffer()
        {
            byte[] small = new byte[160], large = new byte[10 + 320];
            for (int i = 0; i < small.Length; i++) small[i] = 0xD5;          // the A-law code of the sample +8
            for (int i = 0; i < large.Length; i++) large[i] = (byte)(i < 10 ? 0x55 : 0xD5);   // 0x55: the code of -8
            byte[] samples = new byte[100];
            using (var decoder = new BSeriesAudioDecoder(3, 8000, 8, 1))   // 3: the devices' number of G.711 A-law
            {
                Assert.Equal(320, decoder.DecodeFrame(small, small.Length, ref samples));
                Assert.Equal(320, samples.Length);

                Assert.Equal(640, decoder.DecodeFrame(large, 320, ref samples, 10));
                Assert.Equal(640, samples.Length);
                for (int i = 0; i < 640; i += 2)
                    Assert.Equal(8, BitConverter.ToInt16(samples, i));
            }
        }
    }
}
