/*
 * Builds and describes a BD-series camera object. The constructors fill connection, identity and
 * network settings from one of four sources: a model name, a discovered device record, an existing
 * settings object or serialized data. Capability properties answer from model lookups in
 * XmlParser, from the firmware suffix or from the PTZ controller. The network settings and display
 * profile key setters copy the new value into the shared joint parameters and call SendMessage on
 * the joint-use element under its lock. The firmware versions of three modules are fetched over
 * HTTP the first time they are read, and the alarm event accessors connect or disconnect the alarm
 * listener as subscribers come and go.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using Peldatro;
using Peldatro.AudioFilter;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.Log4net;
using Peldatro.MotionDetection;
using Peldatro.NetworkDeviceInfo;
using Peldatro.RTP;
using log4net;
using VideoSource;

namespace Peldatro.BDSeries
{
    public partial class Camera : BaseCamera, IJointUseElementProvider, ISerializable
    {
        #region Private Fields

        private ushort motionDetectorCount = 1;

        /// <summary>
        /// Fields marked [NonSerialized] are skipped by the deserialization constructor, so they
        /// keep the fresh values their initializers give when that constructor chains to the
        /// default one.
        /// </summary>
        [NonSerialized]
        private Dictionary<string, DateTime> settingsUpdateTimestamps = new Dictionary<string, DateTime>();

        [NonSerialized]
        private ManualResetEventSlim timerStopEvent = new ManualResetEventSlim();

        private string sharedFileName = "";
        [NonSerialized]
        private object cameraSourceDiscLockObj = new object();

        [NonSerialized]
        private BDSettingsContainer currentSettings = new BDSettingsContainer();

        [NonSerialized]
        private TextOverlay curTextOverlay = new TextOverlay();
        /// <summary>
        /// Serialized with the camera; a non-empty Title here takes precedence over the base
        /// CameraTitle.
        /// </summary>
        public CameraTypeSpecificParameters cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

        [NonSerialized]
        private object eptzLockObj = new object();

        [NonSerialized]
        private object jointUseElementLock = new object();

        [NonSerialized]
        private bool isRTSPUsed = true;

        /// <summary>
        /// Exposed unchanged through IsRelationshipVerificationNeeded.
        /// </summary>
        private bool isRelationshipVerificationNeeded = true;
        /// <summary>
        /// Caches for the three lazily loaded firmware version properties. An empty value means
        /// "not loaded yet", so every read retries the HTTP fetch until a non-empty value is
        /// stored.
        /// </summary>
        private string _BD133FwSwitchVersion = string.Empty;
        private string _BD133FwMainVersion = string.Empty;
        private string _BD133FwModuleVersion = string.Empty;
        /// <summary>
        /// Serializes concurrent InitBD133ModulesInfo calls, so only one HTTP fetch runs at a time.
        /// </summary>
        private object BD133InitLock = new object();
        /// <summary>
        /// Combined with the XML SensorAlarm flag in IsSensorSupport; clearing it hides sensor
        /// support even for models the catalogue marks as supported.
        /// </summary>
        private bool isSensorSupport = true;
        private List<StreamFormat> availableStreamFormats = new List<StreamFormat>();

        #endregion
        #region Constructors

        /// <summary>
        /// Every other constructor chains here with a null model. A model is applied only when it
        /// is non-empty, because assigning CamModel also runs UpdateJointUseElement.
        /// </summary>
        public Camera(string camModel = null)
        {
            lockAlarmListener = new object();
            // The series type is written to both _type and the network settings so the two always
            // agree.
            NetworkSettings.CameraSeries = _type = CamType.BDSeries;
            isMotionDetectorSupport = true;
            if (!string.IsNullOrEmpty(camModel))
            {
                CamModel = camModel;
                NetworkSettings.CameraModel = camModel;
            }
            // Reconnect interval of 2 minutes 30 seconds, that is 150 seconds.
            _connectInterval = new TimeSpan(0, 2, 30);
        }

        /// <summary>
        /// The default constructor runs first, so non-serialized fields such as the lock objects
        /// are fresh. The loop then restores every field that info.ObjectType.GetFields reports for
        /// this instance, except those marked [NonSerialized]. If a field name is missing from
        /// info, GetValue throws a SerializationException.
        /// </summary>
        public Camera(SerializationInfo info, StreamingContext context)
            : this((string)null)
        {
            foreach (FieldInfo fieldInfo in info.ObjectType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (!fieldInfo.IsNotSerialized)
                    fieldInfo.SetValue(this, info.GetValue(fieldInfo.Name, fieldInfo.FieldType));
            }
        }

        /// <summary>
        /// Login and password fall back to empty strings when the record has none. The channel
        /// number is set to 1 here, although conString takes the record's Channel.
        /// </summary>
        public Camera(DeviceInfo camInfo)
            : this((string)null)
        {
            conString = new ConString { ip = camInfo.IPAddress, port = (ushort)camInfo.WebPort, channel = camInfo.Channel, login = camInfo.Login ?? "", password = camInfo.Password ?? "" };
            // Cloned so that later changes to the record's array do not alter this camera's MAC,
            // which also serves as the camera ID.
            _macAddress = (byte[])camInfo.MacAddress.Clone();
            _CamID = _macAddress;
            CamModel = camInfo.Model;
            // The firmware version is parsed only when the record supplies one; otherwise it keeps
            // its default.
            if (!string.IsNullOrEmpty(camInfo.FirmwareVersion))
                FirmwareVersion = new BDFirmwareVersion(camInfo.FirmwareVersion);
            DeviceName = camInfo.Name;
            channelNum = 1;
            NetworkSettings.CameraModel = camInfo.Model;
            NetworkSettings.CameraName = camInfo.Name;
            NetworkSettings.Mask = camInfo.Mask;
            NetworkSettings.conString.ip = camInfo.IPAddress;
            NetworkSettings.conString.port = Convert.ToUInt16(camInfo.WebPort);
            NetworkSettings.MACAddress = _macAddress;
            NetworkSettings.DNS = camInfo.DNS;
            NetworkSettings.Gateway = camInfo.Gateway;
        }

        /// <summary>
        /// Writes _camModel directly rather than through CamModel, so the joint-use element is not
        /// updated here. NetworkSettings is assigned last through the overridden setter, which
        /// forwards it to the joint parameters when they exist.
        /// </summary>
        public Camera(ConString conString, uint channelNum, CameraNetworkSettings networkSettings)
            : this((string)null)
        {
            this.conString = conString;
            _macAddress = networkSettings.MACAddress;
            _CamID = _macAddress;
            _camModel = networkSettings.CameraModel;
            DeviceName = networkSettings.CameraName;
            this.channelNum = channelNum;

            NetworkSettings = networkSettings;
        }

        #endregion

        #region Static

        /// <summary>
        /// Exact membership test of the model string in BDSeriesModels.
        /// </summary>
        public static bool IsBDSeriesModel(string model)
        {
            return BDSeriesModels.Contains(model);
        }

        #endregion

        #region redefined behavior

        /// <summary>
        /// Builds the UI description of the H264 bitrate setting. The default comes from the
        /// current settings and the range starts as 64–20480. The range is replaced by the first
        /// profile whose name starts with "H264" in any case and whose minimum and maximum are both
        /// positive. For example, with profiles "MJPEG" and "h264_main" (128..8192), the MJPEG
        /// profile is skipped and the range becomes 128–8192.
        /// </summary>
        private SettingsItemDescription H264BitrateSetting(BDSeriesVideoSettings videoOptions)
        {
            var h264BitrateSetting = new SettingsItemDescription();
            h264BitrateSetting.defval = Convert.ToInt32(currentSettings.Bitrate_H264);
            h264BitrateSetting.name = "Bitrate_H264";
            h264BitrateSetting.group = "Video.";
            h264BitrateSetting.ruPath = "Видео.Битрейт H264";
            h264BitrateSetting.enPath = "Video.H264 bitrate";
            h264BitrateSetting.type = SettingsItemTypes.Integer;

            h264BitrateSetting.minval = 64;
            h264BitrateSetting.maxval = 20480;
            if (Profiles != null)
            {
                foreach (BDProfileInfo profile in Profiles)
                {
                    if (profile.Name.ToUpper().StartsWith("H264") && (profile.MinBitrate > 0) && (profile.MaxBitrate > 0))
                    {
                        h264BitrateSetting.minval = profile.MinBitrate;
                        h264BitrateSetting.maxval = profile.MaxBitrate;
                        break;
                    }
                }
            }
            return h264BitrateSetting;
        }

        /// <summary>
        /// Returns -1 when the camera has no I/O controller manager. In that case the setter does
        /// nothing.
        /// </summary>
        private int NumberOfOutputs
        {
            get
            {
                if (Capabilities.IOControllerManagerSupported)
                    return IOControllerManagerBDSeries.NumberOfOutputs;
                else
                    return -1;
            }
            set
            {
                if (Capabilities.IOControllerManagerSupported)
                    IOControllerManagerBDSeries.NumberOfOutputs = value;
            }
        }

        public override bool IsAutoStopPTZBrush
        {
            get 
            {
                string camModel = this.CamModel;
                var ret = false;
                // True only for these four model constants; every other model reports false.
                ret = camModel == B89X_3218 || camModel == B89R_3270Z18 || camModel == B89R_5260Z18 || camModel == B89R_3595Z33;
                return ret;
            }
        }

        public bool IsEPTZAvailable
        {
            // Requires a profile list whose current profile has key "0" and a resolution that
            // supports EPTZ. The null-conditional on Current makes the comparison false before the
            // indexer is reached.
            get { return (this.profiles != null) && (this.profiles.Current?.ProfileKey == "0") && BDSeriesVideoSettings.IsEPTZResolutionSupported(this.profiles[this.profiles.Current.Index].Resolution); }
        }

        public override bool isEPTZSupported
        {
            // False when no model is known; otherwise the answer comes from the XML catalogue
            // entry for the model.
            get { return (_camModel!=null && XmlParser.Instance.GetBoolean(_camModel, XmlRequests.EptzSupport)); }
        }

        public bool hasDuplexAudio
        {
            // False for any model ending in "D" (ordinal comparison) and for the BD4330DS
            // constant. Reading CamModel may trigger FillCamInfo.
            get { return !CamModel.EndsWith("D", StringComparison.Ordinal) && CamModel != BD4330DS;  }
        }

        public override INetworkTimeoutAggregator NetworkTimeouts
        {
            get
            {
                // The summand timeout is applied again on every read, so a firmware version or
                // model learned later takes effect.
                RegulateSummandNetworkTimeout(base.NetworkTimeouts as SumNetworkTimeoutAggregator);
                return base.NetworkTimeouts;
            }
            set
            {
                // Null is rejected. Any aggregator that is not already a
                // SumNetworkTimeoutAggregator is wrapped in one, so the getter's cast always finds
                // one.
                if (value == null)
                    throw new ArgumentNullException(nameof(NetworkTimeouts));
                if (value is SumNetworkTimeoutAggregator)
                    base.NetworkTimeouts = value;
                else
                    base.NetworkTimeouts = new SumNetworkTimeoutAggregator(value);
                RegulateSummandNetworkTimeout(base.NetworkTimeouts as SumNetworkTimeoutAggregator);
            }
        }

        public override TimeSpan RebootInterval
        {
            get
            {
                // An interval of exactly 10 seconds is treated as unset and replaced: 50 seconds
                // for NSX or NSXp firmware, 30 seconds otherwise. The result is stored, so later
                // reads keep it even if the firmware becomes known afterwards.
                if (_rebootInterval.TotalSeconds == 10)
                {
                    _rebootInterval = IsNSX
                        ? new TimeSpan(0, 0, 50)
                        : new TimeSpan(0, 0, 30);
                }
                return _rebootInterval;
            }
        }

        /// <summary>
        /// Sets the extra request timeout from the catalogue's RequestTimeOut entry for this
        /// firmware and model. It falls back to 120000 when the firmware version is unknown or the
        /// entry is empty. A non-numeric entry makes Convert.ToInt32 throw.
        /// </summary>
        private void RegulateSummandNetworkTimeout(SumNetworkTimeoutAggregator value)
        {
            if (value != null)
            {
                if (_FirmwareVersion != null)
                {
                    var timeout = XmlParser.Instance.GetCamInfo(FirmwareVersion, CamModel, XmlRequests.RequestTimeOut, "");
                    value.SummandRequestTimeout = !String.IsNullOrEmpty(timeout)
                                                        ? Convert.ToInt32(timeout)
                                                        : 120000;
                }
                else
                    value.SummandRequestTimeout = 120000;
            }
        }

        public override bool IsAudioEnabled
        {
            get { return isAudioEnabled; }
        }

        public override bool IsTalkEnabled
        {
            get { return isTalkEnabled; }
        }

        public override CameraNetworkSettings NetworkSettings
        {
            get
            {
                return base.NetworkSettings;
            }
            set
            {
                // An equal value returns early, so nothing is rebroadcast to the joint-use
                // element.
                if (base.NetworkSettings == value)
                    return;
                base.NetworkSettings = value;
                // Under the joint lock, the value is copied into the shared parameters before
                // SendMessage, so receivers read the new value.
                if (jointParameters != null)
                    lock (jointUseElementLock)
                    {
                        jointParameters.NetworkSettings = value;
                        jointUseElement.SendMessage(this, BDJointParametersMessage.NetworkSettings);
                    }
            }
        }

        public override string DisplayOnFullScreenProfileKey
        {
            get
            {
                return base.DisplayOnFullScreenProfileKey;
            }
            set
            {
                // Same forwarding pattern as NetworkSettings, for the full-screen profile key.
                if (base.DisplayOnFullScreenProfileKey == value)
                    return;
                base.DisplayOnFullScreenProfileKey = value;
                if (jointParameters != null)
                    lock (jointUseElementLock)
                    {
                        jointParameters.DisplayOnFullScreenProfileKey = value;
                        jointUseElement.SendMessage(this, BDJointParametersMessage.DisplayOnFullScreenProfileKey);
                    }
            }
        }

        public override string DisplayOnMultyScreenProfileKey
        {
            get
            {
                return base.DisplayOnMultyScreenProfileKey;
            }
            set
            {
                // Same forwarding pattern as NetworkSettings, for the multi-screen profile key.
                if (base.DisplayOnMultyScreenProfileKey == value)
                    return;
                base.DisplayOnMultyScreenProfileKey = value;
                if (jointParameters != null)
                    lock (jointUseElementLock)
                    {
                        jointParameters.DisplayOnMultyScreenProfileKey = value;
                        jointUseElement.SendMessage(this, BDJointParametersMessage.DisplayOnMultyScreenProfileKey);
                    }
            }
        }

        public EptzDewarper EPTZDewarper
        {
            get
            {
                // Double-checked lazy creation under eptzLockObj creates at most one dewarper. The
                // property stays null while the model does not support EPTZ.
                if (eptzDewarper == null && isEPTZSupported)
                {
                    lock (eptzLockObj)
                    {
                        if (eptzDewarper == null)
                            eptzDewarper = new EptzDewarper(this);
                    }
                }
                return eptzDewarper;
            }
        }

        public JointUseElement GetJointUseElement()
        {
            return jointUseElement;
        }

        /// <summary>
        /// Null or the element already held is ignored. The camera then adopts the element's
        /// SyncRoot as its joint lock, so later property setters lock the same object as the
        /// element. Registration runs after the lock is released.
        /// </summary>
        public void SetJointUseElement(JointUseElement value)
        {
            if (value == null || jointUseElement == value)
                return;

            lock (jointUseElementLock)
            {
                jointUseElement = value;
                jointUseElementLock = jointUseElement.SyncRoot;
                jointUseElement.RegStateElementChanged += jointUseCameraElement_RegStateDeviceChanged;
                jointUseElement.ReceiveMessages += jointUseCameraElement_ReceiveMessages;
            }
            jointUseElement.RegElement(this);
        }

        /// <summary>
        /// Creates a fresh joint-use element when the model supports EPTZ and either no element
        /// exists or the current lock is not that element's SyncRoot. It is called from the
        /// CamModel setter because EPTZ support depends on the model.
        /// </summary>
        private void UpdateJointUseElement()
        {
            lock (jointUseElementLock)
            {
                if (isEPTZSupported &&
                    (jointUseElement == null || jointUseElement.SyncRoot != jointUseElementLock))
                    SetJointUseElement(new JointUseElement());
            }
        }

        public override string FirmwareVersionRaw
        {
            set 
            {
                FirmwareVersion = new BDFirmwareVersion(value); 
            }
        }

        public override int FPS
        {
            get { return (int)currentSettings.StreamInfo.RealVideoFps10; }
        }

        /// <summary>
        /// Compares the current resolution with the first available resolution of the first
        /// profile, so Profiles must hold at least one BDProfileInfo with at least one resolution.
        /// </summary>
        public override bool IsMaxResolution
        {
            get { return StreamInfo.Resolution == ((BDProfileInfo)Profiles[0]).AvailableResolutions[0]; }
        }

        public override StreamInfo StreamInfo
        {
            get
            {
                if (currentSettings != null)
                {
                    return currentSettings.StreamInfo;
                }

                // Null only when there is no current settings container.
                return null;
            }
        }

        /// <summary>
        /// Название камеры
        /// </summary>
        public override string CameraTitle
        {
            get
            {
                // A non-empty type-specific title wins; otherwise the base title is used.
                if (cameraTypeSpecificParameters != null && cameraTypeSpecificParameters.Title != "")
                {
                    return cameraTypeSpecificParameters.Title;
                }
                return base.CameraTitle;
            }
        }

        /// <summary>
        /// Формат видео в устройстве
        /// </summary>
        protected override StreamFormat VideoFormat
        {
            get { return currentSettings.VideoFormat; }
        }

        public override string DeviceGroup
        {
            get
            {
                return Messages.Camera_GroupName;
            }
        }

        public override bool IsMotionDetectorSupport { get { return isMotionDetectorSupport; } }

        public override ConString conString
        {
            get
            {
                return _conString;
            }
            set
            {
                // Keeps the profile list pointed at the same connection whenever the connection
                // changes.
                _conString = value;
                if (profiles != null)
                {
                    profiles.ConString = _conString;
                }
            }
        }

        public override string CamModel
        {
            get
            {
                // An empty model triggers FillCamInfo to query the device. If that throws, "" is
                // returned and nothing is stored, so the next read tries again.
                if (_camModel.Length == 0)
                {
                    try
                    {
                        FillCamInfo();
                    }
                    catch
                    {
                        return "";
                    }
                }

                return _camModel;
            }
            set
            {
                _camModel = value;
                // EPTZ support depends on the model, so a new model may require a joint-use
                // element.
                UpdateJointUseElement();
            }
        }

        public bool IsRelationshipVerificationNeeded
        {
            get => isRelationshipVerificationNeeded;
            set => isRelationshipVerificationNeeded = value;
        }

        /// <summary>
        /// Версия прошивки коммутатора
        /// </summary>
        public string BD133FwSwitchVersion
        {
            get
            {
                // Loads all three module versions on the first read, and again while this one is
                // still empty.
                if (string.IsNullOrEmpty(_BD133FwSwitchVersion))
                    InitBD133ModulesInfo();
                return _BD133FwSwitchVersion;
            }
            private set => _BD133FwSwitchVersion = value;
        }

        /// <summary>
        /// Версия прошивки основного модуля
        /// </summary>
        public string BD133FwMainVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_BD133FwMainVersion))
                    InitBD133ModulesInfo();
                return _BD133FwMainVersion;
            }
            private set => _BD133FwMainVersion = value;
        }

        /// <summary>
        /// Версия прошивки фокусного модуля
        /// </summary>
        public string BD133FwModuleVersion
        {
            get
            {
                if (string.IsNullOrEmpty(_BD133FwModuleVersion))
                    InitBD133ModulesInfo();
                return _BD133FwModuleVersion;
            }
            private set => _BD133FwModuleVersion = value;
        }

        /// <summary>
        /// Tries the cgi endpoint first and falls back to the lang1 HTML page only when the first
        /// attempt gave no text. Each failure clears all three versions to empty, so the getters
        /// retry on their next read. When text was received, each version is parsed from the line
        /// carrying its id marker.
        /// </summary>
        private void InitBD133ModulesInfo()
        {
            lock (BD133InitLock)
            {
                var html = "";

                // get from cgi
                try
                {
                    var request = WebRequest.Create($"http://{conString.ip}:{conString.port}/cgi-bin/server_version.cgi");

                    request.Credentials = conString.GetCredentials();
                    using (var loadReader = new StreamReader(request.GetResponse().GetResponseStream()))
                    {
                        html = loadReader.ReadToEnd();
                    }
                }
                catch
                {
                    ClearBD133ModulesInfo();
                }

                // get from html lang1
                if (string.IsNullOrEmpty(html))
                {
                    try
                    {
                        var request = WebRequest.Create($"http://{conString.ip}:{conString.port}/lang1/server_version.html");

                        request.Credentials = conString.GetCredentials();
                        using (var loadReader = new StreamReader(request.GetResponse().GetResponseStream()))
                        {
                            html = loadReader.ReadToEnd();
                        }
                    }
                    catch
                    {
                        ClearBD133ModulesInfo();
                    }
                }
                // get versions
                if (!string.IsNullOrEmpty(html))
                {
                    // Switch and main versions match four alphanumeric characters, a dash and four
                    // more, for example "AB12-CD34"; the module version is five alphanumeric
                    // characters.
                    BD133FwSwitchVersion =
                        ParseBD133ModuleInfo(html, "id=\"switch\"", "[A-Z0-9]{4}-[A-Z0-9]{4}");
                    BD133FwMainVersion =
                        ParseBD133ModuleInfo(html, "id=\"main\"", "[A-Z0-9]{4}-[A-Z0-9]{4}");
                    BD133FwModuleVersion =
                        ParseBD133ModuleInfo(html, "id=\"module\"", "[A-Z0-9]{5}");
                }
            }
        }

        /// <summary>
        /// Finds the single line containing the marker and returns the first regex match in it. It
        /// returns "not matched" when the line has no match and "not found" when no line has the
        /// marker. These sentinels are non-empty, so the getters do not fetch again.
        /// SingleOrDefault throws InvalidOperationException when more than one line contains the
        /// marker.
        /// </summary>
        private static string ParseBD133ModuleInfo(string html, string lineMarker, string pattern)
        {
            var line = html.Split('\n').SingleOrDefault(l => l.Contains(lineMarker));
            if (!string.IsNullOrEmpty(line))
            {
                var match = new Regex(pattern).Match(line);
                if (match.Success)
                    return match.Value;
                else
                    return "not matched";
            }
            else
                return "not found";
        }

        /// <summary>
        /// Empty values make the lazy getters fetch again on their next read.
        /// </summary>
        private void ClearBD133ModulesInfo()
        {
            BD133FwSwitchVersion = string.Empty;
            BD133FwMainVersion = string.Empty;
            BD133FwModuleVersion = string.Empty;
        }

        /// <summary>
        /// Pan, tilt, zoom and focus all report false while no PTZ controller exists; auto-focus
        /// simply mirrors focus support.
        /// </summary>
        public override bool isPanSupported { get { return BD_PTZ_Controller != null && BD_PTZ_Controller.IsPanSupported; } }
        public override bool isTiltSupported { get { return BD_PTZ_Controller != null && BD_PTZ_Controller.IsTiltSupported; } }
        public override bool isZoomSupported { get { return BD_PTZ_Controller != null && BD_PTZ_Controller.IsZoomSupported; } }
        public override bool isFocusSupported { get { return BD_PTZ_Controller != null && BD_PTZ_Controller.IsFocusSupported; } }
        public override bool isAutoFocusSupported { get { return isFocusSupported; } }
        /// <summary>
        /// A brush is also reported when the video settings say a washer is supported, even without
        /// a PTZ controller.
        /// </summary>
        public override bool isBrushSupported { get { return (BD_PTZ_Controller != null && ((BD_PTZ_Controller as PTZ)?.isBrushSupported ?? false)) || (currentSettings != null ? currentSettings.BDVideoSettings.IsWasherSupported : false); } }
        public override bool isLampSupported { get { return BD_PTZ_Controller != null && ((BD_PTZ_Controller as PTZ)?.isLampSupported ?? false); } }
        /// <summary>
        /// DHCP is on by default for the two listed models, or when the firmware is comparable to
        /// one of the two reference versions and not newer than it.
        /// </summary>
        private bool isDefaultDHCPOn(string model)
        {
            return model.In(BD43CW, BD9184640DS) ||
                   (FirmwareVersion.IsComparable(new BDFirmwareVersion("bw20220301SX")) && FirmwareVersion <= new BDFirmwareVersion("bw20220301SX")) ||
                   (FirmwareVersion.IsComparable(new BDFirmwareVersion("bw20211220NX")) && FirmwareVersion <= new BDFirmwareVersion("bw20211220NX"));
        }

        /// <summary>
        /// Each suffix check is false while the firmware version is unknown; IsNSX accepts both the
        /// NSX and NSXp suffixes.
        /// </summary>
        private bool IsNSA => _FirmwareVersion != null && _FirmwareVersion.Suffix == NSA;

        private bool IsNSX => _FirmwareVersion != null && (_FirmwareVersion.Suffix == NSX || _FirmwareVersion.Suffix == NSXp);

        private bool IsNSZ => _FirmwareVersion != null && _FirmwareVersion.Suffix == NSZ;

        private bool IsNSP => _FirmwareVersion != null && _FirmwareVersion.Suffix == NSP;

        private bool IsNSQ => _FirmwareVersion != null && _FirmwareVersion.Suffix == NSQ;

        private bool IsSX => _FirmwareVersion != null && _FirmwareVersion.Suffix == SX;

        private bool IsNX => _FirmwareVersion != null && _FirmwareVersion.Suffix == NX;

        /// <summary>
        /// Case-insensitive "bd75" in the model, combined with an NSA firmware suffix.
        /// </summary>
        public bool IsBD75onNSA => !string.IsNullOrEmpty(CamModel) && CamModel.ToLower().Contains("bd75") && IsNSA;

        public bool IsBD13xx => !string.IsNullOrEmpty(CamModel) && CamModel.ContainsAny(BD133, BD135, BD137P, BD134P, BD136P);

        /// <summary>
        /// The motion detector exposes only Off and On.
        /// </summary>
        public override IEnumerable<MotionDetectorState> AvailableStates => new[] {MotionDetectorState.Off, MotionDetectorState.On};
        public bool IsBadMultiStreamDescriptions => XmlParser.Instance.GetBoolean(CamModel, "IsBadMultiStreamDescriptions");
        public override bool IsAudioSupported => XmlParser.Instance.GetBoolean(CamModel, XmlRequests.AudioSupported);
        public override bool IsOutAudioSupported => XmlParser.Instance.GetBoolean(CamModel, XmlRequests.OutAudioSupported);
        /// <summary>
        /// Each of these reads queries the XML catalogue for the current model; sensor support also
        /// needs isSensorSupport to be true.
        /// </summary>
        public override bool IsSensorSupport => XmlParser.Instance.GetBoolean(CamModel, XmlRequests.SensorAlarm) && isSensorSupport;
        private bool IsZoomSupported => XmlParser.Instance.GetBoolean(CamModel, XmlRequests.ZoomSupport);
        private bool IsFocusSupported => XmlParser.Instance.GetBoolean(CamModel, XmlRequests.FocusSupport);

        #endregion

        #region Ctrl
        /// <summary>
        /// [MethodImpl(Synchronized)] locks the instance for each accessor.
        /// </summary>
        public override event AlarmStatusChangedHandler MotionDetectorAlarm
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Captures whether any listener was needed before adding, so AlarmConnect runs
                // only for the first motion or input subscriber and only while the camera is
                // disconnected.
                var motionListener = IsMotionAlarmListenerNeeded;
                var inputListener = IsInputAlarmListenerNeeded;
                base.MotionDetectorAlarm += value;

                if (!motionListener && !inputListener && this.status == ConStatus.Disconnected)
                {
                    this.AlarmConnect();
                }
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.MotionDetectorAlarm -= value;

                // Disconnects only when neither motion nor input listeners remain.
                if (!IsMotionAlarmListenerNeeded && !IsInputAlarmListenerNeeded)
                {
                    this.AlarmDisconnect();
                }
            }
        }

        /// <summary>
        /// Shares the listener rule with MotionDetectorAlarm: the first subscriber of either event
        /// connects, and the last one removed disconnects.
        /// </summary>
        public override event AlarmStatusChangedHandler InputAlarm
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                var motionListener = IsMotionAlarmListenerNeeded;
                var inputListener = IsInputAlarmListenerNeeded;
                base.InputAlarm += value;

                if (!motionListener && !inputListener && this.status == ConStatus.Disconnected)
                {
                    this.AlarmConnect();
                }
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                base.InputAlarm -= value;

                if (!IsMotionAlarmListenerNeeded && !IsInputAlarmListenerNeeded)
                {
                    this.AlarmDisconnect();
                }
            }
        }
        #endregion
    }
}
