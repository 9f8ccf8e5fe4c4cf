/*
 * Runs the event manager on a throwaway copy of the settings database, the way the program starts
 * and saves it. The constructor copies the template settings file into a fresh temp folder and
 * keeps it attached. StartProgram loads the camera pool, the view manager and the event manager
 * from that file, and AddCamera and AddAction must run after it because they write through the
 * static view manager. Alarm windows open on a separate STA thread running a window loop. Dispose
 * tears down the alarm controller, the manager, that thread, the view manager and the pooled
 * connections before the folder is deleted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using EventManager;
using Peldatro.Camera;
using Peldatro.CamManager;
using VideoSource;
using Xunit;
using Peldatro.Tests.ViewManager;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;
using Manager = EventManager.EventManager;
using VM = Peldatro.ViewManager.ViewManager;

namespace Peldatro.Tests.EventManagerTests
{
    // Needs Firebird embedded (libfbembed.so on LD_LIBRARY_PATH), an X display (xvfb-run) for the alarm
    // windows, and Debian's ffmpeg for the B series stand-in's clips. As RenveBex joins them: at start the camera
    // pool and the view manager load SETTINGS.FDB and the event manager works on the view manager's action tables
    // (MainApp); OK in the events dialog hands its copy back and has the view manager write the tables (MainForm).
    public class EventManagerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own folder and settings file.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "eventmanager-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// StartProgram, AddCamera and the view manager's writes all use this path, so everything a
        /// test saves ends up in this one file.
        /// </summary>
        private string Db => Path.Combine(dir, "SETTINGS.FDB");
        // keeps the settings file attached between the program's short connections (see MainFormTests.KeepAttached)
        private readonly global::DBManager.DBManager db = new global::DBManager.DBManager();
        /// <summary>
        /// Connections a test creates directly in the pool, without StartProgram, so that Dispose
        /// can remove them.
        /// </summary>
        private readonly List<CamConnection> connections = new List<CamConnection>();
        /// <summary>
        /// Set by StartProgram; tells a restart and Dispose that the view manager and the pool hold
        /// loaded state to drop.
        /// </summary>
        private bool started;
        /// <summary>
        /// Both uiThread and ui are set only by StartMonitoringOnUiThread; while ui is null,
        /// Dispose has no window loop to close.
        /// </summary>
        private Thread uiThread;
        private Form ui;

        /// <summary>
        /// The folder and its DB subfolder exist, and the environment points at them, before the
        /// template is copied in and opened.
        /// </summary>
        public EventManagerTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "DB"));
            AppEnv.SettingsPath = dir;
            File.Copy(ViewManagerTests.templates.Value, Db);
            db.Connect(Db);
        }

        public void Dispose()
        {
            // Detaching both data sources with null keeps the static manager from holding this
            // test's tables into the next test.
            AlarmFormController.Dispose();
            Manager.Instance.Dispose();
            Manager.Instance.SetDataSource(null);
            Manager.Instance.SetDataSource2(null);
            if (ui != null)
            {
                // Closing the main form ends this loop; Mono's ExitThread without one posts the quit to another thread.
                ui.Invoke(new Action(ui.Close));
                // A window loop left running takes the X events that later tests' controls wait for.
                if (!uiThread.Join(5000))
                    uiThread.Abort();
            }
            // With a started program, every connection it loaded joins the list, so the pool is
            // emptied of them as well.
            if (started)
            {
                VM.instance.Dispose();
                connections.AddRange(CamConnectionPool.instance.GetConnectionList());
            }
            if (connections.Count > 0)
                CamConnectionPool.instance.RemoveConnection(connections);
            // Resets the static settings path so that no later code points at a folder that is
            // about to be deleted.
            AppEnv.SettingsPath = null;
            // The test's own connection is closed before the folder is deleted, because it keeps
            // the database file attached.
            db.Dispose();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        /// <summary>A start of the program on the settings file (MainApp.LoadSettings); a restart drops the running one.</summary>
        private void StartProgram()
        {
            // A restart disposes the old view manager and removes every pooled connection, so the
            // reload does not mix old cameras with the ones read from the file.
            if (started)
            {
                VM.instance.Dispose();
                CamConnectionPool.instance.RemoveConnection(CamConnectionPool.instance.GetConnectionList());
            }
            started = true;
            // The true argument lets Activator use the view manager's non-public constructor; the
            // new object replaces the static instance so each start reads the file afresh.
            VM.instance = (VM)Activator.CreateInstance(typeof(VM), true);
            CamConnectionPool.instance.LoadSettings(Db);
            VM.instance.LoadSettings(Db);
            // The manager gets the view manager's two action tables before its LoadSettings runs,
            // so it loads from the tables just read from the file.
            Manager.Instance.SetDataSource(VM.instance.GetAllSettings().Tables["CameraSignalAction"]);
            Manager.Instance.SetDataSource2(VM.instance.GetAllSettings().Tables["CameraSignalAction2"]);
            Manager.Instance.LoadSettings();
        }

        /// <summary>Options -> Devices -> Add: the device joins the pool, the camera table and the current group on the
        /// main monitor, and the tables are written.</summary>
        private IAMCamera AddCamera(ConString conString, CamType type, string model)
        {
            // The connection's camera supplies the CameraID that every row written below is keyed
            // on.
            IAMCamera camera = CamConnectionPool.instance.CreateConnection(conString, type, 0, model).Camera;
            VM.instance.AddTableRow("Camera", row =>
            {
                row["CameraID"] = camera.CameraID;
                row["CamModel"] = model;
            });
            // Fills the new camera row from the connection and writes it to the database file.
            CamConnectionPool.instance.UpdateCameraRowFromConnection(camera, Db);
            VM.instance.AddTableRow("CameraGroup", VM.instance.GetCurrentGroupID(), camera.CameraID);
            // Places the camera on the first monitor, within the current group.
            VM.instance.AddTableRow("CameraMonitor", VM.instance.GetMonitorList[0].MonitorID, camera.CameraID, VM.instance.GetCurrentGroupID());
            VM.instance.SetCameraMonitorSettings();
            return camera;
        }

        /// <summary>OK in the events dialog (MainForm's Events button): the copy goes back and is written.</summary>
        private static void CloseEventsDialogWithOk(DataTable settings)
        {
            // The manager takes the edited copy first, so SyncData then writes action tables that
            // already hold the edits.
            Manager.Instance.UpdateSettings(settings);
            VM.instance.SyncData("CameraSignalAction", "CameraSignalAction2");
            CamConnectionPool.instance.UpdateCameraInfo();
        }

        /// <summary>Adds an action the way the events dialog does: a row of the manager's settings copy.</summary>
        private static IEventAction AddAction(DataTable settings, IAMCamera camera, CameraSignalType signal, SignalActionType type, Action<EventActionSettings> configure)
        {
            // The manager builds the event and the action, so Settings has the concrete type that
            // configure casts to.
            ICamEvent camEvent = Manager.Instance.CreateEventByType(signal, camera);
            IEventAction action = Manager.Instance.CreateActionByType(type, camEvent);
            configure(action.Settings);
            camEvent.AddAction(action);
            DataRow row = settings.NewRow();
            row["CameraID"] = camera.CameraID;
            // Signal and action type are stored by their enum names, which the Select filter in
            // the save test relies on.
            row["CameraSignalType"] = signal.ToString();
            row["SignalActionType"] = type.ToString();
            action.SaveSettings(row);
            // The row exists only in the copy until CloseEventsDialogWithOk hands it back.
            settings.Rows.Add(row);
            return action;
        }

        /// <summary>The program's window thread: monitoring starts there, the alarm windows open there.</summary>
        private void StartMonitoringOnUiThread()
        {
            // Set only after StartMonitoring returns on the window thread, so no alarm fires
            // before monitoring runs.
            var ready = new ManualResetEventSlim();
            uiThread = new Thread(() =>
            {
                ui = new Form();
                // Forces the handle to be created, which Invoke from the test and from Dispose
                // needs.
                ui.CreateControl();
                Manager.Instance.StartMonitoring();
                ready.Set();
                Application.Run(ui);
            }) { IsBackground = true, Name = "EventManager UI" };
            // WinForms windows and their message loop need a single-threaded apartment.
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            Assert.True(ready.Wait(10000));
        }

        private static int FreePort(SocketType type, ProtocolType protocol)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, type, protocol))
            {
                // Binding port 0 on loopback lets the OS pick the port; disposing the socket
                // releases it for the device to bind.
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        [Fact]
        public void InputAlarmOfAPoolCameraOpensItsConfiguredPopupWindowOnly()
        {
            // A B series device on loopback, with a free port for each of its services and an
            // alarm lasting 30 seconds.
            var options = BSeriesCamera.DeviceOptions.Parse(new[]
            {
                "--ip", "127.0.0.1", "--model", "B2230", "--login", "admin", "--password", "admin",
                "--http", FreePort(SocketType.Stream, ProtocolType.Tcp).ToString(),
                "--rtsp", FreePort(SocketType.Stream, ProtocolType.Tcp).ToString(),
                "--data", FreePort(SocketType.Stream, ProtocolType.Tcp).ToString(),
                "--search", FreePort(SocketType.Dgram, ProtocolType.Udp).ToString(),
                "--alarm-seconds", "30"
            });
            var device = new BSeriesCamera.BSeriesDevice(options);
            device.Start();
            try
            {
                // Uses the same ports as the device, so the camera added below connects to it.
                var conString = new ConString
                {
                    ip = "127.0.0.1", port = (ushort)options.DataPort, HttpPort = (ushort)options.HttpPort,
                    RtspPort = (ushort)options.RtspPort, login = "admin", password = "admin"
                };
                StartProgram();
                IAMCamera camera = AddCamera(conString, CamType.BSeries, "B2230");
                Assert.Equal(HHERR_CODE.HHERR_NOERROR, camera.Connect());

                // the camera's alarm opens a window; the message is set on the audio detector only
                DataTable settings = Manager.Instance.GetSettings();
                AddAction(settings, camera, CameraSignalType.CGF, SignalActionType.PopupWindow, s => ((PopupWindowSettings)s).ShowTime = 0);
                AddAction(settings, camera, CameraSignalType.AudioDetect, SignalActionType.ShowMessage, s => ((ShowMessageSettings)s).Text = "noise");
                CloseEventsDialogWithOk(settings);

                var shown = new ManualResetEventSlim();
                IAMCamera shownCamera = null;
                // Records only the notification that windows are shown; the close notification is
                // ignored.
                IsPopupFormsDisplayedHandler handler = (displayed, cam) =>
                {
                    if (displayed)
                    {
                        shownCamera = cam;
                        shown.Set();
                    }
                };
                AlarmFormController.IsPopupFormsDisplayed += handler;
                try
                {
                    StartMonitoringOnUiThread();
                    device.Execute("input 0 on");

                    Assert.True(shown.Wait(20000), "no alarm window");
                    Assert.Same(camera, shownCamera);
                    // The controller must list exactly this one camera as alarming.
                    Assert.Equal(new[] { camera }, AlarmFormController.AllAlarmCameras);
                    // Gives the window loop time to open any other alarm form before the list is
                    // read on the UI thread.
                    Thread.Sleep(500);
                    string[] openForms = (string[])ui.Invoke(new Func<string[]>(() =>
                        Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name).ToArray()));
                    Assert.Contains(nameof(AlarmForm), openForms);
                    Assert.DoesNotContain(nameof(AlarmMessageForm), openForms);
                }
                finally
                {
                    AlarmFormController.IsPopupFormsDisplayed -= handler;
                    // Runs even when an assert fails: the input goes off and the camera
                    // disconnects, and the outer finally stops the device.
                    device.Execute("input 0 off");
                    camera.Disconnect();
                }
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void AnAlarmWindowClosingAtItsShowTimeNamesNoCameraSoTheMainWindowKeepsItsVideo()
        {
            CamConnection connection = CamConnectionPool.instance.CreateConnection(new ConString { ip = "127.0.0.2", port = 80 }, CamType.NSeries, 9103);
            // Listed so that Dispose removes the connection from the pool.
            connections.Add(connection);
            IEventAction action = Manager.Instance.CreateActionByType(SignalActionType.PopupWindow, Manager.Instance.CreateEventByType(CameraSignalType.CGF, connection.Camera));
            ((PopupWindowSettings)action.Settings).ShowTime = 1;
            var closed = new ManualResetEventSlim();
            // Starts as the camera, so the Assert.Null below shows that the close notification
            // passed null.
            IAMCamera closedCamera = connection.Camera;
            IsPopupFormsDisplayedHandler handler = (displayed, cam) =>
            {
                if (!displayed)
                {
                    closedCamera = cam;
                    closed.Set();
                }
            };
            AlarmFormController.IsPopupFormsDisplayed += handler;
            try
            {
                StartMonitoringOnUiThread();
                action.RunTest();
                // the main window stops the video of the camera named here (SetCameraDisplayVideoState)
                Assert.True(closed.Wait(20000), "the alarm window did not close");
                Assert.Null(closedCamera);
            }
            finally
            {
                AlarmFormController.IsPopupFormsDisplayed -= handler;
            }
        }

        [Fact]
        public void ActionSettingsAreSavedToTheDatabaseAndReloadedAndARemovedActionIsGone()
        {
            StartProgram();
            // This camera is never connected; only the rows it gets in the tables matter here.
            IAMCamera camera = AddCamera(new ConString { ip = "127.0.0.2", port = 80 }, CamType.NSeries, null);
            // The sound file is never created; the path is only stored as a string and compared
            // after the reload.
            string sound = Path.Combine(dir, "bell.wav");

            DataTable settings = Manager.Instance.GetSettings();
            AddAction(settings, camera, CameraSignalType.CGF, SignalActionType.OutAudio, s =>
            {
                ((OutAudioSettings)s).SoundFile = sound;
                ((OutAudioSettings)s).PlaySoundDuration = 25;
            });
            AddAction(settings, camera, CameraSignalType.CGF, SignalActionType.PopupWindow, s =>
            {
                ((PopupWindowSettings)s).ShowTime = 7;
                ((PopupWindowSettings)s).AudioOn = true;
            });
            CloseEventsDialogWithOk(settings);

            // A restart rebuilds the view manager and the pool from the file, so the checks below
            // read saved values, not objects in memory.
            StartProgram();
            // Single also checks that the restart loaded exactly the one camera that was added.
            camera = CamConnectionPool.instance.GetCameraList().Single();
            List<IEventAction> actions = Manager.Instance.GetActionsForCam(camera).ToList();
            var outAudio = (OutAudioSettings)actions.Single(a => a.Type == SignalActionType.OutAudio).Settings;
            var popup = (PopupWindowSettings)actions.Single(a => a.Type == SignalActionType.PopupWindow).Settings;
            Assert.Equal(sound, outAudio.SoundFile);
            Assert.Equal(25, outAudio.PlaySoundDuration);
            Assert.Equal(7, popup.ShowTime);
            Assert.True(popup.AudioOn);

            // the events dialog removes a row of its copy; OK hands the copy back
            settings = Manager.Instance.GetSettings();
            // Delete only marks the row deleted in the copy; the filter matches the CameraID and
            // the enum names that AddAction wrote.
            settings.Select("CameraID=" + camera.CameraID + " and CameraSignalType='CGF' and SignalActionType='OutAudio'")[0].Delete();
            CloseEventsDialogWithOk(settings);

            StartProgram();
            camera = CamConnectionPool.instance.GetCameraList().Single();
            // After the save and a third start, only the popup action is left for the camera.
            Assert.Equal(new[] { SignalActionType.PopupWindow }, Manager.Instance.GetActionsForCam(camera).Select(a => a.Type).ToArray());
        }
    }
}
