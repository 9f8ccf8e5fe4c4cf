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
using Manager = EventManager.EventManager;

namespace Peldatro.Tests.EventManagerTests
{
    // Needs Firebird embedded (libfbembed.so on LD_LIBRARY_PATH), an X display (xvfb-run) for the alarm
    // windows, and Debian's ffmpeg for the B series stand-in's clips. The action table is kept in
    // SETTINGS.FDB as the view manager keeps it: created from its field list, read with "select *",
    // written back by row state.
    public class EventManagerTests : IDisposable
    {
        private const string CameraSignalActionFields = "CameraID Integer, CameraSignalType Varchar(100)," +
                                                        "SignalActionType Varchar(100), Parameters Blob, PlaySoundDuration Integer";

        private readonly string dir = Path.Combine(Path.GetTempPath(), "eventmanager-" + Guid.NewGuid().ToString("N"));
        private readonly global::DBManager.DBManager db;
        private readonly List<CamConnection> connections = new List<CamConnection>();
        private Thread uiThread;
        private Form ui;

        public EventManagerTests()
        {
            string file = Path.Combine(dir, "DB", "SETTINGS.FDB");
            db = new global::DBManager.DBManager(file);
            db.Connect(file);
            db.CheckTableStructure("CameraSignalAction", CameraSignalActionFields);
        }

