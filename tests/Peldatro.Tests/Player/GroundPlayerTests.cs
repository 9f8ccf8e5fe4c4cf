using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.Player;
using Peldatro.Tests.FFmpeg;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.Player
{
    public class GroundPlayerTests
    {
        // Live view (Peldatro.SVSeries/Peldatro.BSSeries/Peldatro.NSeries/Peldatro.BSeries cameras): the camera's H.264 frames played into a GroundPlayer are
        // decoded on its thread, and a snapshot gives the picture at the stream's resolution.
        [Fact]
        public void GroundPlayer_PlayedH264Frames_GiveSnapshotAtStreamResolution()
        {
            var streamInfo = new StreamInfo(new VideoResolution(320, 240)) { VideoFormat = StreamFormat.H264 };
            var player = new GroundPlayer(new ConString { ip = "127.0.0.1" }, streamInfo, false);
            try
            {
                player.Start();
                foreach (var (data, isKey) in FFmpegWrapperTests.EncodeTestStream())
                    player.PlayFrame(new StreamFrame(data, data.Length, isKey ? FrameType.VideoI : FrameType.VideoP, DateTime.Now) { VideoFormat = StreamFormat.H264 });

                Bitmap picture = null;
                for (int i = 0; i < 50 && picture == null; i++)
                {
                    Thread.Sleep(100);
                    picture = player.GetPicture(true);
                }
                Assert.NotNull(picture);
                using (picture)
                    Assert.Equal(new Size(320, 240), picture.Size);
            }
            finally
            {
                player.Dispose();
            }
        }

        // A stream whose resolution is not known yet: the player refuses it with its init exception.
        [Fact]
        public void GroundPlayer_UnknownResolution_ThrowsInitException()
        {
            Assert.Throws<VideoPlayerInitException>(() => new GroundPlayer(new ConString { ip = "127.0.0.1" }, new StreamInfo(null) { VideoFormat = StreamFormat.H264 }, false));
        }

        // Ctrl+T on an intercom: the audio thread takes a frame only under the queue's lock, so the drop path
        // (ClearIncomingQueues) emptying the queue while the thread waits for that lock publishes no error.
        [Fact]
        public void GroundPlayer_AudioQueueEmptiedWhileTheAudioThreadWaits_PublishesNoError()
        {
            var streamInfo = new StreamInfo(new VideoResolution(320, 240)) { VideoFormat = StreamFormat.H264, AudioFormat = StreamFormat.PCMA, AudioSamplesPerSec = 8000 };
            var player = new GroundPlayer(new ConString { ip = "127.0.0.1" }, streamInfo, true);
            var published = new StringWriter();
            var listener = new TextWriterTraceListener(published);
            Trace.Listeners.Add(listener);
            try
            {
                player.Start();
                var queue = (Queue<CoreFrame>)typeof(GroundPlayer).GetField("incomingAudioQueue", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
                var semaphore = (Semaphore)typeof(GroundPlayer).GetField("incomingAudioSemaphore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(player);
                lock (queue)
                {
                    // a frame comes in and wakes the audio thread, which waits for the queue ...
                    queue.Enqueue(new CoreFrame());
                    semaphore.Release();
                    Thread.Sleep(500);
                    // ... while the drop path empties it
                    queue.Clear();
                }
                Thread.Sleep(500);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                player.Dispose();
            }
            Assert.DoesNotContain(typeof(AudioFramePlayException).FullName, published.ToString());
        }
    }
}
