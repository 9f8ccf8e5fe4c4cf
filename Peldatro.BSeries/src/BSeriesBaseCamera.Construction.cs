/*
 * Builds B-series camera objects, copies them into other instances and reports which features a
 * given model supports. Every constructor chains to the model-string constructor, which runs
 * InitializeParams for defaults, and then fills the connection string and networkSettings from a
 * ConString, a DeviceInfo or explicit arguments. GetCapabilities picks a branch by model family
 * (B102S, DKS, TFR or any other), then sets shared flags from CamSupportFunctions and the
 * transport protocol list. CopyTo clones configuration; CopyToNewSeries also moves event
 * subscribers from source to target. Serialization saves and restores instance fields by
 * reflection over the runtime type, and FilterStreamsDependingOnTimeStamps drops recordings the
 * camera may still be writing.
 */
using Peldatro.BSeries.SDK;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.MotionDetection;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;
using Peldatro.RecordFileStreamBase;
using Peldatro.BSeries.Support;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml.Serialization;
using VideoSource;
using static System.Environment;
using FirmwareVersion = Peldatro.Camera.FirmwareVersion;
using Thread = System.Threading.Thread;
namespace Peldatro.BSeries
{
    /// <summary>
    /// Базовый класс для B-серии.
    /// </summary>
    public abstract partial class BSeriesBaseCamera : BaseCamera, ISerializable, ITransmittedParameters
    {
        /// <summary>
        /// One static logger shared by this class and all its subclasses; in a static initializer
        /// GetCurrentMethod yields the type initializer, so the logger is named after
        /// BSeriesBaseCamera itself.
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// True when the profile's key equals the key of Profiles.Current; Profiles and Current
        /// must not be null when this runs.
        /// </summary>
        private bool MatchesCurrentProfile(VideoProfileInfo x)
        {
            return x.ProfileKey == this.Profiles.Current.ProfileKey;
        }

        /// <summary>
        /// Marked NonSerialized, so both GetObjectData and the serialization constructor skip it
        /// through IsNotSerialized.
        /// </summary>
        [NonSerialized]
        protected readonly object lockAlarmListener = new object();

        /// <summary>
        /// Converts _conString.ProfileKey to an int on every call; a key that is not a number makes
        /// Convert.ToInt32 throw instead of returning false.
        /// </summary>
        private bool MatchesConStringProfile(VcsListItem item)
        {
            return item.ProfileIndex == Convert.ToInt32(_conString.ProfileKey);
        }

