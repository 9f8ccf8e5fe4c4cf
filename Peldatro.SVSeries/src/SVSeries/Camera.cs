/*
 * Controls one SV-series network camera over its admin and operator CGI paths. It reads and writes
 * system, network, video profile, image, audio, date/time, user and motion settings, and streams
 * media through an RTSPSource. Connect checks access, then runs FillCamInfo (security level,
 * system info, support functions, OSD and network), starts the alarm listeners and calls the base
 * connect, in that order. Disconnect tears down audio, the stream source and the alarms. Device
 * data is cached lazily in NonSerialized fields that are rebuilt after deserialization, and a
 * single SVSettingsContainer backs the settings forms. Device failures are wrapped in camera
 * exceptions that carry the connection string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.Serialization;
using System.Net;
using Peldatro.AlarmListeners;
using System.Text.RegularExpressions;
using System.Timers;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Camera;
using Peldatro.Player;
using Peldatro.AlarmListeners.SVSeries;
using Peldatro.AudioVideoFormats;
using System.Drawing.Imaging;
using System.Threading;
using System.Runtime.Serialization.Formatters.Binary;
using Peldatro.Camera.Settings;
using Peldatro.CameraStream;
using Peldatro.Core;
using Peldatro.Camera.TalkHandler;
using array = System.Array;
using log4net;
using System.Collections;
using System.Text;
using Peldatro.Log4net.Extensions;
using Peldatro.MotionDetection;
using Peldatro.Net;
using Peldatro.WebSourceView;
using Microsoft.Extensions.Logging;
using Peldatro.NetworkDeviceInfo;
using System.Drawing;
using System.Net.Http;
using System.Web;
using System.Reflection;
using System.Globalization;
using System.Net.Sockets;
using VideoSource;
using Exception = System.Exception;
using Thread = System.Threading.Thread;

namespace Peldatro.SVSeries
{
    /// <summary>
    /// Serialization is custom: GetObjectData and the SerializationInfo constructor copy, by
    /// reflection, every instance field not marked NonSerialized. A new field is therefore
    /// serialized unless it is marked. Caches, locks, timers and live connections are all marked,
    /// so they start fresh.
    /// </summary>
    [Serializable]
    public class Camera : BaseCamera, ISerializable
    {
        /// <summary>
        /// Hides the base constant; AvaliableKeys uses it to produce the profile keys "0", "1" and
        /// "2".
        /// </summary>
        new protected const int ProfileCount = 3;
        /// <summary>
        /// Used as the RTSP source's RTCP send interval, and for UDP transport also as its
        /// GetParameterSendInterval.
        /// </summary>
        protected const int RTCPSendInterval = 5000;

        /// <summary>
        /// The admin path serves system, network, date/time, user and maintenance actions; the
        /// operator path serves video, image, audio, event, VCA and PTZ actions.
        /// </summary>
        protected const string AdminCGI = "/cgi-bin/admin/admin.cgi";
        protected const string OperatorCGI = "/cgi-bin/operator/operator.cgi";
        protected const string ViewerCGI = "/cgi-bin/viewer/viewer.cgi";
        [NonSerialized]
        protected SupportFunctions camSupportFunctions;
        /// <summary>
        /// Built on first use from whatever model and firmware are known at that moment.
        /// FillCamInfo overwrites it after reading system info, so later capability checks use the
        /// values the device reports.
        /// </summary>
        public SupportFunctions CamSupportFunctions => camSupportFunctions ?? (camSupportFunctions = SupportFunctions.Distribute(_camModel, SVFirmwareVersion));
        public override bool IsAudioSupported => CamSupportFunctions.IsAudioSupported;
        public override bool IsOutAudioSupported => CamSupportFunctions.IsOutAudioSupported;
        public override bool IsSensorSupport => CamSupportFunctions.IsInputSensorSupported;
        public override bool IsOutputSensorSupported => CamSupportFunctions.IsOutputSensorSupported;
        public override bool isPanSupported => CamSupportFunctions.IsPanSupported;
        public override bool isTiltSupported => CamSupportFunctions.IsTiltSupported;
        public override bool isZoomSupported => CamSupportFunctions.IsZoomSupported;
        public override bool isFocusSupported => CamSupportFunctions.IsFocusSupported;
        public override bool isAutoFocusSupported => CamSupportFunctions.IsAutoFocusSupported;
        public override bool isBrushSupported => CamSupportFunctions.IsBrushSupported;
        public override bool isLampSupported => CamSupportFunctions.IsLampSupported;
        public bool isPTZSupported => CamSupportFunctions.IsPTZSupported;
        public override bool isEPTZSupported => CamSupportFunctions.IsEPTZSupported;
        /// <summary>
        /// Reported as supported for every model; CreateAlarmListeners relies on this when it adds
        /// the motion listener.
        /// </summary>
        public override bool IsMotionDetectorSupport => true;

        /// <summary>
        /// Every VCA-based detector needs model support for VCA and an active licence, both checked
        /// by VcaAvailable, which asks the device only once. Human and people-counting detectors
        /// also need their own model support. Any failure while building the object is wrapped in
        /// CameraParamsReceptionException.
        /// </summary>
        protected override Capabilities GetCapabilities()
        {
            try
            {
                Capabilities result = new Capabilities
                {
                    Alarms =
                    {
                        MotionDetectorSupported = true,
                        InputSupported = CamSupportFunctions.IsInputSensorSupported,


                        AdvancedMotionDetectorSupported = VcaAvailable(),
                        RegionEntranceDetectorSupported = VcaAvailable(),
                        RegionExitDetectorSupported = VcaAvailable(),
                        TamperDetectorSupported = VcaAvailable(),
                        LineCrossingDetectorSupported = VcaAvailable(),
                        LoiteringDetectorSupported = VcaAvailable(),
                        HumanDetectorSupported = CamSupportFunctions.IsHumanDetectorSupported && VcaAvailable(),
                        PeopleCountingInDetectorSupported = CamSupportFunctions.IsPeopleCountingSupported && VcaAvailable(),
                        PeopleCountingOutDetectorSupported = CamSupportFunctions.IsPeopleCountingSupported && VcaAvailable(),
                        PeopleCountingSumDetectorSupported = CamSupportFunctions.IsPeopleCountingSupported && VcaAvailable(),
                        PeopleCountingCapacityDetectorSupported = CamSupportFunctions.IsPeopleCountingSupported && VcaAvailable(),

                    },
                    Maintenance =
                    {
                        ExportSettingsSupported = true,
                        ImportSettingsSupported = true,

                    },
                    MediaReceivingProtocols =
                    {
                        RtspTcpSupported = true,
                        RtspUdpSupported = true,
                        RtspMulticastSupported = true,

                    },
                    IOControllerManagerSupported = CamSupportFunctions.IsOutputSensorSupported,
                };
                return result;

            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "GetCapabilities", ex);
            }
        }

        [NonSerialized]
        private TimeoutDefinitions timeoutDefinitions;
        /// <summary>
        /// Built once from SVFirmwareVersion on first access and kept afterwards, even if the
        /// firmware version changes; UpdateFirmware reads FirmwareUpdateReadyTimeout from it.
        /// </summary>
        public TimeoutDefinitions TimeoutDefinitions
        {
            get
            {
                if (timeoutDefinitions == null)
                {
                    timeoutDefinitions = TimeoutDefinitions.Distribute(SVFirmwareVersion);
                }

                return timeoutDefinitions;
            }
        }
        /// <summary>
        /// Guards creating, starting, stopping and disposing alarmListener across
        /// CreateAlarmListeners and the motion and input connect and disconnect methods.
        /// </summary>
        [NonSerialized]
        private readonly object lockAlarmListener = new object();
        /// <summary>
        /// Serializes StartAudio, StopAudio, StartOutAudio and StopOutAudio. StartOutAudio calls
        /// StopOutAudio and StartAudio while holding it, which works because Monitor locks are
        /// re-entrant.
        /// </summary>
        [NonSerialized]
        protected readonly object audioLockObject = new object();
        [NonSerialized]
        private ILog _log;
        /// <summary>
        /// Created lazily because _log is NonSerialized and is null after deserialization.
        /// </summary>
        protected ILog log => _log ?? (_log = LogManager.GetLogger(GetType()));
        /// <summary>
        /// One combined listener that holds an SV-series AlarmListener for each supported alarm
        /// type; it is null before CreateAlarmListeners and again after AlarmDisconnect.
        /// </summary>
        [NonSerialized]
        private CombinedAlarmListener alarmListener;

        /// <summary>
        /// Progress ticker for UpdateFirmware; created there and disposed in its finally block or
        /// in Dispose.
        /// </summary>
        [NonSerialized]
        private System.Timers.Timer fileUploadProgressTimer;
        /// <summary>
        /// True while the firmware file is being uploaded; fileUploadProgressTimer_Elapsed holds
        /// progress at 80 percent while it is set.
        /// </summary>
        [NonSerialized]
        private bool updateInProgress;
        /// <summary>
        /// Set at the end of Dispose so a second call returns at once; unlike most state fields it
        /// is not NonSerialized.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Set by Reboot, and by Connect while rebooting, so that the next Connect reports
        /// Reconnect instead of Connecting; Connect clears it again.
        /// </summary>
        [NonSerialized]
        protected bool isReconnecting;

        /// <summary>
        /// The device's audio switch as last read from the audio settings; RegulateAudioOnState
        /// sets it to true when it switches audio on.
        /// </summary>
        [NonSerialized]
        protected bool isAudioEnabledOnDevice;

        /// <summary>
        /// Created by StartOutAudio through GetTalkHandler and released by StopOutAudio or Dispose.
        /// </summary>
        [NonSerialized]
        protected ITalkHandler talkHandler;

        public override bool IsTalkEnabled
        {
            get
            {
                return isTalkEnabled;
            }
        }

        public override bool IsAudioEnabled
        {
            get
            {
                return isAudioEnabled;
            }
        }

        /// <summary>
        /// The stored version cast to the SV type; it stays null until a version is set, because
        /// the setter accepts only SVFirmwareVersion values.
        /// </summary>
        public SVFirmwareVersion SVFirmwareVersion
        {
            get
            {
                return (SVFirmwareVersion)_FirmwareVersion;
            }
        }

        public override FirmwareVersion FirmwareVersion
        {
            get
            {
                return this._FirmwareVersion;
            }

            // Values that are not SVFirmwareVersion, null included, are ignored, so this property
            // can replace the version but never clear it.
            set
            {
                if (value is SVFirmwareVersion)
                {
                    _FirmwareVersion = (SVFirmwareVersion)value;
                }
            }
        }

        /// <summary>
        /// The settings cache handed out as a form by TryGetForm; Init(this) re-initializes it
        /// whenever profiles or system info are reloaded.
        /// </summary>
        [NonSerialized]
        private SVSettingsContainer currentSettings = new SVSettingsContainer();

        [NonSerialized]
        protected StreamInfo streamInfo;

        /// <summary>
        /// The live RTSP source; non-null means a stream is open, which GetVideoStream uses to
        /// return early. Only CameraSourceDelete and Dispose clear it.
        /// </summary>
        [NonSerialized]
        private RTSPSource cameraSource;

        public override StreamInfo StreamInfo
        {
            get
            {
                // Built lazily through UpdateStreamInfo. On failure the error is published rather
                // than thrown, and the current value, possibly null, is returned.
                try
                {
                    if (streamInfo == null)
                    {
                        UpdateStreamInfo();
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
                return streamInfo;
            }
        }

        /// <summary>
        /// Loaded lazily by the Profiles getter and dropped by Disconnect and Dispose, so the next
        /// access reads them from the device again.
        /// </summary>
        protected DeviceProfiles profiles;

        protected override IEnumerable<string> AvaliableKeys
        {
            get
            {
                return Enumerable.Range(0, Camera.ProfileCount).Select(i => i.ToString());
            }
        }

        public override DeviceProfiles Profiles
        {
            get
            {
                if (profiles == null)
                {
                    profiles = GetAvaliableProfiles();
                }

                return profiles;
            }
            set
            {
                // Keeps the profiles' connection string in step with the camera's.
                profiles = value;
                if (profiles != null)
                {
                    profiles.ConString = _conString;
                }

            }
        }

        /// <summary>
        /// Camera-type data written with BinaryFormatter by WriteCameraTypeParameters: text
        /// overlay, alarm delays, transport protocol and network timeouts.
        /// </summary>
        protected CameraTypeSpecificParameters specificParams;
        public override string CameraTitle
        {
            get
            {
                // Falls back to the base title when there is no overlay title; UpdateParams fills
                // an empty overlay title with the device name.
                if (specificParams == null || specificParams.textOverlay == null || string.IsNullOrEmpty(specificParams.textOverlay.Title))
                {
                    return base.CameraTitle;
                }
                else
                {
                    return specificParams.textOverlay.Title;
                }
            }
        }

        public override ConString conString
        {
            get
            {
                return this._conString;
            }
            set
            {
                // Returns early when the new value == the current one. Otherwise the old value
                // goes to OldConString and the new one is pushed into streamInfo, networkSettings
                // (ports set to 0 when null) and profiles.
                if (_conString == value)
                    return;


                OldConString = _conString;
                _conString = value;
                if (streamInfo != null)
                {
                    streamInfo.ConString = _conString;
                }
                if (networkSettings != null)
                {
                    if (_conString == null)
                    {
                        networkSettings.conString = null;
                        networkSettings.WebPort = 0;
                        networkSettings.Port = 0;
                    }
                    else
                    {
                        networkSettings.conString = _conString;
                        networkSettings.WebPort = _conString.HttpPort;
                        networkSettings.Port = _conString.port;
                    }
                }
                if (profiles != null)
                {
                    profiles.ConString = _conString;
                }
            }
        }

        public override IAMPTZ ptzCtrl
        {
            get
            {
                // getPtzCtrl returns null for models without PTZ, so for them this check and the
                // call repeat on every access.
                if (_ptzCtrl == null)
                {
                    _ptzCtrl = getPtzCtrl();
                }
                return _ptzCtrl;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Runs only once. The base is disposed first. Then the progress timer is released,
            // save handlers are detached, the RTSP source is stopped and disposed with its errors
            // ignored, the talk handler is disposed, and the cached PTZ, profiles and parameters
            // are dropped.
            if (disposed)
                return;
            base.Dispose(disposing);
            if (!disposed)
            {
                if (fileUploadProgressTimer != null)
                {
                    fileUploadProgressTimer.Stop();
                    fileUploadProgressTimer.Dispose();
                    fileUploadProgressTimer = null;
                }

                if (currentSettings != null)
                {
                    currentSettings.SaveSettingsNeeded -= SaveSettingsNeeded;
                    if (currentSettings.ImageSettings != null)
                    {
                        currentSettings.ImageSettings.SaveSettingsNeeded -= SaveSettingsNeeded;
                    }
                }
                if (cameraSource != null)
                {
                    try
                    {
                        cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;
                        cameraSource.NewFrame -= NewFrameReceived;
                        cameraSource.SignalToStop();
                        cameraSource.Dispose();
                    }
                    catch
                    {

                    }
                    finally
                    {
                        cameraSource = null;
                    }
                }
                if (talkHandler != null)
                {
                    talkHandler.AsyncError -= TalkHandler_AsyncError;
                    talkHandler.RawFrameReceived -= TalkHandler_RawFrameReceived;
                    talkHandler.Dispose();
                    talkHandler = null;
                }
                _ptzCtrl = null;
                profiles = null;
                specificParams = null;
                disposed = true;
            }
        }


        /// <summary>
        /// Sets the camera type for both the camera and its network settings, and a 30-second
        /// reboot interval. A null or empty camModel leaves the model unset. The other constructors
        /// chain here first.
        /// </summary>
        public Camera(string camModel = null)
        {
            _type = VideoSource.CamType.Peldatro_SV_SERIES;
            networkSettings.CameraSeries = VideoSource.CamType.Peldatro_SV_SERIES;
            if (!string.IsNullOrEmpty(camModel))
            {
                _camModel = camModel;
                networkSettings.CameraModel = camModel;
            }
            _rebootInterval = new TimeSpan(0, 0, 30);
            specificParams = new CameraTypeSpecificParameters();
        }
        public Camera(DeviceInfo deviceInfo)
            : this((string)null)
        {
            // The discovered web port becomes the connection port, while the data port goes only
            // to networkSettings.Port. Missing credentials become empty strings.
            _conString = new ConString()
            {
                ip = deviceInfo.IPAddress,
                port = (ushort)deviceInfo.WebPort,
                channel = deviceInfo.Channel,
                login = deviceInfo.Login ?? "",
                password = deviceInfo.Password ?? ""
            };
            channelNum = 1;
            DeviceName = deviceInfo.Name;
            _macAddress = deviceInfo.MacAddress;
            // The MAC address also serves as the camera ID.
            _CamID = _macAddress;
            _camModel = deviceInfo.Model;
            // Firmware is parsed only when the discovery reply contained a version string;
            // otherwise FirmwareVersion stays unset.
            if (!string.IsNullOrEmpty(deviceInfo.FirmwareVersion))
            {
                FirmwareVersion = new SVFirmwareVersion(deviceInfo.FirmwareVersion);
            }
            networkSettings.CameraModel = _camModel;
            networkSettings.CameraName = DeviceName;
            networkSettings.MACAddress = _macAddress;
            networkSettings.conString = _conString;
            networkSettings.Port = (ushort)(deviceInfo.DataPort);
            networkSettings.WebPort = (ushort)(deviceInfo.WebPort);
            networkSettings.Mask = deviceInfo.Mask;
            networkSettings.Gateway = deviceInfo.Gateway;
            networkSettings.DNS = deviceInfo.DNS;
        }
        /// <summary>
        /// Used by Clone: CopyTo deep-copies the settings onto the newly built instance.
        /// </summary>
        protected Camera(Camera value)
            : this((string)null)
        {
            CopyTo(value, this);
        }
        /// <summary>
        /// Chaining to this(null) runs the field initializers and the default constructor first, so
        /// NonSerialized locks and the settings container exist. Every field that GetObjectData
        /// wrote is then restored by name, using the same reflection filter.
        /// </summary>
        public Camera(SerializationInfo info, StreamingContext context)
            : this((string)null)
        {
            foreach (FieldInfo i in info.ObjectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!i.IsNotSerialized)
                {
                    i.SetValue(this, info.GetValue(i.Name, i.FieldType));
                }
            }
        }

        public static bool IsSVSeriesModel(string model)
        {
            return SupportFunctions.SVSeriesModels.Contains(model);
        }

        /// <summary>
        /// Builds read-only description items. Video settings give the resolution, frame rate and
        /// codec of the current profile. A transport protocol gives "RTSP (...)" with the
        /// NET_PROTOCOL_ prefix removed, so a value named NET_PROTOCOL_X becomes "RTSP (X)". System
        /// options give firmware, model and, if the name changed, the name. Other types give an
        /// empty list, and null gives null.
        /// </summary>
        protected override List<SettingsItemDescription> GetDescriptionsForSettingsObject(object settingsObject)
        {
            if (settingsObject == null)
                return null;

            List<SettingsItemDescription> template = new List<SettingsItemDescription>();
            SettingsItemDescription item = null;
            if (settingsObject is SVSeriesVideoSettings)
            {
                SVSeriesVideoSettings videoSettings = (SVSeriesVideoSettings)settingsObject;
                if (videoSettings.Profiles.Current != null)
                {
                    item = new SettingsItemDescription("Video.", "Resolution", SettingsItemTypes.Str);
                    item.defstrval = videoSettings.Profiles.Current.Resolution.Representation;
                    template.Add(item);
                    item = new SettingsItemDescription("Video.", "FrameRate", SettingsItemTypes.Str);
                    item.defstrval = videoSettings.Profiles.Current.FrameRate.ToString();
                    template.Add(item);
                }
                item = new SettingsItemDescription("Video.", "VideoFormat", SettingsItemTypes.Str);
                item.defstrval = videoSettings.Profiles.Current.VideoFormat.ToString();
                template.Add(item);
            }
            else if (settingsObject is VideoSource.NET_PROTOCOL_TYPE)
            {
                string tmpstr = ((VideoSource.NET_PROTOCOL_TYPE)settingsObject).ToString();
                item = new SettingsItemDescription("Video.", "Transport", SettingsItemTypes.Str);
                item.defstrval = "RTSP (" + tmpstr.Replace("NET_PROTOCOL_", "") + ")";
                template.Add(item);
            }
            else if (settingsObject is SysOptions)
            {
                var net1 = (SysOptions)settingsObject;
                item = new SettingsItemDescription("System.", "Firmware", SettingsItemTypes.Str);
                item.defstrval = net1.SysVer;
                template.Add(item);
                item = new SettingsItemDescription("System.", "CamModel", SettingsItemTypes.Str);
                item.defstrval = net1.SysModel;
                template.Add(item);
                if (net1.SysNameChanged)
                {
                    item = new SettingsItemDescription("ConnectConfig", "Name", SettingsItemTypes.Str);
                    item.defstrval = net1.SysName;
                    template.Add(item);
                }
            }
            return template;
        }

        /// <summary>
        /// Security level is read first so that later checks know the user's rights. System info
        /// comes next, because it sets model and firmware. Support functions are then rebuilt from
        /// those values, followed by OSD and network info. VCA availability is re-read on every
        /// call and set to false if the query fails. Other failures become
        /// CameraParamsReceptionException.
        /// </summary>
        public override HHERR_CODE FillCamInfo()
        {
            try
            {
                securityLevel = GetUserSecurityLevel();
                UpdateParams(GetSysConfig());
                // Rebuilt here because the lazily cached instance may have been created before the
                // real model and firmware were known.
                camSupportFunctions = SupportFunctions.Distribute(_camModel, SVFirmwareVersion);
                UpdateParams(GetOSDConfig());
                UpdateParams(GetNetworkConfig());
                networkSettings.CameraSeries = _type;
                networkSettings.networkFilled = true;
                networkSettings.infoFilled = true;
                try
                {
                    vcaAvailable = CamSupportFunctions.IsVcaSupported && GetVcaLicenseStatus();
                }
                catch
                {
                    vcaAvailable = false;
                }

                return base.FillCamInfo();
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "FillCamInfo", ex);
            }
        }

        /// <summary>
        /// Applies a settings object that was just read or written to the camera's own state,
        /// choosing the branch by runtime type; any other type is ignored.
        /// </summary>
        protected virtual void UpdateParams(object value)
        {
            if (value is SysOptions)
            {
                SysOptions sysOptions = (SysOptions)value;
                if (!string.IsNullOrEmpty(sysOptions.SysVer))
                {
                    FirmwareVersion = new SVFirmwareVersion(sysOptions.SysVer);
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(LogMessages.Log_DeviceFirmwareVersion, conString.ip, MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---", FirmwareVersion);
                    }
                }
                if (!string.IsNullOrEmpty(sysOptions.SysModel))
                {
                    _camModel = sysOptions.SysModel;
                }

                channelNum = 1;
                if (!string.IsNullOrEmpty(sysOptions.SysName))
                {
                    DeviceName = sysOptions.SysName;
                }
                // Throws ArgumentInvalidException when the model is empty or the firmware did not
                // parse, so system info without a valid version fails here.
                UpdateCamModelFromMarketingModel(CamModel, SVFirmwareVersion);
                // The settings cache depends on model and firmware, so it is re-initialized after
                // they change.
                currentSettings.Init(this);
                networkSettings.CameraModel = _camModel;
                networkSettings.CameraName = DeviceName;
                return;
            }

            if (value is NetworkOptions)
            {
                NetworkOptions net = (NetworkOptions)value;
                _macAddress = net.MAC;
                // When GetNetworkConfig finds that the device's IP differs from the connection
                // address, it sets the method to Other, and the connection string then keeps its
                // own address and ports.
                if (_connectionMethod != ConnectionMethods.Other)
                {
                    _conString.ip = net.IP;
                    // A web port of 0 or a missing data port leaves the current value unchanged.
                    if (net.WebPort != 0)
                    {
                        _conString.HttpPort = (ushort)net.WebPort;
                    }
                    if (net.DataPort != null)
                    {
                        _conString.port = (ushort)net.DataPort.Value;
                    }
                }
                networkSettings.MACAddress = net.MAC;
                // A clone is stored so that later edits to _conString do not change
                // networkSettings.
                networkSettings.conString = (ConString)_conString.Clone();
                networkSettings.WebPort = _conString.HttpPort;
                networkSettings.Port = _conString.port;
                networkSettings.Mask = net.Subnet;
                networkSettings.Gateway = net.Gateway;
                networkSettings.DNS = net.DNS;
                networkSettings.MulticastIP = net.MulticastIP;
                networkSettings.MulticastPort = (ushort)net.MulticastPort;
                networkSettings.DDNSEnabled = net.DDNSOn;
                networkSettings.DDNSProvider = net.DDNSProvider;
                networkSettings.DDNSServerPort = (ushort)net.DDNSServerPort;
                networkSettings.DDNSDomain = net.DDNSDomainName;
                networkSettings.DDNSRegName = net.DDNSRegname;
                networkSettings.DDNSPassword = net.DDNSPass;
                return;
            }
            if (value is TextOverlay)
            {
                specificParams.textOverlay = (TextOverlay)value;
                if (string.IsNullOrEmpty(specificParams.textOverlay.Title))
                {
                    specificParams.textOverlay.Title = this.deviceName;
                }
                return;
            }
            if (value is SVSeriesAudioSettings)
            {
                // The state is read from currentSettings.AudioSettings, which GetAudioSettings
                // fills; the object passed in only selects this branch. If audio is off on the
                // device, local listening and talk are stopped.
                isAudioEnabledOnDevice = currentSettings.AudioSettings.AudioOn.Value;
                if (!isAudioEnabledOnDevice)
                {
                    if (isAudioEnabled)
                    {
                        StopAudio();
                    }
                    if (isTalkEnabled)
                    {
                        StopOutAudio();
                    }
                }
                return;
            }
        }

        public override object Clone()
        {
            return new Camera(this);
        }

        /// <summary>
        /// Writes every instance field of the runtime type that is not NonSerialized under its
        /// field name; the SerializationInfo constructor reads them back with the same filter.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(GetType());
            foreach (FieldInfo i in info.ObjectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!i.IsNotSerialized)
                {
                    info.AddValue(i.Name, i.GetValue(this));
                }
            }
        }

        /// <summary>
        /// Copies connection, identity and configuration fields from source to target. Mutable
        /// objects are cloned (parameters, firmware, connection string, network settings, timeouts,
        /// output programs, profiles) so the two cameras share no state. Both arguments must be
        /// non-null.
        /// </summary>
        protected static void CopyTo(Camera source, Camera target)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            target._connectionMethod = source._connectionMethod;
            if (source.SpecialParams != null)
            {
                target.SpecialParams = (CameraSpecialParams)source.SpecialParams.Clone();
            }
            if (source.specificParams != null)
            {
                target.specificParams = (CameraTypeSpecificParameters)source.specificParams.Clone();
            }
            if (source.FirmwareVersion != null)
            {
                target.FirmwareVersion = (SVFirmwareVersion)source.FirmwareVersion.Clone();
            }
            target.channelName = source.channelName;

            target.ProgramMotionDetectionDelayList = source.ProgramMotionDetectionDelayList.ToList();
            target.ProgramInputDetectionDelay = source.ProgramInputDetectionDelay;
            target.ProgramAudioDetectionDelay = source.ProgramAudioDetectionDelay;

            target.outputContactProgramList = source.outputContactProgramList.DeepClone();
            target._conString = (ConString)source._conString.Clone();
            target.networkSettings = (CameraNetworkSettings)source.networkSettings.Clone();
            target.networkTimeouts = (VideoSource.INetworkTimeoutAggregator)source.networkTimeouts.Clone();
            target._type = source._type;
            target.cameraID = source.cameraID;
            try
            {
                target._CamID = source._CamID;
            }
            catch { }
            target.deviceName = source.deviceName;
            target._deviceGroup = source._deviceGroup;
            target._macAddress = source._macAddress;
            target.channelNum = source.channelNum;
            target._rebootInterval = source._rebootInterval;
            target._protocol = source._protocol;
            target._camModel = source._camModel;
            if (source.profiles != null)
            {
                // Assigning through the Profiles setter also points the cloned profiles at the
                // target's connection string.
                target.Profiles = (DeviceProfiles)source.profiles.Clone();
            }
        }

        /// <summary>
        /// Requires software version, model and device name in the reply. If any is missing, a
        /// single exception names all missing ones, and the outer catch then wraps it again under
        /// "GetSysConfig".
        /// </summary>
        public override VideoSource.IAMSysOptions GetSysConfig()
        {
            VideoSource.SysOptions sysOptions = new VideoSource.SysOptions();
            try
            {
                var dic = HttpSource.GetCameraResponse(AdminCGI + "?action=get.system.information&format=inf", _conString, NetworkTimeouts).BodyLines;
                List<string> missingParams = new List<string>();
                string key = "system_software_version";
                if (dic.Contains(key))
                {
                    sysOptions.SysVer = dic[key].ToString();
                }
                else
                    missingParams.Add("software_version");
                key = "model";
                if (dic.Contains(key))
                {
                    sysOptions.SysModel = dic[key].ToString();
                }
                else
                    missingParams.Add("model");
                key = "system_misc_devicename";
                if (dic.Contains(key))
                {
                    // Turns the name back into bytes with the default code page and decodes them
                    // as UTF-8, so UTF-8 bytes that were read as default-code-page characters
                    // become the intended text again.
                    sysOptions.SysName = Encoding.UTF8.GetString(Encoding.Default.GetBytes(dic[key].ToString()));
                }
                else
                    missingParams.Add("devicename");
                if (missingParams.Count > 0)
                    throw new CameraParamsReceptionException(_conString, string.Join(",", missingParams), "");

                return sysOptions;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetSysConfig", ex);
            }
        }

        public override void SetSysConfig(VideoSource.IAMSysOptions value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Requires Administrator rights. Only the device name is sent, URL-encoded. The
            // options are then applied locally and announced, and if a reboot was flagged while
            // connected, the camera disconnects and waits for the device.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            try
            {
                VideoSource.SysOptions opt = (VideoSource.SysOptions)value;
                HttpSource.GetCameraResponse(
                    AdminCGI + "?action=set.system.information" +
                    string.Format("&system_misc_devicename={0}", HttpUtility.UrlEncode(opt.SysName)),
                   _conString, NetworkTimeouts);

                UpdateParams(opt.Clone());
                SendCameraSettingsChanged(opt);
                if (status == ConStatus.Connected || status == ConStatus.Reconnect)
                {
                    if (_needReboot)
                    {
                        DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                        _needReboot = false;
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetSysConfig", ex);
            }
        }

        public override VideoSource.IAMTextOverlay GetOSDConfig()
        {
            // Returns a copy so callers cannot change the cached overlay directly.
            return (VideoSource.TextOverlay)specificParams.textOverlay.Clone();
        }

        public override HHERR_CODE SetOSDConfig(VideoSource.IAMTextOverlay value)
        {
            // Updates only the cached overlay in specificParams; no request goes to the device
            // here, and the change is saved when WriteCameraTypeParameters serializes
            // specificParams.
            VideoSource.TextOverlay textOverlay = specificParams.textOverlay;
            textOverlay.IsVisibleBitrate = value.IsVisibleBitrate;
            textOverlay.IsVisibleDate = value.IsVisibleDate;
            textOverlay.IsVisibleTime = value.IsVisibleTime;
            textOverlay.IsVisibleTitle = value.IsVisibleTitle;
            textOverlay.IsVisibleWeek = value.IsVisibleWeek;
            textOverlay.Title = value.Title;
            textOverlay.Color = value.Color;
            return HHERR_CODE.HHERR_NOERROR;
        }

        protected DeviceProfiles GetAvaliableProfiles()
        {
            // Image settings are read first because they set the TV system that each profile's
            // TVFormat takes below.
            GetImageSettings();
            var profiles = new DeviceProfiles(conString, preferredProfileSearchParams);
            try
            {
                Hashtable resultHash = HttpSource.GetCameraResponse(
                    OperatorCGI + "?action=get.video.general&format=inf", _conString, NetworkTimeouts).BodyLines;

                var srcResult = HttpSource.GetCameraResponse(
                    OperatorCGI + "?action=get.video.resolutions&format=inf", _conString, NetworkTimeouts)
                    .BodyLines;
                var srcResult1 = HttpSource.GetCameraResponse(
                    OperatorCGI + "?action=get.video.bitrates&format=inf", _conString, NetworkTimeouts)
                    .BodyLines;
                // Hashtable.Add throws on a key that is already present, so the general,
                // resolution and bitrate replies must not share keys; such a failure ends as
                // CameraParamsReceptionException.
                foreach (DictionaryEntry i in srcResult)
                {
                    resultHash.Add(i.Key, i.Value);
                }
                foreach (DictionaryEntry i in srcResult1)
                {
                    resultHash.Add(i.Key, i.Value);
                }

                VideoConfigStandard vcs = VideoConfigStandard.Distribute(CamModel, SVFirmwareVersion);
                // One SVSeriesProfile is built per profile the model's VideoConfigStandard
                // declares; AvailableResolutions and GopMax are indexed by profile number, so they
                // need at least ProfilesCount entries.
                for (int i = 0; i < vcs.ProfilesCount; i++)
                {
                    var vp = new SVSeriesProfile(i, conString.ToString());
                    if (vcs.AvailableResolutions != null)
                        vp.AvailableResolutions = new List<VideoResolution>(vcs.AvailableResolutions[i]);

                    vp.CreateProfile(resultHash);
                    vp.AvailableStreamFormats = vcs.AvailableCodecs;
                    vp.AvailableQFactorValues = vcs.AvailableQFactorValues;
                    vp.TVFormat = ((SVSeriesVideoSettings)currentSettings.VideoSettings).TVSystem;
                    vp.FrameIntervalMax = vcs.GopMax[i];
                    profiles.Add(vp);
                }

                // The resolution combination rules are built only once per DeviceProfiles object.
                if (profiles.SettingsRange == null)
                {

                    profiles.SettingsRange = new ResolutionCombinations(CamModel, FirmwareVersion, vcs, profiles);
                }
                profiles.UpdateAvailableResolutions();
                profiles.UpdateMaxFrameRates();
                return profiles;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetAvaliableProfiles", ex);
            }
        }

        public override void RefreshAvailableProfiles()
        {
            // Reloads only profiles that are already loaded, so it never causes the first load.
            if (profiles != null)
            {
                this.profiles = GetAvaliableProfiles();
            }
        }

        /// <summary>
        /// Appends a query parameter for every difference between the editing profiles and the
        /// device profiles, and returns whether a codec changed. With checkCodecChange, enable
        /// flags and codec changes are appended first. If any codec changed it returns true at
        /// once, leaving the other fields for a second call with checkCodecChange false. Disabled
        /// editing profiles add only their enable flag.
        /// </summary>
        private bool GetProfilesRequestStr(StringBuilder request, bool checkCodecChange = true)
        {
            bool hasCodecChanged = false;
            if (checkCodecChange)
            {
                for (int i = 0; i < Profiles.Count; i++)
                {
                    if (Profiles[i].IsEnable != Profiles.EditingProfiles[i].IsEnable)
                    {
                        // Example: disabling profile 1 appends "&media_profile_enabled_1=0".
                        request.Append(string.Format("&media_profile_enabled_{0}={1}", i, (Profiles.EditingProfiles[i].IsEnable ? "1" : "0")));
                    }
                    if (Profiles.EditingProfiles[i].IsEnable && Profiles.EditingProfiles[i].VideoFormat != Profiles[i].VideoFormat)
                    {
                        string tmpStr = SVSeriesProfile.CodecToString(Profiles.EditingProfiles[i].VideoFormat);
                        // Codecs that CodecToString cannot express are skipped and do not count as
                        // a change.
                        if (tmpStr != null)
                        {
                            request.Append(string.Format("&media_profile_codec_{0}={1}", i, tmpStr));
                            hasCodecChanged = true;
                        }
                    }
                }
                if (hasCodecChanged)
                {
                    return hasCodecChanged;
                }
            }
            for (int i = 0; i < Profiles.Count; i++)
            {
                if (Profiles.EditingProfiles[i].IsEnable)
                {
                    SVSeriesProfile cachedProfile = ((SVSeriesProfile)Profiles.EditingProfiles[i]);
                    SVSeriesProfile deviceProfile = ((SVSeriesProfile)Profiles[i]);
                    if (cachedProfile.Resolution != deviceProfile.Resolution)
                    {
                        request.Append(string.Format("&media_profile_resolution_width_{0}={1}", i, cachedProfile.Resolution.Width));
                        request.Append(string.Format("&media_profile_resolution_height_{0}={1}", i, cachedProfile.Resolution.Height));
                    }
                    if (cachedProfile.FrameRate != deviceProfile.FrameRate)
                    {
                        request.Append(string.Format("&media_profile_framerate_{0}={1}", i, cachedProfile.FrameRate));
                    }
                    if (cachedProfile.RateControl != deviceProfile.RateControl)
                    {
                        // CBR is sent as 0 and any other rate control mode as 1.
                        request.Append(string.Format("&media_profile_ratecontrol_mode_{0}={1}", i, cachedProfile.RateControl == VideoSource.RateControl.CBR ? "0" : "1"));
                    }
                    if (cachedProfile.Bitrate != deviceProfile.Bitrate)
                    {
                        request.Append(string.Format("&media_profile_ratecontrol_targetbitrate_{0}={1}", i, cachedProfile.Bitrate));
                    }
                    if (cachedProfile.VideoKeyFrameInterval != deviceProfile.VideoKeyFrameInterval)
                    {
                        request.Append(string.Format("&media_profile_gop_{0}={1}", i, cachedProfile.VideoKeyFrameInterval));
                    }
                    if (cachedProfile.MjpegQFactor != deviceProfile.MjpegQFactor)
                    {
                        request.Append(string.Format("&media_profile_ratecontrol_quality_{0}={1}", i, cachedProfile.MjpegQFactor));
                    }
                }
            }

            return hasCodecChanged;
        }

        public override void ConfigureVideo(object settings)
        {
            // Requires Administrator rights. The steps run in a fixed order: date/time, audio,
            // video, then AcceptChanges on the container. A date/time failure becomes
            // ConfigureDateTimeException, and if any step throws, AcceptChanges is skipped.
            // Objects that are not SVSettingsContainer are ignored.
            CheckSecurityLevel(en => en == UserSecurityLevelType.Administrator);

            SVSettingsContainer svSettings = settings as SVSettingsContainer;
            if (svSettings != null)
            {
                try
                {
                    SendDateTimeSettingsToDevice(svSettings.DateTimeSettings);
                }
                catch (Exception ex)
                {
                    throw new ConfigureDateTimeException(conString, ex);
                }
                if (IsAudioSupported)
                {
                    SetAudioOptions(svSettings.AudioSettings);
                    // On firmware platform 51 the video request waits 2 seconds after the audio
                    // request.
                    if (this.SVFirmwareVersion.Platform == 51)
                        Thread.Sleep(2000);
                }
                SetVideoSettings(svSettings.VideoSettings);

                svSettings.AcceptChanges();

            }
        }
        public override VideoSource.IAMVideoOptions GetVideoConfig()
        {
            // Profiles are always read from the device again. The current profile, or the first
            // one, is mapped into VideoOptions; null is returned when there are no profiles.
            var profiles = GetAvaliableProfiles();
            var profile = profiles.Current ?? profiles.FirstOrDefault();
            if (profile != null)
            {
                VideoSource.VideoOptions options = new VideoSource.VideoOptions();
                options.ResolutionWidth = profile.Resolution.Width;
                options.ResolutionHeight = profile.Resolution.Height;
                options.ResolutionRepresentation = profile.Resolution.Representation;
                // A comma-joined list of the resolution representations this profile offers.
                options.PossibleResolution = string.Join(",", profile.AvailableResolutions.Select(r => r.Representation));
                options.KeyInterval = (uint)profile.VideoKeyFrameInterval;
                options.Bitrate = (uint)profile.Bitrate;
                options.Quality = profile.MjpegQFactor;
                options.FrameRate = profile.FrameRate;

                return options;
            }
            return null;
        }
        public BaseVideoSettings GetVideoSettings()
        {
            try
            {
                // Reading Profiles loads them on first access, and RefreshAvailableProfiles then
                // reads them again, so the cache below is initialized from fresh device data.
                if (Profiles != null)
                {
                    RefreshAvailableProfiles();
                }
                currentSettings.Init(this);
                return currentSettings.VideoSettings;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetVideoSettings", ex);
            }
        }

        public override HHERR_CODE SetVideoConfig(VideoSource.IAMVideoOptions opt)
        {
            if (opt != null && Profiles.Current != null)
            {
                // Edits the editing copy of the current profile. Only fields that differ from the
                // device profile are sent, and codec and enable state are not compared here.
                var profile = Profiles.EditingProfiles.FirstOrDefault(profile1 => profile1.Index == Profiles.Current.Index);
                if (profile == null)
                    return HHERR_CODE.HHNET_COM_ERROR;
                profile.Resolution.Width = opt.ResolutionWidth;
                profile.Resolution.Height = opt.ResolutionHeight;
                profile.VideoKeyFrameInterval = (int)opt.KeyInterval;
                profile.Bitrate = (int)opt.Bitrate;
                profile.MjpegQFactor = opt.Quality;
                profile.FrameRate = opt.FrameRate;
                StringBuilder sb = new StringBuilder();
                GetProfilesRequestStr(sb, false);
                // No difference means no request, and the result is still HHERR_NOERROR;
                // HHNET_COM_ERROR comes only from missing options or a missing profile.
                if (sb.Length > 0)
                {
                    sb.Insert(0, OperatorCGI + "?action=set.video.general");
                    try
                    {
                        HttpSource.GetCameraResponse(sb.ToString(), _conString, NetworkTimeouts);
                        Profiles.AcceptChanges();
                    }
                    catch (ThreadAbortException) { throw; }
                    catch (Exception ex)
                    {
                        throw new CameraParamsSetException(_conString, "SetVideoConfig", ex);
                    }
                }

                return HHERR_CODE.HHERR_NOERROR;
            }
            return HHERR_CODE.HHNET_COM_ERROR;

        }

        private void SetVideoSettings(BaseVideoSettings svSettings)
        {
            SVSeriesVideoSettings videoSettings = (SVSeriesVideoSettings)svSettings;

            var sb = new StringBuilder();

            // A codec change is sent alone first, and NeedReconnect is set before every request
            // that goes out.
            bool needReboot = GetProfilesRequestStr(sb);
            if (needReboot)
            {
                sb.Insert(0, OperatorCGI + "?action=set.video.general");
                NeedReconnect = true;
                try
                {
                    HttpSource.GetCameraResponse(sb.ToString(), _conString, NetworkTimeouts);
                }
                catch (ThreadAbortException) { throw; }
                catch (Exception ex)
                {
                    throw new CameraParamsSetException(_conString, "SetVideoSettings", ex);
                }
                sb.Clear();

                // Rebuilt without the codec pass, so the second request carries only resolution,
                // frame rate, rate control, bitrate, GOP and quality differences.
                GetProfilesRequestStr(sb, false);
                // Polls the device for up to one minute after the codec change; if it stays
                // silent, TimeoutException ends the method before the second request.
                bool rebootResult = WaitForDeviceToRespondToCgiRequest(TimeSpan.FromMinutes(1), AdminCGI + "?action=get.camera.setting&format=inf");
                if (!rebootResult)
                {
                    throw new TimeoutException();
                }
            }
            if (sb.Length > 0)
            {
                sb.Insert(0, OperatorCGI + "?action=set.video.general");
                NeedReconnect = true;
                try
                {
                    HttpSource.GetCameraResponse(sb.ToString(), _conString, NetworkTimeouts);
                    // Profile changes are accepted only after the request carrying the non-codec
                    // differences succeeds.
                    Profiles.AcceptChanges();
                }
                catch (ThreadAbortException) { throw; }
                catch (Exception ex)
                {
                    throw new CameraParamsSetException(_conString, "SetVideoSettings", ex);
                }
            }

        }

        public override VideoSource.IAMImageOptions GetImageOptions()
        {
            SVSeriesImageSettings settings = (SVSeriesImageSettings)GetImageSettings();
            // Reads fresh image settings from the device; the second ImageOptions argument is
            // always 0.
            return new VideoSource.ImageOptions((byte)settings.Brightness.Value, 0, (byte)settings.ColorLevel.Value, (byte)settings.Contrast.Value);
        }

        public BaseImageSettings GetImageSettings()
        {
            try
            {
                CameraResponse response = HttpSource.GetCameraResponse(OperatorCGI + "?action=get.camera.setting&format=inf", _conString, NetworkTimeouts);
                currentSettings.ImageSettings.ParseDeviceResponse(response.BodyLines);
                string key = "imaging_settings_powerlinefreq";
                // Besides image settings, sets the TV system: a powerline frequency value of "1"
                // means NTSC and any other value PAL. Without the key, the TV system is left
                // unchanged.
                if (response.BodyLines.ContainsKey(key))
                {
                    ((SVSeriesVideoSettings)currentSettings.VideoSettings).TVSystem = response.BodyLines[key].ToString() == "1" ? TVSystem.NTSC : TVSystem.PAL;
                }
                return currentSettings.ImageSettings;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetImageOptions", ex);
            }
        }

        protected override void SaveImageSettings(object settings)
        {
            SetImageSettings((BaseImageSettings)settings);
        }


        public override void SetImageOptions(VideoSource.IAMImageOptions opt)
        {
            try
            {
                // Sends brightness, saturation and contrast, converted by
                // SVSeriesImageSettings.Scale, in one request; the cached image settings are not
                // updated.
                StringBuilder sb = new StringBuilder();
                sb.Append(OperatorCGI + "?action=set.camera.setting");
                sb.Append("&imaging_settings_brightness=" + SVSeriesImageSettings.Scale(opt.Brightness).ToString());
                sb.Append("&imaging_settings_colorsaturation=" + SVSeriesImageSettings.Scale(opt.Saturation).ToString());
                sb.Append("&imaging_settings_contrast=" + SVSeriesImageSettings.Scale(opt.Contrast).ToString());

                HttpSource.GetCameraResponse(sb.ToString(), _conString, NetworkTimeouts);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetImageOptions", ex);
            }
        }

        private void SetImageSettings(BaseImageSettings settings)
        {
            // The request contains only what GetRequestString returns; a null settings object or
            // an empty string sends nothing.
            StringBuilder sb = settings?.GetRequestString();
            if (sb != null && sb.Length > 0)
            {
                try
                {
                    sb.Insert(0, OperatorCGI + "?action=set.camera.setting");

                    HttpSource.GetCameraResponse(sb.ToString(), _conString, NetworkTimeouts);
                }
                catch (ThreadAbortException) { throw; }
                catch (Exception ex)
                {
                    throw new CameraParamsSetException(_conString, "SetImageOptions", ex);
                }
            }
        }

        public override VideoSource.IAMImageOptions SetDefaultImageSet()
        {
            try
            {
                // The cache is reset to defaults and sent to the device, and the reset values are
                // returned with the second argument set to 0, as in GetImageOptions.
                currentSettings.ImageSettings.Reset();
                SetImageSettings(currentSettings.ImageSettings);

                return new VideoSource.ImageOptions(
                    (byte)currentSettings.ImageSettings.Brightness.Value,
                    0,
                    (byte)currentSettings.ImageSettings.ColorLevel.Value,
                    (byte)currentSettings.ImageSettings.Contrast.Value);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetDefaultImageSet", ex);
            }
        }

        public override async Task<byte[]> GetImageAsync(System.Drawing.Imaging.ImageFormat imageFormat = null, VideoResolution resolution = null, int timeout = -1, CancellationToken cancelToken = default(CancellationToken))
        {
            try
            {
                var uri = new Uri(string.Format("http://{0}/snapshot.cgi", conString.HttpHost));
                // A non-negative timeout replaces both the local and the global request timeout;
                // -1 keeps the camera's timeouts.
                var networkTimeouts = timeout >= 0 ? new NetworkTimeoutAggregator
                {
                    LocalRequestTimeout = timeout,
                    GlobalRequestTimeout = timeout
                } : NetworkTimeouts;

                // The snapshot body is left undecoded, and its raw bytes go to ScaleAndFormat.
                // Cancellation is rethrown unchanged; other failures become
                // GetDeviceImageException.
                var responseOptions = new CreateResponseOptions { DecodeResponseData = false };
                var response = await HttpSource.GetResponseAsync(uri, conString, networkTimeouts, null, null, cancelToken, responseOptions).ConfigureAwait(false);
                return ScaleAndFormat(response.RawData, imageFormat, resolution);
            }
            catch (OperationCanceledException) { throw; }
            catch (Exception ex)
            {
                throw new GetDeviceImageException(conString, MacAddress, imageFormat, resolution, ex);
            }
        }

        public SVSeriesAudioSettings GetAudioSettings()
        {
            // Returns null when the cache holds no audio settings.
            if (currentSettings.AudioSettings != null)
            {
                try
                {
                    var hashTable = HttpSource.GetCameraResponse(OperatorCGI + "?action=get.audio&format=inf", _conString, NetworkTimeouts).BodyLines;
                    // Firmware below 7.75.0 keeps audio parameters in the advanced video settings
                    // (SetAudioOptions writes them there). Those keys are added only where
                    // get.audio has none, so get.audio values win.
                    if (SVFirmwareVersion?.Software < new SVSoftwareVersion(7, 75, 0))
                    {
                        var advancedVideoLines = HttpSource.GetCameraResponse(
                            OperatorCGI + "?action=get.video.advanced&format=inf", _conString, NetworkTimeouts)
                            .BodyLines;
                        foreach (DictionaryEntry i in advancedVideoLines)
                        {
                            if (!hashTable.ContainsKey(i.Key))
                            {
                                hashTable.Add(i.Key, i.Value);
                            }
                        }
                    }
                    currentSettings.AudioSettings.ParseDeviceResponse(hashTable);

                    return ((SVSeriesAudioSettings)currentSettings.AudioSettings);
                }
                catch (ThreadAbortException) { throw; }
                catch (Exception ex)
                {
                    throw new CameraParamsReceptionException(_conString, "GetAudioSettings", ex);
                }
            }
            else
                return null;
        }

        protected void SetAudioOptions(BaseAudioSettings audioSettings)
        {
            if (audioSettings == null && IsAudioSupported)
            {
                throw new ArgumentNullException("audioSettings");
            }
            // Only changed settings are sent, and NeedReconnect is set before any request.
            if (audioSettings.HasChanges)
            {
                bool isOperationCheck = false;
                string request = audioSettings.GetRequestString();
                NeedReconnect = true;
                try
                {
                    if (SVFirmwareVersion?.Software < new SVSoftwareVersion(7, 75, 0))
                    {
                        if (!string.IsNullOrEmpty(request))
                        {
                            HttpSource.GetCameraResponse(OperatorCGI + "?action=set.video.advanced" + request, _conString, NetworkTimeouts);
                            isOperationCheck = true;
                        }
                        // On older firmware a changed sample rate or codec needs its own set.audio
                        // request, 2 seconds after the advanced video request if one was sent.
                        if (audioSettings.SampleRate.IsValueChanged || audioSettings.AudioCodec.IsValueChanged)
                        {
                            if (isOperationCheck)
                                Thread.Sleep(2000);
                            HttpSource.GetCameraResponse(OperatorCGI + "?action=set.audio&sample_rate=" + audioSettings.SampleRate.Value, _conString, NetworkTimeouts);
                        }
                    }
                    else
                    {
                        // On newer firmware, a changed codec or sample rate is sent first only
                        // while audio is off; the full request string then always goes to
                        // set.audio.
                        if (!audioSettings.AudioOn.Value)
                            if (audioSettings.SampleRate.IsValueChanged || audioSettings.AudioCodec.IsValueChanged)
                            {
                                HttpSource.GetCameraResponse(OperatorCGI + "?action=set.audio&audio_setting_codec=" + audioSettings.AudioCodec.Value + "&sample_rate=" + audioSettings.SampleRate.Value, _conString, NetworkTimeouts);
                            }
                        HttpSource.GetCameraResponse(OperatorCGI + "?action=set.audio" + request, _conString, NetworkTimeouts);
                    }
                }
                catch (ThreadAbortException) { throw; }
                catch (Exception ex)
                {
                    throw new CameraParamsSetException(_conString, "SetAudioOptions", ex);
                }
            }
        }

        protected void SetAudioEnabled(bool enabled)
        {
            try
            {
                // Writes only the audio enabled flag, through the advanced video action.
                HttpSource.GetCameraResponse("/cgi-bin/operator/operator.cgi?action=set.video.advanced&audio_setting_enabled=" + (enabled ? "1" : "0"), _conString, NetworkTimeouts);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetAudioEnabled", ex);
            }
        }

        public override AudioVideoStreamParameters GetCapitureAudioSettings()
        {
            // Fixed capture format: 16-bit mono PCM at 8000 samples per second.
            AudioVideoStreamParameters audioSettings = new AudioVideoStreamParameters();
            audioSettings.audioBitsPerSample = 16;
            audioSettings.audioChannels = 1;
            audioSettings.audioFormatTag = AudioFormatTag.WAVE_FORMAT_PCM;
            audioSettings.audioSamplesPerSec = 8000;

            return audioSettings;
        }

        public override VideoSource.IAMNetworkOptions GetNetworkConfig()
        {
            SVSeriesNetworkOptions opt = new SVSeriesNetworkOptions();
            List<string> missingParams = new List<string>();
            try
            {
                // Combines general and advanced network settings with the MAC from system
                // information; missing keys are collected and reported in one exception.
                GetGeneralNetworkSettings(ref opt, ref missingParams);
                GetAdvancedNetworkSettings(ref opt, ref missingParams);
                opt.MAC = MACAddress.StringToMacAddress(GetMACAddress());

                if (missingParams.Count > 0)
                    throw new CameraParamsReceptionException(_conString, string.Join(",", missingParams), "");

                // A device IP that differs from the connection address switches the method to
                // Other, so UpdateParams keeps the current address and ports.
                if (opt.IP != conString.ip)
                {
                    _connectionMethod = ConnectionMethods.Other;
                }

                UpdateParams(opt);
                return opt;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, "GetNetworkConfig", ex);
            }
        }

        protected void GetGeneralNetworkSettings(ref SVSeriesNetworkOptions networkOptions, ref List<string> missingParams)
        {
            try
            {
                // IP, mask, gateway, DNS and DHCP keys are required and recorded in missingParams
                // when absent. PPPoE and multicast keys are optional. A flag counts as on only
                // when its value is exactly "1".
                var dic = HttpSource.GetCameraResponse(AdminCGI + "?action=get.network.general&format=inf", _conString, NetworkTimeouts).BodyLines;
                string key;

                key = "network_interface_ipv4_manual_address";
                if (dic.ContainsKey(key))
                {
                    networkOptions.IP = dic[key].ToString();
                }
                else
                    missingParams.Add("IP");
                key = "network_interface_ipv4_manual_netmask";
                if (dic.ContainsKey(key))
                {
                    networkOptions.Subnet = dic[key].ToString();
                }
                else
                    missingParams.Add("Mask");
                key = "network_interface_ipv4_manual_gateway";
                if (dic.ContainsKey(key))
                {
                    networkOptions.Gateway = dic[key].ToString();
                }
                else
                    missingParams.Add("Gateway");
                key = "network_dnsinformation_dnsmanual_0";
                if (dic.ContainsKey(key))
                {
                    networkOptions.DNS = dic[key].ToString();
                }
                else
                    missingParams.Add("DNS");
                key = "network_interface_ipv4_dhcp";
                if (dic.ContainsKey(key))
                {
                    networkOptions.DHCPOn = (dic[key].ToString() == "1");
                }
                else
                    missingParams.Add("DHCP");
                networkOptions.DefaultDHCPOn = CamSupportFunctions.IsDHCPOnByDefault;
                key = "network_pppoe_enabled";
                if (dic.ContainsKey(key))
                {
                    networkOptions.PPPOEOn = dic[key].ToString() == "1";
                }
                key = "network_pppoe_username";
                if (dic.ContainsKey(key))
                {
                    networkOptions.PPPOELogin = dic[key].ToString();
                }
                key = "network_pppoe_password";
                if (dic.ContainsKey(key))
                {
                    networkOptions.PPPOEPwd = dic[key].ToString();
                }
                key = "network_pppoe_address";
                if (dic.ContainsKey(key))
                {
                    networkOptions.PPPOEIP = dic[key].ToString();
                }
                key = "network_multicast_group_address";
                if (dic.ContainsKey(key))
                {
                    networkOptions.MulticastIP = dic[key].ToString();
                }
                // Only one DNS server is read, so DNS2 is always cleared.
                networkOptions.DNS2 = null;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetGeneralNetworkSettings", ex);
            }
        }

        protected void GetAdvancedNetworkSettings(ref SVSeriesNetworkOptions networkOptions, ref List<string> missingParams)
        {
            try
            {
                var dic = HttpSource.GetCameraResponse(AdminCGI + "?action=get.network.advanced&format=inf", _conString, NetworkTimeouts).BodyLines;
                string key = "network_protocol_port_0";
                if (dic.ContainsKey(key))
                {
                    // Port 0 of the protocol list is taken as the web port; Convert.ToInt32 throws
                    // on non-numeric text, which is then wrapped.
                    networkOptions.WebPort = Convert.ToInt32(dic[key]);
                }
                else
                    missingParams.Add("Port");
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetAdvancedNetworkSettings", ex);
            }
        }

        protected void GetDDNSSettings(ref SVSeriesNetworkOptions networkOptions, ref List<string> missingParams)
        {
            try
            {
                // All five DDNS keys are required. When the provider is "custom_server", the
                // provider is taken from network_ddns_url instead, and that key is then required
                // too.
                var dic = HttpSource.GetCameraResponse(AdminCGI + "?action=get.network.ddns&format=inf", _conString, NetworkTimeouts).BodyLines;

                string key = "network_ddns_enabled";
                if (dic.ContainsKey(key))
                {
                    networkOptions.DDNSOn = dic[key].ToString() == "1";
                }
                else
                    missingParams.Add("DDNSEnabled");
                key = "network_ddns_hostname";
                if (dic.ContainsKey(key))
                {
                    networkOptions.DDNSDomainName = dic[key].ToString();
                }
                else
                    missingParams.Add("DDNSHostname");
                key = "network_ddns_username";
                if (dic.ContainsKey(key))
                {
                    networkOptions.DDNSRegname = dic[key].ToString();
                }
                else
                    missingParams.Add("DDNSLogin");
                key = "network_ddns_password";
                if (dic.ContainsKey(key))
                {
                    networkOptions.DDNSPass = dic[key].ToString();
                }
                else
                    missingParams.Add("DDNSPassword");
                key = "network_ddns_provider";
                if (dic.ContainsKey(key))
                {
                    if (dic[key].ToString() != "custom_server")
                    {
                        networkOptions.DDNSProvider = dic[key].ToString();
                    }
                    else
                    {
                        string key2 = "network_ddns_url";
                        if (dic.ContainsKey(key2))
                        {
                            networkOptions.DDNSProvider = dic[key2].ToString();
                        }
                        else
                            missingParams.Add("DDNSCustomUrl");
                    }
                }
                else
                    missingParams.Add("DDNSProvider");
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetDDNSSettings", ex);
            }
        }

        protected string GetMACAddress()
        {
            try
            {
                var dic = HttpSource.GetCameraResponse(AdminCGI + "?action=get.system.information&format=inf", _conString, NetworkTimeouts).BodyLines;
                string key = "network_interface_info_hwaddress_0";
                if (dic.ContainsKey(key))
                {
                    return dic[key].ToString();
                }
                else
                    throw new CameraParamsReceptionException(_conString, "MACAddress", "");
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetMACAddress", ex);
            }
        }

        public RTSPConfig GetRTSPConfig()
        {
            RTSPConfig result = new RTSPConfig();
            try
            {
                var dic = HttpSource.GetCameraResponse(AdminCGI + "?action=get.network.advanced&format=inf", _conString, NetworkTimeouts).BodyLines;
                // Port 4 of the protocol list is taken as the RTSP port; without that key the
                // returned config keeps its default port.
                string key = "network_protocol_port_4";
                if (dic.ContainsKey(key))
                {
                    result.RTSPPort = Convert.ToInt32(dic[key]);
                }
                return result;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetRTSPConfig", ex);
            }
        }

        public override void SetNetworkConfig(VideoSource.IAMNetworkOptions value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Requires Administrator rights. The data port always follows the web port. The port
            // is written first: when it changes, the connection string switches to the new port
            // and the camera disconnects and waits. The device is then polled for up to 2 minutes
            // and given 5 more seconds, so the general settings request reaches the new port.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            try
            {
                VideoSource.NetworkOptions opt = (VideoSource.NetworkOptions)value;
                opt.DataPort = opt.WebPort;
                SetAdvancedNetworkSettings(opt);
                TimeSpan loginTimeout = TimeSpan.FromSeconds(15);
                if (opt.WebPort != this._conString.HttpPort)
                {
                    this._conString.HttpPort = (ushort)opt.WebPort;
                    this._conString.port = (ushort)opt.WebPort;
                    if (status == ConStatus.Connected || status == ConStatus.Reconnect || status == ConStatus.Rebooting)
                    {
                        // Wait budget: 2 min + 5 s + 15 s login timeout = 140 s.
                        this.DisconnectAndStartWaitingForAvialability(TimeSpan.FromMinutes(2) + TimeSpan.FromSeconds(5) + loginTimeout, ConnectInterval);
                    }
                    bool rebootResult = WaitForDeviceToRespondToCgiRequest(TimeSpan.FromMinutes(2));
                    if (!rebootResult)
                    {
                        throw new TimeoutException();
                    }
                    Thread.Sleep(TimeSpan.FromSeconds(5));
                }

                SetGeneralNetworkSettings(opt);
                UpdateParams(opt.Clone());
                SendCameraSettingsChanged(opt);

                // After the general settings (possibly a new IP) are applied and announced, a
                // connected camera disconnects and waits the 15-second login timeout.
                if (status == ConStatus.Connected || status == ConStatus.Reconnect || status == ConStatus.Rebooting)
                {
                    this.DisconnectAndStartWaitingForAvialability(loginTimeout, ConnectInterval);
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetNetworkConfig", ex);
            }
        }

        /// <summary>
        /// Polls once per second until the request succeeds or the timeout passes; true means at
        /// least one success. With a 1-minute timeout and instant failures that is about 60 tries,
        /// and slow requests reduce the count because elapsed time includes request time.
        /// </summary>
        private bool WaitForDeviceToRespondToCgiRequest(TimeSpan timeout, string request = "/cgi-bin/admin/admin.cgi?action=get.system.information&format=inf")
        {
            var startTime = DateTime.UtcNow;
            bool isAlive = false;
            do
            {
                try
                {
                    HttpSource.GetCameraResponse(request, _conString, NetworkTimeouts);
                    isAlive = true;
                    break;
                }
                catch (ThreadAbortException) { throw; }
                catch
                {
                    if (DateTime.UtcNow >= startTime + timeout)
                    {
                        break;
                    }
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                }
            } while (DateTime.UtcNow < (startTime + timeout));
            return isAlive;
        }

        protected void SetGeneralNetworkSettings(VideoSource.NetworkOptions value)
        {
            try
            {
                // Null fields are left out of the request, while the DHCP and PPPoE flags are
                // always sent as 1 or 0.
                string request = "/cgi-bin/admin/admin.cgi?action=set.network.general";
                if (value.IP != null)
                {
                    request += string.Format("&network_interface_ipv4_manual_address={0}", value.IP);
                }
                if (value.Subnet != null)
                {
                    request += string.Format("&network_interface_ipv4_manual_netmask={0}", value.Subnet);
                }
                if (value.Gateway != null)
                {
                    request += string.Format("&network_interface_ipv4_manual_gateway={0}", value.Gateway);
                }
                if (value.DNS != null)
                {
                    request += string.Format("&network_dnsinformation_dnsmanual_0={0}", value.DNS);
                }

                request += string.Format("&network_interface_ipv4_dhcp={0}", value.DHCPOn ? "1" : "0");
                request += string.Format("&network_pppoe_enabled={0}", value.PPPOEOn ? "1" : "0");

                if (value.PPPOELogin != null)
                {
                    request += string.Format("&network_pppoe_username={0}", value.PPPOELogin);
                }
                if (value.PPPOEPwd != null)
                {
                    request += string.Format("&network_pppoe_password={0}", value.PPPOEPwd);
                }

                if (value.MulticastIP != null)
                {
                    request += string.Format("&network_multicast_group_address={0}", value.MulticastIP);
                }
                HttpSource.GetCameraResponse(request, _conString, NetworkTimeouts);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetGeneralNetworkSettings", ex);
            }
        }

        protected void SetAdvancedNetworkSettings(VideoSource.NetworkOptions value)
        {
            try
            {
                string request = "/cgi-bin/admin/admin.cgi?action=set.network.advanced";
                // A web port of 0 leaves the port out, and the request is still sent without
                // parameters.
                if (value.WebPort != 0)
                {
                    request += string.Format("&network_protocol_http_port={0}", value.WebPort);
                }
                HttpSource.GetCameraResponse(request, _conString, NetworkTimeouts);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetAdvancedNetworkSettings", ex);
            }
        }

        protected override void CheckAlarmStatus(out bool isMotionAlarmOn, out bool isInputAlarmOn, out bool isAudioAlarmOn)
        {
            // Motion and input are false while the combined listener does not exist; the audio
            // alarm comes from the audio detector instead.
            isMotionAlarmOn = (alarmListener != null) && alarmListener.IsAlarmOn(AlarmType.Motion);
            isInputAlarmOn = (alarmListener != null) && alarmListener.IsAlarmOn(AlarmType.Input);
            isAudioAlarmOn = (audioDetector != null) && audioDetector.IsRaised;
        }

        public override MotionDetectorConfig GetMotionDetectorConfig()
        {
            MotionDetectorConfig value;
            // Moves a sensitivity assignment that follows a quoted value and "; " on the same
            // reply line onto its own line, so the parser reads it as a separate key.
            string FixResponse(string response)
            {
                return response.Replace("'; motion_window_trigger_sensitivity=", "'\r\nmotion_window_trigger_sensitivity=");
            }
            try
            {
                var dic = HttpSource
                    .GetCameraResponse(OperatorCGI + "?action=get.event.motion.detection&format=inf", _conString,
                        NetworkTimeouts, 0, FixResponse).BodyLines;
                var eventConfigurationLines = HttpSource.GetCameraResponse(
                    OperatorCGI + "?action=get.event.configuration&format=inf", _conString, NetworkTimeouts).BodyLines;

                // Event configuration keys are added only where the motion reply lacks them.
                foreach (DictionaryEntry i in eventConfigurationLines)
                {
                    if (!dic.ContainsKey(i.Key))
                    {
                        dic.Add(i.Key, i.Value);
                    }
                }
                value = SVSeriesMotionDetectorConfig.CreateFromDeviceResponse(dic, ProgramMotionDetectionDelay);
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetMotionDetectorConfig", ex);
            }
            return value;
        }

        public override void SetMotionDetectorConfig(MotionDetectorConfig value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // Requires Administrator rights. The requests from BuildSetRequests are sent in order,
            // and the first failure stops the rest. The alarm delay is stored, and the motion
            // listener reconnected, only after all of them succeed.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            SVSeriesMotionDetectorConfig newConfig = (SVSeriesMotionDetectorConfig)value;

            try
            {
                var requests = newConfig.BuildSetRequests();
                foreach (string request in requests)
                {
                    HttpSource.GetCameraResponse(OperatorCGI + request, _conString, NetworkTimeouts);
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetMotionDetectorConfig", ex);
            }
            ProgramMotionDetectionDelay = (ushort)newConfig.AlarmDelay;
            MotionAlarmReconnect(newConfig);
        }

        #region Alarming

        protected override DeviceAlarms CreateAlarmsImpl()
        {
            // The device alarms object gets a logger created through the log4net logger factory.
            return new SVSeriesAlarms(this, new Log4NetLoggerFactory().CreateLogger<DeviceAlarms>());
        }

        protected void CreateAlarmListeners()
        {
            // alarms.CreateAlarmListeners runs on every call, but the combined listener is built
            // only once. Because IsMotionDetectorSupport is always true, the combined listener
            // exists whenever the Add calls below run.
            lock (lockAlarmListener)
            {
                alarms.CreateAlarmListeners();

                if (alarmListener != null)
                    return;

                if (IsMotionDetectorSupport || IsSensorSupport)
                {
                    alarmListener = new CombinedAlarmListener(_conString);
                    alarmListener.AlarmStatusChanged += AlarmOnOff;
                }
                if (IsMotionDetectorSupport)
                    alarmListener.Add(new Peldatro.AlarmListeners.SVSeries.AlarmListener(_conString, AlarmType.Motion));
                if (IsSensorSupport)
                    alarmListener.Add(new Peldatro.AlarmListeners.SVSeries.AlarmListener(_conString, AlarmType.Input));
            }
        }

        protected override void AlarmConnect()
        {
            // Starts the listeners the base class asks for, with throwException set, so start
            // failures reach Connect as AlarmOnException.
            CreateAlarmListeners();

            if (IsMotionAlarmListenerNeeded)
            {
                MotionAlarmConnect(null, true);
            }
            if (IsInputAlarmListenerNeeded)
            {
                InputAlarmConnect(null, true);
            }
        }

        protected override void MotionAlarmConnect(MotionDetectorConfig motionConfig = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    // The motion listener starts only when the device's motion detector is on; the
                    // config is read from the device if none was passed. A failure is thrown when
                    // throwException is set and published otherwise.
                    if (alarmListener?[AlarmType.Motion] != null)
                    {
                        if (motionConfig == null)
                        {
                            motionConfig = GetMotionDetectorConfig();
                        }
                        if (motionConfig.IsDetectorOn)
                            alarmListener[AlarmType.Motion].Start();
                    }
                }
            }
            catch (Exception ex)
            {
                var alarmOnException = new AlarmOnException(_conString, AlarmType.Motion.ToString(), ex);
                if (throwException)
                    throw alarmOnException;
                ExceptionManager.Publish(alarmOnException);
            }
        }

        protected override void InputAlarmConnect(PinOptions inputOptions = null, bool throwException = false)
        {
            try
            {
                lock (lockAlarmListener)
                {
                    // The input listener starts whenever it exists; errors are handled as in
                    // MotionAlarmConnect.
                    if (alarmListener?[AlarmType.Input] != null)
                    {
                        alarmListener[AlarmType.Input].Start();
                    }
                }
            }
            catch (Exception ex)
            {
                var alarmOnException = new AlarmOnException(_conString, AlarmType.Input.ToString(), ex);
                if (throwException)
                    throw alarmOnException;
                ExceptionManager.Publish(alarmOnException);
            }
        }

        protected override void AlarmDisconnect()
        {
            try
            {
                // Releases the alarms' listeners, detaches AlarmOnOff, stops each child and
                // disposes the combined listener, so the next CreateAlarmListeners builds a new
                // one.
                lock (lockAlarmListener)
                {
                    if (alarms != null)
                        alarms.DisposeAlarmListeners();

                    if (alarmListener != null)
                    {
                        alarmListener.AlarmStatusChanged -= AlarmOnOff;
                        foreach (var listener in alarmListener.Children)
                        {
                            listener.Stop();
                        }
                        alarmListener.Dispose();
                        alarmListener = null;
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new AlarmOffException(_conString, ex);
            }

        }
        protected override void MotionAlarmDisconnect()
        {
            lock (lockAlarmListener)
            {
                alarmListener?[AlarmType.Motion]?.Stop();
            }
        }
        protected override void InputAlarmDisconnect()
        {
            lock (lockAlarmListener)
            {
                alarmListener?[AlarmType.Input]?.Stop();
            }
        }

        protected void AlarmOnOff(object sender, AlarmStatusChangedArgs args)
        {
            // Runs in the listener's event path, so exceptions are published instead of thrown.
            try
            {
                switch (args.AlarmType)
                {
                    case AlarmType.Motion:
                        OnMotionDetectorAlarm(this, args);
                        break;
                    case AlarmType.Input:
                        OnInputAlarm(this, args);
                        break;
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new EventProcessingException("AlarmOnOff", _conString, ex));
            }

        }
        protected virtual void PTZAlarmEventBySensorDetection(bool isSensorAlarmOn)
        {
            // Acts only on a raised alarm with a configured target. A preset target breaks the
            // current tour and moves to the preset. A tour target is skipped if that tour is
            // already running; otherwise the current tour is stopped and the target tour started.
            if (!isSensorAlarmOn)
                return;
            try
            {
                if (_ActionOnPTZEvent != null && isInputDetectionAlarmOn)
                {
                    if (_ActionOnPTZEvent.GoToIfAlarmNum != null)
                    {
                        if (_ActionOnPTZEvent.GoToIfAlarmType == VideoSource.PresetTour.preset)
                        {
                            if (ptzCtrl != null)
                            {
                                BreakTour();
                                ptzCtrl.GoToPreset((int)_ActionOnPTZEvent.GoToIfAlarmNum);
                            }
                        }
                        else
                        {

                            if (TourStarted == _ActionOnPTZEvent.GoToIfAlarmNum.GetValueOrDefault())
                                return;
                            StopTour();
                            ptzController.StartTour(this, (int)_ActionOnPTZEvent.GoToIfAlarmNum);
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new AlarmPTZExecutingException(_conString, ex);
            }
        }
        protected override void OnInputAlarm(object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                // Read before the base handler updates the flag, so the PTZ action runs only when
                // the alarm changes from not raised to raised.
                bool prevInputStatus = isInputDetectionAlarmOnRaised;
                base.OnInputAlarm(sender, args);
                if (args.AlarmType == AlarmType.Input && !prevInputStatus)
                {
                    PTZAlarmEventBySensorDetection(args.IsAlarmOn);
                }
            }
            catch (EventProcessingException ex)
            {
                throw ex;
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new EventProcessingException("InputAlarm", _conString, ex);
            }
        }
        #endregion

        #region DateTime

        private void FillDateTimeSettings()
        {
            // Models without date/time support are skipped without a request.
            if (!CamSupportFunctions.IsDateTimeSupported)
                return;

            List<string> missingParams = new List<string>();
            try
            {
                var response = HttpSource.GetCameraResponse(AdminCGI + "?action=get.system.datetime&format=inf", _conString, NetworkTimeouts);
                // Each field starts at a sentinel (DateTime.MinValue, TimeSpan.MinValue,
                // UNDEFINED, null) that stays if its key is missing. The device time is built only
                // when all six parts were read.
                currentSettings.DateTimeSettings.DeviceDateTime.Value = DateTime.MinValue;
                string key;
                int year = -1, month = -1, day = -1, hour = -1, minute = -1, second = -1;
                key = "system_datetime_localdatetime_date_year";
                if (response.BodyLines.ContainsKey(key))
                {
                    year = Convert.ToInt32(response[key]);
                }
                else
                    missingParams.Add(key);
                key = "system_datetime_localdatetime_date_month";
                if (response.BodyLines.ContainsKey(key))
                {
                    month = Convert.ToInt32(response[key]);
                }
                else
                    missingParams.Add(key);
                key = "system_datetime_localdatetime_date_day";
                if (response.BodyLines.ContainsKey(key))
                {
                    day = Convert.ToInt32(response[key]);
                }
                else
                    missingParams.Add(key);

                key = "system_datetime_localdatetime_time_hour";
                if (response.BodyLines.ContainsKey(key))
                {
                    hour = Convert.ToInt32(response[key]);
                }
                else
                    missingParams.Add(key);
                key = "system_datetime_localdatetime_time_minute";
                if (response.BodyLines.ContainsKey(key))
                {
                    minute = Convert.ToInt32(response[key]);
                }
                else
                    missingParams.Add(key);
                key = "system_datetime_localdatetime_time_second";
                if (response.BodyLines.ContainsKey(key))
                {
                    second = Convert.ToInt32(response[key]);
                }
                else
                    missingParams.Add(key);

                if (year != -1 && month != -1 && day != -1 && hour != -1 && minute != -1 && second != -1)
                {
                    currentSettings.DateTimeSettings.DeviceDateTime.Value = new DateTime(year, month, day, hour, minute, second);
                }
                // Time of this read; GetQueryForManualDateTimeSetting adds the time elapsed since
                // then to the stored device time.
                currentSettings.DateTimeSettings.DeviceDateTimeFilledAt = DateTime.UtcNow;

                currentSettings.DateTimeSettings.TimeZone.Value = TimeSpan.MinValue;
                key = "system_datetime_timezone_tz";
                if (response.BodyLines.ContainsKey(key))
                {
                    // Example: "+3" becomes "3:00" and parses to 3 hours; "-5:30" parses to minus
                    // 5 h 30 min.
                    string tzVal = response[key].Replace("+", "");
                    if (!tzVal.Contains(':'))
                        tzVal += ":00";
                    currentSettings.DateTimeSettings.TimeZone.Value = TimeSpan.Parse(tzVal, CultureInfo.InvariantCulture);
                }
                else
                    missingParams.Add(key);

                currentSettings.DateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.UNDEFINED;
                key = "system_datetime_datetimetype";
                if (response.BodyLines.ContainsKey(key))
                {
                    // 0 means NTP, 1 PC sync and 2 manual; any other value leaves UNDEFINED.
                    switch (Convert.ToInt32(response[key]))
                    {
                        case 0:
                            currentSettings.DateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.NTP;
                            break;
                        case 1:
                            currentSettings.DateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.PC_SYNC;
                            break;
                        case 2:
                            currentSettings.DateTimeSettings.SyncMode.Value = DeviceDateTimeSyncMode.Manual;
                            break;
                        default:
                            break;
                    }
                }
                else
                    missingParams.Add(key);

                currentSettings.DateTimeSettings.NtpServerAddress.Value = null;
                key = "system_datetime_ntp_server_address";
                if (response.BodyLines.ContainsKey(key))
                {
                    currentSettings.DateTimeSettings.NtpServerAddress.Value = response[key];
                }
                else
                    missingParams.Add(key);
                currentSettings.DateTimeSettings.NtpSyncInterval.Value = TimeSpan.MinValue;
                key = "system_datetime_ntp_interval";
                if (response.BodyLines.ContainsKey(key))
                {
                    // The interval is in minutes; UInt32.Parse rejects negative or non-numeric
                    // text, which ends as CameraParamsReceptionException.
                    currentSettings.DateTimeSettings.NtpSyncInterval.Value = TimeSpan.FromMinutes(UInt32.Parse(response[key], CultureInfo.InvariantCulture));
                }
                else
                    missingParams.Add(key);

                // Changes are accepted before missing keys are reported, so the values that were
                // read stay cached even when the method then throws.
                currentSettings.DateTimeSettings.AcceptChanges();
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "FillDateTimeSettings", ex);
            }
            if (missingParams.Count > 0)
                throw new CameraParamsReceptionException(_conString, string.Join(", ", missingParams), "");
        }

        private string GetQueryForManualDateTimeSetting(BaseDateTimeSettings settings)
        {
            StringBuilder result = new StringBuilder();
            result.Append("&system_datetime_datetimetype=2");
            DateTime deviceDateTime = settings.DeviceDateTime.Value;
            // A device time that was not edited is moved forward by the time since it was read.
            // Example: 12:00:00 read and the query built 90 s later gives 12:01:30.
            if (!settings.DeviceDateTime.IsValueChanged)
                deviceDateTime = settings.DeviceDateTime.Value + (DateTime.UtcNow - settings.DeviceDateTimeFilledAt);

            result.Append("&system_datetime_localdatetime_date_year=").Append(deviceDateTime.Year);
            result.Append("&system_datetime_localdatetime_date_month=").Append(deviceDateTime.Month);
            result.Append("&system_datetime_localdatetime_date_day=").Append(deviceDateTime.Day);
            result.Append("&system_datetime_localdatetime_time_hour=").Append(deviceDateTime.Hour);
            result.Append("&system_datetime_localdatetime_time_minute=").Append(deviceDateTime.Minute);
            result.Append("&system_datetime_localdatetime_time_second=").Append(deviceDateTime.Second);
            return result.ToString();
        }

        private void SendDateTimeSettingsToDevice(BaseDateTimeSettings settings)
        {
            // Sends nothing unless there are changes, and rejects security levels numerically
            // below Administrator.
            if (settings == null || !settings.HasChanges)
                return;

            if ((long)securityLevel < (long)UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(_conString, securityLevel);

            StringBuilder request = new StringBuilder();
            
            if (settings.TimeZone.IsValueChanged)
            {
                // The h\:mm format drops the sign, so it is added back: +3 h gives "+3", -5 h 30
                // min gives "-5:30", and zero stays "0:00".
                string timeZoneStr = settings.TimeZone.Value.ToString(@"h\:mm", CultureInfo.InvariantCulture);
                if (settings.TimeZone.Value != TimeSpan.Zero)
                {
                    timeZoneStr = timeZoneStr.Replace(":00", "");
                    timeZoneStr = (settings.TimeZone.Value > TimeSpan.Zero ? "+" : "-") + timeZoneStr;
                }
                
                request.Append("&system_datetime_timezone_tz=").Append(timeZoneStr);
            }
            if (settings.NtpServerAddress.IsValueChanged)
            {
                request.Append("&system_datetime_ntp_server_address=").Append(settings.NtpServerAddress.Value);
            }
            if (settings.NtpSyncInterval.IsValueChanged)
            {
                request.Append("&system_datetime_ntp_interval=").Append((int)settings.NtpSyncInterval.Value.TotalMinutes);
            }
            // The mode block is added when the mode or device time changed, or when other fields
            // changed and the mode is not NTP.
            if (settings.SyncMode.IsValueChanged || settings.DeviceDateTime.IsValueChanged ||
                (request.Length > 0 && settings.SyncMode.Value != DeviceDateTimeSyncMode.NTP))
            {
                switch (settings.SyncMode.Value)
                {
                    case DeviceDateTimeSyncMode.PC_SYNC:
                    case DeviceDateTimeSyncMode.Manual:
                        request.Append(GetQueryForManualDateTimeSetting(settings));
                        break;
                    case DeviceDateTimeSyncMode.NTP:
                        request.Append("&system_datetime_datetimetype=0&system_datetime_ntp_sync_enable=1");
                        break;
                    default:
                        break;
                }
            }
            HttpSource.GetCameraResponse(AdminCGI + "?action=set.system.datetime" + request, _conString, NetworkTimeouts);

            if (settings.TimeZone.IsValueChanged && settings.SyncMode.Value != DeviceDateTimeSyncMode.NTP)//need reset date and time due to different time zone
            {
                HttpSource.GetCameraResponse(AdminCGI + "?action=set.system.datetime" + GetQueryForManualDateTimeSetting(settings), _conString, NetworkTimeouts);
            }
            settings.AcceptChanges();
        }

        public override HHERR_CODE SetDateTime(DateTime value)
        {
            try
            {
                // Sends only the six date and time fields, without a datetimetype value, so the
                // device's sync mode is not set by this call.
                StringBuilder sb = new StringBuilder();
                sb.Append(AdminCGI + "?action=set.system.datetime");
                sb.Append("&system_datetime_localdatetime_date_year=" + value.Year.ToString());
                sb.Append("&system_datetime_localdatetime_date_month=" + value.Month.ToString());
                sb.Append("&system_datetime_localdatetime_date_day=" + value.Day.ToString());
                sb.Append("&system_datetime_localdatetime_time_hour=" + value.Hour.ToString());
                sb.Append("&system_datetime_localdatetime_time_minute=" + value.Minute.ToString());
                sb.Append("&system_datetime_localdatetime_time_second=" + value.Second.ToString());

                HttpSource.GetCameraResponse(sb.ToString(), _conString, NetworkTimeouts);

                return HHERR_CODE.HHERR_NOERROR;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetDateTime", ex);
            }
        }
        #endregion

        #region User

        public override List<VideoSource.UserOptions> GetUserConfig()
        {
            List<VideoSource.UserOptions> userOptions = new List<VideoSource.UserOptions>();
            try
            {
                CameraResponse response = HttpSource.GetCameraResponse(AdminCGI + "?action=get.system.user&format=inf", _conString, NetworkTimeouts);
                // Reads user slots 0 to 19 and keeps those that report both a name and a level;
                // slots beyond 19 are never read.
                for (int i = 0; i < 20; i++)
                {
                    if (response.BodyLines.ContainsKey("security_user_username_" + i.ToString()) && response.BodyLines.ContainsKey("security_user_userlevel_" + i.ToString()))
                    {
                        VideoSource.UserOptions options = new VideoSource.UserOptions();
                        options.Username = response.BodyLines["security_user_username_" + i.ToString()].ToString();
                        options.Level = Convert.ToInt32(response.BodyLines["security_user_userlevel_" + i.ToString()]);
                        userOptions.Add(options);
                    }
                }
                return userOptions;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetUserConfig", ex);
            }
        }

        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            // While connected, the cached level is returned. Otherwise the login is matched
            // against the device's users: level 0 is Administrator, 1 Operator, 2 Viewer. No match
            // or an unknown level gives Unknown and a warning.
            if (status == ConStatus.Connected)
                return securityLevel;
            try
            {
                List<VideoSource.UserOptions> users = GetUserConfig();
                UserSecurityLevelType result = UserSecurityLevelType.Unknown;
                foreach (var user in users)
                {
                    if (user.Username == _conString.login)
                    {
                        switch (user.Level)
                        {
                            case 0:
                                result = UserSecurityLevelType.Administrator;
                                break;
                            case 1:
                                result = UserSecurityLevelType.Operator;
                                break;
                            case 2:
                                result = UserSecurityLevelType.Viewer;
                                break;
                            default:
                                break;
                        }
                        break;
                    }
                }
                if (result == UserSecurityLevelType.Unknown)
                {
                    log.WarnFormat(LogMessages.Log_UndefinedDeviceRights, conString.ip, MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---", users.Count, _conString.login);
                }
                return result;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new GetUserSecurityLevelException(_conString, ex);
            }
        }

        protected bool CheckSecurityLevel(Predicate<UserSecurityLevelType> userSecurityLevelCondition, bool throwPermissionRestrictionException = true)
        {
            // The level is read from the device only while it is Unknown. If the condition fails,
            // PermissionRestrictionException is thrown, or false returned when throwing is turned
            // off.
            if (this.securityLevel == UserSecurityLevelType.Unknown)
                this.securityLevel = GetUserSecurityLevel();
            if (!userSecurityLevelCondition(this.securityLevel))
            {
                if (throwPermissionRestrictionException)
                    throw new PermissionRestrictionException(this._conString, this.securityLevel);
                return false;
            }
            return true;
        }

        public override HHERR_CODE SetUserConfig(List<VideoSource.UserOptions> newOptions)
        {
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            try
            {
                // Only users already on the device are updated, and only when their password or
                // level differs. Users found only in newOptions are not created, and device users
                // missing from newOptions are left alone.
                List<VideoSource.UserOptions> oldOptions = GetUserConfig();
                foreach (VideoSource.UserOptions currentOpt in oldOptions)
                {
                    VideoSource.UserOptions newOpt = newOptions.Where(x => x.Username == currentOpt.Username).FirstOrDefault();
                    if (newOpt != null)
                    {
                        if (newOpt.Password != currentOpt.Password || newOpt.Level != currentOpt.Level)
                        {
                            StringBuilder sb = new StringBuilder();
                            sb.Append("&security_user_username=").Append(newOpt.Username);
                            sb.Append("&security_user_password=").Append(newOpt.Password);
                            sb.Append("&security_user_userlevel=").Append(newOpt.Level);
                            HttpSource.GetCameraResponse(AdminCGI + "?action=set.system.user" + sb.ToString(), _conString, NetworkTimeouts);
                            // After the logged-in user's password changes, the connection string
                            // takes the new one, so later requests authenticate with it.
                            if (conString.login == newOpt.Username)
                                conString.password = newOpt.Password;
                        }
                    }
                }
                return HHERR_CODE.HHERR_NOERROR;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetUserConfig", ex);
            }
        }

        #endregion

        public override bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
        {
            form = null;
            // Returns false while settings are being changed.
            if (isChangingSettings)
                return false;
            try
            {
                if (type == SettingsCategory.AudioOptions || type == SettingsCategory.VideoOptions
                    || type == SettingsCategory.ImageOptions || type == SettingsCategory.DateTimeOptions)
                {
                    if (currentSettings == null)
                        return false;
                    // Date/time is rejected only when that category is asked for on a model
                    // without support; for the other categories FillDateTimeSettings simply
                    // returns early.
                    if (type == SettingsCategory.DateTimeOptions && !CamSupportFunctions.IsDateTimeSupported)
                        throw new SettingsNotSupportedException(type.ToString(), conString, CamModel);

                    // One container serves all four categories, so audio, image (read inside
                    // GetVideoSettings through profile loading), video and date/time are all
                    // refreshed whichever category was asked for. SaveSettingsNeeded handlers are
                    // attached only once.
                    GetAudioSettings();
                    if (!currentSettings.ImageSettings.HasEvent)
                        currentSettings.ImageSettings.SaveSettingsNeeded += SaveSettingsNeeded;

                    GetVideoSettings();
                    FillDateTimeSettings();

                    if (!currentSettings.HasEvent)
                        currentSettings.SaveSettingsNeeded += SaveSettingsNeeded;
                    currentSettings.InitiallySelectedSettingsCategory = type;
                    form = currentSettings;
                    return true;
                }
                else
                    return base.TryGetForm(type, out form);
            }
            catch (Exception ex)
            {
                throw new GetFormException(conString, type, ex);
            }
        }

        public override void ReadCameraTypeParameters(MemoryStream value)
        {
            try
            {
                // The base part is read first, then the SV part written by
                // WriteCameraTypeParameters. A missing overlay or missing timeouts get defaults,
                // and any read failure replaces the parameters with fresh defaults.
                base.ReadCameraTypeParameters(value);
                var formatter = new BinaryFormatter();
                specificParams = (CameraTypeSpecificParameters)formatter.Deserialize(value);
                if (specificParams.textOverlay == null)
                    specificParams.textOverlay = new VideoSource.TextOverlay();
                if (specificParams.networkTimeouts == null)
                    specificParams.networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;
            }
            catch (ThreadAbortException) { }
            catch (Exception)
            {
                specificParams = new CameraTypeSpecificParameters();
            }
            // The stored values are then copied into the alarm delays, transport protocol and
            // network timeouts.
            ProgramMotionDetectionDelayList[0] = specificParams.motionAlarmDelay;
            programInputDetectionDelay = specificParams.sensorAlarmDelay;
            Protocol = specificParams.transportProtocolType;
            this.NetworkTimeouts = specificParams.networkTimeouts;
        }

        public override void WriteCameraTypeParameters(MemoryStream value)
        {
            base.WriteCameraTypeParameters(value);
            // The live delays, protocol and timeouts are copied into specificParams before
            // serializing, in the base-then-own order that ReadCameraTypeParameters expects.
            specificParams.transportProtocolType = Protocol;
            specificParams.networkTimeouts = NetworkTimeouts;
            specificParams.motionAlarmDelay = ProgramMotionDetectionDelayList[0];
            specificParams.sensorAlarmDelay = programInputDetectionDelay;
            var formatter = new BinaryFormatter();
            formatter.Serialize(value, specificParams);
        }

        public override List<SettingsItemDescription> GetTemplate()
        {
            // Requires Administrator rights and exports only the camera name, limited to 32
            // characters; if reading system info fails, the template is returned empty.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            List<SettingsItemDescription> template = new List<SettingsItemDescription>();
            try
            {
                SettingsItemDescription.GetLocalizedText = new SettingsItemDescription.GetLocalizedTextDelegate(Messages.ResourceManager.GetString);
                SettingsItemDescription item = null;
                try
                {
                    SysOptions sysOptions = (SysOptions)GetSysConfig();
                    item = new SettingsItemDescription("System.", "CameraTitle", SettingsItemTypes.Str, channelNum);
                    item.defstrval = sysOptions.SysName;
                    item.maxlen = 32;
                    item.ruPath = "Системные.Имя камеры";
                    item.enPath = "System.Camera name";
                    template.Add(item);
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw new CameraTemplateGettingException(conString, ex);
            }
            return template;
        }

        public override HHERR_CODE LoadTemplate(List<Peldatro.Camera.SettingsItemDescription> template)
        {
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            // A 1 ms Wait checks whether awaitReconnectEvent is set, so the event can be restored
            // to that state at the end.
            var wasLocked = awaitReconnectEvent.Wait(1);

            Dictionary<string, List<Peldatro.Camera.SettingsItemDescription>> groupedTemplate = new Dictionary<string, List<Peldatro.Camera.SettingsItemDescription>>();
            try
            {
                OnTemplateLoadingInProgress(this, 0);
                OnFileUploadInProgress(this, templateName, 0);

                // Items are grouped by their group name, and items without a group are skipped.
                foreach (var item in template)
                {
                    if (item.group != null)
                    {
                        if (!groupedTemplate.ContainsKey(item.group))
                        {
                            List<Peldatro.Camera.SettingsItemDescription> listItem = new List<Peldatro.Camera.SettingsItemDescription>();
                            listItem.Add(item);
                            groupedTemplate.Add(item.group, listItem);
                        }
                        else
                        {
                            groupedTemplate[item.group].Add(item);
                        }
                    }
                }
                OnTemplateLoadingInProgress(this, 5);
                OnFileUploadInProgress(this, templateName, 5);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            bool isNeedReset = false;
            SysOptions sysOptions = null;
            OnTemplateLoadingInProgress(this, 10);
            OnFileUploadInProgress(this, templateName, 10);
            foreach (var group in groupedTemplate.Keys)
            {
                // Progress restarts at 10 for each group, so only the "System." group reports 15.
                // The reported steps are 0, 5, 10, 15 and 82 percent.
                int percentProgress = 10;
                if (@group == "System.")
                {
                    try
                    {
                        sysOptions = (SysOptions)GetSysConfig();
                        foreach (var item in groupedTemplate[group])
                        {
                            if (item.name == "CameraTitle" && sysOptions.SysName != item.defstrval)
                            {
                                sysOptions.SysName = item.defstrval;
                                isNeedReset = true;
                            }
                        }
                        percentProgress += 5;
                    }
                    catch { }
                }
                OnTemplateLoadingInProgress(this, percentProgress);
                OnFileUploadInProgress(this, templateName, percentProgress);
            }
            // The name is written with SetSysConfig, with up to two tries; after both fail,
            // failure is reported and CameraTemplateLoadingException thrown.
            const int reTryCount = 2;
            for (int i = 0; i < reTryCount; i++)
            {
                try
                {
                    if (isNeedReset)
                    {
                        SetSysConfig(sysOptions);
                        isNeedReset = false;
                    }
                }
                catch
                {
                    isNeedReset = true;
                }

                OnTemplateLoadingInProgress(this, 82);
                OnFileUploadInProgress(this, templateName, 82);
                if (!isNeedReset)
                    break;
            }

            // Restores the event state seen at the start, because SetSysConfig may disconnect and
            // wait for the device in between.
            if (wasLocked)
                awaitReconnectEvent.Set();
            else
                awaitReconnectEvent.Reset();

            if (isNeedReset)
            {
                OnTemplateLoadingFinished(this, false);
                OnFileUploadFinished(this, templateName, false);
                throw new CameraTemplateLoadingException(_conString);
            }
            OnTemplateLoadingFinished(this, true);
            OnFileUploadFinished(this, templateName, true);
            return HHERR_CODE.HHERR_NOERROR;
        }

        public override void ReconnectVideoStream(TimeSpan timeout)
        {
            // Does nothing unless a reconnect is needed. After closing and the base delay, the
            // stream info resolution follows the current profile. If reopening throws,
            // GetVideoStreamWithConnect is used with the given timeout.
            if (!IsNeedReconnectVideoStream())
                return;
            CloseVideoStream();
            ReconnectVideoStreamDelay();
            streamInfo.Resolution.Representation = this.profiles.Current.Resolution.Representation;
            try
            {
                GetVideoStream();
            }
            catch (ThreadAbortException) { }
            catch (Exception)
            {
                GetVideoStreamWithConnect(timeout);
            }
        }

        public override HHERR_CODE GetVideoStream()
        {
            // Waits up to 10 s for the stream lock; if it is not obtained,
            // CameraStreamReceivingException is thrown before any work.
            bool isLocked = Monitor.TryEnter(videoStreamLockObject, 10 * 1000);
            if (!isLocked)
                throw new CameraStreamReceivingException(conString, new TimeoutException());
            try
            {
                // While reconnecting, the caller is told to poll. Any state other than Connected
                // or Connecting marks a stream request as pending and throws.
                if (status == ConStatus.Reconnect)
                {
                    return HHERR_CODE.hherr_code_needpolling;
                }
                else if (status != ConStatus.Connected && status != ConStatus.Connecting)
                {
                    _needGetVideoStreamFl = true;
                    CloseVideoStream();
                    throw new GetVideoStreamFromUnconnectedDeviceException(conString);
                }
                // An open source is reused, so repeated calls do not start a second stream.
                if (cameraSource != null)
                {
                    return HHERR_CODE.HHERR_NOERROR;
                }

                RefreshAvailableProfiles();
                currentSettings.Init(this);

                UpdateStreamInfo(currentSettings.VideoSettings);

                int connectionTimeout = NetworkTimeouts.GetHostAccessibleTimeoutByIP(_conString.ip);
                // Probes the RTSP TCP port with the per-IP host timeout before the source is
                // created.
                ConString.IsHostAndPortAccessible(_conString.ip, (ushort)streamInfo.RtspPort, connectionTimeout, AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                string uri = profiles.Current.Uri;

                // Multicast is selected by prefixing "mcast" to the profile URI.
                if (streamInfo.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.MULTICAST)
                {
                    uri = "mcast" + uri;
                }
                cameraSource = new RTSPSource(uri, _conString, streamInfo) { RTCPSendEnabled = true, RTCPSendInterval = Camera.RTCPSendInterval };
                if (streamInfo.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.UDP)
                {
                    cameraSource.GetParameterSendInterval = Camera.RTCPSendInterval;
                }
                // From here on, streamInfo is the source's own object, and InitCounts resets its
                // counters before the stream starts.
                streamInfo = cameraSource.StreamInfo;

                cameraSource.NewFrame += NewFrameReceived;
                cameraSource.CameraStreamStateChanged += CameraStreamStateChanged;
                streamInfo.InitCounts();

                cameraSource.Start("", "");
                // Settings are announced only when someone subscribed, which spares the extra
                // system info request otherwise. Success sets Connected; any failure sets Error
                // and closes the stream.
                if (cameraSettingsChanged != null)
                {
                    SysOptions info = (SysOptions)GetSysConfig();
                    SendCameraSettingsChanged(currentSettings.VideoSettings, info, _protocol);
                }
                status = ConStatus.Connected;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                status = ConStatus.Error;
                CloseVideoStream();
                throw new CameraStreamReceivingException(conString, ex);
            }
            finally
            {
                if (isLocked)
                    Monitor.Exit(videoStreamLockObject);
            }
            return HHERR_CODE.HHERR_NOERROR;
        }

        public override void CloseVideoStream()
        {
            // Proceeds even if the lock is not obtained within 10 s, and releases only a lock it
            // actually took.
            bool isLocked = Monitor.TryEnter(videoStreamLockObject, 10 * 1000);
            try
            {
                base.CloseVideoStream();
                CameraSourceDelete();
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new CameraStreamDisconnectionException(conString, ex);
            }
            finally
            {
                if (isLocked)
                    Monitor.Exit(videoStreamLockObject);
            }
        }

        protected void UpdateStreamInfo(params object[] values)
        {
            // Refreshes the video, RTSP and audio parts of streamInfo. Settings passed in are used
            // where they match, and the rest is read from the device.
            List<Exception> unhandled = new List<Exception>();
            try
            {
                // Connection failures and unauthorized replies match here. They abort the
                // remaining steps, while other failures are collected and the next part is still
                // tried. Either way one UpdateStreamInfoException is thrown at the end.
                Predicate<Exception> serviceExceptionPredicate = item => (item is WebException && ((WebException)item).Status == WebExceptionStatus.ConnectFailure) || item is CameraUnauthorizedResponseException;
                if (streamInfo == null)
                    streamInfo = new StreamInfo();
                SVSeriesVideoSettings videoSettings = null;
                SVSeriesAudioSettings audioSettings = null;
                RTSPConfig rtspConfig = null;
                if (values != null)
                {
                    foreach (var value in values)
                    {
                        if (value is SVSeriesVideoSettings)
                        {
                            videoSettings = (SVSeriesVideoSettings)value;
                        }
                        else if (value is SVSeriesAudioSettings)
                        {
                            audioSettings = (SVSeriesAudioSettings)value;
                        }
                        else if (value is RTSPConfig)
                        {
                            rtspConfig = (RTSPConfig)value;
                        }
                    }
                }
                try
                {
                    UpdateStreamInfoVideo(videoSettings);
                }
                catch (Exception ex)
                {
                    if (ex.CheckInnerException(serviceExceptionPredicate))
                        throw ex;
                    else
                        unhandled.Add(ex);
                }
                try
                {
                    UpdateStreamInfoRTSP(rtspConfig);
                }
                catch (Exception ex)
                {
                    if (ex.CheckInnerException(serviceExceptionPredicate))
                        throw ex;
                    else
                        unhandled.Add(ex);
                }
                if (_conString != null)
                {
                    streamInfo.ConString = _conString;
                    streamInfo.Port = _conString.port;
                }
                // An unsupported protocol falls back to RTSP_AUTO, which is also stored back in
                // Protocol.
                if (Protocol == VideoSource.NET_PROTOCOL_TYPE.NET_PROTOCOL_UNSUPPORTED)
                {
                    Protocol = VideoSource.NET_PROTOCOL_TYPE.RTSP_AUTO;
                }
                streamInfo.TransportProtocolType = Protocol;
                try
                {
                    UpdateStreamInfoAudio(audioSettings);
                }
                catch (Exception ex)
                {
                    if (ex.CheckInnerException(serviceExceptionPredicate))
                        throw ex;
                    else
                        unhandled.Add(ex);
                }
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                unhandled.Add(ex);
            }
            finally
            {
                if (unhandled.Count != 0)
                {
                    // One failure is wrapped directly; several are combined in an
                    // AggregateException first.
                    var ex = unhandled.Count > 1 ? new AggregateException(unhandled) : unhandled[0];
                    throw new UpdateStreamInfoException(conString, ex);
                }
            }
        }
        protected void UpdateStreamInfoAudio(SVSeriesAudioSettings value = null)
        {
            if (streamInfo == null)
                streamInfo = new StreamInfo();
            // Audio fields are filled only for models with audio support; for AAC the
            // bits-per-sample field is set to 2.
            if (IsAudioSupported)
            {
                if (value == null)
                    value = GetAudioSettings();
                if (value != null)
                {
                    streamInfo.AudioFormat = value.AudioFormat;
                    streamInfo.AudioSamplesPerSec = value.SampleRateValue;
                    if (streamInfo.AudioFormat == StreamFormat.AAC)
                    {
                        streamInfo.AudioBitsPerSample = 2;
                    }
                    // UpdateParams may stop listening and talk when the device has audio off.
                    UpdateParams(value.Clone());
                }
            }
        }
        protected void UpdateStreamInfoVideo(SVSeriesVideoSettings value = null)
        {
            if (streamInfo == null)
            {
                streamInfo = new StreamInfo();
            }
            if (value == null)
                value = (SVSeriesVideoSettings)GetVideoSettings();
            // The passed or fetched settings only gate the update; resolution, frame rate, codec
            // and bitrate come from the current profile.
            if (value != null)
            {
                if (streamInfo.Resolution == null || streamInfo.Resolution != Profiles.Current.Resolution)
                    streamInfo.Resolution = Profiles.Current.Resolution;
                streamInfo.Fps = Profiles.Current.FrameRate;
                streamInfo.VideoFormat = Profiles.Current.VideoFormat;
                streamInfo.VideoBitrate = (uint)Profiles.Current.Bitrate;
            }
        }
        protected void UpdateStreamInfoRTSP(RTSPConfig value = null)
        {
            if (streamInfo == null)
                streamInfo = new StreamInfo();
            if (value == null)
            {
                value = GetRTSPConfig();
            }
            if (value != null)
            {
                streamInfo.RtspPort = value.RTSPPort;
                // The RTSP port is stored in both the stream info and the connection string.
                this._conString.RtspPort = (ushort)value.RTSPPort;
            }
        }

        /// <summary>
        /// True while CameraSourceDelete tears the source down, so errors from a deliberate stop do
        /// not trigger a reset.
        /// </summary>
        [NonSerialized]
        private bool isSourceDisconnected;
        protected override void CameraStreamStateChanged(Peldatro.CameraStream.StreamState state, string note)
        {
            base.CameraStreamStateChanged(state, note);
            // On a stream error outside a teardown, the status becomes Reconnect, a reconnect is
            // marked as needed, and the source is reset on a background thread so this handler
            // returns at once. VideoStreamState is updated in every case.
            if (state == Peldatro.CameraStream.StreamState.Error && !isSourceDisconnected)
            {
                try
                {
                    Note.CameraStatusChangeNote = note;
                    status = ConStatus.Reconnect;
                    _needReconnect = true;
                    var resetSourceThread = new Thread(ResetCameraSourceMethod)
                    { Name = "Source reset thread for camera " + _conString.ip, IsBackground = true };
                    resetSourceThread.Start();
                }
                catch { }
            }
            VideoStreamState = state;
        }

        private void ResetCameraSourceMethod()
        {
            try
            {
                Exception fatalError = null;
                // The fatal error is taken from the source before it is deleted.
                if (cameraSource != null)
                {
                    fatalError = cameraSource.FatalError;
                    CameraSourceDelete();
                }
                // A fatal error ends in status Error. The exception goes through the async-call
                // event when that has subscribers and is published otherwise. Without a fatal
                // error, the stream is reopened through GetVideoStreamWithConnect with a zero
                // timeout.
                if (fatalError != null)
                {
                    if (asyncCallException != null)
                    {
                        OnAsyncCallException(this, new ExceptionDescription("ResetCameraSourceMethod",
                            new CameraStreamFatalException(_conString, fatalError)));
                    }
                    else
                        ExceptionManager.Publish(new CameraStreamFatalException(_conString, fatalError));
                    status = ConStatus.Error;
                }
                else
                {
                    GetVideoStreamWithConnect(TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                status = ConStatus.Error;
                ExceptionManager.Publish(new CameraStreamFatalException(_conString, ex));
            }
        }

        /// <summary>
        /// Serializes teardowns from Disconnect, CloseVideoStream and the reset thread, so the null
        /// check inside ensures the source is disposed only once.
        /// </summary>
        [NonSerialized]
        private readonly object cameraSourceDiscLockObj = new object();
        private void CameraSourceDelete()
        {
            lock (cameraSourceDiscLockObj)
            {
                if (cameraSource == null) return;
                // The flag is raised before SignalToStop, and the state handler is detached only
                // after it, so errors reported while stopping are ignored by
                // CameraStreamStateChanged. The 250 ms pause comes between stopping and disposing.
                isSourceDisconnected = true;
                cameraSource.NewFrame -= NewFrameReceived;
                cameraSource.SignalToStop();
                cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;
                Thread.Sleep(250);
                cameraSource.Dispose();

                cameraSource = null;
                isSourceDisconnected = false;
            }
        }

        private void NewFrameReceived(object sender, StreamFrame frame)
        {
            // Audio frames are dropped unless listening or talk is on.
            if (frame.IsAudio && !isAudioEnabled && !isTalkEnabled)
                return;
            try
            {
                OnFrameRecived(this, frame);
                if (isPictureCapturingOn && frame.IsVideo)
                {
                    lock (pictureBuffer)
                    {
                        // A key frame clears the buffer first, so it holds the latest key frame
                        // and the frames after it, each one copied into its own array.
                        if (frame.Type == FrameType.VideoI && pictureBuffer.Count > 0)
                        {
                            pictureBuffer.Clear();
                        }
                        byte[] buffer = new byte[frame.Length];
                        array.Copy(frame.Content, buffer, frame.Length);
                        pictureBuffer.Add(buffer);
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new FrameReceivingException(_conString, ex);
            }
        }

        public override IAMPlayer GetVideoPlayer()
        {
            GroundPlayer player = null;
            try
            {
                DateTime startGetStatus = DateTime.Now;
                // Waits up to about 10 s, in 100 ms steps, while the stream state is Error or
                // Undefined, and fails if it is still Error afterwards.
                while (VideoStreamState == Peldatro.CameraStream.StreamState.Error || VideoStreamState == Peldatro.CameraStream.StreamState.Undefined)
                {
                    Thread.Sleep(100);
                    if ((DateTime.Now - startGetStatus).TotalSeconds > 10)
                        break;
                }
                if (VideoStreamState == Peldatro.CameraStream.StreamState.Error)
                {
                    throw new UnknownStreamParamException(this._conString);
                }
                RefreshAvailableProfiles();
                VideoSource.IAMTextOverlay textOverlay = specificParams.textOverlay;
                // Stream info is refreshed from the cached settings before the player is built.
                // The player gets audio when listening or talk is on.
                UpdateStreamInfo(currentSettings.VideoSettings, currentSettings.AudioSettings);
                player = new GroundPlayer(_conString, streamInfo, IsAudioOn || IsTalkOn, (SpecialParams.IsImageCropEnabled & ImageCrop.Crop) == ImageCrop.Crop, textOverlay);
                player.PostprocessImage += OnPostprocessImage;
            }
            catch (ThreadAbortException) { }
            catch (VideoPlayerInitException ex) { throw ex; }
            catch (Exception ex)
            {
                throw new VideoPlayerInitException(_conString, ex);
            }
            return player;
        }

        public override IAMRecorder GetRecorder()
        {
            return new Peldatro.SVSeries.Recorder(this, true, isAudioEnabled, false);
        }

        public override HHERR_CODE Connect(ConString connectingParams)
        {
            // A missing address sets ConnectionError and throws.
            if (connectingParams == null || string.IsNullOrEmpty(connectingParams.ip))
            {
                status = ConStatus.ConnectionError;
                throw new ArgumentNullException("connectingParams");
            }
            // A connected camera with equal parameters is left as it is. While rebooting, the
            // request is remembered and HHNET_COM_ERROR returned.
            if (status == ConStatus.Connected && _conString.Equals(connectingParams))
            {
                return HHERR_CODE.HHERR_NOERROR;
            }
            else if (status == ConStatus.Rebooting)
            {
                _needConnectFl = true;
                isReconnecting = true;
                return HHERR_CODE.HHNET_COM_ERROR;
            }

            // Status is Reconnect when a reboot flagged reconnecting, otherwise Connecting.
            status = isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
            isReconnecting = false;
            conString = connectingParams;
            try
            {
                // When IsAccessibleCamera fails, the error code is returned without an exception
                // and a connect stays pending.
                if (!IsAccessibleCamera())
                {
                    _needConnectFl = true;
                    status = ConStatus.ConnectionError;
                    return HHERR_CODE.HHERR_SDK_ERR_VERIFYNOPASS;
                }
                // Camera info must be read before the alarm listeners start, because listener
                // choice depends on model support. Any failure sets ConnectionError and marks a
                // pending connect.
                FillCamInfo();
                AlarmConnect();
                base.Connect(this._conString);

                status = ConStatus.Connected;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                _needConnectFl = true;
                status = ConStatus.ConnectionError;
                throw new CameraConnectionException(_conString.ip, _conString.login, ex);
            }
            // Success sets awaitReconnectEvent, which UpdateFirmware and LoadTemplate wait on, and
            // clears the pending flags.
            awaitReconnectEvent.Set();
            _needReconnect = false;
            _needReboot = false;
            _needConnectFl = false;
            return HHERR_CODE.HHERR_NOERROR;
        }

        public override HHERR_CODE Disconnect()
        {
            if (_status == ConStatus.Disconnected)
            {
                return HHERR_CODE.HHERR_NOERROR;
            }
            // Every teardown step runs even if an earlier one fails, and the failures are summed
            // as bit codes: 1 base/audio, 2 stream source, 4 alarms, 16 status reset. For example,
            // a failing source and alarm teardown give 6.
            int disconnectionResult = 0;
            try
            {
                base.Disconnect();
                if (isAudioEnabled)
                {
                    StopAudio();
                }
                if (isTalkEnabled)
                {
                    StopOutAudio();
                }
            }
            catch (ThreadAbortException) { }
            catch
            {
                disconnectionResult += 1;
            }
            try
            {
                CameraSourceDelete();
            }
            catch (ThreadAbortException) { }
            catch
            {
                disconnectionResult += 2;
            }
            try
            {
                AlarmDisconnect();
            }
            catch (ThreadAbortException) { }
            catch
            {
                disconnectionResult += 4;
            }
            // While a reboot is pending, the status and security level are kept.
            if (!_needReboot)
            {
                try
                {
                    securityLevel = UserSecurityLevelType.Unknown;
                    status = ConStatus.Disconnected;
                }
                catch (ThreadAbortException) { }
                catch
                {
                    disconnectionResult += 16;
                }
            }
            profiles = null;
            _ptzCtrl = null;
            if (disconnectionResult != 0)
            {
                throw new CamDisconnectException(_conString, new Exception("Error code: " + disconnectionResult.ToString()));
            }
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Prepares the device's audio settings for listening, or for talk when isOutAudio is set.
        /// With no cached audio settings there is nothing to do and true is returned.
        /// </summary>
        protected bool RegulateAudioOnState(bool isOutAudio = false)
        {
            bool regResult = true;
            if (currentSettings.AudioSettings == null)
                return true;
            // Audio is switched on locally and marked as changed so that it is sent below.
            if (!currentSettings.AudioSettings.AudioOn.Value)
            {
                currentSettings.AudioSettings.AudioOn.Value = isAudioEnabledOnDevice = true;
                currentSettings.AudioSettings.AudioOn.IsValueChanged = true;
            }
            if (isOutAudio)
            {
                // Talk uses INPUT_OUTPUT when the range offers it, else HalfDuplex. Plain
                // listening changes an output-only mode to HalfDuplex.
                AudioModes neededMode = currentSettings.AudioSettings.AudioMode.Range.Any(x => x.Option == AudioModes.INPUT_OUTPUT) ? AudioModes.INPUT_OUTPUT : AudioModes.HalfDuplex;
                if (currentSettings.AudioSettings.AudioMode.Value != neededMode)
                {
                    currentSettings.AudioSettings.AudioMode.Value = neededMode;
                }
            }
            else
            {
                if (currentSettings.AudioSettings.AudioMode.Value == AudioModes.OUTPUT)
                {
                    currentSettings.AudioSettings.AudioMode.Value = AudioModes.HalfDuplex;
                }
            }
            if (currentSettings.AudioSettings.HasChanges)
            {
                // Changes are sent only with Administrator rights, followed by a stream reconnect
                // within 30 s. Without those rights they are rolled back, published as an error,
                // and false is returned.
                if (IsAudioSupported && securityLevel == UserSecurityLevelType.Administrator)
                {
                    try
                    {
                        SetAudioOptions(currentSettings.AudioSettings);
                        currentSettings.AudioSettings.AccepChanges();
                        ReconnectVideoStream(new TimeSpan(0, 0, 30));
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new CameraParamsSetException(conString, "AudioSettings", ex));
                        regResult = false;
                    }
                }
                else
                {
                    currentSettings.AudioSettings.RejectChanges();
                    ExceptionManager.Publish(new CameraParamsSetException(conString, "AudioSettings", new PermissionRestrictionException(conString, securityLevel)));
                    return false;
                }
            }
            return regResult;
        }

        public override int StartAudio()
        {
            lock (audioLockObject)
            {
                // Listening is only a local flag that NewFrameReceived reads. Returns 0 in every
                // case, and the flag stays unset while a reboot is pending.
                if (!RegulateAudioOnState())
                    isAudioEnabledOnDevice = true;

                if (_needReboot || status == ConStatus.Rebooting)
                    return 0;
                isAudioEnabled = true;
                return 0;
            }
        }

        public override int StopAudio()
        {
            lock (audioLockObject)
            {
                isAudioEnabled = false;
                return 0;
            }
        }

        public override int StartOutAudio(IFrameProviderFactory frameProviderFactory = null)
        {
            lock (audioLockObject)
            {
                // Requires Connected, otherwise returns -1.
                if (status != ConStatus.Connected)
                    return -1;
                RegulateAudioOnState(true);

                if (_needReboot || status == ConStatus.Rebooting)
                    return 0;

                try
                {
                    // A running talk session is stopped first. Because StopOutAudio also clears
                    // listening, StartAudio is called again below.
                    if (isTalkEnabled || talkHandler != null)
                    {
                        StopOutAudio();
                    }

                    if (talkHandler == null)
                    {
                        talkHandler = GetTalkHandler();
                    }
                    if (talkHandler != null)
                    {
                        talkHandler.SetFrameProviderFactory(frameProviderFactory);
                        talkHandler.AsyncError += TalkHandler_AsyncError;
                        talkHandler.RawFrameReceived += TalkHandler_RawFrameReceived;
                        talkHandler.Start(streamInfo);
                    }
                    if (!isAudioEnabled)
                        StartAudio();
                    isTalkEnabled = true;
                }
                catch (TalkInitException) { throw; }
                catch (Exception ex)
                {
                    if (talkHandler != null)
                    {
                        try
                        {
                            talkHandler.AsyncError -= TalkHandler_AsyncError;
                            talkHandler.RawFrameReceived -= TalkHandler_RawFrameReceived;
                            talkHandler.Dispose();
                        }
                        catch { }
                        finally
                        {
                            talkHandler = null;
                        }
                    }
                    throw new TalkInitException(_conString, ex);
                }
                return 0;
            }
        }

        public override int StopOutAudio()
        {
            lock (audioLockObject)
            {
                // Stopping talk also stops listening. The handler is always set to null, even if
                // its Dispose throws.
                isAudioEnabled = false;
                isTalkEnabled = false;

                try
                {
                    if (talkHandler != null)
                    {
                        talkHandler.AsyncError -= TalkHandler_AsyncError;
                        talkHandler.RawFrameReceived -= TalkHandler_RawFrameReceived;
                        talkHandler.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    throw new TalkStopException(_conString, ex);
                }
                finally
                {
                    talkHandler = null;
                }
                return 0;
            }
        }

        private void TalkHandler_RawFrameReceived(object sender, TalkHandlerFrameEventArgs e)
        {
            // The frame is copied so the captured-audio event owns its data.
            Peldatro.Camera.CapturedAudioFrame frame = new Peldatro.Camera.CapturedAudioFrame();
            frame.AudioData = new byte[e.Frame.Length];
            Buffer.BlockCopy(e.Frame, 0, frame.AudioData, 0, e.Frame.Length);
            OnCapitureAudioFrameRecived(this, frame);
        }

        private void TalkHandler_AsyncError(object sender, TalkHandlerErrorEventArgs e)
        {
            OnAsyncCallException(this, new ExceptionDescription("talkHandler_Error", new TalkProcessException(conString, e.Error)));
        }
        public override ITalkHandler GetTalkHandler()
        {
            return new Peldatro.SVSeries.TalkHandler(_conString, NetworkTimeouts);
        }

        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            // Skipped while already rebooting. The connected state is taken before the reboot
            // request is sent.
            if (status == ConStatus.Rebooting)
                return;
            bool isConnected = status == ConStatus.Connected;

            if (sendRequestToDevice)
            {
                string request = AdminCGI + "?action=reboot.system.maintenance";
                try
                {
                    HttpSource.GetCameraResponse(request, _conString, NetworkTimeouts);
                }
                catch (ThreadAbortException) { }
                catch (Exception ex)
                {
                    throw new CameraRebootException(_conString, ex);
                }
            }

            // A connected camera either waits for the device to return (marked as reconnecting) or
            // simply disconnects.
            if (isConnected)
            {
                if (waitForAvialability)
                {
                    isReconnecting = true;
                    DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
                }
                else
                    Disconnect();
            }
        }

        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            // Requires Administrator rights. saveNetworkSettings chooses loaddefault, which keeps
            // network settings, over loadfactory.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            try
            {
                HttpSource.GetCameraResponse(AdminCGI + "?action=" + (saveNetworkSettings ? "loaddefault" : "loadfactory") + ".system.maintenance",
                    _conString, NetworkTimeouts);

                var defaultCon = GetDefaultConnectOptions().DefaultConString;
                // With the network kept, the connection string is cloned and, on models that reset
                // accounts, given the default credentials. After a factory reset it becomes the
                // default connection unless the model defaults to DHCP. Camera info must then be
                // read again.
                if (saveNetworkSettings)
                {
                    _conString = ((ConString)_conString.Clone());
                    if (CamSupportFunctions.IsResetAccountsByDefault)
                    {
                        _conString.login = defaultCon.login;
                        _conString.password = defaultCon.password;
                    }
                }
                else
                {
                    if (!CamSupportFunctions.IsDHCPOnByDefault)
                        _conString = defaultCon;
                }
                networkSettings.infoFilled = false;
                networkSettings.networkFilled = saveNetworkSettings;

                if (waitForAvialability)
                {
                    if (status == ConStatus.Connected || status == ConStatus.Reconnect)
                    {
                        // _needReboot stays set for the whole wait; Disconnect in this class keeps
                        // the status and security level while it is set.
                        _needReboot = true;
                        DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                        _needReboot = false;
                    }
                }
                else
                {
                    if (status == ConStatus.Connected || status == ConStatus.Reconnect)
                        Disconnect();
                }

            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                throw new SetDefaultCameraParameterException(_conString, ex);
            }
        }

        protected override BaseMaintenanceManager CreateMaintenanceManagerImpl()
        {
            return new MaintenanceManagerSVSeries(this);
        }

        protected override IIOControllerManager CreateIOControllerManagerImpl()
        {
            // Returns null when the model has no output sensor.
            if (!Capabilities.IOControllerManagerSupported)
            {
                return null;
            }
            return new IOControllerManagerSVSeries(this);
        }

        public override void UpdateFirmware(string fullPath, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new ArgumentNullException("fullPath");
            }
            // Requires Administrator rights, an existing file whose name CheckFirmwareModel
            // accepts, and no upload already running (a non-empty _uploadPath means one is).
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);
            FileInfo file = new FileInfo(fullPath);
            if (!file.Exists)
            {
                throw new FileNotFoundException(string.Format(ErrorMessages.FileNotFoundException, fullPath));
            }
            if (CheckFirmwareModel(file.FullName) != CheckFirmwareStates.OK)
            {
                throw new UnknownFirmwareTypeException(file.Name);
            }
            if (!string.IsNullOrEmpty(_uploadPath))
            {
                throw new BeingCurrentlyUpgradedException(_conString);
            }
            var ct = cancelSource?.Token ?? CancellationToken.None;
            bool isReady = false;

            try
            {
                ct.ThrowIfCancellationRequested();
                updateInProgress = true;
                _uploadPath = file.FullName;
                _uploadPercent = 0;
                // One-shot 1-second ticks advance progress while the file uploads.
                fileUploadProgressTimer = new System.Timers.Timer(1000) { AutoReset = false };
                fileUploadProgressTimer.Elapsed += fileUploadProgressTimer_Elapsed;
                fileUploadProgressTimer.Start();
                HttpSource.GetCameraResponse("/vb.htm?language=ie&keepconfig=1", conString, 100000, 0);
                UploadFile(file, cancelSource);

                ct.ThrowIfCancellationRequested();
                updateInProgress = false;

                // After the upload, progress is paced to reach 100 over 1.5 times the ready
                // timeout. Example: a 2-minute timeout gives 180 s, and at 80 percent the timer
                // ticks every 180000 / 20 = 9000 ms.
                TimeSpan timeout = new TimeSpan((long)(this.TimeoutDefinitions.FirmwareUpdateReadyTimeout.Ticks * 1.5));
                fileUploadProgressTimer.Interval = timeout.TotalMilliseconds / (100 - _uploadPercent);
                fileUploadProgressTimer.Start();
                DisconnectAndStartWaitingForAvialability(this.TimeoutDefinitions.FirmwareUpdateReadyTimeout,
                    ConnectInterval.Add(TimeSpan.FromMinutes(1)));
                TimeSpan delay = timeout;
                // When the base recorded reboot info, the wait is its total interval plus 5 s
                // instead.
                if (rebootInfo != null)
                {
                    delay = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000);
                }

                // Blocks until the camera reconnects and sets the event, or until the delay
                // passes; cancellation and thread aborts return quietly.
                isReady = awaitReconnectEvent.Wait(delay, ct);
            }
            catch (ThreadAbortException) { return; }
            catch (OperationCanceledException) { return; }
            catch (Exception ex)
            {
                throw new FirwareUpdateException(conString, ex);
            }
            finally
            {
                if (fileUploadProgressTimer != null)
                {
                    fileUploadProgressTimer.Stop();
                    fileUploadProgressTimer.Elapsed -= fileUploadProgressTimer_Elapsed;
                    fileUploadProgressTimer.Dispose();
                    fileUploadProgressTimer = null;
                }
                updateInProgress = false;
                _uploadPath = "";
                _uploadPercent = 0;
                // Sets the event if the camera did not return in time, so other waiters are not
                // left blocked; upload state is always cleared and the result reported.
                if (!isReady)
                    awaitReconnectEvent.Set();
                OnFileUploadFinished(this, file.FullName, isReady);
            }
        }

        /// <summary>
        /// Posts the file as a hand-built multipart/form-data body with preemptive Basic
        /// authentication. Cancellation returns without error, and the request is always aborted at
        /// the end.
        /// </summary>
        protected virtual void UploadFile(FileInfo fileInfo, CancellationTokenSource cancelSource = null, string requestStr = null)
        {
            var ct = cancelSource?.Token ?? CancellationToken.None;
            HttpWebRequest httpWebRequest = null;
            try
            {
                ct.ThrowIfCancellationRequested();
                if (string.IsNullOrEmpty(requestStr))
                {
                    requestStr = string.Format("http://{0}/{1}", _conString.HttpHost, "update.cgi");
                }

                httpWebRequest = (HttpWebRequest)WebRequest.Create(requestStr);
                httpWebRequest.Method = "POST";
                httpWebRequest.ProtocolVersion = HttpVersion.Version11;
                string base64String = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(_conString.login + ":" + _conString.password));
                httpWebRequest.Headers.Set("Authorization", base64String);

                string boundary = Guid.NewGuid().ToString();
                httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundary;

                string templateStart = "--" + boundary + "\r\n";
                templateStart += "Content-Disposition: form-data; name=\"file\"; filename=\"" + fileInfo.Name + "\"\r\n";
                templateStart += "Content-Type: application/octet-stream\r\n\r\n";
                byte[] startTemplateBinary = Encoding.UTF8.GetBytes(templateStart);
                string templateEnd = "\r\n--" + boundary + "--\r\n";
                byte[] endTemplateBinary = Encoding.UTF8.GetBytes(templateEnd);

                // Write buffering is off, so the exact length (header + file + trailer) must be
                // set before writing.
                httpWebRequest.ContentLength = startTemplateBinary.Length + fileInfo.Length + endTemplateBinary.Length;
                httpWebRequest.ServicePoint.Expect100Continue = false;
                httpWebRequest.AllowWriteStreamBuffering = false;
                httpWebRequest.KeepAlive = true;
                // Connect and read/write timeouts of 420000 ms, that is 7 minutes.
                httpWebRequest.Timeout = 420000;
                httpWebRequest.ReadWriteTimeout = 420000;

                DateTime dtStart = DateTime.UtcNow;
                if (log.IsDebugEnabled)
                {
                    log.DebugFormat(LogMessages.Log_FirmwareFileUploadStart, conString.ip, MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---", fileInfo.Name);
                }
                try
                {
                    var stream = httpWebRequest.GetRequestStream();

                    stream.Write(startTemplateBinary, 0, startTemplateBinary.Length);

                    using (FileStream fileStream = new FileStream(fileInfo.FullName, FileMode.Open, FileAccess.Read))
                    {
                        // The file is streamed in 4 KB chunks, with a cancellation check before
                        // each write.
                        byte[] data = new byte[1024 * 4];
                        int bytesRead = fileStream.Read(data, 0, data.Length);
                        while (bytesRead > 0)
                        {
                            ct.ThrowIfCancellationRequested();
                            stream.Write(data, 0, bytesRead);
                            bytesRead = fileStream.Read(data, 0, data.Length);
                        }
                    }
                    stream.Write(endTemplateBinary, 0, endTemplateBinary.Length);

                    using (var httpResponse = httpWebRequest.GetResponse())
                    {

                        ct.ThrowIfCancellationRequested();
                        using (StreamReader streamReader = new StreamReader(httpResponse.GetResponseStream()))
                        {
                            string fout = streamReader.ReadToEnd();
                            ct.ThrowIfCancellationRequested();
                            // A reply body containing "5 mismatch" raises WrongChecksumException.
                            if (fout.IndexOf("5 mismatch") >= 0)
                                throw new WrongChecksumException(null);
                        }
                    }
                }
                finally
                {
                    if (log.IsDebugEnabled)
                    {
                        log.DebugFormat(LogMessages.Log_FirmwareFileUploadFinish, conString.ip, MacAddress != null ? MACAddress.MacAddressToString(MacAddress, ":") : "---", fileInfo.Name, DateTime.UtcNow - dtStart);
                    }
                }
            }
            catch (ThreadAbortException) { return; }
            catch (OperationCanceledException) { return; }
            catch (Exception ex)
            {
                var webEx = ex as WebException;
                if (webEx != null)
                {
                    var response = webEx.Response as HttpWebResponse;
                    // An HTTP 404 reply is reported as FirmwareDowngradeNotAllowedException inside
                    // CameraUploadFileException.
                    if (response != null && response.StatusCode == HttpStatusCode.NotFound)
                    {
                        ex = new FirmwareDowngradeNotAllowedException(ex);
                    }
                }
                throw new CameraUploadFileException(fileInfo.Name, _conString, ex);
            }
            finally
            {
                if (httpWebRequest != null)
                {
                    httpWebRequest.Abort();
                }
            }
        }
        private void fileUploadProgressTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // The timer is one-shot, so each tick restarts it. While the upload runs, progress
            // stops at 80: the tick neither increments nor restarts, so the timer stays idle until
            // UpdateFirmware starts it again. Progress ends at 100.
            if (_uploadPercent < 100)
            {
                if (!(updateInProgress && _uploadPercent == 80))
                {
                    _uploadPercent++;
                    try
                    {
                        OnFileUploadInProgress(this, _uploadPath, _uploadPercent);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new EventProcessingException("FileUploadInProgress", this._conString, ex));
                    }
                    if (fileUploadProgressTimer != null)
                        fileUploadProgressTimer.Start();
                }
            }
        }

        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            return new[] { new FirmwareFileType("Firmware (MSFImage_*.*.*.*)", "MSFImage_*.*.*.*") };
        }

        public override CheckFirmwareStates CheckFirmwareVersion(string fullPath)
        {
            // No version check is made; every file is accepted.
            return CheckFirmwareStates.OK;
        }

        public override CheckFirmwareStates CheckFirmwareModel(string fullPath)
        {
            CheckFirmwareStates result = CheckFirmwareStates.AnotherFirmwareFile;
            string fileName = Path.GetFileName(fullPath);
            // Requires names that start with MSFImage_ followed by four dot-separated numbers.
            if (!Regex.Match(fileName, @"^MSFImage_\d+\.\d+\.\d+\.\d+").Success)
                return result;

            if (fileName[9] != '3' && fileName[9] != '4' && fileName[9] != '5' && fileName[9] != '6')
                return result;
            return CheckFirmwareStates.OK;
        }

        #region PTZ

        protected IAMPTZ getPtzCtrl()
        {
            if (!isPTZSupported)
            {
                return null;
            }
            return new Peldatro.SVSeries.PTZ(this);
        }

        public override VideoSource.PTZProtocolConfig GetPTZProtocolConfig()
        {
            // Returns null without PTZ and requires Operator level or above. The device reply only
            // confirms access and is not parsed, so an empty config is returned.
            if (!isPTZSupported)
            {
                return null;
            }

            CheckSecurityLevel(sl => sl >= UserSecurityLevelType.Operator);
            VideoSource.PTZProtocolConfig protocolConfig = new VideoSource.PTZProtocolConfig();
            try
            {
                HttpSource.GetCameraResponse(OperatorCGI + "?action=get.camera.ptz&format=inf", _conString, NetworkTimeouts);
                return protocolConfig;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetPTZProtocolConfig", ex);
            }
        }
        #endregion
        protected bool GetVcaLicenseStatus()
        {
            bool isAvailable = false;
            try
            {
                var dic = HttpSource.GetCameraResponse(OperatorCGI + "?action=get.vca.license&format=inf", _conString, NetworkTimeouts).BodyLines;
                string key = "vca_license_status";
                if (dic.Contains(key))
                {
                    // True only when the licence status is "1"; a missing key gives false.
                    isAvailable = dic[key].ToString() == "1";
                }
                return isAvailable;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(this._conString, "GetVcaLicenseStatus", ex);
            }
        }
        /// <summary>
        /// Null until first requested, and NonSerialized, so it is read from the device again after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private bool? vcaAvailable;
        protected bool VcaAvailable()
        {
            // The device is asked once and the answer cached, with any failure counting as
            // unavailable; FillCamInfo recomputes the value on each call.
            if (!vcaAvailable.HasValue)
            {
                try
                {
                    vcaAvailable = CamSupportFunctions.IsVcaSupported && GetVcaLicenseStatus();
                }
                catch
                {
                    vcaAvailable = false;
                }
            }
            return vcaAvailable.Value;
        }

        void UpdateCamModelFromMarketingModel(string deviceModelName, SVFirmwareVersion fv)
        {
            // Requires a model name and a parsed firmware version. For one reported model name,
            // firmware platforms 43 and 45 map to other model names. Whenever the resulting
            // CamModel differs from the reported name, the reported name is kept as
            // MarketingModel.
            if (string.IsNullOrEmpty(deviceModelName)) throw new ArgumentInvalidException(nameof(deviceModelName));
            if (fv == null || !fv.IsParseSuccess) throw new ArgumentInvalidException(nameof(fv));
            if (deviceModelName == "BV3270")
            {
                switch (fv.Platform)
                {
                    case 43:
                        CamModel = "SV2215M";
                        break;
                    case 45:
                        CamModel = "SV2218M";
                        break;
                }
            }
            if (CamModel != deviceModelName)
                MarketingModel = deviceModelName;
        }
    }
}
