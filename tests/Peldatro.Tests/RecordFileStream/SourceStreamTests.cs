/*
 * Checks the archive playback side of the recorder. Recorded AVI files are registered in a
 * DataTable and read back by time through SourceStream. MP4 sample and key frame tables are built
 * from a hand-made stbl box, and the FLV, M3U, FFmpeg and snapshot frame streams each get a case.
 * Each test gets a fresh temporary directory from the constructor, which Dispose deletes with its
 * contents; Record writes a file there and adds its row to the archive table that LoadFileList
 * reads. The M3U tests serve HTTP from a loopback TcpListener on a background task.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.SharpAviExtension;
using Peldatro.SharpAviExtension.FrameStreamAVI;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.RecordFileStream
{
    public class SourceStreamTests : IDisposable
    {
        /// <summary>
        /// Recording start of the first file; later files and the expected frame times are offsets
        /// from it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 8, 0);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "srcstream-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Archive registration in the form LoadFileList takes: folder, file name, opening time and
        /// closing time per row.
        /// </summary>
        private readonly DataTable archive = new DataTable();

        public SourceStreamTests()
        {
            Directory.CreateDirectory(dir);
            archive.Columns.Add("destination", typeof(string));
            archive.Columns.Add("filename", typeof(string));
            archive.Columns.Add("timetag", typeof(DateTime));
            archive.Columns.Add("close_timetag", typeof(DateTime));
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Frame bytes differ per seed in length (90 + seed) and content (seed*13 + i, wrapped to a
        /// byte), so a frame read from the wrong place does not match.
        /// </summary>
        private static byte[] Payload(int seed)
        {
            return Enumerable.Range(0, 90 + seed).Select(i => (byte)(seed * 13 + i)).ToArray();
        }

        /// <summary>Records six 25 fps H.264 frames as the recorder does (a key frame every third) and registers the file.</summary>
        private List<byte[]> Record(string name, DateTime begin, int seed)
        {
            // Uses seeds seed to seed+5. Frame i is timed 40*i ms after begin, so key frames 0 and
            // 3 fall at 0 and 120 ms.
            var frames = Enumerable.Range(seed, 6).Select(Payload).ToList();
            using (var writer = new AviFileWriter(Path.Combine(dir, name)))
            {
                writer.AddVideoStream(320, 240, Formats.FOURCC_H264, 25);
                for (int i = 0; i < frames.Count; i++)
                    writer.WriteVideoFrame(frames[i], frames[i].Length, 0, i % 3 == 0, 0, begin.AddMilliseconds(40 * i));
                writer.CloseFile();
            }
            // The closing time is the last frame's time, 200 ms after begin.
            archive.Rows.Add(dir, name, begin, begin.AddMilliseconds(200));
            return frames;
        }

        /// <summary>
        /// Keeps only the valid prefix of the frame buffer, whose length is Length.
        /// </summary>
        private static (DateTime, byte[]) Take(RawFrame frame)
        {
            return (frame.FrameTime, frame.Content.Take(frame.Length).ToArray());
        }

        /// <summary>
        /// Writes each int as four big-endian bytes, the way MP4 box fields are stored.
        /// </summary>
        private static byte[] Be(params int[] values)
        {
            return values.SelectMany(v => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }).ToArray();
        }

        /// <summary>
        /// An MP4 box: a 32-bit size that counts its own 8-byte header, the 4-character type, then
        /// the content.
        /// </summary>
        private static byte[] Box(string id, byte[] content)
        {
            return Be(8 + content.Length).Concat(System.Text.Encoding.ASCII.GetBytes(id)).Concat(content).ToArray();
        }

        /// <summary>An MP4 sample table of nine samples (sizes 10..90) in three chunks of three, at 1000, 2000 and 3000; samples 1 and 7 are key frames.</summary>
        private MP4StblAtom SampleTable()
        {
            // Each table starts with a zero version/flags word. stts holds one run of 9 samples of
            // duration 1, stsc one run from chunk 1 with 3 samples per chunk, stsz the per-sample
            // sizes 10 to 90, stco the chunk offsets 1000, 2000 and 3000, and stss the key samples
            // 1 and 7.
            byte[] stbl = Box("stbl", Box("stts", Be(0, 1, 9, 1)).Concat(Box("stsc", Be(0, 1, 1, 3, 1)))
                .Concat(Box("stsz", Be(new[] { 0, 0, 9 }.Concat(Enumerable.Range(1, 9).Select(i => 10 * i)).ToArray())))
                .Concat(Box("stco", Be(0, 3, 1000, 2000, 3000))).Concat(Box("stss", Be(0, 2, 1, 7))).ToArray());
            string file = Path.Combine(dir, "stbl.mp4");
            File.WriteAllBytes(file, stbl);
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                return (MP4StblAtom)MP4Atom.Parse(stream);
        }

        [Fact]
        public void Mp4FrameTable_SampleOpeningALaterChunkOfARunStartsAtThatChunk()
        {
            var frames = SampleTable().FrameTableLoad(1000, FrameType.Unknown);

            // One stsc run covers all three chunks, yet each chunk starts at its own offset. Chunk
            // 2 begins at 2000, not at 1030+30=1060, and then adds sizes 40 and 50.
            Assert.Equal(new long[] { 1000, 1010, 1030, 2000, 2040, 2090, 3000, 3070, 3150 }, frames.Select(f => f.position));
        }

        [Fact]
        public void Mp4KeyFrameTable_KeyFrameInThirdChunkOfOneRunIsFoundAtThatChunk()
        {
            var keys = SampleTable().KeyFrameTableLoad(1000);

            // Sample 1 sits at 1000. Sample 7 is the first sample of chunk 3, so it sits at 3000.
            Assert.Equal(new long[] { 1000, 3000 }, keys.Select(k => k.position));
        }

        [Fact]
        public void Mp4UserDataBox_ParsedFromAFileIsWrittenBackAsRead()
        {
            byte[] udta = Box("udta", Box("meta", Be(0, 7)));
            string file = Path.Combine(dir, "udta.mp4");
            File.WriteAllBytes(file, udta);
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read))
                Assert.Equal(udta, MP4Atom.Parse(stream).ToByteArray());
        }

        [Fact]
        public void FlvFrame_AvcFrameFilledFromAnOffsetConvertsTheBytesAtThatOffset()
        {
            byte[] nal = { 0, 0, 0, 1, 0x41, 0x9A, 0x22, 0x33 };
            byte[] buffer = new byte[] { 0, 0, 0, 1, 0x65, 0x88 }.Concat(nal).ToArray();
            using (var whole = new FLVFrame())
            using (var atOffset = new FLVFrame())
            {
                // The reference frame converts the NAL unit from offset 0. The second frame takes
                // the same eight bytes from offset 6 of buffer, after an unrelated leading unit,
                // and must come out equal.
                whole.Fill(0, 0, FrameType.VideoP, StreamFormat.AVC, 0, 0, nal, Start);
                atOffset.Fill(0, 0, FrameType.VideoP, StreamFormat.AVC, 0, 0, buffer, Start, 6, nal.Length);
                Assert.Equal(whole.Content.Take(whole.Length), atOffset.Content.Take(atOffset.Length));
            }
        }

        [Fact]
        public void M3uPlaylist_ServerClosingBeforeTheAnnouncedLengthEndsTheDownload()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream net = client.GetStream())
                {
                    // Reads the request without parsing it, promises 1000 bytes, sends only a few,
                    // then closes the connection on leaving the using statements.
                    net.Read(new byte[4096], 0, 4096);
                    byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 1000\r\n\r\n#EXTM3U\n");
                    net.Write(answer, 0, answer.Length);
                }
            });
            using (var stream = new FrameStreamM3U("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/list.m3u8"))
                Assert.True(Task.Run(() => stream.Refresh()).Wait(10000));
            listener.Stop();
        }

        [Fact]
        public void M3uPlaylist_ChunkedAnswerIsStoredAndItsSegmentIsLoaded()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string server = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            var paths = new BlockingCollection<string>();
            Task.Run(() =>
            {
                // Serves two requests, the playlist and then the segment, each on its own
                // connection, and records the path of each.
                for (int i = 0; i < 2; i++)
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (NetworkStream net = client.GetStream())
                    {
                        byte[] request = new byte[4096];
                        paths.Add(Encoding.ASCII.GetString(request, 0, net.Read(request, 0, request.Length)).Split(' ')[1]);
                        string body = "#EXTM3U\n#EXTINF:2,\n" + server + "/seg.ts\n";
                        // The body is sent as one chunk whose size is written in hex, followed by
                        // the zero-size closing chunk.
                        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\nTransfer-Encoding: chunked\r\n\r\n"
                            + body.Length.ToString("x") + "\r\n" + body + "\r\n0\r\n\r\n");
                        net.Write(answer, 0, answer.Length);
                    }
            });
            using (var stream = new FrameStreamM3U(server + "/list.m3u8"))
            {
                stream.Refresh();
                // The first request is for the playlist. A second request seen within 10 s shows
                // that the segment listed in the chunked body was fetched.
                Assert.Equal("/list.m3u8", paths.Take());
                Assert.True(paths.TryTake(out string segment, 10000));
                Assert.Equal("/seg.ts", segment);
            }
            listener.Stop();
        }

        /// <summary>Ten 25 fps frames, a key frame every third, in an MP4 file whose stream ticks are 1 ms.</summary>
        [Fact]
        public void FFmpegStream_KeyFrameNearTimeIsFoundInStreamTicks()
        {
            string file = Path.Combine(dir, "07-08-00.mp4");
            // Ten frames at 25 fps with a key frame every third frame (-g 3) give key frames at 0,
            // 120, 240 and 360 ms. A track timescale of 1000 makes one stream tick a millisecond.
            Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -loglevel error -f lavfi -i testsrc=size=320x240:rate=25 -frames:v 10 -c:v mpeg4 -g 3 -video_track_timescale 1000 " + file)
                { UseShellExecute = false }).WaitForExit();

            using (var stream = new FrameStreamFFmpeg(file, Start))
            {
                stream.Open();
                // The key frame at or before 190 ms is the one at 120 ms, reported as 120 ticks.
                Assert.Equal(120, stream.GetNearIntraPosition(Start.AddMilliseconds(190), PositionSeekType.Previous));
            }
        }

        [Fact]
        public void ArchivePlayback_ReadsRecordedFilesInTimeOrderAcrossFiles()
        {
            DateTime second = Start.AddMinutes(1);
            // Expected frames across both files, with the second file's times counted from its own
            // start a minute later.
            var expected = Record("07-08-00.avi", Start, 0).Select((f, i) => (Start.AddMilliseconds(40 * i), f))
                .Concat(Record("07-09-00.avi", second, 10).Select((f, i) => (second.AddMilliseconds(40 * i), f))).ToList();
            var changes = new List<string>();

            using (var source = new SourceStream())
            {
                // Records each file switch as previous>next file name.
                source.ChangeFrameStream += (s, e) => changes.Add(Path.GetFileName(e.PreviousFileName) + ">" + Path.GetFileName(e.NextFileName));
                source.LoadFileList(archive);

                var read = new List<(DateTime, byte[])>();
                // Starts at the key frame at Start, then reads video frames until GetNextFrame
                // returns null at the end of the archive.
                for (RawFrame frame = source.GetNearIntraFrame(Start); frame != null; frame = source.GetNextFrame(FrameType.Video))
                    read.Add(Take(frame));

                Assert.IsType<FrameStreamAVI>(source.GetFrameStream(Path.Combine(dir, "07-08-00.avi")));
                Assert.Equal(expected.Select(f => f.Item1), read.Select(f => f.Item1));
                Assert.Equal(expected.Select(f => f.Item2), read.Select(f => f.Item2));
                // Exactly one switch is expected, from the first file to the second.
                Assert.Equal(new[] { "07-08-00.avi>07-09-00.avi" }, changes);
            }
        }

        [Fact]
        public void GetNearIntraFrame_SeeksToKeyFrameAtOrBeforeTimeInFileHoldingIt()
        {
            Record("07-08-00.avi", Start, 0);
            var frames = Record("07-09-00.avi", Start.AddMinutes(1), 10);

            using (var source = new SourceStream())
            {
                source.LoadFileList(archive);
                // 190 ms into the second file lies between its key frames at 0 and 120 ms, so the
                // frame at 120 ms (frames[3]) is chosen.
                RawFrame frame = source.GetNearIntraFrame(Start.AddMinutes(1).AddMilliseconds(190));

                Assert.Equal(FrameType.VideoI, frame.Type);
                Assert.Equal(Start.AddMinutes(1).AddMilliseconds(120), frame.FrameTime);
                Assert.Equal(frames[3], Take(frame).Item2);
                Assert.Equal(Path.Combine(dir, "07-09-00.avi"), source.FileFullName);
            }
        }

        [Fact]
        public void GetFullFileNameOnTime_FindsTheFileStillBeingRecorded()
        {
            var files = new RecordFileList();
            files.Fill(new[]
            {
                new RecordFileInfo("07-08-00.avi", Start, Start.AddMinutes(1)),
                new RecordFileInfo("07-09-00.avi", Start.AddMinutes(1), DateTime.MinValue),
            });

            // DateTime.MinValue marks the second file as still open. Three minutes after Start
            // lies past every closed file, so only the open file can hold that time, and its
            // registration time is its opening time.
            string name = files.GetFullFileNameOnTime(Start.AddMinutes(3), PositionSeekType.KeyFrame, out DateTime registrationTime);

            Assert.Equal("07-09-00.avi", name);
            Assert.Equal(Start.AddMinutes(1), registrationTime);
        }

        [Fact]
        public void GetNearIntraFrame_DamagedFileIsReportedOnceThenSkipped()
        {
            // Bytes that are not an AVI file, registered like a recording.
            File.WriteAllBytes(Path.Combine(dir, "07-08-00.avi"), Enumerable.Repeat((byte)0x5A, 4096).ToArray());
            archive.Rows.Add(dir, "07-08-00.avi", Start, Start.AddMilliseconds(200));
            var frames = Record("07-09-00.avi", Start.AddMinutes(1), 10);

            using (var source = new SourceStream())
            {
                source.LoadFileList(archive);
                // The first search fails on the damaged file and reports it. The repeated search
                // skips that file and gives the second file's first key frame.
                Assert.Throws<NearIntraFrameFindException>(() => source.GetNearIntraFrame(Start));

                RawFrame frame = source.GetNearIntraFrame(Start);
                Assert.Equal(Start.AddMinutes(1), frame.FrameTime);
                Assert.Equal(frames[0], Take(frame).Item2);
            }
        }

        // A snapshot copied over a frame that already holds another snapshot shows the copied picture,
        // as a preview reads it through Frame_Ptr.
        [Fact]
        public void SnapshotFrame_CopiedOverAFilledFrameShowsTheCopiedPicture()
        {
            string camera = Path.Combine(dir, "2024-05-06", "127.0.0.1(80)_door", "door-CAM1");
            Directory.CreateDirectory(camera);
            var names = new List<string>();
            foreach (var (name, color) in new[] { ("07-08-00.png", Color.Red), ("07-08-01.png", Color.Blue) })
                using (var picture = new Bitmap(16, 8, PixelFormat.Format24bppRgb))
                {
                    using (Graphics g = Graphics.FromImage(picture))
                        g.Clear(color);
                    names.Add(Path.Combine(camera, name));
                    picture.Save(names.Last(), ImageFormat.Png);
                }

            // Two frame blanks from the stream: red receives the first picture and blue the
            // second.
            using (var stream = new FrameStreamSnapshot(names))
            using (var red = (BmpFrame)stream.GetFrameBlank())
            using (var blue = (BmpFrame)stream.GetFrameBlank())
            {
                stream.Open();
                Assert.True(stream.GetFirstFrame(red, FrameType.Video));
                Assert.True(stream.GetNextFrame(blue, FrameType.Video));
                // Blue already holds picture data, so the copy must overwrite a filled frame.
                Assert.NotEqual(IntPtr.Zero, blue.Frame_Ptr);

                red.CopyTo(blue);

                // Wraps the frame's own memory as a bitmap using its stride and pixel format, the
                // way a preview reads it. Pixel (3,3) lies inside the 16x8 picture.
                using (var shown = new Bitmap(blue.Resolution.Width, blue.Resolution.Height, blue.Stride, blue.NetPixelFormat, blue.Frame_Ptr))
                    Assert.Equal(Color.Red.ToArgb(), shown.GetPixel(3, 3).ToArgb());
            }
        }
    }
}
