using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.Security;
using Peldatro.Tests.BSeries;
using Peldatro.ViewManager;
using RenveBex;
using VideoSource;
using Xunit;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;
using AppSettings = Peldatro.ApplicationEnviroment.Settings;
using Cell = RenveBex.Forms.MasterGrids.Components.RepresentImageDevice.RepresentImageDevice;
using ETypeSelection = RenveBex.Forms.MasterGrids.Core.Enums.ETypeSelection;
using VM = Peldatro.ViewManager.ViewManager;

namespace Peldatro.Tests.RenveBex
{
    /// <summary>
    /// RenveBex's main window as Program.Main joins it: the settings file in a folder of its own, a B series PTZ
    /// camera stand-in in the camera pool, the window on a thread of its own with its message loop. Handlers are called on that thread, as a click calls them.
    /// </summary>
    public sealed class MainFormFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "renvebex-" + Guid.NewGuid().ToString("N"));
        internal readonly StandIn Ptz, Door;
        internal readonly SeriesStandIn Bs;
        public MainForm Form;
        public IAMCamera PtzCamera, DoorCamera, BsCamera;
        internal readonly Thread ui;
        private OwnSendControl sends;
        private readonly string previousSettingsPath = AppEnv.SettingsPath;

        public MainFormFixture()
        {
            Directory.CreateDirectory(Path.Combine(Dir, "DB"));
            File.Copy(Peldatro.Tests.ViewManager.ViewManagerTests.templates.Value, Path.Combine(Dir, "DB", "SETTINGS.FDB"));
            KeepAttached(Path.Combine(Dir, "DB", "SETTINGS.FDB"));
            KeepAttached(Path.Combine(Dir, "DB", "SYSLOG.FDB"));
            AppEnv.SettingsPath = Dir;
            // RenveBex.exe.config: the devices' alarm long-polls must not hold up the other requests
            System.Net.ServicePointManager.DefaultConnectionLimit = 1000;
            Ptz = new StandIn("B57-30RW", deviceType: 5509);  // a PTZ camera with a wiper and a washer
            Door = new StandIn("B2530RZQ-LP", deviceType: 2557);
            Bs = new SeriesStandIn("BS", rtspPort: 554);  // a BS PTZ camera (the plug-in asks for its streams on 554)

            // Program.Main: settings, login with access control off
            AppSettings.instance.LoadSetting(ConstantApp.SettingsDB);
            AppSettings.instance.FrameStoredFolder = Dir;
            SecuritySettings.Authentication(false);
            SecuritySettings.CurrentRole = UserRole.Administrator;
            VM.instance = (VM)Activator.CreateInstance(typeof(VM), true);

            var shown = new ManualResetEventSlim();
            Exception failed = null;
            ui = new Thread(() =>
            {
                try
                {
                    sends = new OwnSendControl();
                    Form = new MainForm();
                    Form.Shown += (s, e) => shown.Set();
                    Application.Run(Form);
                }
                catch (Exception ex)
                {
                    failed = ex;
                    shown.Set();
                }
            }) { IsBackground = true };  // unnamed: InitApp names the window thread
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(shown.Wait(60000), "main window not shown");
            Assert.Null(failed);

            PtzCamera = OnUi(() => AddDevice(Found(Ptz)));
            DoorCamera = OnUi(() => AddDevice(Found(Door)));
            // as Peldatro.CamManager CamManager.CreateCam makes it (the BS probe asks on port 80)
            BsCamera = OnUi(() => AddDevice(new Peldatro.BSSeries.Camera(Peldatro.BSSeries.Camera.BS1114) { conString = Bs.ConString() }));
            WaitFor(() => CameraOf(Ptz.Device.HttpPort), "PTZ camera connected");
            WaitFor(() => CameraOf(Door.Device.HttpPort), "door camera connected");
            WaitFor(() => CameraOf(Bs.HttpPort), "BS camera connected");
            WaitUntil(() => Ptz.Requests("RTSP PLAY").Count > 0, "PTZ camera's live video in its cell");
        }

        // Debian's Firebird 3 can spin for good in the shutdown of a database at its last detach, when one of Mono's GC
        // suspend signals breaks its wait there; the window's video makes those signals frequent. The program's databases
        // stay attached for the rest of the test run, so its many short connections never shut them down.
        private static readonly List<DBManager.DBManager> attached = new List<DBManager.DBManager>();

        internal static void KeepAttached(string db)
        {
            DBManager.DBManager.CreateDB(db);
            var manager = new DBManager.DBManager();
            manager.Connect(db);
            attached.Add(manager);
        }

        /// <summary>Options -> Devices -> Add: the device the connection dialog made joins the pool, the camera table
        /// and the current group on the main monitor.</summary>
        private static IAMCamera AddDevice(IAMCamera found)
        {
            IAMCamera camera = CamConnectionPool.instance.CreateConnection(found).Camera;
            camera.PtzController = (IPTZController)Program.GetMethod("PtzController").Invoke(null, new object[] { camera });
            VM.instance.AddTableRow("Camera", row =>
            {
                row["CameraID"] = camera.CameraID;
                row["CamModel"] = camera.CamModel;
            });
            CamConnectionPool.instance.UpdateCameraRowFromConnection(camera, ConstantApp.SettingsDB);
            VM.instance.AddTableRow("CameraGroup", VM.instance.GetCurrentGroupID(), camera.CameraID);
            VM.instance.AddTableRow("CameraMonitor", VM.instance.GetMonitorList[0].MonitorID, camera.CameraID, VM.instance.GetCurrentGroupID());
            VM.instance.SetCameraMonitorSettings();
            return camera;
        }

        /// <summary>The B series device that the connection dialog's search makes for the stand-in.</summary>
        private static IAMCamera Found(StandIn device)
        {
            ConString conString = device.ConString();
            conString.RtspPort = (ushort)device.Device.RtspPort;
            return Peldatro.CamSearch.IPRangeSearcher.CreateDevice(conString);
        }

        public static readonly Type Program = typeof(MainForm).Assembly.GetType("RenveBex.Program");

        private IAMCamera CameraOf(int httpPort) => CamConnectionPool.instance.GetCameraList()
            .FirstOrDefault(c => c.conString.HttpPort == httpPort && c.status == ConStatus.Connected);

        public static T WaitFor<T>(Func<T> get, string what, int seconds = 30) where T : class
        {
            for (var deadline = DateTime.UtcNow.AddSeconds(seconds); DateTime.UtcNow < deadline; Thread.Sleep(100))
            {
                T value = get();
                if (value != null)
                    return value;
            }
            throw new Xunit.Sdk.XunitException("timed out: " + what);
        }

        public static void WaitUntil(Func<bool> condition, string what, int seconds = 30) =>
            WaitFor(() => condition() ? "" : null, what, seconds);

        public T OnUi<T>(Func<T> call) => (T)Form.Invoke(call);
        public void OnUi(Action call) => Form.Invoke(call);

        public T Field<T>(string name) =>
            (T)typeof(MainForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);

        /// <summary>Calls a handler of the window on its thread, with the control as sender, as a click does.</summary>
        public void Click(string handler, object sender, EventArgs args = null) => OnUi(() =>
            typeof(MainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(Form, new[] { sender, args ?? EventArgs.Empty }));

        public void Select(IAMCamera camera) => OnUi(() =>
        {
            ViewList list = VM.instance.GetMonitorList[0].CurrentViewList;
            list.SelectPanel(list.Views.First(v => v.Connection != null && v.Connection.Camera == camera).PanelNum);
        });

        public void Dispose()
        {
            if (Form != null && ui.IsAlive)
            {
                // the exit button: its confirmation answered Yes; the window closes itself once the program stopped
                using (AnswerDialogs(d => Press(d, DialogResult.Yes)))
                    Click("btExit_Click", Field<Control>("btExit"));
                if (!ui.Join(30000))
                {
                    // the exit failed: the window goes anyway, else the pool's events below wait on its thread for ever
                    Form.BeginInvoke(new Action(Form.Dispose));
                    if (!ui.Join(30000))
                        ui.Abort();
                }
            }
            sends?.Dispose();
            // the pool outlives the program here: later tests get it without the closed connections
            CamConnectionPool.instance.RemoveConnection(CamConnectionPool.instance.GetConnectionList());
            Ptz.Dispose();
            Door.Dispose();
            Bs.Dispose();
            AppEnv.SettingsPath = previousSettingsPath;
            try { Directory.Delete(Dir, true); } catch { }
        }

        /// <summary>While the result lives, each modal dialog the window opens is handed to <paramref name="answer"/>.</summary>
        public IDisposable AnswerDialogs(Func<Form, bool> answer)
        {
            System.Windows.Forms.Timer timer = null;
            var answered = new HashSet<Form>();
            OnUi(() =>
            {
                timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                        if (form != Form && form.Visible && form.Modal && !answered.Contains(form) && answer(form))
                            answered.Add(form);
                };
                timer.Start();
            });
            return new Disposer(() =>
            {
                try { OnUi(() => timer.Dispose()); } catch (ObjectDisposedException) { } catch (InvalidOperationException) { }
            });
        }

        /// <summary>Presses the dialog's button that gives <paramref name="result"/>.</summary>
        public static bool Press(Form dialog, DialogResult result)
        {
            Button button = All(dialog).OfType<Button>().FirstOrDefault(b => b.DialogResult == result);
            // Mono's message box buttons carry no DialogResult
            if (button == null)
                dialog.DialogResult = result;
            else
                button.PerformClick();
            return true;
        }

        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private sealed class Disposer : IDisposable
        {
            private readonly Action action;
            public Disposer(Action action) { this.action = action; }
            public void Dispose() => action();
        }
    }

    [CollectionDefinition("RenveBex main window")]
    public class MainFormCollection : ICollectionFixture<MainFormFixture> { }

    /// <summary>Runs the exit test after the others, which need the window.</summary>
    public sealed class ExitLastOrderer : Xunit.Sdk.ITestCaseOrderer
    {
        public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> testCases) where T : Xunit.Abstractions.ITestCase =>
            testCases.OrderBy(t => t.TestMethod.Method.Name == nameof(MainFormTests.ExitButtonAsksThenEndsTalkStreamsAndTheProgram));
    }

    /// <summary>Runs the main window's tests after all others: its databases stay attached and its players' threads run on.</summary>
    public sealed class MainWindowLast : ITestCollectionOrderer
    {
        public IEnumerable<Xunit.Abstractions.ITestCollection> OrderTestCollections(IEnumerable<Xunit.Abstractions.ITestCollection> testCollections) =>
            testCollections.OrderBy(c => c.DisplayName == "RenveBex main window");
    }

    [Collection("RenveBex main window")]
    [TestCaseOrderer("Peldatro.Tests.RenveBex.ExitLastOrderer", "Peldatro.Tests")]
    public class MainFormTests
    {
        private readonly MainFormFixture app;

        public MainFormTests(MainFormFixture app)
        {
            this.app = app;
        }

        private static MouseEventArgs Left => new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
        private static MouseEventArgs Right => new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0);

        private int Mark(StandIn device)
        {
            lock (device.Device.Requests)
                return device.Device.Requests.Count;
        }

        /// <summary>The requests since <paramref name="mark"/> holding <paramref name="part"/>, the part onwards.</summary>
        private List<string> Since(StandIn device, int mark, string part)
        {
            lock (device.Device.Requests)
                return device.Device.Requests.Skip(mark).Where(r => r.Contains(part)).Select(r => r.Substring(r.IndexOf(part))).ToList();
        }

        private List<string> PtzCommands(int mark) =>
            Since(app.Ptz, mark, "ptz_cgi?").Select(r => r.Substring(0, r.IndexOf("&channel"))).ToList();

        // The right panel's PTZ buttons: pressing and releasing an arrow or a zoom button with the left button moves the
        // selected camera at the panel's speed and stops it; the focus menu's item focuses for a moment. The right
        // button moves nothing.
        [Fact]
        public void PtzButtonsMoveZoomAndFocusTheSelectedCamera()
        {
            app.Select(app.PtzCamera);
            var up = app.Field<Control>("PTZ_up");
            var plus = app.Field<Control>("btPTZPlus");
            app.OnUi(() => app.Form.PTZSpeed.Value = 40);
            int mark = Mark(app.Ptz);

            app.Click("PTZ_up_MouseDown", up, Right);
            app.Click("PTZ_up_MouseDown", up, Left);
            app.Click("PTZ_up_MouseUp", up, Left);
            app.Click("btPTZPlus_MouseDown", plus, Left);
            app.Click("btPTZPlus_MouseUp", plus, Left);
            app.Click("FocusPlusMenuItem_Click", app.Field<ToolStripItem>("FocusPlusMenuItem"));

            MainFormFixture.WaitUntil(() => PtzCommands(mark).Count >= 6, "focus stop", 10);
            Assert.Equal(new[]
            {
                "ptz_cgi?continuouspantilt=0,40", "ptz_cgi?continuouspantilt=0,0",
                "ptz_cgi?continuouszoom=1", "ptz_cgi?continuouszoom=0",
                "ptz_cgi?continuousfocus=1", "ptz_cgi?continuousfocus=0",
            }, PtzCommands(mark));
        }

        // The focus menu's pulse stops the camera it started on when another cell is selected during it, and its item
        // is enabled again.
        [Fact]
        public void FocusPulseStopsItsCameraWhenTheSelectionMovesOn()
        {
            app.Select(app.PtzCamera);
            var plus = app.Field<ToolStripItem>("FocusPlusMenuItem");
            int mark = Mark(app.Ptz), doorMark = Mark(app.Door);

            app.OnUi(() =>
            {
                typeof(MainForm).GetMethod("FocusPlusMenuItem_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(app.Form, new object[] { plus, EventArgs.Empty });
                ViewList list = VM.instance.GetMonitorList[0].CurrentViewList;
                list.SelectPanel(list.Views.First(v => v.Connection != null && v.Connection.Camera == app.DoorCamera).PanelNum);
            });

            MainFormFixture.WaitUntil(() => PtzCommands(mark).Count >= 2, "focus stop", 10);
            Assert.Equal(new[] { "ptz_cgi?continuousfocus=1", "ptz_cgi?continuousfocus=0" }, PtzCommands(mark));
            Assert.Empty(Since(app.Door, doorMark, "ptz_cgi?"));
            Assert.True(app.OnUi(() => plus.Enabled));
        }

        // A PTZ speed set on a BS camera is sent to that camera once the 3 s pause is over, though another camera is
        // selected by then, and the PTZ buttons come back.
        [Fact]
        public void PtzSpeedSetOnABSCameraReachesItAfterAnotherCameraIsSelected()
        {
            app.Select(app.BsCamera);
            int speed = app.OnUi(() => app.Form.PTZSpeed.Value) == 30 ? 60 : 30;
            app.OnUi(() => app.Form.PTZSpeed.Value = speed);
            Assert.False(app.OnUi(() => app.Field<Control>("PTZ_up").Enabled));
            app.Select(app.PtzCamera);

            MainFormFixture.WaitUntil(() => app.Bs.Requests("ptzsetting_cgi?action=set").Count > 0, "speed sent", 10);
            Assert.Contains("HSpeed=" + speed * 64 / 100 + "&", app.Bs.Requests("ptzsetting_cgi?action=set").Single());
            Assert.True(app.OnUi(() => app.Field<Control>("PTZ_up").Enabled));
        }

        // A PTZ speed moved on a BS camera and back to the speed last sent before the 3 s pause is over sends nothing,
        // and the PTZ buttons come back.
        [Fact]
        public void PtzSpeedMovedBackToTheSpeedSentBringsThePtzButtonsBack()
        {
            app.Select(app.BsCamera);
            var up = app.Field<Control>("PTZ_up");
            int sent = app.Field<int>("LastPTZSpeedValue"), requests = app.Bs.Requests("ptzsetting_cgi?action=set").Count;

            app.OnUi(() => app.Form.PTZSpeed.Value = sent + 10);
            app.OnUi(() => app.Form.PTZSpeed.Value = sent);
            Assert.False(app.OnUi(() => up.Enabled));

            MainFormFixture.WaitUntil(() => app.OnUi(() => up.Enabled), "PTZ buttons back", 10);
            Assert.Equal(requests, app.Bs.Requests("ptzsetting_cgi?action=set").Count);
        }

        // The joystick's zoom buttons (the SharpDX.DirectInput stand-in's file): zoom-plus held, zoom-minus pressed takes
        // over; zoom-plus released, then zoom-minus released stops the zoom.
        [Fact]
        public void JoystickZoomMinusTakingOverFromZoomPlusStopsOnItsRelease()
        {
            string file = Path.Combine(app.Dir, "joystick.txt");
            File.WriteAllText(file, "x 32767\ny 32767\n");
            void Buttons(string held) { File.WriteAllText(file + ".new", "x 32767\ny 32767\nbuttons " + held + "\n"); File.Replace(file + ".new", file, null); }
            Environment.SetEnvironmentVariable("DIRECTINPUT_JOYSTICK_FILE", file);
            try
            {
                app.OnUi(() => Peldatro.JoystickManagement.JoystickController.instance.ConnectJoystick());
                app.Select(app.DoorCamera);
                app.Select(app.PtzCamera);
                int mark = Mark(app.Ptz);

                Buttons("2");
                MainFormFixture.WaitUntil(() => PtzCommands(mark).Count >= 1, "zoom plus", 10);
                Buttons("2 3");
                MainFormFixture.WaitUntil(() => PtzCommands(mark).Count >= 3, "zoom minus", 10);
                Buttons("3");
                Thread.Sleep(500);
                Buttons("");
                Thread.Sleep(1000);
                Assert.Equal(new[] { "ptz_cgi?continuouszoom=1", "ptz_cgi?continuouszoom=0", "ptz_cgi?continuouszoom=-1", "ptz_cgi?continuouszoom=0" },
                    PtzCommands(mark));
            }
            finally
            {
                Peldatro.JoystickManagement.JoystickController.instance.DisconnectJoystick();
                Environment.SetEnvironmentVariable("DIRECTINPUT_JOYSTICK_FILE", null);
            }
        }

        // The joystick's stick held to the right while another camera is selected: the camera it moved stops, and the
        // newly selected one starts moving.
        [Fact]
        public void JoystickStickHeldWhileAnotherCameraIsSelectedStopsTheOldAndMovesTheNew()
        {
            string file = Path.Combine(app.Dir, "joystick.txt");
            File.WriteAllText(file, "x 32767\ny 32767\n");
            void Stick(int x) { File.WriteAllText(file + ".new", "x " + x + "\ny 32767\n"); File.Replace(file + ".new", file, null); }
            Environment.SetEnvironmentVariable("DIRECTINPUT_JOYSTICK_FILE", file);
            try
            {
                app.OnUi(() => Peldatro.JoystickManagement.JoystickController.instance.ConnectJoystick());
                app.Select(app.DoorCamera);
                app.Select(app.PtzCamera);
                int mark = Mark(app.Ptz), bsMoves = app.Bs.Requests("ptz_cgi?action=Right").Count;

                Stick(65535);
                string right = MainFormFixture.WaitFor(() => PtzCommands(mark).FirstOrDefault(), "PTZ camera moving right", 10);
                app.Select(app.BsCamera);
                MainFormFixture.WaitUntil(() => app.Bs.Requests("ptz_cgi?action=Right").Count > bsMoves, "BS camera moving right", 10);
                Stick(32767);
                Thread.Sleep(1000);
                Assert.Equal(new[] { right, "ptz_cgi?continuouspantilt=0,0" }, PtzCommands(mark));
            }
            finally
            {
                Peldatro.JoystickManagement.JoystickController.instance.DisconnectJoystick();
                Environment.SetEnvironmentVariable("DIRECTINPUT_JOYSTICK_FILE", null);
            }
        }

        // A preset button sends the camera to the preset given that button in the preset dialog; the tour button's menu
        // starts a tour of the camera, which goes through its presets, and the button stops it again.
        [Fact]
        public void PresetButtonGoesToItsPresetAndTourButtonStartsAndStopsATour()
        {
            IAMCamera camera = app.PtzCamera;
            app.Select(camera);
            var ds = new DataSet();
            camera.PtzController.GetData(ds, camera);
            DataTable presets = ds.Tables["Preset"], tours = ds.Tables["Tour"], steps = ds.Tables["PresetTour"];
            presets.Rows.Add(Row(presets, "NumP,PresetName,WaitTime,PresetByDefault,ButtonNum", 5, "Gate", 1, 0, 3));
            presets.Rows.Add(Row(presets, "NumP,PresetName,WaitTime,PresetByDefault,ButtonNum", 6, "Yard", 1, 0, 0));
            tours.Rows.Add(Row(tours, "NumT,TourName,byDefault,autoRun", 1, "Round", 1, 0));
            steps.Rows.Add(Row(steps, "NumP,NumT,PresetOrder,WaitTime", 6, 1, 1, 1));
            steps.Rows.Add(Row(steps, "NumP,NumT,PresetOrder,WaitTime", 5, 1, 2, 1));
            camera.PtzController.SetData(ds, camera);
            int mark = Mark(app.Ptz);

            app.Click("btPositionN_Click", app.Field<Control>("btPosition3"));
            WaitForCommand(mark, "ptz_cgi?gotopresetno=5");
            Assert.Equal(new[] { "ptz_cgi?gotopresetno=5" }, PtzCommands(mark));

            var tourButton = app.Field<Control>("btTourStartStop");
            var startTour = app.Field<ToolStripMenuItem>("StartTourMenuItem");
            app.Click("btTourStartStop_Click", tourButton);
            try
            {
                Assert.Equal(new[] { "Round" }, app.OnUi(() => startTour.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text).ToArray()));
                mark = Mark(app.Ptz);
                app.OnUi(() => startTour.DropDownItems[0].PerformClick());
                WaitForCommand(mark, "ptz_cgi?gotopresetno=6");
                WaitForCommand(mark, "ptz_cgi?gotopresetno=5");
                Assert.Equal(1, camera.TourStarted);
            }
            finally
            {
                app.OnUi(() => app.Field<ContextMenuStrip>("TourContextMenu").Close());
            }

            app.Click("btTourStartStop_Click", tourButton);
            Assert.Equal(-1, camera.TourStarted);
            Thread.Sleep(2500);
            mark = Mark(app.Ptz);
            Thread.Sleep(2500);
            Assert.Empty(PtzCommands(mark));
        }

        private void WaitForCommand(int mark, string command) =>
            MainFormFixture.WaitUntil(() => PtzCommands(mark).Contains(command), command, 10);

        private static DataRow Row(DataTable table, string columns, params object[] values)
        {
            DataRow row = table.NewRow();
            string[] names = columns.Split(',');
            for (int i = 0; i < names.Length; i++)
                row[names[i]] = values[i];
            return row;
        }

        // The events dialog's device settings button opens the video settings (TryGetForm), whose Watcher tab, turned on,
        // stores the washer for the first preset in Settings.FDB; the wash button then stops a running wiper, sends the
        // camera to that preset and pulses output 1 and the wiper with the stored timings.
        [Fact]
        public void WashButtonWashesAtThePresetSetInVideoSettings()
        {
            IAMCamera camera = app.PtzCamera;
            app.Select(camera);
            var ds = new DataSet();
            camera.PtzController.GetData(ds, camera);
            ds.Tables["Preset"].Rows.Add(Row(ds.Tables["Preset"], "NumP,PresetName", 1, "Glass"));
            camera.PtzController.SetData(ds, camera);
            int mark = Mark(app.Ptz);
            app.OnUi(() =>
            {
                Assert.True(camera.TryGetForm(SettingsCategory.VideoOptions, out ISettingsChangedNotifier settings));
                using (var form = (Form)settings)
                {
                    form.Show();
                    ((CheckBox)form.Controls.Find("washerActiveComboBox", true).Single()).Checked = true;
                    ((Button)form.Controls.Find("okButton", true).Single()).PerformClick();
                }
            });
            MainFormFixture.WaitUntil(() => camera.PtzController.GetWasherConfiguration(camera) != null, "washer kept in Settings.FDB");
            // the dialog also gives the main stream a resolution of the model's (the stand-in's 320*240 is none): the camera
            // connects again
            MainFormFixture.WaitUntil(() => Since(app.Ptz, mark, "RTSP PLAY").Count > 0, "live video again", 60);

            mark = Mark(app.Ptz);
            camera.Brush = true;  // the wiper still on from an earlier wash
            app.Click("btStartWasher_Click", app.Field<Control>("btStartWasher"));

            MainFormFixture.WaitUntil(() => PtzCommands(mark).Count >= 5 && Since(app.Ptz, mark, "OUTPUT ").Count >= 4, "wash", 20);
            Assert.Equal(new[] { "ptz_cgi?wiper=on", "ptz_cgi?wiper=off", "ptz_cgi?gotopresetno=1", "ptz_cgi?wiper=on", "ptz_cgi?wiper=off" }, PtzCommands(mark));
            Assert.Equal(new[] { "OUTPUT 1 on", "OUTPUT 1 off", "OUTPUT 1 on", "OUTPUT 1 off" }, Since(app.Ptz, mark, "OUTPUT "));
        }

        private void Talk() => app.Click("btOutAudio_Click", app.Field<Control>("btTalk"));

        private void WaitForTalk(IAMCamera camera, bool on) =>
            MainFormFixture.WaitUntil(() => camera.IsTalkOn == on, "talk " + (on ? "on" : "off"), 20);

        // Listen and talk: the audio button switches the selected camera's sound on and off; the talk button sends the
        // microphone to the camera until it is pressed again.
        [Fact]
        public void AudioButtonListensAndTalkButtonTalksToTheSelectedCamera()
        {
            IAMCamera camera = app.PtzCamera;
            app.Select(camera);
            app.Click("btAudio_Click", app.Field<Control>("btAudio"));
            Assert.True(camera.IsAudioOn);
            app.Click("btAudio_Click", app.Field<Control>("btAudio"));
            Assert.False(camera.IsAudioOn);

            int mark = Mark(app.Ptz);
            long bytes = app.Ptz.Device.TalkBytes;
            Talk();
            WaitForTalk(camera, true);
            MainFormFixture.WaitUntil(() => app.Ptz.Device.TalkBytes > bytes + 8000, "talk audio", 10);
            Talk();
            WaitForTalk(camera, false);
            MainFormFixture.WaitUntil(() => Since(app.Ptz, mark, "TALK end").Count > 0, "talk end", 10);
            Assert.Single(Since(app.Ptz, mark, "TALK start"));
        }

        // The audio button does nothing while the talk button's switch of the camera is still queued.
        [Fact]
        public void AudioButtonWaitsWhileTheTalkSwitchIsPending()
        {
            IAMCamera camera = app.PtzCamera;
            app.Select(camera);
            bool listening = camera.IsAudioOn;

            // The camera's queue is held until the click is done, so the talk switch is still pending at the click.
            var hold = new ManualResetEventSlim();
            bool afterClick = app.OnUi(() =>
            {
                app.Field<DeviceActionSynchronizer>("deviceAction").AddActionForDevice(camera, hold.Wait);
                Talk();
                app.Click("btAudio_Click", app.Field<Control>("btAudio"));
                return camera.IsAudioOn;
            });
            hold.Set();
            Assert.Equal(listening, afterClick);
            WaitForTalk(camera, true);
            Talk();
            WaitForTalk(camera, false);
        }

        // The minimise button hides the window into the tray and ends a talk; a click on the tray icon brings the
        // window back and the talk with it.
        [Fact]
        public void MinimiseToTrayEndsTheTalkAndRestoreResumesIt()
        {
            IAMCamera camera = app.PtzCamera;
            app.Select(camera);
            Talk();
            WaitForTalk(camera, true);
            int mark = Mark(app.Ptz);

            app.Click("MinimizeToTray", app.Field<Control>("btMin"));
            Assert.False(app.OnUi(() => app.Form.Visible));
            Assert.True(app.OnUi(() => app.Field<NotifyIcon>("notifyIcon").Visible));
            WaitForTalk(camera, false);

            app.Click("RestoreFromTray", app.Field<NotifyIcon>("notifyIcon"), Left);
            Assert.True(app.OnUi(() => app.Form.Visible));
            Assert.False(app.OnUi(() => app.Field<NotifyIcon>("notifyIcon").Visible));
            WaitForTalk(camera, true);
            Assert.Single(Since(app.Ptz, mark, "TALK start"));

            Talk();
            WaitForTalk(camera, false);
        }

        // The archive button hides the window behind the month-grid player and closes the live streams for it; closing
        // the player brings the window back and the cameras' live streams with it.
        [Fact]
        public void ArchiveButtonOpensThePlayerInsteadOfTheLiveViewAndItsCloseBringsTheLiveViewBack()
        {
            int mark = Mark(app.Ptz);
            app.Click("btPlayerStart_Click", app.Field<Control>("btPlayerStart"));
            Form player = app.OnUi(() => Application.OpenForms.OfType<Peldatro.FilePlayerEx.MonthGridPlayerForm>().Single());
            Assert.False(app.OnUi(() => app.Form.Visible));
            MainFormFixture.WaitUntil(() => Since(app.Ptz, mark, "RTSP TEARDOWN").Count > 0, "live stream closed");

            mark = Mark(app.Ptz);
            app.OnUi(() => player.Close());
            Assert.True(app.OnUi(() => app.Form.Visible));
            MainFormFixture.WaitUntil(() => Since(app.Ptz, mark, "RTSP PLAY").Count > 0, "live stream again");
        }

        // A door contact button opens the door of the selected device: the button's contact (its Tag) is triggered.
        [Fact]
        public void DoorButtonOpensTheSelectedDevicesDoor()
        {
            app.Select(app.DoorCamera);
            int mark = Mark(app.Door);

            app.Click("btOutputContact_Click", app.Field<Control>("btOutputContact1"));

            MainFormFixture.WaitUntil(() => Since(app.Door, mark, "OUTPUT ").Count > 0, "door output", 10);
            Assert.Equal(new[] { "OUTPUT 1 on" }, Since(app.Door, mark, "OUTPUT "));
        }

        // A layout button switches the main monitor's grid; the full-screen button spreads the video panel over the
        // screen and a second press puts it back.
        [Fact]
        public void LayoutButtonSwitchesTheGridAndFullScreenButtonTogglesTheVideoPanel()
        {
            Peldatro.ViewManager.Monitor monitor = VM.instance.GetMonitorList[0];
            Button Find(string name) => app.Field<Button>(name);
            app.OnUi(() => Find("VT3x3").PerformClick());
            Assert.Equal("VT3x3", app.OnUi(() => monitor.CurrentViewList.Template.Name));

            Control panel = app.OnUi(() => app.Form.Controls["mainVideoPanel"]);
            System.Drawing.Size size = app.OnUi(() => panel.Size);
            app.OnUi(() => Find("FullScreen").PerformClick());
            Assert.NotEqual(size, app.OnUi(() => panel.Size));
            app.OnUi(() => Find("FullScreen").PerformClick());
            Assert.Equal(size, app.OnUi(() => panel.Size));

            app.OnUi(() => Find("VT2x2").PerformClick());
            Assert.Equal("VT2x2", app.OnUi(() => monitor.CurrentViewList.Template.Name));
            MainFormFixture.WaitUntil(() => app.OnUi(() => monitor.CurrentViewList.Views
                .Any(v => v.Connection?.Camera == app.PtzCamera && v.Player?.GetPicture(false) != null)), "live video in the new grid");
        }

        // A double-click on a camera cell with the right button leaves the grid; one with the left button then still shows
        // that camera alone, and another brings the grid back.
        [Fact]
        public void RightDoubleClickLeavesTheGridAndLeftDoubleClicksStillToggleTheSingleView()
        {
            Peldatro.ViewManager.Monitor monitor = VM.instance.GetMonitorList[0];
            void DoubleClick(IAMView view, MouseEventArgs button) => app.OnUi(() =>
                typeof(Peldatro.ViewManager.Monitor).GetMethod("ViewList_ViewDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(monitor, new object[] { view, button }));
            void WaitForSwitch() => MainFormFixture.WaitUntil(() => !monitor.ViewListSwitching, "view switched");
            string grid = app.OnUi(() => monitor.CurrentViewList.Template.Name);
            IAMView cell = app.OnUi(() => monitor.CurrentViewList.Views.First(v => v.Connection?.Camera == app.PtzCamera));

            DoubleClick(cell, Right);
            Assert.False(monitor.ViewListSwitching);
            Assert.Equal(grid, app.OnUi(() => monitor.CurrentViewList.Template.Name));

            DoubleClick(cell, Left);
            Assert.Equal("VT1x1", app.OnUi(() => monitor.CurrentViewList.Template.Name));
            Assert.Same(app.PtzCamera, app.OnUi(() => monitor.CurrentViewList.Views[0].Connection?.Camera));
            WaitForSwitch();

            DoubleClick(app.OnUi(() => monitor.CurrentViewList.Views[0]), Left);
            Assert.Equal(grid, app.OnUi(() => monitor.CurrentViewList.Template.Name));
            WaitForSwitch();
        }

        // A camera cell's menu captures the cell's picture; the capture dialog saves it as a JPEG file named after the
        // camera in the pictures folder of the settings.
        [Fact]
        public void CellMenuCapturesThePictureAndTheDialogSavesItAsJpeg()
        {
            IAMView view = app.OnUi(() => VM.instance.GetMonitorList[0].CurrentViewList.Views
                .First(v => v.Connection != null && v.Connection.Camera == app.PtzCamera));
            MainFormFixture.WaitUntil(() => app.OnUi(() => view.Player?.GetPicture(false) != null), "live picture");
            string name = app.PtzCamera.ChannelName + "_";

            using (app.AnswerDialogs(dialog =>
            {
                if (dialog is FrameCaptureForm capture)
                {
                    // Save, then (after its message) close
                    if (Directory.GetFiles(app.Dir, name + "*.jpg").Length == 0)
                        capture.BeginInvoke(new Action(() => MainFormFixture.All(capture).OfType<Button>().Single(b => b.Name == "btnSave").PerformClick()));
                    else
                        capture.Close();
                    return false;
                }
                return MainFormFixture.Press(dialog, DialogResult.OK);
            }))
            {
                app.OnUi(() =>
                {
                    Peldatro.ViewManager.Monitor monitor = VM.instance.GetMonitorList[0];
                    var menu = new MonitorContextMenu(monitor, CamConnectionPool.instance.GetConnectionList(), monitor.CurrentViewList, view);
                    menu.Items.Cast<ToolStripItem>().Single(i => i.Name == "menuCapturePicture").PerformClick();
                });
            }

            string file = Assert.Single(Directory.GetFiles(app.Dir, name + "*.jpg"));
            using (var picture = System.Drawing.Image.FromFile(file))
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, picture.RawFormat.Guid);
        }

        // Options -> the user grid, 3*3: a selecting drag turned from the right neighbour cell down to the one below, over
        // as many cells, leaves the right cell and takes the one below.
        [Fact]
        public void UserGridDragTurnedDownSelectsTheCellsNowUnderIt()
        {
            var grid = app.OnUi(() => new global::RenveBex.Forms.MasterGrids.UserGridForm());
            app.OnUi(() =>
            {
                grid.Show(app.Form);
                grid.ComboBoxHeight.SelectedItem = "3";
                grid.ComboBoxWidth.SelectedItem = "3";
            });
            try
            {
                var panel = grid.RepresentVideoPanelDevices;
                var cells = app.OnUi(() => panel.Controls.OfType<Cell>().ToList());
                var first = cells.OrderBy(c => c.Top).ThenBy(c => c.Left).First();
                var right = cells.Where(c => c.Top == first.Top && c.Left > first.Left).OrderBy(c => c.Left).First();
                var below = cells.Where(c => c.Left == first.Left && c.Top > first.Top).OrderBy(c => c.Top).First();
                MouseEventArgs At(Control cell) => new MouseEventArgs(MouseButtons.Left, 1, cell.Left + cell.Width / 2, cell.Top + cell.Height / 2, 0);

                app.OnUi(() =>
                {
                    panel.MouseDown(first.PointInGrid, first, At(first));
                    panel.MouseMove(right, At(right));
                    panel.MouseMove(below, At(below));
                    panel.MouseUp(below.PointInGrid, below, At(below));
                });

                Assert.Equal(new[] { ETypeSelection.Selected, ETypeSelection.Default, ETypeSelection.Selected },
                    app.OnUi(() => new[] { first.TypeSelection, right.TypeSelection, below.TypeSelection }));
            }
            finally
            {
                app.OnUi(() => grid.Close());
            }
        }

        /// <summary>Options opened from the main window (shown beside it here) and handed to <paramref name="use"/>.</summary>
        private void WithOptions(Action<global::RenveBex.Options.OptionsForms> use)
        {
            var options = app.OnUi(() => new global::RenveBex.Options.OptionsForms());
            app.OnUi(() => options.Show(app.Form));
            try
            {
                use(options);
            }
            finally
            {
                app.OnUi(() => options.Close());
            }
        }

        private static T Of<T>(Form form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

        private void SelectDevice(Form options, IAMCamera camera) => app.OnUi(() =>
            Of<ListView>(options, "lvDevices").Items.Cast<ListViewItem>().Single(i => i.Tag == camera).Selected = true);

        private IAMCamera[] MainGridCameras() => app.OnUi(() => VM.instance.GetMonitorList[0].CurrentViewList.Views
            .Where(v => v.Connection != null).Select(v => v.Connection.Camera).ToArray());

        // Options -> Devices: the selected device's monitor list. Unchecked, the monitor drops the device from its grid;
        // checked again and its question answered Yes, the device is back there with live video.
        [Fact]
        public void OptionsMonitorListTakesTheDeviceOffTheMonitorAndPutsItBack()
        {
            WithOptions(options =>
            {
                var monitors = Of<CheckedListBox>(options, "clbMonitors");
                SelectDevice(options, app.DoorCamera);
                Assert.True(app.OnUi(() => monitors.GetItemChecked(0)));

                app.OnUi(() => monitors.SetItemChecked(0, false));
                Assert.DoesNotContain(app.DoorCamera, MainGridCameras());

                using (app.AnswerDialogs(dialog => MainFormFixture.Press(dialog, DialogResult.Yes)))
                    app.OnUi(() => monitors.SetItemChecked(0, true));
                MainFormFixture.WaitUntil(() => app.OnUi(() => VM.instance.GetMonitorList[0].CurrentViewList.Views
                    .Any(v => v.Connection?.Camera == app.DoorCamera && v.Player?.GetPicture(false) != null)), "door camera's video back");
            });
        }

        // A group added in Options and given a device on the main monitor shows in a cell's menu, which switches the main
        // grid to that group's devices and back; Options then removes the group.
        [Fact]
        public void GroupAddedInOptionsSwitchesTheGridFromTheCellMenu()
        {
            void ChooseGroup(string name) => app.OnUi(() =>
            {
                Peldatro.ViewManager.Monitor monitor = VM.instance.GetMonitorList[0];
                var menu = new MonitorContextMenu(monitor, CamConnectionPool.instance.GetConnectionList(), monitor.CurrentViewList, monitor.CurrentViewList.Views[0]);
                menu.Show(app.Form, new System.Drawing.Point(10, 10));
                var groups = (ToolStripMenuItem)menu.Items["menuSetGroup"];
                Assert.True(groups.Available);
                groups.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == name).PerformClick();
                menu.Close();
            });

            WithOptions(options =>
            {
                app.OnUi(() => Of<Button>(options, "btAddGroup").PerformClick());
                Assert.Equal("Group2", app.OnUi(() => Of<ComboBox>(options, "cbGroups").SelectedItem));
                SelectDevice(options, app.DoorCamera);
                using (app.AnswerDialogs(dialog => MainFormFixture.Press(dialog, DialogResult.Yes)))
                    app.OnUi(() => Of<CheckedListBox>(options, "clbMonitors").SetItemChecked(0, true));
            });
            try
            {
                ChooseGroup("Group2");
                Assert.Equal(new[] { app.DoorCamera }, MainGridCameras());
                ChooseGroup("Group1");
                Assert.Contains(app.PtzCamera, MainGridCameras());
            }
            finally
            {
                WithOptions(options =>
                {
                    app.OnUi(() => Of<ComboBox>(options, "cbGroups").SelectedItem = "Group2");
                    using (app.AnswerDialogs(dialog => MainFormFixture.Press(dialog, DialogResult.Yes)))
                        app.OnUi(() => Of<Button>(options, "btRemoveGroup").PerformClick());
                });
            }
            Assert.Equal(-1, VM.instance.GetGroupIDByName("Group2"));
        }

        // An operator without the camera-list right adds and removes no device in Options, without the program-settings
        // right changes no general setting; signed in as administrator while the dialog is open, both come back.
        [Fact]
        public void OptionsFollowTheOperatorsRights()
        {
            app.OnUi(() =>
            {
                SecuritySettings.SetRight(UserFunctions.IsEnableOptionCamList, false);
                SecuritySettings.SetRight(UserFunctions.ProgramSettings, false);
                SecuritySettings.CurrentRole = UserRole.Operator;
            });
            try
            {
                WithOptions(options =>
                {
                    Control[] controls = { Of<Control>(options, "btAddDevice"), Of<Control>(options, "btRemoveDevices"), Of<Control>(options, "btUserGrid") };
                    Assert.Equal(new[] { false, false, false }, app.OnUi(() => controls.Select(c => c.Enabled).ToArray()));
                    app.OnUi(() => SecuritySettings.CurrentRole = UserRole.Administrator);
                    Assert.Equal(new[] { true, true, true }, app.OnUi(() => controls.Select(c => c.Enabled).ToArray()));
                });
            }
            finally
            {
                app.OnUi(() => SecuritySettings.CurrentRole = UserRole.Administrator);
            }
        }

        // The exit button asks first: No keeps the window; Yes ends the talk, closes the cameras' streams and the
        // window, and the program's message loop returns. Runs last (ExitLastOrderer).
        [Fact]
        public void ExitButtonAsksThenEndsTalkStreamsAndTheProgram()
        {
            IAMCamera camera = app.PtzCamera;
            app.Select(camera);
            var exit = app.Field<Control>("btExit");
            using (app.AnswerDialogs(dialog => MainFormFixture.Press(dialog, DialogResult.No)))
                app.Click("btExit_Click", exit);
            Assert.True(app.OnUi(() => app.Form.Visible));

            Talk();
            WaitForTalk(camera, true);
            int mark = Mark(app.Ptz);
            using (app.AnswerDialogs(dialog => MainFormFixture.Press(dialog, DialogResult.Yes)))
                app.Click("btExit_Click", exit);
            Assert.True(app.ui.Join(30000), "message loop still running");
            Assert.True(app.Form.IsDisposed);
            MainFormFixture.WaitUntil(() => Since(app.Ptz, mark, "TALK end").Count > 0, "talk end", 10);
            MainFormFixture.WaitUntil(() => Since(app.Ptz, mark, "RTSP TEARDOWN").Count > 0, "stream closed", 10);
        }

    }
}
