/*
 * Exposes a record-log directory and a channel number as an IAMCamera by storing them in one
 * ConString, with the directory in its ip field, the channel in channel and, optionally, a port in
 * port. The constructors fill that object, and DeviceName reads it back. That ConString is the
 * only state the class keeps. Apart from conString, the DeviceName getter, GetFrameStreams and the
 * manager properties that return null, every property, event accessor and method throws
 * NotImplementedException. Code holding this object through IAMCamera must therefore stay within
 * those few members.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using VideoSource;
using TalkHandler = Peldatro.Camera.TalkHandler;
using System.Data;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;
using Peldatro.Player;
using System.IO;
using Peldatro.MotionDetection;
using Peldatro.RecordFileStreamBase;


namespace Peldatro.VirtualCameraFromRecLog
{
    /// <summary>
    /// Camera object whose identity is a record-log directory and a channel rather than a network
    /// device; nothing here opens, reads or watches the directory.
    /// </summary>
    public class VirtualCameraFromRecLog : IAMCamera
    {
        /// <summary>
        /// Holds the directory path, channel and port set by the constructors. The constructors
        /// assign its fields through this getter, so ConString is a reference type and they mutate
        /// one shared instance. Assigning null here makes DeviceName throw NullReferenceException.
        /// </summary>
        public VideoSource.ConString conString
        {
            get; set;
        }
        /// <summary>
        /// Returns the record-log directory path held in conString.ip, not a host name or address,
        /// so display code shows the path. Writing the property always throws
        /// NotImplementedException.
        /// </summary>
        public string DeviceName { get { return conString.ip; } set { throw new NotImplementedException(); } }
        /// <summary>
        /// Ignores interval and snapshot. It always yields a null list and a null descriptor rather
        /// than an empty list or table, so callers must null-check both results before iterating or
        /// reading columns.
        /// </summary>
        public List<FrameStream> GetFrameStreams(VideoSource.TimeSpanBound interval, out DataTable descriptor, bool snapshot)
        {

            // The out parameter has to be assigned on every return path. It is set to null so
            // callers can tell that no column description exists.
            descriptor = null;
            return null;
        }
        /// <summary>
        /// Copies its arguments into a fresh ConString without checking them. A null, missing or
        /// empty directory is stored as given, and channel 0 is kept as 0.
        /// </summary>
        public VirtualCameraFromRecLog(string RecLogDirectory, uint channel)
        {
            // The ConString is created before any field is written because the next lines assign
            // through the property; without it conString is null and the assignment throws
            // NullReferenceException.
            conString = new VideoSource.ConString();
           
            conString.ip = RecLogDirectory;
            conString.channel = channel;
        }
        /// <summary>
        /// this(RecLogDirectory, channel) runs first, so conString already exists when port is
        /// written. For example, ("recs", 2, 8000) gives ip "recs", channel 2 and port 8000, while
        /// the two-argument form leaves port at whatever ConString's own constructor sets.
        /// </summary>
        public VirtualCameraFromRecLog(string RecLogDirectory, uint channel, ushort port) : this(RecLogDirectory, channel)
        {
            conString.port = port;
            
        }
        /// <summary>
        /// This flag and the PTZ, washer and capability members below all throw
        /// NotImplementedException when read. Any screen that asks this object what pan, tilt,
        /// zoom, focus, brush or lamp it supports fails rather than receiving false.
        /// </summary>
        public bool IsAutoStopPTZBrush => throw new NotImplementedException();

        public bool IsHardwareTitleUsing => throw new NotImplementedException();

        public Peldatro.Camera.IPTZController PtzController { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public WasherConfiguration WasherConfiguration => throw new NotImplementedException();

        public bool isPanSupported => throw new NotImplementedException();

        public bool isTiltSupported => throw new NotImplementedException();

        public bool isZoomSupported => throw new NotImplementedException();

        public bool isFocusSupported => throw new NotImplementedException();

        public bool isAutoFocusSupported => throw new NotImplementedException();

        public bool isBrushSupported => throw new NotImplementedException();

        public bool isLampSupported => throw new NotImplementedException();

        public bool isEPTZSupported => throw new NotImplementedException();

        public bool IsUpdatePTZProtocolSupported => throw new NotImplementedException();

        public CameraSpecialParams SpecialParams { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// Both get and set throw, so even turning audio or talk off raises
        /// NotImplementedException; callers cannot use the setter to put the object in a quiet
        /// state.
        /// </summary>
        public bool IsAudioOn { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsTalkOn { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsAudioEnabled => throw new NotImplementedException();

        public bool IsTalkEnabled => throw new NotImplementedException();

        /// <summary>
        /// Throws even though the channel passed to the constructor is stored; read it from
        /// conString.channel instead.
        /// </summary>
        public uint ChannelNum { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public INetworkTimeoutAggregator NetworkTimeouts { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// CameraID and CamID both throw on get and set, so code that keys cameras by id cannot
        /// register or look up this object through them.
        /// </summary>
        public int CameraID { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Peldatro.AudioVideoFormats.VideoResolution CamResolution => throw new NotImplementedException();

        public bool UserDisconnectedFlag { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public Peldatro.Camera.IAMPTZ ptzCtrl => throw new NotImplementedException();

        /// <summary>
        /// Connection status cannot be read or written; status polling code that reaches this
        /// object gets an exception instead of a ConStatus.
        /// </summary>
        public VideoSource.ConStatus status { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public CameraNetworkSettings NetworkSettings => throw new NotImplementedException();

        public ConnectionMethods ConnectionMethod => throw new NotImplementedException();

        public StreamState VideoStreamState => throw new NotImplementedException();

        public CamType type => throw new NotImplementedException();

        public object CamID { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string ChannelName { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string DeviceGroup => throw new NotImplementedException();

        public byte[] MacAddress { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool IsMotionDetectionAlarmOnRaised => throw new NotImplementedException();

        public bool IsInputDetectionAlarmOnRaised => throw new NotImplementedException();

        public DateTime LastMotionDetectionAlarmTime => throw new NotImplementedException();

        public DateTime LastInputDetectionAlarmTime => throw new NotImplementedException();

        /// <summary>
        /// NeedReconnect throws on read, so reconnect loops that poll it will fault on this object
        /// rather than skip it.
        /// </summary>
        public bool NeedReconnect { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool NeedReboot => throw new NotImplementedException();

        public bool isCameraMoving { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public TimeSpan RebootInterval => throw new NotImplementedException();

        public TimeSpan ConnectInterval => throw new NotImplementedException();

        /// <summary>
        /// Protocol throws on get and set; code choosing a transport by reading it must not be
        /// given this object.
        /// </summary>
        public NET_PROTOCOL_TYPE Protocol { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool IsCamModelEmpty => throw new NotImplementedException();

        public int FPS => throw new NotImplementedException();

        public int MaxFPS => throw new NotImplementedException();

        public bool IsMaxResolution => throw new NotImplementedException();

        public string CameraTitle => throw new NotImplementedException();

        public bool IsSensorSupport => throw new NotImplementedException();

        public bool IsOutputSensorSupported => throw new NotImplementedException();

        public bool IsMotionDetectorSupport => throw new NotImplementedException();

        public CameraNote Note => throw new NotImplementedException();

        public StreamInfo StreamInfo => throw new NotImplementedException();

        public UserSecurityLevelType SecurityLevel => throw new NotImplementedException();

        public FirmwareVersion FirmwareVersion => throw new NotImplementedException();

        public string FirmwareVersionRaw { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public FirmwareVersion WebServerVersion => throw new NotImplementedException();

        public FirmwareVersion ActivexVersion => throw new NotImplementedException();

        public bool EnableGetMacByARP { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool IsZenrorelEnabled => throw new NotImplementedException();

        public IEnumerable<MotionDetectorState> AvailableStates => throw new NotImplementedException();

        /// <summary>
        /// Profiles and the profile search and key properties below throw on both accessors, so
        /// profile selection logic cannot run against this object.
        /// </summary>
        public DeviceProfiles Profiles { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public ProfileInfoSearchParams PreferredProfileSearchParams { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DisplayOnMultyScreenProfileKey { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public string DisplayOnFullScreenProfileKey { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool IsAudioSupported => throw new NotImplementedException();

        public bool IsOutAudioSupported => throw new NotImplementedException();

        public bool IsIntercom => throw new NotImplementedException();

        /// <summary>
        /// Marked virtual, so a derived class may override it; the base implementation always
        /// throws NotImplementedException.
        /// </summary>
        public virtual IIntercom Intercom => throw new NotImplementedException();

        public bool IsAutoRebootAfterDefaultReset => throw new NotImplementedException();

        public bool IsDefaultNetworkSettingsSupported => throw new NotImplementedException();

        /// <summary>
        /// Every event in this block throws from its add and remove accessors, so the failure
        /// happens at the += or -= statement itself, not later when an event would fire. No event
        /// is ever raised by this class.
        /// </summary>
        public event FrameRecivedHandler FrameRecived { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event PostprocessImageHandler PostprocessImage { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event VideoSource.StatusChanged CamStatusChanged { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event AudioFilter.AudioDetectorSignalGetHandler AudioDetectorPacketReceived { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event MotionDetectorPacketReceivedHandler MotionDetectorPacketReceived { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event PirDetectorPacketReceivedHandler PirDetectorPacketReceived { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event AlarmStatusChangedHandler MotionDetectorAlarm { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event AlarmStatusChangedHandler PirDetectorAlarm { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event AlarmStatusChangedHandler InputAlarm { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event AlarmStatusChangedHandler AudioDetectorAlarm { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event FileUploadFinishedHandler FileUploadFinished { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event TemplateLoadingFinishedHandler TemplateLoadingFinished { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event TemplateLoadingInProgressHandler TemplateLoadingInProgress { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event TourStartedHandler TourStartedHandlers { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event TourStopedHandler TourStopedHandlers { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event PlayerTypeChangedHandler PlayerTypeChanged { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event FileUploadInProgressHandler FileUploadInProgress { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event GetFrameStreamsInProgressHandler GetFrameStreamsInProgress { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event ExternalEventRaiseHandler ExternalEventRaise { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event FrameRecivedHandler CapitureAudioFrameRecived { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event StreamStateChangedHandler StreamStateChanged { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event AsyncCallExceptionHandler AsyncCallException { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        public event CameraSettingsChangedHandler CameraSettingsChanged { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }
        /// <summary>
        /// Same rule as the delegate-typed events above: subscribing or unsubscribing a generic
        /// EventHandler throws at once.
        /// </summary>
        public event EventHandler<OutputContactStateChangedEventArgs> OutputContactStateChanged { add => throw new NotImplementedException(); remove => throw new NotImplementedException(); }

        /// <summary>
        /// The configuration getters and setters from here down throw NotImplementedException
        /// instead of returning defaults or empty option objects.
        /// </summary>
        public IAMImageOptions GetImageOptions()
        {
            throw new NotImplementedException();
        }

        public void SetImageOptions(IAMImageOptions opt)
        {
            throw new NotImplementedException();
        }

        public IAMNetworkOptions GetNetworkConfig()
        {
            throw new NotImplementedException();
        }

        public void SetNetworkConfig(IAMNetworkOptions opt)
        {
            throw new NotImplementedException();
        }

        public List<UserOptions> GetUserConfig()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Methods declared to return HHERR_CODE throw rather than returning an error code, so
        /// callers that check only the returned code must also catch NotImplementedException.
        /// </summary>
        public HHERR_CODE SetUserConfig(List<UserOptions> opt)
        {
            throw new NotImplementedException();
        }

        public IAMSysOptions GetSysConfig()
        {
            throw new NotImplementedException();
        }

        public void SetSysConfig(IAMSysOptions opt)
        {
            throw new NotImplementedException();
        }

        public IAMVideoOptions GetVideoConfig()
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws for any settings object, including null.
        /// </summary>
        public void ConfigureVideo(object settings)
        {
            throw new NotImplementedException();
        }

        public bool TryGetForm(SettingsCategory category, out ISettingsChangedNotifier form)
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE SetOSDConfig(IAMTextOverlay opt)
        {
            throw new NotImplementedException();
        }

        public IAMTextOverlay GetOSDConfig()
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE ConfigureSensor(IntPtr parent)
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE SetDateTime(DateTime dt)
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
        {
            throw new NotImplementedException();
        }

        public List<SettingsItemDescription> GetTemplate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Tour control throws before inPresetOpt or number are read, so empty or null preset
        /// arrays make no difference.
        /// </summary>
        public void StartTour(DataRow[] inPresetOpt, int number)
        {
            throw new NotImplementedException();
        }

        public void StopTour()
        {
            throw new NotImplementedException();
        }

        public void BreakTour()
        {
            throw new NotImplementedException();
        }


        public void StartWasherAndBrush()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// TourStarted and UserPTZLastTimeAction throw, so tour state cannot be queried even after
        /// a failed StartTour.
        /// </summary>
        public int TourStarted => throw new NotImplementedException();

        public DateTime UserPTZLastTimeAction { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public PTZProtocolConfig GetPTZProtocolConfig()
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE SetPTZProtocolConfig(PTZProtocolConfig data)
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE UploadPTZProtocol(string path)
        {
            throw new NotImplementedException();
        }

        public DataSet PresetConfig { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public PTZAction ActionOnPTZEvent { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public bool Lamp { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Brush { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }


        public IOutputContactProgram[] OutputContactProgramList => throw new NotImplementedException();

        /// <summary>
        /// The default closureDurationMs of -1 has no effect because the body throws on every call.
        /// </summary>
        public void CloseOutputContact(int numberContact, int closureDurationMs = -1)
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE SetOutputPinState(bool close, int numberContact)
        {
            throw new NotImplementedException();
        }

        public int GetUploadProgress(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws for every channel value; the constructors are the only way shown to obtain an
        /// object for another channel of the same directory.
        /// </summary>
        public IAMCamera GetCopyForChannel(uint channel)
        {
            throw new NotImplementedException();
        }

        public void RefreshAvailableProfiles()
        {
            throw new NotImplementedException();
        }

        public bool FindAndSetCurrentProfile(ProfileInfoSearchParams parameters, bool matchAllParameters)
        {
            throw new NotImplementedException();
        }

        public VideoProfileInfo FindProfileByParameters(ProfileInfoSearchParams parameters, bool matchAllParameters)
        {
            throw new NotImplementedException();
        }

        public IAMCamera GetCopyForProfile(int profile)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws NotImplementedException whether throwException is true or false, so the flag
        /// cannot be used to get a false result instead.
        /// </summary>
        public bool IsAccessibleCamera(bool throwException)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Neither Connect overload opens or checks the directory; both throw, even when given a
        /// ConString.
        /// </summary>
        public HHERR_CODE Connect(ConString conString)
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE Connect()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disconnect throws as well, so connect and disconnect sequences fail at their first step
        /// on this object.
        /// </summary>
        public HHERR_CODE Disconnect()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Stream start, stop, reconnect and reboot methods from here down all throw, whatever
        /// timeouts or intervals are passed.
        /// </summary>
        public HHERR_CODE GetVideoStream()
        {
            throw new NotImplementedException();
        }

        public void CloseVideoStream()
        {
            throw new NotImplementedException();
        }

        public HHERR_CODE FillCamInfo()
        {
            throw new NotImplementedException();
        }

        public void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool needBase = false, bool waitForAvialability = true)
        {
            throw new NotImplementedException();
        }

        public void ReconnectCam(int delay)
        {
            throw new NotImplementedException();
        }

        public void ReconnectVideoStream(TimeSpan timeout)
        {
            throw new NotImplementedException();
        }

        public void GetVideoStreamWithConnect(TimeSpan timeout)
        {
            throw new NotImplementedException();
        }

        public void ConnectWithAdditionalFunction(ConnectAdditionalFunction functions, TimeSpan timeout)
        {
            throw new NotImplementedException();
        }

        public IAMImageOptions SetDefaultImageSet()
        {
            throw new NotImplementedException();
        }

        public int StartAudio()
        {
            throw new NotImplementedException();
        }

        public int StopAudio()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The optional factory defaulting to null is never inspected because the body throws
        /// first.
        /// </summary>
        public int StartOutAudio(TalkHandler.IFrameProviderFactory frameProviderFactory = null)
        {
            throw new NotImplementedException();
        }

        public int StopOutAudio()
        {
            throw new NotImplementedException();
        }

        public TalkHandler.ITalkHandler GetTalkHandler()
        {
            throw new NotImplementedException();
        }

        public bool IsNeedCloseVideoStream()
        {
            throw new NotImplementedException();
        }

        public AudioVideoStreamParameters GetCapitureAudioSettings()
        {
            throw new NotImplementedException();
        }

        public MotionDetectorConfig GetMotionDetectorConfig()
        {
            throw new NotImplementedException();
        }

        public void SetMotionDetectorConfig(MotionDetectorConfig config)
        {
            throw new NotImplementedException();
        }

        public List<MotionDetectorConfig> GetMotionDetectorConfigList()
        {
            throw new NotImplementedException();
        }

        public void SetMotionDetectorConfigList(List<MotionDetectorConfig> config)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before touching the stream, so the MemoryStream position and contents stay as the
        /// caller left them.
        /// </summary>
        public void ReadCameraTypeParameters(MemoryStream stream)
        {
            throw new NotImplementedException();
        }

        public void WriteCameraTypeParameters(MemoryStream stream)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws without reading camInfo, so restoring this object from a stored row is not
        /// possible through this method.
        /// </summary>
        public void RestoreFromRepository(DataRow camInfo)
        {
            throw new NotImplementedException();
        }

        public System.Drawing.Bitmap GetPicture()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Both accessors throw, so picture capture cannot be switched on or queried.
        /// </summary>
        public bool IsPictureCapturingOn
        {
            get => throw new NotImplementedException(); set => throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before writing either ref argument, so allowRule and restrictedChar keep the
        /// caller's values.
        /// </summary>
        public bool CheckTitle(string title, ref string allowRule, ref string restrictedChar)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Unlike most members, the manager properties return null instead of throwing. A caller
        /// that checks each manager for null before use can treat this object as having none of
        /// them.
        /// </summary>
        public IMaintenanceManager Maintenance => null;

        public INetworkManager Network => null;

        public ISipOptionsManager SipOptionsManager => null;

        public ICloudSettingsManager CloudSettingsManager => null;

        public IAccessControlSettingsManager AccessControlSettingsManager => null;

        public IDateTimeSettingsManager DateTimeSettingsManager => null;
        public IAccessEventManager AccessEventManager => null;
        public IIOControllerManager IOControllerManager => null;

        public ILicensePlatesManager LicensePlatesManager => null;

        /// <summary>
        /// Firmware listing, update and check methods throw NotImplementedException; the
        /// cancelSource passed to UpdateFirmware is never used.
        /// </summary>
        public FirmwareFileType[] GetFirmwareFileTypes()
        {
            throw new NotImplementedException();
        }

        public void UpdateFirmware(string file, System.Threading.CancellationTokenSource cancelSource, bool checkFirmware = true)
        {
            throw new NotImplementedException();
        }

        public bool IsFirmwareVersionCheck { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// Throws regardless of throwException, so validation code must catch the exception itself.
        /// </summary>
        public bool AuthorizationParamValidate(VideoSource.ConString conStr, bool throwException = false)
        {
            throw new NotImplementedException();
        }

        public CheckFirmwareStates CheckFirmwareFile(string file)
        {
            throw new NotImplementedException();
        }

        public CheckFirmwareStates CheckFirmwareModel(string file)
        {
            throw new NotImplementedException();
        }

        public CheckFirmwareStates CheckFirmwareVersion(string file)
        {
            throw new NotImplementedException();
        }

        public VideoSource.IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            throw new NotImplementedException();
        }

        public void SetDefaultParameter(bool saveNetworkSettings, bool waitForAvialability = true)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws for every eventType and parameter array, including null.
        /// </summary>
        public object OnExternalEventRaise(object sender, ExternalEventType eventType, object[] param)
        {
            throw new NotImplementedException();
        }

        public UserSecurityLevelType GetUserSecurityLevel()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Neither a player nor a recorder can be obtained here; both methods throw rather than
        /// returning null.
        /// </summary>
        public IAMPlayer GetVideoPlayer()
        {
            throw new NotImplementedException();
        }

        public IAMRecorder GetRecorder()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws on read, so code waiting for a reconnect cannot obtain the event object to wait
        /// on.
        /// </summary>
        public System.Threading.ManualResetEventSlim AwaitReconnectEvent => throw new NotImplementedException();

        public void OpenWithIE()
        {
            throw new NotImplementedException();
        }

        public AudioFilter.AudioDetectorSettings AudioDetectorSettings { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsAudioDetectorEnable { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        /// <summary>
        /// Not an async method, so NotImplementedException is thrown at the call itself rather than
        /// stored in a returned Task. An await expression never sees a faulted task; the caller's
        /// try block must enclose the call.
        /// </summary>
        public Task<byte[]> GetImageAsync(System.Drawing.Imaging.ImageFormat imageFormat, VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default)
        {
            throw new NotImplementedException();
        }

       

        /// <summary>
        /// Always throws, so a using block around this object raises NotImplementedException when
        /// it ends. If the body already threw, that exception is replaced by this one.
        /// </summary>
        public void Dispose()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clone throws, so copying this object through ICloneable is not possible; construct a new
        /// instance instead.
        /// </summary>
        public object Clone()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// CamModel throws on get and set, and MarketingModel on get.
        /// </summary>
        public string CamModel { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string MarketingModel => throw new NotImplementedException();

        public void SaveWasherOptions()
        {
            throw new NotImplementedException();
        }

        public void DellWasherOptions()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before any of the seven timing values are read, so their ranges are never checked
        /// here.
        /// </summary>
        public void CreateNewWasherOptions(int NumP, int WasherDelay, int WasherDuration, int WasherQuanto, int WasherInterval, int BrushDelay, int BrushDuration)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Capabilities, Alarms and AudioSettings throw on read, unlike the manager properties
        /// above that return null, so a null check alone does not protect callers here.
        /// </summary>
        public ICapabilities Capabilities => throw new NotImplementedException();

        public IDeviceAlarms Alarms => throw new NotImplementedException();

        public IAudioSettingsManager AudioSettings => throw new NotImplementedException();
    
       

       
    }
}
