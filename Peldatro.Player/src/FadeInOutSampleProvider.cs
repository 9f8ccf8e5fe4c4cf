/*
 * Plays a source unchanged until BeginFadeOut, then scales each read buffer by a linearly falling
 * gain and, once the fade has run its length, zeroes every later buffer. The fade fields are
 * shared between BeginFadeOut and Read under one lock. FadeStateChanged is raised outside the
 * lock: FadingOut on each BeginFadeOut, and Silence once when Read finishes the fade.
 */
using System;
using NAudio.Wave;

namespace Peldatro.Player
{
    /// <summary>
    /// Passes the samples of a source through and fades them out on request; FadeStateChanged
    /// tells each change of the fade state, Silence once the fade-out has ended.
    /// </summary>
    internal class FadeInOutSampleProvider : ISampleProvider
    {
        private readonly ISampleProvider source;
        private readonly object lockObject = new object();
        private FadeState fadeState;
        private int fadeSamplePosition;
        private int fadeSampleCount;

        public event EventHandler<FadeState> FadeStateChanged;

        public FadeInOutSampleProvider(ISampleProvider source, bool initiallySilent)
        {
            this.source = source;
            fadeState = initiallySilent ? FadeState.Silence : FadeState.FullVolume;
        }

        public WaveFormat WaveFormat
        {
            get { return source.WaveFormat; }
        }

        public void BeginFadeOut(double fadeDurationMs)
        {
            lock (lockObject)
            {
                fadeSamplePosition = 0;
                // Counts sample frames, not samples: 500 ms at 48000 Hz gives 24000. A call during
                // a fade or in silence restarts from full gain.
                fadeSampleCount = (int)(fadeDurationMs * source.WaveFormat.SampleRate / 1000);
                fadeState = FadeState.FadingOut;
            }
            FadeStateChanged?.Invoke(this, FadeState.FadingOut);
        }

        public int Read(float[] buffer, int offset, int count)
        {
            int read = source.Read(buffer, offset, count);
            bool fadedOut = false;
            lock (lockObject)
            {
                if (fadeState == FadeState.FadingOut)
                {
                    int channels = source.WaveFormat.Channels;
                    // The gain falls linearly over fadeSampleCount sample frames, all channels alike.
                    for (int i = 0; i < read; i += channels)
                    {
                        // At frame 12000 of 24000 the gain is 0.5; with a count of 0 every frame
                        // gets gain 0.
                        float gain = fadeSamplePosition < fadeSampleCount ? 1 - (float)fadeSamplePosition++ / fadeSampleCount : 0;
                        for (int c = i; c < i + channels && c < read; c++)
                            buffer[offset + c] *= gain;
                    }
                    // Checked after the loop, so a zero-length fade turns silent at the first Read
                    // even when nothing was read.
                    if (fadeSamplePosition >= fadeSampleCount)
                    {
                        fadeState = FadeState.Silence;
                        fadedOut = true;
                    }
                }
                else if (fadeState == FadeState.Silence)
                {
                    // The source is still read, so it keeps advancing while silent.
                    Array.Clear(buffer, offset, read);
                }
            }
            if (fadedOut)
                FadeStateChanged?.Invoke(this, FadeState.Silence);
            return read;
        }
    }
}
