using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using Peldatro.FFmpegWrapper;
using Xunit;

namespace Peldatro.Tests.FFmpeg
{
    public class FFmpegWrapperTests
    {
        // 10 frames of 320x240 H.264 (Annex B) from Debian's ffmpeg tool, split into access units;
        // source names the lavfi picture (the test pattern, or e.g. color=c=red for one colour).
        internal static List<(byte[] Data, bool IsKey)> EncodeTestStream(string source = "testsrc")
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".264");
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg",
                "-nostdin -loglevel error -f lavfi -i " + source + (source.Contains("=") ? ":" : "=") + "size=320x240:rate=10 -frames:v 10 -c:v libx264 -f h264 " + file)
                { UseShellExecute = false });
            ffmpeg.WaitForExit();
            byte[] stream = File.ReadAllBytes(file);
            File.Delete(file);

            var frames = new List<(byte[], bool)>();
            int unitStart = 0, nal = 0;
            bool key = false;
            for (int i = 0; i + 3 <= stream.Length; i++)
            {
                if (stream[i] != 0 || stream[i + 1] != 0 || stream[i + 2] != 1) continue;
                int start = i > 0 && stream[i - 1] == 0 ? i - 1 : i;
                if (nal == 1 || nal == 5)   // the previous NAL unit was the picture's slice: the access unit ends here
                {
                    frames.Add((Slice(stream, unitStart, start), key));
                    unitStart = start;
                    key = false;
                }
                nal = stream[i + 3] & 0x1f;
                key |= nal == 5;
                i += 2;
            }
            frames.Add((Slice(stream, unitStart, stream.Length), key));
            return frames;
        }

        private static byte[] Slice(byte[] a, int from, int to)
        {
            var r = new byte[to - from];
            Array.Copy(a, from, r, 0, r.Length);
            return r;
        }

        // Live view (Peldatro.Player GroundPlayer): each camera frame goes through VideoDecoder57 to the display's BGRA picture.
        [Fact]
        public void VideoDecoder57_H264ToBgra_GivesFullSizeFrames()
        {
            var frames = EncodeTestStream();
            Assert.Equal(10, frames.Count);
            Assert.True(frames[0].IsKey);

            int decoded = 0;
            using (var decoder = new VideoDecoder57(StreamFormat.H264, 320, 240, CommonPixelFormat.BGRA32))
            {
                foreach (var (data, isKey) in frames)
                {
                    IntPtr ptr = Marshal.AllocHGlobal(data.Length);
                    Marshal.Copy(data, 0, ptr, data.Length);
                    IntPtr picture = decoder.DecodeFrameToPtr(ptr, data.Length, isKey, out int length);
                    if (picture != IntPtr.Zero)
                    {
                        decoded++;
                        Assert.Equal(320, decoder.DstWidth);
                        Assert.Equal(240, decoder.DstHeight);
                        Assert.True(decoder.Dst_Stride >= 320 * 4);
                        Assert.Equal(decoder.Dst_Stride * 240, length);
                    }
                    Marshal.FreeHGlobal(ptr);
                }
            }
            Assert.True(decoded >= 5, decoded + " frames decoded");
        }

        // A WMV2 (Windows Media Video 8) stream as an AVI file holds it (a file opened through FFmpeg gives the same
        // format and header): the codec's 4-byte header after the BITMAPINFOHEADER in strf, then one 00dc chunk a frame.
        [Fact]
        public void VideoDecoder57_Wmv2ToBgra_GivesFullSizeFrames()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".avi");
            Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -loglevel error -f lavfi -i testsrc=size=320x240:rate=10 -frames:v 10 -c:v wmv2 " + file)
                { UseShellExecute = false }).WaitForExit();
            byte[] avi = File.ReadAllBytes(file);
            File.Delete(file);

            string text = System.Text.Encoding.ASCII.GetString(avi);
            int strf = text.IndexOf("strf"), movi = text.IndexOf("movi");
            byte[] extradata = Slice(avi, strf + 8 + 40, strf + 8 + BitConverter.ToInt32(avi, strf + 4));
            var frames = new List<byte[]>();
            for (int i = movi + 4; i + 8 <= movi + BitConverter.ToInt32(avi, movi - 4); i += 8 + ((BitConverter.ToInt32(avi, i + 4) + 1) & ~1))
                if (text.Substring(i, 4) == "00dc")
                    frames.Add(Slice(avi, i + 8, i + 8 + BitConverter.ToInt32(avi, i + 4)));
            Assert.Equal(10, frames.Count);

            int decoded = 0;
            using (var decoder = new VideoDecoder57(StreamFormat.WMV2, 320, 240, CommonPixelFormat.BGRA32, extradata))
            {
                for (int n = 0; n < frames.Count; n++)
                {
                    IntPtr picture = decoder.DecodeFrameToPtr(frames[n], frames[n].Length, n == 0, out int length);
                    if (picture != IntPtr.Zero)
                    {
                        decoded++;
                        Assert.Equal(decoder.Dst_Stride * 240, length);
                    }
                }
            }
            Assert.True(decoded >= 5, decoded + " frames decoded");
            // VC-1 keeps its own stream format (WVC1, as AVI files name it).
            Assert.Equal(StreamFormat.WVC1, FFmpeg57.AVCodecID.AV_CODEC_ID_VC1.ToStreamFormat());
        }

        // An MPEG-2 encoder at 30 fps (its setup keeps the 1/25 time base): each frame gets a later time stamp, so the
        // encoder takes every frame and gives all of them out but the two it holds back for its B-frames.
        [Fact]
        public void VideoEncoder57_Mpeg2At30Fps_EncodesEveryFrame()
        {
            IntPtr picture = Marshal.AllocHGlobal(320 * 240 * 3 / 2);
            for (int i = 0; i < 320 * 240 * 3 / 2; i++) Marshal.WriteByte(picture, i, 0x80);
            int encoded = 0;
            using (var encoder = new VideoEncoder57(StreamFormat.MPEG2, new VideoResolution(320, 240), 30))
            {
                var planes = new[] { picture, picture + 320 * 240, picture + 320 * 240 * 5 / 4 };
                for (int n = 0; n < 10; n++)
                    if (encoder.EncodeFrame(planes, new[] { 320, 160, 160 }, out int length, out bool isKey) != IntPtr.Zero)
                        encoded++;
            }
            Marshal.FreeHGlobal(picture);
            Assert.Equal(8, encoded);
        }

        // Talk and pipe audio (CodecFactory.CreateAudioEncoder): 16-bit stereo PCM of 160 sample pairs becomes 160 pairs
        // of big-endian samples, each sample encoded once.
        [Fact]
        public void AudioEncoder57_Stereo16BitToS16BE_EncodesEachSampleOnce()
        {
            byte[] pcm = new byte[640];
            for (int i = 0; i < pcm.Length; i += 4)
            {
                BitConverter.GetBytes((short)(i + 1)).CopyTo(pcm, i);      // left
                BitConverter.GetBytes((short)-(i + 1)).CopyTo(pcm, i + 2); // right
            }
            using (var encoder = CodecFactory.CreateAudioEncoder(new AudioEncoderParams(StreamFormat.PCM_S16BE, 8000, 256000, 2)))
            {
                byte[] encoded = null;
                int length = encoder.EncodeFrame(pcm, pcm.Length, ref encoded);

                Assert.Equal(pcm.Length, length);
                for (int i = 0; i < pcm.Length; i += 2)
                    Assert.Equal(BitConverter.ToInt16(pcm, i), (short)(encoded[i] << 8 | encoded[i + 1]));
            }
        }

        // Intercom preview (Peldatro.Intercom PreviewFactory): the 0.5-era VideoDecoder over the FFmpeg52 calls, converting to 32-bit RGB.
        [Fact]
        public void VideoDecoder_H264ToRgb_GivesFullSizeFrames()
        {
            int decoded = 0;
            using (var decoder = new VideoDecoder(StreamFormat.H264.ToFFmpeg52CodecID(), 320, 240, true))
            {
                foreach (var (data, isKey) in EncodeTestStream())
                {
                    IntPtr picture = decoder.DecodeFrameToPtr(data, data.Length, isKey, out int length);
                    if (picture != IntPtr.Zero)
                    {
                        decoded++;
                        Assert.Equal(320 * 4 * 240, length);
                    }
                }
            }
            Assert.True(decoded >= 5, decoded + " frames decoded");
        }

        // Intercom recording (Peldatro.Intercom IntercomAudioPrepair.Save): G.711 A-law frames written by FFmpegFileWriter become a PCM WAV file.
        [Fact]
        public void FFmpegFileWriter_ALawToWav_WritesDecodedSamples()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".wav");
            var parameters = new AudioVideoParameters(StreamFormat.NONE, 0, 0, StreamFormat.PCMA, 1, 8000, 64000) { audioBitsPerSample = 8 };
            using (var writer = new FFmpegFileWriter(file, parameters))
            {
                for (int i = 0; i < 10; i++)   // 10 x 20 ms of A-law 0xD5, the code of the smallest positive sample (+8)
                {
                    byte[] alaw = new byte[160];
                    for (int j = 0; j < alaw.Length; j++) alaw[j] = 0xD5;
                    writer.WriteAudioFrame(new Peldatro.CameraStream.StreamFrame(alaw, alaw.Length, FrameType.Audio, (uint)(i * 160)));
                }
                writer.CloseFile();
            }
            byte[] wav = File.ReadAllBytes(file);
            File.Delete(file);

            string text = System.Text.Encoding.ASCII.GetString(wav);
            int data = text.IndexOf("data") + 8;
            Assert.StartsWith("RIFF", text);
            Assert.Equal(1600 * 2, BitConverter.ToInt32(wav, data - 4));
            Assert.Equal(8, BitConverter.ToInt16(wav, data));
        }

        // Intercom remote record (Peldatro.Intercom RemoteRecord.GetAudioDecoder): the 0.5-era AudioDecoder over the FFmpeg52 calls gives 16-bit samples.
        [Fact]
        public void AudioDecoder_MuLaw_GivesSigned16BitSamples()
        {
            var waveFormat = new WaveFormatEx { nChannels = 1, nSamplesPerSec = 8000, wBitsPerSample = 8 };
            using (var decoder = new AudioDecoder(StreamFormat.PCMU.ToFFmpeg52CodecID(), waveFormat, 64000, null))
            {
                byte[] pcm = new byte[1];
                int length = decoder.DecodeFrame(new byte[] { 0x00, 0x80, 0xFF, 0x7F }, 4, ref pcm);   // mu-law extremes and zeros

                Assert.Equal(8, length);
                Assert.Equal(new short[] { -32124, 32124, 0, 0 }, new[] { BitConverter.ToInt16(pcm, 0), BitConverter.ToInt16(pcm, 2), BitConverter.ToInt16(pcm, 4), BitConverter.ToInt16(pcm, 6) });
            }
        }

        // A format that FFmpeg has no decoder for (Peldatro.Intercom RemoteRecord hands any recorded format to AudioDecoder): creation
        // fails with an exception the caller handles, not with a decoder whose first frame crashes in native code.
        [Fact]
        public void AudioDecoder_FormatWithoutFFmpegDecoder_ThrowsOnCreation()
        {
            var waveFormat = new WaveFormatEx { nChannels = 1, nSamplesPerSec = 16000, wBitsPerSample = 16 };
            Assert.Throws<AudioDecoderCreationException>(() => new AudioDecoder(StreamFormat.G7221.ToFFmpeg52CodecID(), waveFormat, 24000, null));
        }
    }
}
