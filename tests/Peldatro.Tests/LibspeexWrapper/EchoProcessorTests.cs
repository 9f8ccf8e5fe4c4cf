/*
 * Checks that the echo processor removes a far-end signal that reaches the microphone at half
 * level. Sixty frames of seeded random 16-bit samples go in as little byte arrays, and the output
 * is compared with the near-end input over the last ten frames only. The output energy there must
 * fall below one hundredth of the input energy.
 */
using System;
using System.Runtime.InteropServices;
using Peldatro.LibspeexWrapper;
using Xunit;

namespace Peldatro.Tests.LibspeexWrapper
{
    public class EchoProcessorTests
    {
        [Fact]
        public void EchoOfFarEndIsRemoved()
        {
            const int frameSize = 160;
            // A fixed seed makes every run feed the same samples.
            var random = new Random(1);
            double nearEnergy = 0, outEnergy = 0;
            using (var processor = new EchoProcessor(frameSize, 1024, 8000))
            {
                for (int frame = 0; frame < 60; frame++)
                {
                    // The microphone hears the loudspeaker at half level.
                    byte[] far = new byte[2 * frameSize], near = new byte[2 * frameSize];
                    for (int i = 0; i < frameSize; i++)
                    {
                        short sample = (short)random.Next(-8000, 8000);
                        BitConverter.GetBytes(sample).CopyTo(far, 2 * i);
                        // The near frame is the far frame halved, sample for sample; both are
                        // packed as two bytes per sample by BitConverter.
                        BitConverter.GetBytes((short)(sample / 2)).CopyTo(near, 2 * i);
                    }
                    short[] result = new short[frameSize];
                    // ProcessFrame's result is copied with the IntPtr overload of Marshal.Copy, so
                    // it points at frameSize 16-bit samples.
                    Marshal.Copy(processor.ProcessFrame(near, far), result, 0, frameSize);

                    // Frames 0 to 49 are left out of the sums, so 10 frames of 160, or 1600
                    // samples, are measured.
                    if (frame >= 50)
                    {
                        for (int i = 0; i < frameSize; i++)
                        {
                            nearEnergy += Math.Pow(BitConverter.ToInt16(near, 2 * i), 2);
                            outEnergy += Math.Pow(result[i], 2);
                        }
                    }
                }
            }
            // A ratio of 1/100 in energy is a drop of 20 dB.
            Assert.True(outEnergy < nearEnergy / 100, $"echo energy {nearEnergy}, left {outEnergy}");
        }
    }
}
