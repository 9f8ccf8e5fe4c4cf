using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Peldatro.AudioVideoFormats;
using Peldatro.FilePlayerEx;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.SharpAviExtension.FrameStreamAVI;
using VideoSource;
using Xunit;

namespace Peldatro.Tests.FilePlayerEx
{
    // Needs an X display (xvfb-run): the controller draws into a panel of a form, as Peldatro.Intercom CallLogForm does.
    public class FramePresentControllerTests : IDisposable
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 8, 9);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "fileplayerex-" + Guid.NewGuid().ToString("N"));

        public FramePresentControllerTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>A call recording: 10 H.264 frames, 100 ms apart, made with Debian's ffmpeg tool.</summary>
        private string WriteRecording()
        {
            string file = Path.Combine(dir, "call.avi");
            Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -loglevel error -f lavfi -i testsrc=size=320x240:rate=10 -frames:v 10 " +
                "-c:v libx264 -tune zerolatency -pix_fmt yuv420p " + file) { UseShellExecute = false }).WaitForExit();
            return file;
        }

        [Fact]
        public void FramePresentController_StepsThroughRecordedFile()
        {
            string file = WriteRecording();
            var stream = new FrameStreamAVI(file, Start);
            stream.Open();
            // The file table of Peldatro.Intercom CallLogForm.GetRecordAsTable.
            var table = new DataTable();
            foreach (string column in new[] { "TIMETAG", "DESTINATION", "FILENAME", "FILESIZE", "DEVICEIP", "DEVICETYPE", "MOTIONDETECTION", "CLOSE_TIMETAG", "CHANNEL" })
                table.Columns.Add(column);
            table.Rows.Add(Start, dir, "call.avi", new FileInfo(file).Length, "127.0.0.1", "", 0, Start.AddSeconds(1), 0);

            var times = new List<DateTime>();
            using (var form = new Form())
            {
                var panel = new Panel();
                form.Controls.Add(panel);
                var controller = new FramePresentController(panel.Handle, 0);
                try
                {
                    controller.BeforeNextFramePresented += (s, e) => { lock (times) times.Add(e.Frame.FrameTime); };
                    controller.SourceStream = new SourceStream();
                    controller.SourceStream.LoadFileList(table, new List<FrameStream> { stream });
                    var interval = new TimeSpanBound(Start, Start.AddSeconds(1));
                    controller.SetPresentTime(interval.lowBound, interval, false);
                    controller.SetPresentTimeWithPaint(Start);   // the key frame at the start
                    for (int i = 0; i < 5; i++)
                        controller.PresentNext();
                    Assert.Equal(Start.AddMilliseconds(500), controller.PresentTime);
                    // The frames were decoded (FFmpeg): the last one is there to capture.
                    using (Bitmap picture = controller.GetPicture())
                        Assert.NotNull(picture);
                }
                finally
                {
                    controller.Dispose();
                }
            }
            Assert.Equal(Enumerable.Range(0, 6).Select(i => Start.AddMilliseconds(100 * i)), times);
        }

        // The export dialog over two recordings 20 s apart: a begin time typed into the gap moves back to where the
        // first one ends, and the preview's draw writes that time into the pickers on the UI thread, where their
        // handlers and the flag that mutes them live.
        [Fact]
        public void ExportBeginTypedIntoAGapIsWrittenToThePickersOnTheUIThread()
        {
            string file = WriteRecording(), late = Path.Combine(dir, "late.avi");
            File.Copy(file, late);
            var streams = new List<FrameStream> { new FrameStreamAVI(file, Start), new FrameStreamAVI(late, Start.AddSeconds(20)) };
            streams.ForEach(stream => stream.Open());
            var table = new DataTable();
            foreach (string column in new[] { "TIMETAG", "DESTINATION", "FILENAME", "FILESIZE", "DEVICEIP", "DEVICETYPE", "MOTIONDETECTION", "CLOSE_TIMETAG", "CHANNEL" })
                table.Columns.Add(column);
            table.Rows.Add(Start, dir, "call.avi", new FileInfo(file).Length, "127.0.0.1", "", 0, Start.AddSeconds(1), 0);
            table.Rows.Add(Start.AddSeconds(20), dir, "late.avi", new FileInfo(late).Length, "127.0.0.1", "", 0, Start.AddSeconds(21), 0);
            var source = new SourceStream();
            source.LoadFileList(table, streams);

            using (var form = new ExportForm(source, new TimeSpanBound(Start.AddSeconds(-1), Start.AddSeconds(21)), false))
            {
                form.Show();
                var picker = (DateTimePicker)form.Controls.Find("begTimePicker", true).Single();
                var threads = new List<int>();
                picker.ValueChanged += (s, e) => threads.Add(Thread.CurrentThread.ManagedThreadId);
                picker.Value = Start.AddSeconds(10);
                // The draw finds the time and paints its preview meanwhile; closing amid the paint would hang.
                var wait = Stopwatch.StartNew();
                while (wait.ElapsedMilliseconds < 3000)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                Assert.InRange(picker.Value, Start, Start.AddSeconds(2));
                Assert.All(threads, thread => Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread));
                form.Close();
            }
        }

        // The month grid's preview form fits each video into its MaximumSize: after a 16:9 video, a 4:3 one of the
        // aspect ratio of MaximumSize gets a video panel of all of it.
        [Fact]
        public void PresentFormFitsA4To3VideoAfterAWideOne()
        {
            using (var form = new FramePresentForm { MaximumSize = new Size(800, 600) })
            {
                form.Resolution = new VideoResolution(1920, 1080);
                form.Resolution = new VideoResolution(640, 480);
                Assert.Equal(new Size(800, 600), form.VideoPanel.Size);
            }
        }

        private static string Pixels(Bitmap picture)
        {
            var pixels = new System.Text.StringBuilder();
            for (int y = 0; y < picture.Height; y += 8)
                for (int x = 0; x < picture.Width; x += 8)
                    pixels.Append(picture.GetPixel(x, y).ToArgb()).Append(',');
            return pixels.ToString();
        }

        // A captured picture is the caller's: the next capture of a later frame leaves it as it was.
        [Fact]
        public void CapturedPictureStaysAsTakenAfterTheNextCapture()
        {
            string file = WriteRecording();
            var stream = new FrameStreamAVI(file, Start);
            stream.Open();
            var table = new DataTable();
            foreach (string column in new[] { "TIMETAG", "DESTINATION", "FILENAME", "FILESIZE", "DEVICEIP", "DEVICETYPE", "MOTIONDETECTION", "CLOSE_TIMETAG", "CHANNEL" })
                table.Columns.Add(column);
            table.Rows.Add(Start, dir, "call.avi", new FileInfo(file).Length, "127.0.0.1", "", 0, Start.AddSeconds(1), 0);

            using (var form = new Form())
            {
                var panel = new Panel();
                form.Controls.Add(panel);
                var controller = new FramePresentController(panel.Handle, 0);
                try
                {
                    controller.SourceStream = new SourceStream();
                    controller.SourceStream.LoadFileList(table, new List<FrameStream> { stream });
                    controller.SetPresentTime(Start, new TimeSpanBound(Start, Start.AddSeconds(1)), false);
                    controller.SetPresentTimeWithPaint(Start);
                    using (Bitmap first = controller.GetPicture())
                    {
                        string taken = Pixels(first);
                        for (int i = 0; i < 5; i++)
                            controller.PresentNext();
                        using (Bitmap second = controller.GetPicture())
                        {
                            Assert.NotEqual(taken, Pixels(second));
                            Assert.Equal(taken, Pixels(first));
                        }
                    }
                }
                finally
                {
                    controller.Dispose();
                }
            }
        }
    }
}