        public void Dispose()
        {
            AlarmFormController.Dispose();
            Manager.Instance.Dispose();
            Manager.Instance.SetDataSource(null);
            if (ui != null)
            {
                // Closing the main form ends this loop; Mono's ExitThread without one posts the quit to another thread.
                ui.Invoke(new Action(ui.Close));
                // A window loop left running takes the X events that later tests' controls wait for.
                if (!uiThread.Join(5000))
                    uiThread.Abort();
            }
            if (connections.Count > 0)
                CamConnectionPool.instance.RemoveConnection(connections);
            db.Dispose();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private DataTable LoadTable()
        {
            DataTable table = db.QuerryExecuteSellectWithConnect("select * from CameraSignalAction", null).Tables[0].Copy();
            table.TableName = "CameraSignalAction";
            return table;
        }

        private void SaveTable(DataTable table)
        {
            DataTable deleted = table.GetChanges(DataRowState.Deleted);
            if (deleted != null)
            {
                foreach (DataRow row in deleted.Rows)
                {
                    row.RejectChanges();
                    db.QuerryExecuteVoid("delete from CameraSignalAction where (SignalActionType=? and CameraSignalType=? and CameraID=?)",
                        new object[] { row["SignalActionType"], row["CameraSignalType"], row["CameraID"] });
                }
            }
            foreach (DataRow row in table.Rows)
            {
                if (row.RowState == DataRowState.Added)
                    db.InsertWithoutGen("CameraSignalAction", row);
                else if (row.RowState == DataRowState.Modified)
                    db.QuerryExecuteVoid("update CameraSignalAction set Parameters=?, PlaySoundDuration=? where (SignalActionType=? and CameraSignalType=? and CameraID=?)",
                        new object[] { row["Parameters"], row["PlaySoundDuration"], row["SignalActionType"], row["CameraSignalType"], row["CameraID"] });
            }
            table.AcceptChanges();
        }

        /// <summary>Adds an action the way the events dialog does: a row of the manager's settings copy.</summary>
        private static IEventAction AddAction(DataTable settings, IAMCamera camera, CameraSignalType signal, SignalActionType type, Action<EventActionSettings> configure)
        {
            ICamEvent camEvent = Manager.Instance.CreateEventByType(signal, camera);
            IEventAction action = Manager.Instance.CreateActionByType(type, camEvent);
            configure(action.Settings);
            camEvent.AddAction(action);
            DataRow row = settings.NewRow();
            row["CameraID"] = camera.CameraID;
            row["CameraSignalType"] = signal.ToString();
            row["SignalActionType"] = type.ToString();
            action.SaveSettings(row);
            settings.Rows.Add(row);
            return action;
        }

        /// <summary>The program's window thread: monitoring starts there, the alarm windows open there.</summary>
        private void StartMonitoringOnUiThread()
        {
            var ready = new ManualResetEventSlim();
            uiThread = new Thread(() =>
            {
                ui = new Form();
                ui.CreateControl();
                Manager.Instance.StartMonitoring();
                ready.Set();
                Application.Run(ui);
            }) { IsBackground = true, Name = "EventManager UI" };
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            Assert.True(ready.Wait(10000));
        }

        private static int FreePort(SocketType type, ProtocolType protocol)
        {
            using (var socket = new Socket(AddressFamily.InterNetwork, type, protocol))
            {
                socket.Bind(new IPEndPoint(IPAddress.Loopback, 0));
                return ((IPEndPoint)socket.LocalEndPoint).Port;
            }
        }

        [Fact]
        public void InputAlarmOfAPoolCameraOpensItsConfiguredPopupWindowOnly()
        {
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
                var conString = new ConString
                {
                    ip = "127.0.0.1", port = (ushort)options.DataPort, HttpPort = (ushort)options.HttpPort,
                    RtspPort = (ushort)options.RtspPort, login = "admin", password = "admin"
                };
                CamConnection connection = CamConnectionPool.instance.CreateConnection(conString, CamType.BSeries, 9101, "B2230");
                connections.Add(connection);
                IAMCamera camera = connection.Camera;
                Assert.Equal(HHERR_CODE.HHERR_NOERROR, camera.Connect());

                // the camera's alarm opens a window; the message is set on the audio detector only
                DataTable table = LoadTable();
                Manager.Instance.SetDataSource(table);
                DataTable settings = Manager.Instance.GetSettings();
                AddAction(settings, camera, CameraSignalType.CGF, SignalActionType.PopupWindow, s => ((PopupWindowSettings)s).ShowTime = 0);
                AddAction(settings, camera, CameraSignalType.AudioDetect, SignalActionType.ShowMessage, s => ((ShowMessageSettings)s).Text = "noise");
                Manager.Instance.UpdateSettings(settings);
                SaveTable(table);

                Manager.Instance.SetDataSource(LoadTable());
                Manager.Instance.LoadSettings();
                var shown = new ManualResetEventSlim();
                IAMCamera shownCamera = null;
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
                    Assert.Equal(new[] { camera }, AlarmFormController.AllAlarmCameras);
                    Thread.Sleep(500);
                    string[] openForms = (string[])ui.Invoke(new Func<string[]>(() =>
                        Application.OpenForms.Cast<Form>().Select(f => f.GetType().Name).ToArray()));
                    Assert.Contains(nameof(AlarmForm), openForms);
                    Assert.DoesNotContain(nameof(AlarmMessageForm), openForms);
                }
                finally
                {
                    AlarmFormController.IsPopupFormsDisplayed -= handler;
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
            connections.Add(connection);
            IEventAction action = Manager.Instance.CreateActionByType(SignalActionType.PopupWindow, Manager.Instance.CreateEventByType(CameraSignalType.CGF, connection.Camera));
            ((PopupWindowSettings)action.Settings).ShowTime = 1;
            var closed = new ManualResetEventSlim();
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
            CamConnection connection = CamConnectionPool.instance.CreateConnection(new ConString { ip = "127.0.0.2", port = 80 }, CamType.NSeries, 9102);
            connections.Add(connection);
            IAMCamera camera = connection.Camera;
            string sound = Path.Combine(dir, "bell.wav");

            DataTable table = LoadTable();
            Manager.Instance.SetDataSource(table);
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
            Manager.Instance.UpdateSettings(settings);
            SaveTable(table);

            Manager.Instance.SetDataSource(LoadTable());
            Manager.Instance.LoadSettings();
            List<IEventAction> actions = Manager.Instance.GetActionsForCam(camera).ToList();
            var outAudio = (OutAudioSettings)actions.Single(a => a.Type == SignalActionType.OutAudio).Settings;
            var popup = (PopupWindowSettings)actions.Single(a => a.Type == SignalActionType.PopupWindow).Settings;
            Assert.Equal(sound, outAudio.SoundFile);
            Assert.Equal(25, outAudio.PlaySoundDuration);
            Assert.Equal(7, popup.ShowTime);
            Assert.True(popup.AudioOn);
            Assert.Equal(25, LoadTable().Select("SignalActionType='OutAudio'").Single()["PlaySoundDuration"]);

            // the events dialog removes a row of its copy; OK hands the copy back
            table = LoadTable();
            Manager.Instance.SetDataSource(table);
            settings = Manager.Instance.GetSettings();
            settings.Select("CameraID=9102 and CameraSignalType='CGF' and SignalActionType='OutAudio'")[0].Delete();
            Manager.Instance.UpdateSettings(settings);
            SaveTable(table);

            Assert.Equal(new[] { "PopupWindow" }, LoadTable().Rows.Cast<DataRow>().Select(r => (string)r["SignalActionType"]).ToArray());
            Assert.Equal(new[] { SignalActionType.PopupWindow }, Manager.Instance.GetActionsForCam(camera).Select(a => a.Type).ToArray());
        }
    }
}
