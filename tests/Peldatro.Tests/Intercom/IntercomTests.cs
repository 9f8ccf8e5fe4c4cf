using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.EventManagement;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Recording;
using Peldatro.Intercom.Settings;
using Peldatro.Tests.BSeries;
using Xunit;
using Events = Peldatro.Intercom.EventManagement.EventManager;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.Tests.Intercom
{
    /// <summary>
    /// The intercom program as Program.Main starts it (settings, intercom list, event context), on a window
    /// thread of its own, its settings database and archive in a temporary folder (Firebird's embedded engine
    /// through LD_LIBRARY_PATH, an X display: xvfb-run).
    /// </summary>
    public sealed class IntercomProgram : IDisposable
    {
        /// <summary>
        /// A GUID makes the folder unique to each fixture; the archive tests build their paths
        /// under Dir/Archive, the same folder set as CallLogArchivePath below.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "intercom-" + Guid.NewGuid().ToString("N"));
        private readonly Thread ui;
        /// <summary>
        /// Assigned on the window thread before ready is set, then read by Invoke and Dispose from
        /// the test threads once the constructor's wait has returned.
        /// </summary>
        private Form main;
        // CallLogForm's scroll bar sends to the window thread
        private OwnSendControl sends;

        public IntercomProgram()
        {
            // Set before the window thread starts, so the settings loaded there are read from Dir.
            AppEnv.SettingsPath = Dir;
            // ready is set whether setup succeeds or throws, and error carries the exception back
            // to the constructor, which asserts it is null.
            var ready = new ManualResetEventSlim();
            Exception error = null;
            // The settings, list form and event context are all created on this thread so their
            // controls belong to the thread that runs the message loop.
            ui = new Thread(() =>
            {
                try
                {
                    sends = new OwnSendControl();
                    MainSettingsForm.Instance.LoadAppSettings();
                    // No call sound is played during tests, and the archive goes under Dir, where
                    // the EnsureFreeBytes and call-log tests put their folders.
                    MainSettingsForm.Instance.AppSettings.PlayCallSound = false;
                    MainSettingsForm.Instance.AppSettings.CallLogArchivePath = Path.Combine(Dir, "Archive");
                    main = IntercomManager.Instance.IntercomListForm;
                    Events.SetupContext(DisplayManager.Instance.UIContext);
                }
                catch (Exception e)
                {
                    error = e;
                }
                // Set before Application.Run, which blocks until main closes; set after it, the
                // constructor would wait out its full 30 s.
                ready.Set();
                // On a setup failure no loop runs and the thread ends; the constructor's
                // Assert.Null then reports the exception.
                if (error == null)
                    Application.Run(main);
            }) { IsBackground = true, Name = "Intercom UI" };
            // WinForms needs an STA thread to own forms, and the apartment state must be set
            // before Start.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ready.Wait(30000));
            Assert.Null(error);
        }

        /// <summary>
        /// Runs f on the window thread through main.Invoke, blocks until it finishes, and casts the
        /// result; tests that want no value return 0 from their lambda.
        /// </summary>
        public T Invoke<T>(Func<T> f) => (T)main.Invoke(f);

        public void Dispose()
        {
            // The event manager is shut down and the intercom manager disposed on the window
            // thread, before the thread is joined.
            main.Invoke(new Action(() =>
            {
                Events.ShutDown();
                IntercomManager.Instance.Dispose();
            }));
            // If the thread hasn't ended within 10 s, it is aborted so the test run goes on.
            if (!ui.Join(10000))
                ui.Abort();
            sends?.Dispose();
            AppEnv.SettingsPath = null;
            // Failures are swallowed, so files still held open leave the folder behind without
            // failing the run.
            try { Directory.Delete(Dir, true); } catch { }
        }
    }

    /// <summary>
    /// IClassFixture gives all tests here one IntercomProgram, so intercoms added by one test stay
    /// in the manager for the next.
    /// </summary>
    public class IntercomTests : IClassFixture<IntercomProgram>
    {
        private readonly IntercomProgram program;

        public IntercomTests(IntercomProgram program)
        {
            this.program = program;
        }

        /// <summary>
        /// Checks the condition first and returns at once if it holds; otherwise it checks again
        /// every 100 ms until the deadline. For example, with ms = 5000 that is about 50 checks
        /// before it returns false.
        /// </summary>
        private static bool WaitFor(Func<bool> condition, int ms)
        {
            var until = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > until)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }

        // The intercom's input alarm is a call: an incoming-call event, and a missed call once its time-out passes unanswered.
        [Fact]
        public void DeviceAlarm_IsIncomingCall_ThenMissedAfterTimeout()
        {
            // CallTimeout is static and shared, so the old value is kept and restored in finally;
            // 3 makes the missed call come within the 10 s wait below.
            double timeout = IncomingCallEvent.CallTimeout;
            IncomingCallEvent.CallTimeout = 3;
            using (var standIn = new StandIn("DKS15374"))
            {
                var settings = new IntercomSettings
                {
                    Name = "Door",
                    IPorURL = "127.0.0.1",
                    WebPort = (ushort)standIn.Device.HttpPort,
                    DataPort = (ushort)standIn.Device.DataPort,
                    RtspPort = (ushort)standIn.Device.RtspPort,
                    ShowWindowOnIncomingCall = false,
                    IsCallLogEnabled = false,
                };
                var intercom = program.Invoke(() => IntercomManager.Instance.AddIntercom(settings));
                try
                {
                    intercom.Connect();
                    Assert.True(WaitFor(() => intercom.ConnectionState == Peldatro.Intercom.Components.Intercom.ConnectionStates.Normal, 30000), "not connected");
                    // The input is switched only after the intercom has requested the monitor, so
                    // the alarm isn't raised before anything listens for it.
                    Assert.True(WaitFor(() => standIn.Requests("io/iodata.cgi?monitor").Any(), 10000), "no alarm listener");

                    standIn.Device.Execute("input 0 on");

                    // The order is checked: first an incoming call and no missed one yet, then
                    // after the time-out a missed call and the incoming one gone.
                    Assert.True(WaitFor(() => Events.HasEventsFor(intercom, typeof(IncomingCallEvent)), 15000), "no incoming call");
                    Assert.False(Events.HasEventsFor(intercom, typeof(MissedCallEvent)));
                    Assert.True(WaitFor(() => Events.HasEventsFor(intercom, typeof(MissedCallEvent)), 10000), "not missed");
                    Assert.False(Events.HasEventsFor(intercom, typeof(IncomingCallEvent)));
                }
                finally
                {
                    IncomingCallEvent.CallTimeout = timeout;
                    intercom.Disconnect();
                    Events.Unpublish();
                }
            }
        }

        // An intercom gone offline mid-session: its disconnect (at exit, or the online check's) still stops the player,
        // whose decoding threads would otherwise keep the process alive.
        [Fact]
        public void Disconnect_OfflineIntercom_StopsThePlayer()
        {
            var standIn = new StandIn("DKS15374");
            var settings = new IntercomSettings
            {
                Name = "Gate",
                IPorURL = "127.0.0.1",
                WebPort = (ushort)standIn.Device.HttpPort,
                DataPort = (ushort)standIn.Device.DataPort,
                RtspPort = (ushort)standIn.Device.RtspPort,
                ShowWindowOnIncomingCall = false,
                IsCallLogEnabled = false,
            };
            var intercom = program.Invoke(() => IntercomManager.Instance.AddIntercom(settings));
            // Reads the private _player field on each call; null means no player is running.
            Func<object> player = () => typeof(Peldatro.Intercom.Components.Intercom).GetField("_player", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(intercom);
            intercom.Connect();
            Assert.True(WaitFor(() => intercom.ConnectionState == Peldatro.Intercom.Components.Intercom.ConnectionStates.Normal && player() != null, 30000), "not playing");

            standIn.Dispose();
            // The intercom counts as offline once its Camera is null or its status is no longer
            // Connected.
            Assert.True(WaitFor(() => intercom.Camera == null || intercom.Camera.status != global::VideoSource.ConStatus.Connected, 30000), "still online");
            intercom.Disconnect();
            // Disconnecting an offline intercom must still clear _player within 15 s.
            Assert.True(WaitFor(() => player() == null, 15000), "player left running");
        }

        // An intercom that doesn't answer: its snapshot request can't connect, which the panel shows as no signal;
        // that is no error to report.
        [Fact]
        public void Snapshot_IntercomNotAnswering_ReportsNoError()
        {
            var standIn = new StandIn("DKS15374");
            var settings = new IntercomSettings
            {
                Name = "Porch",
                IPorURL = "127.0.0.1",
                WebPort = (ushort)standIn.Device.HttpPort,
                DataPort = (ushort)standIn.Device.DataPort,
                RtspPort = (ushort)standIn.Device.RtspPort,
                ShowWindowOnIncomingCall = false,
                IsCallLogEnabled = false,
            };
            // Disposed before the intercom is added, so its ports have no listener and the
            // snapshot request can't connect.
            standIn.Dispose();
            var reports = new StringWriter();
            var listener = new System.Diagnostics.TextWriterTraceListener(reports);
            // Trace.Listeners is process-wide, so this listener is removed in finally; its
            // captured text is searched for a report naming EndGetSnapshot_HttpApi.
            System.Diagnostics.Trace.Listeners.Add(listener);
            var intercom = program.Invoke(() => IntercomManager.Instance.AddIntercom(settings));
            try
            {
                var answered = new ManualResetEventSlim();
                // GotSnapshot must be raised even when the request fails; that ending is what the
                // 30 s wait checks.
                intercom.GotSnapshot += (sender, snapshot) => answered.Set();
                intercom.BeginGetSnapshot();
                Assert.True(answered.Wait(30000), "snapshot request not ended");
                Assert.DoesNotContain("EndGetSnapshot_HttpApi", reports.ToString());
            }
            finally
            {
                System.Diagnostics.Trace.Listeners.Remove(listener);
                intercom.Disconnect();
            }
        }

        // Settings -> Add -> Search: a found intercom is added with the MAC and network values its search reply carries,
        // as one added by hand gets them from the device.
        [Fact]
        public void WizardSearch_FoundIntercom_KeepsTheDevicesMacAndNetwork()
        {
            using (var standIn = new StandIn("DKS15374", "", Peldatro.BSeries.DeviceFinder.SearchPort))
            {
                var network = standIn.Device.Store("network_cgi");
                var wizard = program.Invoke(() => { var w = new WizardForm(null, WizardRunMode.AddIntercomWizard); w.Show(); return w; });
                // Calls a private click handler by reflection on the window thread, with a null
                // sender as a click would give.
                void Click(string handler) => program.Invoke(() => typeof(WizardForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(wizard, new object[] { null, EventArgs.Empty }));
                var list = (ListView)typeof(WizardForm).GetField("cam_listview", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard);
                try
                {
                    Click("btSearch_Click");
                    Assert.True(WaitFor(() => program.Invoke(() => list.Items.Count) > 0, 20000), "not found");
                    program.Invoke(() => list.Items[0].Selected = true);
                    Click("btAddSelectedCam_Click");

                    // Exactly one settings object must have been added; Single throws otherwise.
                    var added = wizard.NewSettings.Single();
                    Assert.Equal(new[] { network["MACAddress"], network["SubnetMask"], network["DefaultRouter"], network["DNSServer1"] },
                        new[] { added.MacAddress, added.Mask, added.Gate, added.PreferredDns });
                }
                finally
                {
                    program.Invoke(() => { wizard.Close(); return 0; });
                }
            }
        }

        // Settings -> Network settings of an intercom reached by its IP address: its fields can be edited, so neither
        // read-only warning (ZenroRel on, connected by a host name) shows, and each port box shows its port, no label over it.
        [Fact]
        public void NetworkSettings_IntercomByIp_ShowsNoReadOnlyWarningAndItsPorts()
        {
            using (var standIn = new StandIn("DKS15374"))
            {
                var settings = new IntercomSettings
                {
                    Name = "Porch",
                    IPorURL = "127.0.0.1",
                    WebPort = (ushort)standIn.Device.HttpPort,
                    DataPort = (ushort)standIn.Device.DataPort,
                    RtspPort = (ushort)standIn.Device.RtspPort,
                    ShowWindowOnIncomingCall = false,
                    IsCallLogEnabled = false,
                };
                var intercom = program.Invoke(() => IntercomManager.Instance.AddIntercom(settings));
                intercom.Connect();
                Assert.True(WaitFor(() => intercom.ConnectionState == Peldatro.Intercom.Components.Intercom.ConnectionStates.Normal, 30000), "not connected");
                var form = program.Invoke(() => { var f = new NetworkSettingsForm(intercom.Camera, intercom.Settings); f.Show(); return f; });
                try
                {
                    // Both warning labels must be hidden for an intercom reached by IP address.
                    Assert.Equal(new[] { false, false }, program.Invoke(() => new[] { "lblZenroRelWarning", "lblConnectionMethodWarning" }
                        .Select(n => ((Label)typeof(NetworkSettingsForm).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Visible).ToArray()));
                    // For each port box this builds its text, plus " under a label" when any
                    // visible label placed directly on the form overlaps it; port 8080 covered by
                    // a label would give "8080 under a label" and not match the expected bare
                    // number.
                    Assert.Equal(new[] { settings.WebPort, settings.DataPort, settings.RtspPort }.Select(p => p.ToString()), program.Invoke(() => new[] { "httpPortTb", "dataPortTb", "rtspPortTb" }
                        .Select(n => (TextBox)typeof(NetworkSettingsForm).GetField(n, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form))
                        .Select(box => box.Text + (form.Controls.OfType<Label>().Any(l => l.Visible && l.Bounds.IntersectsWith(box.Bounds)) ? " under a label" : "")).ToArray()));
                }
                finally
                {
                    program.Invoke(() => { form.Close(); return 0; });
                    intercom.Disconnect();
                }
            }
        }

        // A full disk with an oldest archive day that holds no record (only Explorer's Thumbs.db): freeing space gives up.
        [Fact]
        public void EnsureFreeBytes_OldestDayWithoutRecords_GivesUp()
        {
            // A day folder far older than today's, holding only an empty Thumbs.db under the
            // intercom folder Door.
            string day = Path.Combine(program.Dir, "Archive", "2001-01-01");
            Directory.CreateDirectory(Path.Combine(day, "Door"));
            File.WriteAllText(Path.Combine(day, "Door", "Thumbs.db"), "");
            try
            {
                // long.MaxValue / 4 bytes can't be freed, so cleaning must give up; running it as
                // a Task lets the 20 s wait catch a loop that never ends.
                var ensure = System.Threading.Tasks.Task.Run(() => ArchiveRecordManager.EnsureFreeBytes(long.MaxValue / 4));
                Assert.True(ensure.Wait(20000), "still cleaning");
                Assert.False(ensure.Result);
            }
            finally
            {
                // Deleted so this day doesn't stay in the shared archive for later tests.
                Directory.Delete(day, true);
            }
        }

        // The call log reads the calls recorded in the archive folder and shows those its filters let through.
        [Fact]
        public void CallLog_FindsAndFiltersRecordedCalls()
        {
            // Today's folder under the archive, named by GetDateString, with a subfolder for an
            // intercom named Hall.
            string folder = Path.Combine(program.Dir, "Archive", ArchiveRecordManager.GetDateString(DateTime.Now), "Hall");
            Directory.CreateDirectory(folder);
            // Four JPEGs, expected to list as one answered call, two missed calls and one record
            // by the user.
            using (var bitmap = new Bitmap(64, 48))
                foreach (string name in new[] { "080000_m.jpg", "081500_a.jpg", "083000_u.jpg", "090000_m.jpg" })
                    bitmap.Save(Path.Combine(folder, name), ImageFormat.Jpeg);

            var form = program.Invoke(() => CallLogForm.Instance);
            T Field<T>(string name) => (T)typeof(CallLogForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            var recordList = Field<Peldatro.Intercom.Controls.RecordList>("recordList");
            // Reads the record list's private _records (null counts as empty) on the window thread
            // and sorts the attributes, so the check doesn't depend on the order in which records
            // load.
            Func<List<RecordAttributes>> shown = () => program.Invoke(() => ((List<BaseRecord>)typeof(Peldatro.Intercom.Controls.RecordList).GetField("_records", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(recordList) ?? new List<BaseRecord>()).Select(r => r.Attribute).OrderBy(a => a).ToList());
            // what a click on a filter box does: it turns over, then its MouseClick handler filters
            Action<string> click = name => program.Invoke(() =>
            {
                var box = Field<CheckBox>(name);
                box.Checked = !box.Checked;
                // Setting Checked alone doesn't raise MouseClick, so the protected OnMouseClick is
                // called by reflection to run the form's filter handler.
                typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                return 0;
            });
            try
            {
                program.Invoke(() => { form.ShowUp(); return 0; });
                Assert.True(WaitFor(() => shown().Count == 4, 15000), "recorded calls not listed");
                Assert.Equal(new[] { RecordAttributes.AnsweredCall, RecordAttributes.MissedCall, RecordAttributes.MissedCall, RecordAttributes.ByUser }, shown().ToArray());

                // Unchecking the by-user filter takes 4 records to 3; unchecking answered then
                // leaves the 2 missed calls.
                click("cbByUser");
                Assert.True(WaitFor(() => shown().Count == 3, 5000), "user's record not filtered out");

                click("cbAnswered");
                Assert.True(WaitFor(() => shown().Count == 2, 5000), "answered call not filtered out");
                Assert.All(shown(), a => Assert.Equal(RecordAttributes.MissedCall, a));
            }
            finally
            {
                program.Invoke(() => { form.Close(true); return 0; });
            }
        }

        // The call log's thumbnails for an intercom whose name holds an underscore: its records are queued to load.
        [Fact]
        public void CallLogThumbnails_IntercomNameWithUnderscore_AreQueued()
        {
            // No ports are set and Connect is never called; only the name with an underscore
            // matters.
            var settings = new IntercomSettings { Name = "Back_door", IPorURL = "127.0.0.1", ShowWindowOnIncomingCall = false, IsCallLogEnabled = false };
            var intercom = program.Invoke(() => IntercomManager.Instance.AddIntercom(settings));
            var record = new SnapshotRecord(DateTime.Now, intercom, Path.Combine(program.Dir, "call.jpg"), RecordAttributes.MissedCall, new List<string>());
            // The internal SourceStreamCollection is created through its non-public constructor by
            // reflection.
            var type = typeof(IntercomManager).Assembly.GetType("Peldatro.Intercom.Components.SourceStreamCollection");
            using (var streams = (IDisposable)Activator.CreateInstance(type, true))
            {
                // A source stream is made for the record first, then the record is given for
                // thumbnail loading; _nextStreamsToLoad must then hold exactly one entry.
                type.GetMethod("GetSourceStream", new[] { typeof(BaseRecord) }).Invoke(streams, new object[] { record });
                type.GetMethod("SetRecordsToLoadThumbs").Invoke(streams, new object[] { new List<BaseRecord> { record } });
                var queued = (System.Collections.IDictionary)type.GetField("_nextStreamsToLoad", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(streams);
                Assert.True(WaitFor(() => queued.Count == 1, 5000), "thumbnail not queued");
            }
        }

        // Closing with the recorder never started (its start failed before it made the preview cache): there is no
        // preview decoder to release, and releasing them fails on nothing.
        [Fact]
        public void PreviewFactory_DeInitializeBeforeInitialize_ReleasesNothing()
        {
            // Record.Exception returns null when the call throws nothing.
            Assert.Null(Record.Exception(() => PreviewFactory.DeInitialize()));
        }

        // The call log's settings tab opened with autoclean by size and by time turned off: both stay off, as saving writes them.
        [Fact]
        public void CallLogSettings_AutocleanOff_StaysOffWhenOpened()
        {
            var settings = program.Invoke(() => MainSettingsForm.Instance.AppSettings);
            int size = settings.CallLogAutocleanMaxSize, time = settings.CallLogAutocleanMaxTime;
            // Negative limits mean autoclean is off; the old values are kept and restored in
            // finally, because the settings object is shared.
            settings.CallLogAutocleanMaxSize = -5;
            settings.CallLogAutocleanMaxTime = -4;
            try
            {
                // _newAppSettings is the copy the settings tab edits; it must keep -5 and -4
                // unchanged once the form is shown.
                var shown = program.Invoke(() => { CallLogForm.Instance.ShowUp(); return (AppSettings)typeof(CallLogForm).GetField("_newAppSettings", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(CallLogForm.Instance); });
                Assert.Equal(new[] { -5, -4 }, new[] { shown.CallLogAutocleanMaxSize, shown.CallLogAutocleanMaxTime });
            }
            finally
            {
                settings.CallLogAutocleanMaxSize = size;
                settings.CallLogAutocleanMaxTime = time;
                program.Invoke(() => { CallLogForm.Instance.Close(false); return 0; });
            }
        }
    }
}
