using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Peldatro.CamManager;
using Peldatro.ViewManager;
using VideoSource;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;
using VM = Peldatro.ViewManager.ViewManager;

namespace Peldatro.Tests.ViewManager
{
    // Needs Firebird embedded (libfbembed.so on LD_LIBRARY_PATH) and an X display (xvfb-run: one 1280x1024 screen).
    // As RenveBex's MainApp joins them: the camera pool loads SETTINGS.FDB first, then the view manager loads its
    // layout tables from the same file; the program's app settings (the current view of each monitor) live in
    // SettingsPath. A program start is a new ViewManager and camera table in place of the shared instances.
    public class ViewManagerTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "viewmanager-" + Guid.NewGuid().ToString("N"));
        private string Db => Path.Combine(dir, "SETTINGS.FDB");

        public ViewManagerTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "DB"));
            AppEnv.SettingsPath = dir;
        }

        public void Dispose()
        {
            VM.instance.Dispose();
            CamConnectionPool.instance.RemoveConnection(CamConnectionPool.instance.GetConnectionList());
            AppEnv.SettingsPath = null;
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        // ViewTemplateManager writes the default templates into the settings file once per process, when the first
        // monitor loads; a start of the program on a fresh file here (and in the RenveBex window tests) gets a copy of a
        // file holding just those.
        internal static readonly Lazy<string> templates = new Lazy<string>(() =>
        {
            string seedDir = Path.Combine(Path.GetTempPath(), "viewmanager-templates-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(seedDir, "DB"));
            string seed = Path.Combine(seedDir, "SETTINGS.FDB");
            string settingsPath = AppEnv.SettingsPath;
            AppEnv.SettingsPath = seedDir;
            VM manager = StartProgram(seed);
            foreach (string table in new[] { "CameraMonitorView", "MonitorView", "CameraMonitor", "CameraGroup", "Groups", "Monitor" })
                manager.DeleteTableRows(table, "");
            manager.SyncData();
            AppEnv.SettingsPath = settingsPath;
            return seed;
        });

        private VM StartFresh()
        {
            File.Copy(templates.Value, Db);
            return StartProgram(Db);
        }

        private static VM StartProgram(string db)
        {
            VM.instance = (VM)Activator.CreateInstance(typeof(VM), true);
            CamConnectionPool.instance.LoadSettings(db);
            VM.instance.LoadSettings(db);
            return VM.instance;
        }

        [Fact]
        public void ChosenLayoutIsSavedAndComesBackAfterRestart()
        {
            VM manager = StartFresh();
            Assert.Equal("VT2x2", manager.GetMonitorList.Single().CurrentViewList.Template.Name);

            manager.ChangeViewList(0, "VT3x3");
            manager.SaveSettings(Db);
            manager.Dispose();

            VM reloaded = StartProgram(Db);
            var monitor = reloaded.GetMonitorList.Single();
            Assert.Equal("VT3x3", monitor.CurrentViewList.Template.Name);
            Assert.Equal(9, monitor.CurrentViewList.Template.PanelNum);
        }

        // A stored resolution larger than the screen (here the one 1280x1024 Xvfb screen) gives way to the screen's
        // own and is written back, so the monitor is not wide and gets the 2x2 default.
        [Fact]
        public void StoredResolutionLargerThanTheScreenIsReplacedByTheScreens()
        {
            VM manager = StartFresh();
            manager.EditTableRow(manager.GetTableRow("Monitor", "MonitorID = 0"), row => row["Resolution"] = "1920x1080");
            manager.SyncData("Monitor");
            manager.Dispose();

            VM reloaded = StartProgram(Db);
            Assert.Equal("1280x1024", reloaded.GetResolutionForMonitor(0).Representation);
            Assert.Equal("1280x1024", reloaded.GetTableRow("Monitor", "MonitorID = 0")["Resolution"]);
            reloaded.Dispose();

            Assert.Equal("1280x1024", StartProgram(Db).GetTableRow("Monitor", "MonitorID = 0")["Resolution"]);
        }

        // A saved monitor whose screen is gone is left out; the main monitor still loads with its layout.
        [Fact]
        public void SavedMonitorWithoutItsScreenIsSkipped()
        {
            VM manager = StartFresh();
            int listId = manager.GetMonitorList.Single().CurrentViewList.MonitorViewListID;
            manager.AddTableRow("MonitorView", row =>
            {
                row["MonitorViewListID"] = listId + 100;
                row["MonitorViewName"] = "VT3x3";
                row["ViewTemplateID"] = manager.GetMonitorList.Single().CurrentViewList.Template.ViewTemplateID;
                row["MonitorID"] = 1;
            });
            manager.SyncData("MonitorView");
            manager.Dispose();

            VM reloaded = StartProgram(Db);
            Monitor monitor = Assert.Single(reloaded.GetMonitorList);
            Assert.Equal(0, monitor.MonitorID);
            Assert.Equal("VT2x2", monitor.CurrentViewList.Template.Name);
        }

        // Writing one table leaves the rows pending in the others (an event action's row, say) to the call that
        // writes them: the save at exit.
        [Fact]
        public void RowPendingInAnotherTableIsWrittenAfterOneTableWasSynced()
        {
            VM manager = StartFresh();
            int listId = manager.GetMonitorList.Single().CurrentViewList.MonitorViewListID;
            manager.AddTableRow("MonitorView", row =>
            {
                row["MonitorViewListID"] = listId + 100;
                row["MonitorViewName"] = "VT3x3";
                row["ViewTemplateID"] = manager.GetMonitorList.Single().CurrentViewList.Template.ViewTemplateID;
                row["MonitorID"] = 1;
            });
            manager.SyncData("Monitor");
            manager.SyncData();
            manager.Dispose();

            Assert.NotNull(StartProgram(Db).GetTableRow("MonitorView", "MonitorID = 1"));
        }

        // A write that fails at a later table (the database refuses a group's delete) after the earlier ones were
        // committed: the monitor row keeps what was written, and the group's pending delete is sent by the next write.
        [Fact]
        public void WriteFailingAtALaterTableKeepsTheWrittenRowsAndThePendingDeleteForTheNextWrite()
        {
            VM manager = StartFresh();
            manager.AddTableRow("Groups", row =>
            {
                row["GroupID"] = manager.GenerateNewGroupID();
                row["GroupName"] = "Group2";
                row["IsSelected"] = 0;
            });
            manager.SyncData("Groups");
            var db = new global::DBManager.DBManager();
            db.Connect(Db);
            db.QuerryExecuteVoid("create exception delete_refused 'refused'");
            db.QuerryExecuteVoid("create trigger groups_kept for Groups before delete as begin exception delete_refused; end");
            db.Disconnect();

            DataRow monitor = manager.GetTableRow("Monitor", "MonitorID = 0");
            manager.EditTableRow(monitor, row => row["Resolution"] = "1024x768");
            manager.DeleteTableRows("Groups", "GroupName = 'Group2'");
            Assert.Throws<UpdateDBDataException>(() => manager.SyncData());
            Assert.Equal("1024x768", monitor["Resolution"]);

            db.Connect(Db);
            db.QuerryExecuteVoid("drop trigger groups_kept");
            db.Disconnect();
            manager.SyncData();
            manager.Dispose();

            Assert.Null(StartProgram(Db).GetTableRow("Groups", "GroupName = 'Group2'"));
        }

        // Each monitor the load makes is reported to a handler of MonitorCreated.
        [Fact]
        public void LoadReportsEachMonitorItCreates()
        {
            File.Copy(templates.Value, Db);
            VM.instance = (VM)Activator.CreateInstance(typeof(VM), true);
            var created = new System.Collections.Generic.List<Monitor>();
            VM.instance.MonitorCreated += created.Add;
            CamConnectionPool.instance.LoadSettings(Db);
            VM.instance.LoadSettings(Db);
            Assert.Equal(VM.instance.GetMonitorList, created);
        }

        // The first start makes Group1, selected, holding every camera of the pool, and gives each camera its monitor
        // row in that group; a restart keeps that one group.
        [Fact]
        public void FirstStartPutsEveryCameraInTheSelectedGroup1()
        {
            File.Copy(templates.Value, Db);
            CamConnectionPool.instance.LoadSettings(Db);
            DataRow camera = CamConnectionPool.instance.CameraListData.NewRow();
            camera["CameraID"] = CameraListSerialization.GetCameraID(Db);
            camera["Name"] = "Gate";
            camera["IP"] = "127.0.0.1";
            camera["CamType"] = CamType.BSeries.ToString();
            camera["CamModel"] = "B2230";
            CamConnectionPool.instance.CameraListData.Rows.Add(camera);
            CameraListSerialization.WriteCameraInfoList(Db, CamConnectionPool.instance.CameraListData);
            int cameraId = Convert.ToInt32(camera["CameraID"]);

            VM manager = StartProgram(Db);
            Assert.Equal("Group1", manager.GetCurrentGroupName());
            Assert.Equal(new[] { cameraId }, manager.GetCamerasIDsByGroup("Group1"));
            Assert.True(manager.FindTableRow("CameraMonitor", "GroupID = " + manager.GetCurrentGroupID() + " and CameraID = " + cameraId));
            manager.Dispose();

            VM reloaded = StartProgram(Db);
            Assert.Single(reloaded.GetTableRows("Groups", ""));
            Assert.Equal("Group1", reloaded.GetCurrentGroupName());
            Assert.Equal(new[] { cameraId }, reloaded.GetCamerasIDsByGroup(reloaded.GetCurrentGroupID()));
        }

        // A camera taken off the monitors (Options) before the settings are written: the cameras shown on the monitors,
        // of all groups and of the group, leave it out.
        [Fact]
        public void CameraTakenOffTheMonitorsIsLeftOutOfTheDisplayedCamerasBeforeTheWrite()
        {
            File.Copy(templates.Value, Db);
            CamConnectionPool.instance.LoadSettings(Db);
            DataRow camera = CamConnectionPool.instance.CameraListData.NewRow();
            camera["CameraID"] = CameraListSerialization.GetCameraID(Db);
            camera["Name"] = "Gate";
            camera["IP"] = "127.0.0.1";
            camera["CamType"] = CamType.BSeries.ToString();
            camera["CamModel"] = "B2230";
            CamConnectionPool.instance.CameraListData.Rows.Add(camera);
            CameraListSerialization.WriteCameraInfoList(Db, CamConnectionPool.instance.CameraListData);

            VM manager = StartProgram(Db);
            Assert.Single(manager.GetDisplayedConnectionList());
            Assert.True(manager.DeleteTableRows("CameraMonitor", "CameraID = " + camera["CameraID"]));

            Assert.Empty(manager.GetDisplayedConnectionList());
            Assert.Empty(manager.GetDisplayedConnectionList(manager.GetCurrentGroupName()));
        }

        // A camera given the second monitor (Options) while that monitor's screen is gone (here the one Xvfb screen): the
        // view is rebuilt (a device added, a group chosen) without that monitor, as a start leaves it out.
        [Fact]
        public void CameraOnAMonitorWithoutItsScreenIsLeftOutWhenTheViewIsRebuilt()
        {
            VM manager = StartFresh();
            DataRow camera = manager.AddTableRow("Camera", row =>
            {
                row["CameraID"] = CameraListSerialization.GetCameraID(Db);
                row["CamType"] = CamType.BSeries.ToString();
                row["CamModel"] = "B2230";
            });
            manager.AddTableRow("CameraGroup", manager.GetCurrentGroupID(), camera["CameraID"]);
            manager.AddTableRow("CameraMonitor", 1, camera["CameraID"], manager.GetCurrentGroupID());

            manager.SetCameraMonitorSettings();
            Assert.Equal(0, Assert.Single(manager.GetMonitorList).MonitorID);
        }

        // Group names sort by their number: Group2 before Group10, and of two spellings of one number the longer
        // first; other names by plain text.
        [Theory]
        [InlineData("Group2", "Group10", -1)]
        [InlineData("Group01", "Group1", -1)]
        [InlineData("Group2b", "Group10", 1)]
        public void GroupNamesSortByTheirNumber(string name1, string name2, int expected)
        {
            Assert.Equal(expected, Math.Sign(VM.CompareGroupsNames(name1, name2)));
        }

        // A monitor's own form (SecondMainForm) on a 5:4 screen: the standard layout buttons in two rows under the
        // video, the wide ones hidden, and the monitor's current layout shown in its video panel.
        [Fact]
        public void SecondMonitorFormShowsTheStandardButtonsAndTheLayoutOnA5To4Screen()
        {
            VM manager = StartFresh();
            using (var form = new SecondMainForm(0))
            {
                manager.SetMainFormForMonitor(form, 0);
                form.Show();

                Control bottom = form.Controls["ToolPanelBottom"];
                Control video = form.Controls["mainVideoPanel"];
                Assert.Equal(new System.Drawing.Size(1280, 1024), form.Size);
                Assert.Equal(bottom.Top, video.Bottom);
                Assert.True(bottom.Controls["VT2x2"].Visible);
                Assert.False(bottom.Controls["VT3x2Wide"].Visible);
                Control first = bottom.Controls["btUserView"], last = bottom.Controls["FullScreen"];
                Assert.Equal(first.Left, bottom.Controls["VT9in1_5x5c"].Left);
                Assert.Equal(bottom.Controls["VT4in1_4x4c"].Left, last.Left);
                Assert.True(last.Top > first.Bottom && last.Bottom <= bottom.Height);

                ViewList list = manager.GetMonitorList.Single().CurrentViewList;
                Assert.Same(video, list.Parent);
                Assert.Equal(4, list.Views.Count);
            }
        }
    }
}
