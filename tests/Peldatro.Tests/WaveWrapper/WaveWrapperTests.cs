using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Peldatro.WaveWrapper;
using Xunit;

namespace Peldatro.Tests.WaveWrapper
{
    public class WaveWrapperTests
    {
        private static readonly IntPtr window = new IntPtr(1);

        private static object Field(object owner, string name) =>
            owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        // A camera's sound in a view (Peldatro.Player GroundPlayer): the window's renderer plays to the default card when the
        // preferred one is gone, and when the stream's format changes the player of the old format is turned down.
        [Fact]
        public void RendererFallsBackToDefaultCardAndMutesPlayerOfPreviousFormat()
        {
            var gone = new AudioDeviceInfo(Guid.NewGuid().ToString(), "", "unplugged");
            AudioDirectRenderer renderer = AudioDirectRenderer.GetInstance(window);
            try
            {
                renderer.Volume = DirectSoundPlayer.VolumeMax;
                byte[] frame = new byte[320];
                renderer.Sound(8000, frame, frame.Length, preferredDevice: gone);
                renderer.Sound(8000, frame, frame.Length, preferredDevice: gone);
                renderer.Sound(16000, frame, frame.Length, preferredDevice: gone);
                renderer.Sound(16000, frame, frame.Length, preferredDevice: gone);

                var players = (IDictionary<string, DirectSoundPlayer>)Field(renderer, "soundPlayers");
                Assert.Equal(DirectSoundPlayer.VolumeMin, players["8000_1_" + gone.ID].Volume);
                Assert.Equal(DirectSoundPlayer.VolumeMax, players["16000_1_" + gone.ID].Volume);
            }
            finally
            {
                renderer.Dispose();
            }
        }

        // Sound that comes late (a stalled camera stream): the next frame goes just ahead of the play cursor,
        // not behind it, where it would be heard almost a whole buffer later.
        [Fact]
        public void LateFrameIsPlayedAtOnce()
        {
            AudioDirectRenderer renderer = AudioDirectRenderer.GetInstance(window);
            try
            {
                byte[] frame = new byte[320];
                renderer.Sound(8000, frame, frame.Length);
                var player = ((IDictionary<string, DirectSoundPlayer>)Field(renderer, "soundPlayers")).Values.Single();
                object soundBuffer = ((IDictionary)Field(player, "soundBuffers"))[(short)0];
                var buffer = (SharpDX.DirectSound.SecondarySoundBuffer)Field(soundBuffer, "buffer");
                int length = buffer.Capabilities.BufferBytes;

                Thread.Sleep(300);
                buffer.GetCurrentPosition(out int play, out int write);
                renderer.Sound(8000, frame, frame.Length);

                int start = (int)Field(soundBuffer, "bufferWritePosition") - frame.Length;
                Assert.InRange((start - play + length) % length, 0, length / 8);
            }
            finally
            {
                renderer.Dispose();
            }
        }

        // The archive player's sound of a further stream (Peldatro.FilePlayerEx FramePresenter passes the frame's StreamId)
        // plays at the volume set on the renderer.
        [Fact]
        public void NewStreamPlaysAtVolumeSet()
        {
            AudioDirectRenderer renderer = AudioDirectRenderer.GetInstance(window);
            try
            {
                renderer.Volume = -1000;
                byte[] frame = new byte[320];
                renderer.Sound(8000, frame, frame.Length, streamId: 2);
                renderer.Sound(8000, frame, frame.Length, streamId: 2);

                var player = ((IDictionary<string, DirectSoundPlayer>)Field(renderer, "soundPlayers")).Values.Single();
                object soundBuffer = ((IDictionary)Field(player, "soundBuffers"))[(short)2];
                Assert.Equal(-1000, soundBuffer.GetType().GetProperty("Volume").GetValue(soundBuffer));
            }
            finally
            {
                renderer.Dispose();
            }
        }

        // Needs an X display (xvfb-run). Closing the archive window (Peldatro.FilePlayerEx FramePresenter resets the renderer as
        // its form closes) moves the sound back to the main window, and leaves it there when it was already
        // there; the renderer is not disposed with the archive window.
        [Fact]
        public void ClosingArchiveWindowKeepsSoundOfMainWindow()
        {
            using (var main = new Form())
            using (var archive = new Form())
            using (var secondArchive = new Form())
            {
                main.Show();
                archive.Show();
                secondArchive.Show();
                AudioDirectRenderer renderer = AudioDirectRenderer.GetInstance(main.Handle);
                try
                {
                    FormClosingEventHandler reset = (s, e) => renderer.ResetPlayWnd(((Form)s).Handle);
                    archive.FormClosing += reset;
                    secondArchive.FormClosing += reset;

                    renderer.SetPlayWnd(archive.Handle);
                    renderer.SetPlayWnd(main.Handle);
                    archive.Close();
                    Assert.Equal(main.Handle, (IntPtr)Field(renderer, "hWnd"));

                    renderer.SetPlayWnd(secondArchive.Handle);
                    secondArchive.Close();
                    Assert.False(renderer.IsDisposed);
                    Assert.Equal(main.Handle, (IntPtr)Field(renderer, "hWnd"));
                }
                finally
                {
                    renderer.Dispose();
                }
            }
        }

        // Talk to an intercom: a failing consumer of the captured sound does not stop the capture.
        [Fact]
        public void CapturerGoesOnWhenConsumerFails()
        {
            int count = 0;
            var capturer = new DirectSoundCapturer(1, 8000, 800, 4);
            capturer.ProcessCapturedBuffer += (s, data) =>
            {
                Interlocked.Increment(ref count);
                throw new InvalidOperationException("consumer failed");
            };
            try
            {
                Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref count) >= 3, 5000), count + " buffers");
            }
            finally
            {
                capturer.Dispose();
            }
        }

        // Talk ended as soon as it began (Peldatro.Camera DirectSoundFrameProvider disposed right after it was made):
        // the capture still stops and releases its buffer.
        [Fact]
        public void CapturerDisposedAtOnceStopsAndReleasesBuffer()
        {
            var capturer = new DirectSoundCapturer(1, 8000, 800, 4);
            capturer.Dispose();
            Assert.True(SpinWait.SpinUntil(() => Field(capturer, "captureBuffer") == null, 5000), "capture not stopped");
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
