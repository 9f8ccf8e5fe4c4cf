/*
 * Abstract base for a network camera: device-specific settings, streaming and capability checks
 * are left abstract or virtual, and the class supplies the shared runtime around them. A single
 * background connect thread retries Connect with a growing backoff. A reboot wait polls the
 * device's reachability on a timer before restoring the connection. Preset tours run on a one-shot
 * timer. Motion, input and audio alarms are debounced through check timers and minimum-on delay
 * timers, each under its own lock. Incoming frames go into a time-sorted pre-buffer that a sender
 * thread hands to subscribers and a cleaner thread trims one key-frame group at a time, and
 * status, stream state, rebootInfo and connectThread are the state these paths share.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.Log4net.Extensions;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Binary serialization skips every field marked NonSerialized, and those fields come back with
    /// default values rather than their initializers; the unmarked fields (connection string,
    /// names, delays, special parameters, model, profile keys) are the persisted part of a camera.
    /// </summary>
    [Serializable]
    public abstract class BaseCamera : IAMCamera, IDisposable, ICloneable
    {
        /// <summary>
        /// Each concrete camera reports which PTZ movements and accessories its device exposes; the
        /// Lamp and Brush setters below call ptzCtrl without checking these flags.
        /// </summary>
        public abstract bool isPanSupported { get; }
        public abstract bool isTiltSupported { get; }
        public abstract bool isZoomSupported { get; }
        public abstract bool isFocusSupported { get; }
        public abstract bool isAutoFocusSupported { get; }
        public abstract bool isBrushSupported { get; }
        public abstract bool isLampSupported { get; }
        public abstract bool isEPTZSupported { get; }


        /// <summary>
        /// Concrete cameras reload their stream profile list from the device here.
        /// </summary>
        public abstract void RefreshAvailableProfiles();

        public abstract bool IsSensorSupport { get; }
        public abstract bool IsMotionDetectorSupport { get; }
        /// <summary>
        /// Device configuration is read and written through these abstract pairs; where an
        /// HHERR_CODE is returned, HHERR_NOERROR is the success value that the connect loop tests
        /// for.
        /// </summary>
        public abstract IAMImageOptions GetImageOptions();
        public abstract void SetImageOptions(IAMImageOptions opt);
        public abstract IAMNetworkOptions GetNetworkConfig();
        public abstract void SetNetworkConfig(IAMNetworkOptions opt);
        public abstract List<UserOptions> GetUserConfig();
        public abstract HHERR_CODE SetUserConfig(List<UserOptions> opt);
        public abstract IAMSysOptions GetSysConfig();
        public abstract void SetSysConfig(IAMSysOptions opt);
        public abstract IAMVideoOptions GetVideoConfig();
        public abstract HHERR_CODE SetVideoConfig(IAMVideoOptions opt);
        public abstract HHERR_CODE SetOSDConfig(IAMTextOverlay opt);
        public abstract IAMTextOverlay GetOSDConfig();
        public abstract HHERR_CODE SetDateTime(DateTime dt);
        /// <summary>
        /// The connect thread calls this when the VideoStream flag is set, and ReconnectVideoStream
        /// calls it directly; both callers catch exceptions, so a failure is expected to surface as
        /// a throw rather than only as a return code.
        /// </summary>
        public abstract HHERR_CODE GetVideoStream();
        public abstract IAMImageOptions SetDefaultImageSet();
        public abstract bool IsAudioEnabled { get; }
        public abstract bool IsTalkEnabled { get; }

        /// <summary>
        /// One logger per declaring type, shared by all instances; debug messages are built only
        /// after IsDebugEnabled is checked.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// CreateAlarmsImpl is virtual and runs inside the base constructor, so an override sees
        /// its own class's field initializers (they run before the base constructor in C#) but not
        /// anything its constructor body sets.
        /// </summary>
        protected BaseCamera()
        {
            // A null result from the factory is rejected here, so alarms is non-null for the
            // object's whole life and Dispose can call it without a guard.
            this.alarms = this.CreateAlarmsImpl() ?? throw new ArgumentNullException("Alarms");
        }

        /// <summary>
        /// Cached capabilities: null until the first read of Capabilities, then replaced only by
        /// FillCamInfo.
        /// </summary>
        private Capabilities capabilities;
        #region Capabilities

        /// <summary>
        /// Lazily fills the cache under capabilitiesLock, so concurrent first reads call
        /// GetCapabilities only once; later reads return the same object until FillCamInfo swaps
        /// it.
        /// </summary>
        public ICapabilities Capabilities
        {
            get
            {
                lock (capabilitiesLock)
                {
                    if (capabilities == null)
                    {
                        capabilities = GetCapabilities();
                    }
                    return capabilities;
                }
            }
        }

        /// <summary>
        /// Guards both the lazy read in Capabilities and the forced refresh in FillCamInfo.
        /// </summary>
        private readonly object capabilitiesLock = new object();

        #endregion

        #region Alarms

        /// <summary>
        /// Created once in the constructor; Dispose disposes it last.
        /// </summary>
        [NonSerialized]
        protected readonly DeviceAlarms alarms;
        public IDeviceAlarms Alarms { get { return alarms; } }
        /// <summary>
        /// The default implementation builds DeviceAlarms with a logger for that type; subclasses
        /// override it to supply a device-specific alarm set.
        /// </summary>
        protected virtual DeviceAlarms CreateAlarmsImpl()
        {
            return new DeviceAlarms(this, new Log4NetLoggerFactory().CreateLogger<DeviceAlarms>());
        }

        /// <summary>
        /// Seconds between status re-checks while an alarm is on; the check timers use 3 * 1000 + 1
        /// = 3001 ms.
        /// </summary>
        protected readonly uint checkAlarmTimerInterval = 3;

        /// <summary>
        /// Last raw motion state that reached OnMotionDetectorAlarm; its previous value decides
        /// whether an update is a rising edge, a falling edge or a repeat.
        /// </summary>
        [NonSerialized]
        protected bool isMotionDetectionAlarmOn = false;
        /// <summary>
        /// True from the moment an On event has been sent until the matching Off is sent, so a
        /// flickering alarm does not send a second On while the first is still open.
        /// </summary>
        [NonSerialized]
        protected bool isMotionDetectionAlarmOnRaised = false;
        public bool IsMotionDetectionAlarmOnRaised { get { return this.isMotionDetectionAlarmOnRaised; } }
        [NonSerialized]
        protected DateTime lastMotionDetectionAlarmTime = DateTime.MinValue;
        public DateTime LastMotionDetectionAlarmTime { get { return this.lastMotionDetectionAlarmTime; } }
        [NonSerialized]
        protected System.Timers.Timer checkMotionDetectionAlarmTimer = null;
        /// <summary>
        /// Serializes OnMotionDetectorAlarm with its check and delay timer callbacks; the check
        /// callback re-enters it on the same thread, which Monitor allows.
        /// </summary>
        [NonSerialized]
        private readonly object motionDetectorAlarmLock = new object();

        /// <summary>
        /// Serializes PIR alarm forwarding; PIR events have no debouncing state to protect.
        /// </summary>
        [NonSerialized]
        private readonly object pirDetectorAlarmLock = new object();

        /// <summary>
        /// Input alarm state; same meaning as the motion fields above, with its own lock and
        /// timers.
        /// </summary>
        [NonSerialized]
        protected bool isInputDetectionAlarmOn = false;
        [NonSerialized]
        protected bool isInputDetectionAlarmOnRaised = false;
        public bool IsInputDetectionAlarmOnRaised { get { return this.isInputDetectionAlarmOnRaised; } }
        [NonSerialized]
        protected DateTime lastInputDetectionAlarmTime = DateTime.MinValue;
        public DateTime LastInputDetectionAlarmTime { get { return this.lastInputDetectionAlarmTime; } }
        [NonSerialized]
        protected System.Timers.Timer checkInputDetectionAlarmTimer = null;
        [NonSerialized]
        private readonly object inputDetectionAlarmLock = new object();

        /// <summary>
        /// Audio detector alarm state; same meaning as the motion fields above, with its own lock
        /// and timers.
        /// </summary>
        [NonSerialized]
        protected bool isAudioDetectionAlarmOn = false;
        [NonSerialized]
        protected bool isAudioDetectionAlarmOnRaised = false;
        public bool IsAudioDetectionAlarmOnRaised { get { return this.isAudioDetectionAlarmOnRaised; } }
        [NonSerialized]
        protected DateTime lastAudioDetectionAlarmTime = DateTime.MinValue;
        public DateTime LastAudioDetectionAlarmTime { get { return this.lastAudioDetectionAlarmTime; } }
        [NonSerialized]
        protected System.Timers.Timer checkAudioDetectionAlarmTimer = null;
        [NonSerialized]
        private readonly object audioDetectorAlarmLock = new object();

        /// <summary>
        /// Two-second floor and default for how long an alarm is reported as on before its Off may
        /// be sent.
        /// </summary>
        public const ushort ProgramMotionDetectionDelayMin = 2;
        /// <summary>
        /// Minimum-on delays in seconds, indexed by AlarmStatusChangedArgs.AlarmIndex; element 0 is
        /// the fallback for any index past the end of the list.
        /// </summary>
        protected List<ushort> programMotionDetectionDelayList = new List<ushort>() { ProgramMotionDetectionDelayMin };
        /// <summary>
        /// Reads and writes element 0 only; the list setter keeps at least one element, so index 0
        /// exists as long as the list is replaced only through that setter.
        /// </summary>
        public virtual ushort ProgramMotionDetectionDelay
        {
            get { return this.programMotionDetectionDelayList[0]; }
            set { this.programMotionDetectionDelayList[0] = value; }
        }
        public virtual List<ushort> ProgramMotionDetectionDelayList
        {
            get { return this.programMotionDetectionDelayList; }
            // A null or empty list is replaced by a one-element list holding the minimum, so the
            // Off path can always fall back to element 0.
            set
            {
                if (value != null && value.Count != 0)
                {
                    programMotionDetectionDelayList = value;
                    return;
                }

                programMotionDetectionDelayList = new List<ushort>() { ProgramMotionDetectionDelayMin };
            }
        }
        /// <summary>
        /// True only while a deferred motion Off is pending, that is while the delay timer exists
        /// and is running.
        /// </summary>
        public bool ProgramMotionDetectionDelayStarted { get { return this.programMotionDetectionDelayTimer != null && this.programMotionDetectionDelayTimer.Enabled; } }
        [NonSerialized]
        protected System.Timers.Timer programMotionDetectionDelayTimer = null;
        /// <summary>
        /// Handler snapshot taken when the delay timer is armed, so the deferred Off goes to the
        /// subscribers present at the falling edge.
        /// </summary>
        [NonSerialized]
        protected AlarmStatusChangedHandler programMotionDetectionDelayCallback = null;
        /// <summary>
        /// Sender and args of the falling edge, replayed when the deferred Off fires.
        /// </summary>
        [NonSerialized]
        protected ProgramDelayParam programMotionDetectionDelayParam = null;

        public const ushort ProgramInputDetectionDelayMin = 2;
        /// <summary>
        /// Input alarms use one delay value, not a per-index list.
        /// </summary>
        protected ushort programInputDetectionDelay = ProgramInputDetectionDelayMin;
        public virtual ushort ProgramInputDetectionDelay
        {
            get { return this.programInputDetectionDelay; }
            set { this.programInputDetectionDelay = value; }
        }
        public bool ProgramInputDetectionDelayStarted { get { return this.programInputDetectionDelayTimer != null && this.programInputDetectionDelayTimer.Enabled; } }
        [NonSerialized]
        protected System.Timers.Timer programInputDetectionDelayTimer = null;
        [NonSerialized]
        protected AlarmStatusChangedHandler programInputDetectionDelayCallback = null;
        [NonSerialized]
        protected ProgramDelayParam programInputDetectionDelayParam = null;

        public const ushort ProgramAudioDetectionDelayMin = 2;
        /// <summary>
        /// Audio alarms use one delay value, not a per-index list.
        /// </summary>
        protected ushort programAudioDetectionDelay = ProgramAudioDetectionDelayMin;
        public virtual ushort ProgramAudioDetectionDelay
        {
            get { return this.programAudioDetectionDelay; }
            set { this.programAudioDetectionDelay = value; }
        }
        public bool ProgramAudioDetectionDelayStarted { get { return this.programAudioDetectionDelayTimer != null && this.programAudioDetectionDelayTimer.Enabled; } }
        [NonSerialized]
        protected System.Timers.Timer programAudioDetectionDelayTimer = null;
        [NonSerialized]
        protected AlarmStatusChangedHandler programAudioDetectionDelayCallback = null;
        [NonSerialized]
        protected ProgramDelayParam programAudioDetectionDelayParam = null;

        public const ushort DurationClosureOutputContactDefault = 6000;
        /// <summary>
        /// Starts as an empty array; exposed through the interface array type by array covariance.
        /// </summary>
        protected OutputContactProgram[] outputContactProgramList = new OutputContactProgram[0];
        public IOutputContactProgram[] OutputContactProgramList { get { return this.outputContactProgramList; } }

        /// <summary>
        /// A getter-only auto-property with no initializer, so the base reports 0 unless a subclass
        /// overrides it.
        /// </summary>
        protected virtual int defaultOutputContactNumber { get; }
        #endregion Alarms

        #region Members

        public virtual bool IsHardwareTitleUsing { get { return false; } }

        [NonSerialized]
        protected bool isAudioEnabled;
        [NonSerialized]
        protected bool isTalkEnabled;

        /// <summary>
        /// Lock object for stream opening in subclasses; not taken anywhere in this base.
        /// </summary>
        [NonSerialized]
        protected object videoStreamLockObject = new object();
        /// <summary>
        /// Set at the very end of Dispose(bool); timer callbacks, the connect loop and ReconnectCam
        /// check it to stop work on a torn-down camera.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Extra work the connect thread performs after a successful connect; callers OR in new
        /// flags while a thread is running, and a newly started thread takes only the flags of the
        /// call that started it.
        /// </summary>
        [NonSerialized]
        protected ConnectAdditionalFunction connectAdditionalFunction;
        /// <summary>
        /// Manual-reset signal for "reconnect attempt finished": reset when a reboot wait begins,
        /// and set either when the wait ends with nothing to reconnect or when the connect thread
        /// exits normally with no reboot pending.
        /// </summary>
        [NonSerialized]
        protected ManualResetEventSlim awaitReconnectEvent = new ManualResetEventSlim(false);
        public virtual ManualResetEventSlim AwaitReconnectEvent { get { return this.awaitReconnectEvent; } }
        [NonSerialized]
        protected string templateName = "";

        #region Safety Access Propepties

        /// <summary>
        /// When this is VPN, IsAccessibleCamera casts conString to VpnConString, so the two must be
        /// kept consistent.
        /// </summary>
        protected ConnectionMethods _connectionMethod;
        public ConnectionMethods ConnectionMethod { get { return this._connectionMethod; } }
        [NonSerialized]
        protected bool _isCameraMoving = false;
        public bool isCameraMoving { get { return _isCameraMoving; } set { _isCameraMoving = value; } }
        /// <summary>
        /// Set when a reboot wait starts on a connected camera; RebootTimeFinished reads it to
        /// restore the connection afterwards.
        /// </summary>
        [NonSerialized]
        protected bool _needConnectFl = false;
        /// <summary>
        /// Set when a reboot wait starts while the stream is running; RebootTimeFinished reads it
        /// to reopen the stream afterwards.
        /// </summary>
        [NonSerialized]
        protected bool _needGetVideoStreamFl = false;
        /// <summary>
        /// Follow-up request consumed and cleared by AfterSettingsChanged after a settings save.
        /// </summary>
        protected bool _needReconnect = false;
        /// <summary>
        /// Follow-up request consumed and cleared by AfterSettingsChanged; only subclasses can set
        /// it, through the protected setter.
        /// </summary>
        protected bool _needReboot = false;
        /// <summary>
        /// Guards creation, restart and teardown of rebootInfo between
        /// DisconnectAndStartWaitingForAvialability and the timer callback.
        /// </summary>
        [NonSerialized]
        protected object rebootInfoLock = new object();
        /// <summary>
        /// Non-null exactly while a reboot wait is pending; the connect thread's finally block
        /// checks it to decide whether to signal awaitReconnectEvent.
        /// </summary>
        [NonSerialized]
        protected RebootInfo rebootInfo;
        /// <summary>
        /// Loaded from the UserDisconnectedFlag column in RestoreFromRepository.
        /// </summary>
        [NonSerialized]
        protected bool userDisconnectedFlag = false;
        public bool UserDisconnectedFlag { get { return this.userDisconnectedFlag; } set { this.userDisconnectedFlag = value; } }
        /// <summary>
        /// True while a background settings save runs; TryGetForm refuses forms and
        /// SaveSettingsNeeded rejects new saves while it is set.
        /// </summary>
        protected bool isChangingSettings = false;
        /// <summary>
        /// Progress value handed back by GetUploadProgress; the base never changes it.
        /// </summary>
        [NonSerialized]
        protected int _uploadPercent = 0;

        [NonSerialized]
        protected string _uploadPath = "";

        /// <summary>
        /// Held while deciding whether to start a connect thread and while clearing connectThread,
        /// so at most one connect worker exists.
        /// </summary>
        [NonSerialized]
        private readonly object connectThreadSyncObject = new object();
        /// <summary>
        /// The running connect worker, or null; volatile because ConnectThreadAbort reads it
        /// without taking connectThreadSyncObject.
        /// </summary>
        [NonSerialized]
        private volatile Thread connectThread;
        /// <summary>
        /// Start of the current connect attempt; the retry backoff grows with the time elapsed
        /// since this moment.
        /// </summary>
        [NonSerialized]
        private DateTime beginConnectTime;
        /// <summary>
        /// Deadline for the connect loop; DateTime.MaxValue means retry until connected, killed or
        /// disposed.
        /// </summary>
        [NonSerialized]
        private DateTime finishConnectTime;
        protected DateTime FinishConnectTime { get { return this.finishConnectTime; } }
        #endregion

        /// <summary>
        /// Loaded from the CameraID column in RestoreFromRepository.
        /// </summary>
        protected int cameraID = 0;
        public virtual int CameraID { get { return this.cameraID; } set { this.cameraID = value; } }

        #region FPS
        /// <summary>
        /// The base reports 0, which makes goPPS fall back to 1.
        /// </summary>
        public virtual int FPS { get { return 0; } }
        #endregion

        #region IsMaxResolution
        public virtual bool IsMaxResolution { get { return false; } }
        #endregion IsMaxResolution

        #region VideoFormat
        /// <summary>
        /// NONE makes GetPicture return null before any decoding is attempted.
        /// </summary>
        protected virtual Peldatro.AudioVideoFormats.StreamFormat VideoFormat { get { return Peldatro.AudioVideoFormats.StreamFormat.NONE; } }
        #endregion VideoFormat

        #region CameraTitle
        /// <summary>
        /// Falls back to ChannelName, so a title carries the "-chN" suffix on multi-channel
        /// devices.
        /// </summary>
        public virtual string CameraTitle
        {
            get { return this.ChannelName; }
        }
        #endregion CameraTitle

        #region DisplayOnMultyScreenProfile
        /// <summary>
        /// Restored from the MultyScreenProfile column when it is non-empty; otherwise the column
        /// is filled from conString.ProfileKey.
        /// </summary>
        public virtual string DisplayOnMultyScreenProfileKey { get; set; }
        #endregion DisplayOnMultyScreenProfile

        #region DisplayOnFullScreenProfile
        /// <summary>
        /// Restored from the FullScreenProfile column when it is non-empty; otherwise the column is
        /// filled from conString.ProfileKey.
        /// </summary>
        public virtual string DisplayOnFullScreenProfileKey { get; set; }
        #endregion DisplayOnFullScreenProfile

        #region VideoDecoder
        /// <summary>
        /// Created lazily by GetPicture and disposed when picture capturing is switched off or the
        /// camera is disposed.
        /// </summary>
        [NonSerialized]
        private Peldatro.FFmpegWrapper.IVideoDecoder videoDecoder;
        #endregion VideoDecoder

        #region SpecialParams
        /// <summary>
        /// Persisted as a binary blob through ReadCameraTypeParameters and
        /// WriteCameraTypeParameters.
        /// </summary>
        protected CameraSpecialParams specialParams = new CameraSpecialParams();
        public virtual CameraSpecialParams SpecialParams
        {
            get { return this.specialParams; }
            set { this.specialParams = value; }
        }
        #endregion SpecialParams

        #region SecurityLevel
        [NonSerialized]
        protected UserSecurityLevelType securityLevel;
        public virtual UserSecurityLevelType SecurityLevel { get { return this.securityLevel; } }
        public virtual UserSecurityLevelType GetUserSecurityLevel() { return this.securityLevel; }
        #endregion SecurityLevel

        #region FirmwareVersion

        protected FirmwareVersion _FirmwareVersion;
        public virtual FirmwareVersion FirmwareVersion { get { return this._FirmwareVersion; } set { this._FirmwareVersion = value; } }

        /// <summary>
        /// The getter returns null when no version is set; the setter always builds a new
        /// FirmwareVersion from the given string.
        /// </summary>
        public virtual string FirmwareVersionRaw
        {
            get { return this.FirmwareVersion?.ToString(); }
            set { this.FirmwareVersion = new FirmwareVersion(value); }
        }


        [NonSerialized]
        private FirmwareVersion _WebServerVersion = null;
        public virtual FirmwareVersion WebServerVersion { get { return this._WebServerVersion; } set { this._WebServerVersion = value; } }

        [NonSerialized]
        private FirmwareVersion _ActivexVersion = null;
        public virtual FirmwareVersion ActivexVersion { get { return this._ActivexVersion; } protected set { this._ActivexVersion = value; } }

        #endregion FirmwareVersion

        #region Stream Profiles

        /// <summary>
        /// The base offers only the NotConfigured and Off detector states; subclasses add the
        /// states their device supports.
        /// </summary>
        public virtual IEnumerable<MotionDetection.MotionDetectorState> AvailableStates { get { return new MotionDetection.MotionDetectorState[] { MotionDetection.MotionDetectorState.NotConfigured, MotionDetection.MotionDetectorState.Off }; } }

        [NonSerialized]
        protected ProfileInfoSearchParams preferredProfileSearchParams;
        /// <summary>
        /// The setter stores the value and logs it; when both the value and the current profile are
        /// non-null it also tries to switch to the best match right away.
        /// </summary>
        public ProfileInfoSearchParams PreferredProfileSearchParams
        {
            get { return this.preferredProfileSearchParams; }
            set
            {
                this.preferredProfileSearchParams = value;

                if (log.IsDebugEnabled)
                {
                    if (this.preferredProfileSearchParams == null)
                    {
                        log.DebugFormat(LogMessages.Log_ResetPreferredProfileSearchParams, this.conString.HttpHost);
                    }
                    else
                    {
                        log.DebugFormat(LogMessages.Log_SetPreferredProfileSearchParams, this.conString.HttpHost, this.preferredProfileSearchParams.GetDetailedInformation());
                    }
                }

                if (this.Profiles.Current != null && this.preferredProfileSearchParams != null)
                {
                    // A failed match is ignored here, so the preference stays stored for later
                    // even if no profile fits yet.
                    FindAndSetCurrentProfile(this.preferredProfileSearchParams, false);
                }
            }
        }
        /// <summary>
        /// Yields the profile keys "0" to "3" from Enumerable.Range(0, 4).
        /// </summary>
        protected virtual IEnumerable<string> AvaliableKeys { get { return Enumerable.Range(0, 4).Select(i => i.ToString()); } }
        /// <summary>
        /// Each read builds a new DeviceProfiles with one VideoProfileInfo per available key, and
        /// the setter discards its value, so anything set on one returned instance, including
        /// Current, is not seen through a later read.
        /// </summary>
        public virtual DeviceProfiles Profiles
        {
            get
            {
                var profiles = new DeviceProfiles(this.conString, null);
                foreach (string key in this.AvaliableKeys)
                {
                    var profile = new VideoProfileInfo(key);
                    profiles.Add(profile);
                }
                return profiles;
            }
            set { }
        }

        /// <summary>
        /// A null argument throws; with no matching profile it returns false and leaves the stored
        /// preference unchanged; on a match it stores the parameters and then sets
        /// Profiles.Current.
        /// </summary>
        public virtual bool FindAndSetCurrentProfile(ProfileInfoSearchParams parameters, bool matchAllParameters = false)
        {
            if (parameters == null)
            {
                throw new ArgumentNullException("parameters");
            }

            var profile = this.FindProfileByParameters(parameters, matchAllParameters);

            if (profile == null)
            {
                return false;
            }

            this.preferredProfileSearchParams = parameters;

            Profiles.Current = profile;

            return true;
        }

        /// <summary>
        /// Matching is delegated to the profile collection; matchAllParameters is passed through
        /// unchanged.
        /// </summary>
        public virtual VideoProfileInfo FindProfileByParameters(ProfileInfoSearchParams parameters, bool matchAllParameters = false)
        {
            return Profiles.FindProfileByParameters(parameters, matchAllParameters);
        }

        #endregion Stream Profiles

        public virtual bool IsIntercom { get { return false; } }
        public virtual IIntercom Intercom { get { return null; } }

        /// <summary>
        /// Starts as a dummy controller, so the washer calls below have an object to talk to even
        /// before a real controller is assigned.
        /// </summary>
        [NonSerialized]
        protected IPTZController ptzController = new PTZControllerDummy();

        public virtual IPTZController PtzController { get { return this.ptzController; } set { this.ptzController = value; } }

        public virtual bool IsAutoRebootAfterDefaultReset { get { return true; } }

        public virtual bool IsDefaultNetworkSettingsSupported { get { return true; } }

        #endregion

        #region WasherConfiguration
        [NonSerialized]
        private WasherConfiguration washerConfiguration = null;
        [NonSerialized]
        private bool washerConfigurationIsInit = false;
        /// <summary>
        /// Asks the PTZ controller once; the initialized flag is set even when the answer is null,
        /// so a null result is cached until WasherConfigurationReset.
        /// </summary>
        public virtual WasherConfiguration WasherConfiguration
        {
            get
            {
                if (!this.washerConfigurationIsInit)
                {
                    this.washerConfiguration = this.ptzController.GetWasherConfiguration(this);
                }
                this.washerConfigurationIsInit = true;
                return washerConfiguration;
            }
            // Assigning a value, including null, counts as initialized, so the controller is not
            // asked again.
            protected set
            {
                this.washerConfiguration = value;
                this.washerConfigurationIsInit = true;
            }
        }

        /// <summary>
        /// Forces the next read of WasherConfiguration to query the controller again.
        /// </summary>
        protected void WasherConfigurationReset()
        {
            washerConfigurationIsInit = false;
            washerConfiguration = null;
        }
        /// <summary>
        /// Reading WasherConfiguration here may trigger the first query to the controller before
        /// saving.
        /// </summary>
        public void SaveWasherOptions()
        {
            this.ptzController.SaveWasherOptions(this.WasherConfiguration);
        }
        /// <summary>
        /// Deletes the stored options on the controller and then caches null, so later reads return
        /// null without asking the controller again.
        /// </summary>
        public void DellWasherOptions()
        {
            if (this.WasherConfiguration != null)
            {
                this.ptzController.DellWasherOptions(this.WasherConfiguration);
                this.WasherConfiguration = null;
            }
        }
        /// <summary>
        /// The controller builds and stores the new options; its result becomes the cached
        /// configuration.
        /// </summary>
        public void CreateNewWasherOptions(int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration)
        {
            this.WasherConfiguration = this.ptzController.CreateNewWasherOptions(this, NumP, WasherDelay, WasherDuration, WasherQuanto, WasherInterval, BrushDelay, BrushDuration);
        }
        #endregion WasherConfiguration

        #region Sensors

        public virtual bool IsAudioSupported { get { return true; } }
        public virtual bool IsOutAudioSupported { get { return true; } }

        /// <summary>
        /// Null input is ignored. An active config has its seven timing and preset fields copied
        /// onto the cached configuration, which is then saved; an inactive config deletes the
        /// stored options instead.
        /// </summary>
        protected void SaveWasherOptions(WasherConfiguration config)
        {
            if (config == null)
            {
                return;
            }
            if (config.isActive)
            {
                this.WasherConfiguration.BrushDelay = config.BrushDelay;
                this.WasherConfiguration.BrushDuration = config.BrushDuration;
                this.WasherConfiguration.NumP = config.NumP;
                this.WasherConfiguration.WasherDelay = config.WasherDelay;
                this.WasherConfiguration.WasherDuration = config.WasherDuration;
                this.WasherConfiguration.WasherInterval = config.WasherInterval;
                this.WasherConfiguration.WasherQuanto = config.WasherQuanto;
                SaveWasherOptions();
            }
            else
            {
                DellWasherOptions();
            }
        }

        public virtual bool IsUpdatePTZProtocolSupported { get { return false; } }
        public virtual bool IsZenrorelEnabled { get { return false; } }

        #endregion WasherConfiguration

        #region Tours

        public virtual bool IsAutoStopPTZBrush { get { return false; } }
        /// <summary>
        /// Backed by a readonly field that nothing in this class assigns, so the base returns 0.
        /// </summary>
        protected virtual int DefaultTour { get { return _defaultTour;} }
        [NonSerialized]
        private readonly int _defaultTour;

        /// <summary>
        /// Number of the running tour as passed to StartTour, or -1 when no tour runs.
        /// </summary>
        [NonSerialized]
        private int _tourStarted = -1;
        public virtual int TourStarted
        {
            get { return _tourStarted; }
            protected set { _tourStarted = value; }
        }
        [NonSerialized]
        private DateTime _UserPTZLastTimeAction = DateTime.MinValue;
        /// <summary>
        /// Recording a manual PTZ action interrupts a running tour through BreakTour, which either
        /// pauses the tour or stops it depending on ActionOnPTZEvent.
        /// </summary>
        public virtual System.DateTime UserPTZLastTimeAction
        {
            get { return _UserPTZLastTimeAction; }
            set
            {
                _UserPTZLastTimeAction = value;
                if (TourStarted != -1)
                {
                    BreakTour();
                }
            }
        }
        public System.Data.DataSet PresetConfig
        {
            get { return _PresetConfig; }
            set { _PresetConfig = value; }
        }
        [NonSerialized]
        protected System.Data.DataSet _PresetConfig = null;
        /// <summary>
        /// Built from repository columns; its PauseIfTourStoped value (seconds) decides whether
        /// BreakTour pauses a tour or stops it.
        /// </summary>
        [NonSerialized]
        protected VideoSource.PTZAction _ActionOnPTZEvent = null;
        public virtual VideoSource.PTZAction ActionOnPTZEvent
        {
            get { return _ActionOnPTZEvent; }
            set { _ActionOnPTZEvent = value; }
        }
        /// <summary>
        /// One-shot timer that advances the tour one preset per tick; null when no tour runs.
        /// </summary>
        [NonSerialized]
        protected System.Timers.Timer PTZ_Timer = null;
        /// <summary>
        /// Tour rows; each row must hold an int "NumP" preset number and an int "waitTime" in
        /// seconds.
        /// </summary>
        [NonSerialized]
        protected System.Data.DataRow[] inTourInfo = null;
        /// <summary>
        /// Index of the next tour row to visit.
        /// </summary>
        [NonSerialized]
        protected int curPresetNum = 0;

        #endregion Tours

        #region Lamp

        private bool lamp = false;
        /// <summary>
        /// The controller is called only when the value changes, so assigning the current value
        /// again sends nothing to the device.
        /// </summary>
        public bool Lamp { get { return this.lamp; } set { if (this.lamp != value) { this.lamp = value; if (this.lamp) { ptzCtrl.LampOn(); } else { ptzCtrl.LampOff(); } } } }

        #endregion

        #region Brush
        private bool brush = false;
        /// <summary>
        /// The controller is called only when the value changes; StartWasherAndBrush relies on this
        /// to switch the brush on and off once each.
        /// </summary>
        public bool Brush { get { return this.brush; } set { if (this.brush != value) { this.brush = value; if (this.brush) { ptzCtrl.BrushOn(); } else { ptzCtrl.BrushOff(); } } } }
        #endregion

        [NonSerialized]
        private StreamState videoStreamState = StreamState.Undefined;
        /// <summary>
        /// The setter raises StreamStateChanged synchronously and only when the state actually
        /// changes.
        /// </summary>
        public virtual StreamState VideoStreamState
        {
            get { return this.videoStreamState; }
            protected set
            {
                if (this.videoStreamState != value)
                {
                    this.videoStreamState = value;
                    OnStreamStateChanged(this, this.videoStreamState);
                }
            }
        }

        /// <summary>
        /// Defaults to the general sensor support flag.
        /// </summary>
        public virtual bool IsOutputSensorSupported { get { return this.IsSensorSupport; } }

        #region PTZ-controller

        [NonSerialized]
        protected IAMPTZ _ptzCtrl = null;

        /// <summary>
        /// Null after Disconnect until a subclass assigns a new controller.
        /// </summary>
        public virtual IAMPTZ ptzCtrl { get { return this._ptzCtrl; } }

        #endregion PTZ-controller

        /// <summary>
        /// Video resolution. Read only.
        /// </summary>
        public virtual VideoResolution CamResolution
        {
            // Tries three sources in order: the live stream while it is started, then the device's
            // video configuration, then the stream info even if the stream is not started; when
            // all fail it returns 0x0.
            get
            {
                try
                {
                    // Any exception here is swallowed so the lookup falls through to the device
                    // query.
                    if (this.StreamInfo != null && this.videoStreamState == StreamState.Started)
                    {
                        return this.StreamInfo.Resolution;
                    }
                }
                catch { }

                try
                {
                    IAMVideoOptions videoConfig = GetVideoConfig();
                    if (videoConfig != null)
                    {
                        // Built from the resolution text reported in the device's video
                        // configuration.
                        return new VideoResolution(videoConfig.ResolutionRepresentation);
                    }
                }
                catch
                {
                    // Reached only when the device query throws; a missing config (null) skips
                    // this and ends at 0x0 instead.
                    if (this.StreamInfo != null)
                    {
                        return this.StreamInfo.Resolution;
                    }
                }

                // The 0x0 result is what GetPicture treats as an unknown resolution.
                return new VideoResolution(0, 0);
            }
        }

        protected VideoSource.ConString _conString = new VideoSource.ConString();
        public virtual VideoSource.ConString conString
        {
            get { return this._conString; }
            set { this._conString = value; }
        }
        /// <summary>
        /// Clone of the connection string taken at each Connect, for subclasses to compare against
        /// later changes.
        /// </summary>
        [NonSerialized]
        private VideoSource.ConString oldConString = new VideoSource.ConString();
        protected virtual VideoSource.ConString OldConString
        {
            get { return this.oldConString; }
            set { this.oldConString = value; }
        }

        protected VideoSource.ConStatus _status = VideoSource.ConStatus.Undefined;
        /// <summary>
        /// The setter raises OnStatusChanged only on an actual change; handlers then run on
        /// thread-pool tasks, so the setter returns before they finish.
        /// </summary>
        public virtual VideoSource.ConStatus status
        {
            get { return this._status; }
            set
            {
                if (value != this._status)
                {
                    this._status = value;
                    this.OnStatusChanged(this, this._status);
                }
            }
        }

        protected CameraNetworkSettings networkSettings = new CameraNetworkSettings();
        public virtual CameraNetworkSettings NetworkSettings
        {
            // Each read overwrites the settings' conString with a fresh clone of the current
            // connection string, so edits made through the returned object do not change this
            // camera's conString.
            get
            {
                this.networkSettings.conString = (VideoSource.ConString)this.conString.Clone();
                return this.networkSettings;
            }
            set
            {
                // Assigning the same instance again is a no-op.
                if (ReferenceEquals(this.networkSettings, value))
                {
                    return;
                }
                this.networkSettings = value;
            }
        }

        protected object _CamID = new object();
        public virtual object CamID { get { return this._CamID; } set { this._CamID = value; } }

        protected string deviceName = string.Empty;
        /// <summary>
        /// Backslashes and slashes become dots, so "Gate/North" is stored as "Gate.North"; a null
        /// value throws because Replace is called on it.
        /// </summary>
        public virtual string DeviceName { get { return this.deviceName; } set { this.deviceName = value.Replace("\\", ".").Replace("/", "."); } }
        protected string _deviceGroup = String.Empty;
        protected byte[] _macAddress = new byte[6];

        public virtual VideoSource.CamType type { get { return this._type; } }
        protected VideoSource.CamType _type;
        protected string channelName = null;
        /// <summary>
        /// An explicitly set channelName wins. Otherwise deviceName gets a "-chN" suffix when the
        /// device has more than one channel or the connection string names a channel above 0:
        /// deviceName "Lobby", channelNum 4, channel 2 gives "Lobby-ch2", while channelNum 1 and
        /// channel 0 give "Lobby".
        /// </summary>
        public virtual string ChannelName
        {
            get
            {
                if (this.channelName == null)
                {
                    if (!string.IsNullOrEmpty(this.deviceName))
                    {
                        if (this.channelNum > 1 || ((this._conString != null) && this._conString.channel > 0))
                        {
                            return string.Format("{0}-ch{1}", this.deviceName, (this._conString != null) ? this._conString.channel : 0);
                        }
                    }
                    return this.deviceName;
                }
                return this.channelName;
            }
            // Sanitized the same way as DeviceName; a null value throws.
            set { this.channelName = value.Replace("\\", ".").Replace("/", "."); }
        }
        public virtual string DeviceGroup { get { return this._deviceGroup; } }
        public virtual byte[] MacAddress { get { return this._macAddress; } set { this._macAddress = value; } }

        protected uint channelNum = 0;    //the channel total-number in device 
        public virtual uint ChannelNum { get { return this.channelNum; } set { this.channelNum = value; } }

        /// <summary>
        /// Set by subclasses or callers; AfterSettingsChanged consumes it after a settings save.
        /// </summary>
        public virtual bool NeedReconnect { get { return this._needReconnect; } set { this._needReconnect = value; } }
        public virtual bool NeedReboot { get { return this._needReboot; } protected set { this._needReboot = value; } }

        /// <summary>
        /// Default 10 s wait after a reboot request before the first reachability probe.
        /// </summary>
        protected TimeSpan _rebootInterval = new TimeSpan(0, 0, 10);
        public virtual TimeSpan RebootInterval { get { return this._rebootInterval; } }

        /// <summary>
        /// Default 50 s window, counted from the first probe, during which a reboot wait keeps
        /// polling an unreachable device.
        /// </summary>
        protected TimeSpan _connectInterval = new TimeSpan(0, 0, 50);
        public virtual TimeSpan ConnectInterval { get { return this._connectInterval; } }

        /// <summary>
        /// 1.5 s between reachability probes while a reboot wait polls.
        /// </summary>
        protected TimeSpan _connectIterationInterval = new TimeSpan(0, 0, 0, 1, 500);
        public TimeSpan ConnectIterationInterval { get { return this._connectIterationInterval; } }

        /// <summary>
        /// The setter rejects null, so callers of NetworkTimeouts never need a null check.
        /// </summary>
        protected INetworkTimeoutAggregator networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;
        public virtual INetworkTimeoutAggregator NetworkTimeouts 
        {
            get { return this.networkTimeouts; }
            set 
            { 
                if (value == null)
                {
                    throw new ArgumentNullException("NetworkTimeouts");
                }

                this.networkTimeouts = value;
            }
        }

        protected VideoSource.NET_PROTOCOL_TYPE _protocol;
        public VideoSource.NET_PROTOCOL_TYPE Protocol { get { return this._protocol; } set { this._protocol = value; } }
        protected string _camModel = string.Empty;

        public virtual string CamModel { get { return this._camModel; } set { this._camModel = value; } }
        public bool IsCamModelEmpty { get { return string.IsNullOrEmpty(this._camModel); } }
        private string marketingModel = null;
        /// <summary>
        /// An empty or null marketing name falls back to the technical model, so this never returns
        /// less than CamModel does.
        /// </summary>
        public string MarketingModel { get { return string.IsNullOrEmpty(this.marketingModel) ? this._camModel : this.marketingModel; } protected set { this.marketingModel = value; } }


        [NonSerialized]
        protected CameraNote cameraNote;
        /// <summary>
        /// Created on first read and kept; it is not serialized, so it starts empty again after
        /// deserialization.
        /// </summary>
        public virtual CameraNote Note
        {
            get
            {
                if (this.cameraNote == null)
                {
                    this.cameraNote = new CameraNote();
                }
                return this.cameraNote;
            }
        }

        public override string ToString()
        {
            // Prints the runtime type name and the connection string, so log lines identify both
            // the device class and its address.
            return string.Format("{0}({1})", this.GetType().FullName, this.conString);
        }

        /// <summary>
        /// Hook called by SaveSettingsNeeded for the VideoOptions category; the base ignores the
        /// settings.
        /// </summary>
        public virtual void ConfigureVideo(object settings)
        {
        }

        public virtual PTZProtocolConfig GetPTZProtocolConfig()
        {
            return null;
        }
        public virtual HHERR_CODE SetPTZProtocolConfig(PTZProtocolConfig info)
        {
            return 0;
        }
        public virtual HHERR_CODE UploadPTZProtocol(string path)
        {
            return 0;
        }
        /// <summary>
        /// Null rows are ignored. A call while a tour runs replaces the rows and resets the index
        /// but keeps the existing timer and its schedule; only when no timer exists is one created
        /// with the smallest positive interval, so the first preset is visited at once.
        /// </summary>
        public virtual void StartTour(System.Data.DataRow[] inPresetOpt, int number)
        {
            if (inPresetOpt == null) return;
            inTourInfo = inPresetOpt;
            _tourStarted = number;
            curPresetNum = 0;
            if (PTZ_Timer == null)
            {
                PTZ_Timer = new System.Timers.Timer();
                PTZ_Timer.AutoReset = false;
                PTZ_Timer.Elapsed += new System.Timers.ElapsedEventHandler(PTZ_Timer_Elapsed);
                PTZ_Timer.Interval = double.Epsilon; ;
                PTZ_Timer.Start();
            }
            // Raised synchronously with the tour number.
            if (tourStartedHandlers != null) tourStartedHandlers(this, _tourStarted);
        }

        /// <summary>
        /// Runs one tour step per tick. Example with three rows of waitTime 10: ticks at about 0,
        /// 10 and 20 s go to the three presets; the tick at 30 s finds index 3 at or past the end,
        /// calls BreakTour, and resets the index, so a positive PauseIfTourStoped restarts from the
        /// first row after that pause and otherwise the tour stops.
        /// </summary>
        void PTZ_Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // PTZ_Timer is snapshotted because StopTour may set it to null from another thread
            // mid-step.
            var timer = PTZ_Timer;
            if (timer == null)
            {
                return;
            }
            // Locking on the timer object keeps two overlapping ticks of the same tour from
            // stepping at once.
            lock (timer)
            {
                var tourInfo = inTourInfo;
                if (tourInfo == null)
                {
                    // No rows means the tour was torn down, so the timer is stopped without
                    // raising any event.
                    timer.Stop();
                    return;
                }
                if (curPresetNum >= tourInfo.Length)
                {
                    BreakTour();
                    curPresetNum = 0;
                    return;
                }

                System.Data.DataRow curPresetData = tourInfo[curPresetNum];
                try
                {
                    // Both row values are unboxed as int; any other stored type throws
                    // InvalidCastException, which is rethrown wrapped as PresetCallException.
                    var presetNum = (int)curPresetData["NumP"];
                    this.ptzCtrl.GoToPreset(presetNum);
                    if (this.WasherConfiguration != null && presetNum == this.WasherConfiguration.NumP)
                    {
                        // StartWasherAndBrush waits for both of its tasks, so this timer thread is
                        // held for the whole washer and brush sequence before the next step is
                        // scheduled.
                        StartWasherAndBrush();
                    }

                    curPresetNum++;
                    // The next tick fires waitTime seconds after this one; waitTime 10 gives 10000
                    // ms.
                    timer.Interval = (int)curPresetData["waitTime"] * 1000;
                }
                catch (ThreadAbortException) { /*ignore*/ }
                catch (System.Exception ex)
                {
                    throw new PresetCallException(ex);
                }
                // Restarts only if the timer is still the current one; StopTour replaces PTZ_Timer
                // with null, so a stop during this step prevents the restart.
                if (PTZ_Timer == timer)
                {
                    timer.Start();
                }
            }
        }

        protected TourStartedHandler tourStartedHandlers = null;
        /// <summary>
        /// Each add removes the handler first, so a handler is subscribed at most once; the
        /// Synchronized accessors lock on this instance. The other events in this class use the
        /// same pattern.
        /// </summary>
        public virtual event TourStartedHandler TourStartedHandlers
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                tourStartedHandlers -= value;
                tourStartedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                tourStartedHandlers -= value;
            }
        }





        /// <summary>
        /// Does nothing when no tour timer exists; otherwise tears the timer down, resets all tour
        /// state to "no tour" and raises the stopped event synchronously.
        /// </summary>
        public virtual void StopTour()
        {
            if (PTZ_Timer != null)
            {
                PTZ_Timer.Stop();
                // A new delegate for the same method and target compares equal, so this detaches
                // the handler attached in StartTour.
                PTZ_Timer.Elapsed -= new System.Timers.ElapsedEventHandler(PTZ_Timer_Elapsed);
                PTZ_Timer.Close();
                PTZ_Timer = null;
                curPresetNum = 0;
                inTourInfo = null;
                _tourStarted = -1;

                if (tourStopedHandlers != null)
                    tourStopedHandlers(this);
            }
        }

        protected TourStopedHandler tourStopedHandlers = null;
        public virtual event TourStopedHandler TourStopedHandlers
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                tourStopedHandlers -= value;
                tourStopedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                tourStopedHandlers -= value;
            }
        }

        /// <summary>
        /// The timer is stopped first. With ActionOnPTZEvent set and PauseIfTourStoped positive,
        /// the tour resumes after that many seconds (30 gives 30000 ms) from the current index;
        /// otherwise it stops completely.
        /// </summary>
        public virtual void BreakTour()
        {
            if (PTZ_Timer != null) PTZ_Timer.Stop();
            if (ActionOnPTZEvent != null)
            {
                if (ActionOnPTZEvent.PauseIfTourStoped > 0)
                {
                    if (PTZ_Timer != null)
                    {
                        PTZ_Timer.Interval = ActionOnPTZEvent.PauseIfTourStoped * 1000;
                        PTZ_Timer.Start();
                    }
                }
                else
                    StopTour();
            }
            else
                StopTour();
        }

        /// <summary>
        /// Runs the brush and the washer sequences concurrently and blocks until both end. Washer
        /// example: WasherDelay 1000, WasherQuanto 3, WasherDuration 500, WasherInterval 2000
        /// gives, after 1 s, three 500 ms output pulses each followed by a 2 s gap, about 8.5 s in
        /// total. All timings are in milliseconds.
        /// </summary>
        public virtual void StartWasherAndBrush()
        {
            var startBrush = Task.Factory.StartNew(() =>
            { 
            	try
            	{ 
            		// A missing configuration ends the task quietly; the same check guards the
            		// washer task.
            		if (this.WasherConfiguration == null) return;
            		Thread.Sleep(this.WasherConfiguration.BrushDelay);
            		this.Brush = true;
            		Thread.Sleep(this.WasherConfiguration.BrushDuration);
            		this.Brush = false;
			} catch (Exception exc) { 
				Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(exc);
				// The brush is forced off after any failure so it is not left running.
				this.Brush = false;
			}
            });
			
		var startWasher = Task.Run(async () => {
            try
            {
                if (this.WasherConfiguration == null)
                {
                    return;
                }
                await Task.Delay(this.WasherConfiguration.WasherDelay);
                for (int i = 0; i < this.WasherConfiguration.WasherQuanto; i++)
                {
                    // Output pulses happen only on devices with an IO controller manager; without
                    // one the loop still waits the intervals.
                    if (this.Capabilities.IOControllerManagerSupported)
                    {
                        await this.IOControllerManager.TriggerOutputAsync(true);
                        await Task.Delay(this.WasherConfiguration.WasherDuration);
                        await this.IOControllerManager.TriggerOutputAsync(false);
                    }
                    // The gap also follows the last pulse, and it is skipped entirely when only
                    // one pulse is requested.
                    if (this.WasherConfiguration.WasherQuanto > 1)
                    {
                        await Task.Delay(this.WasherConfiguration.WasherInterval);
                    }
                }
            }
            catch (Exception exc)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(exc);
                // On any failure the output is driven off so the washer does not stay on.
                await this.IOControllerManager.TriggerOutputAsync(false);
            }
		});
	    
	    // Both tasks catch their own exceptions, so this wait normally returns once the longer of
	    // the two sequences ends.
	    Task.WaitAll(startBrush, startWasher); 
        }


        /////////////////////////////////////Template///////////////////////////////////////////
        public virtual HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
        {
            return 0;
        }
        public virtual List<SettingsItemDescription> GetTemplate()
        {
            return null;
        }
        /////////////////////////////////////Template///////////////////////////////////////////
		public virtual int GetUploadProgress(string path)
        {
            return this._uploadPercent;
        }

	/// <summary>
	/// The base reports ERR_NOT_IMPL; devices with a sensor setup dialog override this.
	/// </summary>
	public virtual HHERR_CODE ConfigureSensor(IntPtr parent)
        {
            return HHERR_CODE.ERR_NOT_IMPL;
        }

        #region Connection

        /// <summary>
        /// Checks in order: VPN registration, an optional ping, a TCP connect to the data port,
        /// then a TCP connect to the HTTP port when it differs; the first failure returns false, or
        /// throws when throwException is set.
        /// </summary>
        public bool IsAccessibleCamera(bool throwException = false)
        {
            if (this._connectionMethod == ConnectionMethods.VPN)
            {
                // With the VPN connection method the connection string must be a VpnConString;
                // otherwise this cast throws InvalidCastException.
                var vpnConString = (VpnConString)this._conString;
                if (vpnConString.IsRegisteredOnVpnServer == false)
                {
                    if (throwException)
                    {
                       throw new VpnDeviceNotRegisteredOnServerException(vpnConString.LanMac, vpnConString.RegistrationIP);
                    }
                    return false;
                }
            }

            if (this.NetworkTimeouts.PingEnabled)
            {
                if (!VideoSource.ConString.IsHostAccessible(this._conString.ip, this.NetworkTimeouts.PingTimeout, throwException))
                {
                    return false;
                }
            }            

            // The TCP connect timeout is chosen by the aggregator per IP address and reused for
            // both port probes.
            int hostAccessibleTimeout = NetworkTimeouts.GetHostAccessibleTimeoutByIP(this._conString.ip);
            if (!VideoSource.ConString.IsHostAndPortAccessible(this._conString.ip, this._conString.port, hostAccessibleTimeout, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp, throwException))
            {
                return false;
            }

            // A device whose data and HTTP ports are equal is probed only once.
            if (this._conString.port != this._conString.HttpPort && !VideoSource.ConString.IsHostAndPortAccessible(this._conString.ip, this._conString.HttpPort, hostAccessibleTimeout, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp, throwException))
            {
                return false;
            }           

            return true;
        }

        public virtual HHERR_CODE Connect()
        {
            // Connects with the camera's own current connection string.
            return Connect(this.conString);
        }
        /// <summary>
        /// The base records a clone of the connection string as OldConString and replays alarms
        /// that are already on, then reports success; subclasses do the actual device connection.
        /// </summary>
        public virtual HHERR_CODE Connect(ConString conString)
        {
            this.oldConString = (ConString)conString.Clone();

            CheckAndRaisedAlarmStatus();
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Tears the session down in this order: abort the connect thread, stop audio and talk,
        /// switch brush and lamp off, release the washer output, dispose the PTZ controller, stop
        /// the alarm timers and clear the alarm state. The timers are only stopped, not disposed,
        /// so later alarms can restart them.
        /// </summary>
        public virtual HHERR_CODE Disconnect()
        {
            // Aborting first keeps the connect thread from reconnecting while the session is being
            // torn down.
            this.ConnectThreadAbort();

            if (this.isAudioOn)
            {
                this.StopAudio();
            }

            if (this.IsTalkOn)
            {
                this.StopOutAudio();
            }

            this.Brush = false;
            this.Lamp = false;
            // The output is driven off only when a washer is configured and the device has an IO
            // controller manager; reading WasherConfiguration may query the PTZ controller.
            if (this.WasherConfiguration != null && this.Capabilities.IOControllerManagerSupported)
            {
                this.IOControllerManager.TriggerOutput(false);
            }

            if (this._ptzCtrl != null)
            {
                if (this._ptzCtrl != null)
                {
                    this._ptzCtrl.Dispose();
                    this._ptzCtrl = null;
                }
            }

            if (this.checkMotionDetectionAlarmTimer != null)
            {
                this.checkMotionDetectionAlarmTimer.Stop();
            }
            if (this.checkInputDetectionAlarmTimer != null)
            {
                this.checkInputDetectionAlarmTimer.Stop();
            }
            if (this.checkAudioDetectionAlarmTimer != null)
            {
                this.checkAudioDetectionAlarmTimer.Stop();
            }
            if (this.programMotionDetectionDelayTimer != null)
            {
                this.programMotionDetectionDelayTimer.Stop();
            }
            if (this.programInputDetectionDelayTimer != null)
            {
                this.programInputDetectionDelayTimer.Stop();
            }            
            if (this.programAudioDetectionDelayTimer != null)
            {
                this.programAudioDetectionDelayTimer.Stop();
            }
            // Pending deferred Off events are dropped with their handler and args.
            this.programMotionDetectionDelayCallback = null;
            this.programInputDetectionDelayCallback = null;
            this.programAudioDetectionDelayCallback = null;
            this.programMotionDetectionDelayParam = null;
            this.programInputDetectionDelayParam = null;
            this.programAudioDetectionDelayParam = null;
            // The raised flags are cleared without sending Off, so subscribers get no Off for an
            // alarm that was on at disconnect time.
            this.isMotionDetectionAlarmOnRaised = false;
            this.isInputDetectionAlarmOnRaised = false;
            this.isMotionDetectionAlarmOn = false;
            this.isInputDetectionAlarmOn = false;
            this.isAudioDetectionAlarmOn = false;
            return HHERR_CODE.HHERR_NOERROR;
        }
        /// <summary>
        /// When the detector is enabled it is attached when the stream starts and detached on any
        /// other stream state.
        /// </summary>
        protected virtual void CameraStreamStateChanged(StreamState state, string note)
        {
            if (state == StreamState.Started)
            {
                if (this.IsAudioDetectorEnable)
                {
                    this.StartAudioDetector();
                }
            }
            else if (this.IsAudioDetectorEnable)
            {
                this.StopAudioDetector();
            }
        }

        public virtual void CloseVideoStream() { }
        #endregion Connection

        #region Descendants / overridable

        /// <summary>
        /// Forces a fresh GetCapabilities under the same lock the lazy getter uses, replacing any
        /// cached capabilities.
        /// </summary>
        public virtual HHERR_CODE FillCamInfo()
        {
            lock (capabilitiesLock)
            {
                this.capabilities = this.GetCapabilities();
            }
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// The base reports default capabilities; subclasses return what their device supports.
        /// </summary>
        protected virtual Capabilities GetCapabilities()
        {
            return new Capabilities();
        }

        /// <summary>
        /// Null in the base, which makes CamResolution fall back to the device query.
        /// </summary>
        public virtual StreamInfo StreamInfo { get { return null; } }

        /// <summary>
        /// Creates the sync objects if missing and starts the sender and cleaner threads if they
        /// are not running; RecieveFrame buffers frames only while both threads and the semaphore
        /// exist, so this must run before frames are fed. The semaphore starts at 0 and can count
        /// up to 1000 unsent frames.
        /// </summary>
        protected virtual void CreateFrameBuffer()
        {
            if (this.disposeFrameBufferEvent == null)
            {
                this.disposeFrameBufferEvent = new ManualResetEvent(false);
            }
            if (this.frameBufActionThread == null)
            {
                if (this.frameSemaphore == null)
                {
                    this.frameSemaphore = new Semaphore(0, 1000);
                }
                // A new Thread is a foreground thread by default, so this thread keeps the process
                // alive until DisposeFrameBuffer stops it.
                this.frameBufActionThread = new Thread(this.FrameSenderMethod);
                this.frameBufActionThread.Name = "Frame buffer action thread " + this._conString.ip;
                this.frameBufActionThread.Start();
            }

            if (this.frameBufCleanThread == null)
            {
                if (this.awaitPreBufferCleaningEvent == null)
                {
                    this.awaitPreBufferCleaningEvent = new ManualResetEvent(false);
                }
                this.frameBufCleanThread = new Thread(this.CleanPreBufferMethod);
                this.frameBufCleanThread.Name = "Frame buffer cleaner thread " + this._conString.ip;
                this.frameBufCleanThread.Start();
            }
        }

        /// <summary>
        /// The incoming object must be a BaseFrame; anything else throws InvalidCastException here.
        /// </summary>
        protected virtual void AddFrameToFrameBuf(object frame)
        {
            this.RecieveFrame((BaseFrame)frame);
        }

        /// <summary>
        /// Sets the disposing flag first so RecieveFrame stops buffering and the sender returns at
        /// its next wake-up. Each thread then gets its wake-up signal and one second to exit before
        /// it is aborted.
        /// </summary>
        protected virtual void DisposeFrameBuffer()
        {
            this.isFrameBufDisposing = true;
            if (this.frameBufActionThread != null)
            {
                this.disposeFrameBufferEvent.Set();
                // One extra release wakes the sender if it is blocked waiting for a frame.
                this.frameSemaphore.Release();
                if (!this.frameBufActionThread.Join(1000))
                {
                    this.frameBufActionThread.Abort();
                }
                this.frameBufActionThread = null;
            }
            if (this.frameBufCleanThread != null)
            {
                this.disposeFrameBufferEvent.Set();
                // The cleaner is woken through its own event and then sees the dispose event set.
                this.awaitPreBufferCleaningEvent.Set();
                if (!this.frameBufCleanThread.Join(1000))
                {
                    this.frameBufCleanThread.Abort();
                }
                this.frameBufCleanThread = null;
            }
        }

        protected virtual int DetermineDropFrameCount()
        {
            return 0;
        }

        #endregion Descendants / overridable

        #region Reboot / reconnect

        /// <summary>
        /// Number of reboot timer callbacks currently running, summed over all cameras: incremented
        /// on entry and decremented in finally.
        /// </summary>
        public static int RebootTimeFinishedTimerElapsedTotal = 0;

        /// <summary>
        /// The base only handles the client side: with waitForAvialability it disconnects and waits
        /// for the device to come back, otherwise it just disconnects.
        /// </summary>
        public virtual void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            if (waitForAvialability)
            {
                this.DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
            }
            else
            {
                this.Disconnect();
            }
        }

        /// <summary>
        /// Holds one pending reboot wait: its timer, the two intervals and the time of the first
        /// probe. Dispose only drops the timer reference; the owner stops and disposes the timer
        /// itself.
        /// </summary>
        protected class RebootInfo : IDisposable
        {
            public System.Timers.Timer Timer { get; private set; }

            public virtual TimeSpan RebootInterval { get; set; }

            public virtual TimeSpan ConnectInterval { get; set; }

            /// <summary>
            /// Worst-case length of a wait; the defaults give 10 s + 50 s = 60 s.
            /// </summary>
            public TimeSpan TotalInterval { get { return this.RebootInterval + this.ConnectInterval; } }

            public DateTime ConnectBeginTime { get; set; }
            public RebootInfo(System.Timers.Timer timer)
            {
                this.Timer = timer;
                this.Refresh();
            }

            /// <summary>
            /// MinValue marks "no probe yet"; the first timer tick replaces it with the current
            /// time.
            /// </summary>
            public void Refresh()
            {
                this.ConnectBeginTime = DateTime.MinValue;
            }

            public void Dispose()
            {
                this.Timer = null;
            }
        }

        /// <summary>
        /// Resets awaitReconnectEvent. If the camera is not already rebooting, it remembers whether
        /// it was connected and streaming, disconnects, and moves to Rebooting. Then it creates or
        /// restarts the reboot timer, whose first tick comes after rebootInterval. A second call
        /// during a pending wait restarts the countdown and clears the probe start. Exceptions are
        /// published, not thrown.
        /// </summary>
        protected void DisconnectAndStartWaitingForAvialability(TimeSpan rebootInterval, TimeSpan connectInterval)
        {
            try
            {
                this.awaitReconnectEvent.Reset();
                if (this.status != ConStatus.Rebooting)
                {
                    // The stream flag is only re-evaluated when the camera was connected;
                    // otherwise it keeps its earlier value.
                    this._needConnectFl = (this.status == ConStatus.Connected);
                    if (this._needConnectFl)
                    {
                        this._needGetVideoStreamFl = (this.videoStreamState == StreamState.Started);
                        this.Disconnect();
                    }
                    this.status = VideoSource.ConStatus.Rebooting;
                }
                lock (this.rebootInfoLock)
                {
                    if (this.rebootInfo == null)
                    {
                        var timer = new System.Timers.Timer();
                        this.rebootInfo = new RebootInfo(timer) { RebootInterval = rebootInterval, ConnectInterval = connectInterval };
                        // The handler detaches itself and disposes the timer when the wait ends.
                        timer.Elapsed += this.RebootTimeFinished;
                    }
                    else
                    {
                        this.rebootInfo.Timer.Stop();
                        this.rebootInfo.Refresh();
                        this.rebootInfo.RebootInterval = rebootInterval;
                        this.rebootInfo.ConnectInterval = connectInterval;

                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(LogMessages.Log_RefreshRebootWaiting, this._conString.ip, this.conString.port));
                        }
                    }

                    // Each new or restarted wait begins with the full rebootInterval, e.g. 10000
                    // ms with the defaults.
                    this.rebootInfo.Timer.Interval = this.rebootInfo.RebootInterval.TotalMilliseconds;
                    this.rebootInfo.Timer.Start();
                }
            }
            catch (ThreadAbortException) { /*ignore*/ }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraRebootException(this.conString, ex));
            }
        }

        /// <summary>
        /// For Reboot() / DisconnectAndStartWaitingForAvialability()
        /// </summary>
        protected virtual void RebootTimeFinished(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Example with the defaults: the first tick comes 10 s after the request and stamps
            // ConnectBeginTime; while the device stays unreachable it probes again every 1.5 s
            // until 50 s have passed since that stamp, then logs a warning and continues anyway.
            // The continuation restores the connection and stream recorded when the wait began, or
            // signals awaitReconnectEvent when there is nothing to restore.
            try
            {
                Interlocked.Increment(ref RebootTimeFinishedTimerElapsedTotal);

                // Timer callbacks run on pool threads, so the application culture is set here for
                // any messages they format.
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                System.Timers.Timer timer = sender as System.Timers.Timer;
                // The timer is stopped at once so probe time does not overlap with a further tick.
                timer.Stop();
                lock (this.rebootInfoLock)
                {
                    // Cancelled waits (cleared info, killed or disposed camera) are torn down
                    // silently; awaitReconnectEvent is not set on this path.
                    if (this.rebootInfo == null || this.status == ConStatus.Kill || this.disposed)
                    {
                        timer.Elapsed -= this.RebootTimeFinished;
                        timer.Dispose();
                        if (this.rebootInfo != null)
                        {
                            this.rebootInfo.Dispose();
                        }
                        this.rebootInfo = null;
                        return;
                    }

                    if (this.rebootInfo.ConnectBeginTime == DateTime.MinValue)
                    {
                        this.rebootInfo.ConnectBeginTime = DateTime.Now;
                    }

                    if (!this.IsAccessibleCamera())
                    {
                        if (DateTime.Now - this.rebootInfo.ConnectBeginTime < this.rebootInfo.ConnectInterval)
                        {
                            // A retry keeps the same timer and the same probe start, so the 50 s
                            // window is measured from the first probe.
                            timer.Interval = ConnectIterationInterval.TotalMilliseconds;
                            timer.Start();
                            return;
                        }
                        else
                        {
                            log.Warn(string.Format(LogMessages.Log_DeviceAvailabilityControlAborted, this._conString.ip, this.conString.port, (DateTime.Now - this.rebootInfo.ConnectBeginTime).ToString("c")));
                        }
                    }
                    else if (log.IsDebugEnabled)
                    {
                        log.Debug(string.Format(LogMessages.Log_DeviceAvailableAfterReboot, this._conString.ip, this.conString.port));
                    }

                    timer.Elapsed -= this.RebootTimeFinished;
                    timer.Dispose();

                    // A connection made meanwhile by another path cancels the pending connect.
                    this._needConnectFl = this._needConnectFl && this.status != ConStatus.Connected;
                    if (this._needConnectFl && this._needGetVideoStreamFl)
                    {
                        this.status = ConStatus.Connecting;
                        // The connect window from the reboot info doubles as the connect thread's
                        // deadline.
                        this.ConnectWithAdditionalFunction(ConnectAdditionalFunction.VideoStream, this.rebootInfo.ConnectInterval);
                        this._needGetVideoStreamFl = false;
                        this._needConnectFl = false;
                    }
                    else if (this._needConnectFl)
                    {
                        this.status = ConStatus.Connecting;
                        this.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, this.rebootInfo.ConnectInterval);
                        this._needConnectFl = false;
                    }
                    else if (this._needGetVideoStreamFl)
                    {
                        this.ConnectWithAdditionalFunction(ConnectAdditionalFunction.VideoStream, this.rebootInfo.ConnectInterval);
                        this._needGetVideoStreamFl = false;
                    }
                    else
                    {
                        // With nothing to reconnect, no connect thread will signal the event, so
                        // it is set here.
                        this.awaitReconnectEvent.Set();
                    }

                    // Cleared last, under the lock, so a connect thread that finishes afterwards
                    // sees no pending reboot and signals awaitReconnectEvent itself.
                    this.rebootInfo.Dispose();
                    this.rebootInfo = null;
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraRebootException(this.conString, ex));
                return;
            }
            finally
            {
                Interlocked.Decrement(ref RebootTimeFinishedTimerElapsedTotal);
            }
        }

        /// <summary>
        /// Ignored once the camera is killed or disposed. Captures whether the stream was running
        /// before Disconnect, marks the status Reconnect, sleeps delay milliseconds on the caller's
        /// thread, then hands the reconnect to the connect thread with the reconnect timeout.
        /// </summary>
        public virtual void ReconnectCam(int delay)
        {
            if (this.status == ConStatus.Kill || this.disposed)
            {
                return;
            }

            var reconnectVideoStream = this.IsNeedReconnectVideoStream();

            this.Disconnect();

            this.status = ConStatus.Reconnect;

            // Subclasses may stretch or shorten the delay; the base keeps it, so ReconnectCam(0)
            // reconnects immediately.
            delay = this.ChangeReconnectDelayIfNeed(delay);
            Thread.Sleep(delay);

            ConnectAdditionalFunction functions = ConnectAdditionalFunction.None;
            if (reconnectVideoStream)
            {
                functions |= ConnectAdditionalFunction.VideoStream;
            }
            // Disposal during the sleep cancels the reconnect.
            if (!this.disposed)
            {
                this.ConnectWithAdditionalFunction(functions, this.GetReconnectTimeout());
            }
        }

        /// <summary>
        /// The connect thread gives up 30 s after a ReconnectCam call unless a subclass changes
        /// this.
        /// </summary>
        protected virtual TimeSpan GetReconnectTimeout()
        {
            return new TimeSpan(0, 0, 30);
        }

        protected virtual int ChangeReconnectDelayIfNeed(int delay)
        {
            return delay;
        }

        /// <summary>
        /// A stream counts as needing reconnection only while the camera is connected and the
        /// stream is started.
        /// </summary>
        protected virtual bool IsNeedReconnectVideoStream()
        {
            return this.status == ConStatus.Connected && this.VideoStreamState == StreamState.Started;
        }
        
        public virtual void ReconnectVideoStreamDelay()
        {
        }

        /// <summary>
        /// Does nothing unless the stream is running. Closes it, lets a subclass pause, then
        /// reopens it; if reopening throws, the work passes to the connect thread with the
        /// VideoStream flag and the given timeout.
        /// </summary>
        public virtual void ReconnectVideoStream(TimeSpan timeout)
        {
            if (!this.IsNeedReconnectVideoStream())
            {
                return;
            }

            this.CloseVideoStream();
            this.ReconnectVideoStreamDelay();
            try
            {
                this.GetVideoStream();
            }
            catch (ThreadAbortException) { }
            catch (Exception) 
            {
                this.GetVideoStreamWithConnect(timeout);
            }
        }

        #endregion Reboot / reconnect

        #region Events

        #region FrameRecived

        protected FrameRecivedHandler _FrameRecived = null;
        public virtual event FrameRecivedHandler FrameRecived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _FrameRecived -= value;
                _FrameRecived += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _FrameRecived -= value;
            }
        }
        #endregion FrameRecived

        #region PostprocessImage
        [NonSerialized]
        protected PostprocessImageHandler postprocessImage = null;

        public event PostprocessImageHandler PostprocessImage
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                postprocessImage -= value;
                postprocessImage += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                postprocessImage -= value;
            }
        }
        /// <summary>
        /// Each subscriber is called separately, so one failing handler is published and the others
        /// still run.
        /// </summary>
        protected void OnPostprocessImage(object sender, Peldatro.Player.PostprocessImageEventArgs args)
        {
            PostprocessImageHandler tempHandler = this.postprocessImage;
            if (tempHandler == null) return;

            foreach (PostprocessImageHandler subscriber in tempHandler.GetInvocationList())
            {
                try
                {
                    subscriber(sender, args);
                }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("PostprocessImage", this._conString, ex));
                }
            }
        }
        #endregion PostprocessImage
        /// <summary>
        /// True when no frame subscriber remains and the display state includes the Resize flag.
        /// </summary>
        public virtual bool IsNeedCloseVideoStream()
        {
            return (this._FrameRecived == null || this._FrameRecived.GetInvocationList().Count() == 0) && this.specialParams.StreamDisplayState.HasFlag(VideoSource.VideoStreamDisplayState.Resize);
        }

        protected AsyncCallExceptionHandler asyncCallException = null;
        public virtual event AsyncCallExceptionHandler AsyncCallException
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                asyncCallException -= value;
                asyncCallException += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                asyncCallException -= value;
            }
        }

        [NonSerialized]
        protected VideoSource.StatusChanged _CamStatusChanged = null;
        public virtual event VideoSource.StatusChanged CamStatusChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                _CamStatusChanged -= value;
                _CamStatusChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                _CamStatusChanged -= value;
            }
        }

        #region Settings forms

        /// <summary>
        /// Returns false while a save is running. Image and network settings each get a form wired
        /// to SaveSettingsNeeded; any other category throws SettingsNotSupportedException.
        /// </summary>
        public virtual bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
        {
            form = null;
            if (this.isChangingSettings)
            {
                return false;
            }

            switch (type)
            {
                case SettingsCategory.ImageOptions:
                    form = new ImageSettingsForm(this);
                    ((ImageSettingsForm)form).SaveSettingsNeeded += this.SaveSettingsNeeded;
                    return true;

                case SettingsCategory.NetworkOptions:
                    // The network form is pre-filled from three device reads (network, system and
                    // user configuration), so opening it contacts the camera.
                    var connectConfigOptions = new ConnectConfigOptions(this, 0)
                    {
                        NetworkOptions = this.GetNetworkConfig(),
                        SystemOptions = this.GetSysConfig(),
                        UserOptions = this.GetUserConfig()
                    };
                    form = new ConnectConfigForm(connectConfigOptions);
                    form.SaveSettingsNeeded += this.SaveSettingsNeeded;
                    return true;

                default:
                    throw new SettingsNotSupportedException(type.ToString(), this.conString, this.CamModel);
            }
        }

        /// <summary>
        /// Rejects a request without settings or while a save runs; otherwise accepts it and
        /// applies it on a background task, so args.IsRequestAccepted is the only synchronous
        /// answer.
        /// </summary>
        protected void SaveSettingsNeeded(object sender, SaveSettingsNeededArgs args)
        {
            if (args.Settings == null || this.isChangingSettings)
            {
                args.IsRequestAccepted = false;
                return;
            }

            args.IsRequestAccepted = true;
            Task.Factory.StartNew(() =>
            {
                // The busy flag is set inside the task, after IsRequestAccepted has already been
                // returned.
                this.isChangingSettings = true;
                // An unrecognized category does nothing, but the finish callback and
                // AfterSettingsChanged still run.
                switch (args.Category)
                {
                    case SettingsCategory.ImageOptions:
                        try
                        {
                            this.SaveImageSettings(args.Settings);
                        }
                        catch (Exception ex)
                        {
                            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new ConfigureImageException(this.conString, ex));
                        }
                        break;

                    // Date and time configuration errors are published as they are; any other
                    // error is wrapped as a video configuration failure.
                    case SettingsCategory.VideoOptions:
                        try
                        {
                            this.ConfigureVideo(args.Settings);
                        }
                        catch (ConfigureDateTimeException ex)
                        {
                            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                        }
                        catch (Exception ex)
                        {
                            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new ConfigureVideoException(this.conString, ex));
                        }
                        break;

                    case SettingsCategory.NetworkOptions:
                        var connectConfigOptions = (ConnectConfigOptions)args.Settings;
                        try
                        {
                            // Network saves apply in a fixed order: detector port notice, system
                            // name, users, network addresses, then propagation to sibling
                            // channels.
                            if (connectConfigOptions.DetectorPortChanged)
                            {
                                this.SendCameraSettingsChanged(connectConfigOptions);
                            }
                            if (connectConfigOptions.SystemOptions.SysNameChanged)
                            {
                                this.SetSysConfig(connectConfigOptions.SystemOptions);
                                this.DeviceName = connectConfigOptions.SystemOptions.SysName;
                            }
                            if (connectConfigOptions.UserOptionsChanged)
                            {
                                this.SetUserConfig(connectConfigOptions.UserOptions);
                                // The local credentials are updated right after the device accepts
                                // the user list, so later requests in this save use the new login.
                                this.conString.login = connectConfigOptions.CurrentUserOptions.Username;
                                this.conString.password = connectConfigOptions.CurrentUserOptions.Password;
                                this.SendCameraSettingsChanged(connectConfigOptions.CurrentUserOptions);
                            }
                            if (connectConfigOptions.NetworkOptions.Changed)
                            {
                                if (connectConfigOptions.UserOptionsChanged)
                                {
                                    // When both users and network changed, the network update
                                    // waits one second after the user update.
                                    Thread.Sleep(1000);
                                }
                                this.SetNetworkConfig(connectConfigOptions.NetworkOptions);
                            }
                            // On multi-channel or EPTZ devices, the other channel objects of the
                            // same device are given the new name, address, ports and credentials;
                            // the current channel is recognized by its channel number and skipped.
                            if (this.channelNum > 1 || this.isEPTZSupported)
                            {
                                foreach (IAMCamera channel in args.AffectedChannels)
                                {
                                    if (channel.conString.channel != this.conString.channel)
                                    {
                                        channel.DeviceName = connectConfigOptions.SystemOptions.SysName;
                                        channel.conString.ip = this.conString.ip;
                                        channel.conString.port = this.conString.port;
                                        channel.conString.HttpPort = this.conString.HttpPort;
                                        channel.conString.login = this.conString.login;
                                        channel.conString.password = this.conString.password;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraParamsSetException(this.conString, "NetWorkConfig", ex));
                        }
                        break;
                }

                // The busy flag is cleared before the follow-ups, so a reconnect or reboot started
                // below does not block new saves.
                this.isChangingSettings = false;
                args.SaveFinishCallback?.Invoke();
                try
                {
                    this.AfterSettingsChanged(args);
                }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                }
            });
        }

        protected virtual void SaveImageSettings(object settings)
        {
            this.SetImageOptions((IAMImageOptions)settings);
        }

        /// <summary>
        /// Runs after each save: a pending reboot starts the reboot wait; if the camera is now
        /// rebooting, the sibling channels also wait without sending their own reboot request; a
        /// pending reconnect reconnects this camera; and if the camera is now connecting, the
        /// siblings reconnect as well.
        /// </summary>
        protected virtual void AfterSettingsChanged(SaveSettingsNeededArgs args)
        {
            if (this.NeedReboot)
            {
                this.DisconnectAndStartWaitingForAvialability(this.RebootInterval, this.ConnectInterval);
                // Both flags are cleared because the reboot wait already includes reconnecting.
                this.NeedReboot = this.NeedReconnect = false;
            }

            if (this.status == ConStatus.Rebooting && (this.ChannelNum > 1 || this.isEPTZSupported) && args.AffectedChannels != null)
            {
                foreach (IAMCamera channel in args.AffectedChannels)
                {
                    if (channel.conString.channel != this.conString.channel)
                    {
                        channel.Reboot(channel.RebootInterval, channel.ConnectInterval, false, true);
                    }
                }
                this.NeedReboot = this.NeedReconnect = false;
            }

            if (this.NeedReconnect)
            {
                this.ReconnectCam(0);
                this.NeedReconnect = false;
            }

            if (this.status == ConStatus.Connecting && (this.ChannelNum > 1 || this.isEPTZSupported) && args.AffectedChannels != null)
            {
                foreach (IAMCamera channel in args.AffectedChannels)
                {
                    if (channel.conString.channel != this.conString.channel)
                    {
                        channel.ReconnectCam(0);
                    }
                }
            }
        }

        /// <summary>
        /// Turns option objects into "ConnectConfig" items: NetworkOptions gives IP, Port (DataPort
        /// when set, else WebPort) and Http; UserOptions gives Login and Pass; subclass
        /// descriptions are appended. Example: DataPort unset and WebPort 8080 gives Port "8080"
        /// and Http "8080". Any other object type only contributes the subclass descriptions, and
        /// the event is raised only when at least one item was produced.
        /// </summary>
        protected void SendCameraSettingsChanged(params object[] settingsObjects)
        {
            var settings = new List<SettingsItemDescription>();
            SettingsItemDescription item = null;
            foreach (object settingsObject in settingsObjects)
            {
                var networkOptions = settingsObject as VideoSource.NetworkOptions;
                if (networkOptions != null)
                {
                    item = new SettingsItemDescription("ConnectConfig", "IP", SettingsItemTypes.Str);
                    item.defstrval = networkOptions.IP;
                    settings.Add(item);
                    item = new SettingsItemDescription("ConnectConfig", "Port", SettingsItemTypes.Str);
                    item.defstrval = networkOptions.DataPort.HasValue ? networkOptions.DataPort.ToString() : networkOptions.WebPort.ToString();
                    settings.Add(item);
                    item = new SettingsItemDescription("ConnectConfig", "Http", SettingsItemTypes.Str);
                    item.defstrval = networkOptions.WebPort.ToString();
                    settings.Add(item);
                }
                else
                {
                    var userOptions = settingsObject as VideoSource.UserOptions;
                    if (userOptions != null)
                    {
                        item = new SettingsItemDescription("ConnectConfig", "Login", SettingsItemTypes.Str);
                        item.defstrval = userOptions.Username;
                        settings.Add(item);
                        item = new SettingsItemDescription("ConnectConfig", "Pass", SettingsItemTypes.Str);
                        item.defstrval = userOptions.Password;
                        settings.Add(item);
                    }
                }

                var descriptions = this.GetDescriptionsForSettingsObject(settingsObject);
                if (descriptions != null && descriptions.Count > 0)
                {
                    settings.AddRange(descriptions);
                }
            }

            if (settings.Count != 0)
            {
                this.OnCameraSettingsChanged(this, settings);
            }
        }

        /// <summary>
        /// Hook for subclasses to describe their own settings objects; returning null or an empty
        /// list adds nothing.
        /// </summary>
        protected virtual List<SettingsItemDescription> GetDescriptionsForSettingsObject(object settingsObject)
        {
            return null;
        }

        #endregion Settings forms

        protected CameraSettingsChangedHandler cameraSettingsChanged = null;
        public virtual event CameraSettingsChangedHandler CameraSettingsChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                cameraSettingsChanged -= value;
                cameraSettingsChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                cameraSettingsChanged -= value;
            }
        }

        #region Alarms

        [NonSerialized]
        protected AlarmStatusChangedHandler motionDetectorAlarm = null;
        /// <summary>
        /// The listener state is read before the handler is added, so the device listener is
        /// started only by the first subscriber of either motion event while connected; removing
        /// the last subscriber of both stops it. Both motion events share one listener.
        /// </summary>
        public virtual event AlarmStatusChangedHandler MotionDetectorAlarm { [MethodImpl(MethodImplOptions.Synchronized)] add { var isListenerNeeded = this.IsMotionAlarmListenerNeeded; this.motionDetectorAlarm -= value; this.motionDetectorAlarm += value; if (!isListenerNeeded && this.status == ConStatus.Connected) { MotionAlarmConnect(); } } [MethodImpl(MethodImplOptions.Synchronized)] remove { this.motionDetectorAlarm -= value; if (!this.IsMotionAlarmListenerNeeded) { this.MotionAlarmDisconnect(); } } }

        [NonSerialized]
        protected Peldatro.CameraStream.MotionDetectorPacketReceivedHandler motionDetectorPacketReceived = null;
        /// <summary>
        /// Shares the motion listener with MotionDetectorAlarm, so either event alone keeps it
        /// running.
        /// </summary>
        public virtual event Peldatro.CameraStream.MotionDetectorPacketReceivedHandler MotionDetectorPacketReceived { [MethodImpl(MethodImplOptions.Synchronized)] add { var isListenerNeeded = this.IsMotionAlarmListenerNeeded; this.motionDetectorPacketReceived -= value; this.motionDetectorPacketReceived += value; if (!isListenerNeeded && this.status == ConStatus.Connected) { MotionAlarmConnect(); } } [MethodImpl(MethodImplOptions.Synchronized)] remove { this.motionDetectorPacketReceived -= value; if (!this.IsMotionAlarmListenerNeeded) { this.MotionAlarmDisconnect(); } } }

        [NonSerialized]
        protected AlarmStatusChangedHandler pirDetectorAlarm = null;
        /// <summary>
        /// Same first-subscriber and last-subscriber rule as the motion events, using the PIR
        /// listener.
        /// </summary>
        public virtual event AlarmStatusChangedHandler PirDetectorAlarm { [MethodImpl(MethodImplOptions.Synchronized)] add { var isListenerNeeded = this.IsPirAlarmListenerNeeded; this.pirDetectorAlarm -= value; this.pirDetectorAlarm += value; if (!isListenerNeeded && this.status == ConStatus.Connected) { PirAlarmConnect(); } } [MethodImpl(MethodImplOptions.Synchronized)] remove { this.pirDetectorAlarm -= value; if (!this.IsPirAlarmListenerNeeded) { this.PirAlarmDisconnect(); } } }

        [NonSerialized]
        protected Peldatro.CameraStream.PirDetectorPacketReceivedHandler pirDetectorPacketReceived = null;
        /// <summary>
        /// Shares the PIR listener with PirDetectorAlarm.
        /// </summary>
        public virtual event Peldatro.CameraStream.PirDetectorPacketReceivedHandler PirDetectorPacketReceived { [MethodImpl(MethodImplOptions.Synchronized)] add { var isListenerNeeded = this.IsPirAlarmListenerNeeded; this.pirDetectorPacketReceived -= value; this.pirDetectorPacketReceived += value; if (!isListenerNeeded && this.status == ConStatus.Connected) { PirAlarmConnect(); } } [MethodImpl(MethodImplOptions.Synchronized)] remove { this.pirDetectorPacketReceived -= value; if (!this.IsPirAlarmListenerNeeded) { this.PirAlarmDisconnect(); } } }

        [NonSerialized]
        protected AlarmStatusChangedHandler inputAlarm = null;
        /// <summary>
        /// Same rule with the input listener, which only this event keeps alive.
        /// </summary>
        public virtual event AlarmStatusChangedHandler InputAlarm { [MethodImpl(MethodImplOptions.Synchronized)] add { var isListenerNeeded = this.IsInputAlarmListenerNeeded; this.inputAlarm -= value; this.inputAlarm += value; if (!isListenerNeeded && this.status == ConStatus.Connected) { InputAlarmConnect(); } } [MethodImpl(MethodImplOptions.Synchronized)] remove { this.inputAlarm -= value; if (!this.IsInputAlarmListenerNeeded) { this.InputAlarmDisconnect(); } } }

        [NonSerialized]
        protected AlarmStatusChangedHandler audioDetectorAlarm = null;
        /// <summary>
        /// Audio alarms come from the local audio detector, so subscribing starts no device
        /// listener.
        /// </summary>
        public virtual event AlarmStatusChangedHandler AudioDetectorAlarm
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.audioDetectorAlarm -= value;
                this.audioDetectorAlarm += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.audioDetectorAlarm -= value;
            }
        }

        [NonSerialized]
        protected AudioFilter.AudioDetectorSignalGetHandler audioDetectorPacketReceived = null;
        public virtual event AudioFilter.AudioDetectorSignalGetHandler AudioDetectorPacketReceived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.audioDetectorPacketReceived -= value;
                this.audioDetectorPacketReceived += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.audioDetectorPacketReceived -= value;
            }
        }

        #endregion Alarms
        protected PlayerTypeChangedHandler playerTypeChanged = null;
        public virtual event PlayerTypeChangedHandler PlayerTypeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                playerTypeChanged -= value;
                playerTypeChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                playerTypeChanged -= value;
            }
        }

        protected StreamStateChangedHandler streamStateChanged = null;
        public virtual event StreamStateChangedHandler StreamStateChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                streamStateChanged -= value;
                streamStateChanged += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                streamStateChanged -= value;
            }
        }

        [NonSerialized]
        protected FileUploadFinishedHandler fileUploadFinished;
        public virtual event FileUploadFinishedHandler FileUploadFinished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.fileUploadFinished -= value;
                this.fileUploadFinished += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.fileUploadFinished -= value;
            }
        }
        [NonSerialized]
        protected FileUploadInProgressHandler fileUploadInProgress;
        public virtual event FileUploadInProgressHandler FileUploadInProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.fileUploadInProgress -= value;
                this.fileUploadInProgress += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.fileUploadInProgress -= value;
            }
        }

        [NonSerialized]
        protected GetFrameStreamsInProgressHandler getFrameStreamsInProgress;
        public virtual event GetFrameStreamsInProgressHandler GetFrameStreamsInProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.getFrameStreamsInProgress -= value;
                this.getFrameStreamsInProgress += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.getFrameStreamsInProgress -= value;
            }
        }

        [NonSerialized]
        protected TemplateLoadingFinishedHandler templateLoadingFinished;
        public virtual event TemplateLoadingFinishedHandler TemplateLoadingFinished
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.templateLoadingFinished -= value;
                this.templateLoadingFinished += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.templateLoadingFinished -= value;
            }
        }
        [NonSerialized]
        protected TemplateLoadingInProgressHandler templateLoadingInProgress;
        public virtual event TemplateLoadingInProgressHandler TemplateLoadingInProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.templateLoadingInProgress -= value;
                this.templateLoadingInProgress += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.templateLoadingInProgress -= value;
            }
        }
        #endregion Events

        #region IDisposable

        /// <summary>
        /// Standard dispose pattern: runs the cleanup and then stops the finalizer from running it
        /// again.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs only once. Order: leave the static VPN event, disconnect if the camera was ever
        /// used, stop the frame threads, mark the camera killed, then release pictures, the
        /// decoder, the alarm and tour timers, the events and the alarms. The disposing flag is not
        /// consulted, so the finalizer performs the same steps.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }
            try
            {
                // A static event holds a reference to this camera, so it must be detached for the
                // camera to be collected.
                ConStringFactory.VpnIpChanged -= this.BaseCamera_VpnIpChanged;

                if (this._status != ConStatus.Undefined)
                {
                    this.Disconnect();
                }

                this.DisposeFrameBuffer();

                // Setting Kill raises a status change and makes the connect loop and any reboot
                // timer tick stop.
                this.status = ConStatus.Kill;

                if (this.pictureBuffer != null && this.pictureBuffer.Count > 0)
                {
                    this.pictureBuffer.Clear();
                }

                if (this.videoDecoder != null)
                {
                    this.videoDecoder.Dispose();
                    this.videoDecoder = null;
                }


                if (this.checkMotionDetectionAlarmTimer != null)
                {
                    this.checkMotionDetectionAlarmTimer.Stop();
                    // Each timer is detached from its handler before disposal, so a tick that is
                    // already queued cannot re-enter the alarm logic through it.
                    this.checkMotionDetectionAlarmTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.checkMotionAlarmTimer_Elapsed);
                    this.checkMotionDetectionAlarmTimer.Dispose();
                    this.checkMotionDetectionAlarmTimer = null;
                }
                if (this.checkInputDetectionAlarmTimer != null)
                {
                    this.checkInputDetectionAlarmTimer.Stop();
                    this.checkInputDetectionAlarmTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.checkInputAlarmTimer_Elapsed);
                    this.checkInputDetectionAlarmTimer.Dispose();
                    this.checkInputDetectionAlarmTimer = null;
                }
                if (this.checkAudioDetectionAlarmTimer != null)
                {
                    this.checkAudioDetectionAlarmTimer.Stop();
                    this.checkAudioDetectionAlarmTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.checkAudioAlarmTimer_Elapsed);
                    this.checkAudioDetectionAlarmTimer.Dispose();
                    this.checkAudioDetectionAlarmTimer = null;
                } 

                if (this.programMotionDetectionDelayTimer != null)
                {
                    this.programMotionDetectionDelayTimer.Stop();
                    this.programMotionDetectionDelayTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.programMotionDelayTimer_Elapsed);
                    this.programMotionDetectionDelayTimer.Dispose();
                    this.programMotionDetectionDelayTimer = null;
                }
                if (this.programInputDetectionDelayTimer != null)
                {
                    this.programInputDetectionDelayTimer.Stop();
                    this.programInputDetectionDelayTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.programInputDelayTimer_Elapsed);
                    this.programInputDetectionDelayTimer.Dispose();
                    this.programInputDetectionDelayTimer = null;
                }
                if (this.programAudioDetectionDelayTimer != null)
                {
                    this.programAudioDetectionDelayTimer.Stop();
                    this.programAudioDetectionDelayTimer.Elapsed -= new System.Timers.ElapsedEventHandler(this.programAudioDelayTimer_Elapsed);
                    this.programAudioDetectionDelayTimer.Dispose();
                    this.programAudioDetectionDelayTimer = null;
                }


                if (this.getVideoStreamWaitEvent != null)
                {
                    this.getVideoStreamWaitEvent.Dispose();
                    this.getVideoStreamWaitEvent = null;
                }

                if (this.awaitReconnectEvent != null)
                {
                    this.awaitReconnectEvent.Dispose();
                }

                if (this.PTZ_Timer != null)
                {
                    this.PTZ_Timer.Stop();
                    this.PTZ_Timer.Elapsed -= new System.Timers.ElapsedEventHandler(this.PTZ_Timer_Elapsed);
                    this.PTZ_Timer.Close();
                    this.PTZ_Timer = null;
                }

                this.AlarmDisconnect();

                alarms?.Dispose();
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
            }
            // Set even when cleanup threw, so a second Dispose does not retry it.
            this.disposed = true;
        }

        /// <summary>
        /// Runs the same cleanup when Dispose was never called.
        /// </summary>
        ~BaseCamera()
        {
            this.Dispose(false);
        }

        #endregion IDisposable

        #region Audio

        /// <summary>
        /// Checked by Disconnect to decide whether StopAudio must run.
        /// </summary>
        protected bool isAudioOn;

        public virtual int StartAudio()
        {
            return 0;
        }

        public virtual int StopAudio()
        {
            return 0;
        }

        public virtual bool IsAudioOn
        {
            get
            {
                return this.isAudioOn;
            }
            set
            {
                this.isAudioOn = value;
            }
        }
        /// <summary>
        /// Checked by Disconnect to decide whether StopOutAudio must run.
        /// </summary>
        public bool IsTalkOn { get; set; }

        public virtual int StartOutAudio(Peldatro.Camera.TalkHandler.IFrameProviderFactory frameProviderFactory = null)
        {
            return 0;
        }

        public virtual int StopOutAudio()
        {
            return 0;
        }

        public virtual Peldatro.Camera.TalkHandler.ITalkHandler GetTalkHandler()
        {
            return null;
        }
        #endregion Audio

        #region Player / recorder
        public virtual Peldatro.Player.IAMPlayer GetVideoPlayer()
        {
            return null;
        }

        /// <summary>
        /// Each call returns a new Recorder bound to this camera.
        /// </summary>
        public virtual IAMRecorder GetRecorder()
        {
            return new Recorder(this, false);
        }

        public virtual MotionDetection.MotionDetectorConfig GetMotionDetectorConfig()
        {
            return null;
        }

        public virtual void SetMotionDetectorConfig(MotionDetection.MotionDetectorConfig config)
        {
        }
        /// <summary>
        /// Wraps the single config in a list; with the base GetMotionDetectorConfig the list holds
        /// one null entry.
        /// </summary>
        public virtual List<MotionDetection.MotionDetectorConfig> GetMotionDetectorConfigList()
        {
            List<MotionDetection.MotionDetectorConfig> list = new List<MotionDetection.MotionDetectorConfig>();
            var config = GetMotionDetectorConfig();
            list.Add(config);
            return list;
        }

        /// <summary>
        /// Applies each config through SetMotionDetectorConfig in list order; a null list throws.
        /// </summary>
        public virtual void SetMotionDetectorConfigList(List<MotionDetection.MotionDetectorConfig> configList)
        {
            foreach (var config in configList)
            {
                SetMotionDetectorConfig(config);

            }
        }

        /// <summary>
        /// Relies on Clone, which the base throws for, so this works only for subclasses that
        /// override Clone; the copy gets the requested channel number.
        /// </summary>
        public virtual IAMCamera GetCopyForChannel(uint channel)
        {
            IAMCamera copy = (IAMCamera)this.Clone();
            if (copy.conString != null)
            {
                copy.conString.channel = channel;
            }
            return copy;
        }

        public virtual IAMCamera GetCopyForProfile(int profile)
        {
            throw new MethodNotImplementationException(this._conString, "GetCopyForProfile()");
        }
        #endregion Player

        #region Camera type specified parameters

        /// <summary>
        /// An empty stream leaves the parameters unchanged. On success an Unknown crop setting is
        /// replaced by Crop. On any failure the parameters are reset to defaults and the stream is
        /// rewound to where reading began.
        /// </summary>
        public virtual void ReadCameraTypeParameters(System.IO.MemoryStream stream)
        {
            if (stream.Length == 0)
            {
                return;
            }
            BinaryFormatter binFormatter = new BinaryFormatter();

            long pos = stream.Position;

            try
            {
                this.specialParams = (CameraSpecialParams)binFormatter.Deserialize(stream);
                if (this.specialParams.IsImageCropEnabled == ImageCrop.Unknown)
                {
                    this.specialParams.IsImageCropEnabled = ImageCrop.Crop;
                }
            }
            catch (ThreadAbortException) { /*ignore*/ }
            catch (Exception)
            {
                this.specialParams = new CameraSpecialParams();
                stream.Seek(pos, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Writes nothing when the parameters are null, and otherwise appends at the stream's
        /// current position.
        /// </summary>
        public virtual void WriteCameraTypeParameters(System.IO.MemoryStream stream)
        {
            if (specialParams != null)
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(stream, specialParams);
            }
        }
        #endregion Camera type specified parameters

        #region Event Handlers
        /// <summary>
        /// Raised synchronously on the caller's thread.
        /// </summary>
        protected virtual void OnPlayerTypeChanged(IAMCamera sender)
        {
            if (this.playerTypeChanged != null)
            {
                this.playerTypeChanged(sender);
            }
        }
        #endregion Event Handlers

        #region PictureCapturing

        /// <summary>
        /// Encoded chunks that GetPicture decodes on demand; reads and clears lock on the list
        /// itself.
        /// </summary>
        [NonSerialized]
        protected List<byte[]> pictureBuffer = new List<byte[]>();

        /// <summary>
        /// Returns null unless capturing is on, the format is known, the camera is connected and
        /// the buffer has data. A decoder is created once, only for H264 or MPEG4, at the
        /// resolution known at that moment; the buffer is copied under lock and decoded as a whole.
        /// Any failure, including an unknown resolution, is rethrown wrapped as
        /// GetPictureException.
        /// </summary>
        public virtual System.Drawing.Bitmap GetPicture()
        {
            try
            {
                if (!this.isPictureCapturingOn ||
                    this.VideoFormat == Peldatro.AudioVideoFormats.StreamFormat.NONE ||
                    this.status != ConStatus.Connected)
                {
                    return null;
                }

                if (this.pictureBuffer.Count == 0)
                {
                    return null;
                }

                if (this.videoDecoder == null)
                {
                    VideoResolution resolution = this.CamResolution;
                    // A 0x0 result from CamResolution means no resolution source answered, so no
                    // decoder can be sized.
                    if (resolution.Width == 0 || resolution.Height == 0)
                    {
                        throw new CameraParamsReceptionException(this._conString, "video resolution", "");
                    }
                    if (this.VideoFormat.In(Peldatro.AudioVideoFormats.StreamFormat.H264, Peldatro.AudioVideoFormats.StreamFormat.MPEG4))
                    {
                        this.videoDecoder = new Peldatro.FFmpegWrapper.VideoDecoder57(this.VideoFormat, resolution.Width, resolution.Height, true);
                    }
                }

                if (this.videoDecoder != null)
                {
                    List<byte[]> bufferClone = new List<byte[]>();
                    lock (this.pictureBuffer)
                    {
                        bufferClone.AddRange(this.pictureBuffer);
                    }

                    // The decoder is reset before each snapshot so earlier decoding does not carry
                    // over into this one.
                    this.videoDecoder.Reset();
                    return this.videoDecoder.DecodeFrame(bufferClone);
                }
            }
            catch (Exception ex)
            {
                throw new GetPictureException(this._conString, ex);
            }
            return null;
        }

        [NonSerialized]
        protected bool isPictureCapturingOn = false;
        public virtual bool IsPictureCapturingOn
        {
            get
            {
                return this.isPictureCapturingOn;
            }
            // Switching off disposes the decoder, ignoring errors, and clears the buffer;
            // switching on only sets the flag. A decoder is sized once, so turning capturing off
            // and on again is what makes GetPicture pick up a new resolution.
            set
            {
                this.isPictureCapturingOn = value;

                if (!this.isPictureCapturingOn && this.videoDecoder != null)
                {
                    try
                    {
                        this.videoDecoder.Dispose();
                    }
                    catch { }
                    finally
                    {
                        this.videoDecoder = null;
                    }
                }

                if (!this.isPictureCapturingOn && this.pictureBuffer.Count > 0)
                {
                    lock (this.pictureBuffer)
                    {
                        this.pictureBuffer.Clear();
                    }
                }
            }
        }

        #endregion PictureCapturing

        #region Buffer / PreBuffer

        /// <summary>
        /// Frames keyed by FrameTime in ascending order; keys are unique because EnqueueFrame
        /// nudges duplicate times.
        /// </summary>
        [NonSerialized]
        private readonly SortedList<DateTime, BaseFrame> preBuffer = new SortedList<DateTime, BaseFrame>();
        
        /// <summary>
        /// Minimum age before a frame may be removed; the default zero allows removal as soon as a
        /// newer key frame arrives.
        /// </summary>
        private TimeSpan bufferDepth = new TimeSpan(0, 0, 0);
        public TimeSpan BufferDepth
        {
            get { return this.bufferDepth; }
            set { this.bufferDepth = value; }
        }
        /// <summary>
        /// Extra retention for frames that have not yet been processed by all subscribers; the
        /// default zero adds nothing.
        /// </summary>
        private TimeSpan nonProcessedStoreTime = new TimeSpan(0, 0, 0);
        public TimeSpan NonProcessedStoreTime
        {
            get { return this.nonProcessedStoreTime; }
            set { this.nonProcessedStoreTime = value; }
        }
        /// <summary>
        /// Pool of disposed frames reused by EnqueueFrame so a new frame can be copied into one
        /// instead of cloned.
        /// </summary>
        [NonSerialized]
        private readonly Stack<BaseFrame> freeFrames = new Stack<BaseFrame>();


        public int curFree { get { return this.freeFrames.Count; } }

        /// <summary>
        /// Cleaner cursor: time of the last frame checked for removal, or MinValue to start from
        /// the oldest frame.
        /// </summary>
        DateTime lastCheckedFrame = DateTime.MinValue;

        /// <summary>
        /// Processing count a frame needs before it counts as processed by the cleaner.
        /// </summary>
        private int subscribers = 1;

        /// <summary>
        /// Sender cursor: time of the last frame handed to subscribers, or MinValue to start from
        /// the oldest frame.
        /// </summary>
        DateTime lastReadFrame = DateTime.MinValue;

        /// <summary>
        /// Time of the most recent key frame, set by RecieveFrame.
        /// </summary>
        [NonSerialized]
        public DateTime groupStart = DateTime.MinValue;

        /// <summary>
        /// Length in seconds of the last complete key-frame group: 50 frames at 25 fps gives 2.0;
        /// with FPS 0, as in the base, it is 1.
        /// </summary>
        public float goPPS { get { return this.FPS != 0 ? ((float)this.lastGop / this.FPS) : 1; } }

        /// <summary>
        /// Takes preBuffer and then freeFrames, the same order as the cleaner, so the two threads
        /// cannot deadlock on these locks.
        /// </summary>
        private void EnqueueFrame(BaseFrame frame)
        {
            BaseFrame bufferFrame = null;

            lock (this.preBuffer)
            {
                lock (this.freeFrames)
                {
                    while (this.preBuffer.ContainsKey(frame.FrameTime)) frame.FrameTime = frame.FrameTime.AddTicks(1);

                    if (this.freeFrames.Count > 0)
                    {
                        // A pooled frame receives a copy of the incoming data; without one the
                        // frame is cloned.
                        bufferFrame = this.freeFrames.Pop();
                        frame.CopyTo(bufferFrame, true);
                        frame.SemaphoreSet = false;
                        this.copied++;
                    }
                    else
                    {
                        bufferFrame = (BaseFrame)frame.Clone();
                        this.cloned++;
                    }
                    if (bufferFrame != null)
                    {
                        this.preBuffer.Add(bufferFrame.FrameTime, bufferFrame);
                        this.framesAdded++;
                        if (this.maxBuf < this.preBuffer.Count) this.maxBuf = preBuffer.Count;
                    }
                    bufferFrame = null;
                }
            }
        }

        /// <summary>
        /// Assumes the caller holds the preBuffer and freeFrames locks, as the cleaner does. A
        /// frame not yet handed to the sender (SemaphoreSet false) still has a semaphore count, so
        /// one count is taken back, waiting at most 1 ms, to keep the count equal to the unsent
        /// frames.
        /// </summary>
        private void RemoveFrame(int frameIndex)
        {
            BaseFrame frame = null;

                if (this.preBuffer.Values[frameIndex] != null && !this.preBuffer.Values[frameIndex].SemaphoreSet && this.frameSemaphore != null)
                    this.frameSemaphore.WaitOne(1);
                frame = this.preBuffer.Values[frameIndex];
                if (frame != null)
                {
                    // The frame lock makes removal wait while the sender is delivering this frame.
                    lock (frame)
                    {
                        frame.Dispose();
                        this.preBuffer.RemoveAt(frameIndex);
                        this.framesRemoved++;
                        // The disposed frame is pooled for reuse by EnqueueFrame.
                        this.freeFrames.Push(frame);
                        this.framesStacked++;
                        this.frees = this.freeFrames.Count;
                        if (this.frees > this.maxFrees) this.maxFrees = this.frees;
                    }
                }
                frame = null;
        }

        /// <summary>
        /// With isKey, returns the key frame that opens the group containing the first frame newer
        /// than frameTime, or the last key frame if the buffer ends first. Example with I1, P2, I3,
        /// P4: asking for 2 returns I3, and asking for 1.5 returns I1. Without isKey it returns the
        /// frame after frameTime; a time not in the buffer gives index -1 + 1 = 0, the oldest
        /// frame.
        /// </summary>
        public BaseFrame GetFrame(DateTime frameTime, bool isKey)
        {
            BaseFrame frame = null;

            lock (this.preBuffer)
            {
                try
                {
                    if (isKey)
                    {
                        DateTime frameTimeFound = DateTime.MinValue;
                        foreach (var searchingFrame in this.preBuffer.Values)
                        {
                            if (searchingFrame.Type == Peldatro.AudioVideoFormats.FrameType.VideoI)
                            {
                                frameTimeFound = searchingFrame.FrameTime;
                            }

                            // Fires at the first frame past frameTime or at the last frame, once
                            // some key frame has been recorded.
                            if (frameTimeFound != DateTime.MinValue &&
                                (searchingFrame.FrameTime > frameTime ||
                                this.preBuffer.IndexOfKey(searchingFrame.FrameTime) + 1 == this.preBuffer.Count))
                            {
                                frame = this.preBuffer[frameTimeFound];
                                break;
                            }
                        }
                    }
                    else
                    {
                        int index = this.preBuffer.IndexOfKey(frameTime);
                        index++;
                        if (index < this.preBuffer.Count)
                        {
                            frame = this.preBuffer.Values[index];
                        }
                    }
                }
                catch (Exception ex)
                {
                    throw new RequestFrameException(this._conString, frameTime, ex);
                }
            }
            if (frame != null)
            {
                // The count is raised outside the buffer lock; the cleaner compares it with
                // subscribers.
                frame.IsProcessed++;
            }

            return frame;
        }

        /// <summary>
        /// Starts signalled and resets on each WaitOne, so it serializes callers of
        /// ConnectWithAdditionalFunction like a mutex.
        /// </summary>
        [NonSerialized]
        private AutoResetEvent getVideoStreamWaitEvent = new AutoResetEvent(true);

        [NonSerialized]
        protected Queue<object> frameBuffer = new Queue<object>();

        [NonSerialized]
        protected Thread frameBufActionThread = null;

        [NonSerialized]
        private Thread frameBufCleanThread = null;

        /// <summary>
        /// Counts frames buffered but not yet handed to subscribers; RecieveFrame releases and the
        /// sender waits.
        /// </summary>
        [NonSerialized]
        protected Semaphore frameSemaphore = null;

        [NonSerialized]
        private bool isFrameBufDisposing = false;

        [NonSerialized]
        private ManualResetEvent awaitPreBufferCleaningEvent;

        [NonSerialized]
        private ManualResetEvent disposeFrameBufferEvent;

        /// <summary>
        /// Public diagnostic counters, updated without synchronization.
        /// </summary>
        [NonSerialized]
        public int inBuf, frees, framesAdded, framesRemoved, cleansStarted, cleansDid, nullFrames, oldFrames, framesP, framesA, framesI, cloned, copied, maxFrees, maxGopLen, maxBuf, gopLen, lastGop, framesStacked, outOfTime;
        [NonSerialized]
        public int gopInBuf = 0;
        [NonSerialized]
        public int procDelay = 0;

        /// <summary>
        /// Sleeps until RecieveFrame signals a new key frame, then walks forward from the cursor. A
        /// frame is removable once older than bufferDepth, or older than bufferDepth plus
        /// nonProcessedStoreTime while it is still unprocessed. Removal happens only at a key frame
        /// and takes every frame before it, so whole groups go at once. Example: depth 10 s and
        /// extra 5 s remove a processed group after 10 s and an unprocessed one after 15 s.
        /// </summary>
        private void CleanPreBufferMethod()
        {
            BaseFrame frame = null;

            try
            {
                while (this.disposeFrameBufferEvent.WaitOne(0, true) == false)
                {
                    this.awaitPreBufferCleaningEvent.WaitOne();

                    if (this.disposeFrameBufferEvent.WaitOne(0, true))
                        break;

                    lock (this.preBuffer)
                    {
                        lock (this.freeFrames)
                        {
                            try
                            {
                                if (this.lastCheckedFrame == DateTime.MinValue)
                                {
                                    if (this.preBuffer.Count > 0)
                                    {
                                        frame = this.preBuffer.Values[0];
                                    }
                                    else
                                    {
                                        // An empty buffer resets the signal so the thread sleeps
                                        // until the next key frame.
                                        this.awaitPreBufferCleaningEvent.Reset();
                                        continue;
                                    }
                                }
                                else
                                {
                                    int index = this.preBuffer.IndexOfKey(this.lastCheckedFrame);
                                    index++;
                                    if (index < this.preBuffer.Count)
                                        frame = this.preBuffer.Values[index];
                                }
                                if (frame == null)
                                {
                                    this.nullFrames++;
                                    this.awaitPreBufferCleaningEvent.Reset();
                                    continue;
                                }
                                // Hitting a frame that is too young ends this pass; the signal is
                                // reset so the thread waits for the next key frame.
                                DateTime bufferTime = DateTime.Now.Subtract(this.bufferDepth);
                                if (frame.FrameTime >= bufferTime)
                                {
                                    this.nullFrames++;
                                    this.awaitPreBufferCleaningEvent.Reset();
                                    continue;
                                }
                                if (frame.IsProcessed < this.subscribers)
                                {
                                    bufferTime = bufferTime.Subtract(this.nonProcessedStoreTime);
                                    this.outOfTime++;
                                    if (frame.FrameTime >= bufferTime)
                                    {
                                        this.nullFrames++;
                                        this.awaitPreBufferCleaningEvent.Reset();
                                        continue;
                                    }
                                    this.oldFrames++;
                                }
                                this.lastCheckedFrame = frame.FrameTime;    //ok to remove

                                if (frame.Type == Peldatro.AudioVideoFormats.FrameType.VideoI)
                                {
                                    int toDel = this.preBuffer.IndexOfKey(frame.FrameTime);
                                    // Removing index 0 repeatedly drops every frame older than
                                    // this key frame, which then becomes the first frame.
                                    for (int i = 0; i < toDel; i++)
                                    {
                                        frame = null;
                                        this.RemoveFrame(0);
                                    }
                                    this.cleansDid++;
                                    this.gopInBuf--;
                                    GC.Collect();
                                }
                                frame = null;
                            }
                            catch (ThreadAbortException) { }
                            catch (Exception ex)
                            {
                                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new FrameBufferCleaningException(this._conString, ex));
                            }
                        }
                    }
                }
            }
            finally
            {
                if (this.awaitPreBufferCleaningEvent != null)
                {
                    this.awaitPreBufferCleaningEvent.Dispose();
                    this.awaitPreBufferCleaningEvent = null;
                }
            }
            // After the loop ends every buffered frame is disposed, and both the buffer and the
            // pool are emptied.
            try
            {
                lock (this.preBuffer)
                {
                    if (this.preBuffer.Count > 0)
                    {
                        foreach (var f in this.preBuffer.Values)
                        {
                            lock (f)
                            {
                                f.Dispose();
                            }
                        }
                        this.preBuffer.Clear();
                    }
                }
                lock (this.freeFrames)
                {
                    if (this.freeFrames.Count > 0)
                    {
                        this.freeFrames.Clear();
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new FrameBufferClearException(this._conString, ex));
            }
            GC.Collect();
        }

        /// <summary>
        /// Waits once per buffered frame, takes the frame after lastReadFrame (or the oldest one at
        /// start), marks it as taken so the cleaner takes no count for it, and delivers it under
        /// the frame lock. If the cleaner has removed the cursor frame, IndexOfKey gives -1, and
        /// the sender resumes from the oldest remaining frame.
        /// </summary>
        private void FrameSenderMethod()
        {
            try
            {
                BaseFrame frame = null;

                while (this.disposeFrameBufferEvent.WaitOne(0, true) == false)
                {
                    this.frameSemaphore.WaitOne();
                    // Set by DisposeFrameBuffer before its extra release, so this wake-up ends the
                    // thread.
                    if (this.isFrameBufDisposing)
                    {
                        return;
                    }

                    try
                    {
                            frame = null;
                            lock (this.preBuffer)
                            {
                                if (this.preBuffer.Count > 0)
                                {
                                    if (this.lastReadFrame == DateTime.MinValue)
                                    {
                                        frame = this.preBuffer.Values[0];
                                    }
                                    else
                                    {
                                        int index = this.preBuffer.IndexOfKey(this.lastReadFrame);
                                        index++;
                                        if (index < this.preBuffer.Count)
                                        {
                                            frame = this.preBuffer.Values[index];
                                        }
                                    }
                                }
                            }
                        if (frame != null)
                        {
                            try
                            {
                                lock (frame)
                                {
                                    frame.SemaphoreSet = true;
                                    // Empty frames and frames without a time are marked as taken
                                    // but not delivered, and the cursor stays where it was.
                                    if (!this.isFrameBufDisposing && frame.Length > 0 && frame.FrameTime != DateTime.MinValue)
                                    {
                                        this.lastReadFrame = frame.FrameTime;
                                        this.OnFrameRecived(this, frame);
                                    }
                                }
                            }
                            catch (ThreadAbortException) { }
                            catch (Exception ex)
                            {
                                // Delivery failures are wrapped and published by the outer
                                // handler, and the loop goes on with the next frame.
                                throw new FrameProcessingException(this.conString, ex);
                            }
                        }
                    }
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new FrameBufferDequeueException(this._conString, ex));
                    }
                }
            }
            finally
            {
                if (this.frameSemaphore != null)
                {
                    this.frameSemaphore.Dispose();
                    this.frameSemaphore = null;
                }
            }
        }

        private void RecieveFrame(BaseFrame frame)
        {
            try
            {
                if (!this.isFrameBufDisposing && this.frameBufActionThread != null && this.frameBufCleanThread != null && this.frameSemaphore != null)
                {
                    this.EnqueueFrame(frame);

                    try
                    {
                        // When 1000 frames are already waiting the release throws
                        // SemaphoreFullException; the frame stays buffered and the overflow is
                        // published.
                        this.frameSemaphore.Release();
                    }
                    catch (SemaphoreFullException)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new VideobufferSemaphoreFullException(this.conString));
                    }
                    catch { }

                    switch (frame.Type)
                    {
                        // Plain Video frames are counted apart and do not lengthen the current
                        // group.
                        case Peldatro.AudioVideoFormats.FrameType.Video: this.framesA++; break;
                        case Peldatro.AudioVideoFormats.FrameType.VideoI:
                            this.framesI++;
                            this.gopInBuf++;
                            this.lastGop = this.gopLen;
                            this.gopLen = 1;
                            this.groupStart = frame.FrameTime;
                            break;
                        default: this.framesP++; this.gopLen++; break;
                    }

                    if (this.gopLen > this.maxGopLen) this.maxGopLen = this.gopLen;
                    this.inBuf = this.preBuffer.Count;
                    if (frame.Type == Peldatro.AudioVideoFormats.FrameType.VideoI)
                    {
                        this.cleansStarted++;
                        if (this.awaitPreBufferCleaningEvent != null) this.awaitPreBufferCleaningEvent.Set();
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new FrameReceivingException(this.conString, ex));
            }
        }

        #endregion Buffer / PreBuffer

        #region Event OnStatusChanged

        /// <summary>
        /// Number of status-change handler tasks currently running, summed over all cameras.
        /// </summary>
        public static int OnStatusChangedCount = 0;
        /// <summary>
        /// Each subscriber runs on its own thread-pool task through reflection, so handlers may run
        /// in any order and concurrently, and the setter returns before they finish; sender and
        /// status are captured for the tasks.
        /// </summary>
        protected virtual void OnStatusChanged(object sender, object status)
        {
            VideoSource.StatusChanged tempHandler = this._CamStatusChanged;
            if (tempHandler == null)
            {
                return;
            }

            try
            {
                foreach (Delegate subscriber in tempHandler.GetInvocationList())
                {
                    Task.Factory.StartNew(() => 
                    {
                        Interlocked.Increment(ref OnStatusChangedCount);
                        try
                        {
                            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                            // Reflection wraps a handler's exception in TargetInvocationException,
                            // which is published together with the connection string.
                            subscriber.Method.Invoke(subscriber.Target, new object[] { sender, status });
                        }
                        catch (ThreadAbortException) { return; }
                        catch (Exception ex)
                        {
                            Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraStatusChangedProcessingException(this._conString, ex));
                        }
                        finally
                        {
                            Interlocked.Decrement(ref OnStatusChangedCount);
                        }
                    });
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraStatusChangedProcessingException(this._conString, ex));
            }
        }
        #endregion Event OnStatusChanged

     
        /// <summary>
        /// Subscribers are called synchronously in subscription order, each isolated so one failure
        /// does not skip the rest.
        /// </summary>
        protected virtual void OnStreamStateChanged(IAMCamera sender, StreamState status)
        {
            if (streamStateChanged == null)
            {
                return;
            }

            foreach (Delegate subscriber in this.streamStateChanged.GetInvocationList())
            {
                try
                {
                    subscriber.Method.Invoke(subscriber.Target, new object[] { sender, status });
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new StreamStateChangedProcessingException(this._conString, ex));
                }
            }
        }
        /// <summary>
        /// When the audio detector is enabled and the camera connected, every frame goes to it
        /// first. Frame subscribers are called only while connected, and returning from that branch
        /// means the overlay check below runs only when there are no subscribers or the camera is
        /// not connected.
        /// </summary>
        protected virtual void OnFrameRecived(object sender, object frameData)
        {
            if (this.IsAudioDetectorEnable && this.status == ConStatus.Connected)
            {
                try
                {
                    this.audioDetector?.ProcessFrame(frameData);
                }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new NewFrameProcessingException(this._conString, ex));
                }
            }

            if (this._FrameRecived != null && this.status == ConStatus.Connected)
            {
                try
                {
                    this._FrameRecived?.Invoke(sender, frameData);
                    return;
                }
                catch (NewFrameProcessingException toSend)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(toSend);
                    return;
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception ex)
                {
                    // Repeated errors are throttled per message text: the first is published and
                    // repeats within 60000 ms are dropped, so the same message at 0 s, 30 s and 61
                    // s is published at 0 s and 61 s.
                    if (!this.frameProcessingExceptionsTimes.ContainsKey(ex.Message))
                    {
                        this.frameProcessingExceptionsTimes.Add(ex.Message, DateTime.Now);
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new NewFrameProcessingException(this._conString, ex));
                    }
                    else if ((DateTime.Now - this.frameProcessingExceptionsTimes[ex.Message]).TotalMilliseconds > intervalOfPublishFrameProcessExceptions)
                    {
                        this.frameProcessingExceptionsTimes[ex.Message] = DateTime.Now;
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new NewFrameProcessingException(this._conString, ex));
                    }
                    return;
                }
                finally
                {
                    // This runs in finally, so the frame's processing count grows even when a
                    // subscriber throws; the cast assumes frameData is a BaseFrame.
                    BaseFrame baseFrame = (BaseFrame)frameData;
                    baseFrame.IsProcessed++;
                }
            }


            StreamFrame streamFrame = frameData as StreamFrame;
            // An overlay change is reported as a stream restart: two stream state events, Stopped
            // then Started.
            if (streamFrame != null && streamFrame.Type == Peldatro.AudioVideoFormats.FrameType.OverlayChanges)
            {
                this.VideoStreamState = StreamState.Stopped;
                this.VideoStreamState = StreamState.Started;
            }
        }

        private const uint intervalOfPublishFrameProcessExceptions = 60000;
        /// <summary>
        /// One entry per distinct message text; it is used only from the frame sender thread.
        /// </summary>
        private readonly Dictionary<string, DateTime> frameProcessingExceptionsTimes = new Dictionary<string, DateTime>();

        /// <summary>
        /// Upload progress and result are raised synchronously and, unlike most events here,
        /// without per-subscriber isolation.
        /// </summary>
        protected virtual void OnFileUploadFinished(IAMCamera sender, string path, bool status)
        {
            if (this.fileUploadFinished != null)
            {
                this.fileUploadFinished(sender, path, status);
            }
        }
        protected virtual void OnFileUploadInProgress(IAMCamera sender, string path, int percent)
        {
            if (this.fileUploadInProgress != null)
            {
                this.fileUploadInProgress(sender, path, percent);
            }
        }

        /// <summary>
        /// Each subscriber is isolated, and the failing method's name goes into the published
        /// exception.
        /// </summary>
        protected virtual void OnGetFrameStreamsInProgress(IAMCamera sender, GetFrameStreamsInProgressArgs args)
        {
            if (getFrameStreamsInProgress != null)
            {
                foreach (Delegate subscriber in this.getFrameStreamsInProgress.GetInvocationList())
                {
                    try
                    {
                        subscriber.Method.Invoke(subscriber.Target, new object[] { sender, args });
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new OnGetFrameStreamsInProgressException(this.conString, subscriber.Method.Name,ex));
                    }
                }
            }
        }
      
        /// <summary>
        /// Template loading events are raised synchronously without isolation.
        /// </summary>
        protected virtual void OnTemplateLoadingFinished(IAMCamera sender, bool status)
        {
            if (templateLoadingFinished != null)
            {
                templateLoadingFinished(sender, status);
            }
        }
        protected virtual void OnTemplateLoadingInProgress(IAMCamera sender, int percent)
        {
            if (templateLoadingInProgress != null)
            {
                templateLoadingInProgress(sender, percent);
            }
        }

        /// <summary>
        /// One try block covers the whole loop, so a failing subscriber stops the ones after it.
        /// </summary>
        protected virtual void OnCameraSettingsChanged(IAMCamera sender, List<SettingsItemDescription> settings)
        {
            var handler = this.cameraSettingsChanged;
            if (handler == null)
            {
                return;
            }

            try
            {
                foreach (CameraSettingsChangedHandler subscriber in handler.GetInvocationList())
                {
                    subscriber.Method.Invoke(subscriber.Target, new object[] { sender, settings });
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraSettingsChangedException(this._conString, ex));
            }
        }

        #region Alarms

        // General:

        protected virtual bool IsMotionAlarmListenerNeeded { get { return this.motionDetectorAlarm != null || this.motionDetectorPacketReceived != null; } }
        /// <summary>
        /// A PIR listener is needed while either PIR event has a subscriber.
        /// </summary>
        protected virtual bool IsPirAlarmListenerNeeded { get { return this.pirDetectorAlarm != null || this.pirDetectorPacketReceived != null; } }
        protected virtual bool IsInputAlarmListenerNeeded { get { return this.inputAlarm != null; } }
        /// <summary>
        /// Output alarms depend on the IO controller manager, and reading this also resolves
        /// Capabilities.
        /// </summary>
        protected virtual bool IsOutputAlarmListenerNeeded { get { return this.Capabilities.IOControllerManagerSupported && this.IOControllerManager.IsOutputAlarmListenerNeeded; } }

        /// <summary>
        /// Hooks for subclasses that connect alarm channels on the device; the base does nothing.
        /// </summary>
        protected virtual void AlarmConnect()
        {
        }

        protected virtual void AlarmDisconnect()
        {
        }

        protected virtual void MotionAlarmConnect(MotionDetection.MotionDetectorConfig motionConfig = null, bool throwException = false)
        {
        }

        protected virtual void MotionAlarmDisconnect()
        {
        }

        /// <summary>
        /// Always stops the listener, and restarts it only when someone subscribes and the camera
        /// is connected; failures are rethrown as AlarmReconnectException.
        /// </summary>
        protected void MotionAlarmReconnect(MotionDetection.MotionDetectorConfig motionConfig = null)
        {
            try
            {
                this.MotionAlarmDisconnect();
                if (this.IsMotionAlarmListenerNeeded && this.status == ConStatus.Connected)
                {
                    this.MotionAlarmConnect(motionConfig, true);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new AlarmReconnectException(this._conString, ex);
            }
        }

        /// <summary>
        /// Debounces motion alarms. A rising edge arms the 3001 ms check timer and sends On once. A
        /// falling edge sends Off at once if the alarm lasted at least the delay, otherwise it
        /// schedules Off for the remainder. A repeated On restarts the check timer. Example with a
        /// 2 s delay: On at 0 and off at 0.5 s gives 499 ms, so a 1501 ms timer sends Off near 2 s,
        /// unless the alarm returns first, which suppresses that Off and sends no second On.
        /// </summary>
        protected virtual void OnMotionDetectorAlarm(object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                if (args.AlarmType != AlarmType.Motion)
                {
                    return;
                }

                lock (this.motionDetectorAlarmLock)
                {
                    if (this.disposed)
                    {
                        return;
                    }

                    bool earlierAlarmState = this.isMotionDetectionAlarmOn;
                    this.isMotionDetectionAlarmOn = args.IsAlarmOn;
                    var tempHandler = this.motionDetectorAlarm;

                    if (!earlierAlarmState && args.IsAlarmOn)
                    {
                        if (this.checkMotionDetectionAlarmTimer == null)
                        {
                            this.checkMotionDetectionAlarmTimer = new System.Timers.Timer();
                            this.checkMotionDetectionAlarmTimer.Elapsed += this.checkMotionAlarmTimer_Elapsed;
                            this.checkMotionDetectionAlarmTimer.Interval = (this.checkAlarmTimerInterval * 1000) + 1;  
                            this.checkMotionDetectionAlarmTimer.AutoReset = false;
                        }                       
                        this.checkMotionDetectionAlarmTimer.Start();

                        if (!this.isMotionDetectionAlarmOnRaised)
                        {
                            this.isMotionDetectionAlarmOnRaised = true;
                            this.lastMotionDetectionAlarmTime = DateTime.Now;
                            // Handlers are invoked asynchronously, so the lock is not held while
                            // subscribers run.
                            delegateBeginInvoke(tempHandler, sender, args, "MotionDetectorAlarmOn");
                        }
                    }
                    else if (earlierAlarmState && !args.IsAlarmOn)
                    {
                        if (this.checkMotionDetectionAlarmTimer != null)
                        {
                            this.checkMotionDetectionAlarmTimer.Stop();
                        }

                        // The delay is looked up by AlarmIndex, falling back to element 0 for an
                        // index past the end.
                        var programDelayInSeconds = this.programMotionDetectionDelayList.Count > args.AlarmIndex 
                                                    ? this.programMotionDetectionDelayList[args.AlarmIndex] 
                                                    : this.programMotionDetectionDelayList[0];
                        // Milliseconds the alarm has been on, minus 1.
                        var isAlarmOnPeriodInMilliseconds = ((int)(DateTime.Now - this.lastMotionDetectionAlarmTime).TotalMilliseconds) - 1;
                        if (isAlarmOnPeriodInMilliseconds < programDelayInSeconds * 1000)
                        {
                            this.programMotionDetectionDelayCallback = tempHandler;
                            this.programMotionDetectionDelayParam = new ProgramDelayParam { Sender = sender, Args = args };
                            // An existing delay timer is stopped and re-armed, so the newest
                            // falling edge decides when Off is sent.
                            if (this.programMotionDetectionDelayTimer != null)
                            {
                                this.programMotionDetectionDelayTimer.Stop();
                            }
                            if (this.programMotionDetectionDelayTimer == null)
                            {
                                this.programMotionDetectionDelayTimer = new System.Timers.Timer();
                                this.programMotionDetectionDelayTimer.Elapsed += this.programMotionDelayTimer_Elapsed;
                                this.programMotionDetectionDelayTimer.AutoReset = false;
                            }
                            this.programMotionDetectionDelayTimer.Interval = (programDelayInSeconds * 1000) - isAlarmOnPeriodInMilliseconds;
                            this.programMotionDetectionDelayTimer.Start();
                        }
                        else if (this.isMotionDetectionAlarmOnRaised)
                        {
                            this.isMotionDetectionAlarmOnRaised = false;
                            delegateBeginInvoke(tempHandler, sender, args, "MotionDetectorAlarmOff");
                        }
                    }
                    else if (earlierAlarmState && args.IsAlarmOn && this.checkMotionDetectionAlarmTimer != null)
                    {
                        this.checkMotionDetectionAlarmTimer.Start();
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new EventProcessingException("MotionDetectorAlarm", this._conString, ex);
            }
        }

        /// <summary>
        /// Subscribers are invoked in parallel through PLINQ, and ForAll returns only after all of
        /// them finish; each gets its own args object.
        /// </summary>
        protected virtual void OnMotionDetectorPacketReceived(Peldatro.CameraStream.MotionDetectorPacket packet)
        {
            Peldatro.CameraStream.MotionDetectorPacketReceivedHandler handler = this.motionDetectorPacketReceived;
            if (handler == null)
            {
                return;
            }

            handler.GetInvocationList().AsParallel().ForAll(subscriber =>
            {
                try
                {
                    subscriber.Method.Invoke(subscriber.Target, new object[] { this, new Peldatro.CameraStream.MotionDetectorPacketReceivedArgs(packet) });
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("MotionDetectorPacketReceived", this._conString, ex));
                }
            });
        }

        public static int CheckMotionAlarmTimerElapsedCount = 0;
        /// <summary>
        /// While the alarm is on, polls the device status and feeds the result back through
        /// OnMotionDetectorAlarm under the same, re-entered lock. A device still reporting on
        /// restarts the timer; otherwise the falling-edge logic runs. With the base
        /// CheckAlarmStatus, which always reports off, an alarm that is not refreshed within 3001
        /// ms is treated as ended.
        /// </summary>
        private void checkMotionAlarmTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Interlocked.Increment(ref CheckMotionAlarmTimerElapsedCount);

                lock (this.motionDetectorAlarmLock)
                {
                    if (this.disposed || !this.isMotionDetectionAlarmOn)
                    {
                        return;
                    }
                    bool isMotionAlarmOn, isInputAlarmOn, isAudioAlarmOn;
                    this.CheckAlarmStatus(out isMotionAlarmOn, out isInputAlarmOn, out isAudioAlarmOn);
                    this.OnMotionDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.Motion, isMotionAlarmOn));
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("CheckMotionAlarmTimer", this._conString, ex));
                return;
            }
            finally
            {
                Interlocked.Decrement(ref CheckMotionAlarmTimerElapsedCount);
            }
        }

        public static int ProgramMotionDelayTimerElapsedCount = 0;
        /// <summary>
        /// Sends the deferred Off only if the alarm is still off and Off has not been sent yet,
        /// using the handler and args captured at the falling edge.
        /// </summary>
        private void programMotionDelayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Interlocked.Increment(ref ProgramMotionDelayTimerElapsedCount);

                lock (this.motionDetectorAlarmLock)
                {
                    if (this.disposed || this.isMotionDetectionAlarmOn)
                    {
                        return;
                    }

                    if (this.isMotionDetectionAlarmOnRaised)
                    {
                        this.isMotionDetectionAlarmOnRaised = false;
                        var tempHandler = this.programMotionDetectionDelayCallback;
                        var tempParam = this.programMotionDetectionDelayParam;
                        delegateBeginInvoke(tempHandler, tempParam.Sender, tempParam.Args, "MotionDetectorAlarmOff");
                    }
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("ProgramMotionDelayTimer", this._conString, ex));
                return;
            }
            finally
            {
                Interlocked.Decrement(ref ProgramMotionDelayTimerElapsedCount);
            }
        }

        protected virtual void PirAlarmConnect(bool throwException = false)
        {
        }

        protected virtual void PirAlarmDisconnect()
        {
        }

        /// <summary>
        /// PIR alarms have no debouncing: each event is passed straight on as On or Off.
        /// </summary>
        protected virtual void OnPirDetectorAlarm(object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                if (args.AlarmType != AlarmType.PirMotionDetector)
                {
                    return;
                }

                lock (this.pirDetectorAlarmLock)
                {
                    if (this.disposed)
                    {
                        return;
                    }

                    delegateBeginInvoke(this.pirDetectorAlarm, sender, args, args.IsAlarmOn ? "PirDetectorAlarmOn" : "PirDetectorAlarmOff");
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new EventProcessingException("PirDetectorAlarm", this._conString, ex);
            }
        }

        protected virtual void OnPirDetectorPacketReceived(Peldatro.CameraStream.PirDetectorPacket packet)
        {
            Peldatro.CameraStream.PirDetectorPacketReceivedHandler handler = this.pirDetectorPacketReceived;
            if (handler == null)
            {
                return;
            }

            handler.GetInvocationList().AsParallel().ForAll(subscriber =>
            {
                try
                {
                    subscriber.Method.Invoke(subscriber.Target, new object[] { this, new Peldatro.CameraStream.PirDetectorPacketReceivedArgs(packet) });
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("PirDetectorPacketReceived", this._conString, ex));
                }
            });
        }

        /// <summary>
        /// Both reconnects run even if the first fails; one failure is rethrown as it is, and two
        /// are rethrown together as an AggregateException.
        /// </summary>
        protected void SensorAlarmReconnect(PinOptions sensorConfig)
        {
            Exception exInput = null;
            AggregateException aggregateException = null;
            try
            {
                this.InputAlarmReconnect(sensorConfig);
            }
            catch (Exception ex)
            {
                exInput = ex;
            }

            try
            {
                this.OutputAlarmReconnect(sensorConfig);
            }
            catch (Exception ex)
            {
                if (exInput == null)
                {
                    exInput = ex;
                }
                else
                {
                    aggregateException = new AggregateException(exInput, ex);
                }
            }
            if (aggregateException != null)
            {
                throw aggregateException;
            }
            if (exInput != null)
            {
                throw exInput;
            }
        }

        protected virtual void InputAlarmConnect(PinOptions sensorConfig = null, bool throwException = false)
        {
        }

        protected virtual void InputAlarmDisconnect()
        {
        }

        /// <summary>
        /// Same stop-then-maybe-restart rule as the motion reconnect, using the input listener.
        /// </summary>
        protected void InputAlarmReconnect(PinOptions sensorConfig)
        {
            try
            {
                this.InputAlarmDisconnect();
                if (this.IsInputAlarmListenerNeeded && this.status == ConStatus.Connected)
                {
                    this.InputAlarmConnect(sensorConfig, true);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new AlarmReconnectException(this._conString, ex);
            }
        }

        /// <summary>
        /// Same debouncing as motion alarms, but with the single input delay: with a 2 s delay, an
        /// input on at 0 and off at 0.3 s sends Off about 2 s after On.
        /// </summary>
        protected virtual void OnInputAlarm(object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                if (args.AlarmType != AlarmType.Input)
                {
                    return;
                }

                lock (this.inputDetectionAlarmLock)
                {
                    if (this.disposed)
                    {
                        return;
                    }

                    bool earlierAlarmState = this.isInputDetectionAlarmOn;
                    this.isInputDetectionAlarmOn = args.IsAlarmOn;
                    var tempHandler = this.inputAlarm;

                    if (!earlierAlarmState && args.IsAlarmOn)
                    {
                        if (this.checkInputDetectionAlarmTimer == null)
                        {
                            this.checkInputDetectionAlarmTimer = new System.Timers.Timer();
                            this.checkInputDetectionAlarmTimer.Elapsed += this.checkInputAlarmTimer_Elapsed;
                            this.checkInputDetectionAlarmTimer.Interval = (this.checkAlarmTimerInterval * 1000) + 1; 
                            this.checkInputDetectionAlarmTimer.AutoReset = false;
                        }
                        this.checkInputDetectionAlarmTimer.Start();
                        if (!this.isInputDetectionAlarmOnRaised)
                        {
                            this.isInputDetectionAlarmOnRaised = true;
                            this.lastInputDetectionAlarmTime = DateTime.Now;
                            delegateBeginInvoke(tempHandler, sender, args, "InputAlarmOn");
                        }
                    }
                    else if (earlierAlarmState && !args.IsAlarmOn)
                    {
                        if (this.checkInputDetectionAlarmTimer != null)
                        {
                            this.checkInputDetectionAlarmTimer.Stop();
                        }

                        var isAlarmOnPeriodInMilliseconds = ((int)(DateTime.Now - this.lastInputDetectionAlarmTime).TotalMilliseconds) - 1;
                        if (isAlarmOnPeriodInMilliseconds < this.programInputDetectionDelay * 1000)
                        {
                            this.programInputDetectionDelayCallback = tempHandler;
                            this.programInputDetectionDelayParam = new ProgramDelayParam { Sender = sender, Args = args };
                            if (this.programInputDetectionDelayTimer != null)
                            {
                                this.programInputDetectionDelayTimer.Stop();
                            }
                            if (this.programInputDetectionDelayTimer == null)
                            {
                                this.programInputDetectionDelayTimer = new System.Timers.Timer();
                                this.programInputDetectionDelayTimer.Elapsed += this.programInputDelayTimer_Elapsed;
                                this.programInputDetectionDelayTimer.AutoReset = false;
                            }
                            this.programInputDetectionDelayTimer.Interval = (this.programInputDetectionDelay * 1000) - isAlarmOnPeriodInMilliseconds;
                            this.programInputDetectionDelayTimer.Start();
                        }
                        else if (this.isInputDetectionAlarmOnRaised)
                        {
                            this.isInputDetectionAlarmOnRaised = false;
                            delegateBeginInvoke(tempHandler, sender, args, "InputAlarmOff");
                        }
                    }
                    else if (earlierAlarmState && args.IsAlarmOn && this.checkInputDetectionAlarmTimer != null)
                    {
                        this.checkInputDetectionAlarmTimer.Start();
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new EventProcessingException("InputAlarm", this._conString, ex);
            }
        }

        public static int CheckInputAlarmTimerElapsedCount = 0;
        /// <summary>
        /// Polls the device while the input alarm is on and feeds the result back through
        /// OnInputAlarm.
        /// </summary>
        private void checkInputAlarmTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Interlocked.Increment(ref CheckInputAlarmTimerElapsedCount);

                lock (this.inputDetectionAlarmLock)
                {
                    if (this.disposed || !this.isInputDetectionAlarmOn)
                    {
                        return;
                    }
                    bool isMotionAlarmOn, isInputAlarmOn, isAudioAlarmOn;
                    this.CheckAlarmStatus(out isMotionAlarmOn, out isInputAlarmOn, out isAudioAlarmOn);
                    this.OnInputAlarm(this, new AlarmStatusChangedArgs(AlarmType.Input, isInputAlarmOn));
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("CheckInputAlarmTimer", this._conString, ex));
                return;
            }
            finally
            {
                Interlocked.Decrement(ref CheckInputAlarmTimerElapsedCount);
            }
        }

        public static int ProgramInputDelayTimerElapsedCount = 0;
        /// <summary>
        /// Sends the deferred input Off only if the input is still off and Off has not been sent
        /// yet.
        /// </summary>
        private void programInputDelayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Interlocked.Increment(ref ProgramInputDelayTimerElapsedCount);

                lock (this.inputDetectionAlarmLock)
                {
                    if (this.disposed || this.isInputDetectionAlarmOn)
                    {
                        return;
                    }

                    if (this.isInputDetectionAlarmOnRaised)
                    {
                        this.isInputDetectionAlarmOnRaised = false;
                        var tempHandler = this.programInputDetectionDelayCallback;
                        var tempParam = this.programInputDetectionDelayParam;
                        delegateBeginInvoke(tempHandler, tempParam.Sender, tempParam.Args, "InputAlarmOff");
                    }
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("ProgramInputDelayTimer", this._conString, ex));
                return;
            }
            finally
            {
                Interlocked.Decrement(ref ProgramInputDelayTimerElapsedCount);
            }
        }

        /// <summary>
        /// Public hooks so the IO controller side can manage the output listener; the base does
        /// nothing.
        /// </summary>
        public virtual void OutputAlarmConnect(PinOptions sensorConfig = null, bool throwException = false)
        {
        }

        public virtual void OutputAlarmDisconnect()
        {
        }

        /// <summary>
        /// Same stop-then-maybe-restart rule, using the output listener.
        /// </summary>
        protected void OutputAlarmReconnect(PinOptions sensorConfig)
        {
            try
            {
                this.OutputAlarmDisconnect();
                if (this.IsOutputAlarmListenerNeeded && this.status == ConStatus.Connected)
                {
                    this.OutputAlarmConnect(sensorConfig, true);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new AlarmReconnectException(this._conString, ex);
            }
        }

        /// <summary>
        /// Same debouncing as motion alarms, with the single audio delay.
        /// </summary>
        protected virtual void OnAudioDetectorAlarm(object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                if (args.AlarmType != AlarmType.AudioDetector)
                {
                    return;
                }

                lock (this.audioDetectorAlarmLock)
                {
                    if (this.disposed)
                    {
                        return;
                    }

                    bool earlierAlarmState = this.isAudioDetectionAlarmOn;
                    this.isAudioDetectionAlarmOn = args.IsAlarmOn;
                    var tempHandler = this.audioDetectorAlarm;

                    if (!earlierAlarmState && args.IsAlarmOn)
                    {
                        if (this.checkAudioDetectionAlarmTimer == null)
                        {
                            this.checkAudioDetectionAlarmTimer = new System.Timers.Timer();
                            this.checkAudioDetectionAlarmTimer.Elapsed += this.checkAudioAlarmTimer_Elapsed;
                            this.checkAudioDetectionAlarmTimer.Interval = (this.checkAlarmTimerInterval * 1000) + 1; 
                            this.checkAudioDetectionAlarmTimer.AutoReset = false;
                        }
                        this.checkAudioDetectionAlarmTimer.Start();

                        if (!this.isAudioDetectionAlarmOnRaised)
                        {
                            this.isAudioDetectionAlarmOnRaised = true;
                            this.lastAudioDetectionAlarmTime = DateTime.Now;
                            delegateBeginInvoke(tempHandler, sender, args, "AudioDetectorAlarmOn");
                        }
                    }
                    else if (earlierAlarmState && !args.IsAlarmOn)
                    {
                        if (this.checkAudioDetectionAlarmTimer != null)
                        {
                            this.checkAudioDetectionAlarmTimer.Stop();
                        }

                        var isAlarmOnPeriodInMilliseconds = ((int)(DateTime.Now - this.lastAudioDetectionAlarmTime).TotalMilliseconds) - 1;
                        if (isAlarmOnPeriodInMilliseconds < this.programAudioDetectionDelay * 1000)
                        {
                            this.programAudioDetectionDelayCallback = tempHandler;
                            this.programAudioDetectionDelayParam = new ProgramDelayParam { Sender = sender, Args = args };
                            if (this.programAudioDetectionDelayTimer != null)
                            {
                                this.programAudioDetectionDelayTimer.Stop();
                            }
                            if (this.programAudioDetectionDelayTimer == null)
                            {
                                this.programAudioDetectionDelayTimer = new System.Timers.Timer();
                                this.programAudioDetectionDelayTimer.Elapsed += this.programAudioDelayTimer_Elapsed;
                                this.programAudioDetectionDelayTimer.AutoReset = false;
                            }
                            this.programAudioDetectionDelayTimer.Interval = (this.programAudioDetectionDelay * 1000) - isAlarmOnPeriodInMilliseconds;
                            this.programAudioDetectionDelayTimer.Start();
                        }
                        else if (this.isAudioDetectionAlarmOnRaised)
                        {
                            this.isAudioDetectionAlarmOnRaised = false;
                            delegateBeginInvoke(tempHandler, sender, args, "AudioDetectorAlarmOff");
                        }
                    }
                    else if (earlierAlarmState && args.IsAlarmOn && this.checkAudioDetectionAlarmTimer != null)
                    {
                        this.checkAudioDetectionAlarmTimer.Start();
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new EventProcessingException("AudioDetectorAlarm", this._conString, ex); 
            }
        }

        public static int CheckAudioAlarmTimerElapsedCount = 0;
        /// <summary>
        /// Polls while the audio alarm is on; with the base CheckAlarmStatus this turns an audio
        /// alarm off when it has not been re-raised within 3001 ms.
        /// </summary>
        private void checkAudioAlarmTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Interlocked.Increment(ref CheckAudioAlarmTimerElapsedCount);

                lock (this.audioDetectorAlarmLock)
                {
                    if (this.disposed || !this.isAudioDetectionAlarmOn)
                    {
                        return;
                    }
                    bool isMotionAlarmOn, isInputAlarmOn, isAudioAlarmOn;
                    this.CheckAlarmStatus(out isMotionAlarmOn, out isInputAlarmOn, out isAudioAlarmOn);
                    this.OnAudioDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.AudioDetector, isAudioAlarmOn));
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("CheckAudioAlarmTimer", this._conString, ex));
                return;
            }
            finally
            {
                Interlocked.Decrement(ref CheckAudioAlarmTimerElapsedCount);
            }
        }

        public static int ProgramAudioDelayTimerElapsedCount = 0;
        /// <summary>
        /// Sends the deferred audio Off only if the audio alarm is still off and Off has not been
        /// sent yet.
        /// </summary>
        private void programAudioDelayTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                Interlocked.Increment(ref ProgramAudioDelayTimerElapsedCount);

                lock (this.audioDetectorAlarmLock)
                {
                    if (this.disposed || this.isAudioDetectionAlarmOn)
                    {
                        return;
                    }

                    if (this.isAudioDetectionAlarmOnRaised)
                    {
                        this.isAudioDetectionAlarmOnRaised = false;
                        var tempHandler = this.programAudioDetectionDelayCallback;
                        var tempParam = this.programAudioDetectionDelayParam;
                        delegateBeginInvoke(tempHandler, tempParam.Sender, tempParam.Args, "AudioDetectorAlarmOff");
                    }
                }
            }
            catch (ThreadAbortException) { return; }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException("ProgramAudioDelayTimer", this._conString, ex));
                return;
            }
            finally
            {
                Interlocked.Decrement(ref ProgramAudioDelayTimerElapsedCount);
            }
        }

        // AudioDetector:

        public virtual AudioFilter.AudioDetectorSettings AudioDetectorSettings
        {
            // Reads and writes the detector's own settings object.
            get { return this.audioDetector.Settings; }
            set { this.audioDetector.Settings = value; }
        }

        protected bool isAudioDetectorEnable;
        /// <summary>
        /// Changing the flag attaches or detaches nothing by itself; it takes effect at the next
        /// stream state change and in frame routing.
        /// </summary>
        public virtual bool IsAudioDetectorEnable
        {
            get { return this.isAudioDetectorEnable; }
            set
            {
                this.isAudioDetectorEnable = value;
            }
        }

        protected AudioFilter.AudioDetectorController audioDetector = new AudioFilter.AudioDetectorController();

        /// <summary>
        /// Gives the detector the current stream info and subscribes to its alarm and signal
        /// events.
        /// </summary>
        private void StartAudioDetector()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(LogMessages.Alarm_StartingAlarmListener, string.Format("{0}({1})", this.conString.ip, this.conString.port), "AudioDetector");
                }
                this.audioDetector.StreamInfo = this.StreamInfo;
                this.audioDetector.AudioDetectionAlarm += this.audioDetector_AudioDetectionAlarm;
                this.audioDetector.AudioDetectorSignalGet += this.audioDetector_AudioDetectorSignalGet;
            }
            catch (Exception ex)
            {
                throw new AudioDetectorStartException(this.conString, ex);
            }
        }

        /// <summary>
        /// Unsubscribes from both detector events and sets NeedAudioDecoder on the detector.
        /// </summary>
        private void StopAudioDetector()
        {
            try
            {
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(LogMessages.Alarm_StoppingAlarmListener, string.Format("{0}({1})", this.conString.ip, this.conString.port), "AudioDetector");
                }
                this.audioDetector.AudioDetectionAlarm -= this.audioDetector_AudioDetectionAlarm;
                this.audioDetector.AudioDetectorSignalGet -= this.audioDetector_AudioDetectorSignalGet;
                this.audioDetector.NeedAudioDecoder = true;
            }
            catch (Exception ex)
            {
                throw new AudioDetectorStopException(this.conString, ex);
            }
        }

        /// <summary>
        /// Turns a detector decision into an audio alarm that goes through the debouncing above.
        /// </summary>
        private void audioDetector_AudioDetectionAlarm(object sender, AudioFilter.AudioDetectionHandlerArgs args)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(args.IsAlarmOn ? LogMessages.Log_AlarmOnSent : LogMessages.Log_AlarmOffSent, AlarmType.AudioDetector, this.conString.ip, this.conString.port);
            }
            this.OnAudioDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.AudioDetector, args.IsAlarmOn));
        }

        /// <summary>
        /// Signal samples are passed on synchronously; subscriber errors are published.
        /// </summary>
        private void audioDetector_AudioDetectorSignalGet(object sender, AudioFilter.AudioDetectionSignalGetArgs signal)
        {
            try
            {
                if (this.audioDetectorPacketReceived != null)
                {
                    this.audioDetectorPacketReceived(this, signal);
                }
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new AudioDetectorPacketReceivedException(this.conString, ex));
            }
        }

        // General:

        protected virtual void CheckAndRaisedAlarmStatus()
        {
            // Replays only alarms that are currently on, so after a connect an alarm already
            // active produces On, while off states produce no event.
            bool isMotionAlarmOn;
            bool isInputAlarmOn;
            bool isAudioAlarmOn;
            this.CheckAlarmStatus(out isMotionAlarmOn, out isInputAlarmOn, out isAudioAlarmOn);
            var isPirAlarmOn = this.CheckPirAlarmStatus();

            if (isMotionAlarmOn)
            {
                this.OnMotionDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.Motion, isMotionAlarmOn));
            }
            if (isPirAlarmOn)
            {
                this.OnPirDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.PirMotionDetector, isPirAlarmOn));
            }
            if (isInputAlarmOn)
            {
                this.OnInputAlarm(this, new AlarmStatusChangedArgs(AlarmType.Input, isInputAlarmOn));
            }
            if (isAudioAlarmOn)
            {
                this.OnAudioDetectorAlarm(this, new AlarmStatusChangedArgs(AlarmType.AudioDetector, isAudioAlarmOn));
            }
        }

        /// <summary>
        /// The base reports every alarm off; subclasses query the device.
        /// </summary>
        protected virtual void CheckAlarmStatus(out bool isMotionAlarmOn, out bool isInputAlarmOn, out bool isAudioAlarmOn)
        {
            isMotionAlarmOn = false;
            isInputAlarmOn = false;
            isAudioAlarmOn = false;
        }

        /// <summary>
        /// The base reports the PIR detector off; subclasses query the device.
        /// </summary>
        protected virtual bool CheckPirAlarmStatus()
        {
            return false;
        }

        /// <summary>
        /// Sends only when handler, sender and args are all present. Each subscriber is started
        /// with BeginInvoke, and EndInvoke runs in the completion callback; a failure to start is
        /// published with the given action name.
        /// </summary>
        private void delegateBeginInvoke(AlarmStatusChangedHandler value, object sender, AlarmStatusChangedArgs args, string action = "")
        {
            if (value != null && sender != null && args != null)
            {
                value.GetInvocationList().ForAll(delegate(Delegate subscriber)
                {
                    try
                    {
                        ((AlarmStatusChangedHandler)subscriber).BeginInvoke(sender, args, delegate(IAsyncResult ar)
                        {
                            ((AlarmStatusChangedHandler)subscriber).EndInvoke(ar);
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new EventProcessingException(action, this._conString, ex));
                    }
                });
            }
        }
        #endregion Alarms

        /// <summary>
        /// Each subscriber is isolated; the failing method name from the description goes into the
        /// published exception.
        /// </summary>
        protected virtual void OnAsyncCallException(IAMCamera sender, ExceptionDescription description)
        {
            if (asyncCallException == null)
            {
                return;
            }
            foreach (AsyncCallExceptionHandler subscriber in this.asyncCallException.GetInvocationList())
            {
                try
                {
                    subscriber.Method.Invoke(subscriber.Target, new object[] { sender, description });
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new AsyncCallProcessingException(this._conString, description.MethodName, ex));
                }
            }
        }

        #region External Event Raise
        protected ExternalEventRaiseHandler externalEventRaise = null;
        public virtual event ExternalEventRaiseHandler ExternalEventRaise
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                externalEventRaise -= value;
                externalEventRaise += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                externalEventRaise -= value;
            }
        }
        #endregion External Event Raise

        protected FrameRecivedHandler сaptureAudioFrameRecived = null;
        /// <summary>
        /// Captured audio frames go to their own subscriber list, apart from FrameRecived.
        /// </summary>
        public virtual event FrameRecivedHandler CapitureAudioFrameRecived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                сaptureAudioFrameRecived -= value;
                сaptureAudioFrameRecived += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                сaptureAudioFrameRecived -= value;
            }
        }
        /// <summary>
        /// The base throws; GetCopyForChannel works only for subclasses that override this.
        /// </summary>
        public virtual Object Clone()
        {
            throw new MethodNotImplementationException(this._conString, "Clone()");
        }

        /// <summary>
        /// The base throws; subclasses that can fetch a snapshot override this.
        /// </summary>
        public virtual Task<byte[]> GetImageAsync(System.Drawing.Imaging.ImageFormat imageFormat = null, Peldatro.AudioVideoFormats.VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default)
        {
            throw new MethodNotImplementationException(this._conString, "GetImageAsync()");
        }

        #region Connect thread work

        /// <summary>
        /// Shorthand for starting the connect thread with the VideoStream flag.
        /// </summary>
        public virtual void GetVideoStreamWithConnect(TimeSpan timeout)
        {
            this.ConnectWithAdditionalFunction(ConnectAdditionalFunction.VideoStream, timeout);
        }

        /// <summary>
        /// Callers are serialized through getVideoStreamWaitEvent. A zero timeout means no
        /// deadline. If a thread is already running, it keeps running with the merged flags and the
        /// new deadline; otherwise a new thread starts with this call's flags only. Example: a
        /// thread running with None, then a call with VideoStream and 30 s, makes that loop also
        /// open the stream and give up 30 s from now.
        /// </summary>
        public virtual void ConnectWithAdditionalFunction(ConnectAdditionalFunction functions, TimeSpan timeout)
        {
            try
            {
                if (this.getVideoStreamWaitEvent != null)
                {
                    this.getVideoStreamWaitEvent.WaitOne();
                }

                this.beginConnectTime = DateTime.Now;
                this.finishConnectTime = this.beginConnectTime + timeout;
                this.connectAdditionalFunction = this.connectAdditionalFunction | functions;
                if (timeout == TimeSpan.Zero)
                {
                    this.finishConnectTime = DateTime.MaxValue;
                }
                lock (this.connectThreadSyncObject)
                {
                    if (this.connectThread == null)
                    {
                        this.connectAdditionalFunction = functions;
                        // A background thread, so a pending connect does not keep the process
                        // alive; it uses the application culture.
                        this.connectThread = new Thread(this.TreadConnectWithTimeout)
                        {
                            CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                            CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                            Name = "Connect thread " + this._conString.ip,
                            IsBackground = true
                        };
                        this.connectThread.Start();
                    }
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
            {
                throw new CameraConnectionException(this.conString.ip, this.conString.login, ex);
            }
            finally
            {
                // Released in finally so an exception here does not block later callers.
                if (this.getVideoStreamWaitEvent != null)
                {
                    this.getVideoStreamWaitEvent.Set();
                }
            }
        }

        /// <summary>
        /// Aborts the connect thread, gives it up to 100 ms to finish, then forgets it; every error
        /// is swallowed.
        /// </summary>
        private void ConnectThreadAbort()
        {
            try
            {
                if (this.connectThread != null)
                {
                    this.connectThread.Abort();
                    if (this.connectThread != null && this.connectThread.ThreadState != ThreadState.Unstarted)
                    {
                        this.connectThread.Join(100);
                    }
                    this.connectThread = null;
                }
            }
            catch { }
        }

        /// <summary>
        /// Loops until connected, killed, disposed or past the deadline: Rebooting waits 10 ms;
        /// Connected and DigestAuthenticationRequired count as connected; any other status calls
        /// Connect. After a connect it opens the stream when requested. Backoff between failures: 5
        /// s during the first 5 minutes, 10 s until 10 minutes, then 300 s, so an attempt at 7
        /// minutes waits 10 s.
        /// </summary>
        private void TreadConnectWithTimeout()
        {
            bool isAbort = false;
            try
            {
                Exception lastException = null;
                int lastIterationInterval = 0;
                // Reset to Undefined so the switch calls Connect again instead of treating this
                // status as connected.
                if (this.status == ConStatus.DigestAuthenticationRequired)
                {
                    this.status = ConStatus.Undefined;
                }
                var connected = false;
                bool exceptionNotPublished = false;
                while (!connected && this._status != ConStatus.Kill && !this.disposed)
                {
                    try
                    {
                        HHERR_CODE code = HHERR_CODE.ERR_NOT_IMPL;
                        if (DateTime.Compare(DateTime.Now, this.finishConnectTime) >= 0)
                        {
                            break;
                        }

                        switch (this.status)
                        {
                            case ConStatus.Rebooting:
                                Thread.Sleep(10);
                                // Continuing skips the backoff, so a rebooting camera is
                                // re-checked every 10 ms until the deadline.
                                continue;

                            case ConStatus.Kill:
                                return;

                            case ConStatus.Connected:
                            case ConStatus.DigestAuthenticationRequired:
                                connected = true;
                                code = HHERR_CODE.HHERR_NOERROR;
                                break;

                            default:
                                connected = false;
                                code = this.Connect();
                                connected = code == HHERR_CODE.HHERR_NOERROR;
                                break;
                        }

                        // The stream is opened only after a successful connect, when requested,
                        // not yet started and not killed.
                        if ((code == HHERR_CODE.HHERR_NOERROR) && (this.connectAdditionalFunction.HasFlag(ConnectAdditionalFunction.VideoStream)) && (this.videoStreamState != StreamState.Started) && (this.status != ConStatus.Kill))
                        {
                            connected = false;
                            this.GetVideoStream();
                            connected = true;
                        }
                    }                    
                    catch (ThreadAbortException) { }
                    catch (Exception ex)
                    {
                        lastException = ex;

                        // With a deadline, an authentication failure anywhere in the exception
                        // chain, or a digest-auth status, ends the loop instead of retrying.
                        if (this.finishConnectTime != DateTime.MaxValue)
                        {
                            if (this.status == ConStatus.DigestAuthenticationRequired)
                            {
                                connected = true;
                                break; // !EndlessCircle 
                            }

                            System.Predicate<Exception> predicate = (item) => item is InvalidAuthorizationParametersException || item is CameraUnauthorizedResponseException || item is CameraAuthException;
                            if (ex.CheckInnerException(predicate))
                            {
                                break; // !EndlessCircle 
                            }
                        }

                        // Without a deadline, only the first error is reported, so an endless
                        // retry reports once.
                        if (this.finishConnectTime == DateTime.MaxValue && !exceptionNotPublished)
                        {
                            exceptionNotPublished = true;
                            if (this.asyncCallException != null && lastException != null)
                            {
                                var description = new ExceptionDescription("TreadConnectWithTimeout", lastException);
                                this.OnAsyncCallException(this, description);
                            }
                            else
                            {
                                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraConnectWithTimeoutException(this._conString, lastException));
                            }
                        }
                    }
                    if (!connected)
                    {
                        var millisecondsPerSecond = 1000;
                        var totalMinutes = (DateTime.Now - this.beginConnectTime).TotalMinutes;
                        var intervalsAmount = (totalMinutes < 5 ? 5 : (totalMinutes < 10 ? 10 : 300));
                        var iterationInterval = millisecondsPerSecond * intervalsAmount;
                        if ((lastIterationInterval != iterationInterval) && (lastIterationInterval > 0))
                        {
                            log.InfoFormat(LogMessages.Log_ConnectIntervalIncreased, this.conString.ip, this.conString.port, (int)Math.Floor(totalMinutes), (lastIterationInterval / millisecondsPerSecond), (iterationInterval / millisecondsPerSecond));
                        }
                        lastIterationInterval = iterationInterval;
                        // The wait runs in one-second steps so a kill or dispose interrupts it
                        // within about a second.
                        for (; !this.disposed; )
                        {
                            if (this.status == ConStatus.Kill)
                            {
                                break;
                            }
                            if (intervalsAmount <= 0)
                            {
                                break;
                            }
                            Thread.Sleep(millisecondsPerSecond);
                            intervalsAmount--;
                        }
                    }
                }

                // Giving up, whether by deadline or authentication failure, reports the last error
                // through AsyncCallException if anyone listens, otherwise through the exception
                // manager.
                if (!connected && !this.disposed)
                {
                    if (this.asyncCallException != null && lastException != null)
                    {
                        var description = new ExceptionDescription("TreadConnectWithTimeout", lastException);
                        this.OnAsyncCallException(this, description);
                    }
                    else
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CameraConnectWithTimeoutException(this._conString, lastException));
                    }
                }
            }
            catch (ThreadAbortException)
            {
                isAbort = true;
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
            }
            finally
            {
                lock (this.connectThreadSyncObject)
                {
                    this.connectThread = null;
                }
                // Signals the end of the attempt unless a reboot wait still owns the event or the
                // thread was aborted.
                if (this.AwaitReconnectEvent != null && this.rebootInfo == null && !isAbort)
                {
                    this.AwaitReconnectEvent.Set();
                }
            }
        }
        #endregion Connect thread work

        #region ConString updates

        /// <summary>
        /// Disconnects an active camera, then rebuilds identity and options from a repository row,
        /// writing back the normalized IP and default profile keys. It reconnects only if the
        /// camera was connected before. A missing column or a wrong cell type fails and is rethrown
        /// as RestoringFromRepositoryException.
        /// </summary>
        public virtual void RestoreFromRepository(System.Data.DataRow camInfo)
        {
            VideoSource.ConStatus status = this._status;
            if (status != VideoSource.ConStatus.Undefined)
            {
                this.Disconnect();
            }
            try
            {
                // Restore from store
                this.cameraID = Convert.ToInt32(camInfo["CameraID"]);

                this.conString = ConStringFactory.FromDataRow(camInfo);

                // The factory may normalize the address; the row is corrected to match.
                if (this.conString.ip != Convert.ToString(camInfo["IP"]))
                {
                    camInfo["IP"] = this.conString.ip;
                }

                if (this.conString is VpnConString)
                {
                    // Removed before adding so repeated restores subscribe only once.
                    ConStringFactory.VpnIpChanged -= this.BaseCamera_VpnIpChanged;
                    ConStringFactory.VpnIpChanged += this.BaseCamera_VpnIpChanged;
                }

                if (camInfo["Name"] != System.DBNull.Value)
                {
                    this.deviceName = camInfo["Name"].ToString();

                    // Strips the channel suffix that ChannelName adds: "Lobby-ch2" on channel 2
                    // becomes "Lobby". The last occurrence is removed wherever it sits, and a name
                    // no longer than the suffix is kept.
                    string chStr = "-ch" + this.conString.channel;
                    int pos = this.deviceName.LastIndexOf(chStr);
                    if (this.deviceName.Length > chStr.Length && pos != -1)
                    {
                        this.deviceName = this.deviceName.Remove(pos, chStr.Length);
                    }
                }
                if (camInfo["MacAddress"] != System.DBNull.Value)
                {
                    this._macAddress = MACAddress.StringToMacAddress((string)camInfo["MacAddress"]);
                }

                if (camInfo.Table.Columns.Contains("CamModel"))
                {
                    this._camModel = camInfo["CamModel"] is DBNull ? "" : (string)camInfo["CamModel"];
                }

                this._ActionOnPTZEvent = new VideoSource.PTZAction();
                var actionOnPtzEvent = this._ActionOnPTZEvent;
                // An empty cell means no pause, so BreakTour will stop a tour instead of pausing
                // it.
                actionOnPtzEvent.PauseIfTourStoped = camInfo["PauseIfTourStoped"] == System.DBNull.Value ? 0 : (int)camInfo["PauseIfTourStoped"];
                if (camInfo["GoToIfAlarmNum"] != System.DBNull.Value)
                {
                    actionOnPtzEvent.GoToIfAlarmNum = (int)camInfo["GoToIfAlarmNum"];
                }
                // An empty or null cell gives PresetTour.NULL; any other text must name a
                // PresetTour member or Enum.Parse throws.
                actionOnPtzEvent.GoToIfAlarmType = camInfo["GoToIfAlarmType"] == System.DBNull.Value || (string)camInfo["GoToIfAlarmType"] == "" ? VideoSource.PresetTour.NULL
                                : (VideoSource.PresetTour)Enum.Parse(typeof(VideoSource.PresetTour), (string)camInfo["GoToIfAlarmType"]);

                this.userDisconnectedFlag = camInfo["UserDisconnectedFlag"] != System.DBNull.Value && Convert.ToBoolean(camInfo["UserDisconnectedFlag"]);

                if (camInfo["CameraTypeParameters"] != System.DBNull.Value)
                {
                    MemoryStream paramsStream = new MemoryStream((byte[])camInfo["CameraTypeParameters"]);
                    {
                        this.ReadCameraTypeParameters(paramsStream);
                    }
                }

                if (status == ConStatus.Connected)
                {
                    this.Connect();
                }

                // An empty profile cell is filled from the connection string; a set value becomes
                // the display profile key.
                if (camInfo["MultyScreenProfile"] == System.DBNull.Value || (string)camInfo["MultyScreenProfile"] == "")
                {
                    camInfo["MultyScreenProfile"] = this.conString.ProfileKey;
                }
                else
                {
                    this.DisplayOnMultyScreenProfileKey = (string)camInfo["MultyScreenProfile"];
                }

                if (camInfo["FullScreenProfile"] == System.DBNull.Value || (string)camInfo["FullScreenProfile"] == "")
                {
                    camInfo["FullScreenProfile"] = this.conString.ProfileKey;
                }
                else
                {
                    this.DisplayOnFullScreenProfileKey = (string)camInfo["FullScreenProfile"];
                }
            }
            catch (Exception ex)
            {
                throw new RestoringFromRepositoryException(this.conString, ex);
            }
        }

        /// <summary>
        /// Reacts only when this camera uses a VPN connection string and its MAC matches the
        /// changed device. The connection string matches neither option type in
        /// SendCameraSettingsChanged, so only subclass descriptions are reported.
        /// </summary>
        protected void BaseCamera_VpnIpChanged(object sender, VpnIpChangedArgs e)
        {
            if (this.conString is VpnConString && VideoSource.ToolsClass.CompareMac(this.MacAddress, e.LanMac))
            {
                SendCameraSettingsChanged(this.conString);
            }
        }

        #endregion ConString updates

        #region Title

        /// <summary>
        /// The base accepts any title and clears both output strings.
        /// </summary>
        public virtual bool CheckTitle(string title, ref string allowRule, ref string restrictedChar)
        {
            allowRule = restrictedChar = "";
            return true;
        }

        #endregion Title

        #region Maintenance

        /// <summary>
        /// Created on first read; the import handler is attached once, when the manager is created.
        /// A null result from the factory is asked for again on every read.
        /// </summary>
        public IMaintenanceManager Maintenance
        {
            get
            {
                if (this.maintenance == null)
                {
                    this.maintenance = this.CreateMaintenanceManagerImpl();
                    if (this.maintenance != null)
                    {
                        this.maintenance.ImportSettingsSuccessfull += this.Maintenance_ImportSettingsSuccessfull;
                    }
                }
                return this.maintenance;
            }
        }

        [NonSerialized]
        private BaseMaintenanceManager maintenance;

        protected virtual BaseMaintenanceManager CreateMaintenanceManagerImpl()
        {
            return null;
        }

        /// <summary>
        /// A successful settings import is followed by the reboot wait with the camera's default
        /// intervals.
        /// </summary>
        private void Maintenance_ImportSettingsSuccessfull(object sender, EventArgs e)
        {
            this.DisconnectAndStartWaitingForAvialability(this.RebootInterval, this.ConnectInterval);
        }

        #endregion Maintenance

        #region Network

        /// <summary>
        /// Created on first read; a null result from the factory is asked for again on every read.
        /// The managers below follow the same pattern.
        /// </summary>
        public INetworkManager Network
        {
            get
            {
                if (this.networkManager == null)
                {
                    this.networkManager = this.CreateNetworkManagerImpl();
                }

                return this.networkManager;
            }
        }

        [NonSerialized]
        private INetworkManager networkManager;

        protected virtual INetworkManager CreateNetworkManagerImpl()
        {
            return null;
        }

        #endregion Network

        #region AudioSettings

        public IAudioSettingsManager AudioSettings
        {
            get
            {
                if (this.audioSettingsManager == null)
                {
                    this.audioSettingsManager = this.CreateAudioSettingsManagerImpl();
                }

                return this.audioSettingsManager;
            }
        }

        [NonSerialized]
        private IAudioSettingsManager audioSettingsManager;

        protected virtual IAudioSettingsManager CreateAudioSettingsManagerImpl()
        {
            return null;
        }

        #endregion AudioSettings

        #region SipOptions

        public ISipOptionsManager SipOptionsManager
        {
            get
            {
                if (this.sipOptionsManager == null)
                {
                    this.sipOptionsManager = this.CreateSipOptionsManagerImpl();
                }

                return this.sipOptionsManager;
            }
        }

        [NonSerialized]
        private ISipOptionsManager sipOptionsManager;

        protected virtual ISipOptionsManager CreateSipOptionsManagerImpl()
        {
            return null;
        }

        #endregion SipOptions

        #region CloudSettings

        public ICloudSettingsManager CloudSettingsManager
        {
            get
            {
                if (this.cloudSettingsManager == null)
                {
                    this.cloudSettingsManager = this.CreateCloudSettingsManagerImpl();
                }

                return this.cloudSettingsManager;
            }
        }

        [NonSerialized]
        private ICloudSettingsManager cloudSettingsManager;

        protected virtual ICloudSettingsManager CreateCloudSettingsManagerImpl()
        {
            return null;
        }

        #endregion CloudSettings

        #region AccessControlSettings

        public IAccessControlSettingsManager AccessControlSettingsManager
        {
            get
            {
                if (this.accessControlSettingsManager == null)
                {
                    this.accessControlSettingsManager = this.CreateAccessControlSettingsManagerImpl();
                }

                return this.accessControlSettingsManager;
            }
        }

        [NonSerialized]
        private IAccessControlSettingsManager accessControlSettingsManager;

        protected virtual IAccessControlSettingsManager CreateAccessControlSettingsManagerImpl()
        {
            return null;
        }

        #endregion AccessControlSettings

        #region DateTimeSettings

        public IDateTimeSettingsManager DateTimeSettingsManager
        {
            get
            {
                if (this.dateTimeSettingsManager == null)
                {
                    this.dateTimeSettingsManager = this.CreateDateTimeSettingsManagerImpl();
                }

                return this.dateTimeSettingsManager;
            }
        }

        [NonSerialized]
        private IDateTimeSettingsManager dateTimeSettingsManager;

        protected virtual IDateTimeSettingsManager CreateDateTimeSettingsManagerImpl()
        {
            return null;
        }

        #endregion DateTimeSettings

        #region AccessEventManager

        public IAccessEventManager AccessEventManager
        {
            get
            {
                if (this.accessEventManager == null)
                {
                    this.accessEventManager = this.CreateAccessEventManagerImpl();
                }

                return this.accessEventManager;
            }
        }

        [NonSerialized]
        private IAccessEventManager accessEventManager;

        protected virtual IAccessEventManager CreateAccessEventManagerImpl()
        {
            return null;
        }

        #endregion AccessEventManager

        #region IO

        /// <summary>
        /// Used by the washer and by the output contact trigger; callers check
        /// Capabilities.IOControllerManagerSupported before using it.
        /// </summary>
        public IIOControllerManager IOControllerManager
        {
            get
            {
                if (this.ioControllerManager == null)
                {
                    this.ioControllerManager = this.CreateIOControllerManagerImpl();
                }

                return this.ioControllerManager;
            }
        }

        [NonSerialized]
        private IIOControllerManager ioControllerManager;

        protected virtual IIOControllerManager CreateIOControllerManagerImpl()
        {
            return null;
        }

        #endregion IO

        #region LicensePlates

        public ILicensePlatesManager LicensePlatesManager
        {
            get
            {
                if (this.licensePlatesManager == null)
                {
                    this.licensePlatesManager = this.CreateLicensePlatesManagerImpl();
                }

                return this.licensePlatesManager;
            }
        }

        [NonSerialized]
        private ILicensePlatesManager licensePlatesManager;

        protected virtual ILicensePlatesManager CreateLicensePlatesManagerImpl()
        {
            return null;
        }

        #endregion LicensePlates
        
        #region Firmware
        public virtual FirmwareFileType[] GetFirmwareFileTypes()
        {
            return null;
        }

        /// <summary>
        /// The base throws; subclasses that support firmware upload override this.
        /// </summary>
        public virtual void UpdateFirmware(string file, System.Threading.CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            throw new MethodNotImplementationException(this._conString, "UpdateFirmware()");
        }

        public bool IsFirmwareVersionCheck { get { return this.isFirmwareVersionCheck; } set { this.isFirmwareVersionCheck = value; } }

	protected bool isFirmwareVersionCheck = true;
	
        /// <summary>
        /// A missing file gives UnknownFileType. Otherwise the model check result is combined with
        /// the version check result (OK when version checking is off), and the larger enum value is
        /// returned.
        /// </summary>
        public virtual CheckFirmwareStates CheckFirmwareFile(string file)
        {
            var modelState = CheckFirmwareStates.OK;
            CheckFirmwareStates res = CheckFirmwareStates.UnknownFileType;
            if (System.IO.File.Exists(file))
            {
                var versionState = this.CheckFirmwareModel(file);
                if (this.isFirmwareVersionCheck)
                {
                    modelState = this.CheckFirmwareVersion(file);
                }
                res = versionState > modelState ? versionState : modelState;
            }
            return res;
        }

        public virtual CheckFirmwareStates CheckFirmwareModel(string file)
        {
            return CheckFirmwareStates.Unknown;
        }

        public virtual CheckFirmwareStates CheckFirmwareVersion(string file)
        {
            return CheckFirmwareStates.Unknown;
        }
        #endregion Firmware

        #region Authorization

        /// <summary>
        /// The base accepts any credentials.
        /// </summary>
        public virtual bool AuthorizationParamValidate(VideoSource.ConString conStr, bool throwException = false)
        {
            return true;
        }

        #endregion Authorization

        #region Default

        /// <summary>
        /// The base throws; subclasses that support a factory reset override this.
        /// </summary>
        public virtual void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            throw new MethodNotImplementationException(this._conString, "SetDefaultParameter()");
        }

        #endregion Default

        /// <summary>
        /// A PinOut event whose first parameter matches OutPinsCloseHotKey is handled here and
        /// returns true, even when disconnected or unsupported; a non-matching PinOut returns
        /// false. On a match, contact 0 is closed in the background for OutPinsCloseTimeout seconds
        /// (5 gives 5000 ms). Every other event type goes to the ExternalEventRaise subscribers and
        /// returns null.
        /// </summary>
        public virtual object OnExternalEventRaise(object sender, VideoSource.ExternalEventType eventType, object[] param)
        {
            if (eventType == VideoSource.ExternalEventType.PinOut)
            {
                if (this.specialParams != null && this.specialParams.OutPinsCloseHotKey == param[0].ToString())
                {
                    if (this.status != ConStatus.Connected)
                    {
                        return true;
                    }
                    try
                    {
                        var numberContact = 0;
                        if (!this.Capabilities.IOControllerManagerSupported)
                        {
                            return true;
                        }
                        Task.Factory.StartNew(async () =>
                        {
                            try
                            {
                                if (this.status != ConStatus.Connected)
                                {
                                    return;
                                }
                                var durationInMilliseconds = this.specialParams.OutPinsCloseTimeout * 1000;
                                await this.IOControllerManager.TriggerOutputAsync(true, numberContact, 0, durationInMilliseconds);
                            }
                            catch (OutputContactAlreadyProcessingException) { return; }
                            catch (Exception ex)
                            {
                                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new ExternalEventProcessingException(this._conString, ex));
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new ExternalEventProcessingException(this._conString, ex));
                    }
                    return true;
                }
                return false;
            }
            
            var tempEr = this.externalEventRaise;
            if (tempEr != null)
            {
                foreach (ExternalEventRaiseHandler subscriber in tempEr.GetInvocationList())
                {
                    try
                    {
                        subscriber.Method.Invoke(subscriber.Target, new object[] { this, eventType, param });
                    }
                    catch (ThreadAbortException)
                    {
                        // A thread abort stops delivery to the remaining subscribers.
                        break;
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new ExternalEventProcessingException(this._conString, ex));
                    }
                }
            }
            return null;
        }

        public virtual AudioVideoStreamParameters GetCapitureAudioSettings()
        {
            return new AudioVideoStreamParameters();
        }


        /// <summary>
        /// Subscribers receive this camera as sender, whatever sender was passed; a thread abort
        /// stops delivery to the rest.
        /// </summary>
        protected void OnCapitureAudioFrameRecived(object sender, object frameData)
        {
            if (this.сaptureAudioFrameRecived != null)
            {
                foreach (FrameRecivedHandler subscriber in this.сaptureAudioFrameRecived.GetInvocationList())
                {
                    try
                    {
                        subscriber.Method.Invoke(subscriber.Target, new object[] { this, frameData });
                    }
                    catch (ThreadAbortException)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new CapituredAudioFrameProcessingException(this._conString, ex));
                    }
                }
            }
        }
	
        #region DefaultConnect parameters

        /// <summary>
        /// Returns a fixed address on port 80 with fixed credentials; subclasses override it with
        /// their device's defaults.
        /// </summary>
        public virtual VideoSource.IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            ConString conString = new VideoSource.ConString();
            conString.ip = "192.168.0.99";
            conString.port = 80;
            conString.login = "admin";
            conString.password = "admin";
            VideoSource.IAMDefaultConnectOptions res = new VideoSource.DefaultConnectOptions();
            res.DefaultConString = conString;
            return res;
        }


        #endregion DefaultConnect parameters


        #region Camera over installer
        /// <summary>
        /// Fills the descriptor with a nine-column schema and returns no streams; subclasses return
        /// the actual streams.
        /// </summary>
        public virtual List<Peldatro.RecordFileStreamBase.FrameStream> GetFrameStreams(VideoSource.TimeSpanBound interval, out DataTable descriptor, bool snapshot)
        {
            descriptor = new DataTable();
            descriptor.Columns.Add("TIMETAG", typeof(DateTime));
            descriptor.Columns.Add("DESTINATION");
            descriptor.Columns.Add("FILENAME");
            descriptor.Columns.Add("FILESIZE", typeof(int));
            descriptor.Columns.Add("DEVICEIP");
            descriptor.Columns.Add("DEVICETYPE");
            descriptor.Columns.Add("MOTIONDETECTION", typeof(short));
            descriptor.Columns.Add("CLOSE_TIMETAG", typeof(DateTime));
            descriptor.Columns.Add("CHANNEL", typeof(short));

            return null;
        }
        #endregion

        #region Template
        /// <summary>
        /// Each call starts a new foreground thread with the application culture, so the load runs
        /// off the caller's thread.
        /// </summary>
        public void AsyncLoadTemplate(List<SettingsItemDescription> settings)
        {
            Thread loader = new Thread(AsyncTemplateLoader);
            loader.CurrentCulture = loader.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            loader.Start(settings);
        }

        /// <summary>
        /// Errors are published rather than thrown, so a failed load ends the thread quietly.
        /// </summary>
        public void AsyncTemplateLoader(object settings)
        {
            try
            {
                this.LoadTemplate((List<SettingsItemDescription>)settings);
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }
        #endregion

        /// <summary>
        /// Two nulls are equal and one null is unequal; otherwise cameras are equal when name,
        /// group, connection string (compared with ==) and MAC all match.
        /// </summary>
        public static bool operator == (BaseCamera cam1, BaseCamera cam2)
        {
            if (object.Equals(cam1, null) || object.Equals(cam2, null))
            {
                return object.Equals(cam1, cam2);
            }
            return cam1.DeviceName == cam2.DeviceName && cam1._deviceGroup == cam2._deviceGroup &&
                   cam1.conString == cam2.conString && ToolsClass.CompareMac(cam1._macAddress, cam2._macAddress);
        }
        
        public static bool operator != (BaseCamera cam1, BaseCamera cam2)
        {
            if (cam1 == cam2)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses the default identity hash, unchanged by the equality operator.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Delegates to the equality operator for any BaseCamera argument.
        /// </summary>
        public override bool Equals(object obj)
        {
            var cam = obj as BaseCamera;
            if (cam == null)
            {
                return false;
            }

            return cam == this;
        }

        public bool EnableGetMacByARP { get; set; }


        #region Operations

        public void OpenWithIE()
        {
            try
            {
                string arg = String.Empty;
                if (this.conString != null)
                {
                    string host = this.type == VideoSource.CamType.BSeries ? this.conString.HttpHost : this.conString.Host;
                    arg = "http://" + host + "/";
                }
                System.Diagnostics.Process.Start("IExplore.exe", arg);
            }
            catch (Exception ex)
            {
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }
        #endregion Operations

        /// <summary>
        /// Fails on empty input, and treats fewer than 1024 bytes as a text error reply. JPEG with
        /// no target size, or JPEG already at the requested size, is returned untouched. Anything
        /// else is decoded as MJPEG, scaled if asked, and saved in the requested format, BMP when
        /// none is given. Example: a 640x480 JPEG requested as PNG with no resolution is decoded at
        /// 640x480 and saved as PNG.
        /// </summary>
        protected byte[] ScaleAndFormat(byte[] imageData, System.Drawing.Imaging.ImageFormat imageFormat, VideoResolution resolution)
        {
            if (imageData == null || imageData.Length == 0)
            {
                throw new CameraResponseException(this.conString, " buffer.Length == 0");
            }

            if (imageData.Length < 1024)
            {
                // The text up to the first NUL byte becomes the error message.
                throw new CameraErrorResponseException(this.conString, Encoding.ASCII.GetString(imageData).Split('\0')[0]);
            }

            if (imageFormat == System.Drawing.Imaging.ImageFormat.Jpeg && resolution == null)
            {
                return imageData;
            }

            VideoResolution imageResolution = Peldatro.AudioVideoFormats.Video.GetResolution(Peldatro.AudioVideoFormats.StreamFormat.MJPEG, imageData);
            if (imageResolution == null)
            {
                throw new CameraResponseException(this.conString, " imageResolution == null (" + Encoding.Default.GetString(imageData).Replace('\0', ' ').Trim() + ")");
            }

            if (imageFormat == System.Drawing.Imaging.ImageFormat.Jpeg && resolution == imageResolution)
            {
                return imageData;
            }

            using (Peldatro.FFmpegWrapper.VideoDecoder57 decoder = new Peldatro.FFmpegWrapper.VideoDecoder57(Peldatro.AudioVideoFormats.StreamFormat.MJPEG, imageResolution.Width, imageResolution.Height, true))
            {
                // The scaler is set up only when a different target size is requested.
                if (resolution != null && resolution != imageResolution)
                {
                    decoder.InitSwsScale(resolution.Width, resolution.Height);
                }
                using (Bitmap image = decoder.DecodeFrame(imageData, imageData.Length, true))
                {
                    if (image != null)
                    {
                        using (var memstream = new System.IO.MemoryStream())
                        {
                            image.Save(memstream, imageFormat ?? System.Drawing.Imaging.ImageFormat.Bmp);
                            return memstream.ToArray();
                        }
                    }
                }
            }
            // Returned when the decoder produced no image.
            return null;
        }
    }
}