        /// <summary>
        /// Builds a fresh Capabilities object on each call. Any exception, including those from
        /// network probes or support-function lookups, is wrapped in CameraParamsReceptionException
        /// with this connection string, so callers only have to catch one exception type.
        /// </summary>
        protected override Camera.Capabilities GetCapabilities()
        {
            try
            {
                var capabilities = new Camera.Capabilities();
                if (BCamModels.IsB102SSeries(this.CamModel))
                {
                    // B102S models: intercom managers are always on, and incoming-call support
                    // follows the options manager's IntercomMode rather than an alarm protocol.
                    capabilities.Intercom.ApartmentManagerSupported = true;
                    capabilities.Intercom.CmnOptionsManagerSupported = true;
                    CmnOptionsManagerB102S cmnOptionsManager = new CmnOptionsManagerB102S(this);
                    capabilities.Alarms.IncomingCallSupported = cmnOptionsManager.IntercomMode;

                    // Audio and PTZ capabilities are built from both the support functions and the
                    // options manager.
                    capabilities.Audio = new CombinedAudioCapabilities(new IAudioCapabilities[] {
                        CamSupportFunctions, cmnOptionsManager
                    });

                    capabilities.Ptz = new CombinedPtzCapabilities(new IPtzCapabilities[]
                    {
                        CamSupportFunctions, cmnOptionsManager
                    });

                    capabilities.SipOptionsManagerSupported = true;
                    capabilities.IOControllerManagerSupported = true;
                }
                else if (BCamModels.IsDKSSeries(CamModel))
                {
                    // DKS models need the firmware version before support functions can be
                    // computed. When it is unknown, the HTTP port is probed first, and only if it
                    // answers is the system config read to fill in parameters. If the probe fails,
                    // the support functions below are computed with a null firmware version.
                    if (FirmwareVersion == null)
                    {
                        if (ConString.IsHostAndPortAccessible(conString.ip, conString.HttpPort, 800, System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp, false))
                        {
                            this.UpdateParams(GetSysConfig());
                        }
                    }
                    // Recomputed here so the alarm protocols read next match this model and the
                    // firmware just obtained.
                    this.UpdateCamSupportFunctions(this.CamModel, this.FirmwareVersion);


                    var incomingCallAlarmProtocol = this.CamSupportFunctions.IncomingCallAlarmProtocol;
                    var lockAlarmProtocol = this.CamSupportFunctions.LockOpenAlarmProtocol;

                    // Only the CGIv2r1 incoming-call protocol enables the tamper and door alarms
                    // below; other supported protocols still enable incoming calls but leave these
                    // four false.
                    var AlarmWithOutPop_Up = incomingCallAlarmProtocol == Peldatro.BSeries.Support.IncomingCallAlarmProtocol.CGIv2r1;
                    capabilities.Alarms.IncomingCallSupported = incomingCallAlarmProtocol != Peldatro.BSeries.Support.IncomingCallAlarmProtocol.Unsupported;
                    capabilities.Alarms.LockOpenSupported = lockAlarmProtocol != Peldatro.BSeries.Support.LockOpenAlarmProtocol.Unsupported;
                    capabilities.Alarms.DeviceTamperSupported = AlarmWithOutPop_Up;
                    capabilities.Alarms.DoorOpenSupported = AlarmWithOutPop_Up;
                    capabilities.Alarms.DoorLongOpenSupported = AlarmWithOutPop_Up;
                    capabilities.Alarms.DoorTamperSupported = AlarmWithOutPop_Up;

                    capabilities.Intercom.ApartmentManagerSupported = true;
                    capabilities.Intercom.ApartmentCodeGeneratorSupported = true;
                    capabilities.Intercom.DoorCodesSupported = true;
                    capabilities.Intercom.MultiuserIntercomOptionsManagerSupported = true;
                    capabilities.Intercom.RfidManagerSupported = true;
                    capabilities.Intercom.SosOptionsManagerSupported = true;
                    // Unlike the other intercom flags in this branch, cipher support depends on
                    // the support functions.
                    capabilities.Intercom.CipherManagerSupported = this.CamSupportFunctions.CipherManagerSupported;

                    capabilities.Audio = new AudioCapabilities(this.CamSupportFunctions);

                    capabilities.Ptz = new PtzCapabilities(this.CamSupportFunctions);

                    capabilities.SipOptionsManagerSupported = true;
                    capabilities.IOControllerManagerSupported = true;
                }
                else if (BCamModels.IsTFRSeries(CamModel))
                {
                    // TFR models: face, mask and person-pass alarms are always on, while high
                    // temperature and lock open depend on their protocols.
                    capabilities.Alarms.FaceDetectorSupported = true;
                    capabilities.Alarms.NoFaceMaskDetectorSupported = true;
                    capabilities.Alarms.HighTemperatureDetectorSupported = this.CamSupportFunctions.HighTemperatureAlarmProtocol != HighTemperatureAlarmProtocol.Unsupported;
                    capabilities.Alarms.PersonPassSupported = true;
                    capabilities.Alarms.LockOpenSupported = this.CamSupportFunctions.LockOpenAlarmProtocol != LockOpenAlarmProtocol.Unsupported;

                    capabilities.Audio = new AudioCapabilities(this.CamSupportFunctions);

                    capabilities.Ptz = new PtzCapabilities(this.CamSupportFunctions);

                    capabilities.AccessControlSettingsManagerSupported = true;
                    capabilities.DateTimeSettingsManagerSupported = true;
                    capabilities.AccessEventManagerSupported = true;
                    capabilities.IOControllerManagerSupported = true;

                }
                else
                {
                    // Any other model: alarms and IO control follow the support functions only.
                    capabilities.Alarms.IncomingCallSupported = this.CamSupportFunctions.IncomingCallAlarmProtocol != Peldatro.BSeries.Support.IncomingCallAlarmProtocol.Unsupported;
                    capabilities.Alarms.LockOpenSupported = this.CamSupportFunctions.LockOpenAlarmProtocol != Peldatro.BSeries.Support.LockOpenAlarmProtocol.Unsupported;

                    // Either a plain output-sensor flag or any output-sensor settings protocol is
                    // enough to enable the IO controller manager.
                    capabilities.IOControllerManagerSupported = CamSupportFunctions.OutputSensorSupported || CamSupportFunctions.OutputSensorSettingsProtocol != OutputSensorSettingsProtocol.Unsupported;
                    capabilities.Audio = new AudioCapabilities(this.CamSupportFunctions);

                    capabilities.Ptz = new PtzCapabilities(this.CamSupportFunctions);
                    // SIP options are limited to these listed models and the SM series.
                    if (this.CamModel.In(
                        "DS06M",
                        "DS06A(P)",
                        "DS07P-LP",
                        "DS85006MP",
                        "BVA1306MPA"
                        ) || BCamModels.IsSMSeries(CamModel))
                    {
                        capabilities.SipOptionsManagerSupported = true;
                    }
                    // License plate management is limited to these two models; DS07P-LP therefore
                    // gets both SIP and license plates.
                    if (CamModel.In(
                        "B2530RZQ-LP",
                        "DS07P-LP"
                        ))
                    {
                        capabilities.LicensePlatesManagerSupported = true;
                    }
                }
                // Shared by every branch. The B102S branch uses CamSupportFunctions as it already
                // is, while the DKS branch has just refreshed it.
                capabilities.CloudSettingsManagerSupported = CamSupportFunctions.CloudSettingsSupported;
                capabilities.Alarms.MotionDetectorSupported = this.CamSupportFunctions.MotionDetectorProtocol != MotionDetectorProtocol.Unsupported;
                capabilities.Alarms.PirMotionDetectorSupported = this.CamSupportFunctions.PirDetectorProtocol != PirDetectorProtocol.Unsupported;
                capabilities.Alarms.InputSupported = this.CamSupportFunctions.InputDetectorProtocol != InputDetectorProtocol.Unsupported;
                capabilities.Maintenance.ExportSettingsSupported = this.CamSupportFunctions.DeviceSettingsExportProtocol != DeviceSettingsExportProtocol.Unsupported;
                capabilities.Maintenance.ImportSettingsSupported = this.CamSupportFunctions.DeviceSettingsImportProtocol != DeviceSettingsImportProtocol.Unsupported;
                // Transport types come from the options for this model and firmware. The `as` cast
                // passes null when FirmwareVersion is not a BSeriesFirmwareVersion. Each RTSP mode
                // below is true only if its type is in that list.
                List<NET_PROTOCOL_TYPE> tsps_res = Peldatro.BSeries.Support.SystemOptionsStandart.Distribute(this.CamModel, (this.FirmwareVersion as BSeriesFirmwareVersion)).TransportProtocolTypeAvailable;
                capabilities.MediaReceivingProtocols.RtspTcpSupported = tsps_res.Contains(NET_PROTOCOL_TYPE.TCP);
                capabilities.MediaReceivingProtocols.RtspUdpSupported = tsps_res.Contains(NET_PROTOCOL_TYPE.UDP);
                capabilities.MediaReceivingProtocols.RtspAutoSupported = tsps_res.Contains(NET_PROTOCOL_TYPE.RTSP_AUTO);
                capabilities.MediaReceivingProtocols.RtspMulticastSupported = tsps_res.Contains(NET_PROTOCOL_TYPE.MULTICAST);
                // RTSP settings are editable only for the CGI and TFR config protocols.
                capabilities.Network.RtspSettingsSupported = this.CamSupportFunctions.RTSPConfigProtocol.In(RTSPConfigProtocol.CGI, RTSPConfigProtocol.TFR);
                return capabilities;

            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(this.conString, "GetCapabilities", ex);
            }
        }

