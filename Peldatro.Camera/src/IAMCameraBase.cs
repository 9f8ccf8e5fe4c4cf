/*
 * Declares what a device offers to its callers: identity and connection data, connect, disconnect
 * and reboot control, video, audio and snapshot access, alarm and motion-detector settings, PTZ
 * and tours, device settings and firmware, and the events a device raises. It extends IDisposable,
 * so whoever holds an instance is responsible for releasing it. Many members come as Get/Set or
 * Start/Stop pairs. Several connection calls return an HHERR_CODE value. GetFormForCamController
 * relies on status and TryGetForm from this contract.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Устройство (камера, домофон, регистратор), как его видят программы и плагины
    /// </summary>
    public interface IAMCameraBase : IDisposable
    {
        /// <summary>
        /// This property is settable. The same ConString type is also passed explicitly to Connect
        /// and AuthorizationParamValidate.
        /// </summary>
        ConString conString { get; set; }
        string DeviceName { get; set; }
        string CamModel { get; set; }
        string MarketingModel { get; }
        bool IsCamModelEmpty { get; }
        CamType type { get; }
        /// <summary>
        /// CamID is typed as object and CameraID as int. They are separate members, so code that
        /// compares cameras has to choose one of them explicitly.
        /// </summary>
        object CamID { get; set; }
        int CameraID { get; set; }
        uint ChannelNum { get; set; }
        string ChannelName { get; set; }
        string CameraTitle { get; }
        byte[] MacAddress { get; set; }
        NET_PROTOCOL_TYPE Protocol { get; set; }
        ConnectionMethods ConnectionMethod { get; }
        INetworkTimeoutAggregator NetworkTimeouts { get; set; }
        CameraNetworkSettings NetworkSettings { get; }
        CameraSpecialParams SpecialParams { get; set; }
        CameraNote Note { get; }
        FirmwareVersion FirmwareVersion { get; }
        UserSecurityLevelType SecurityLevel { get; }
        ICapabilities Capabilities { get; }
        IDeviceAlarms Alarms { get; }

        #region Состояние подключения
        /// <summary>
        /// Has a setter as well as a getter. GetFormForCamController reads it to pick its wait
        /// message and to decide when to request a settings form.
        /// </summary>
        ConStatus status { get; set; }
        StreamState VideoStreamState { get; }
        bool UserDisconnectedFlag { get; set; }
        bool NeedReconnect { get; set; }
        bool NeedReboot { get; }
        TimeSpan RebootInterval { get; }
        TimeSpan ConnectInterval { get; }
        /// <summary>
        /// A ManualResetEventSlim stays signalled until it is reset, so a single Set releases every
        /// thread waiting on it.
        /// </summary>
        ManualResetEventSlim AwaitReconnectEvent { get; }
        /// <summary>
        /// throwException defaults to false, as it does in AuthorizationParamValidate, and both
        /// methods return bool.
        /// </summary>
        bool IsAccessibleCamera(bool throwException = false);
        /// <summary>
        /// One overload takes a ConString argument and the other takes none. Both return an
        /// HHERR_CODE, as Disconnect and FillCamInfo do.
        /// </summary>
        HHERR_CODE Connect(ConString conString);
        HHERR_CODE Connect();
        HHERR_CODE Disconnect();
        void ConnectWithAdditionalFunction(ConnectAdditionalFunction functions, TimeSpan timeout);
        HHERR_CODE FillCamInfo();
        IAMTextOverlay GetOSDConfig();
        HHERR_CODE SetOSDConfig(IAMTextOverlay opt);
        /// <summary>
        /// Both intervals are passed explicitly here, while RebootInterval and ConnectInterval
        /// expose TimeSpan values of the same names. sendRequestToDevice and waitForAvialability
        /// both default to true.
        /// </summary>
        void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true);
        /// <summary>
        /// The delay here is an int, unlike the TimeSpan timeouts taken by ReconnectVideoStream and
        /// GetVideoStreamWithConnect.
        /// </summary>
        void ReconnectCam(int delay);
        bool AuthorizationParamValidate(ConString conStr, bool throwException = false);
        IAMDefaultConnectOptions GetDefaultConnectOptions();
        void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true);
        UserSecurityLevelType GetUserSecurityLevel();
        #endregion

        #region Видео и звук
        Peldatro.AudioVideoFormats.VideoResolution CamResolution { get; }
        bool IsMaxResolution { get; }
        StreamInfo StreamInfo { get; }
        DeviceProfiles Profiles { get; set; }
        string DisplayOnMultyScreenProfileKey { get; set; }
        string DisplayOnFullScreenProfileKey { get; set; }
        void RefreshAvailableProfiles();
        HHERR_CODE GetVideoStream();
        void CloseVideoStream();
        void ReconnectVideoStream(TimeSpan timeout);
        void GetVideoStreamWithConnect(TimeSpan timeout);
        bool IsNeedCloseVideoStream();
        /// <summary>
        /// Returns the derived IAMCamera type rather than IAMCameraBase. The channel is given as a
        /// uint, matching ChannelNum.
        /// </summary>
        IAMCamera GetCopyForChannel(uint channel);
        bool IsPictureCapturingOn { get; set; }
        /// <summary>
        /// Every parameter is optional: imageFormat and resolution default to null, timeout to -1
        /// and the token to none. The image comes back as a byte array.
        /// </summary>
        Task<byte[]> GetImageAsync(System.Drawing.Imaging.ImageFormat imageFormat = null, Peldatro.AudioVideoFormats.VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default);
        Peldatro.Player.IAMPlayer GetVideoPlayer();
        IAMRecorder GetRecorder();
        /// <summary>
        /// The streams come back as a list, with a descriptor DataTable returned through the out
        /// parameter. snapshot has no default and must always be passed.
        /// </summary>
        List<Peldatro.RecordFileStreamBase.FrameStream> GetFrameStreams(TimeSpanBound interval, out DataTable descriptor, bool snapshot);
        bool IsAudioSupported { get; }
        bool IsOutAudioSupported { get; }
        bool IsAudioEnabled { get; }
        bool IsTalkEnabled { get; }
        bool IsAudioOn { get; set; }
        bool IsTalkOn { get; set; }
        int StartAudio();
        int StopAudio();
        /// <summary>
        /// frameProviderFactory defaults to null. All four audio start and stop methods return int.
        /// </summary>
        int StartOutAudio(Peldatro.Camera.TalkHandler.IFrameProviderFactory frameProviderFactory = null);
        int StopOutAudio();
        #endregion

        #region Тревоги
        bool IsSensorSupport { get; }
        bool IsOutputSensorSupported { get; }
        bool IsMotionDetectorSupport { get; }
        /// <summary>
        /// AvailableStates is read-only. Detector configs can be read and written either one at a
        /// time or as a whole list.
        /// </summary>
        IEnumerable<MotionDetection.MotionDetectorState> AvailableStates { get; }
        MotionDetection.MotionDetectorConfig GetMotionDetectorConfig();
        void SetMotionDetectorConfig(MotionDetection.MotionDetectorConfig config);
        List<MotionDetection.MotionDetectorConfig> GetMotionDetectorConfigList();
        void SetMotionDetectorConfigList(List<MotionDetection.MotionDetectorConfig> configList);
        AudioFilter.AudioDetectorSettings AudioDetectorSettings { get; set; }
        bool IsAudioDetectorEnable { get; set; }
        IOutputContactProgram[] OutputContactProgramList { get; }
        #endregion

        #region PTZ
        /// <summary>
        /// ptzCtrl is a read-only IAMPTZ, while PtzController is a settable IPTZController. They
        /// are two separate members.
        /// </summary>
        IAMPTZ ptzCtrl { get; }
        IPTZController PtzController { get; set; }
        bool isTiltSupported { get; }
        bool isZoomSupported { get; }
        bool isFocusSupported { get; }
        bool isAutoFocusSupported { get; }
        bool isBrushSupported { get; }
        bool isLampSupported { get; }
        bool isEPTZSupported { get; }
        bool IsAutoStopPTZBrush { get; }
        bool isCameraMoving { get; set; }
        bool Lamp { get; set; }
        bool Brush { get; set; }
        /// <summary>
        /// Preset data travels in ADO.NET types: PresetConfig is a DataSet and StartTour takes a
        /// DataRow array. TourStarted is read as an int.
        /// </summary>
        DataSet PresetConfig { get; set; }
        PTZAction ActionOnPTZEvent { get; set; }
        DateTime UserPTZLastTimeAction { get; set; }
        int TourStarted { get; }
        void StartTour(DataRow[] inPresetOpt, int number);
        void StopTour();
        WasherConfiguration WasherConfiguration { get; }
        void StartWasherAndBrush();
        void DellWasherOptions();
        #endregion

        #region Настройки
        IAMImageOptions GetImageOptions();
        void SetImageOptions(IAMImageOptions opt);
        IAMImageOptions SetDefaultImageSet();
        IAMNetworkOptions GetNetworkConfig();
        void SetNetworkConfig(IAMNetworkOptions opt);
        List<UserOptions> GetUserConfig();
        HHERR_CODE SetUserConfig(List<UserOptions> opt);
        IAMSysOptions GetSysConfig();
        void SetSysConfig(IAMSysOptions opt);
        IAMVideoOptions GetVideoConfig();
        /// <summary>
        /// Returns a bool and hands the form back through the out parameter.
        /// GetFormForCamController calls it through a SynchronizationContext and stops polling on
        /// true or on an exception.
        /// </summary>
        bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form);
        void WriteCameraTypeParameters(MemoryStream stream);
        void RestoreFromRepository(DataRow camInfo);
        bool IsZenrorelEnabled { get; }
        bool IsIntercom { get; }
        IIntercom Intercom { get; }
        bool IsDefaultNetworkSettingsSupported { get; }
        INetworkManager Network { get; }
        ICloudSettingsManager CloudSettingsManager { get; }
        IIOControllerManager IOControllerManager { get; }
        FirmwareFileType[] GetFirmwareFileTypes();
        /// <summary>
        /// The firmware is named by a file path. cancelSource defaults to null and checkFirmware to
        /// true.
        /// </summary>
        void UpdateFirmware(string file, CancellationTokenSource cancelSource = null, bool checkFirmware = true);
        void OpenWithIE();
        #endregion

        #region События
        event FrameRecivedHandler FrameRecived;
        event FrameRecivedHandler CapitureAudioFrameRecived;
        event VideoSource.StatusChanged CamStatusChanged;
        event StreamStateChangedHandler StreamStateChanged;
        event AsyncCallExceptionHandler AsyncCallException;
        event CameraSettingsChangedHandler CameraSettingsChanged;
        /// <summary>
        /// MotionDetectorAlarm, InputAlarm and AudioDetectorAlarm share AlarmStatusChangedHandler,
        /// so one handler method can be attached to all three.
        /// </summary>
        event AlarmStatusChangedHandler MotionDetectorAlarm;
        event AlarmStatusChangedHandler InputAlarm;
        event AlarmStatusChangedHandler AudioDetectorAlarm;
        event FileUploadFinishedHandler FileUploadFinished;
        event FileUploadInProgressHandler FileUploadInProgress;
        event GetFrameStreamsInProgressHandler GetFrameStreamsInProgress;
        /// <summary>
        /// Tour start and tour stop are raised as separate events, each with its own handler type.
        /// </summary>
        event TourStartedHandler TourStartedHandlers;
        event TourStopedHandler TourStopedHandlers;
        #endregion
    }
}
