/*
 * Tests ReusableFrameBuffer and its frame pools. AddFrame stores copies taken from a
 * ReusableFramePoolCollection, recorders register a pre-alarm window with AddPredbuferSizes, drain
 * through GetNextFrameForRecorder until null, and are released with RecorderIsStoped. The tests
 * cover where a pre-buffer starts, when a handed-out frame returns to the pool, overflow under
 * MaxFrameCount, how the pool picks a frame size, and the stream assignment of optional-source
 * frames. One test writes a real file through a TestDevice recorder and reads it back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.Tests.CameraDevice;
using Peldatro.VideoCamRecord;
using Peldatro.VideoCamRecord.FrameBuffer;
using Peldatro.VideoCamRecord.ReusableFramePool;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.VideoCamRecord
{
    public class ReusableFrameBufferTests : IDisposable
    {
        /// <summary>
        /// Fixed base time: frame times are given as offsets from it, so expected positions can be
        /// computed.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 8, 0);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "prebuf-" + Guid.NewGuid().ToString("N"));
        private readonly TestDevice camera = new TestDevice("192.168.1.20", 0, new byte[] { 0, 0x11, 0x22, 0x33, 0x44, 0x66 }, "Gate:1");

        public void Dispose()
        {
            camera.Dispose();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private static byte[] Payload(int seed, int length)
        {
            // Gives deterministic bytes per seed, so a frame's content can be rebuilt and
            // compared. For example, seed 3 at i = 0 gives 93.
            return Enumerable.Range(0, length).Select(i => (byte)(seed * 31 + i)).ToArray();
        }

        private static ReusableFrameBuffer NewBuffer(object sourceId)
        {
            return new ReusableFrameBuffer(sourceId, new ReusableFramePoolCollection(new FrameFactory()));
        }

        private static StreamFrame Frame(FrameType type, double seconds, int seed = 1, int length = 32)
        {
            return new StreamFrame(Payload(seed, length), length, type, Start.AddSeconds(seconds));
        }

        /// <summary>
        /// Takes frames for one recorder until the buffer returns null, which gives everything the
        /// recorder would receive at that moment.
        /// </summary>
        private static List<BaseFrame> Drain(ISourceFrameBuffer buffer, object recorderId)
        {
            var frames = new List<BaseFrame>();
            for (BaseFrame frame = buffer.GetNextFrameForRecorder(recorderId); frame != null; frame = buffer.GetNextFrameForRecorder(recorderId))
                frames.Add(frame);
            return frames;
        }

        [Fact]
        public void AlarmRecordingStartsWithThePreAlarmFramesFromAKeyFrame()
        {
            // As the intercom's recorder context does: the camera's recorder is the buffer's source and
            // recorder, the buffer takes every frame, and on the alarm a file is opened and drained.
            var written = new List<(FrameType type, DateTime time, byte[] data)>();
            string fileName;
            using (IAMRecorder recorder = camera.GetRecorder())
            {
                IFrameBuffer buffer = new ReusableFrameBuffer(recorder, new ReusableFramePoolCollection(new FrameFactory()));
                buffer.AddPredbuferSizes(recorder, TimeSpan.FromSeconds(2));

                // The camera hands out one frame object again and again, so the buffer must copy.
                var cameraFrame = new StreamFrame(new byte[0], 0, FrameType.VideoI, Start);
                // Frame i lies at i × 50 ms. Odd i are audio, even i video, and every i divisible
                // by 20 is a key frame, so key frames fall at 0 s, 1 s, 2 s and so on. Key frames
                // carry 300 bytes, the others 40 to 46.
                Action<int> send = i =>
                {
                    cameraFrame.Type = i % 2 == 1 ? FrameType.Audio : i % 20 == 0 ? FrameType.VideoI : FrameType.VideoP;
                    cameraFrame.FrameTime = Start.AddMilliseconds(i * 50);
                    cameraFrame.Content = Payload(i, cameraFrame.Type == FrameType.VideoI ? 300 : 40 + i % 7);
                    cameraFrame.Length = cameraFrame.Content.Length;
                    // The next call overwrites cameraFrame, so a frame the buffer kept without
                    // copying would show a later payload in the file. The checks at the end
                    // compare every payload.
                    buffer.AddFrame(cameraFrame);
                };
                // 6 s before the alarm: a key frame each second, audio between the video frames.
                for (int i = 0; i < 120; i++)
                    send(i);

                // The file opens at the 6 s mark, just after frame 119 at 5.95 s.
                WrittenFile file = recorder.OpenFile(dir, "AL", ContainerFormat.Dravinia, Start.AddSeconds(6));
                // The pre-buffer goes into the file first. After that each new frame is written as
                // soon as it is added, so nothing is left in the buffer at the end.
                foreach (BaseFrame frame in Drain(buffer, recorder))
                    recorder.WriteFrame(file, frame);
                for (int i = 120; i < 140; i++)
                {
                    send(i);
                    recorder.WriteFrame(file, buffer.GetNextFrameForRecorder(recorder));
                }
                Assert.Null(buffer.GetNextFrameForRecorder(recorder));
                buffer.RecorderIsStoped(recorder);
                recorder.CloseFile(file);
                fileName = file.FullFileName;
            }

            using (FrameStream stream = FrameStreamFactory.CreateFrameStream(fileName, Start, CultureInfo.InvariantCulture))
            {
                stream.Open();
                using (RawFrame frame = stream.GetFrameBlank())
                    for (bool ok = stream.GetFirstFrame(frame, FrameType.Unknown); ok; ok = stream.GetNextFrame(frame, FrameType.Unknown))
                        written.Add((frame.Type, frame.FrameTime, frame.Content.Take(frame.Length).ToArray()));
            }

            // The newest frame before the alarm is at 5.95 s: the last key frame at least 2 s older is
            // the one at 3 s, so the file holds 3 s .. 6.95 s, every frame in order and intact (the
            // reader gives times from the date it is opened with, so they are compared as offsets).
            int first = 60;
            // first = 60 is the key frame at 3 s (60 × 50 ms), so the 80 frames 60 through 139 are
            // expected.
            Assert.Equal(140 - first, written.Count);
            Assert.Equal(FrameType.VideoI, written[0].type);
            for (int k = 0; k < written.Count; k++)
            {
                int i = first + k;
                // Offsets from the first frame grow by 50 ms per frame; for example, k = 20 gives
                // 1 s.
                Assert.Equal(TimeSpan.FromMilliseconds(k * 50), written[k].time - written[0].time);
                Assert.Equal(i % 2 == 1 ? FrameType.Audio : i % 20 == 0 ? FrameType.VideoI : FrameType.VideoP, written[k].type);
                Assert.Equal(Payload(i, written[k].type == FrameType.VideoI ? 300 : 40 + i % 7), written[k].data);
            }
        }

        [Fact]
        public void WithoutAKeyFrameOldEnoughThePreBufferStartsAtTheFirstKeyFrame()
        {
            var recorderId = new object();
            ReusableFrameBuffer buffer = NewBuffer("cam");
            // The newest frame is at 1.0 s, so no key frame is 5 s old. The expected start is the
            // key frame at 0.5 s, which drops the P frame and the audio before it.
            buffer.AddPredbuferSizes(recorderId, TimeSpan.FromSeconds(5));

            buffer.AddFrame(Frame(FrameType.VideoP, 0.0));
            buffer.AddFrame(Frame(FrameType.Audio, 0.1));
            buffer.AddFrame(Frame(FrameType.VideoI, 0.5));
            buffer.AddFrame(Frame(FrameType.VideoP, 1.0));

            // Nothing before the first key frame can start a record; no key frame is 5 s old yet.
            List<BaseFrame> frames = Drain(buffer, recorderId);
            Assert.Equal(new[] { FrameType.VideoI, FrameType.VideoP }, frames.Select(f => f.Type).ToArray());
        }

        [Fact]
        public void StreamWithoutKeyFramesKeepsOnlyThePreBufferLength()
        {
            var recorderId = new object();
            ReusableFrameBuffer buffer = NewBuffer("cam");
            buffer.AddPredbuferSizes(recorderId, TimeSpan.FromSeconds(1));

            for (int i = 0; i <= 30; i++)
                buffer.AddFrame(Frame(FrameType.Audio, i * 0.1));

            // There is no key frame to start from, so only frames within 1 s of the newest (3.0 s)
            // remain: 2.0 s to 3.0 s in 0.1 s steps, 11 frames.
            List<BaseFrame> frames = Drain(buffer, recorderId);
            Assert.Equal(Start.AddSeconds(2), frames.First().FrameTime);
            Assert.Equal(Start.AddSeconds(3), frames.Last().FrameTime);
            Assert.Equal(11, frames.Count);
        }

        [Fact]
        public void FrameHandedToTheRecorderReturnsToThePoolOnTheNextRequestAndIsReused()
        {
            var recorderId = new object();
            ReusableFrameBuffer buffer = NewBuffer("cam");
            // With a zero window, frames are kept only until this recorder takes them.
            buffer.AddPredbuferSizes(recorderId, TimeSpan.Zero);
            var removed = new List<BaseFrame>();
            var added = new List<BaseFrame>();
            buffer.FrameRemoved += (s, e) => removed.Add(e.OldFrame);
            buffer.FrameAdded += (s, e) => added.Add(e.Frame);

            StreamFrame source = Frame(FrameType.VideoI, 0, seed: 3);
            buffer.AddFrame(source);
            BaseFrame first = buffer.GetNextFrameForRecorder(recorderId);
            // The recorder gets a pooled copy, not the object passed to AddFrame.
            Assert.NotSame(source, first);
            Assert.Equal(source.Content, first.Content.Take(first.Length));

            // While the recorder may still be writing it, the frame stays out of the pool.
            buffer.AddFrame(Frame(FrameType.VideoI, 1, seed: 4));
            Assert.Empty(removed);
            Assert.NotSame(first, added[1]);

            // Asking for the next frame is what releases the previous one: first goes back to the
            // pool now and raises FrameRemoved once.
            BaseFrame second = buffer.GetNextFrameForRecorder(recorderId);
            Assert.Same(first, Assert.Single(removed));

            buffer.AddFrame(Frame(FrameType.VideoI, 2, seed: 5));
            // The next AddFrame reuses first's object, filled with the seed 5 payload.
            Assert.Same(first, added[2]);
            Assert.Equal(Payload(5, 32), added[2].Content.Take(added[2].Length));
            Assert.NotSame(second, added[2]);
        }

        [Fact]
        public void RecorderThatFallsBehindLosesNewFramesWithAnErrorWhileAPreBufferJustSlides()
        {
            var reading = new object();
            var waiting = new object();
            ReusableFrameBuffer buffer = NewBuffer("cam 7");
            // There is room for three frames in all, shared by both recorders.
            buffer.MaxFrameCount = 3;
            buffer.AddPredbuferSizes(reading, TimeSpan.Zero);
            buffer.AddPredbuferSizes(waiting, TimeSpan.FromSeconds(60));
            // Only this recorder asks before any frame arrives. The other is left as a pre-buffer
            // that has not started reading.
            Assert.Null(buffer.GetNextFrameForRecorder(reading));

            for (int i = 0; i < 3; i++)
                buffer.AddFrame(Frame(FrameType.Audio, i));
            // The fourth frame does not fit while the reading recorder still has frames 0 to 2
            // untaken. AddFrame throws AddFrameToBufferException wrapping
            // OutOfFrameBufferException.
            var error = Assert.Throws<AddFrameToBufferException>(() => buffer.AddFrame(Frame(FrameType.Audio, 3)));
            Assert.IsType<OutOfFrameBufferException>(error.InnerException);

            // The reading recorder keeps 0, 1 and 2 and misses frame 3. The waiting pre-buffer has
            // slid to 1, 2 and 3, dropping its oldest frame.
            Assert.Equal(new[] { 0.0, 1, 2 }, Drain(buffer, reading).Select(f => (f.FrameTime - Start).TotalSeconds));
            Assert.Equal(new[] { 1.0, 2, 3 }, Drain(buffer, waiting).Select(f => (f.FrameTime - Start).TotalSeconds));
        }

        [Fact]
        public void FramesAStoppedRecorderDidNotTakeBecomeThePreBufferOfTheNextRecording()
        {
            var recorderId = new object();
            ReusableFrameBuffer buffer = NewBuffer("cam");
            buffer.AddPredbuferSizes(recorderId, TimeSpan.FromSeconds(1));
            Assert.Null(buffer.GetNextFrameForRecorder(recorderId));

            buffer.AddFrame(Frame(FrameType.VideoI, 0));
            buffer.AddFrame(Frame(FrameType.VideoP, 1));
            buffer.AddFrame(Frame(FrameType.VideoI, 2));
            buffer.AddFrame(Frame(FrameType.VideoP, 2.5));
            buffer.AddFrame(Frame(FrameType.VideoI, 3));
            buffer.AddFrame(Frame(FrameType.VideoP, 3.5));
            // Because the recorder asked before frames arrived, it is handed the very first frame
            // at 0 s, not a pre-buffer start.
            Assert.Equal(Start, buffer.GetNextFrameForRecorder(recorderId).FrameTime);

            // The untaken frames are cut back to the 1 s window anchored on a key frame. The
            // newest frame is at 3.5 s, and the last key frame at least 1 s older is at 2 s, so 2,
            // 2.5, 3 and 3.5 remain.
            buffer.RecorderIsStoped(recorderId);

            Assert.False(buffer.FrameBufferIsEmpty());
            Assert.Equal(new[] { 2.0, 2.5, 3, 3.5 }, Drain(buffer, recorderId).Select(f => (f.FrameTime - Start).TotalSeconds));
        }

        [Fact]
        public void UnregisteredRecorderIsRefused()
        {
            ReusableFrameBuffer buffer = NewBuffer("cam");
            buffer.AddPredbuferSizes("known", TimeSpan.FromSeconds(1));

            // A recorder never passed to AddPredbuferSizes gets an exception, not null.
            Assert.Throws<RecorderNotRegisteredInFrameBufferException>(() => buffer.GetNextFrameForRecorder("unknown"));
        }

        [Fact]
        public void VideoPoolHandsOutTheSmallestSpareFrameThatHoldsTheTarget()
        {
            var pool = new ReusableVideoFramePool(new FrameFactory(), 20);
            // Three spare frames of 100, 2000 and 500 bytes are taken, filled and handed back with
            // SetVacantFrame.
            var spare = new[] { 100, 2000, 500 }.Select(n =>
            {
                BaseFrame frame = pool.GetVacantFrame(Frame(FrameType.VideoP, 0, length: n));
                Frame(FrameType.VideoP, 0, length: n).CopyTo(frame);
                return frame;
            }).ToList();
            spare.ForEach(pool.SetVacantFrame);

            // For 400 bytes the 500-byte frame is the smallest that fits. The 100-byte frame is
            // too small, and the 2000-byte one is larger than needed.
            Assert.Same(spare[2], pool.GetVacantFrame(Frame(FrameType.VideoP, 1, length: 400)));
            // None of the rest holds 3000 bytes: the largest is grown rather than a small one.
            Assert.Same(spare[1], pool.GetVacantFrame(Frame(FrameType.VideoP, 1, length: 3000)));
        }

        [Fact]
        public void FramesOfTheOptionalSourceStayTheSecondAudioStreamThroughTheBuffer()
        {
            var optionalSource = new OptionalFrameSource();
            // Frames the optional source raises through DeviceManager's FrameRecived are fed into
            // the buffer like camera frames.
            using (var deviceManager = new DeviceManager(camera, "group", optionalSource))
            {
                var recorderId = new object();
                ReusableFrameBuffer buffer = NewBuffer(camera.conString.ip);
                buffer.AddPredbuferSizes(recorderId, TimeSpan.FromSeconds(10));
                deviceManager.FrameRecived += (s, e) => buffer.AddFrame(e.Frame);

                buffer.AddFrame(Frame(FrameType.VideoI, 0));
                optionalSource.SendFrame(Frame(FrameType.Audio, 0.1));
                buffer.AddFrame(Frame(FrameType.Audio, 0.2));

                // Frames come out in time order: the key frame at 0 s, then the optional source's
                // audio at 0.1 s as the second audio stream, then the directly added audio at 0.2
                // s as the first.
                Assert.Equal(new[] { FrameAssignment.VideoStream, FrameAssignment.SecondAudioStream, FrameAssignment.FirstAudioStream },
                    Drain(buffer, recorderId).Select(f => f.GetFrameAssignment()).ToArray());
            }
        }
    }
}
