using System;
using System.Collections.Generic;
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

        [Fact]
        public void Controller_FormatWithoutDecoder_IsSkipped()
        {
            var detector = new AudioDetectorController { StreamInfo = new StreamInfo { AudioFormat = StreamFormat.AAC } };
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
