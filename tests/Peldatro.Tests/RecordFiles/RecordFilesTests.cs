/*
 * Round-trip tests for the record file formats: each test writes a record through AviFileWriter,
 * AviFileManager or DraviniaFileWriter, then opens it with FrameStreamAVI or FrameStreamDRAVINIA
 * and compares formats, sizes, frame types, times and payload bytes. Several tests edit the
 * written bytes before reading: an extra header chunk, a cleared head end, a cut-off frame index.
 * Those edits check that readers cope with unusual or unfinished files. Payload gives each frame
 * distinct bytes so a mixed-up or truncated frame shows, and ReadAll collects one frame type
 * through the first/next reading loop. The remaining tests cover reader selection by file
 * extension and the frame counts of TimeStampStatistic.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using Peldatro.AVIWrapper;
using Peldatro.Dravinia;
using Peldatro.Dravinia.FrameStreamDRAVINIA;
using Peldatro.RecordFileStreamBase;
using Peldatro.SharpAviExtension;
using Peldatro.SharpAviExtension.FrameStreamAVI;
using Xunit;
using Base = Peldatro.RecordFileStreamBase;

namespace Peldatro.Tests.RecordFiles
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own empty temporary
    /// folder, created in the constructor and removed in Dispose.
    /// </summary>
    public class RecordFilesTests : IDisposable
    {
        /// <summary>
        /// Base time for every written frame; the readers are opened with the same value, so
        /// expected frame times are Start plus a known offset.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 8, 9);
        /// <summary>
        /// A fresh GUID in the folder name keeps parallel tests and earlier leftover runs from
        /// sharing files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "recfiles-" + Guid.NewGuid().ToString("N"));

        public RecordFilesTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Recursive delete removes every file the test wrote; a reader still holding a file
            // open would make this throw.
            Directory.Delete(dir, true);
        }

        private static byte[] Payload(int seed, int length)
        {
            // Each byte is seed * 31 + i * 7 + 1, truncated to a byte. For example, seed 2 and i =
            // 3 give 62 + 21 + 1 = 84. Different seeds shift the whole sequence, so two frames of
            // equal length still differ.
            return Enumerable.Range(0, length).Select(i => (byte)(seed * 31 + i * 7 + 1)).ToArray();
        }

        private static WaveFormatEx MuLaw8k()
        {
            // Mono 8 kHz mu-law at one byte per sample gives 8000 bytes per second. So a 640-byte
            // chunk lasts 80 ms and a 160-byte chunk lasts 20 ms, which is how the tests line
            // sound up with 40 ms pictures.
            return new WaveFormatEx(StreamFormat.PCMU) { nChannels = 1, nSamplesPerSec = 8000, wBitsPerSample = 8, nBlockAlign = 1, nAvgBytesPerSec = 8000 };
        }

        /// <summary>Reads every frame of one type: (type, time, content).</summary>
        private static List<(FrameType type, DateTime time, byte[] data)> ReadAll(FrameStream stream, FrameType type)
        {
            var result = new List<(FrameType, DateTime, byte[])>();
            // One frame object is reused for the whole loop and disposed at the end.
            using (RawFrame frame = stream.GetFrameBlank())
            {
                // GetFirstFrame restarts at the beginning for the given type, so ReadAll can be
                // called again on the same open stream for another type.
                for (bool ok = stream.GetFirstFrame(frame, type); ok; ok = stream.GetNextFrame(frame, type))
                {
                    // Content can be longer than the frame, so only Length bytes are taken;
                    // ToArray copies them before the reused frame is overwritten.
                    result.Add((frame.Type, frame.FrameTime, frame.Content.Take(frame.Length).ToArray()));
                }
            }
            return result;
        }

        /// <summary>
        /// Writes six H.264 pictures and three mu-law chunks, then checks that the AVI reader
        /// returns formats, key-frame flags, times and bytes unchanged.
        /// </summary>
        [Fact]
        public void AviFileWriter_FramesReadBackThroughFrameStreamAVI()
        {
            string file = Path.Combine(dir, "cam.avi");
            var video = Enumerable.Range(0, 6).Select(i => Payload(i, 101 + i * 10)).ToList();
            var audio = Enumerable.Range(0, 3).Select(i => Payload(50 + i, 640)).ToList(); // 80 ms each, as long as the video
            using (var writer = new AviFileWriter(file))
            {
                writer.AddVideoStream(320, 240, Formats.FOURCC_H264, 25);
                Assert.Equal(0, writer.AddAudioStream(MuLaw8k()));
                for (int i = 0; i < video.Count; i++)
                {
                    // i % 3 == 0 marks frames 0 and 3 as key frames, which is why VideoI appears
                    // at those two positions in the expected types.
                    Assert.True(writer.WriteVideoFrame(video[i], video[i].Length, 0, i % 3 == 0, 0, Start.AddMilliseconds(40 * i)));
                    // Sound is written on even frames only (0, 2, 4), at 0, 80 and 160 ms, each
                    // chunk covering the two pictures it starts with.
                    if (i % 2 == 0)
                        Assert.True(writer.WriteAudioFrame(audio[i / 2], audio[i / 2].Length, 0, 0, 0, Start.AddMilliseconds(40 * i)));
                }
                // The file must be larger than the raw payload sum, since headers and chunk
                // framing come on top.
                Assert.True(writer.CurrentFileSize > video.Sum(v => v.Length) + audio.Sum(a => a.Length));
                writer.CloseFile();
                // Frame 5 was stamped at 5 × 40 = 200 ms after Start.
                Assert.Equal(Start.AddMilliseconds(200), writer.LastVideoFrameTime);
            }

            using (var stream = new FrameStreamAVI(file, Start))
            {
                stream.Open();
                Assert.Equal(StreamFormat.H264, stream.VideoFormat);
                Assert.Equal(StreamFormat.PCMU, stream.AudioFormat);
                Assert.Equal(new VideoResolution(320, 240), stream.Resolution);
                Assert.Equal(25, stream.VideoFrameRate);

                var frames = ReadAll(stream, FrameType.Video);
                Assert.Equal(video, frames.Select(f => f.data));
                Assert.Equal(new[] { FrameType.VideoI, FrameType.VideoP, FrameType.VideoP, FrameType.VideoI, FrameType.VideoP, FrameType.VideoP }, frames.Select(f => f.type).ToArray());
                // At 25 fps the reader's times step by 1000 / 25 = 40 ms from Start: 0, 40, …, 200
                // ms.
                Assert.Equal(Enumerable.Range(0, 6).Select(i => Start.AddMilliseconds(40 * i)), frames.Select(f => f.time));
                Assert.Equal(audio, ReadAll(stream, FrameType.Audio).Select(f => f.data));
            }
        }

        // A call's A-law track comes with the sample size the device stream reports (0 bits); its header still gives
        // G.711's 8 bits and one-byte blocks, so any player reads the track's own length (here 1 s).
        [Fact]
        public void AviFileWriter_ALawWithoutSampleSize_HeaderGivesG711Values()
        {
            string file = Path.Combine(dir, "call.avi");
            var alaw = new Peldatro.CameraStream.AudioVideoStreamParameters { audioFormatTag = AudioFormatTag.WAVE_FORMAT_ALAW, audioChannels = 1, audioSamplesPerSec = 8000, audioBitrate = 64000 };
            using (var writer = new AviFileWriter(file))
            {
                writer.AddVideoStream(320, 240, Formats.FOURCC_H264, 25);
                // WaveFormat is built from the parameters above, where no bits per sample are set.
                writer.AddAudioStream(alaw.WaveFormat);
                writer.WriteVideoFrame(Payload(0, 100), 100, 0, true, 0, Start);
                // 50 chunks of 160 bytes each make 8000 bytes of A-law, one second at 8000 bytes
                // per second.
                for (int i = 0; i < 50; i++)
                    writer.WriteAudioFrame(Payload(i, 160), 160, 0, 0, 0, Start.AddMilliseconds(20 * i));
                writer.CloseFile();
            }
            byte[] avi = File.ReadAllBytes(file);
            // In an AVI stream header (strh) the fccType is the first field, so this index is the
            // start of the audio strh data.
            int strh = System.Text.Encoding.ASCII.GetString(avi).IndexOf("auds");    // the audio stream header's fccType
            // The + 8 skips the strf id and its size field, landing on the WAVEFORMATEX.
            int strf = System.Text.Encoding.ASCII.GetString(avi).IndexOf("strf", strh) + 8;
            // The strh fields dwScale, dwRate and dwLength sit at offsets 20, 24 and 32 of the
            // header data.
            int scale = BitConverter.ToInt32(avi, strh + 20), rate = BitConverter.ToInt32(avi, strh + 24), length = BitConverter.ToInt32(avi, strh + 32);
            // Checks dwSampleSize (strh + 44), then nBlockAlign and wBitsPerSample (WAVEFORMATEX
            // offsets 12 and 14), expected as 1, 1 and 8.
            Assert.Equal(new[] { 1, 1, 8 }, new int[] { BitConverter.ToInt32(avi, strh + 44), BitConverter.ToInt16(avi, strf + 12), BitConverter.ToInt16(avi, strf + 14) });
            // Length × scale / rate converts the header's sample count to seconds: 8000 one-byte
            // samples at 8000 per second give 1.0.
            Assert.Equal(1.0, (double)length * scale / rate);
        }

        /// <summary>
        /// Builds an MJPEG + PCM file with the lower-level AviFileManager and checks that
        /// FrameStreamAVI reads it.
        /// </summary>
        [Fact]
        public void AviFileManager_FileReadBackThroughFrameStreamAVI()
        {
            string file = Path.Combine(dir, "export.avi");
            var video = Enumerable.Range(0, 3).Select(i => Payload(i, 64 + i)).ToList();
            var manager = new AviFileManager(file, false);
            AudioStream audio = manager.AddAudioStream(8000, 16, 1, 0);
            // 16 × 8 × 4 is the byte size of a 16 × 8 picture at 32 bits per pixel. The 10 matches
            // the read-back timing: the third frame lands at 200 ms, 100 ms per frame.
            VideoStream videoStream = manager.AddVideoStream(false, 10, 16 * 8 * 4, 16, 8, PixelFormat.Format32bppArgb, Formats.FOURCC_MJPG, -1);
            foreach (byte[] v in video)
            {
                // AddFrame takes a raw pointer, so the array is pinned and freed in finally so the
                // GC can move it again even if AddFrame throws.
                GCHandle pin = GCHandle.Alloc(v, GCHandleType.Pinned);
                try { videoStream.AddFrame(pin.AddrOfPinnedObject(), v.Length, true); }
                finally { pin.Free(); }
                // Each picture is paired with 1600 zero bytes of sound.
                audio.AddFrame(new byte[1600], 1600);
            }
            // Three chunks make 4800 bytes, counted as 2400 samples, so two bytes per sample.
            Assert.Equal(2400, audio.CountSamples);
            manager.Close();

            using (var stream = new FrameStreamAVI(file, Start))
            {
                stream.Open();
                Assert.Equal(StreamFormat.MJPEG, stream.VideoFormat);
                Assert.Equal(StreamFormat.PCM, stream.AudioFormat);
                Assert.Equal(new VideoResolution(16, 8), stream.Resolution);
                var frames = ReadAll(stream, FrameType.Video);
                Assert.Equal(video, frames.Select(f => f.data));
                Assert.Equal(Start.AddMilliseconds(200), frames.Last().time);
                // The three sound chunks come back as three audio frames.
                Assert.Equal(3, ReadAll(stream, FrameType.Audio).Count);
            }
        }

        /// <summary>
        /// Checks a Dravinia record with video, sound and subtitles: counts, mixed frame order, and
        /// which frames carry subtitle data.
        /// </summary>
        [Fact]
        public void DraviniaFileWriter_FramesAndSubtitlesReadBackThroughFrameStreamDRAVINIA()
        {
            string file = Path.Combine(dir, "cam.dravinia");
            var video = Enumerable.Range(0, 4).Select(i => Payload(i, 90 + i)).ToList();
            byte[] sound = Payload(9, 160);
            using (var writer = new DraviniaFileWriter(file))
            {
                writer.AddVideoStream(640, 480, Formats.FOURCC_H264, 25);
                writer.AddAudioStream(MuLaw8k());
                writer.AddSubtitleStream();
                Assert.Equal(StreamFormat.PCMU, writer.GetAudioStreamFormat().wFormatTag.ToStreamFormat());
                // The subtitle is written before any picture; the read-back check finds it on the
                // first video frame.
                writer.WriteSubtitle(new object[] { "gate 1" });
                for (int i = 0; i < video.Count; i++)
                    writer.WriteVideoFrame(video[i], video[i].Length, 0, i == 0, 0, Start.AddMilliseconds(40 * i));
                writer.WriteSubtitle(new object[] { new Version(1, 2) });
                // The sound is written last but stamped at 50 ms, between the 40 ms and 80 ms
                // pictures.
                writer.WriteAudioFrame(sound, sound.Length, 0, 0, 0, Start.AddMilliseconds(50));
                writer.CloseFile();
            }

            using (var stream = new FrameStreamDRAVINIA(file, Start))
            {
                stream.Open();
                Assert.Equal(StreamFormat.H264, stream.VideoFormat);
                Assert.Equal(new VideoResolution(640, 480), stream.Resolution);
                Assert.Equal(4, stream.VideoFramesTotalCount);
                Assert.Equal(1, stream.AudioFramesTotalCount);

                // FrameType.Unknown as filter returns frames of every type.
                var frames = ReadAll(stream, FrameType.Unknown);
                // The sound comes back between video[1] and video[2], so reading follows the time
                // stamps, not the order of the write calls.
                Assert.Equal(new[] { video[0], video[1], sound, video[2], video[3] }, frames.Select(f => f.data));
                Assert.Equal(new[] { FrameType.VideoI, FrameType.VideoP, FrameType.Audio, FrameType.VideoP, FrameType.VideoP }, frames.Select(f => f.type).ToArray());
                // The last picture was stamped at 3 × 40 = 120 ms.
                Assert.Equal(Start.AddMilliseconds(120), frames.Last().time);

                using (RawFrame frame = stream.GetFrameBlank())
                {
                    Assert.True(stream.GetFirstFrame(frame, FrameType.Video));
                    Assert.Equal(new object[] { "gate 1" }, frame.TitleData);
                    // A title of a type the writers do not store is not read back.
                    Assert.True(stream.GetFirstFrame(frame, FrameType.Audio));
                    Assert.Null(frame.TitleData);
                }
            }
        }

        // A camera's sound and pictures come on two threads, each handing the writer a pointer to its frame.
        [Fact]
        public void DraviniaFileWriter_SoundAndPicturesFromTwoThreads_EachFrameReadsBackWhole()
        {
            string file = Path.Combine(dir, "threads.dravinia");
            byte[] sound = Payload(9, 160), picture = Payload(3, 900);
            using (var writer = new DraviniaFileWriter(file))
            {
                writer.AddVideoStream(640, 480, Formats.FOURCC_H264, 25);
                writer.AddAudioStream(MuLaw8k());
                // Uses the pointer overloads of the write methods; each call hands over the same
                // pinned buffer.
                Action<byte[], bool> write = (data, isAudio) =>
                {
                    GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
                    // 2000 writes per thread give the two threads time to overlap inside the
                    // writer.
                    for (int i = 0; i < 2000; i++)
                    {
                        if (isAudio)
                            writer.WriteAudioFrame(handle.AddrOfPinnedObject(), data.Length, 0, 0, Start.AddMilliseconds(20 * i));
                        else
                            writer.WriteVideoFrame(handle.AddrOfPinnedObject(), data.Length, i == 0, 0, Start.AddMilliseconds(40 * i));
                    }
                    // The buffer stays pinned until all 2000 writes are done, since the writer
                    // receives only its address.
                    handle.Free();
                };
                // Both threads must finish before CloseFile; a write arriving after the close
                // would not be in the file.
                System.Threading.Tasks.Task.WaitAll(
                    System.Threading.Tasks.Task.Run(() => write(sound, true)),
                    System.Threading.Tasks.Task.Run(() => write(picture, false)));
                writer.CloseFile();
            }

            using (var stream = new FrameStreamDRAVINIA(file, Start))
            {
                stream.Open();
                var frames = ReadAll(stream, FrameType.Unknown);
                // 2000 sound frames plus 2000 pictures.
                Assert.Equal(4000, frames.Count);
                // Each frame must equal one whole buffer, so no frame may carry bytes mixed from
                // the other thread.
                Assert.All(frames, f => Assert.Equal(f.type == FrameType.Audio ? sound : picture, f.data));
            }
        }

        // One group of pictures (I P P P) with the sound written last: the finished head gives the group's size, and
        // the sound is found.
        [Fact]
        public void DraviniaFile_OnlyGroupGivesTheGopSize_SoundWrittenLastIsFound()
        {
            string file = Path.Combine(dir, "last.dravinia");
            byte[] sound = Payload(9, 160);
            using (var writer = new DraviniaFileWriter(file))
            {
                writer.AddVideoStream(640, 480, Formats.FOURCC_H264, 25);
                writer.AddAudioStream(MuLaw8k());
                for (int i = 0; i < 4; i++)
                    writer.WriteVideoFrame(Payload(i, 90), 90, 0, i == 0, 0, Start.AddMilliseconds(40 * i));
                writer.WriteAudioFrame(sound, sound.Length, 0, 0, 0, Start.AddMilliseconds(130));
                writer.CloseFile();
            }
            // The end part of the head is stored straight after the beginning part, so the field's
            // file offset is the size of the first struct plus the field's offset within the
            // second.
            int gopGroupSize = Marshal.SizeOf(typeof(DRAVINIA_FILE_HEAD_STORE_BEG)) + (int)Marshal.OffsetOf(typeof(DRAVINIA_FILE_HEAD_STORE_END), "gopGroupSize");
            Assert.Equal(4, BitConverter.ToInt32(File.ReadAllBytes(file), gopGroupSize));

            using (var stream = new FrameStreamDRAVINIA(file, Start))
            using (RawFrame frame = stream.GetFrameBlank())
            {
                stream.Open();
                // The sound stamped at 130 ms, after all pictures, must still be found as the
                // first audio frame.
                Assert.True(stream.GetFirstFrame(frame, FrameType.Audio));
                Assert.Equal(sound, frame.Content.Take(frame.Length));
            }
        }

        // A record still being written (no end of head, no frame index yet) whose frames carry subtitles: its length
        // and group size come from scanning the frames.
        [Fact]
        public void DraviniaFile_StillBeingWrittenWithSubtitles_GivesLengthAndGopSize()
        {
            string file = Path.Combine(dir, "open.dravinia");
            using (var writer = new DraviniaFileWriter(file))
            {
                writer.AddVideoStream(640, 480, Formats.FOURCC_H264, 25);
                writer.AddSubtitleStream();
                writer.WriteSubtitle(new object[] { "gate 1" });
                for (int i = 0; i < 4; i++)
                    writer.WriteVideoFrame(Payload(i, 90), 90, 0, i == 0, 0, Start.AddMilliseconds(40 * i));
                writer.CloseFile();
            }
            byte[] data = File.ReadAllBytes(file);
            // The end part of the head begins right after the beginning part.
            int endHead = Marshal.SizeOf(typeof(DRAVINIA_FILE_HEAD_STORE_BEG));
            // The index position is read before the head end is cleared, because clearing zeroes
            // this field too.
            long frameIndex = BitConverter.ToInt64(data, endHead + (int)Marshal.OffsetOf(typeof(DRAVINIA_FILE_HEAD_STORE_END), "frame_index_position"));
            Array.Clear(data, endHead, Marshal.SizeOf(typeof(DRAVINIA_FILE_HEAD_STORE_END)));
            // Cutting the file at the index position drops the frame index and everything after
            // it, leaving only the head and frames, as in a file still being written.
            File.WriteAllBytes(file, data.Take((int)frameIndex).ToArray());

            using (var stream = new FrameStreamDRAVINIA(file, Start))
            {
                stream.Open();
                // Four pictures 40 ms apart span 0 to 120 ms; the reader has to find this by
                // scanning frames, since the head end is zeroed.
                Assert.Equal(120, stream.Duration);
                Assert.Equal(4, stream.GopGroupSize);
            }
        }

        /// <summary>
        /// Checks the exceptions the Dravinia writer raises for a second audio stream and for
        /// frames sent to streams it does not have.
        /// </summary>
        [Fact]
        public void DraviniaFileWriter_RejectsSecondAudioStreamAndUnknownStreams()
        {
            using (var writer = new DraviniaFileWriter(Path.Combine(dir, "bad.dravinia")))
            {
                writer.AddAudioStream(MuLaw8k());
                // The outer exception type is checked together with its inner cause.
                var second = Assert.Throws<AddAudioStreamException>(() => writer.AddAudioStream(MuLaw8k()));
                Assert.IsType<CheckAudioStreamIdException>(second.InnerException);
                // No video stream was added, so the video write fails with a video-stream check as
                // inner cause.
                var video = Assert.Throws<Base.WriteVideoFrameException>(() => writer.WriteVideoFrame(new byte[4], 4, 0, true, 0, Start));
                Assert.IsType<Base.CheckVideoStreamException>(video.InnerException);
                Assert.Throws<Base.WriteAudioFrameException>(() => writer.WriteAudioFrame(new byte[4], 4, 0, 1, 0, Start));
            }
        }

        // Playback (Peldatro.FilePlayerEx/Peldatro.FilePlayer): the sound is played to its end, then the user goes back to the first picture; the sound
        // must start again from there.
        [Fact]
        public void FrameStreamAVI_AudioPlayedToEnd_GoingBackToFirstPictureResumesAudio()
        {
            string file = Path.Combine(dir, "back.avi");
            var audio = Enumerable.Range(0, 3).Select(i => Payload(70 + i, 640)).ToList();
            using (var writer = new AviFileWriter(file))
            {
                writer.AddVideoStream(320, 240, Formats.FOURCC_H264, 25);
                writer.AddAudioStream(MuLaw8k());
                for (int i = 0; i < 6; i++)
                {
                    writer.WriteVideoFrame(Payload(i, 90), 90, 0, i == 0, 0, Start.AddMilliseconds(40 * i));
                    if (i % 2 == 0)
                        writer.WriteAudioFrame(audio[i / 2], audio[i / 2].Length, 0, 0, 0, Start.AddMilliseconds(40 * i));
                }
                writer.CloseFile();
            }

            using (var stream = new FrameStreamAVI(file, Start))
            using (RawFrame frame = stream.GetFrameBlank())
            {
                stream.Open();
                Assert.True(stream.GetFirstFrame(frame, FrameType.Video));
                // StreamPosition is kept so the reader can jump back to this exact picture.
                long firstPicture = frame.StreamPosition;
                // Reading all sound leaves the audio side of the stream at its end.
                Assert.Equal(audio, ReadAll(stream, FrameType.Audio).Select(f => f.data));

                // Jumping to the first picture must also move the audio side back, or the next
                // read finds nothing.
                Assert.True(stream.GetFrame(firstPicture, frame));
                Assert.True(stream.GetNextFrame(frame, FrameType.Audio), "no sound after going back");
                // The sound after the first picture is the first chunk, written together with
                // frame 0.
                Assert.Equal(audio[0], frame.Content.Take(frame.Length));
            }
        }

        // A header chunk of odd size is followed by a pad byte (RIFF); the headers after it must still be read.
        [Fact]
        public void FrameStreamAVI_OddSizedChunkInHeaderList_FileStillOpens()
        {
            string file = Path.Combine(dir, "odd.avi");
            var video = Enumerable.Range(0, 3).Select(i => Payload(i, 80 + i)).ToList();
            using (var writer = new AviFileWriter(file))
            {
                writer.AddVideoStream(320, 240, Formats.FOURCC_H264, 25);
                for (int i = 0; i < video.Count; i++)
                    writer.WriteVideoFrame(video[i], video[i].Length, 0, i == 0, 0, Start.AddMilliseconds(40 * i));
                writer.CloseFile();
            }
            byte[] avi = File.ReadAllBytes(file);
            // The + 4 moves past the "hdrl" list type to where its first child chunk starts.
            int hdrl = System.Text.Encoding.ASCII.GetString(avi).IndexOf("hdrl") + 4;
            // A JUNK chunk declaring 3 data bytes is followed by one pad byte, so it takes 12
            // bytes in all; a reader must skip 3 + 1 bytes to reach the next chunk.
            byte[] junk = { (byte)'J', (byte)'U', (byte)'N', (byte)'K', 3, 0, 0, 0, 1, 2, 3, 0 };
            byte[] patched = avi.Take(hdrl).Concat(junk).Concat(avi.Skip(hdrl)).ToArray();
            // The RIFF size at offset 4 grows by the 12 inserted bytes.
            BitConverter.GetBytes(BitConverter.ToInt32(patched, 4) + junk.Length).CopyTo(patched, 4);
            // The hdrl LIST size sits 8 bytes before the list type, so it is grown by the same 12
            // bytes.
            BitConverter.GetBytes(BitConverter.ToInt32(patched, hdrl - 8) + junk.Length).CopyTo(patched, hdrl - 8);
            File.WriteAllBytes(file, patched);

            using (var stream = new FrameStreamAVI(file, Start))
            {
                stream.Open();
                Assert.Equal(new VideoResolution(320, 240), stream.Resolution);
                Assert.Equal(video, ReadAll(stream, FrameType.Video).Select(f => f.data));
            }
        }

        [Fact]
        public void FrameStreamFactory_PicksReaderPlugInByExtension()
        {
            string avi = Path.Combine(dir, "a.avi");
            string dravinia = Path.Combine(dir, "d.dravinia");
            // The files are empty, so the reader type returned here follows only from the file
            // name.
            File.WriteAllBytes(avi, new byte[0]);
            File.WriteAllBytes(dravinia, new byte[0]);

            using (FrameStream aviStream = FrameStreamFactory.CreateFrameStream(avi, Start, CultureInfo.InvariantCulture))
            using (FrameStream draviniaStream = FrameStreamFactory.CreateFrameStream(dravinia, Start, CultureInfo.InvariantCulture))
            {
                Assert.IsType<FrameStreamAVI>(aviStream);
                Assert.IsType<FrameStreamDRAVINIA>(draviniaStream);
            }
            // An extension with no reader gives null; this file was never created.
            Assert.Null(FrameStreamFactory.CreateFrameStream(Path.Combine(dir, "x.mkv"), Start, CultureInfo.InvariantCulture));
        }

        // A record copied from a drive that stores names in capitals.
        [Fact]
        public void FrameStreamFactory_OpensARecordWhoseExtensionIsUpperCase()
        {
            string avi = Path.Combine(dir, "A.AVI");
            File.WriteAllBytes(avi, new byte[0]);

            using (FrameStream aviStream = FrameStreamFactory.CreateFrameStream(avi, Start, CultureInfo.InvariantCulture))
                Assert.IsType<FrameStreamAVI>(aviStream);
        }

        // A camera that sends one frame twice with the same time stamp (as the recorder sets the statistic up for
        // 25 fps); a second of frames after it is still written as a second at the fixed frame rate.
        [Fact]
        public void TimeStampStatistic_ARepeatedTimeStampKeepsTheFrameCountsOfTheFollowingSecond()
        {
            // Set up as the recorder does for a 25 fps camera.
            var statistic = new Peldatro.RecordFileStreamBase.TimeStampStatistic.TimeStampStatistic(25, 5, false, 25);
            statistic.GetCountFrames(1000, null);
            // The same time stamp is passed twice, as from a camera repeating a frame.
            statistic.GetCountFrames(1000, null);

            long frames = 0;
            // 1040 to 2000 ms in 40 ms steps makes 25 calls, covering the second after the repeat.
            for (uint timeStamp = 1040; timeStamp <= 2000; timeStamp += 40)
                frames += statistic.GetCountFrames(timeStamp, null);

            // The summed counts must stay within 45 to 55; a repeated stamp that skewed the
            // statistic would push the sum outside this range.
            Assert.InRange(frames, 45, 55);
        }
    }
}
