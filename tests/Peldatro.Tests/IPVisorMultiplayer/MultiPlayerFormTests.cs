using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.IPVisorMultiplayer;
using Peldatro.RecordStorage;
using Peldatro.Tests.CameraDevice;
using VideoSource;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.Tests.IPVisorMultiplayer
{
    // Needs an X display (xvfb-run): the players draw into panels of the form; and Firebird embedded for the
    // program's settings (libfbembed.so on LD_LIBRARY_PATH).
    public class MultiPlayerFormTests : IDisposable
    {
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 7, 8, 9);
        private readonly string dir = Path.Combine(Path.GetTempPath(), "multiplayer-" + Guid.NewGuid().ToString("N"));
        private string Root => Path.Combine(dir, "Records");

        public MultiPlayerFormTests()
        {
            AppEnv.SettingsPath = dir;
            Directory.CreateDirectory(Root);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>
        /// A recording of 20 H.264 frames, 100 ms apart (Debian's ffmpeg tool), where and as Peldatro.Camera's
        /// Recorder names it: Records\date\ip(port)_device\channel+1_name-CAMn\MD_HH-mm-ss.avi.
        /// </summary>
        private string Record(string ip, uint channel, DateTime start)
        {
            string file = Path.Combine(Root, start.ToString("yyyy-MM-dd"), ip + "(80)_Door",
                (channel + 1) + "_Entrance-CAM" + (channel + 1), "MD_" + start.ToString("HH-mm-ss") + ".avi");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            Process.Start(new ProcessStartInfo("ffmpeg", "-nostdin -loglevel error -f lavfi -i testsrc=size=320x240:rate=10 -frames:v 20 " +
                "-c:v libx264 -tune zerolatency -pix_fmt yuv420p \"" + file + "\"") { UseShellExecute = false }).WaitForExit();
            File.SetLastWriteTime(file, start.AddSeconds(2));
            return file;
        }

        /// <summary>
        /// Closes the player as its Exit button does and lets the players that the pool disposes
        /// in the background finish on the UI thread before the next test opens players.
        /// </summary>
        private static void Close(Form form)
        {
            form.Close();
            for (int i = 0; i < 40; i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
        }

        private static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        private static T Find<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        // RenveBex opens the multi-player with the cameras picked for playback; Load finds their recordings in the
        // record folders of the program's settings and plays them side by side, one player each, on one clock.
        [Fact]
        public void MultiPlayer_PlaysCamerasRecordingsFromRecordFoldersSideBySide()
        {
            Record("127.0.0.1", 0, Start);
            Record("127.0.0.1", 1, Start);
            // The record folders as the player's settings dialog stores them in the program's settings.
            var settings = new RecordStorageSettings { FileRegistrationType = FileRegistrationType.LowRegister };
            settings.DirectoriesSettings.Rows.Add(Root, "", "", "", 0u);
            settings.WriteSettings();

            var cameras = new List<IAMCamera>
            {
                new TestDevice("127.0.0.1", 0, new byte[] { 0, 1, 2, 3, 4, 5 }, "Door"),
                new TestDevice("127.0.0.1", 1, new byte[] { 0, 1, 2, 3, 4, 5 }, "Door"),
            };
            using (var form = new MultiPlayerForm(cameras))
            {
                form.Show();
                Find<DateTimePicker>(form, "dtpFrom").Value = Start.AddMinutes(-1);
                Find<DateTimePicker>(form, "dtpTo").Value = Start.AddMinutes(1);
                Find<Button>(form, "btnLoad").PerformClick();

                Control.ControlCollection cells = Find<TableLayoutPanel>(form, "tlpPlayers").Controls;
                Assert.Equal(cameras.Select(c => c.ChannelName).ToArray(), cells.Cast<Control>().Select(c => c.Controls.OfType<Label>().Single().Text).ToArray());
                Label time = Find<Label>(form, "lblCurrentTime");
                Assert.Equal(Start.ToString("yyyy-MM-dd HH:mm:ss"), time.Text);

                Find<Button>(form, "btnPlay").PerformClick();
                WaitFor(() => time.Text == Start.AddSeconds(1).ToString("yyyy-MM-dd HH:mm:ss"));
                Close(form);
            }
        }
    }
}
