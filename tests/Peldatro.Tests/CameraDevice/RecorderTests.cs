/*
 * Writes frames through TestDevice's Dravinia recorder and reads them back with the library's
 * frame stream. It checks the folder layout the recorder builds for a camera, the stream formats
 * and counts, and each frame's type, time and bytes. A second test checks that the Dravinia
 * container refuses an optional audio stream, both when the stream is created and when a frame is
 * written to it. Each test instance writes under its own temporary folder, which Dispose removes
 * together with the camera.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.Dravinia.FrameStreamDRAVINIA;
using Peldatro.RecordFileStreamBase;
using Xunit;

namespace Peldatro.Tests.CameraDevice
{
    public class RecorderTests : IDisposable
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 8, 9);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "camrec-" + Guid.NewGuid().ToString("N"));
        private readonly TestDevice camera = new TestDevice("192.168.1.10", 0, new byte[] { 0, 0x11, 0x22, 0x33, 0x44, 0x55 }, "Door:1");

        public void Dispose()
        {
            camera.Dispose();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private static byte[] Payload(int seed, int length)
        {
            // Each byte is seed * 17 + i truncated to a byte, so different seeds give different
            // payloads that can be reproduced.
            return Enumerable.Range(0, length).Select(i => (byte)(seed * 17 + i)).ToArray();
        }

        [Fact]
        public void RecordedFramesAreReadBackFromTheFileInTheCameraFolder()
        {
            // Three video frames and one audio frame, in time order; the audio frame sits between
            // the two P-frames.
            var frames = new[]
            {
                new StreamFrame(Payload(1, 120), 120, FrameType.VideoI, Start),
                new StreamFrame(Payload(2, 40), 40, FrameType.VideoP, Start.AddMilliseconds(40)),
                new StreamFrame(Payload(3, 160), 160, FrameType.Audio, Start.AddMilliseconds(50)),
                new StreamFrame(Payload(4, 44), 44, FrameType.VideoP, Start.AddMilliseconds(80)),
            };

            string fileName;
            using (IAMRecorder recorder = camera.GetRecorder())
            {
                WrittenFile file = recorder.OpenFile(dir, "MD", ContainerFormat.Dravinia, Start);
                foreach (StreamFrame frame in frames)
                    recorder.WriteFrame(file, frame);
                recorder.CloseFile(file);
                fileName = file.FullFileName;
            }

            // The path is the day folder, then the address with its port and the camera name with
            // the colon dropped, then the channel numbered from 1 (channel 0 gives 1 and CAM1),
            // then the prefix with Start's time.
            Assert.Equal(Path.Combine(dir, "2024-05-06", "192.168.1.10(80)_Door1", "1_Door1-CAM1", "MD_07-08-09.dravinia"), fileName);
            // GetBaseDirectory walks back from the file to the folder that was given to OpenFile.
            Assert.Equal(dir, Recorder.GetBaseDirectory(fileName));
            using (FrameStream stream = FrameStreamFactory.CreateFrameStream(fileName, Start, CultureInfo.InvariantCulture))
            {
                Assert.IsType<FrameStreamDRAVINIA>(stream);
                stream.Open();
                Assert.Equal(StreamFormat.H264, stream.VideoFormat);
                Assert.Equal(StreamFormat.PCMU, stream.AudioFormat);
                // The counts match the written frames: three video and one audio.
                Assert.Equal(3, stream.VideoFramesTotalCount);
                Assert.Equal(1, stream.AudioFramesTotalCount);

                var read = new List<(FrameType type, DateTime time, byte[] data)>();
                // One RawFrame is refilled on every pass, so the first Length bytes of each frame
                // are copied out before the next read.
                using (RawFrame frame = stream.GetFrameBlank())
                    for (bool ok = stream.GetFirstFrame(frame, FrameType.Unknown); ok; ok = stream.GetNextFrame(frame, FrameType.Unknown))
                        read.Add((frame.Type, frame.FrameTime, frame.Content.Take(frame.Length).ToArray()));

                // Frames come back in the order they were written, with the audio frame still
                // between the video frames.
                Assert.Equal(frames.Select(f => f.Type), read.Select(f => f.type));
                Assert.Equal(frames.Select(f => f.FrameTime), read.Select(f => f.time));
                Assert.Equal(frames.Select(f => f.Content), read.Select(f => f.data));
            }
        }

        [Fact]
        public void OptionalAudioStreamIsRefusedOutsideAvi()
        {
            using (IAMRecorder recorder = camera.GetRecorder())
            {
                WrittenFile file = recorder.OpenFile(dir, "", ContainerFormat.Dravinia, Start);
                try
                {
                    // Creating the stream wraps the container's refusal in
                    // OptionalAudioStreamCreatingException; writing a frame wraps the same refusal
                    // in VideoFileWriteException.
                    var create = Assert.Throws<OptionalAudioStreamCreatingException>(() =>
                        ((Recorder)recorder).CreateOptionalAudioStream(file, StreamFormat.PCMU, 8000, 8));
                    Assert.IsType<UnsuppotedOptionalAudioStreamException>(create.InnerException);
                    var write = Assert.Throws<VideoFileWriteException>(() => recorder.WriteOptionalAudioFrame(file, 0, new byte[160]));
                    Assert.IsType<UnsuppotedOptionalAudioStreamException>(write.InnerException);
                }
                finally
                {
                    // The file is closed even when one of the assertions above fails.
                    recorder.CloseFile(file);
                }
            }
        }
    }
}
