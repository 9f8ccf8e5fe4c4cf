using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using Peldatro.WaveWrapper;
using SharpDX.DirectSound;
using Xunit;

namespace Peldatro.Tests.WaveWrapper
{
    public class WaveWrapperTests
    {
        private static readonly IntPtr window = new IntPtr(1);

        private static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        [Fact]
        public void RendererPlaysSamplesAtTheirRate()
        {
            AudioDirectRenderer renderer = AudioDirectRenderer.GetInstance(window);
            try
            {
                byte[] frame = Enumerable.Range(0, 1600).Select(i => (byte)i).ToArray();
                renderer.Sound(8000, frame, frame.Length);

                // 8000 samples/s of 16-bit mono: the card takes 16000 bytes a second.
                var player = ((IDictionary)Field(renderer, "soundPlayers")).Values.Cast<DirectSoundPlayer>().Single();
                var buffer = (SecondarySoundBuffer)Field(((IDictionary)Field(player, "soundBuffers"))[(short)0], "buffer");
                int length = buffer.Capabilities.BufferBytes;

                buffer.GetCurrentPosition(out int play0, out _);
                Stopwatch watch = Stopwatch.StartNew();
                Thread.Sleep(500);
                buffer.GetCurrentPosition(out int play1, out int write1);
                double expected = watch.Elapsed.TotalSeconds * 16000;

                Assert.InRange((play1 - play0 + length) % length, expected * 0.9, expected * 1.1);
                Assert.NotEqual(play1, write1);
            }
            finally
            {
                renderer.Dispose();
            }
        }

        [Fact]
        public void CapturerDeliversBuffersAtTheRate()
        {
            int count = 0;
            bool silent = true;
            var capturer = new DirectSoundCapturer(1, 8000, 1600, 4);
            capturer.ProcessCapturedBuffer += (s, data) =>
            {
                silent &= data.Length == 1600 && data.All(b => b == 0);
                Interlocked.Increment(ref count);
            };
            Thread.Sleep(1050);
            capturer.Dispose();

            // 1600 bytes are 100 ms at 8000 Hz, 16-bit mono.
            Assert.InRange(count, 8, 11);
            Assert.True(silent);
        }

        [Fact]
        public void PlayerFallsBackToDefaultDeviceWhenPreferredIsGone()
        {
            var gone = new AudioDeviceInfo(Guid.NewGuid().ToString(), "", "unplugged");
            using (var player = new DirectSoundPlayer(window, 8000, 1, gone))
            {
                player.PlayFrame(new byte[320], 320);
            }
        }

        [Fact]
        public void RendererRejectsZeroWindow()
        {
            Assert.Throws<CannotBindAudioDirectRenderToZerroHandlerException>(() => AudioDirectRenderer.GetInstance(IntPtr.Zero));
        }

        [Fact]
        public void EnumeratorListsDefaultFirstAndMarksUnknownDevice()
        {
            AudioDeviceEnumerator enumerator = AudioDeviceEnumerator.Create();
            var devices = enumerator.GetRenderDevicesInfo();

            Assert.Equal(enumerator.GetDefaultRenderDeviceInfo(), devices[0]);
            Assert.True(devices.Count > 1);
            Assert.False(enumerator.GetRenderDeviceInfo(Guid.NewGuid().ToString()).IsReady);
        }
    }
}
