using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Peldatro.AudioFilter;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Xunit;

namespace Peldatro.Tests.AudioFilter
{
    public class AudioFilterTests
    {
        private const byte ALawLoud = 0xAA, ALawSilence = 0xD5;

        private static StreamFrame AudioFrame(byte value, int length)
        {
            byte[] content = new byte[length];
            for (int i = 0; i < length; i++)
                content[i] = value;
            return new StreamFrame(content, length, FrameType.Audio, DateTime.Now);
        }

        // Half a second of a 1 kHz tone (about -22 dB) at 8 kHz mono, or the same tone 60 dB down, coded by
        // Debian's ffmpeg tool and cut into the frames a camera sends: G.726 at 16 kbit/s in 20 ms frames
        // (40 bytes), AAC-LC as the bare access units of RTP (the ADTS heads dropped; the stream's config
        // 0x15 0x88 comes with the SDP).
        private static List<byte[]> EncodeTone(StreamFormat format, int volumeDb)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string codec = format == StreamFormat.G726 ? "-c:a g726 -b:a 16k -f g726" : "-c:a aac -b:a 16k -f adts";
            var ffmpeg = Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -loglevel error -f lavfi -i sine=frequency=1000:sample_rate=8000:duration=0.5 " +
                "-af volume=" + volumeDb + "dB " + codec + " " + file) { UseShellExecute = false });
            ffmpeg.WaitForExit();
            byte[] stream = File.ReadAllBytes(file);
            File.Delete(file);

            var frames = new List<byte[]>();
            for (int pos = 0; pos < stream.Length;)
            {
                int length = format == StreamFormat.G726 ? Math.Min(40, stream.Length - pos)
                    : ((stream[pos + 3] & 3) << 11) | (stream[pos + 4] << 3) | (stream[pos + 5] >> 5);
                int head = format == StreamFormat.G726 ? 0 : 7;
                byte[] frame = new byte[length - head];
                Array.Copy(stream, pos + head, frame, 0, frame.Length);
                frames.Add(frame);
                pos += length;
            }
            return frames;
        }

        private static byte[] Pcm16(short value, int samples)
        {
            byte[] pcm = new byte[samples * 2];
            for (int i = 0; i < samples; i++)
            {
                pcm[2 * i] = (byte)value;
                pcm[2 * i + 1] = (byte)(value >> 8);
            }
            return pcm;
        }

        // BaseCamera feeds the stream's frames to its audio detector (OnFrameRecived) and turns its
        // alarm events into AudioDetector alarms.
        [Fact]
        public void Controller_G711Stream_RaisesAlarmOnLoudAndOffOnSilence()
        {
            var detector = new AudioDetectorController { StreamInfo = new StreamInfo { AudioFormat = StreamFormat.PCMA, AudioSamplesPerSec = 8000 } };
            var alarms = new List<bool>();
            var signals = new List<double>();
            detector.AudioDetectionAlarm += (s, e) => alarms.Add(e.IsAlarmOn);
            detector.AudioDetectorSignalGet += (s, e) => signals.Add(e.Signal);

            detector.ProcessFrame(AudioFrame(ALawLoud, 160));
            Assert.True(detector.IsRaised);
            detector.ProcessFrame(AudioFrame(ALawLoud, 160));
            detector.ProcessFrame(AudioFrame(ALawSilence, 160));

            Assert.Equal(new[] { true, false }, alarms);
            Assert.False(detector.IsRaised);
            Assert.Equal(3, signals.Count);
            Assert.InRange(signals[0], -1, 0);
            Assert.True(signals[2] < -60);
        }

        // G.726 and AAC go through Peldatro.FFmpegWrapper's decoders (AAC's planar float samples through its resampler; G.726 with
        // only the bitrate that an RTSP source knows); the windows (10 ms attack, 100 ms release) are a camera's settings.
        [Theory]
        [InlineData(StreamFormat.G726)]
        [InlineData(StreamFormat.AAC)]
        public void Controller_CodedStream_RaisesAlarmOnLoudToneOnly(StreamFormat format)
        {
            foreach (int volumeDb in new[] { 0, -60 })
            {
                var detector = new AudioDetectorController { StreamInfo = new StreamInfo { AudioFormat = format, AudioSamplesPerSec = 8000, AudioChannels = 1,
                    AudioBitsPerSample = format == StreamFormat.G726 ? 0 : 16, AudioBitrate = format == StreamFormat.G726 ? 16000u : 0u, AudioCodecExtraData = format == StreamFormat.AAC ? new byte[] { 0x15, 0x88 } : null },
                    Settings = new AudioDetectorSettings { Attack = 80, Release = 800 } };
                var alarms = new List<bool>();
                var signals = new List<double>();
                detector.AudioDetectionAlarm += (s, e) => alarms.Add(e.IsAlarmOn);
                detector.AudioDetectorSignalGet += (s, e) => signals.Add(e.Signal);

                foreach (byte[] frame in EncodeTone(format, volumeDb))
                    detector.ProcessFrame(new StreamFrame(frame, frame.Length, FrameType.Audio, DateTime.Now));

                Assert.True(signals.Count >= 4, signals.Count + " frames decoded");
                if (volumeDb == 0)
                {
                    Assert.True(alarms.FirstOrDefault(), "alarm on");
                    Assert.InRange(signals.Max(), -30, -15);
                }
                else
                {
                    Assert.Empty(alarms);
                    Assert.All(signals, signal => Assert.True(signal < -50, signal + " dB"));
                }
            }
        }

        // No FFmpeg decoder takes G.722.1: the factory publishes the failure and the frames are skipped.
        [Fact]
        public void Controller_FormatWithoutDecoder_IsSkipped()
        {
            var detector = new AudioDetectorController { StreamInfo = new StreamInfo { AudioFormat = StreamFormat.G7221 } };
            int events = 0;
            detector.AudioDetectorSignalGet += (s, e) => events++;

            detector.ProcessFrame(AudioFrame(ALawLoud, 160));

            Assert.Equal(0, events);
            Assert.False(detector.IsRaised);
        }

        // The alarm rises as soon as the attack mean crosses the threshold but holds until the
        // release mean falls to it.
        [Fact]
        public void AudioGate_HoldsAlarmThroughReleaseWindow()
        {
            var gate = new AudioGate { Attack = 0, Release = 800 };
            gate.SetThresholdDB(-40);

            Assert.True(gate.PutSample(Pcm16(32000, 160), 320));
            Assert.True(gate.PutSample(Pcm16(0, 160), 320));
            Assert.False(gate.PutSample(Pcm16(0, 8000), 16000));
        }

        [Fact]
        public unsafe void VolumeMeter_ReturnsPeakInDecibels_SilenceGivesQuietestPeakSeen()
        {
            var meter = new VolumeMeter();
            byte[] half = Pcm16(16384, 80), quiet = Pcm16(328, 80), silence = Pcm16(0, 80);

            fixed (byte* h = half, q = quiet, s = silence)
            {
                Assert.Equal(-6.02, meter.GetVolume((IntPtr)h, half.Length), 2);
                Assert.Equal(-40.0, meter.GetVolume((IntPtr)q, quiet.Length), 1);
                Assert.Equal(-40.0, meter.GetVolume((IntPtr)s, silence.Length), 1);
            }
        }
    }
}
