using System;
using System.IO;
using System.Linq;
using Peldatro.Intercom;
using Xunit;

namespace Peldatro.Tests.Intercom
{
    /// <summary>
    /// The ring-tone preparation (settings window: ring file, IntercomAudioForm, upload): a sound file turned
    /// into the intercom's 8 kHz mono µ-law, then saved whole or as the fragment the wave view selects (the file
    /// writer decodes it into a 16-bit WAV).
    /// </summary>
    public class IntercomAudioTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "intercom-audio-" + Guid.NewGuid().ToString("N"));

        public IntercomAudioTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>A 44.1 kHz 16-bit stereo WAV of a tone, seconds long.</summary>
        private string StereoTone(double seconds)
        {
            string file = Path.Combine(dir, "tone.wav");
            int samples = (int)(44100 * seconds);
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + samples * 4); w.Write("WAVE".ToCharArray());
                w.Write("fmt ".ToCharArray()); w.Write(16); w.Write((short)1); w.Write((short)2); w.Write(44100); w.Write(44100 * 4); w.Write((short)4); w.Write((short)16);
                w.Write("data".ToCharArray()); w.Write(samples * 4);
                for (int i = 0; i < samples; i++)
                {
                    short v = (short)(8000 * Math.Sin(2 * Math.PI * 440 * i / 44100));
                    w.Write(v); w.Write(v);
                }
            }
            return file;
        }

        /// <summary>Bytes in the data chunk of a WAV file, and its format fields.</summary>
        private static int WavData(string file, out int channels, out int rate, out int bits)
        {
            byte[] wav = File.ReadAllBytes(file);
            string text = System.Text.Encoding.ASCII.GetString(wav);
            int fmt = text.IndexOf("fmt ") + 8;
            channels = BitConverter.ToInt16(wav, fmt + 2);
            rate = BitConverter.ToInt32(wav, fmt + 4);
            bits = BitConverter.ToInt16(wav, fmt + 14);
            return wav.Length - (text.IndexOf("data") + 8);
        }

        [Fact]
        public void PrepairFile_StereoTone_SavesWholeTone_8kHzMuLawMono()
        {
            using (var prepair = new IntercomAudioPrepair())
            {
                Assert.True(prepair.PrepairFile(StereoTone(2), 1, 16, 8000));
                // 2 s of µ-law at 8 kHz, one byte a sample (the resampler may keep back a few samples)
                Assert.InRange(prepair.TotalBytes, 15900, 16000);

                string saved = Path.Combine(dir, "bells1.wav");
                prepair.Save(saved);
                int channels, rate, bits;
                Assert.Equal(prepair.TotalBytes * 2, WavData(saved, out channels, out rate, out bits));
                Assert.Equal(new[] { 1, 8000, 16 }, new[] { channels, rate, bits });
            }
        }

        // The wave view selects by sample; the fragment keeps the cut first and last frames whole to the byte.
        [Fact]
        public void SaveFragment_SelectionInsideFrames_WritesExactlyTheSelectedSamples()
        {
            using (var prepair = new IntercomAudioPrepair())
            {
                prepair.PrepairFile(StereoTone(2), 1, 16, 8000);
                // the view draws one 16-bit sample a prepared sample, the tone's own (peak 8000)
                short[] samples = prepair.GetPreparedAudio_short();
                Assert.Equal(prepair.TotalBytes, samples.Length);
                Assert.InRange(samples.Max(), (short)7500, (short)8500);
                Assert.True(prepair.SelectFragment(1001, 9001, false));

                string fragment = Path.Combine(dir, "fragment.wav");
                prepair.SaveFragment(fragment);
                int channels, rate, bits;
                Assert.Equal(8000 * 2, WavData(fragment, out channels, out rate, out bits));
            }
        }

        // A short selection that starts and ends inside the same prepared frame.
        [Fact]
        public void SaveFragment_SelectionInsideOneFrame_StopsAtTheSelectionEnd()
        {
            using (var prepair = new IntercomAudioPrepair())
            {
                prepair.PrepairFile(StereoTone(2), 1, 16, 8000);
                Assert.True(prepair.SelectFragment(1001, 1011, false));

                string fragment = Path.Combine(dir, "fragment.wav");
                prepair.SaveFragment(fragment);
                int channels, rate, bits;
                Assert.Equal(10 * 2, WavData(fragment, out channels, out rate, out bits));
            }
        }
    }
}
