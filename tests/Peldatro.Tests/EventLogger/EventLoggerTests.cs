using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Peldatro.ApplicationLog;
using Peldatro.Camera;
using VideoSource;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.Tests.EventLoggerTests
{
    // Needs Firebird embedded (libfbembed.so on LD_LIBRARY_PATH) and, for the viewer, an X display
    // (xvfb-run). The journal lies where RenveBex puts it: <SettingsPath>\DB\SYSLOG.FDB.
    public class EventLoggerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "eventlogger-" + Guid.NewGuid().ToString("N"));
        private readonly string previousSettingsPath = AppEnv.SettingsPath;
        private readonly string db;

        private static readonly CamInfoForEvent gate =
            new CamInfoForEvent("10.0.0.5", new byte[] { 0x00, 0x11, 0x22, 0x33, 0x44, 0x55 }, "Gate", 1);

        public EventLoggerTests()
        {
            AppEnv.SettingsPath = dir;
            db = AppEnv.SettingsPath + @"\DB\SYSLOG.FDB";
        }

        public void Dispose()
        {
            AppEnv.SettingsPath = previousSettingsPath;
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private static Event AppEvent(string message, EventType type, string name, object param = null)
        {
            return new Event(message, type, name) { Param = param };
        }

        // Raises the events through AppEvents as the program does; disposing the logger drains its
        // queue. The logger disposes the process-wide log cleaner with it (the program does so at
        // exit), so a fresh one takes its place for the tests that follow.
        private void Log(params Event[] events)
        {
            using (new EventLogger.Logger(db))
            {
                foreach (Event ev in events)
                    AppEvents.OnAppEvent(ev);
            }
            LogCleaner.LogCleaner.instance = (LogCleaner.LogCleaner)Activator.CreateInstance(typeof(LogCleaner.LogCleaner), true);
        }

        private DataRow[] Rows()
        {
            using (var man = new DBManager.DBManager(db))
            {
                man.Connect(db);
                DataSet ds = (DataSet)man.QuerryExecuteSellect("select ID, EVNAME, EVTYPE, EVDISCRIPTION, EVIP, EVCAMNAME from LOG order by ID", null);
                man.Disconnect();
                return ds.Tables[0].Rows.Cast<DataRow>().ToArray();
            }
        }

        // One logger per test process, as in RenveBex: under Mono a second logger's database detach can hang
        // once the first one's leftovers are finalized (see the README).
        [Fact]
        public void LoggedEventsAreReadBackByTheLogViewer()
        {
            string longText = new string('x', 320);
            Log(AppEvent("application started", EventType.System, EventName.AppStart),
                AppEvent("motion at the gate", EventType.CamMotionAlarm, "CamMotion", gate),
                AppEvent("no camera answered", EventType.Error, "CamConnectionErr"),
                AppEvent("the gate does not answer", EventType.Error, "CamConnectionErr", gate),
                AppEvent("connection lost", EventType.CamConnection, "CamDisconnect"),
                AppEvent("leaving", EventType.System, "AppExit"),
                AppEvent(longText, EventType.UserAction, "UserAction"));

            // Notices and errors are kept only when they name a camera; the exit never is; the description
            // column holds 300 characters.
            DataRow[] rows = Rows();
            Assert.Equal(new[] { "System", "CamMotionAlarm", "Error", "UserAction" }, rows.Select(r => (string)r["EVNAME"]));
            Assert.Equal("the gate does not answer", rows[2]["EVDISCRIPTION"]);
            Assert.Equal(longText.Substring(0, 300), rows[3]["EVDISCRIPTION"]);
            Assert.Equal(EnumToStr.TypeToString(EventType.UserAction), rows[3]["EVTYPE"]);

            using (var viewer = new LogViewer.LogViewer(db))
            {
                viewer.Show();
                T Field<T>(string name) =>
                    (T)typeof(LogViewer.LogViewer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(viewer);
                Field<DateTimePicker>("dateTimeAfter").Value = DateTime.Now.AddMinutes(1);

                string motion = EnumToStr.TypeToString(EventType.CamMotionAlarm);
                string gateCamera = "Gate (00-11-22-33-44-55)(10.0.0.5)";
                Assert.Contains(motion, Field<ComboBox>("cbEVTYPE").Items.Cast<string>());
                Assert.Contains(EnumToStr.TypeToString(EventType.System), Field<ComboBox>("cbEVTYPE").Items.Cast<string>());
                Assert.Contains(gateCamera, Field<ComboBox>("cbCamSellect").Items.Cast<string>());

                Field<ComboBox>("cbEVTYPE").SelectedItem = motion;
                Field<ComboBox>("cbCamSellect").SelectedItem = gateCamera;
                typeof(LogViewer.LogViewer).GetMethod("btSearch_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(viewer, new object[] { null, EventArgs.Empty });
                Assert.Equal(new[] { "motion at the gate" },
                    Field<DataGridView>("LogView").Rows.Cast<DataGridViewRow>().Select(r => (string)r.Cells["colEVDiscription"].Value));
            }
        }

        [Fact]
        public void AJournalThatCannotBeCreatedIsAConnectionError()
        {
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "DB"), "a file where the DB folder should be");

            var ex = Assert.Throws<EventLogger.LoggerDataBaseConnectionException>(() => new EventLogger.Logger(db));
            Assert.NotNull(ex.InnerException);
        }
    }
}
