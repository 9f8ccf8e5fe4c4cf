/*
 * Manages one networked door intercom: its camera connection, live video and audio playback,
 * two-way talk, door relay triggering, snapshots and stored settings. Connect and Disconnect queue
 * their work on the thread pool under a shared lock. Camera events for status, stream state,
 * frames, alarms, relay changes and async errors then drive player creation, connection state and
 * the public events. A background online check runs every 3 s to cap multi-user talk, reconnect a
 * missing camera and recheck auth every 60 s. Connection and auth failures are published only when
 * they repeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Peldatro.CameraStream;
using Peldatro.FilePlayer;
using Peldatro.Intercom.Controls;
using Peldatro.Intercom.EventManagement;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Recording;
using Peldatro.Intercom.Settings;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Properties;
using System.Drawing;
using System.Threading;
using VideoSource;
using Peldatro.Camera;
using Peldatro.Player;
using Peldatro.VideoDisplay;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries;
using Peldatro.ApplicationEnviroment;
using System.Net.Sockets;
using System.ComponentModel;
using log4net;

namespace Peldatro.Intercom.Components
{
	/// <summary>
	/// Members are called from UI, thread-pool, timer and camera event threads, so shared state is
	/// guarded by the lock objects below. Equality goes through operator ==, which compares
	/// settings.
	/// </summary>
	public class Intercom : IDisposable
	{
        /// <summary>
        /// Derived in Camera_OutputContactStateChanged from the event's error and closed flags. A
        /// contact that closed without error maps to Opened and picks the opening message; an error
        /// picks ErrorClosing or ErrorOpening from the same flag.
        /// </summary>
        protected enum CloseOutputContactState
        {
            Opened,
            Closed,
            ErrorOpening,
            ErrorClosing
        }

        /// <summary>
        /// Failures move in two steps. The first sets ConnLost or AuthFailed without notice. A
        /// repeat publishes an event and sets the matching AndProtocoled state. AuthRestored is the
        /// middle step back from AuthFailedAndProtocoled to Normal. The value lives in
        /// _connectionState, mostly set through OnConnectionStateChanged but sometimes written
        /// directly to change state silently.
        /// </summary>
        public enum ConnectionStates : byte
        {
            None = 0,
            ConnLostAndProtocoled = 2,
            ConnLost = 3,
            AuthFailedAndProtocoled = 4,
            AuthFailed = 5,
            AuthRestored = 7,
            Normal = 8,
            Rebooting = 9
        }

        /// <summary>
        /// Passed to the stop job as its argument. Only OpenDoor changes behaviour, and only in
        /// multi-user mode, where the job clears the multi-user flag instead of stopping out audio
        /// on the device.
        /// </summary>
        public enum StopOutAudioReason
        {
            UserRequest,
            OpenDoor,
            TalkProcessingFailed,
            TimeOut
        }

        public enum RingFileType : byte
        {
            WaitForResponce,
            Autoreply
        }

        /// <summary>
        /// Pairs a local sound file with its role; the role picks the name it is stored under on
        /// the device by UploadRingFiles.
        /// </summary>
        public class RingFile
        {
            public RingFileType Type { get; private set; }
            public string Path { get; private set; }

            public RingFile(RingFileType type, string path)
            {
                Type = type;
                Path = path;
            }

            /// <summary>
            /// Autoreply files are stored as bells2.wav and every other type as bells1.wav. Two
            /// files of the same type therefore upload to the same target name.
            /// </summary>
            public string GetTargetFileName()
            {
                string outFileName = "bells1.wav";
                if (Type == RingFileType.Autoreply)
                    outFileName = "bells2.wav";
                return outFileName;
            }
        }

        /// <summary>
        /// Pause in milliseconds at the start of each online-check pass; after it the pass also
        /// blocks while the check is paused.
        /// </summary>
        const int onlineCheckPeriod = 3000;
        /// <summary>
        /// In multi-user mode talk is stopped once 90000 ms (90 s) have passed since the last talk
        /// state change recorded by the manager.
        /// </summary>
        const int multiUserMaxTalkDurationMs = 90000;

		private ILog _log = LogManager.GetLogger(typeof(Intercom));
		/// <summary>
		/// _cameraConnectLock serializes the queued connect and disconnect work.
		/// _authValidationLock guards the auth probe, and _getTimeLock guards _reconnecting,
		/// _lastReconnect and _lastFrame. _lastExceptionLock serializes async camera errors, and
		/// _outAudioLock serializes out-audio start and stop. The last two guard suspend/restore
		/// playback and _lastSnapshot.
		/// </summary>
		private object _cameraConnectLock   = new object();
		private object _authValidationLock  = new object();
		private object _getTimeLock         = new object();
		private object _lastExceptionLock   = new object();
        private object _outAudioLock        = new object();
		private object _suspendRestorePlaybackLock = new object();
        private object _lastSnapshotLock    = new object();

        /// <summary>
        /// Does nothing unless debug logging is enabled. It then logs through log4net with the
        /// intercom address as a prefix, or "unknown" without settings, and echoes the same text to
        /// the console with a millisecond timestamp and the logger name.
        /// </summary>
        private void WriteDebug(string msg)
        {
            if (_log.IsDebugEnabled)
            {
                var now = DateTime.Now;
                // When settings are null, the "unknown" prefix is logged before the message text.
                string message = (_settings == null ? "unknown: " : _settings.IPorURL + ": ") + msg;
                _log.Debug(message);
                Console.WriteLine(now.ToString("yyyy-MM-dd HH:mm:ss,fff") + " " + ((log4net.Core.ILoggerWrapper)_log).Logger.Name + " - " + message);
            }
        }

        /// <summary>
        /// Frame 0 is this method, so the loop starts at 1. With frameCount 5 it lists frames 1 to
        /// 5, the caller and four above it, or fewer when the stack is shorter.
        /// </summary>
        private void WriteStackTrace(string msg, int frameCount)
        {
            if (_log.IsDebugEnabled)
            {
                string trace = "";
                var frames = new System.Diagnostics.StackTrace().GetFrames();
                for (int i = 1; i < frames.Length && i < frameCount + 1; i++)
                    trace += string.Format(" [{0}] ", i) + frames[i].GetMethod().Name + "\n";
                WriteDebug(msg + "\n" + trace);
            }
        }

        #region Events

        public event StatusStringChangedHandler      StatusStringChanged;
        public event ConnectionStateChangedHandler   ConnectionStateChanged;
        public event IncomingCallHandler             IncomingCall;
        public event GotSnapshotHandler              GotSnapshot;
        public event Action                          NameChanged;
        public event RecordStatusChangedHandler      RecordStatusChanged;
        public event Func<Exception, bool>           TalkProcessingFailed;
        public event Action                          TalkModeTimedOut;
        public event OutputContactStateChangedHandler OutputContactStateChanged;

        /// <summary>
        /// The status is stored before notifying, so LastStatusString is already current inside
        /// handlers. Each subscriber is invoked on its own: one that throws is published and the
        /// rest still run. The calling thread's cultures are set to the app culture first because
        /// this is raised from worker threads.
        /// </summary>
        private void OnStatusStringChanged(string status)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            this.LastStatusString = status;
            if (StatusStringChanged != null)
                foreach (StatusStringChangedHandler h in StatusStringChanged.GetInvocationList())
                {
                    try
                    {
                        h(this, status);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(
                            new Exception(string.Format(ErrorMessages.IntercomOnStatusStringChangedError, this.ToString()), ex)
                        );
                    }
                }
        }

        /// <summary>
        /// Same per-handler pattern as OnStatusStringChanged. The new state is written to
        /// _connectionState before any handler runs, so handlers reading ConnectionState see it.
        /// </summary>
        private void OnConnectionStateChanged(ConnectionStates newConState)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            _connectionState = newConState;
            if (ConnectionStateChanged != null)
                foreach (ConnectionStateChangedHandler h in ConnectionStateChanged.GetInvocationList())
                {
                    try
                    {
                        h(this, _connectionState);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(
                            new Exception(string.Format(ErrorMessages.IntercomOnConnectionStateChangedError, this.ToString()), ex)
                        );
                    }
                }
        }

        private void OnIncomingCall()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (IncomingCall != null)
                foreach (IncomingCallHandler h in IncomingCall.GetInvocationList())
                {
                    try
                    {
                        h(this);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(
                            new Exception(string.Format(ErrorMessages.IntercomOnIncomingCallError, this.ToString()), ex)
                        );
                    }
                }
        }

        /// <summary>
        /// Each handler gets its own Bitmap copy made under _lastSnapshotLock. It can keep or
        /// dispose that copy apart from _lastSnapshot, which EndGetSnapshot_HttpApi and
        /// SuspendPlaybackAsync dispose. Handlers receive null when the source is null or its pixel
        /// format is undefined.
        /// </summary>
        private void OnGotSnapshot(Bitmap snapshot)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (GotSnapshot != null)
                foreach (GotSnapshotHandler h in GotSnapshot.GetInvocationList())
                {
                    try
                    {
                        Bitmap snapshotCopy = null;
                        lock (_lastSnapshotLock)
                        {
                            if (snapshot != null && snapshot.PixelFormat != System.Drawing.Imaging.PixelFormat.Undefined)
                                snapshotCopy = new Bitmap(snapshot);
                        }
                        h(this, snapshotCopy);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(
                            new Exception(string.Format(ErrorMessages.IntercomOnGotSnapshotError, this.ToString()), ex)
                        );
                    }
                }
        }


        private void OnNameChanged()
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (NameChanged != null)
                foreach (Action h in NameChanged.GetInvocationList())
                {
                    try
                    {
                        h();
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(
                            new Exception(string.Format(ErrorMessages.IntercomOnNameChangedError, this.ToString()), ex)
                        );
                    }
                }
        }

        /// <summary>
        /// Besides raising RecordStatusChanged, a record whose status is WriteFinished is placed at
        /// the top of the call log form while that form is visible. Other statuses only reach
        /// subscribers, and a failing handler is published with the record and its status.
        /// </summary>
        public void OnRecordStatusChanged(BaseRecord rec)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (CallLogForm.Instance.Visible &&
                rec.Status == RecordStatus.WriteFinished)
            {
                CallLogForm.Instance.AddRecordToBegin(rec);
            }

            if (RecordStatusChanged != null)
                foreach (RecordStatusChangedHandler h in RecordStatusChanged.GetInvocationList())
                {
                    try
                    {
                        h(rec);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(
                            new Exception(
                                string.Format(
                                    Peldatro.Intercom.Recording.ErrorMessages.BRecStatusChangedHandlerError,
                                    rec.ToString(), rec.Status
                                ), ex
                            )
                        );
                    }
                }
        }

        /// <summary>
        /// Handlers' bool results are ignored and their exceptions are swallowed without
        /// publishing, unlike the status and connection events above.
        /// </summary>
        protected void OnTalkProcessingFailed(Exception ex)
        {
            if (TalkProcessingFailed != null)
                foreach (var handler in TalkProcessingFailed.GetInvocationList())
                {
                    try
                    {
                        ((Func<Exception, bool>)handler)(ex);
                    }
                    catch { }
                }
        }

        /// <summary>
        /// Raised when the online check's forced stop job finishes; handler exceptions are
        /// swallowed.
        /// </summary>
        protected void OnTalkModeTimedOut()
        {
            if (TalkModeTimedOut != null)
                foreach (var handler in TalkModeTimedOut.GetInvocationList())
                {
                    try
                    {
                        ((Action)handler)();
                    }
                    catch { }
                }
        }

        /// <summary>
        /// Forwards the camera's relay event after it has been logged; handler exceptions are
        /// swallowed.
        /// </summary>
        protected void OnOutputContactStateChanged(OutputContactStateChangedEventArgs e)
        {
            if (OutputContactStateChanged != null)
                foreach (var handler in OutputContactStateChanged.GetInvocationList())
                {
                    try
                    {
                        ((OutputContactStateChangedHandler)handler)(this, e);
                    }
                    catch { }
                }
        }
        #endregion

        /// <summary>
        /// Null while disconnected: Disconnect disposes the camera and sets the field to null, and
        /// Connect creates a new one.
        /// </summary>
        public B900Cam Camera
        {
            get { return _camera; }
        }

        /// <summary>
        /// False without a camera; true when the camera lists more than one output contact program,
        /// so extra door contacts beyond index 0 exist.
        /// </summary>
        public bool IsMultiDoorEnabled
        {
            get { return _camera != null && _camera.OutputContactProgramList.Length > 1; }
        }

        public string LastStatusString { get; private set; }

        /// <summary>
        /// Hooks NameChanged of the assigned settings so that a rename raises this instance's
        /// NameChanged.
        /// </summary>
        public IntercomSettings Settings
        {
            get { return _settings; }
            set 
            { 
                _settings = value; 
                _settings.NameChanged += OnNameChanged;
            }
        }

        /// <summary>
        /// Null until LoadSettings or SaveSettings creates it. DeleteSettings,
        /// RefreshOutputContactProgramList and SetOutputContactProgramList use it without a null
        /// check.
        /// </summary>
        public ExtraButtonCollection ExtraButtons { get; private set; }

        public ConnectionStates ConnectionState
        {
            get 
            {
                return _connectionState;
            }
        }

        public bool IsTalkOn
        {
            get { return _camera != null && _camera.IsTalkEnabled; }
        }

        /// <summary>
        /// True from the start of StartOutAudioAsync or StopOutAudioAsync until their job's finish
        /// handler runs.
        /// </summary>
        public bool IsChangingTalkState { get; private set; }

        /// <summary>
        /// Returns the shared bitmap itself, not a copy. A newer snapshot or SuspendPlaybackAsync
        /// can dispose it later, so a caller that keeps it should copy it.
        /// </summary>
        public Bitmap LastSnapshot
        {
            get
            {
                Bitmap result;
                lock (_lastSnapshotLock)
                    result = _lastSnapshot;
                return result;
            }
            private set
            {
                lock (_lastSnapshotLock)
                    _lastSnapshot = value;
            }
        }

        public bool IsDisposed { get; private set; }

        public UserSecurityLevelType SecurityLevel
        {
            get { return _camera != null ? _camera.SecurityLevel : UserSecurityLevelType.Unknown; }
            // The setter does nothing. The level always comes from the camera, or Unknown when
            // there is none.
            private set { }
        }

        /// <summary>
        /// Reads the player's state, false without a player. Setting it always records the wish in
        /// _isAudioOnRequired, which CreateNewPlayer applies to each new player. Audio changes now
        /// only when camera and player exist and the state differs. Failures are published, not
        /// thrown.
        /// </summary>
        public bool IsAudioOn
        {
            get { return _player != null ? _player.IsAudioOn : false; }
            set
            {
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                    _isAudioOnRequired = value;
                    if (_camera != null &&
                        _player != null &&
                        _player.IsAudioOn != value)
                    {
                        SetAudioState(value);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Exception(ErrorMessages.IncomingSoundOnOffError, ex));
                }
            }
        }

        /// <summary>
        /// The camera's audio is started and left on in both cases; only the player's audio follows
        /// the argument, and it stays off while the manager is muted. Turning off also resets the
        /// shared audio renderer. Errors are rethrown as start or stop exceptions by requested
        /// state, with the camera or this method's name as source.
        /// </summary>
        private void SetAudioState(bool isAudioOn)
        {
            try
            {
                if (_camera != null)
                {
                    _camera.StartAudio();
                    _camera.IsAudioOn = true;
                }
                if (_player != null)
                    _player.IsAudioOn = isAudioOn && !IntercomManager.Instance.IsMute;
                if (!isAudioOn)
                    ResetAudioRenderer();
            }
            catch (Exception ex)
            {
                if (_camera != null)
                {
                    if (isAudioOn)
                        throw new StartAudioException(_camera, ex);
                    else
                        throw new StopAudioException(_camera, ex);
                }
                else
                {
                    if (isAudioOn)
                        throw new StartAudioException("Intercom.SetAudioState()", ex);
                    else
                        throw new StopAudioException("Intercom.SetAudioState()", ex);
                }
            }
        }

        /// <summary>
        /// Acts only while a play window is set. The renderer is looked up for the main form handle
        /// and may be null.
        /// </summary>
        private void ResetAudioRenderer()
        {
            if (_playWndHandle != IntPtr.Zero)
            {
                var renderer = Peldatro.WaveWrapper.AudioDirectRenderer.GetInstance(IntercomManager.Instance.MainFormHandle);
                if (renderer != null)
                {
                    renderer.Reset();
                }
            }
        }

        /// <summary>
        /// Returns true at once for None. Otherwise it probes the selected TCP ports in order,
        /// dropping each one that answers, and returns true only when all answered. With the
        /// default -1 any failure ends the loop at once, because elapsed seconds always exceed -1.
        /// With 20, as Connect uses, a closed port is retried until about 20 s have passed.
        /// </summary>
        public static bool IsPortsValid(IntercomSettings settings, ValidatePortsOptions opts = ValidatePortsOptions.CheckAllPorts, int totalTimeoutSec = -1)
        {
            if (opts == ValidatePortsOptions.None)
                return true;

            var started = DateTime.Now;
            // Each single probe uses the timeout the shared aggregator gives for this host.
            int timeoutMs = NetworkTimeoutAggregator.Default.GetHostAccessibleTimeoutByIP(settings.IPorURL);

            var ports = new List<ushort>();
            if (opts.HasFlag(ValidatePortsOptions.CheckWebPort))
                ports.Add(settings.WebPort);
            if (opts.HasFlag(ValidatePortsOptions.CheckDataPort))
                ports.Add(settings.DataPort);
            if (opts.HasFlag(ValidatePortsOptions.CheckRtspPort))
                ports.Add(settings.RtspPort);

            while (ports.Count > 0)
            {
                // Only the first remaining port is probed, so a later port is never tried while an
                // earlier one keeps failing.
                if (ConString.IsHostAndPortAccessible(settings.IPorURL, ports[0], timeoutMs, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp, false))
                    ports.Remove(ports[0]);
                else
                {
                    if (DateTime.Now.Subtract(started).TotalSeconds > totalTimeoutSec)
                        break;
                }
            }

            return ports.Count == 0;
        }

        /// <summary>
        /// Probes the camera with GetDateTime and drives the auth and link parts of the connection
        /// state. Success, or a timed-out WebException in the inner chain, counts as valid. An
        /// unauthorized response counts as rejected auth, and any other failure is treated as a
        /// lost link and returns false. With runIdle the probe is skipped and the stored
        /// _authValidated is used.
        /// </summary>
        private bool IsAuthValid(bool runIdle = false)
        {
            if (_settings == null)
                return false;

            bool isInvalid = false;
            Exception ex;

            // The timestamp and probe run under _authValidationLock so concurrent callers cannot
            // probe at once. Without a camera there is nothing to probe and the result is true.
            if (!runIdle)
            {
                lock (_authValidationLock)
                {
                    _lastAuthValidation = DateTime.Now;

                    if (_camera == null)
                        return true;

                    try
                    {
                        // getting date and time from an authorized intercom
                        _camera.GetDateTime();
                        // A successful probe sets both flags true, which skips the lost-link
                        // branch below.
                        isInvalid = _authValidated = true;
                    }
                    catch (Exception _ex)
                    {
                        ex = _ex;
                        // The walk starts at the first inner exception, so the outer exception
                        // itself is never matched. If the chain ends without a match, ex is null
                        // and the failure is published. An unauthorized match leaves ex set, so
                        // nothing is published.
                        while ((ex = ex.InnerException) != null)
                        {
                            if (ex is CameraUnauthorizedResponseException)
                            {
                                isInvalid = true;
                                _authValidated = false;
                                break;
                            }
                            else if (ex is WebException && (ex as WebException).Status == WebExceptionStatus.Timeout)
                            {
                                // this is caused by a broken connection so wait until connection is restored
                                return (isInvalid = _authValidated = true);
                            }
                        }

                        if (ex == null)
                            ExceptionManager.Publish(new Exception("Error checking auth parameters.", _ex));
                    }

                    // Reached only for failures that were neither unauthorized nor timeouts. A
                    // first failure sets ConnLost silently. A second while still ConnLost
                    // publishes the loss and moves to ConnLostAndProtocoled, which later failures
                    // leave unchanged.
                    if (!isInvalid)
                    {
                        if (_connectionState == ConnectionStates.ConnLost)
                        {
                            EventManager.Publish(string.Format(EventManagement.EventMessages.ConnectionLost + " (Auth)", _settings.GetShortNeworkString()));
                            OnStatusStringChanged(ErrorMessages.IntercomNoSignal);
                            OnConnectionStateChanged(ConnectionStates.ConnLostAndProtocoled);
                        }
                        if (_connectionState != ConnectionStates.ConnLostAndProtocoled)
                            _connectionState = ConnectionStates.ConnLost;
                        return false;
                    }
                }
            }

            // Example: after a reported failure (AuthFailedAndProtocoled) the first good result
            // only sets AuthRestored. The next one reconnects if camera or player is missing,
            // publishes the restore and goes to Normal. An unreported AuthFailed goes straight
            // back to Normal.
            if (_authValidated)
            {
                // auth is valid (either by state or right now)
                if (_connectionState == ConnectionStates.AuthRestored)
                {
                    if (_camera == null || _player == null)
                    {
                        if (!_reconnecting)
                            Connect();
                    }
                    EventManager.Publish(string.Format(EventManagement.EventMessages.ConnectionRestored + " (Auth)", _settings.GetShortNeworkString()));
                    OnConnectionStateChanged(ConnectionStates.Normal);
                }
                else
                    if (_connectionState == ConnectionStates.AuthFailed)
                        OnConnectionStateChanged(ConnectionStates.Normal);
                    else
                        if (_connectionState == ConnectionStates.AuthFailedAndProtocoled)
                            _connectionState = ConnectionStates.AuthRestored;
            }
            else
            {
                // Rejected auth: the first rejection sets AuthFailed without notice. A second
                // while AuthFailed disconnects without pausing the online check, publishes the
                // failure and moves to AuthFailedAndProtocoled.
                WriteDebug(string.Format("Failed to get auth parameters from {0}.", _settings.IPorURL));
                if (_connectionState == ConnectionStates.AuthFailed)
                {
                    Disconnect(false);
                    EventManager.Publish(string.Format(EventManagement.EventMessages.AuthFailed, _settings.GetShortNeworkString()));
                    OnStatusStringChanged(ErrorMessages.FalseAuthorizationData);
                    OnConnectionStateChanged(ConnectionStates.AuthFailedAndProtocoled);
                }
                else
                    if (_connectionState != ConnectionStates.AuthFailedAndProtocoled)
                        _connectionState = ConnectionStates.AuthFailed;
            }
            return _authValidated;
        }

        /// <summary>
        /// Compares the camera's firmware version level by level with the minimum held in
        /// application settings. The result is false with no camera or unknown firmware, and true
        /// when the firmware is equal or newer.
        /// </summary>
        public bool IsAudiofilesSupportedByFirmware
        {
            get
            {
                Properties.Settings properties = new Properties.Settings();
                BSeriesFirmwareVersion version = new BSeriesFirmwareVersion(properties.MinFirmwareVersionSupportsAudio);
                if (_camera == null)
                    return false;
                else if (_camera.FirmwareVersion == null)
                    return false;
                else if (_camera.FirmwareVersion.LevelsCompareTo(version) < 0)
                    return false;
                else
                    return true;
            }
        }

        #region LiveCheck
        /// <summary>
        /// Creates the worker once with its event set, so it runs at once. Later calls only set the
        /// event, resuming a paused check. The completion handler disposes and clears both fields,
        /// so a call after cancellation builds a fresh worker.
        /// </summary>
        private void StartOnlineCheck()
        {
            if (_onlineCheckWorker == null)
            {
                _onlineCheckEvent = new ManualResetEvent(true);
                _onlineCheckWorker = new BackgroundWorker();
                _onlineCheckWorker.DoWork += OnlineCheck_worker;
                _onlineCheckWorker.RunWorkerCompleted += _onlineCheckWorker_RunWorkerCompleted;
                _onlineCheckWorker.WorkerSupportsCancellation = true;
                _onlineCheckWorker.RunWorkerAsync();
            }
            else
                _onlineCheckEvent.Set();
        }

        /// <summary>
        /// Resetting the event blocks the worker at its next WaitOne until resumed; a pass already
        /// past that point finishes.
        /// </summary>
        public void PauseOnlineCheck()
        {
            if (_onlineCheckWorker != null)
                if (_onlineCheckEvent != null)
                    _onlineCheckEvent.Reset();
        }

        private void ResumeOnlineCheck()
        {
            if (_onlineCheckWorker != null)
                if (_onlineCheckEvent != null)
                    _onlineCheckEvent.Set();
        }

        /// <summary>
        /// True only when the worker exists and is not paused; WaitOne(0) tests the event without
        /// blocking.
        /// </summary>
        private bool IsOnlineCheckOn()
        {
            return
                _onlineCheckWorker != null &&
                _onlineCheckEvent != null &&
                _onlineCheckEvent.WaitOne(0);
        }

        /// <summary>
        /// Each pass sleeps 3000 ms, waits while paused and exits once disposed. It then caps
        /// multi-user talk and, unless a connect is running, reconnects a missing camera or
        /// rechecks auth. A reconnect happens at most once per 60 s after the last attempt; the
        /// recheck comes every 60 s after the last one. It also turns incoming sound off for a
        /// suspended intercom.
        /// </summary>
        private void OnlineCheck_worker(object sender, DoWorkEventArgs e)
        {
            ThreadController.JobFinishedHandler onTalkModeTimedOut = null;
            Thread.CurrentThread.CurrentUICulture = Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = $"Intercom {_settings}" == null ? "unknown" : _settings.IPorURL + " OnlineCheck";

            while (!_onlineCheckWorker.CancellationPending)
            {
                Thread.Sleep(onlineCheckPeriod);
                _onlineCheckEvent.WaitOne();
                if (IsDisposed)
                    return;

                if (_isMultiUserEnabled && IsTalkOn)
                {
                    var talkDuration = DateTime.Now - IntercomManager.Instance.LastTalkStateChangeTime;
                    if (talkDuration.TotalMilliseconds >= multiUserMaxTalkDurationMs)
                    {
                        // The handler is built once and reused; the stop job gets 8 s and raises
                        // TalkModeTimedOut when it finishes. Example: talk changed 91 s ago is
                        // stopped on this pass, while at 89 s it waits for a later pass.
                        if (onTalkModeTimedOut == null)
                            onTalkModeTimedOut = (ctx, args) => OnTalkModeTimedOut();
                        StopOutAudioAsync(8, onTalkModeTimedOut, StopOutAudioReason.TimeOut);
                    }
                }

                if (!_reconnecting)
                {
                    if (_camera == null)
                    {
                        var now = DateTime.Now;
                        var diff = now.Subtract(_lastReconnect);
                        if (diff.TotalSeconds >= 60)
                            Connect();
                    }
                    else if (DateTime.Now.Subtract(_lastAuthValidation).TotalSeconds >= 60)
                    {
                        IsAuthValid();
                    }
                }
                if (_settings.Suspended && IsAudioOn)
                {
                    WriteDebug(string.Format("Shutting incoming sound OFF for suspended intercom {0}.", _settings.IPorURL));
                    SetAudioState(false);
                }
            }
        }

        private void _onlineCheckWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            _onlineCheckWorker.Dispose();
            _onlineCheckWorker = null;
            _onlineCheckEvent.Dispose();
            _onlineCheckEvent = null;
        }
        #endregion

        /// <summary>
        /// Works on a copy of the given settings; nothing connects until Connect is called.
        /// </summary>
        public Intercom(IntercomSettings settings)
        {
            IsDisposed = false;
            Settings = new IntercomSettings(settings);
        }

        #region settings
        /// <summary>
        /// Requires a non-negative Id, since settings and extra buttons are stored under it. Reads
        /// the settings first and then the button collection for that Id; read failures propagate
        /// to the caller.
        /// </summary>
        public void LoadSettings()
        {
            if (_settings.Id < 0)
                throw new ArgumentException("Intercom.LoadSettings: Settings.Id < 0");

            _settings.Read();
            ExtraButtons = new ExtraButtonCollection(_settings.Id);
            ExtraButtons.Read();
        }

        /// <summary>
        /// Replacement settings are written and copied in only when they report a pending write and
        /// this instance is not disposed. In every other case the current settings are written. The
        /// extra button collection is created and read on the first save if missing, and errors are
        /// published, not thrown.
        /// </summary>
        public void SaveSettings(IntercomSettings newSettings = null)
        {
            try
            {
                if (newSettings != null && newSettings.IsWriteNeeded && !IsDisposed)
                {
                    newSettings.Write();
                    _settings = new IntercomSettings(newSettings);
                }
                else
                    _settings.Write();

                if (ExtraButtons == null)
                {
                    ExtraButtons = new ExtraButtonCollection(_settings.Id);
                    ExtraButtons.Read();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.IntercomSaveSettings, this.ToString()), ex));
            }
        }


        /// <summary>
        /// Needs ExtraButtons to exist, so LoadSettings or SaveSettings must have run first.
        /// </summary>
        public void DeleteSettings()
        {
            _settings.Delete();
            ExtraButtons.Delete();
        }

        /// <summary>
        /// Pushes changed credentials, the RTSP port and network parameters to the device in that
        /// order, then reconnects with the new settings. Each step runs only when its group
        /// differs. A failure sets the job message, skips later steps and the reconnect, and the
        /// outer catch publishes a failure event. The online check stays paused throughout and is
        /// resumed in finally, also on the early return.
        /// </summary>
        public void UpdateDeviceSettings(IntercomSettings newInterSettings, ThreadController.Context tcContext = null)
        {
            var opStarted = DateTime.Now;
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            if (tcContext != null)
                tcContext.ReportProgress(Messages.IntercomSettingsAreBeingSaved);

            try
            {
                if (IntercomManager.Instance.Selected == null)
                    return;

                EventManager.Publish(string.Format(EventManagement.EventMessages.IntercomNetSettingsChangeStarted, _settings.GetShortNeworkString()));
                PauseOnlineCheck();

                if (!_settings.Equals(
                    newInterSettings,
                    IntercomSettingsGroup.Authentication))
                {
                    if (tcContext != null)
                        tcContext.ReportProgress(Messages.IntercomSettingsAreBeingSaved);
                    try
                    {
                        // The user matching the current login is renamed and given the new
                        // password, and the whole list is written back to the device.
                        var users = _camera.GetUserConfig();
                        var user = users.Find(u => u.Username == _settings.Login);
                        user.Username = newInterSettings.Login;
                        user.Password = newInterSettings.Pass;
                        _camera.SetUserConfig(users);
                    }
                    catch (Exception ex)
                    {
                        if (tcContext != null)
                            tcContext.JobFinishedMessage = Messages.IntercomSettingsChangeAuthFailure + " " +
                                Messages.IntercomSettingsOldValueWillBeUsed;
                        throw ex;
                    }
                }

                if (_settings.RtspPort != newInterSettings.RtspPort)
                {
                    if (tcContext != null)
                        tcContext.ReportProgress(Messages.IntercomSettingsAreBeingSaved);
                    try
                    {
                        var cfg = _camera.Network.RtspSettings.Get();
                        cfg.Port = newInterSettings.RtspPort;
                        _camera.Network.RtspSettings.Set(cfg);
                        // A port change can restart the device, so this waits for it to reconnect
                        // within the remaining job time before the next step.
                        WaitWhileRebooting(tcContext, opStarted);
                    }
                    catch (Exception ex)
                    {
                        if (tcContext != null)
                            tcContext.JobFinishedMessage = Messages.IntercomSettingsChangeNetworkFailure + " " +
                                Messages.IntercomSettingsOldValueWillBeUsed;
                        throw ex;
                    }
                }

                if (!_settings.Equals(newInterSettings, IntercomSettingsGroup.Network))
                {
                    if (tcContext != null)
                        tcContext.ReportProgress(Messages.IntercomSettingsAreBeingSaved);
                    try
                    {
                        var net = _camera.GetNetworkConfig();
                        net.Subnet = newInterSettings.Mask;
                        net.Gateway = newInterSettings.Gate;
                        net.DNS = newInterSettings.PreferredDns;
                        net.DNS2 = newInterSettings.AlternativeDns;
                        net.WebPort = newInterSettings.WebPort;
                        net.DataPort = newInterSettings.DataPort;
                        net.IP = newInterSettings.GetIp();
                        net.MAC = Peldatro.Core.HexConvert.StringToByteArray(newInterSettings.MacAddress);

                        // When the display name equals the old address and the IP changes, the new
                        // settings are renamed to the new address.
                        if (_settings.Name == _settings.IPorURL && net.IP != _settings.GetIp())
                            newInterSettings.Name = newInterSettings.IPorURL;

                        _camera.SetNetworkConfig(net);
                        // Network changes can restart the device as well, so the same reboot wait
                        // applies.
                        WaitWhileRebooting(tcContext, opStarted);
                    }
                    catch (Exception ex)
                    {
                        if (tcContext != null)
                            tcContext.JobFinishedMessage = Messages.IntercomSettingsChangeNetworkFailure + " " +
                                Messages.IntercomSettingsOldValueWillBeUsed;
                        throw ex;
                    }
                }

                EventManager.Publish(string.Format(EventManagement.EventMessages.IntercomNetSettingsChangeFinished, _settings.GetShortNeworkString()));

                // Runs only after every device step succeeded, so the reconnect uses values the
                // device already has.
                ConnectWithNewSettings(newInterSettings);
                if (tcContext != null)
                    tcContext.JobFinishedMessage = Messages.IntercomSettingsSaveSuccess;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ChangeIntercomNetworkSettingsError, ex));
                var finishedMessage = string.Format(EventManagement.EventMessages.IntercomNetSettingsChangeFailed, _settings.GetShortNeworkString());
                EventManager.Publish(finishedMessage);
                if (tcContext != null)
                    tcContext.JobFinishedMessage = finishedMessage;
            }
            finally
            {
                ResumeOnlineCheck();
            }
        }

        /// <summary>
        /// An already set AwaitReconnectEvent means no reboot is pending, and the method returns at
        /// once. Otherwise it reports Rebooting and waits for the event, forever without a context,
        /// else for what remains of its timeout. Example: TimeoutMs 60000 with 15000 ms spent gives
        /// a 45000 ms wait. Expiry sets the timeout message and throws.
        /// </summary>
        private void WaitWhileRebooting(ThreadController.Context tcContext, DateTime operationStart)
        {
            if (!_camera.AwaitReconnectEvent.Wait(0))
            {
                if (tcContext != null)
                    tcContext.ReportProgress(string.Format(Messages.IntercomIsRebooting, _settings.IPorURL));
                OnStatusStringChanged(string.Format(Messages.IntercomIsRebooting_, _settings.IPorURL));
                OnConnectionStateChanged(ConnectionStates.Rebooting);
                if (!_camera.AwaitReconnectEvent.Wait(tcContext == null ? Timeout.Infinite : (int)(tcContext.TimeoutMs - (DateTime.Now - operationStart).TotalMilliseconds)))
                {
                    if (tcContext != null)
                        tcContext.JobFinishedMessage = Messages.IntercomIsRebootingTimeout;
                    OnStatusStringChanged(Messages.IntercomIsRebootingTimeout);
                    throw new Exception(Messages.IntercomIsRebootingTimeout);
                }
            }
        }
        #endregion

        #region settngs

        /// <summary>
        /// Uploads each file under its target name. Returns a space-separated list of the names
        /// that failed with UploadRingFileException, or an empty string when all succeeded. Names
        /// are the part after the last backslash; a path whose only backslash is at position 0 is
        /// kept whole. Other exception types end the loop and propagate.
        /// </summary>
        public string UploadRingFiles(List<RingFile> files)
        {
            string allFiles = "";
            foreach (RingFile file in files)
            {
                if (file.Path.LastIndexOf('\\') > 0)
                    allFiles += file.Path.Substring(file.Path.LastIndexOf('\\') + 1);
                else
                    allFiles += file.Path;

                allFiles += " ";
            }

            EventManager.Publish(string.Format(EventManagement.EventMessages.IntercomUploadFileStarted, allFiles, _settings.GetShortNeworkString()));

            string notUploadedFiles = "";
            foreach (RingFile file in files)
            {
                try
                {
                    HttpApi.UploadToIntercom(file.Path, file.GetTargetFileName(), _camera.conString);
                }
                catch (UploadRingFileException ex)
                {
                    ExceptionManager.Publish(ex);

                    if (ex.File.LastIndexOf('\\') > 0)
                        notUploadedFiles += ex.File.Substring(ex.File.LastIndexOf('\\') + 1);
                    else
                        notUploadedFiles += ex.File;

                    notUploadedFiles += " ";
                }
            }
            if (String.IsNullOrEmpty(notUploadedFiles))
                EventManager.Publish(string.Format(EventManagement.EventMessages.IntercomUploadFileFinished, allFiles, _settings.GetShortNeworkString()));
            else
                EventManager.Publish(string.Format(EventManagement.EventMessages.IntercomUploadFileFailed, notUploadedFiles, _settings.GetShortNeworkString()));
            return notUploadedFiles;
        }

        #endregion

        #region device steeps

        /// <summary>
        /// Returns at once while a connect is running. Otherwise it marks one, disconnects any
        /// current camera and queues the real work. That work checks ports, builds the camera and
        /// subscribes to its events, connects and opens the stream with a 20 s budget. Its finally
        /// clears the flag, stamps the attempt and starts or resumes the online check, even after
        /// an early return, so the check retries a failed attempt about 60 s later.
        /// </summary>
        public void Connect()
        {
            WriteDebug("Entered Connect");

            try
            {
                // Multi-user mode is cleared on every call, even one that returns because a
                // connect is already running.
                _isMultiUserEnabled = false;
                if (_reconnecting)
                    return;

                lock (_getTimeLock)
                    _reconnecting = true;

                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                bool wasDisconnecting = false;
                if (_camera != null)
                {
                    wasDisconnecting = true;
                    Disconnect(true);
                }

                // The disconnect queued above also takes _cameraConnectLock. The pause gives it
                // time to take the lock first, so the old camera is torn down before this work
                // builds a new one.
                ThreadPool.QueueUserWorkItem(
                    (obj) =>
                    {
                        // giving a chance for SDK to cease all operations while stopping
                        if (wasDisconnecting)
                            System.Threading.Thread.Sleep(250);

                        lock (_cameraConnectLock)
                        {
                            // Dispose may have run while this waited for the lock; a disposed
                            // intercom is not reconnected.
                            if (IsDisposed)
                                return;

                            WriteDebug("Connect started");

                            try
                            {
                                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                                if (Thread.CurrentThread.Name == null)
                                    Thread.CurrentThread.Name = $"Intercom {_settings}" == null ? "unknown" : _settings.IPorURL + " Connect thread";

                                OnStatusStringChanged(Messages.ImageLoading);
                                // Web, data and RTSP ports share a 20 s budget. If any stays
                                // closed, no signal is reported and _camera stays null, so the
                                // online check retries.
                                if (!Intercom.IsPortsValid(_settings, ValidatePortsOptions.CheckAllPorts, 20))
                                {
                                    OnStatusStringChanged(ErrorMessages.IntercomNoSignal);
                                    OnConnectionStateChanged(ConnectionStates.ConnLostAndProtocoled);
                                    return;
                                }

                                try
                                {
                                    var conStr = new ConString()
                                    {
                                        ip = _settings.GetIp(),
                                        port = _settings.DataPort,
                                        HttpPort = _settings.WebPort,
                                        RtspPort = _settings.RtspPort,
                                        ProfileKey = _settings.ProfileKey,
                                        login = _settings.Login,
                                        password = _settings.Pass
                                    };
                                    _camera = new B900Cam(conStr, "")
                                    {
                                        NetworkTimeouts = NetworkTimeoutAggregator.Default,
                                        Protocol = NET_PROTOCOL_TYPE.TCP
                                    };
                                    _camera.CamStatusChanged += Camera_CamStatusChanged;
                                    _camera.StreamStateChanged += Camera_StreamStateChanged;
                                    _camera.AsyncCallException += Camera_AsyncException;
                                    _camera.InputAlarm += Camera_InputAlarm;
                                    _camera.IOControllerManager.OutputContactStateChanged += Camera_OutputContactStateChanged;
                                    _camera.FrameRecived += Camera_FrameRecived;
                                }
                                catch (AvailablePortException)
                                {
                                    OnStatusStringChanged(ErrorMessages.IntercomNoSignal);
                                    OnConnectionStateChanged(ConnectionStates.ConnLostAndProtocoled);
                                    return;
                                }

                                // A failed SDK connect is only logged, and the steps below still
                                // run.
                                if (_camera.Connect() != HHERR_CODE.HHERR_NOERROR)
                                    WriteDebug("!!! Intercom.Connect(): _camera.Connect() failed.");

                                // if we are resuming, need to set audio off first
                                // cause in CreateNewPlayer() handler of StreamStateChangeEvent
                                // we create a new player with audio off
                                SetAudioState(false);

                                // Opening the stream raises StreamState.Started, whose handler
                                // creates the player. An auth failure here ends the retries and
                                // reaches the catch below.
                                GetVideoStreamWithTimeout(20);
                                RefreshOutputContactProgramList();

                                if (_settings.Suspended)
                                    SuspendPlaybackAsync(null);

                                OnConnectionStateChanged(ConnectionStates.Normal);

                                // show the last snapshot if any
                                if (_lastSnapshot != null)
                                    OnGotSnapshot(_lastSnapshot);
                                else
                                {
                                    // got no snapshot yet, try to receive a new one
                                    BeginGetSnapshot();
                                }

                                // Registration with the recording manager happens only after setup
                                // got this far; Disconnect unregisters.
                                RecordingManager.Instance.Register(this);
                            }
                            catch (Exception ex)
                            {
                                var camAuthFailedPred = new Predicate<Exception>(
                                    item => item is CameraAuthException || item is CameraUnauthorizedResponseException
                                );
                                // Only auth failures change state here, straight to the reported
                                // state plus a disconnect; other errors are just published.
                                if (ex.CheckInnerException(camAuthFailedPred))
                                {
                                    OnStatusStringChanged(ErrorMessages.FalseAuthorizationData);
                                    OnConnectionStateChanged(ConnectionStates.AuthFailedAndProtocoled);
                                    Disconnect(false);
                                }

                                ExceptionManager.Publish(
                                    new Exception(ErrorMessages.IntercomConnectionError + " " + _settings.GetShortNeworkString(), ex)
                                );
                            }
                            finally
                            {
                                lock (_getTimeLock)
                                {
                                    _reconnecting = false;
                                    _lastReconnect = DateTime.Now;
                                    // Both timestamps restart only when the camera reports
                                    // Connected. The 60 s auth recheck and the 2 s frame-age test
                                    // in RestorePlaybackAsync then count from here.
                                    if (_camera != null && _camera.status == ConStatus.Connected)
                                        _lastAuthValidation = _lastFrame = DateTime.Now;
                                }
                                StartOnlineCheck();
                                WriteDebug("Connect finished.");
                            }
                        }
                    }
                );
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(
                    new Exception(ErrorMessages.IntercomConnectionError + " " + _settings.GetShortNeworkString(), ex)
                );
            }
            WriteDebug("Exited Connect.");
        }

        /// <summary>
        /// Swaps in a copy of the settings before Connect so the new address and credentials are
        /// used, then writes them if they are marked for writing. Connect queues its work, so this
        /// returns before the connection exists. The finally resumes the online check paused by
        /// UpdateDeviceSettings.
        /// </summary>
        public void ConnectWithNewSettings(IntercomSettings settings)
        {
            var oldSettings = _settings;
            try
            {
                _settings = new IntercomSettings(settings);
                Connect();
                if (_settings.IsWriteNeeded && !IsDisposed)
                    _settings.Write();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(
                    new Exception(
                        string.Format(ErrorMessages.ConnectWithNewSettingsError, oldSettings.GetShortNeworkString(), _settings.GetShortNeworkString()), ex
                    )
                );
            }
            finally
            {
                ResumeOnlineCheck();
            }
        }

        /// <summary>
        /// Ignored while another disconnect runs. The queued work sets state None at once. Under
        /// _cameraConnectLock it stops recording, ends active talk, stops audio, closes the stream,
        /// removes the camera handlers, unregisters and disposes the camera. With pauseOnlineCheck
        /// false the check keeps running; the auth handler, the status handler and Dispose use
        /// this.
        /// </summary>
        public void Disconnect(bool pauseOnlineCheck = true)
        {
            if (_disconnecting)
                return;

            _disconnecting = true;

            WriteDebug("Disconnect entered");
            ThreadPool.QueueUserWorkItem(
                (obj) =>
                {
                    WriteDebug("Disconnect started");
                    OnConnectionStateChanged(ConnectionStates.None);

                    lock (_cameraConnectLock)
                    {
                        try
                        {
                            if (_camera != null)
                            {
                                if (pauseOnlineCheck)
                                    PauseOnlineCheck();
                                RecordingManager.Instance.StopRecording(this);
                                // Talk is ended on the device only when the link is normal and the
                                // camera connected, and the manager's talk flag is cleared with
                                // it.
                                if (IsTalkOn && _connectionState == ConnectionStates.Normal && _camera.status == ConStatus.Connected)
                                {
                                    StopOutAudio_worker(null, new DoWorkEventArgs(null));
                                    IntercomManager.Instance.IsTalkOn = false;
                                }
                                // The SDK disconnect is made only while online. The stream is
                                // closed in any state: its Stopped event stops the player.
                                if (_camera.status == ConStatus.Connected)
                                {
                                    SetAudioState(false);
                                    _camera.CloseVideoStream();
                                    if (_camera.Disconnect() != HHERR_CODE.HHERR_NOERROR)
                                        WriteDebug("!!! Intercom.Disconnect(): _camera.Disconnect() failed.");
                                }
                                else
                                    _camera.CloseVideoStream();
                                // Handlers are removed in reverse order of subscription and before
                                // Dispose, so later camera callbacks do not reach this instance.
                                _camera.FrameRecived -= Camera_FrameRecived;
                                _camera.InputAlarm -= Camera_InputAlarm;
                                _camera.IOControllerManager.OutputContactStateChanged -= Camera_OutputContactStateChanged;
                                _camera.AsyncCallException -= Camera_AsyncException;
                                _camera.StreamStateChanged -= Camera_StreamStateChanged;
                                _camera.CamStatusChanged -= Camera_CamStatusChanged;
                                RecordingManager.Instance.Unregister(this);
                                _camera.Dispose();
                                _camera = null;
                            }
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(
                                new Exception(
                                    string.Format(
                                        ErrorMessages.PanelDisconnectionError,
                                        _settings.GetShortNeworkString()
                                    ), ex)
                            );
                        }
                        finally
                        {
                            _disconnecting = false;
                            WriteDebug("Disconnect finished");
                        }
                    }
                }, null);
            WriteDebug("Disconnect exited");
        }


        /// <summary>
        /// Retries GetVideoStream until it succeeds or the budget, at least 2 s, runs out; a null
        /// camera ends the loop. After an exception it sleeps a random quarter to half of the
        /// smaller of 4000 ms and the remaining time. Example: 20 s with 5 s spent gives a 4000 ms
        /// cap and a 1000–1999 ms sleep. An auth failure stops retrying. The last caught exception
        /// is rethrown unless a later attempt succeeded.
        /// </summary>
        private void GetVideoStreamWithTimeout(double totalTimeoutSec)
        {
            Exception lastEx = null;
            bool grabbed = false;
            Random random = new Random();

            if (totalTimeoutSec < 2)
                totalTimeoutSec = 2;

            var started = DateTime.Now;

            while (!grabbed 
                   && (DateTime.Now.Subtract(started).TotalSeconds < totalTimeoutSec))
            {
                try
                {
                    if (_camera == null)
                        break;

                    if (_camera.GetVideoStream() == HHERR_CODE.HHERR_NOERROR)
                    {
                        grabbed = true;
                        lastEx = null;
                    }
                }
                catch (Exception ex)
                {
                    grabbed = false;
                    lastEx = new GetVideoStreamWithTimeoutException(ex);

                    var camAuthFailedPred = new Predicate<Exception>(
                        item => item is CameraAuthException || item is CameraUnauthorizedResponseException
                    );
                    if (ex.CheckInnerException(camAuthFailedPred))
                        break;

                    int cycleDurationMs = (int)Math.Min(4000, totalTimeoutSec * 1000 - DateTime.Now.Subtract(started).TotalMilliseconds);
                    if (cycleDurationMs < 0)
                        cycleDurationMs = 0;

                    Thread.Sleep(
                        random.Next(cycleDurationMs / 4, cycleDurationMs / 2)
                    );
                }
            }

            if (lastEx != null)
                throw lastEx;
        }

        /// <summary>
        /// Runs when the stream starts: the old player is stopped and disposed and a new one
        /// obtained from the camera. A GroundPlayer gets a hidden dark-red REC overlay, which
        /// DisplayREC and HideREC switch, with zoom off and full-frame cropping. Window binding,
        /// the audio wish and Start are posted to the UI context; a suspended intercom gets no
        /// window.
        /// </summary>
        public void CreateNewPlayer()
        {
            if (_player != null)
            {
                _player.Stop();
                _player.Dispose();
                _player = null;
            }

            if (_camera != null)
            {
                _player = _camera.GetVideoPlayer();
                if (_player is GroundPlayer)
                {
                    GroundPlayer groundPlayer = (GroundPlayer)_player;
                    GroundOsdSettings osdSettings = new GroundOsdSettings(
                        new TextOverlay(new string('●', 1) + " REC", 3, true, false, false, false, false),
                        _camera.StreamInfo
                    );
                    osdSettings.TitleFont = new Font("Segoe UI", 18, System.Drawing.FontStyle.Bold);
                    osdSettings.TitleColor = System.Drawing.Color.FromArgb(120, 0, 0);
                    osdSettings.OsdAlign = TitleAlign.Left;
                    groundPlayer.OsdSettings = osdSettings;
                    groundPlayer.OsdSettings.IsOsdOn = false;
                    groundPlayer.IsZoomOn = false;
                    groundPlayer.ImageMode = ImageCrop.FULL_FRAME;
                }

                // Audio is forced off here, so the later IsAudioOn assignment sees a difference
                // and applies a wish of true.
                SetAudioState(false);
            }

            if (_player != null)
            {
                _player.Visible = true;

                DisplayManager.Instance.UIContext.Post(
                    (obj) =>
                    {
                        if (_settings.Suspended)
                            _player.SetPlayWnd(IntPtr.Zero);
                        else
                            _player.SetPlayWnd(_playWndHandle);

                        IsAudioOn = _isAudioOnRequired;
                        _player.Start();
                    },
                    null
                );
            }
        }
        #endregion


        #region talk
        /// <summary>
        /// timeOut is in seconds, the last TimeSpan field. The manager's talk flag is set before
        /// the job so repeated presses see talk already on. On success the finish handler starts
        /// reverse-audio recording. On failure it clears the flag, and an unauthorized cause marks
        /// auth invalid and updates state without probing.
        /// </summary>
        public void StartOutAudioAsync(int timeOut, ThreadController.JobFinishedHandler jobFinishedCallback)
        {
            IsChangingTalkState = true;
            IntercomManager.Instance.LastTalkStateChangeTime = DateTime.Now;

            // to      prevent immediate activation of Intercom.IsTalkOn
            // it was realized that face button Talk can be pressed many times before any of underlying work is finished
            // example: typing Enter many times using TalkModeManualOn  ...
            IntercomManager.Instance.IsTalkOn = true;

            ThreadController tc = new ThreadController(
                new TimeSpan(0, 0, 0, timeOut),
                StartOutAudio_worker);
            tc.JobFinished +=
                (controllerContext, args) =>
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                    IsChangingTalkState = false;

                    if (args.Success)
                    {
                        RecordingManager.Instance.StartRecordingReverseAudio(this);
                    }
                    else
                    {
                        IntercomManager.Instance.IsTalkOn = false;

                        var camAuthFailedPred = new Predicate<Exception>(
                            item => item is CameraUnauthorizedResponseException
                        );
                        // Example: from Normal such a failure sets AuthFailed silently, and the
                        // next rejection reports it and disconnects.
                        if (args.Error != null && args.Error.CheckInnerException(camAuthFailedPred))
                        {
                            _lastAuthValidation = DateTime.Now;
                            _authValidated = false;
                            IsAuthValid(true);
                        }
                    }
                };

            if (jobFinishedCallback != null)
                tc.JobFinished += jobFinishedCallback;

            tc.Start();
        }

        /// <summary>
        /// Clears the manager's talk flag before the job runs. In multi-user mode with OpenDoor as
        /// reason the job only clears the multi-user flag and sends nothing to the device;
        /// otherwise it runs StopOutAudio_worker. On finish reverse-audio recording stops whatever
        /// the outcome, and an unauthorized failure updates auth state as in StartOutAudioAsync.
        /// </summary>
        public void StopOutAudioAsync(int timeOut, ThreadController.JobFinishedHandler jobFinishedCallback, StopOutAudioReason reason)
        {
            IsChangingTalkState = true;
            IntercomManager.Instance.LastTalkStateChangeTime = DateTime.Now;

            IntercomManager.Instance.IsTalkOn = false;

            ThreadController tc = new ThreadController(
                new TimeSpan(0, 0, 0, timeOut),
                _isMultiUserEnabled && reason == StopOutAudioReason.OpenDoor
                ? // in multi-user mode we don't process ResetOutput which occurs when closing contact program
                // so we need to nullify our own flag
                new DoWorkEventHandler(
                    (dummy, args) => _isMultiUserEnabled = false
                    )
                : StopOutAudio_worker
            );

            tc.JobFinished += (controllerContext, args) =>
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                IsChangingTalkState = false;
                RecordingManager.Instance.StopRecordingReverseAudio(this);

                if (!args.Success)
                {
                    var camAuthFailedPred = new Predicate<Exception>(
                        item => item is CameraUnauthorizedResponseException
                    );
                    if (args.Error != null && args.Error.CheckInnerException(camAuthFailedPred))
                    {
                        _lastAuthValidation = DateTime.Now;
                        _authValidated = false;
                        IsAuthValid(true);
                    }
                }
            };

            if (jobFinishedCallback != null)
                tc.JobFinished += jobFinishedCallback;

            tc.Start(reason);
        }


        /// <summary>
        /// GetDateTime runs first so bad credentials fail before out audio starts. Under
        /// _outAudioLock it starts out audio and turns incoming audio on when there is no player or
        /// it is silent. Controller aborts are swallowed; other errors are wrapped and become the
        /// job's error.
        /// </summary>
        private void StartOutAudio_worker(object sender, DoWorkEventArgs wea)
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                if (_camera != null)
                {
                    // to check if auth parameters are OK
                    _camera.GetDateTime();

                    lock (_outAudioLock)
                    {
                        _camera.StartOutAudio();
                        if (_player == null || !_player.IsAudioOn)
                            SetAudioState(true);
                    }
                }
            }
            catch (ThreadAbortException) { } // stopped because of ThreadController.Stop()
            catch (Exception ex)
            {
                throw new StartAudioOutException(_camera, ex);
            }
        }

        /// <summary>
        /// After stopping out audio, incoming audio goes back to the IncomingSoundOn setting.
        /// Multi-user mode is cleared in finally, even on failure.
        /// </summary>
        private void StopOutAudio_worker(object sender, DoWorkEventArgs wea)
        {
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                if (_camera != null)
                {
                    lock (_outAudioLock)
                    {
                        _camera.StopOutAudio();
                        SetAudioState(_settings.IncomingSoundOn);
                    }
                }
            }
            catch (ThreadAbortException) { } // stopped because of ThreadController.Stop()
            catch (Exception ex)
            {
                throw new StopAudioOutException(_camera, ex);
            }
            finally
            {
                _isMultiUserEnabled = false;
            }
        }
        #endregion

        #region door steeps
        /// <summary>
        /// doorNum must index the camera's contact program list; it sets the job timeout and is
        /// passed on to the worker. Example: a closure of 5000 ms gives an 8000 ms job. Without a
        /// camera nothing happens and no callback runs. Only CloseOutputContactException results
        /// are checked for an unauthorized cause.
        /// </summary>
        public void OpenDoorAsync(int doorNum, ThreadController.JobFinishedHandler jobFinishedCallback)
        {
            if (_camera == null) return;

            ThreadController tc = new ThreadController(
                TimeSpan.FromMilliseconds(_camera.OutputContactProgramList[doorNum].DurationClosure + 3000), // waiting for a door to open and talk mode to switch off
                OpenDoor_worker
            );

            tc.JobFinished += (controllerContext, args) =>
            {
                if (args.Error != null && args.Error is CloseOutputContactException)
                {
                    var camAuthFailedPred = new Predicate<Exception>(
                            item => item is CameraUnauthorizedResponseException
                    );
                    if (args.Error != null && args.Error.CheckInnerException(camAuthFailedPred))
                    {
                        _lastAuthValidation = DateTime.Now;
                        _authValidated = false;
                        IsAuthValid(true);
                    }
                }
            };

            if (jobFinishedCallback != null)
                tc.JobFinished += jobFinishedCallback;

            tc.Start(doorNum);
        }

        /// <summary>
        /// The contact number arrives through the controller context, and a null argument triggers
        /// contact 0. Errors other than aborts propagate to the job result.
        /// </summary>
        private void OpenDoor_worker(object sender, DoWorkEventArgs args)
        {
            var multiUserWasEnabled = _isMultiUserEnabled; // to turn it off in case of an error because most likely _camera.StopOutAudio() was not called
            try
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                var controllerContext = (ThreadController.Context)args.Argument;
                var contactNum = controllerContext.Argument != null ? (int)controllerContext.Argument : 0;
                _camera.IOControllerManager.TriggerOutput(true, contactNum);
            }
            catch (ThreadAbortException) { } // stopped because of ThreadController.Stop()
            finally
            {
                if (multiUserWasEnabled)
                    _isMultiUserEnabled = false;
            }
        }
        #endregion

        #region playing mode
        /// <summary>
        /// The work is queued. A disconnect in progress skips the stream work, but finally still
        /// marks the settings suspended, drops the cached snapshot and calls the callback. The
        /// stream work turns audio off, closes or pauses per settings, stops active talk and
        /// detaches the play window.
        /// </summary>
        public void SuspendPlaybackAsync(Action taskFinishedCallback)
        {
            ThreadPool.QueueUserWorkItem(
                (obj) =>
                {
                    try
                    {
                        if (_disconnecting)
                            return;

                        lock (_suspendRestorePlaybackLock)
                        {
                            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                            if (_camera != null &&
                                _player != null)
                            {
                                SetAudioState(false);

                                // Three levels: without KeepStreamingWhenHidden the stream closes
                                // and its Stopped event disposes the player. With streaming kept
                                // but not decoding, the player pauses; with both kept, nothing
                                // stops.
                                if (!_settings.KeepStreamingWhenHidden)
                                    _camera.CloseVideoStream();
                                else if (!_settings.KeepDecodingWhenHidden)
                                    _player.Pause();

                                if (IsTalkOn)
                                {
                                    StopOutAudio_worker(null, new DoWorkEventArgs(null));
                                    RecordingManager.Instance.StopRecordingReverseAudio(this);
                                    IntercomManager.Instance.IsTalkOn = false;
                                }
                            }

                            // Runs even when the block above was skipped for a missing camera, as
                            // long as a player exists and no disconnect started meanwhile.
                            if (_player != null && !_disconnecting)
                            {
                                this._playWndHandle = IntPtr.Zero;
                                _player.SetPlayWnd(_playWndHandle);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(ErrorMessages.SuspendPlaybackError, ex));
                    }
                    finally
                    {
                        try
                        {
                            _settings.Suspended = true;
                            if (!IsDisposed && _settings.IsWriteNeeded)
                                _settings.Write();
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new Exception("Intercom.SuspendPlaybackAsync", ex));
                        }

                        // The cached snapshot is released, so the next GetIntercomPanel or connect
                        // requests a fresh one.
                        lock (_lastSnapshotLock)
                        {
                            if (_lastSnapshot != null)
                            {
                                _lastSnapshot.Dispose();
                                _lastSnapshot = null;
                            }
                        }

                        if (taskFinishedCallback != null)
                            taskFinishedCallback();
                    }
                }
                , null
            );
        }

        /// <summary>
        /// Returns at once whether the caller should wait for a first frame; the work is queued.
        /// Example: camera present, stream Started and player paused gives true. Stream Started
        /// with the player playing gives false. Without a camera the result is true only while the
        /// status shows the loading text.
        /// </summary>
        public bool RestorePlaybackAsync(bool needGetScreenshot, Action gotFirstIFrameCallback, Action taskFinishedCallback, IntPtr newPlayerWnd)
        {
            var needFrame2Load = _camera != null || LastStatusString == Messages.ImageLoading;
            if (_camera != null)
                if (needFrame2Load)
                    needFrame2Load = _camera.VideoStreamState != StreamState.Started;

            if (_player != null && !needFrame2Load)
                needFrame2Load = (_player.Status != PlayerStatus.Play);

            ThreadPool.QueueUserWorkItem(
                (obj) =>
                {
                    try
                    {
                        var _reEnableSuspend = false;
                        lock (_suspendRestorePlaybackLock)
                        {
                            // Suspended is cleared under the same lock as SuspendPlaybackAsync,
                            // and its old value decides whether streaming and decoding must be
                            // brought back.
                            _reEnableSuspend = _settings.Suspended;
                            if (_reEnableSuspend)
                                _settings.Suspended = false;
                            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                            if (_playWndHandle != newPlayerWnd)
                            {
                                _playWndHandle = newPlayerWnd;
                                if (_player != null)
                                    _player.SetPlayWnd(_playWndHandle);
                            }
                            if (_camera != null)
                            {
                                try
                                {
                                    if (needGetScreenshot)
                                        BeginGetSnapshot();
                                }
                                catch (Exception ex)
                                {
                                    ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.GetScreenshotError, _settings.IPorURL), ex));
                                }
                                if (_reEnableSuspend)
                                {
                                    // A stream with no frame for over 2 s is closed so that it is
                                    // reopened just below.
                                    if (DateTime.Now.Subtract(_lastFrame).TotalSeconds > 2)
                                        _camera.CloseVideoStream();
                                    if (!_settings.KeepStreamingWhenHidden ||
                                        _camera.VideoStreamState != StreamState.Started)
                                    {
                                        // The reopen budget is the inactivity hide time when that
                                        // option is on, else 10 s.
                                        var timeout = _settings.HideOnInactivity ? _settings.HideOnInactivityTime : 10;
                                        try
                                        {
                                            GetVideoStreamWithTimeout(timeout);
                                        }
                                        catch (Exception ex)
                                        {
                                            var camAuthFailedPred = new Predicate<Exception>(
                                                item => item is CameraAuthException || item is CameraUnauthorizedResponseException
                                            );
                                            if (ex.CheckInnerException(camAuthFailedPred))
                                            {
                                                OnStatusStringChanged(ErrorMessages.FalseAuthorizationData);
                                                OnConnectionStateChanged(ConnectionStates.AuthFailedAndProtocoled);
                                                Disconnect(false);
                                            }
                                        }
                                    }
                                    if (_player != null)
                                    {
                                        // The player is resumed from Pause or restarted from Stop
                                        // unless it is already playing with decoding kept while
                                        // hidden.
                                        if (!_settings.KeepDecodingWhenHidden ||
                                              _player.Status != PlayerStatus.Play)
                                        {
                                            if (_player.Status == PlayerStatus.Pause)
                                                _player.Resume();
                                            else if (_player.Status == PlayerStatus.Stop)
                                            {
                                                _player.SetPlayWnd(_playWndHandle);
                                                _player.Start();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new RestorePlaybackException(_camera, _player, ex));
                    }
                    finally
                    {
                        try
                        {
                            if (!IsDisposed && _settings.IsWriteNeeded)
                                _settings.Write();
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new Exception("Intercom.RestorePlaybackAsync", ex));
                        }

                        // The first-I-frame callback is stored last, after the restore work.
                        // Camera_FrameRecived calls it once on the next I-frame and then clears
                        // it.
                        _gotFirstIFrame = gotFirstIFrameCallback;
                        if (taskFinishedCallback != null)
                            taskFinishedCallback();
                    }
                }, null
            );
            return needFrame2Load;
        }

        /// <summary>
        /// Detaching and reattaching the same window makes the player bind to it again; only done
        /// when both player and window exist.
        /// </summary>
        public void ReinitPlayWndHandle()
        {
            if (_player != null && _playWndHandle != IntPtr.Zero)
            {
                _player.SetPlayWnd(IntPtr.Zero);
                _player.SetPlayWnd(_playWndHandle);
            }
        }
        #endregion

        #region GUI support
        /// <summary>
        /// The panel gets the shared cached bitmap, not a copy. Without one a request starts and
        /// the result arrives through GotSnapshot.
        /// </summary>
        public IntercomPanel GetIntercomPanel()
        {
            IntercomPanel panel = new IntercomPanel(this);
            if (_lastSnapshot != null)
                panel.Snapshot = _lastSnapshot;
            else
                BeginGetSnapshot();
            return panel;
        }
        #endregion

        /// <summary>
        /// Only the alarm-on edge counts as a call. IncomingCall is raised before the snapshot
        /// request, and request failures are published rather than thrown.
        /// </summary>
        private void Camera_InputAlarm(object sender, AlarmStatusChangedArgs args)
        {
            if (!args.IsAlarmOn)
                return;

            OnIncomingCall();
            try
            {
                // A nonzero alarm index starts multi-user mode. That mode caps talk time and
                // changes how a door opening ends talk.
                _isMultiUserEnabled = args.AlarmIndex > 0;
                BeginGetSnapshot();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(
                    new Exception(
                        string.Format(ErrorMessages.IntercomGetSnapshotOnCallError, this.ToString()), ex
                    )
                );
            }
        }

        /// <summary>
        /// The error flag selects an error message; otherwise IsClosed selects opening or closing,
        /// and IsExternal the external variant. Contact numbers are shown 1-based, so contact 0
        /// appears as 1.
        /// </summary>
        private void Camera_OutputContactStateChanged(object sender, OutputContactStateChangedEventArgs e)
        {
            CloseOutputContactState contactState;
            if (e.Error == null)
            {
                if (e.IsClosed)
                    contactState = CloseOutputContactState.Opened;
                else
                    contactState = CloseOutputContactState.Closed;
            }
            else
            {
                if (e.IsClosed)
                    contactState = CloseOutputContactState.ErrorClosing;
                else
                    contactState = CloseOutputContactState.ErrorOpening;
            }

            string message = "";
            switch (contactState)
            {
                case CloseOutputContactState.Opened:
                    if (e.IsExternal)
                        message = EventMessage.OpeningRelayIntercomExternal;
                    else
                        message = EventMessage.OpeningRelayIntercom;
                    break;
                case CloseOutputContactState.Closed:
                    if (e.IsExternal)
                        message = EventMessage.ClosingRelayIntercomExternal;
                    else
                        message = EventMessage.ClosingRelayIntercom;
                    break;
                case CloseOutputContactState.ErrorOpening:
                    message = EventMessage.ErrorOpeningRelayIntercom;
                    break;
                case CloseOutputContactState.ErrorClosing:
                    message = EventMessage.ErrorClosingRelayIntercom;
                    break;
            }

            EventManager.Publish(string.Format(message, e.NumberContact + 1, _settings.Name));

            OnOutputContactStateChanged(e);
        }

        /// <summary>
        /// Last status seen from the camera. A change to Connected straight from Undefined does not
        /// raise Normal.
        /// </summary>
        private ConStatus _cameraConStatus = ConStatus.Disconnected;
        /// <summary>
        /// Connecting shows the loading text unless a disconnect runs. Disconnected follows the
        /// two-step rule: the first sets ConnLost silently. A second while ConnLost publishes and
        /// reports the loss, and disconnects when the online check is running so that it reconnects
        /// later.
        /// </summary>
        private void Camera_CamStatusChanged(object sender, object status)
        {
            ConStatus _status = (ConStatus)status;
            WriteDebug(string.Format("CamStatus = {0}" , _status));
            switch (_status)
            {
                case ConStatus.Connecting:
                    if (!_disconnecting)
                        OnStatusStringChanged(Messages.ImageLoading);
                    break;
                case ConStatus.Connected:
                    if (_cameraConStatus != ConStatus.Undefined)
                        OnConnectionStateChanged(ConnectionStates.Normal);
                    break;
                case ConStatus.Disconnected:
                    if (_connectionState == ConnectionStates.ConnLost)
                    {
                        EventManager.Publish(string.Format(EventManagement.EventMessages.ConnectionLost + " (Camera)", _settings.GetShortNeworkString()));
                        OnStatusStringChanged(ErrorMessages.IntercomNoSignal);
                        OnConnectionStateChanged(ConnectionStates.ConnLostAndProtocoled);
                        if (IsOnlineCheckOn())
                            Disconnect(false);
                    }
                    else
                        _connectionState = ConnectionStates.ConnLost;
                    break;
            }
            _cameraConStatus = _status;
        }

        /// <summary>
        /// The player lives as long as the stream: Started builds a new one and Stopped stops and
        /// disposes it. Errors in either case are published, not thrown.
        /// </summary>
        private void Camera_StreamStateChanged(IAMCamera sender, StreamState state)
        {
            WriteDebug(string.Format("StreamState = {0}", state));

            switch (state)
            {
                case StreamState.Started:
                    try
                    {
                        CreateNewPlayer();
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(ErrorMessages.PlayerInitError + string.Format(" ({0})", state), ex));
                    }
                    break;
                case StreamState.Stopped:
                    if (_player != null)
                    {
                        try
                        {
                            _player.Stop();
                            _player.Dispose();
                            _player = null;
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new Exception(ErrorMessages.PlayerInitError + string.Format(" ({0})", state), ex));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// _lastExceptionLock serializes concurrent async errors. Invalid connection parameters and
        /// a ConnectFailure message set status texts, talk errors go to TalkProcessingFailed
        /// handlers, and every error is published.
        /// </summary>
        private void Camera_AsyncException(IAMCamera cam, ExceptionDescription ex_desc)
        {
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this._lastExceptionLock, ref lockTaken);
                if (ex_desc.Exception is CameraConnectParamsInvalidException)
                    OnStatusStringChanged(ErrorMessages.FalseConParam);
                else
                    if (ex_desc.Exception.Message == "ConnectFailure")
                        OnStatusStringChanged(ErrorMessages.IntercomNoSignal);
                    else if (ex_desc.Exception is TalkProcessException)
                    {
                        OnTalkProcessingFailed(ex_desc.Exception);
                    }
                
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.CameraAsyncError, ex_desc.MethodName), ex_desc.Exception));
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(_lastExceptionLock);
            }
        }

        /// <summary>
        /// Stamps _lastFrame under _getTimeLock on every frame, and frames reach the player only
        /// while it plays. With streaming kept but decoding off while hidden, frames are held back
        /// while the first-I-frame callback waits; the I-frame that fires it is then played, so
        /// decoding restarts on a key frame. A normal link clears leftover status text.
        /// </summary>
        private void Camera_FrameRecived(object sender, object frameData)
        {
            try
            {
                var now = DateTime.Now;
                var diff = now.Subtract(_lastFrame);
                var diffInSeconds = diff.TotalSeconds;
                if (diffInSeconds > 2)
                    WriteDebug("Time since previous frame was received = " + diffInSeconds);
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_getTimeLock, ref lockTaken);
                    _lastFrame = DateTime.Now;
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_getTimeLock);
                }

                if (_player != null && _player.Status == PlayerStatus.Play)
                {
                    if (_settings.KeepStreamingWhenHidden && !_settings.KeepDecodingWhenHidden)
                    {
                        if (_gotFirstIFrame == null)
                            _player.PlayFrame(frameData);
                    }
                    else
                    {
                        _player.PlayFrame(frameData);
                    }

                    if (_connectionState == ConnectionStates.Normal && LastStatusString != "")
                        OnStatusStringChanged("");

                    if (_gotFirstIFrame != null)
                    {
                        BaseFrame baseFrame = (BaseFrame)frameData;
                        if (baseFrame.Type == FrameType.VideoI)
                        {
                            _gotFirstIFrame();
                            _gotFirstIFrame = null;
                            if (_settings.KeepStreamingWhenHidden && !_settings.KeepDecodingWhenHidden)
                                _player.PlayFrame(frameData);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.FrameRecivedError, (sender as B900Cam).conString.ip), ex));
            }
        }

        /// <summary>
        /// At most one HTTP image request at a time. The flag is set here and cleared by the
        /// completion callback, by the timeout callback on timeout, or here if the request cannot
        /// start, in which case the exception propagates. Without settings nothing is requested.
        /// </summary>
        public void BeginGetSnapshot()
        {
            WriteStackTrace(string.Format("BeginGetSnapshot: _gettingImage = {0}, _settings {1} null", _gettingImage.ToString(), _settings == null ? "==" : "!="), 5);
            if (_gettingImage)
                return;

            if (_settings == null)
                return;

            _gettingImage = true;
            try
            {
                HttpApi.BeginGetImage(
                    new AsyncCallback(EndGetSnapshot_HttpApi),
                    new WaitOrTimerCallback(TimeoutGetSnapshot_HttpApi),
                    _settings.GetIp(),
                    _settings.WebPort,
                    _settings.Login,
                    _settings.Pass
                );
            }
            catch (Exception ex)
            {
                _gettingImage = false;
                throw ex;
            }
        }
        
        /// <summary>
        /// Swaps the new bitmap in under the lock and disposes the old one after the swap. Errors
        /// are not published while the link is in a reported failure or rebooting, nor for connect
        /// failures or cancelled requests, which the timeout abort produces. GotSnapshot is raised
        /// in every case, with the previous snapshot or null after a failure.
        /// </summary>
        private void EndGetSnapshot_HttpApi(IAsyncResult asynchronousResult)
        {
            try
            {
                WriteDebug("EndGetSnapshot");
                if (asynchronousResult != null)
                {
                    var bitmap = HttpApi.EndGetImage(asynchronousResult, _settings.GetIp());

                    lock (_lastSnapshotLock)
                    {
                        var oldSnap = _lastSnapshot;
                        _lastSnapshot = bitmap;
                        if (oldSnap != null)
                            oldSnap.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                WebException webEx = ex.InnerException == null ? null : ex.InnerException as WebException;
                if (
                    _connectionState != ConnectionStates.AuthFailedAndProtocoled
                    && _connectionState != ConnectionStates.ConnLostAndProtocoled && _connectionState != ConnectionStates.Rebooting)
                {
                    if (webEx == null ||
                        (webEx.Status != WebExceptionStatus.ConnectFailure &&
                        webEx.Status != WebExceptionStatus.RequestCanceled))
                    {
                        ExceptionManager.Publish(new Exception("Intercom.EndGetSnapshot_HttpApi: ", ex));
                    }
                }
            }
            finally
            {
                _gettingImage = false;
            }
            OnGotSnapshot(_lastSnapshot);
        }

        /// <summary>
        /// On timeout, aborts the request passed as state, which ends it as cancelled. The busy
        /// flag is cleared here only on timeout; otherwise the completion callback clears it.
        /// </summary>
        private void TimeoutGetSnapshot_HttpApi(Object state, Boolean timedOut)
        {
            try
            {
                WriteDebug(string.Format("TimeoutGetSnapshot: timedOut = {0}", timedOut.ToString()));
                if (timedOut)
                {
                    HttpWebRequest req = state as HttpWebRequest;
                    if (req != null)
                        req.Abort();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception("Intercom.TimeoutGetSnapshot_HttpApi: ", ex));
            }
            finally
            {
                if (timedOut)
                    _gettingImage = false;
            }
        }

        #region in/out contact
        /// <summary>
        /// Returns the CloneFull result of the camera's list, or null without a camera or list.
        /// </summary>
        public IOutputContactProgram[] GetOutputContactProgramList()
        {
            if (_camera == null) return null;
            if (_camera.OutputContactProgramList == null) return null;
            return _camera.OutputContactProgramList.CloneFull();
        }

        /// <summary>
        /// Copies clones of the given programs into the camera's list by position, up to the
        /// shorter length. It then removes every extra button when the device has fewer than two
        /// contacts, else the buttons of disabled contacts from index 1 on. Any error, including no
        /// camera, is published and gives false.
        /// </summary>
        public bool SetOutputContactProgramList(IOutputContactProgram[] srcContacts)
        {
            try
            {
                var dstContacts = _camera.OutputContactProgramList;
                for (int i = 0; i < srcContacts.Length && i < dstContacts.Length; ++i)
                {
                    dstContacts[i] = (IOutputContactProgram)((ICloneable)srcContacts[i]).Clone();
                }

                if (dstContacts.Length < 2)
                {
                    ExtraButtons.Clear();
                }
                else
                {
                    for (int i = 1; i < dstContacts.Length; ++i)
                    {
                        var but = ExtraButtons[dstContacts[i].NumberContact];
                        if (!dstContacts[i].Enabled && but != null)
                        {
                            ExtraButtons.RemoveButton(but.PinNum);
                        }
                    }
                }
                if (ExtraButtons.IsWriteNeeded && !IsDisposed)
                    ExtraButtons.Write();
                return true;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception("SetOutputContactProgramList", ex));
            }
            return false;
        }

        /// <summary>
        /// Index 0 never has an extra button, so the device offers Length - 1 slots. Example: 3
        /// contacts and 3 buttons means all buttons are cleared and written. 3 contacts and 2
        /// buttons means each contact with a button takes its caption and is enabled.
        /// </summary>
        private void RefreshOutputContactProgramList()
        {
            if (_camera != null)
            {
                var devContacts = _camera.OutputContactProgramList;

                if (devContacts.Length - 1 < ExtraButtons.Count)
                {
                    ExtraButtons.Clear();
                    if (ExtraButtons.IsWriteNeeded)
                        ExtraButtons.Write();
                    return;
                }

                for (int i = 1; i < devContacts.Length; ++i)
                {
                    var program = devContacts[i] as OutputContactProgram;
                    var but = ExtraButtons[program.NumberContact];
                    if (but != null)
                    {
                        program.Title = but.Caption;
                        program.Enabled = true;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Fills the ref settings from the device; a missing data port or RTSP port falls back to
        /// the defaults. The MAC is written with '-' separators. Nothing changes without a camera.
        /// </summary>
        public void FillNetworkAndRtspSettings(ref IntercomSettings set)
        {
            if (_camera == null) return;

            var net_set = _camera.GetNetworkConfig();
            var rtsp_settings = _camera.Network.RtspSettings.Get();

            set.Mask = net_set.Subnet;
            set.Gate = net_set.Gateway;
            set.PreferredDns = net_set.DNS;
            set.AlternativeDns = net_set.DNS2;
            set.DataPort = net_set.DataPort.HasValue ? (ushort)net_set.DataPort.Value : IntercomSettings.DefaultDataPort;
            set.MacAddress = Peldatro.Core.HexConvert.ByteArrayToString(net_set.MAC, "-");
            set.RtspPort = rtsp_settings.Port ?? IntercomSettings.DefaultRtspPort;
        }

        /// <summary>
        /// Aborts the request carried in the async state. WebExceptions are published; other
        /// exceptions propagate.
        /// </summary>
        private void RespCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)(asynchronousResult.AsyncState);
                request.Abort();
            }
            catch (WebException ex)
            {
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.RespCallbackError, ex.Message, ex.Status), ex));
            }
        }

        /// <summary>
        /// Created on the first DisplayREC and reused afterwards; ticks every 1000 ms.
        /// </summary>
        System.Timers.Timer _recTimer;
        /// <summary>
        /// Shows the REC overlay and starts the timer, whose ticks toggle it so the mark blinks.
        /// Only GroundPlayer players carry the overlay.
        /// </summary>
        public void DisplayREC()
        {
            if(_player is GroundPlayer)
                (_player as GroundPlayer).OsdSettings.IsOsdOn = true;
            if (_recTimer == null)
            {
                _recTimer = new System.Timers.Timer();
                _recTimer.Elapsed += new System.Timers.ElapsedEventHandler(_recTimer_Elapsed);
                _recTimer.Interval = 1000;
            }
            _recTimer.AutoReset = true;
            _recTimer.Start();
        }

        void _recTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            if (_recTimer.Enabled && _player is GroundPlayer)
            {
                var player = _player as GroundPlayer;
                player.OsdSettings.IsOsdOn = !player.OsdSettings.IsOsdOn;
            }
        }

        /// <summary>
        /// Stops the blinking and hides the overlay; the timer object is kept for the next
        /// DisplayREC.
        /// </summary>
        public void HideREC()
        {
            if (_recTimer != null)
            {
                _recTimer.Stop();
            }
            if (_player is GroundPlayer)
                (_player as GroundPlayer).OsdSettings.IsOsdOn = false;
        }

        #region IDisposable Members

        /// <summary>
        /// IsDisposed is set first so queued connect work and the online check exit. A paused
        /// worker is released by setting the event and asked to cancel; it ends after its current
        /// sleep, and its completion handler disposes it. Disconnect(false) is queued last, and
        /// errors are published.
        /// </summary>
        public void Dispose()
        {
            try
            {
                IsDisposed = true;

                if (_onlineCheckWorker != null)
                {
                    _onlineCheckEvent.Set();
                    _onlineCheckWorker.CancelAsync();
                }
                ResumeOnlineCheck();

                Disconnect(false);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(
                    new Exception(string.Format(ErrorMessages.PanelDisconnectionError, _settings.GetShortNeworkString()), ex)
                );
            }
        }

        #endregion

        /// <summary>
        /// Busy flag for the single snapshot request; see BeginGetSnapshot.
        /// </summary>
        private bool _gettingImage = false;
        private IntercomSettings _settings = null;
        private ConnectionStates _connectionState = ConnectionStates.None;
        private B900Cam _camera;
        private IAMPlayer _player;
        /// <summary>
        /// Window the player renders into; IntPtr.Zero while suspended or before a window was
        /// given.
        /// </summary>
        private IntPtr _playWndHandle;
        /// <summary>
        /// Set by RestorePlaybackAsync, then called and cleared by the first I-frame in
        /// Camera_FrameRecived.
        /// </summary>
        private Action _gotFirstIFrame;
        private BackgroundWorker _onlineCheckWorker;
        private ManualResetEvent _onlineCheckEvent;
        /// <summary>
        /// Set by a call alarm with a nonzero index. Cleared by Connect, StopOutAudio_worker and,
        /// when it was on, OpenDoor_worker.
        /// </summary>
        private bool _isMultiUserEnabled;
        /// <summary>
        /// Time of the last received frame; RestorePlaybackAsync reopens the stream when it is over
        /// 2 s old.
        /// </summary>
        private DateTime _lastFrame;
        private DateTime _lastReconnect;
        private DateTime _lastAuthValidation;
        /// <summary>
        /// Result of the last auth probe; also set false by jobs that saw an unauthorized response.
        /// </summary>
        private bool _authValidated;
        /// <summary>
        /// Guards against overlapping connects; set in Connect and cleared in its queued work's
        /// finally.
        /// </summary>
        private bool _reconnecting;
        /// <summary>
        /// Guards against overlapping disconnects; also makes status and playback code skip work
        /// while a teardown runs.
        /// </summary>
        private bool _disconnecting;
        private Bitmap _lastSnapshot;
        /// <summary>
        /// Incoming audio wish kept across player changes and applied by CreateNewPlayer.
        /// </summary>
        private bool _isAudioOnRequired;

        /// <summary>
        /// Uses the settings' HttpHost, or "Intercom" before settings exist; error messages include
        /// it.
        /// </summary>
        public override string ToString()
        {
            if (_settings == null)
                return "Intercom";
            else
                return _settings.HttpHost;
        }

        /// <summary>
        /// Two intercoms are equal when they are the same object or their settings match in all
        /// groups; null equals only null.
        /// </summary>
        public static bool operator ==(Intercom a, Intercom b)
        {
            if (ReferenceEquals(a, b))
                return true;
            if (((object)a == null) || ((object)b == null))
                return false;
            return a.Settings.Equals(b.Settings, IntercomSettingsGroup.All);
        }

        public static bool operator !=(Intercom a, Intercom b)
        {
            return !(a == b);
        }
    }
}
