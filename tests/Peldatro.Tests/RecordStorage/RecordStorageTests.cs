using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Peldatro.RecordStorage;
using VideoSource;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;
using Storage = Peldatro.RecordStorage.RecordStorage;

namespace Peldatro.Tests.RecordStorage
{
    public class RecordStorageTests : IDisposable
    {
        private const string Ip = "192.168.1.10";
        private readonly string dir = Path.Combine(Path.GetTempPath(), "recstorage-" + Guid.NewGuid().ToString("N"));
        private string Root => Path.Combine(dir, "Records");

        public RecordStorageTests()
        {
            AppEnv.SettingsPath = dir;
            Directory.CreateDirectory(Root);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        /// <summary>
        /// A recording as Peldatro.Camera Recorder.GetFileName names it (camera "Door", channel 0 "Entrance"),
        /// closed a minute after it started.
        /// </summary>
        private string Record(DateTime start, int size = 10, string deviceDir = Ip + "(80)_Door", string channelDir = "1_Entrance-CAM1")
        {
            string file = Path.Combine(Root, start.ToString("yyyy-MM-dd"), deviceDir, channelDir, "MD_" + start.ToString("HH-mm-ss") + ".avi");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new byte[size]);
            File.SetLastWriteTime(file, start.AddMinutes(1));
            return file;
        }

        private Storage CreateStorage(AutoCleanType cleanType = AutoCleanType.freeSpace, uint limit = 0)
        {
            var settings = new RecordStorageSettings { FileRegistrationType = FileRegistrationType.LowRegister };
            settings.DirectoriesSettings.Rows.Add(Root, "", "", cleanType, limit);
            return new Storage(settings);
        }

        private static void WaitDeleted(string file)
        {
            for (int i = 0; i < 100 && File.Exists(file); i++)
                Thread.Sleep(100);
        }

        // The archive player (Peldatro.FilePlayerEx) lists the days of a month, then the files of a day, read from the
        // folders the recorders write; SourceStream (Peldatro.RecordFileStream) opens them by DESTINATION\FILENAME.
        [Fact]
        public void Archive_DaysAndFilesOfChannel_FromRecorderFolders()
        {
            DateTime day1 = new DateTime(2024, 3, 5), day2 = new DateTime(2024, 3, 7);
            string first = Record(day1.AddHours(10));
            Record(day1.AddHours(9));
            Record(day2.AddHours(8));
            Record(day1.AddHours(11), channelDir: "2-CAM2");
            using (Storage storage = CreateStorage())
            {
                DataTable days = storage.GetVideoArchiveDays("DESC", Ip, 0, new TimeSpanBound(new DateTime(2024, 3, 1), new DateTime(2024, 3, 31, 23, 59, 59)));
                Assert.Equal(new[] { day2, day1 }, days.Rows.Cast<DataRow>().Select(r => (DateTime)r["day"]));

                DataTable files = storage.GetVideoArchive("", "", "", Ip, 0, new TimeSpanBound(day1, day1.AddDays(1).AddSeconds(-1)));
                Assert.Equal(new[] { day1.AddHours(9), day1.AddHours(10) }, files.Rows.Cast<DataRow>().Select(r => (DateTime)r["timetag"]));
                DataRow row = files.Rows[1];
                Assert.Equal(day1.AddHours(10).AddMinutes(1), row["close_timetag"]);
                Assert.Equal(first, Path.Combine((string)row["destination"], (string)row["filename"]));
            }
        }

        // The device tree of the player: one node per channel, titled by the names in the folders
        // (the channel part, else the device part), keyed by IP + channel number.
        [Fact]
        public void Channels_AndTheirNames_FromFolderNames()
        {
            DateTime day = new DateTime(2024, 3, 5, 10, 0, 0);
            Record(day);
            Record(day, channelDir: "2-CAM2");
            Record(day, deviceDir: "10.0.0.7(8080)", channelDir: "1-CAM1");
            using (Storage storage = CreateStorage())
            {
                var channels = storage.GetVideoArchiveChannels(null).Rows.Cast<DataRow>()
                    .Select(r => r["DEVICEIP"] + ":" + r["PORT"] + "/" + r["CHANNEL"]).OrderBy(s => s);
                Assert.Equal(new[] { "10.0.0.7:8080/0", Ip + ":80/0", Ip + ":80/1" }, channels);

                var names = storage.GetChanelNames();
                Assert.Equal("Entrance", names[Ip + "1"]);
                Assert.Equal("Door", names[Ip + "2"]);
                Assert.False(names.ContainsKey("10.0.0.71"));
            }
        }

        // Auto-clean by days kept: recordings from before the last two days go, with the folders
        // left empty.
        [Fact]
        public void AutoClean_SavingDays_DeletesOlderRecordingsAndEmptyFolders()
        {
            string old = Record(DateTime.Today.AddDays(-3).AddHours(12));
            string yesterday = Record(DateTime.Today.AddDays(-1).AddHours(12));
            string today = Record(DateTime.Today);
            using (CreateStorage(AutoCleanType.savingDays, 2))
                WaitDeleted(old);

            Assert.False(Directory.Exists(Path.Combine(Root, DateTime.Today.AddDays(-3).ToString("yyyy-MM-dd"))));
            Assert.True(File.Exists(yesterday));
            Assert.True(File.Exists(today));
        }

        // Auto-clean by used space: the oldest recordings go until the folder holds no more than the
        // limit (megabytes).
        [Fact]
        public void AutoClean_UsedSpace_DeletesOldestUntilUnderLimit()
        {
            const int mb = 1024 * 1024;
            DateTime start = DateTime.Today.AddHours(1);
            string oldest = Record(start, mb);
            string second = Record(start.AddMinutes(5), mb);
            string newest = Record(start.AddMinutes(10), mb);
            using (CreateStorage(AutoCleanType.usedSpace, 2))
                WaitDeleted(oldest);

            Assert.False(File.Exists(oldest));
            Assert.True(File.Exists(second));
            Assert.True(File.Exists(newest));
        }

        // The event the SQL registration of lost files raises when it has gone through a record folder.
        [Fact]
        public void RegisterLostFilesStopEvent_GivesFolderAndDuration()
        {
            var stop = new RegisterLostFilesStopEvent(Root, TimeSpan.FromSeconds(3.5));

            Assert.Equal("Registration of lost files finished, folder " + Root + ", duration 3 seconds.", stop.Message);
        }
    }
}