        #region Constructors

        /// <summary>
        /// Copies configuration and identity from source to target. Objects that offer Clone are
        /// cloned so the two cameras do not share mutable settings; strings and value fields are
        /// assigned. Only SpecialParams, specificParams, FirmwareVersion and profiles are
        /// null-checked. ProgramMotionDetectionDelayList, outputContactProgramList, _conString,
        /// networkSettings and networkTimeouts must be set on the source.
        /// </summary>
        protected static void CopyTo(BSeriesBaseCamera source, BSeriesBaseCamera target)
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
                target.specificParams = (CameraTypeSpecificParametersNew)source.specificParams.Clone();
            }
            // When the source has no firmware version, the target keeps whatever value it already
            // had.
            if (source.FirmwareVersion != null)
            {
                target.FirmwareVersion = (global::Peldatro.Camera.FirmwareVersion)source.FirmwareVersion.Clone();
            }
            target.channelName = source.channelName;
            // ToList makes a new list, so adding or removing entries on one camera does not affect
            // the other; the items themselves are shared.
            target.ProgramMotionDetectionDelayList = source.ProgramMotionDetectionDelayList.ToList();
            target.ProgramInputDetectionDelay = source.ProgramInputDetectionDelay;
            target.ProgramAudioDetectionDelay = source.ProgramAudioDetectionDelay;
            target.outputContactProgramList = source.outputContactProgramList.DeepClone();
            target._conString = (ConString)source._conString.Clone();
            target.networkSettings = (CameraNetworkSettings)source.networkSettings.Clone();
            // The timeout aggregator must also implement ICloneable, or this cast throws
            // InvalidCastException.
            target.networkTimeouts = (INetworkTimeoutAggregator)((ICloneable)source.networkTimeouts).Clone();
            target._type = source._type;
            target.cameraID = source.cameraID;
            // Any conversion failure is swallowed, and the target keeps its own _CamID.
            try
            {
                target._CamID = Convert.ToInt32(source._CamID);
            }
            catch
            {
            }
            target.deviceName = source.deviceName;
            target._deviceGroup = source._deviceGroup;
            target._macAddress = source._macAddress;
            target.channelNum = source.channelNum;
            target._rebootInterval = source._rebootInterval;
            target._protocol = source._protocol;
            target._camModel = source._camModel;
            if (source.profiles != null)
            {
                target.Profiles = (DeviceProfiles)source.profiles.Clone();
            }
        }

        /// <summary>
        /// Copies configuration and then transfers event subscribers, so listeners attached to the
        /// source receive events raised by the target. Both arguments must be non-null before
        /// CopyTo runs.
        /// </summary>
        public static void CopyToNewSeries(BSeriesBaseCamera source, BSeriesBaseCamera target)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }
            CopyTo(source, target);
            // connectAdditionalFunction, fileUploadFinished and fileUploadInProgress are copied
            // but stay set on the source as well.
            target.connectAdditionalFunction = source.connectAdditionalFunction;
            // The reconnect events are swapped rather than copied: the target takes the source's
            // instance and the source takes the target's, so the two objects never hold the same
            // one.
            var reconnectEvent = target.awaitReconnectEvent;
            target.awaitReconnectEvent = source.awaitReconnectEvent;
            source.awaitReconnectEvent = reconnectEvent;
            target.asyncCallException = source.asyncCallException;
            target.cameraSettingsChanged = source.cameraSettingsChanged;
            target._CamStatusChanged = source._CamStatusChanged;
            target.externalEventRaise = source.externalEventRaise;
            target.fileUploadFinished = source.fileUploadFinished;
            target.fileUploadInProgress = source.fileUploadInProgress;
            target._FrameRecived = source._FrameRecived;
            target.getFrameStreamsInProgress = source.getFrameStreamsInProgress;
            target.inputAlarm = source.inputAlarm;
            target.motionDetectorAlarm = source.motionDetectorAlarm;
            target.motionDetectorPacketReceived = source.motionDetectorPacketReceived;
            target.pirDetectorAlarm = source.pirDetectorAlarm;
            target.pirDetectorPacketReceived = source.pirDetectorPacketReceived;
            target.playerTypeChanged = source.playerTypeChanged;
            target.streamStateChanged = source.streamStateChanged;
            target.templateLoadingFinished = source.templateLoadingFinished;
            target.templateLoadingInProgress = source.templateLoadingInProgress;
            
            // Clearing these handlers stops events still raised by the old object from reaching
            // subscribers that now belong to the target, so they are not notified twice.
            source.asyncCallException = null;
            source.cameraSettingsChanged = null;
            source._CamStatusChanged = null;
            source.externalEventRaise = null;
            source._FrameRecived = null;
            source.getFrameStreamsInProgress = null;
            source.inputAlarm = null;
            source.motionDetectorAlarm = null;
            source.motionDetectorPacketReceived = null;
            source.pirDetectorAlarm = null;
            source.pirDetectorPacketReceived = null;
            source.playerTypeChanged = null;
            source.streamStateChanged = null;
            source.templateLoadingFinished = null;
            source.templateLoadingInProgress = null;
        }

        /// <summary>
        /// SetType records the runtime subclass, so deserialization builds that subclass through
        /// its serialization constructor. Every field that GetFields returns for that type is saved
        /// by name. Private fields declared on base classes are not included by that call.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.SetType(GetType());
            FieldInfo[] fields = info.ObjectType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            foreach (FieldInfo fieldInfo in fields)
            {
                // NonSerialized fields, such as lockAlarmListener, are never written.
                if (fieldInfo.IsNotSerialized) continue;
                info.AddValue(fieldInfo.Name, fieldInfo.GetValue(this));
            }
        }

        /// <summary>
        /// Sets the defaults every constructor starts from. It is called from a constructor, so an
        /// override runs before the derived constructor's body has executed.
        /// </summary>
        protected virtual void InitializeParams()
        {
            maxValueParamImageOptions = 100;
            this._camModel = String.Empty;
            this._CamID = 0;
            this._type = CamType.BSeries;
            this._deviceGroup = Messages.Camera_GroupName;
            this._protocol = NET_PROTOCOL_TYPE.RTSP_AUTO;
            // Default reboot interval of 30 seconds.
            _rebootInterval = new TimeSpan(0, 0, 30);
            this.specificParams = new CameraTypeSpecificParametersNew();
            this.closeOutputContactProcessing = new Dictionary<OutputContactProgram, Tuple<DateTime, CancellationTokenSource>>();
            this.networkSettings = new CameraNetworkSettings();
            this.networkSettings.CameraSeries = this._type;
            // Starts unsignaled, so the first wait blocks until Set is called.
            this.deviceTypeChangeWaitHandle = new AutoResetEvent(false);
        }

        /// <summary>
        /// A null or empty camModel keeps the empty-string model set by InitializeParams, and
        /// networkSettings.CameraModel stays unset.
        /// </summary>
        public BSeriesBaseCamera(string camModel = null)
        {
            InitializeParams();
            if (!String.IsNullOrEmpty(camModel))
            {
                this._camModel = camModel;
                this.networkSettings.CameraModel = camModel;
            }
        }


        /// <summary>
        /// Starts from defaults and lets CopyTo overwrite them; fields that CopyTo does not touch
        /// keep their defaults.
        /// </summary>
        protected BSeriesBaseCamera(BSeriesBaseCamera value) : this()
        {
            CopyTo(value, this);
        }


        /// <summary>
        /// The same ConString instance is stored in both _conString and networkSettings.conString,
        /// so a change through either is seen by both. The ports, however, are copied into
        /// networkSettings only once, here.
        /// </summary>
        public BSeriesBaseCamera(ConString connectionString) : this((string)null)
        {
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            this._conString = connectionString;
            this.networkSettings.conString = this._conString;
            this.networkSettings.Port = this._conString.port;
            this.networkSettings.WebPort = this._conString.HttpPort;
            if (this._conString is VpnConString)
            {
                this._connectionMethod = ConnectionMethods.VPN;
                // Removing before adding keeps at most one subscription of this instance's handler
                // on the static event.
                ConStringFactory.VpnIpChanged -= BaseCamera_VpnIpChanged;
                ConStringFactory.VpnIpChanged += BaseCamera_VpnIpChanged;
            }

        }

        /// <summary>
        /// Builds the connection from discovery data. A null login or password becomes an empty
        /// string, and ports are cast to ushort, so they must fit in 0–65535. channelNum holds the
        /// device's channel total, while the channel argument selects one channel in the connection
        /// string.
        /// </summary>
        public BSeriesBaseCamera(DeviceInfo deviceInfo, uint channel) : this((string)null)
        {
            if (deviceInfo == null)
            {
                throw new ArgumentNullException("deviceInfo");
            }
            this._conString = ConStringFactory.FromDeviceInfo(deviceInfo);
            this._conString.port = (ushort)deviceInfo.DataPort;
            this._conString.HttpPort = (ushort)deviceInfo.WebPort;
            this._conString.login = deviceInfo.Login ?? "";
            this._conString.password = deviceInfo.Password ?? "";
            this._conString.channel = channel;
            if (this._conString is VpnConString)
            {
                this._connectionMethod = ConnectionMethods.VPN;
                ConStringFactory.VpnIpChanged -= BaseCamera_VpnIpChanged;
                ConStringFactory.VpnIpChanged += BaseCamera_VpnIpChanged;
            }
            this.channelNum = (ushort)deviceInfo.ChannelTotal;
            this.DeviceName = deviceInfo.Name;
            this._macAddress = deviceInfo.MacAddress;
            // The firmware version is parsed only from a non-empty string; otherwise it is left
            // unset here.
            if (!String.IsNullOrEmpty(deviceInfo.FirmwareVersion))
            {
                this.FirmwareVersion = this.GetFirmwareVersionFromStr(deviceInfo.FirmwareVersion);
            }
            var result = deviceInfo as BSeriesDeviceInfo;
            if (result != null)
            {
                // The reported model wins unless it is empty or "unknown". In that case a
                // DeviceType, if present, is mapped through CalculateCamModel; with neither, the
                // model stays empty. For example, Model "unknown" with a DeviceType gives the
                // mapped model name.
                if (result.Model != "unknown" && !String.IsNullOrEmpty(result.Model))
            {
                    this._camModel = result.Model;
                }
                else if (result.DeviceType.HasValue)
            {
                    this._camModel = this.CalculateCamModel(result.DeviceType.Value);
                }
            }
            #region networkSettings

            // Filled after the model is resolved, so CameraModel receives the final value.
            this.networkSettings.CameraModel = this._camModel;
            this.networkSettings.CameraName = this.DeviceName;
            this.networkSettings.MACAddress = this._macAddress;
            this.networkSettings.conString = this._conString;
            this.networkSettings.Port = (ushort)deviceInfo.DataPort;
            this.networkSettings.WebPort = (ushort)deviceInfo.WebPort;
            this.networkSettings.Mask = deviceInfo.Mask;
            this.networkSettings.Gateway = deviceInfo.Gateway;
            this.networkSettings.DNS = deviceInfo.DNS;
            // Only B-series discovery data carries a device ID and multicast settings; for other
            // DeviceInfo types these keep their defaults.
            if (deviceInfo is BSeriesDeviceInfo)
            {
                var info = (BSeriesDeviceInfo)deviceInfo;
                this._CamID = info.DeviceID;

                this.networkSettings.MulticastIP = info.MulticastIPAddress;
                this.networkSettings.MulticastPort = (ushort)info.MulticastPort;
            }
            #endregion
        }

        /// <param name="channelNum">Количество каналов.</param>
        public BSeriesBaseCamera(ConString connectionString, uint channelNum, DVS_MACHINE_TYPE deviceType,
           Peldatro.Camera.CameraNetworkSettings networkSettings, int deviceID) : this((string)null)
        {
            // Builds a camera from explicit values. The caller's networkSettings object replaces
            // the default one and is modified in place: its series, model and connection string
            // are overwritten. Port and WebPort are taken from that object, not from
            // connectionString.
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (networkSettings == null)
            {
                throw new ArgumentNullException("networkSettings");
            }
            this._CamID = deviceID;
            this.channelNum = channelNum;
            this.DeviceName = networkSettings.CameraName;
            this._macAddress = networkSettings.MACAddress;
            this._conString = connectionString;
            this._camModel = this.CalculateCamModel(deviceType);
            this.networkSettings = networkSettings;
            this.networkSettings.CameraSeries = this._type;
            this.networkSettings.CameraModel = this._camModel;
            this.networkSettings.conString = this._conString;
        }

        /// <summary>
        /// Starts from defaults, then restores each serializable field of the recorded type. If an
        /// entry is missing or has the wrong type, GetValue throws and the exception is swallowed;
        /// null values are skipped too. In both cases the field keeps its default, so data saved
        /// without a newer field still loads. The value is fetched a second time to assign it.
        /// </summary>
        public BSeriesBaseCamera(SerializationInfo info, StreamingContext context) : this((string)null)
        {
            foreach (FieldInfo fieldInfo in info.ObjectType.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance))
            {
                object fieldValue = null;
                try
                {
                    if (!fieldInfo.IsNotSerialized)
                    {

                        fieldValue = info.GetValue(fieldInfo.Name, fieldInfo.FieldType);
                    }
                }
                catch
                {
                }
                if (fieldInfo.IsNotSerialized || fieldValue == null) continue;
                fieldInfo.SetValue(this, info.GetValue(fieldInfo.Name, fieldInfo.FieldType));
            }
        }


        #endregion
        #region Dispose

        /// <summary>
        /// The base class is always disposed first. The references here are dropped only while
        /// disposed is false, and the flag then stops this block from running again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if( !disposed )
            {
                this.camSupportFunctions = null;
                this.profiles = null;
                this.specificParams = null;
                this.disposed = true;
            }
        }
        #endregion
        #region FirmwareVersion
        /// <summary>
        /// Static, so this one lock is shared by every instance and subclass.
        /// </summary>
        protected static object firmwareByWebLockObject = new object();

        #endregion FirmwareVersion

        /// <summary>
        /// Returns null for null input. Otherwise it keeps every stream except B-series network
        /// streams whose last frame lies within 30 seconds of the camera's clock, since those may
        /// still be written, and removes the matching row from srcDescriptor. For example, camera
        /// time 12:00:40 and last frame 12:00:15 give 25 s, so that stream is dropped. A last-frame
        /// time ahead of the camera clock gives a negative difference and is dropped as well.
        /// </summary>
        private List<FrameStream> FilterStreamsDependingOnTimeStamps(
            List<FrameStream> srcStreams, ref System.Data.DataTable srcDescriptor)
        {
            if (srcStreams == null)
            {
                return null;
            }
            List<FrameStream> resultList = new List<FrameStream>();
            DateTime currentDateTime = DateTime.MinValue;
            try
            {
                // If the camera time cannot be read, currentDateTime stays MinValue, and the check
                // below then keeps every stream.
                currentDateTime = this.GetDateTime();
            }
            catch
            {

            }
            foreach (FrameStream srcStream in srcStreams)
            {
                if (srcStream is FrameStreamNetworkOnBSeries && currentDateTime != DateTime.MinValue)
                {
                    if ((currentDateTime - srcStream.LastFrameTime).TotalSeconds <= 30)
                    {
                        log.Info(
                            string.Format(
                                LogMessages.Log_IgnoredFileBeingWritten,
                                srcStream.FileName,
                                this.conString));
                        // Single quotes are doubled to escape the DataTable filter literal, and a
                        // null file name is searched as an empty string. Only the first matching
                        // row is removed; the stream is skipped even when no row matches.
                        var foundRows = srcDescriptor.Select("FILENAME = '" + (srcStream.FileName ?? "").Replace("'", "''") + "'");
                        if (foundRows.Length == 0 || foundRows[0] == null)
                        {
                            continue;
                        }
                        srcDescriptor.Rows.Remove(foundRows[0]);
                        continue;
                    }
                }
                resultList.Add(srcStream);
            }
            return resultList;
        }
    }
}
