/*
 * Drives one networked camera through HTTP CGI requests. Each getter builds a URL from IpAddPort
 * with the escaped login and password, parses the reply's key/value body lines into option objects
 * and caches them in fields. Each setter sends only the keys whose values changed, and treats a
 * reply without "OK" as a failure. Connect checks that the camera is reachable, fills the camera
 * info, restores saved overlay and transport settings, and starts the motion listener.
 * GetVideoStream opens a stream source that feeds NewFrameReceived, and a stream error starts a
 * background thread that tears the source down and reconnects. Settings that must persist are
 * copied into cameraTypeSpecificParameters and binary-serialized by
 * Write/ReadCameraTypeParameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Peldatro;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.Core;
using Peldatro.DifferentPublishExceptions;
using Peldatro.MotionDetection;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Player;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.BSSeries
{
    /// <summary>
    /// Binary deserialization does not run constructors or field initializers, so every
    /// NonSerialized field comes back as null, false or zero rather than its initializer value.
    /// ReadCameraTypeParameters recreates curVideoOptions and curTextOverlay when they are null.
    /// </summary>
    [Serializable]
    public class Camera : BaseCamera
    {
        #region data

        #region camera models constants

        /// <summary>
        /// The only model constant. FillCamInfo and the DeviceInfo constructor set _camModel to
        /// this value whatever model the device reported.
        /// </summary>
        public const String BS1114 = "BS1114";

        #endregion

        #region static data

        // bs series models
        public static readonly string[] BSSeriesModels = { BS1114 };

        #endregion

        #region runtime data

        /// <summary>
        /// SetInputConfig sends its request only when this count is nonzero. With zero it returns
        /// success without contacting the camera.
        /// </summary>
        [NonSerialized]
        private int numberOfInputs;


        // previous type of stream
        [NonSerialized]
        private StreamFormat lastStreamType;

        /// <summary>
        /// Serializes CameraSourceDisconnect. Disconnect, CloseVideoStream and the background kill
        /// thread can all tear the source down, and only one of them may dispose and null
        /// cameraSource at a time.
        /// </summary>
        [NonSerialized]
        private object cameraSourceDiscLockObj = new object();

        #endregion

        /// <summary>
        /// The live stream source. Non-null means a stream is open, so GetVideoStream returns at
        /// once. It goes back to null through CameraSourceDisconnect, or when GetVideoStream fails
        /// partway.
        /// </summary>
        [NonSerialized] public WebSource cameraSource; //http source for bs camera  
        /// <summary>
        /// Bag of settings persisted by WriteCameraTypeParameters. Several setters create it lazily
        /// when it is null. Connect copies its overlay flags, title and transport protocol into the
        /// live objects.
        /// </summary>
        [NonSerialized] public CameraTypeSpecificParameters cameraTypeSpecificParameters;
        /// <summary>
        /// Options of the current profile. CurrentProfileChanged replaces it with a clone of the
        /// new current profile's options. The conString setter keeps its ConString in step.
        /// SetVideoConfig diffs new options against it before overwriting it.
        /// </summary>
        [NonSerialized] private BSSeriesVideoOptions curVideoOptions = new BSSeriesVideoOptions();
        /// <summary>
        /// Live overlay settings. GetOSDConfig returns a clone of them. SetOSDConfig replaces them
        /// and mirrors them as 0/1 bytes into cameraTypeSpecificParameters.
        /// </summary>
        [NonSerialized] private VideoSource.TextOverlay curTextOverlay = new VideoSource.TextOverlay();

        // cached values
        [NonSerialized] private VideoSource.SysOptions sysOptions;

        /// <summary>
        /// Stays COUNTRY until ExtractTVFormat reads an exact PAL or NTSC value.
        /// GetAvaliableProfiles stamps it onto every profile it builds.
        /// </summary>
        [NonSerialized] private TVSystem tvSystem = TVSystem.COUNTRY;
        /// <summary>
        /// Filled by ExtractAudioConfig. Keys missing from the reply keep their previous values.
        /// GetAudioConfig hands out clones of it.
        /// </summary>
        [NonSerialized] private BSAudioOptions audioOption = new BSAudioOptions();

        // video and audio streaming parmeters
        [NonSerialized] private bool isReconnecting = false;
        [NonSerialized] public bool isRTSPUsed = true;
        /// <summary>
        /// Set in the finally block of the ptzCtrl getter, so the camera is probed once even when
        /// the probe fails. Disconnect clears it together with _ptzCtrl, so the next access probes
        /// again.
        /// </summary>
        [NonSerialized] private bool isPTZRequired = false;
        /// <summary>
        /// Last network options read from or written to the camera. GetChangedNetworkSetting and
        /// GetChangedDDNSSetting diff against it, so it has to be loaded by GetNetworkConfig before
        /// any set call. CamID loads it on demand when it is null.
        /// </summary>
        [NonSerialized] private VideoSource.NetworkOptions curNetworkOptions;

        /// <summary>
        /// Listener that delivers motion and sensor alarms. A long-lived one is created by
        /// MotionDetectorConnect. The motion config methods create a temporary one when none exists
        /// and drop it afterwards.
        /// </summary>
        [NonSerialized]
        private MotionDetectorListener motionDetector;
        /// <summary>
        /// Not marked NonSerialized, so unlike the surrounding runtime fields it survives binary
        /// serialization of the camera.
        /// </summary>
        private bool isRelationshipVerificationNeeded = true;

        /// <summary>
        /// Connect sets it when alarm subscribers exist. MotionDetectorConnect clears it after
        /// starting the listener, and sets it when the camera was not yet Connected.
        /// </summary>
        [NonSerialized]
        private bool needConnectMotionDetector;

        /// <summary>
        /// A single-slot gate that starts signaled. WaitOne takes the slot, and each holder must
        /// call Set to give it back, or later waiters block or time out.
        /// </summary>
        [NonSerialized]
        private AutoResetEvent isMotionDetectorFree = new AutoResetEvent(true);

        /// <summary>
        /// Forced to true by Connect. SetMotionDetectorConfigList sets it to whether any submitted
        /// config has its detector on.
        /// </summary>
        [NonSerialized] //this falg indicates that motiondetection on regardless of its enabling in settings
        private bool isMotionDetectorEnabled;


        [NonSerialized] private ManualResetEvent timerStopEvent = new ManualResetEvent(false);

        /// <summary>
        /// Serialized, unlike the runtime fields above. The Profiles getter fills it from the
        /// camera when it is null. Its CurrentProfileChanged event drives curVideoOptions.
        /// </summary>
        private DeviceProfiles availableProfiles;

        #endregion


        #region Camera detect parameters
        /// <summary>
        /// Both flags are constant true. MotionDetectorConnect therefore never takes its early
        /// return, and GetCapabilities always enables the IO controller manager.
        /// </summary>
        public override bool IsMotionDetectorSupport => true;
        public override bool IsSensorSupport => true;
        #endregion

        #region ptz support
        /// <summary>
        /// PTZ abilities are fixed constants rather than queried. Only electronic PTZ is reported
        /// as unsupported.
        /// </summary>
        public override bool isPanSupported => true;

        public override bool isTiltSupported => true;

        public override bool isZoomSupported => true;

        public override bool isFocusSupported => true;

        public override bool isAutoFocusSupported => true;

        public override bool isBrushSupported => true;

        public override bool isLampSupported => true;

        public override bool isEPTZSupported => false;
        #endregion
        /// <summary>
        /// Fixed 30-second interval, for reboot logic outside this class to use.
        /// </summary>
        public override TimeSpan RebootInterval => new TimeSpan(0, 0, 30);

        /// <summary>
        /// Both flags are changed only by StartAudio/StopAudio and the base class. NewFrameReceived
        /// drops audio frames when both are false.
        /// </summary>
        public override bool IsAudioEnabled => isAudioEnabled;

        public override bool IsTalkEnabled => isTalkEnabled;

        /// <summary>
        /// The cast truncates toward zero, so a RealVideoFps10 value of 249.9 becomes 249.
        /// </summary>
        public override int FPS => (int) curVideoOptions.StreamInfo.RealVideoFps10;

        /// <summary>
        /// True only when the current resolution text equals entry 0 of PossibleResolutionList. An
        /// empty list makes this getter throw.
        /// </summary>
        public override bool IsMaxResolution =>
            StreamInfo.Resolution.Representation == curVideoOptions.PossibleResolutionList[0];

        // interfaces implementation 
        public override StreamInfo StreamInfo => curVideoOptions.StreamInfo;

        /// <summary>
        /// The stream format of the current profile. GetVideoStream overwrites it with the format
        /// the stream source reports whenever that is not NONE.
        /// </summary>
        protected override StreamFormat VideoFormat => curVideoOptions.VideoFormat;

        public override string DeviceGroup => Messages.Camera_GroupName;

        /// <summary>
        /// Propagates the new connection string to the cached video options and the profile set, so
        /// later requests made through them use the same address and credentials. availableProfiles
        /// can still be null here because it is filled lazily.
        /// </summary>
        public override VideoSource.ConString conString
        {
            get { return _conString; }
            set
            {
                _conString = value;
                if (curVideoOptions != null)
                    curVideoOptions.ConString = _conString;

                if (availableProfiles != null)
                    availableProfiles.ConString = _conString;
            }
        }

        public bool IsRelationshipVerificationNeeded
        {
            get { return isRelationshipVerificationNeeded; }
            set { isRelationshipVerificationNeeded = value; }
        }

        /// <summary>
        /// Zero means the count is unknown. The first read asks systeminfo_cgi. If the reply has no
        /// channelnum key the value stays 0, and each later read asks again.
        /// </summary>
        public override uint ChannelNum
        {
            get
            {
                if (channelNum == 0) GetChannelNum();
                return channelNum;
            }
            set { channelNum = value; }
        }

        /// <summary>
        /// The getter always recomputes the ID from NetworkSettings.MACAddress and loads the
        /// network config first if it has never been read. A value given to the setter is replaced
        /// by the MAC on the next read.
        /// </summary>
        public override object CamID
        {
            get
            {
                if (curNetworkOptions == null) GetNetworkConfig();
                _CamID = NetworkSettings.MACAddress;
                return _CamID;
            }
            set { _CamID = value; }
        }

        public override byte[] MacAddress
        {
            get { return _macAddress; }
            set { _macAddress = value; }
        }

        /// <summary>
        /// Sensitivity mapping for the motion detector. GetMotionDetectorConfigList applies Scale
        /// to values read from the camera, and SetMotionDetectorConfigList applies ReverseScale
        /// before writing them back.
        /// </summary>
        public ScaleValue SensitivityScale => new ScaleValue(5, 100, 0, 100);

        /// <summary>
        /// The other constructors chain here through this(), so the camera type and series are
        /// always set. A null or empty model leaves _camModel and NetworkSettings.CameraModel
        /// untouched.
        /// </summary>
        public Camera(string camModel = null)
        {
            _type = VideoSource.CamType.BSSeries;
            NetworkSettings.CameraSeries = _type;
            if (!string.IsNullOrEmpty(camModel))
            {
                _camModel = camModel;
                NetworkSettings.CameraModel = camModel;
            }
        }

        /// <summary>
        /// Builds the connection from discovery data. Null login or password become empty strings,
        /// because Uri.EscapeDataString throws on null and every request URL escapes both.
        /// </summary>
        public Camera(DeviceInfo camInfo, uint channel) : this()
        {
            _conString = new VideoSource.ConString
            {
                ip = camInfo.IPAddress,
                port = (ushort) camInfo.WebPort,
                channel = channel,
                login = camInfo.Login ?? "",
                password = camInfo.Password ?? ""
            };

            // The discovered ChannelTotal seeds channelNum, so ChannelNum does not query the
            // camera while this value is nonzero.
            channelNum = (uint) camInfo.ChannelTotal;
            _macAddress = camInfo.MacAddress;
            _CamID = _macAddress;
            // _camModel is fixed to the single known model, while NetworkSettings.CameraModel
            // below keeps whatever model string discovery reported.
            _camModel = BS1114;
            DeviceName = camInfo.Name;

            NetworkSettings.CameraModel = camInfo.Model;
            NetworkSettings.Mask = camInfo.Mask;
            NetworkSettings.conString.ip = camInfo.IPAddress;
            // Convert.ToUInt16 throws OverflowException for a port above 65535, whereas the
            // (ushort) cast in the initializer above keeps only the low 16 bits.
            NetworkSettings.conString.port = Convert.ToUInt16(camInfo.WebPort);
            NetworkSettings.MACAddress = _macAddress;
            NetworkSettings.DNS = camInfo.DNS;
            NetworkSettings.Gateway = camInfo.Gateway;
            NetworkSettings.CameraName = camInfo.Name;
        }

        /// <summary>
        /// Assigns through the conString property rather than the field, so curVideoOptions
        /// receives the connection string as well.
        /// </summary>
        public Camera(VideoSource.ConString conString, uint channelNum, CameraNetworkSettings networkSettings) :
            this()
        {
            this.conString = conString;
            this.channelNum = channelNum;

            _macAddress = networkSettings.MACAddress;
            _CamID = _macAddress;
            _camModel = networkSettings.CameraModel;
            DeviceName = networkSettings.CameraName;
            NetworkSettings = networkSettings;
        }

        /// <summary>
        /// An exact, case-sensitive match against BSSeriesModels, so "bs1114" is rejected.
        /// </summary>
        public static bool IsBSSeriesModel(String model)
        {
            return BSSeriesModels.Contains(model);
        }

        #region methods

        /// <summary>
        /// Resolves the login's role from the camera's user list and stores it in securityLevel as
        /// a side effect. Connect, GetSysConfig and the admin-only setters depend on that field.
        /// </summary>
        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            // Without an address no request is made, and the securityLevel field keeps its
            // previous value.
            if (_conString.ip == null)
                return UserSecurityLevelType.Unknown;

            HttpWebRequest request = null;

            try
            {
                // Reset before the request, so a failed lookup leaves Unknown. GetSysConfig and
                // SetMotionDetectorConfigList then query again.
                securityLevel = UserSecurityLevelType.Unknown;

                request = HttpSource.GetWebRequest(
                    string.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "pwdgrp_cgi", "get", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true
                );
                CameraResponse cameraResponse = new CameraResponse(request);

                if (cameraResponse.ResponseCode == HttpStatusCode.OK)
                {
                    // Each body key is treated as a colon-separated user record. Example for login
                    // "op": key "op:x:0" gives Administrator, "op:x:1" gives Viewer, and "op"
                    // alone (fewer than three fields) gives Viewer. If no key matches, the result
                    // stays Unknown.
                    foreach (string key in cameraResponse.BodyLines.Keys)
                    {
                        // A key shorter than the login cannot hold it as its first field, so it is
                        // skipped before splitting.
                        if (_conString.login.Length > key.Length)
                            continue;

                        if (key.Split(':')[0] == _conString.login)
                        {
                            string[] lines = key.Split(':');

                            // если взаимоотношения зажаты в 0, то группа admin. Иначе wather
                            // пользователь admin определяется как админ. Ему нельзя для браузера разрешить пользоваться апплетом.
                            // у него отказывает функция авторизации
                            securityLevel = lines.Length > 2 && lines[2] == "0"
                                ? UserSecurityLevelType.Administrator
                                : UserSecurityLevelType.Viewer;

                            break;
                        }
                    }
                }
                // A non-OK status code reaches this line too and returns Unknown without throwing.
                return securityLevel;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // если не подошел пароль
                if (exc is CameraErrorResponseException)
                    if (exc.Message.Contains("Authentication Error: Access denied, authentication error"))
                        throw new CameraAuthException(conString, exc);

                // The "SecurityLevel" tag is checked by Connect, which together with an inner
                // message containing "Auth" turns the failure into
                // CameraConnectParamsInvalidException.
                throw new CameraParamsReceptionException(conString, "SecurityLevel", exc);
            }
            finally
            {
                // Abort runs on success and on failure alike, so the connection behind the request
                // is released either way.
                if (request != null)
                    request.Abort();
            }
        }

        //default connection parameters to find the camera in the network 
        public override VideoSource.IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            // A fixed address on port 80 with a fixed login and password, used as the starting
            // point for locating an unconfigured camera.
            var defaultCon = new VideoSource.ConString();
            defaultCon.ip = "192.168.1.100";
            defaultCon.port = 80;
            defaultCon.login = "admin";
            defaultCon.password = "admin";
            var defaultOptions = new VideoSource.DefaultConnectOptions();
            defaultOptions.DefaultConString = defaultCon;
            return defaultOptions;
        }

        /// <summary>
        /// Connect runs this sequence: guard checks, store the connection, stagger by channel,
        /// reachability check, FillCamInfo, channel check, restore saved settings, status
        /// Connected, start the motion listener, then base.Connect. Any failure sets
        /// ConnectionError, and the exception is rethrown wrapped.
        /// </summary>
        public override VideoSource.HHERR_CODE Connect(VideoSource.ConString connectingParams)
        {
            // During a reboot a connect is only remembered through _needConnectFl, and the call
            // reports a communication error.
            if (_status == VideoSource.ConStatus.Rebooting)
            {
                _needConnectFl = true;
                return VideoSource.HHERR_CODE.HHNET_COM_ERROR;
            }

            // Already connected: returns success without repeating any request.
            if (_status == VideoSource.ConStatus.Connected)
                return VideoSource.HHERR_CODE.HHERR_NOERROR;

            // A missing address is published rather than thrown and is reported as ERR_NOT_IMPL.
            if (connectingParams.ip == null)
            {
                ExceptionManager.Publish(new CameraParamsReceptionException(conString, "ip addres", ""));
                return VideoSource.HHERR_CODE.ERR_NOT_IMPL;
            }
            // Stored before any request, because every CGI URL is built from _conString through
            // IpAddPort.
            conString = connectingParams;

            // isReconnecting is set by the stream error handler and cleared once GetVideoStream
            // succeeds, so a recovery attempt shows Reconnect instead of Connecting.
            status = isReconnecting ? VideoSource.ConStatus.Reconnect : VideoSource.ConStatus.Connecting;

            // Clears both filled flags so stale info is not trusted. GetNetworkConfig sets
            // networkFilled again once both of its requests have been parsed.
            NetworkSettings.infoFilled = NetworkSettings.networkFilled = false;
            // Staggers connects by channel number, 500 ms per channel. Channel 0 starts at once
            // and channel 3 waits 1500 ms.
            Thread.Sleep(500 * (int) conString.channel);
            try
            {
                // An unreachable camera is not an exception here. The call returns CONNECTFAIL
                // with status ConnectionError and sets _needConnectFl so a later attempt retries.
                if (!IsAccessibleCamera(true))
                {
                    _needConnectFl = true;
                    status = VideoSource.ConStatus.ConnectionError;
                    return VideoSource.HHERR_CODE.HHNETERR_CONNECTFAIL;
                }

                // FillCamInfo refreshes ChannelNum, so the check below uses the camera's own
                // count. Example: channel 2 on a camera reporting 1 channel fails, while channel 1
                // passes.
                FillCamInfo();
                if (conString.channel > ChannelNum)
                {
                    status = VideoSource.ConStatus.ConnectionError;
                    return VideoSource.HHERR_CODE.HHNETERR_CONNECTFAIL;
                }

                // NONE means there was no earlier connection. Otherwise a format change since the
                // last connect raises OnPlayerTypeChanged, so players built for the old format can
                // react.
                if (lastStreamType != StreamFormat.NONE && lastStreamType != curVideoOptions.VideoFormat)
                    OnPlayerTypeChanged(this);

                lastStreamType = curVideoOptions.VideoFormat;

                // Recorded only when alarm subscribers exist. MotionDetectorConnect attaches
                // alarmOnOff under the same condition.
                needConnectMotionDetector = motionDetectorAlarm != null || inputAlarm != null;

                // Restores overlay visibility, title and transport protocol saved in the persisted
                // parameters into the live objects, after FillCamInfo has refreshed the video
                // options.
                if (cameraTypeSpecificParameters != null)
                {
                    curTextOverlay.IsVisibleDate = Convert.ToBoolean(cameraTypeSpecificParameters.DateOSD);
                    curTextOverlay.IsVisibleTime = Convert.ToBoolean(cameraTypeSpecificParameters.TimeOSD);
                    curTextOverlay.IsVisibleWeek = Convert.ToBoolean(cameraTypeSpecificParameters.WeekOSD);
                    curTextOverlay.IsVisibleTitle = Convert.ToBoolean(cameraTypeSpecificParameters.TitleOSD);
                    curTextOverlay.IsVisibleBitrate = Convert.ToBoolean(cameraTypeSpecificParameters.BitrateOSD);
                    curTextOverlay.Title = cameraTypeSpecificParameters.Title;
                    curVideoOptions.TransportProtocolType = cameraTypeSpecificParameters.transportProtocolType;
                }

                // Must come before MotionDetectorConnect, which creates the listener only while
                // _status is Connected and otherwise just sets needConnectMotionDetector.
                status = VideoSource.ConStatus.Connected;

                // Because the flag is set to true here, the condition below is false and
                // MotionDetectorConnect runs on every connect.
                isMotionDetectorEnabled = true;
                if (!isMotionDetectorEnabled && !IsSensorSupport)
                {
                    needConnectMotionDetector = false;
                }
                else
                {
                    MotionDetectorConnect();
                }

                // The base connect runs last, after status, settings and the motion listener are
                // in place.
                base.Connect(connectingParams);
            }
            catch (ThreadAbortException)
            {
            }
            catch (CameraParamsReceptionException ex)
            {
                // Keeps the failure text for the status-change note before the exception is
                // rethrown.
                Note.CameraStatusChangeNote = ex.Message;
                status = VideoSource.ConStatus.ConnectionError;

                // Authentication failures from GetUserSecurityLevel become
                // CameraConnectParamsInvalidException. All other reception failures become
                // CameraConnectionException.
                if (ex.Message.Contains("SecurityLevel") && ex.InnerException.Message.Contains("Auth"))
                    throw new CameraConnectParamsInvalidException(conString, ex);
                throw new CameraConnectionException(connectingParams.ip, connectingParams.login, ex);
            }
            catch (Exception exc)
            {
                Note.CameraStatusChangeNote = exc.Message;
                status = VideoSource.ConStatus.ConnectionError;
                throw new CameraConnectionException(connectingParams.ip, connectingParams.login, exc);
            }

            // Reached only after a successful connect. It clears the reboot flag and wakes
            // anything waiting on awaitReconnectEvent.
            NeedReboot = false;
            awaitReconnectEvent.Set();

            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }

        #region camera settings imitation
        //to make it possible to call connect method befor connected

        private void GetChannelNum()
        {
            // Fills channelNum from systeminfo_cgi. The ChannelNum getter calls it when the count
            // is 0, and FillCamInfo calls it on every connect.
            try
            {
                CameraResponse cameraResponse = new CameraResponse(
                    HttpSource.GetWebRequest(
                        String.Format("http://{0}/cgi-bin/{1}?&user={2}&pwd={3}", IpAddPort, "systeminfo_cgi",
                            Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)),
                        _conString,
                        NetworkTimeouts,
                        true,
                        true
                    )
                );

                string propName = "channelnum";
                // Convert.ToByte throws for values above 255 or for non-numeric text. The error is
                // wrapped below as a "Systeminfo" reception failure.
                if (cameraResponse.BodyLines.Contains(propName))
                    ChannelNum = Convert.ToByte(cameraResponse.BodyLines[propName].ToString());
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "Systeminfo", exc);
            }
        }

        #endregion

        /// <summary>
        /// Waits up to 10 s for the stream lock but continues even without it, and releases the
        /// lock only if it was taken.
        /// </summary>
        public override void CloseVideoStream()
        {
            bool lockTaken = Monitor.TryEnter(videoStreamLockObject, 10000);
            try
            {
                base.CloseVideoStream();
                // CameraSourceDisconnect removes this handler again. Removing a delegate that is
                // no longer attached has no effect, so the double removal is harmless.
                if (cameraSource != null)
                    cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;

                CameraSourceDisconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new CamDisconnectException(conString, exc));
            }
            finally
            {
                if (lockTaken) Monitor.Exit(videoStreamLockObject);
            }
        }

        /// <summary>
        /// Each stage sits in its own try block, so a failure in closing, audio, video or inputs is
        /// published and the remaining stages still run.
        /// </summary>
        public override VideoSource.HHERR_CODE Disconnect()
        {
            #region close window

            try
            {
                base.Disconnect(); // calls Closing event
                // Dropping the PTZ controller and the probe flag makes the next ptzCtrl access
                // probe the camera again.
                isPTZRequired = false;
                _ptzCtrl = null;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new CamDisconnectException(conString, exc));
            }

            #endregion

            #region AUDIO

            try
            {
                // Stops talk before listen. Each stop runs only if its flag is set.
                if (isTalkEnabled)
                    StopOutAudio();
                if (isAudioEnabled)
                    StopAudio();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new CamDisconnectException(conString, exc));
            }

            #endregion

            #region VIDEO

            try
            {
                CameraSourceDisconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new CamDisconnectException(conString, exc));
            }

            #endregion

            #region INPUTS

            try
            {
                // Stops the motion listener and detaches its handlers. MotionDetectorConnect will
                // create a new listener on the next connect.
                MotionDetectorDisconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new CamDisconnectException(conString, exc));
            }

            #endregion

            #region status setting

            // While a reboot is pending the status is left as is, so the reboot logic's own status
            // is not replaced by Disconnected.
            if (!_needReboot)
            {
                try
                {
                    status = VideoSource.ConStatus.Disconnected;
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new CamDisconnectException(conString, exc));
                }
            }

            #endregion

            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Tears down the stream source under its own lock and clears the sysOptions cache, so the
        /// next GetSysConfig queries the camera again.
        /// </summary>
        private void CameraSourceDisconnect()
        {
            lock (cameraSourceDiscLockObj)
            {
                sysOptions = null;
                if (cameraSource != null)
                {
                    // Handlers are detached before stopping, so no frame or state event arrives
                    // from a source that is being disposed.
                    cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;
                    cameraSource.NewFrame -= NewFrameReceived;

                    // Asks the source to stop, allows it 250 ms, then disposes it and marks the
                    // stream Stopped.
                    cameraSource.SignalToStop();
                    Thread.Sleep(250);
                    cameraSource.Dispose();
                    cameraSource = null;
                    VideoStreamState = StreamState.Stopped;
                }
            }
        }

        /// <summary>
        /// Opens the stream for the current channel and profile, copies the stream's actual
        /// parameters into curVideoOptions, attaches the frame and state handlers, and starts the
        /// source.
        /// </summary>
        public override VideoSource.HHERR_CODE GetVideoStream()
        {
            VideoSource.HHERR_CODE ret = VideoSource.HHERR_CODE.HHERR_NOERROR;
            // Unlike CloseVideoStream, failing to get the lock within 10 s is an error, raised as
            // a stream-receiving exception with a TimeoutException inside.
            bool lockTaken = Monitor.TryEnter(videoStreamLockObject, 10000);
            if (!lockTaken)
                throw new CameraStreamReceivingException(conString, new TimeoutException());
            try
            {
                // A source that is already open makes the call a no-op that reports success.
                if (cameraSource != null)
                    return VideoSource.HHERR_CODE.HHERR_NOERROR;

                // The automatic protocol choice is replaced by the options' default before the
                // source is created.
                if (curVideoOptions.TransportProtocolType == VideoSource.NET_PROTOCOL_TYPE.RTSP_AUTO)
                    curVideoOptions.TransportProtocolType = curVideoOptions.DefaultTransportProtocolType;

                // The source key has the form "av{channel}_{profileKey}". Example: channel 1 with
                // profile "0" gives "av1_0". The factory picks the source type.
                cameraSource = StreamSourceFactory.GetInstance().GetSource(String.Format("av{0}_{1}", _conString.channel, _conString.ProfileKey), _conString, curVideoOptions.StreamInfo);

                // The format the stream reports wins over the configured one. If both are NONE the
                // stream is rejected as unknown.
                if (cameraSource.StreamInfo.VideoFormat != StreamFormat.NONE)
                    curVideoOptions.VideoFormat = cameraSource.StreamInfo.VideoFormat;

                if (curVideoOptions.VideoFormat == StreamFormat.NONE)
                    throw new UnknownStreamVideoFormatException(conString);

                // The resolution is cloned so curVideoOptions does not share one instance with the
                // source's stream info.
                if (cameraSource.StreamInfo.Resolution != null && cameraSource.StreamInfo.Resolution != curVideoOptions.Resolution)
                    curVideoOptions.Resolution = (VideoResolution)cameraSource.StreamInfo.Resolution.Clone();

                if (cameraSource.StreamInfo.AudioFormat != StreamFormat.NONE)
                    curVideoOptions.AudioFormat = cameraSource.StreamInfo.AudioFormat;

                // RTSP sources also supply frame rate and audio bitrate. A zero value counts as
                // unknown and keeps the existing setting.
                if (cameraSource is RTSPSource)
                {
                    if (((RTSPSource)cameraSource).VideoFrameRate != 0)
                        curVideoOptions.StreamInfo.Fps = ((RTSPSource)cameraSource).VideoFrameRate;
                    if (((RTSPSource)cameraSource).AudioBitrate != 0)
                        curVideoOptions.StreamInfo.AudioBitrate = (uint)((RTSPSource)cameraSource).AudioBitrate;
                    curVideoOptions.Port = curVideoOptions.RtspPort;
                    curVideoOptions.RtspEnabled = true;
                }
                // Listeners learn the real stream settings before the first frame is delivered.
                SendCameraSettingsChanged(curVideoOptions);

                cameraSource.NewFrame += NewFrameReceived;
                cameraSource.CameraStreamStateChanged += CameraStreamStateChanged;

                // Counters are reset just before Start, so statistics cover only this stream.
                curVideoOptions.StreamInfo.InitCounts();
                cameraSource.Start();

                VideoStreamState = StreamState.Started;

                isReconnecting = false;
                status = VideoSource.ConStatus.Connected;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // A partly built source is disposed and nulled, so the next call starts over
                // instead of taking the early return.
                status = VideoSource.ConStatus.Error;
                if (cameraSource != null)
                {
                    cameraSource.Dispose();
                    cameraSource = null;
                }

                throw new CameraStreamReceivingException(conString, exc);
            }
            finally
            {
                if (lockTaken) Monitor.Exit(videoStreamLockObject);
            }

            return ret;
        }

        /// <summary>
        /// Null input gives null. A settings object other than BSSeriesVideoOptions yields only the
        /// camera model entry.
        /// </summary>
        protected override List<SettingsItemDescription> GetDescriptionsForSettingsObject(object settingsObject)
        {
            if (settingsObject == null)
                return null;

            var retValues = new List<SettingsItemDescription>();
            SettingsItemDescription ret = null;

            var opts = settingsObject as BSSeriesVideoOptions;
            if (opts != null)
            {
                ret = new SettingsItemDescription("Video.", "Resolution", SettingsItemTypes.Str);
                ret.defstrval = opts.ResolutionRepresentation.ToString();
                retValues.Add(ret);

                ret = new SettingsItemDescription("Video.", "FrameRate", SettingsItemTypes.Str);
                ret.defstrval = opts.FrameRate.ToString();
                retValues.Add(ret);

                ret = new SettingsItemDescription("Video.", "VideoFormat", SettingsItemTypes.Str);
                ret.defstrval = opts.VideoFormat.ToString();
                retValues.Add(ret);

                ret = new SettingsItemDescription("Video.", "Transport", SettingsItemTypes.Str);
                // Example: RTSP enabled with protocol RTSP_AUTO gives "RTSP (RTSP_AUTO)". The
                // NET_PROTOCOL_ prefix is stripped only from names that contain it.
                ret.defstrval = (opts.RtspEnabled ? "RTSP" : "HTTP") + " (" +
                                opts.TransportProtocolType.ToString().Replace("NET_PROTOCOL_", "") + ")";
                retValues.Add(ret);

                ret = new SettingsItemDescription("System.", "FIRMWARE", SettingsItemTypes.Str);
                ret.defstrval = opts.FwVersion;
                retValues.Add(ret);
            }

            ret = new SettingsItemDescription("System.", "CAMMODEL", SettingsItemTypes.Str);
            ret.defstrval = CamModel;
            retValues.Add(ret);

            return retValues;
        }

        /// <summary>
        /// Frame callback from the stream source. Every frame goes to OnFrameRecived, and video
        /// frames are also buffered for picture capture.
        /// </summary>
        public void NewFrameReceived(object sender, StreamFrame frame)
        {
            // Audio frames are dropped when neither listening nor talking is on.
            if (frame.IsAudio && !isAudioEnabled && !isTalkEnabled)
                return;

            try
            {
                OnFrameRecived(this, frame);

                if (isPictureCapturingOn && frame.IsVideo)
                {
                    lock (pictureBuffer)
                    {
                        // An I-frame empties the buffer, so it always starts at the latest key
                        // frame followed by its dependent frames.
                        if (frame.Type == FrameType.VideoI && pictureBuffer.Count > 0)
                            pictureBuffer.Clear();

                        // Copies frame.Length bytes into a new array, so the buffer holds its own
                        // data independent of frame.Content.
                        var copyFrame = new byte[frame.Length];
                        Array.Copy(frame.Content, copyFrame, frame.Length);
                        pictureBuffer.Add(copyFrame);
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new FrameReceivingException(conString, exc);
            }
        }

        /// <summary>
        /// Always queries the camera first, so the result reflects the device and not a cached
        /// value.
        /// </summary>
        public override VideoSource.IAMImageOptions GetImageOptions()
        {
            ExtractImageOptions();
            return curVideoOptions.ImageOptions;
        }

        private void ExtractImageOptions()
        {
            try
            {
                CameraResponse cameraResponse = new CameraResponse(
                    HttpSource.GetWebRequest(
                        String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", IpAddPort,
                            "videoparameter_cgi", "get", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password),
                            _conString.channel),
                        _conString,
                        NetworkTimeouts,
                        true,
                        true
                    )
                );

                // A new object for each read. Keys missing from the reply keep the defaults of
                // BSImageOptions.
                curVideoOptions.ImageOptions = new BSImageOptions();

                string propName = "lightness";
                // The camera's "lightness" key maps to Brightness. Convert.ToByte throws on values
                // outside 0 to 255, which fails the whole read.
                if (cameraResponse.BodyLines.Contains(propName))
                    curVideoOptions.ImageOptions.Brightness = Convert.ToByte(cameraResponse.BodyLines[propName].ToString());

                propName = "contrast";
                if (cameraResponse.BodyLines.Contains(propName))
                    curVideoOptions.ImageOptions.Contrast = Convert.ToByte(cameraResponse.BodyLines[propName].ToString());

                propName = "saturation";
                if (cameraResponse.BodyLines.Contains(propName))
                    curVideoOptions.ImageOptions.Saturation = Convert.ToByte(cameraResponse.BodyLines[propName].ToString());

                propName = "sharpness";
                if (cameraResponse.BodyLines.Contains(propName))
                    curVideoOptions.ImageOptions.Sharpness = Convert.ToByte(cameraResponse.BodyLines[propName].ToString());

                propName = "hue";
                if (cameraResponse.BodyLines.Contains(propName))
                    curVideoOptions.ImageOptions.Hue = Convert.ToByte(cameraResponse.BodyLines[propName].ToString());

                // Not read from the camera. The upper sharpness bound is fixed at 15.
                curVideoOptions.ImageOptions.MaxSharpness = 15;
            }
            catch (ThreadAbortException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "VideoParams", exc);
            }
        }

        public override void SetImageOptions(VideoSource.IAMImageOptions opt)
        {
            SendImageOptions2Camera(opt);
        }

        /// <summary>
        /// Sends all five image values in one videoparameter_cgi set request, then copies them into
        /// the cached options only after the camera replies OK.
        /// </summary>
        private VideoSource.HHERR_CODE SendImageOptions2Camera(VideoSource.IAMImageOptions options)
        {
            try
            {
                BSImageOptions curOptions = curVideoOptions != null && curVideoOptions.ImageOptions != null
                    ? curVideoOptions.ImageOptions
                    : null;

                // The cast throws for any other options type, and the error is wrapped as an image
                // settings failure.
                BSImageOptions newOptions = (BSImageOptions) options;

                string ipAddPort = String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}",
                    IpAddPort, "videoparameter_cgi", "set", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password),
                    _conString.channel);

                // Every value is always appended, so the length check below is always true.
                // Example with the defaults from GetDefaultImageSet:
                // "&Lightness=75&Contrast=128&Saturation=128&Sharpness=7&Hue=128".
                var changedSettings = string.Empty;
                changedSettings += string.Format("&Lightness={0}", newOptions.Brightness);
                changedSettings += string.Format("&Contrast={0}", newOptions.Contrast);
                changedSettings += string.Format("&Saturation={0}", newOptions.Saturation);
                changedSettings += string.Format("&Sharpness={0}", newOptions.Sharpness);
                changedSettings += string.Format("&Hue={0}", newOptions.Hue);

                if (changedSettings.Length > 0)
                {
                    var res = HttpSource.SendRequestOverSocket(ipAddPort + changedSettings, conString, NetworkTimeouts);
                    // Success means the reply text contains "OK" anywhere.
                    if (!res.Contains("OK"))
                        throw new CameraParamsSetException(conString, "Saving fail:" + res);

                    if (curOptions != null)
                    {
                        curOptions.Brightness = newOptions.Brightness;
                        curOptions.Contrast = newOptions.Contrast;
                        curOptions.Saturation = newOptions.Saturation;
                        curOptions.Sharpness = newOptions.Sharpness;
                        curOptions.Hue = newOptions.Hue;
                    }
                }
            }
            catch (ThreadAbortException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "image Settings", exc);
            }
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Reads network_cgi and then ddns_cgi, fills a new NetworkOptions and mirrors the main
        /// values into NetworkSettings. Every key is optional and keeps its default when absent.
        /// </summary>
        public override VideoSource.IAMNetworkOptions GetNetworkConfig()
        {
            // The IP is taken from the connection string, not from the reply.
            curNetworkOptions = new VideoSource.NetworkOptions {IP = conString.ip};
            NetworkSettings.conString.ip = conString.ip;
            NetworkSettings.conString.port = conString.port;
            HttpWebRequest request = null;

            try
            {
                request = HttpSource.GetWebRequest(
                    String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "network_cgi",
                        "get", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true
                    ,httpMethod: "GET"
                );

                CameraResponse cameraResponse = new CameraResponse(request);

                string propName = "subnetmask";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    curNetworkOptions.Subnet = (string) cameraResponse.BodyLines[propName];
                    NetworkSettings.Mask = curNetworkOptions.Subnet;
                }

                propName = "defaultrouter";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    curNetworkOptions.Gateway = (string)cameraResponse.BodyLines[propName];
                    NetworkSettings.Gateway = curNetworkOptions.Gateway;
                }

                propName = "dnsserver1";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    curNetworkOptions.DNS = (string)cameraResponse.BodyLines[propName];
                    NetworkSettings.DNS = curNetworkOptions.DNS;
                }

                propName = "dnsserver2";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                    curNetworkOptions.DNS2 = (string) cameraResponse.BodyLines[propName];

                propName = "webport";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    // The web port updates NetworkSettings and its connection string, but not
                    // _conString, so requests keep using the port they were made with.
                    curNetworkOptions.WebPort = Convert.ToInt32(cameraResponse.BodyLines[propName]);
                    NetworkSettings.WebPort = Convert.ToUInt16(curNetworkOptions.WebPort);
                    NetworkSettings.conString.port = Convert.ToUInt16(curNetworkOptions.WebPort);
                }

                propName = "dataport";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    curNetworkOptions.DataPort = Convert.ToInt32(cameraResponse.BodyLines[propName]);
                    NetworkSettings.Port = Convert.ToUInt16(curNetworkOptions.DataPort);
                }

                // Only the exact value "dhcp" turns DHCP on. Any other value turns it off.
                propName = "bootproto";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    if (((string)cameraResponse.BodyLines[propName]) == "dhcp")
                        curNetworkOptions.DHCPOn = true;
                    else
                        curNetworkOptions.DHCPOn = false;
                }

                // A reply MAC replaces both NetworkSettings.MACAddress and _macAddress, so CamID
                // follows it.
                propName = "macaddress";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    NetworkSettings.MACAddress = MACAddress.StringToMacAddress(cameraResponse.BodyLines[propName].ToString());
                    _macAddress = NetworkSettings.MACAddress;
                }

                // When no usable MAC was found, every body key is tried as a MAC string. The first
                // key that parses is taken, and keys that fail to parse are skipped.
                if (_macAddress == null || MACAddress.MacAddressToString(_macAddress, "") == "000000000000")
                {
                    foreach (string key in cameraResponse.BodyLines.Keys)
                    {
                        try
                        {
                            var mac = MACAddress.StringToMacAddress(key);
                            if (mac != null)
                            {
                                NetworkSettings.MACAddress = mac;
                                _macAddress = mac;
                                break;
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                // ddns
                request = HttpSource.GetWebRequest(
                    String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "ddns_cgi",
                        "get", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true
                    ,httpMethod: "GET"
                );

                // The second request reuses the same variable, so the finally block aborts only
                // this DDNS request.
                cameraResponse = new CameraResponse(request);

                propName = "ddnsswitch";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                {
                    // Only "open" turns DDNS on, matching the "open"/"close" values
                    // GetChangedDDNSSetting writes.
                    if (cameraResponse.BodyLines[propName].ToString() == "open")
                        curNetworkOptions.DDNSOn = true;
                    else
                        curNetworkOptions.DDNSOn = false;
                }

                propName = "domain";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                    curNetworkOptions.DDNSDomainName = cameraResponse.BodyLines[propName].ToString();

                propName = "ddnsname";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                    curNetworkOptions.DDNSRegname = cameraResponse.BodyLines[propName].ToString();

                propName = "ddnspass";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                    curNetworkOptions.DDNSPass = cameraResponse.BodyLines[propName].ToString();

                propName = "provider";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                    curNetworkOptions.DDNSProvider = cameraResponse.BodyLines[propName].ToString();

                propName = "serverport";
                if (cameraResponse.BodyLines.ContainsKey(propName))
                    curNetworkOptions.DDNSServerPort = Convert.ToInt32(cameraResponse.BodyLines[propName].ToString());

                // Set only after both replies have been parsed. A failure before this line leaves
                // the flag false.
                NetworkSettings.networkFilled = true;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "NetworkParams", exc);
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }

            // Returns a clone, so callers' edits do not change curNetworkOptions, which the set
            // methods diff against.
            return (VideoSource.NetworkOptions)curNetworkOptions.Clone();
        }

        /// <summary>
        /// The cast requires NetworkOptions. The network settings are sent first. They update
        /// _conString, so the DDNS request that follows already goes to the new address and port.
        /// </summary>
        public override void SetNetworkConfig(VideoSource.IAMNetworkOptions options)
        {
            VideoSource.NetworkOptions newNetWorkOptions = (VideoSource.NetworkOptions)options;

            SetNetworkParameters(newNetWorkOptions);
            SetDdnsParameters(newNetWorkOptions);

            // ожидание пока переинициализируется сетевой интерфейс, а то он серит ошибками при некоторых обработках
            if (curNetworkOptions.IP != newNetWorkOptions.IP)
                Thread.Sleep(5000);

            // The cache is replaced only after both requests succeed, so the next diff starts from
            // what the camera now holds.
            curNetworkOptions = (VideoSource.NetworkOptions)newNetWorkOptions.Clone();
        }

        /// <summary>
        /// Sends only the network values that changed. After an OK reply it moves the connection to
        /// the new IP and port, so later requests reach the reconfigured camera.
        /// </summary>
        private void SetNetworkParameters(VideoSource.NetworkOptions newNetWorkOptions)
        {
            try
            {
                var chgNetSettings = GetChangedNetworkSetting(newNetWorkOptions);
                if (chgNetSettings.Length > 0)
                {
                    var res = HttpSource.SendRequestOverSocket(
                        String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "network_cgi", "set",
                            Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)) + chgNetSettings, conString, NetworkTimeouts);

                    if (!res.Contains("OK"))
                        throw new CameraParamsSetException(conString, "Saving fail:" + res);

                    // The new web port is also written to NetworkSettings.Port, which
                    // GetNetworkConfig otherwise fills from the data port.
                    conString.ip = newNetWorkOptions.IP;
                    conString.port = (ushort)newNetWorkOptions.WebPort;
                    NetworkSettings.conString.ip = conString.ip;
                    NetworkSettings.conString.port = conString.port;
                    NetworkSettings.WebPort = conString.port;
                    NetworkSettings.Port = conString.port;
                    NetworkSettings.Mask = newNetWorkOptions.Subnet;
                    NetworkSettings.Gateway = newNetWorkOptions.Gateway;
                    NetworkSettings.DNS = newNetWorkOptions.DNS;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "NetworkParams", exc);
            }
        }

        private void SetDdnsParameters(VideoSource.NetworkOptions newNetWorkOptions)
        {
            try
            {
                var chgDDNSSettings = GetChangedDDNSSetting(newNetWorkOptions);
                if (chgDDNSSettings.Length > 0)
                {
                    var res = HttpSource.SendRequestOverSocket(
                        String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "ddns_cgi", "set",
                            Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)) + chgDDNSSettings, conString, NetworkTimeouts);

                    if (!res.Contains("OK"))
                        throw new CameraParamsSetException(conString, "Saving fail:" + res);
                }
            }
            catch (ThreadAbortException)
            {

            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "DdnsParams", exc);
            }
        }

        /// <summary>
        /// Builds query pairs for the network values that differ from the cache. Values are not
        /// URL-escaped. Example: only the gateway changed and DHCP turned on gives
        /// "&amp;DefaultRouter=&lt;gateway&gt;&amp;BootProto=dhcp".
        /// </summary>
        private string GetChangedNetworkSetting(VideoSource.NetworkOptions newNetWorkOptions)
        {
            string changedSettings = string.Empty;
            string template;

            template = "&IPAddress={0}";
            // The cache must already be loaded. A null curNetworkOptions throws here, and
            // SetNetworkParameters wraps that as a set failure.
            if (curNetworkOptions.IP != newNetWorkOptions.IP)
                changedSettings += string.Format(template, newNetWorkOptions.IP);

            template = "&Subnetmask={0}";
            if (curNetworkOptions.Subnet != newNetWorkOptions.Subnet)
                changedSettings += string.Format(template, newNetWorkOptions.Subnet);

            template = "&DefaultRouter={0}";
            if (curNetworkOptions.Gateway != newNetWorkOptions.Gateway)
                changedSettings += string.Format(template, newNetWorkOptions.Gateway);

            template = "&DNSServer1={0}";
            if (curNetworkOptions.DNS != newNetWorkOptions.DNS)
                changedSettings += string.Format(template, newNetWorkOptions.DNS);

            template = "&DNSServer2={0}";
            if (curNetworkOptions.DNS2 != newNetWorkOptions.DNS2)
                changedSettings += string.Format(template, newNetWorkOptions.DNS2);

            template = "&WebPort={0}";
            if (curNetworkOptions.WebPort != newNetWorkOptions.WebPort)
                changedSettings += string.Format(template, newNetWorkOptions.WebPort);

            template = "&DataPort={0}";
            if (curNetworkOptions.DataPort != newNetWorkOptions.DataPort)
                changedSettings += string.Format(template, newNetWorkOptions.DataPort);

            template = "&BootProto={0}";
            if (curNetworkOptions.DHCPOn != newNetWorkOptions.DHCPOn)
            {
                // DHCP is sent as "dhcp" or "none". GetNetworkConfig reads any value other than
                // "dhcp" as off.
                if (newNetWorkOptions.DHCPOn)
                    changedSettings += string.Format(template, "dhcp");
                else
                    changedSettings += string.Format(template, "none");
            }

            return changedSettings;
        }

        /// <summary>
        /// Same diff scheme for the DDNS values. The switch is written as "open" or "close", and
        /// nothing is sent when nothing changed.
        /// </summary>
        private string GetChangedDDNSSetting(VideoSource.NetworkOptions newNetWorkOptions)
        {
            string changedSettings = string.Empty;
            string template;

            template = "&DDNSSwitch={0}";
            if (curNetworkOptions.DDNSOn != newNetWorkOptions.DDNSOn)
            {
                string val = newNetWorkOptions.DDNSOn ? "open" : "close";
                changedSettings += string.Format(template, val);
            }
            template = "&Domain={0}";
            if (curNetworkOptions.DDNSDomainName != newNetWorkOptions.DDNSDomainName)
                changedSettings += string.Format(template, newNetWorkOptions.DDNSDomainName);

            template = "&DdnsName={0}";
            if (curNetworkOptions.DDNSRegname != newNetWorkOptions.DDNSRegname)
                changedSettings += string.Format(template, newNetWorkOptions.DDNSRegname);

            template = "&DdnsPass={0}";
            if (curNetworkOptions.DDNSPass != newNetWorkOptions.DDNSPass)
                changedSettings += string.Format(template, newNetWorkOptions.DDNSPass);

            template = "&Provider={0}";
            if (curNetworkOptions.DDNSProvider != newNetWorkOptions.DDNSProvider)
                changedSettings += string.Format(template, newNetWorkOptions.DDNSProvider);

            template = "&ServerPort={0}";
            if (curNetworkOptions.DDNSServerPort != newNetWorkOptions.DDNSServerPort)
                changedSettings += string.Format(template, newNetWorkOptions.DDNSServerPort);

            return changedSettings;
        }

        /// <summary>
        /// User accounts are not managed: the list is always empty and SetUserConfig reports
        /// success without sending anything.
        /// </summary>
        public override List<VideoSource.UserOptions> GetUserConfig()
        {
            return new List<VideoSource.UserOptions>();
        }

        public override VideoSource.HHERR_CODE SetUserConfig(List<VideoSource.UserOptions> opt)
        {
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }


        /// <summary>
        /// Admin only. It refreshes an Unknown security level first, then returns the cached
        /// options unless they are missing or have an empty SysVer.
        /// </summary>
        public override VideoSource.IAMSysOptions GetSysConfig()
        {
            try
            {
                if (securityLevel == UserSecurityLevelType.Unknown)
                    securityLevel = GetUserSecurityLevel();
                // Relies on Administrator having a higher numeric value than the lower levels, so
                // Unknown and Viewer are both refused.
                if ((int)securityLevel < (int)UserSecurityLevelType.Administrator)
                    throw new PermissionRestrictionException(conString, securityLevel);

                if (sysOptions != null && sysOptions.SysVer != "")
                    return sysOptions;

                var sysCgiRequest = new SysteminfoCgiRequest(conString, networkTimeouts);
                var report = sysCgiRequest.GetSysOptions();

                // A null report keeps any earlier cache. The camera name is taken from the report.
                if (report != null)
                {
                    sysOptions = report;
                    NetworkSettings.CameraName = report.SysName;
                }
                return sysOptions;
            }
            catch (ThreadAbortException)
            {
                return null;
            }
            catch (CameraParamsReceptionException)
            {
                // Reception exceptions pass through unchanged, so their specific text is not
                // wrapped a second time.
                throw;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "SysConfig", exc);
            }
        }

        /// <summary>
        /// Only the host name is written, as the HostName key of network_cgi. It is URL-escaped,
        /// unlike the values in the network diff.
        /// </summary>
        public override void SetSysConfig(VideoSource.IAMSysOptions options)
        {
            try
            {
                var res =
                    HttpSource.SendRequestOverSocket(
                        String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "network_cgi",
                            "set", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)) + "&HostName=" + Uri.EscapeDataString(options.SysName), conString,
                        NetworkTimeouts);

                if (!res.Contains("OK"))
                    throw new CameraParamsSetException(conString, "Saving fail:" + res);

                NetworkSettings.CameraName = options.SysName;
                DeviceName = options.SysName;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "Network.HostName", exc);
            }
        }

        public override VideoSource.IAMTextOverlay GetOSDConfig()
        {
            return (VideoSource.IAMTextOverlay)curTextOverlay.Clone();
        }

        /// <summary>
        /// Changes only local state: the overlay is cloned and mirrored as 0/1 bytes into the
        /// persisted parameters. Connect reapplies it after a reconnect.
        /// </summary>
        public override VideoSource.HHERR_CODE SetOSDConfig(VideoSource.IAMTextOverlay options)
        {
            VideoSource.HHERR_CODE ret = VideoSource.HHERR_CODE.HHERR_NOERROR;

            curTextOverlay = (VideoSource.TextOverlay)options.Clone();

            if (cameraTypeSpecificParameters == null)
                cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

            cameraTypeSpecificParameters.DateOSD = Convert.ToByte(curTextOverlay.IsVisibleDate);
            cameraTypeSpecificParameters.TimeOSD = Convert.ToByte(curTextOverlay.IsVisibleTime);
            cameraTypeSpecificParameters.WeekOSD = Convert.ToByte(curTextOverlay.IsVisibleWeek);
            cameraTypeSpecificParameters.TitleOSD = Convert.ToByte(curTextOverlay.IsVisibleTitle);
            cameraTypeSpecificParameters.BitrateOSD = Convert.ToByte(curTextOverlay.IsVisibleBitrate);
            cameraTypeSpecificParameters.Title = curTextOverlay.Title;

            return ret;
        }

        public override VideoSource.IAMVideoOptions GetVideoConfig()
        {
            return (VideoSource.IAMVideoOptions)curVideoOptions.Clone();
        }

        /// <summary>
        /// Persists format and RTSP choice, sends the changed encoding values for the current
        /// profile, flags a reconnect for changes the running stream cannot absorb, and then copies
        /// the new options into curVideoOptions.
        /// </summary>
        public override VideoSource.HHERR_CODE SetVideoConfig(VideoSource.IAMVideoOptions opt)
        {
            BSSeriesVideoOptions videoOptions = (BSSeriesVideoOptions)opt;
            VideoSource.HHERR_CODE ret = VideoSource.HHERR_CODE.HHERR_NOERROR;

            if (cameraTypeSpecificParameters == null)
                cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

            cameraTypeSpecificParameters.videoFormat = videoOptions.VideoFormat;
            cameraTypeSpecificParameters.isRTSPUsed = videoOptions.RtspEnabled;
            // Must run before CopyAllToStorage, because it diffs against curVideoOptions.
            // Afterwards the diff would be empty.
            string setStream = GetStringFromProfile((BSSeriesVideoOptions)opt);

            try
            {
                if (setStream.Length > 0)
                {
                    var res = HttpSource.SendRequestOverSocket(
                        String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", IpAddPort,
                            "videocoding_cgi", "set", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password), _conString.channel) +
                        setStream, conString, NetworkTimeouts);

                    if (!res.Contains("OK"))
                        throw new CameraParamsSetException(conString, "Saving fail:" + res);
                }

                // Resolution, format, bitrate or quality changes need a new stream. A
                // frame-rate-only change does not set NeedReconnect.
                if (videoOptions.ResolutionRepresentation != curVideoOptions.ResolutionRepresentation ||
                    curVideoOptions.VideoFormat != videoOptions.VideoFormat ||
                    curVideoOptions.VideoBitrate != videoOptions.VideoBitrate ||
                    curVideoOptions.ImageQuality != videoOptions.ImageQuality)
                    NeedReconnect = true;

                videoOptions.CopyAllToStorage(ref curVideoOptions);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "VideoParams", exc);
            }

            return ret;
        }

        /// <summary>
        /// Admin only. It sets the trigger of input I0 to "open" for any nonzero mode and "closed"
        /// for zero. Failures are published and returned as HHNET_COM_ERROR instead of thrown.
        /// </summary>
        private VideoSource.HHERR_CODE SetInputConfig(byte inputModeSetting)
        {
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(conString, securityLevel);

            VideoSource.HHERR_CODE ret = VideoSource.HHERR_CODE.HHERR_NOERROR;

            if (numberOfInputs != 0)
            {
                try
                {
                    // Builds its own host part, which omits the port when it is 0 or 80, unlike
                    // IpAddPort, which adds any nonzero port.
                    CameraResponse cameraResponse = new CameraResponse(
                        HttpSource.GetWebRequest("http://" + conString.ip + (conString.port > 0 && conString.port != 80 ?
                        ":" + conString.port.ToString() : "") + "/cgi-bin/admin/param.cgi?action=update&Input.I0.Trig=" +
                          (inputModeSetting > 0 ? "open" : "closed"),
                          conString, NetworkTimeouts
                          ,httpMethod: "GET"
                        )
                    );

                    if (cameraResponse.ResponseCode != HttpStatusCode.OK)
                        ret = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new CameraParamsSetException(conString, "InputParams", exc));
                    ret = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
                }
            }

            return ret;
        }

        /// <summary>
        /// Refreshes everything Connect needs, in this order: security level first, then video and
        /// audio, the channel count used by Connect's channel check, and the network data.
        /// </summary>
        public override VideoSource.HHERR_CODE FillCamInfo()
        {
            try
            {
                _type = VideoSource.CamType.BSSeries;
                _camModel = BS1114;
                securityLevel = GetUserSecurityLevel();
                ExtractVideoConfig();
                ExtractAudioConfig();
                GetChannelNum();
                GetNetworkConfig();
                return base.FillCamInfo();
            }
            catch (ThreadAbortException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "CamInfo", exc);
            }
        }

        /// <summary>
        /// Only the IO controller flag is set, and it follows IsSensorSupport, which is always
        /// true.
        /// </summary>
        protected override Capabilities GetCapabilities()
        {
                  return new Capabilities
            {
                IOControllerManagerSupported = IsSensorSupport,                
            };
        }

        /// <summary>
        /// Writes the fixed default image values to the camera and returns them. GetDefaultImageSet
        /// clones curVideoOptions.ImageOptions, so GetImageOptions must have loaded them first.
        /// </summary>
        public override VideoSource.IAMImageOptions SetDefaultImageSet()
        {
            BSImageOptions imgOpt = GetDefaultImageSet();
            SendImageOptions2Camera(imgOpt);

            return imgOpt;
        }

        /// <summary>
        /// Sends the date and time components of dt exactly as given, with no time zone conversion
        /// and no zero padding. Example: 9:05:07 is sent as
        /// "&amp;hour=9&amp;minute=5&amp;second=7".
        /// </summary>
        public override VideoSource.HHERR_CODE SetDateTime(DateTime dt)
        {
            VideoSource.HHERR_CODE ret = VideoSource.HHERR_CODE.HHERR_NOERROR;
            var ipAddPort = string.Empty;
            var changedSettings = string.Empty;

            try
            {
                ipAddPort = String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "date_cgi",
                    "set", Uri.EscapeDataString(conString.login), Uri.EscapeDataString(conString.password));

                changedSettings = String.Format("&year={0}&month={1}&day={2}&hour={3}&minute={4}&second={5}", dt.Year,
                    dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);

                var res =
                    HttpSource.SendRequestOverSocket(ipAddPort + changedSettings, conString, NetworkTimeouts);

                if (!res.Contains("OK"))
                    throw new CameraParamsSetException(conString, "Saving fail:" + res);
            }
            catch (ThreadAbortException)
            {
                ret = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
            }
            catch (Exception exc)
            {
                ret = VideoSource.HHERR_CODE.HHNET_COM_ERROR;
                throw new CameraParamsSetException(conString, "DateTime", exc);
            }

            return ret;
        }

        /// <summary>
        /// When asked, sends restart_cgi and requires "OK" in the reply. Then it either waits for
        /// the camera to come back or just disconnects.
        /// </summary>
        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            if (sendRequestToDevice)
            {
                try
                {
                    var response = HttpSource.SendRequestOverSocket(
                        $"http://{IpAddPort}/cgi-bin/{"restart_cgi"}?&user={Uri.EscapeDataString(_conString.login)}&pwd={Uri.EscapeDataString(_conString.password)}",
                        _conString, NetworkTimeouts);
                    if (!response.Contains("OK"))
                    {
                        throw new CameraRebootException(conString);
                    }
                }
                catch (CameraRebootException exc)
                {
                    // The camera's own reboot exception is rethrown unchanged. Any other failure
                    // is wrapped as one.
                    throw exc;
                }
                catch (Exception exc)
                {
                    throw new CameraRebootException(conString, exc);
                }

                awaitReconnectEvent.Set();
            }

            if (waitForAvialability)
            {
                DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
            }
            else
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Motion and input alarms both come from the motion listener, so with no listener both
        /// read as off.
        /// </summary>
        protected override void CheckAlarmStatus(out bool isMotionAlarmOn, out bool isInputAlarmOn, out bool isAudioAlarmOn)
        {
          isMotionAlarmOn = motionDetector != null && motionDetector.IsDetectionRaised;
          isInputAlarmOn = motionDetector != null && motionDetector.IsSensorRaised;
          isAudioAlarmOn = audioDetector != null && audioDetector.IsRaised;
        }

        /// <summary>
        /// Copies identity, connection, persisted parameters, network settings, profiles and
        /// firmware version into a new camera. Streams, the motion listener and cached options are
        /// not copied.
        /// </summary>
        public override object Clone()
        {
            var cam = new Camera();

            // The connection string is set before Profiles below, so the Profiles setter gives the
            // cloned profiles the clone's own connection string.
            cam.conString = (VideoSource.ConString)conString.Clone();
            cam._CamID = _CamID;
            cam.MacAddress = MacAddress;
            cam.channelNum = channelNum;
            cam.DeviceName = DeviceName;
            cam.Protocol = Protocol;
            cam._camModel = _camModel;

            if (cameraTypeSpecificParameters != null)
                cam.cameraTypeSpecificParameters = (CameraTypeSpecificParameters)cameraTypeSpecificParameters.Clone();

            cam.networkSettings = (CameraNetworkSettings)networkSettings.Clone();
            cam.channelName = channelName;

            if (availableProfiles != null)
                cam.Profiles = (DeviceProfiles)availableProfiles.Clone();

            if (FirmwareVersion != null)
                cam.FirmwareVersion = (FirmwareVersion)FirmwareVersion.Clone();

            return cam;
        }

        /// <summary>
        /// When the stream reports an error, the status becomes Reconnect and teardown runs on a
        /// separate background thread, outside this handler.
        /// </summary>
        protected override void CameraStreamStateChanged(StreamState state, String note)
        {
            base.CameraStreamStateChanged(state, note);

            if (state == StreamState.Error)
            {
                Note.CameraStatusChangeNote = note;
                status = VideoSource.ConStatus.Reconnect;
                isReconnecting = true;
                new Thread(KillCameraSourceMethod) { Name = "Source kill thread for camera " + _conString.ip, IsBackground = true }
                    .Start();
            }
        }

        /// <summary>
        /// Runs on the background kill thread. A source that reported a fatal error is reported and
        /// left in Error. Otherwise the stream is reopened at once.
        /// </summary>
        private void KillCameraSourceMethod()
        {
            try
            {
                Exception cameraSourceEx = null;
                if (cameraSource != null)
                {
                    // FatalError is read before disconnecting, because CameraSourceDisconnect sets
                    // cameraSource to null.
                    cameraSourceEx = cameraSource.FatalError;
                    CameraSourceDisconnect();
                }

                if (cameraSourceEx != null)
                {
                    // The fatal error goes to asynchronous exception subscribers if there are any,
                    // and is otherwise published.
                    if (asyncCallException != null)
                        OnAsyncCallException(this,
                            new ExceptionDescription("KillCameraSourceMethod",
                                new CameraStreamFatalException(conString, cameraSourceEx)));
                    else
                        ExceptionManager.Publish(new CameraStreamFatalException(conString, cameraSourceEx));

                    status = VideoSource.ConStatus.Error;
                }
                else
                {
                    GetVideoStreamWithConnect(TimeSpan.Zero);
                }
            }
            catch (Exception ex)
            {
                status = VideoSource.ConStatus.Error;
                ExceptionManager.Publish(new CameraStreamFatalException(conString, ex));
            }
        }

        /// <summary>
        /// Lazily probes ptzsetting_cgi once. A PTZ controller is created only when the reply
        /// contains "PTZ Setting". Otherwise the getter returns null until Disconnect resets the
        /// probe.
        /// </summary>
        public override IAMPTZ ptzCtrl
        {
            get
            {
                if (!isPTZRequired)
                {
                    HttpWebRequest request = null;

                    try
                    {
                        request = HttpSource.GetWebRequest(
                            "http://" + _conString.ip + (_conString.port > 0 && _conString.port != 80
                                ? ":" + _conString.port.ToString()
                                : "") + $"/cgi-bin/ptzsetting_cgi?action=get&user={Uri.EscapeDataString(_conString.login)}&pwd={Uri.EscapeDataString(_conString.password)}&channel={_conString.channel}",
                            _conString,
                            NetworkTimeouts,
                            true
                            ,httpMethod: "GET"
                        );

                        CameraResponse cameraResponse = new CameraResponse(request);

                        if (!string.IsNullOrEmpty(cameraResponse.BodyLinesStr)
                            && cameraResponse.BodyLinesStr.IndexOf("PTZ Setting") >= 0)
                        {
                            _ptzCtrl = new PTZ(this, cameraResponse);
                        }
                    }
                    catch (ThreadAbortException)
                    {
                    }
                    catch (Exception exc)
                    {
                        throw new CameraParamsReceptionException(conString, "PTZ", exc);
                    }
                    finally
                    {
                        if (request != null)
                            request.Abort();
                        isPTZRequired = true;
                    }
                }

                return _ptzCtrl;
            }
        }

        /// <summary>
        /// Sends hardfactorydefault_cgi without checking the reply, then signals
        /// awaitReconnectEvent. Failures other than thread abort are wrapped as
        /// SetDefaultCameraParameterException.
        /// </summary>
        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            try
            {
                string ipAddPort =
                    $"http://{IpAddPort}/cgi-bin/{"hardfactorydefault_cgi"}?&user={Uri.EscapeDataString(_conString.login)}&pwd={Uri.EscapeDataString(_conString.password)}";

                var res = HttpSource.SendRequestOverSocket(ipAddPort, conString, NetworkTimeouts);
                awaitReconnectEvent.Set();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new SetDefaultCameraParameterException(this.conString, exc);
            }
        }

        /// <summary>
        /// An empty name is filled from the system options. GetSysConfig may be called for this and
        /// needs administrator rights, so the getter can throw for other users.
        /// </summary>
        public override string DeviceName
        {
            get
            {
                if (deviceName == "")
                {
                    if (sysOptions == null)
                        GetSysConfig();

                    DeviceName = sysOptions.SysName;
                }

                return base.DeviceName;
            }
            set { base.DeviceName = value; }
        }

        /// <summary>
        /// Builds a player for the current stream. It first waits out a short error state, so a
        /// player is not built during a reconnect.
        /// </summary>
        public override Peldatro.Player.IAMPlayer GetVideoPlayer()
        {
            try
            {
                // if operarion when the stream is reconnecting we'll try wait while it is connected again
                DateTime now = DateTime.Now;

                // Polls every 100 ms and gives up after about 10 s. If the stream is still in
                // Error, the call throws.
                while (this.VideoStreamState == StreamState.Error)
                {
                    Thread.Sleep(100);

                    if ((DateTime.Now - now).TotalSeconds > 10)
                        break;
                }

                if (VideoStreamState == StreamState.Error)
                    throw new UnknownStreamParamException(_conString);

                // Crop is on when bit 0 of IsImageCropEnabled is set. Example: 3 gives true and 2
                // gives false.
                return new Peldatro.Player.GroundPlayer(_conString, curVideoOptions.StreamInfo, IsAudioOn || base.IsTalkOn, ((int)SpecialParams.IsImageCropEnabled & 0x1) == 1, curTextOverlay);
            }
            catch (ThreadAbortException)
            {
                return null;
            }
            catch (Exception exc)
            {
                throw new VideoPlayerInitException(conString, exc);
            }
        }

        public override IAMRecorder GetRecorder()
        {
            // The recorder takes the audio flag as it is at this call, so later StartAudio or
            // StopAudio calls do not change it.
            return new Recorder(this, true, isAudioEnabled);
        }

        /// <summary>
        /// Clones the current image options and overrides the five adjustable values. It needs
        /// ImageOptions loaded, or the clone call throws.
        /// </summary>
        internal BSImageOptions GetDefaultImageSet()
        {
            BSImageOptions imgOpt = (BSImageOptions) curVideoOptions.ImageOptions.Clone();

            imgOpt.Brightness = 75;
            imgOpt.Contrast = 128;
            imgOpt.Saturation = 128;
            imgOpt.Hue = 128;
            imgOpt.Sharpness = 7;

            return imgOpt;
        }

        /// <summary>
        /// Reads one serialized parameters object after the base class's data, so the stream order
        /// must match WriteCameraTypeParameters. The values are then spread into the live options,
        /// overlay, timeouts, channel count and alarm delays.
        /// </summary>
        public override void ReadCameraTypeParameters(MemoryStream stream)
        {
            base.ReadCameraTypeParameters(stream);

            if (cameraTypeSpecificParameters == null)
                cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

            BinaryFormatter formatter = new BinaryFormatter();
            // A custom binder resolves the types during deserialization of the parameters object.
            formatter.Binder = new CameraTypeSpecificParametersDeserializationBinder();
            cameraTypeSpecificParameters =
                (CameraTypeSpecificParameters) formatter.Deserialize(stream);

            // Data without saved timeouts falls back to the maximum defaults.
            if (cameraTypeSpecificParameters.networkTimeouts == null)
                cameraTypeSpecificParameters.networkTimeouts = VideoSource.NetworkTimeoutAggregator.MaximumDefault;

            if (curVideoOptions == null)
                curVideoOptions = new BSSeriesVideoOptions();
            curVideoOptions.VideoFormat = cameraTypeSpecificParameters.videoFormat;
            curVideoOptions.TransportProtocolType = cameraTypeSpecificParameters.transportProtocolType;
            this.NetworkTimeouts = cameraTypeSpecificParameters.networkTimeouts;
            this.channelNum = cameraTypeSpecificParameters.channelNum;

            if (curTextOverlay == null)
                curTextOverlay = new VideoSource.TextOverlay();

            curTextOverlay.IsVisibleDate = Convert.ToBoolean(cameraTypeSpecificParameters.DateOSD);
            curTextOverlay.IsVisibleTime = Convert.ToBoolean(cameraTypeSpecificParameters.TimeOSD);
            curTextOverlay.IsVisibleWeek = Convert.ToBoolean(cameraTypeSpecificParameters.WeekOSD);
            curTextOverlay.IsVisibleTitle = Convert.ToBoolean(cameraTypeSpecificParameters.TitleOSD);
            curTextOverlay.IsVisibleBitrate = Convert.ToBoolean(cameraTypeSpecificParameters.BitrateOSD);

            ProgramMotionDetectionDelay = Convert.ToUInt16(cameraTypeSpecificParameters.motionAlarmDelay);
            ProgramInputDetectionDelay = Convert.ToUInt16(cameraTypeSpecificParameters.sensorAlarmDelay);
        }

        /// <summary>
        /// Mirror of ReadCameraTypeParameters: the base data first, then the refreshed parameters
        /// object serialized once.
        /// </summary>
        public override void WriteCameraTypeParameters(MemoryStream stream)
        {
            base.WriteCameraTypeParameters(stream);

            if (cameraTypeSpecificParameters == null)
                cameraTypeSpecificParameters = new CameraTypeSpecificParameters();
            cameraTypeSpecificParameters.videoFormat = curVideoOptions.VideoFormat;
            cameraTypeSpecificParameters.DateOSD = Convert.ToByte(curTextOverlay.IsVisibleDate);
            cameraTypeSpecificParameters.TimeOSD = Convert.ToByte(curTextOverlay.IsVisibleTime);
            cameraTypeSpecificParameters.WeekOSD = Convert.ToByte(curTextOverlay.IsVisibleWeek);
            cameraTypeSpecificParameters.TitleOSD = Convert.ToByte(curTextOverlay.IsVisibleTitle);
            cameraTypeSpecificParameters.BitrateOSD = Convert.ToByte(curTextOverlay.IsVisibleBitrate);

            cameraTypeSpecificParameters.transportProtocolType = curVideoOptions.TransportProtocolType;
            cameraTypeSpecificParameters.networkTimeouts = NetworkTimeouts;
            cameraTypeSpecificParameters.channelNum = channelNum;
            cameraTypeSpecificParameters.motionAlarmDelay = ProgramMotionDetectionDelay;
            cameraTypeSpecificParameters.sensorAlarmDelay = ProgramInputDetectionDelay;

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, cameraTypeSpecificParameters);
        }

        /// <summary>
        /// The cast throws for other settings types, and the result code of SetVideoConfig is
        /// discarded.
        /// </summary>
        public override void ConfigureVideo(object settings)
        {
            BSSeriesVideoOptions opt = (BSSeriesVideoOptions)settings;

            SetVideoConfig(opt);
        }

        #endregion

        #region Form selection

        /// <summary>
        /// No form is returned while settings are being changed. Image and video forms are built
        /// here and wired to SaveSettingsNeeded. Other categories go to the base class.
        /// </summary>
        public override bool TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
        {
            form = null;
            
            if (isChangingSettings)
                return false;

            try
            {
                switch (type)
                {
                    case SettingsCategory.ImageOptions:
                        var imgSetForm = new ImageSettingsForm_BS(this);
                        form = imgSetForm;
                        imgSetForm.SaveSettingsNeeded += SaveSettingsNeeded;
                        return true;
                    case SettingsCategory.VideoOptions:
                        // The video form edits a clone, so curVideoOptions changes only when the
                        // form saves through SetVideoConfig.
                        BSSeriesVideoOptions curVideo = (BSSeriesVideoOptions)GetVideoConfig();
                        if (curVideo == null)
                            return false;

                        VideoSetForm_BS videoSetForm = new VideoSetForm_BS(this);
                        videoSetForm.videoOptions = curVideo;
                        videoSetForm.SaveSettingsNeeded += SaveSettingsNeeded;
                        form = videoSetForm;

                        return true;
                    default:
                        return base.TryGetForm(type, out form);
                }
            }
            catch (Exception exc)
            {
                // Any failure while building a form is wrapped with the category that was
                // requested.
                throw  new GetFormException(conString, type, exc);
            }
        }

        #endregion


        /// <summary>
        /// The port is appended whenever it is nonzero, even 80. Example: port 8080 gives
        /// "&lt;ip&gt;:8080", and port 0 gives the bare IP.
        /// </summary>
        public string IpAddPort => _conString.ip + (_conString.port > 0 ? ":" + _conString.port.ToString() : "");

        public string OldIpAddPort => OldConString.ip + (OldConString.port > 0 ? ":" + OldConString.port.ToString() : "");



        /// <summary>
        /// Sets tvSystem from videoformat_cgi. Only exact "PAL" or "NTSC" match, other values give
        /// COUNTRY, and a missing key keeps the previous value.
        /// </summary>
        void ExtractTVFormat()
        {
            CameraResponse cameraResponse = new CameraResponse(
                HttpSource.GetWebRequest(
                    String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "videoformat_cgi",
                        "get", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true
                )
            );

            string propName = "videoformat";
            if (cameraResponse.BodyLines.Contains(propName))
            {
                if (cameraResponse.BodyLines[propName].ToString() == TVSystem.PAL.ToString())
                {
                    tvSystem = TVSystem.PAL;
                    return;
                }

                if (cameraResponse.BodyLines[propName].ToString() == TVSystem.NTSC.ToString())
                {
                    tvSystem = TVSystem.NTSC;
                    return;
                }

                tvSystem = TVSystem.COUNTRY;
            }
        }

        // методы работы с оборудованием
        void ExtractVideoConfig()
        {
            // The TV system is read first, because GetAvaliableProfiles stamps it onto each new
            // profile.
            ExtractTVFormat();
            ExtractAudioConfig();

            CameraResponse cameraResponse = new CameraResponse(
                HttpSource.GetWebRequest(
                    String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", IpAddPort,
                        "videocoding_cgi", "get", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password), _conString.channel),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true
                )
            );

            // Detaches the old profile set, so it can no longer replace curVideoOptions once the
            // new set is installed.
            if (availableProfiles != null)
                availableProfiles.CurrentProfileChanged -= CurrentProfileChanged;
            Profiles = GetAvaliableProfiles(cameraResponse.BodyLines);
            // Selects the profile named by the connection string. CurrentProfileChanged,
            // subscribed in GetAvaliableProfiles, replaces curVideoOptions when the current
            // profile changes.
            Profiles.Current = Profiles.GetProfileByKey(conString.ProfileKey);
        }

        /// <summary>
        /// Builds one profile for each key in AvaliableKeys from the same videocoding reply, and
        /// subscribes to the set before adding profiles.
        /// </summary>
        private DeviceProfiles GetAvaliableProfiles(IDictionary values)
        {
            DeviceProfiles deviceProfiles = new DeviceProfiles(conString);
            deviceProfiles.CurrentProfileChanged += CurrentProfileChanged;
            foreach (string key in AvaliableKeys)
            {
                BSProfile prof = new BSProfile(key);
                prof.CreateProfile(values);
                prof.ProfileOptions.TVSystem = tvSystem;
                deviceProfiles.Add(prof);
            }

            return deviceProfiles;
        }

        /// <summary>
        /// Two profiles, with keys "0" and "1".
        /// </summary>
        protected override IEnumerable<string> AvaliableKeys => Enumerable.Range(0, 2).Select(i => i.ToString());

        /// <summary>
        /// Swaps in a clone of the new current profile's options, so edits to curVideoOptions do
        /// not change the profile itself.
        /// </summary>
        private void CurrentProfileChanged()
        {
            curVideoOptions = (BSSeriesVideoOptions)((BSProfile)availableProfiles.Current).ProfileOptions.Clone();
        }

        /// <summary>
        /// The first read queries the camera through RefreshAvailableProfiles. The setter hands the
        /// connection string to the new set.
        /// </summary>
        public override DeviceProfiles Profiles
        {
            get
            {
                if (availableProfiles == null)
                    RefreshAvailableProfiles();

                return availableProfiles;
            }
            set
            {
                availableProfiles = value;
                if (availableProfiles != null)
                    availableProfiles.ConString = _conString;
            }
        }

        public override void RefreshAvailableProfiles()
        {
            ExtractVideoConfig();
        }

        /// <summary>
        /// Builds videocoding_cgi pairs for the values that differ from curVideoOptions. They are
        /// numbered by profile key plus one. Example: profile "1" switching to "1280x720" gives
        /// "&amp;Resolution2=1280*720".
        /// </summary>
        public string GetStringFromProfile(BSSeriesVideoOptions newVideoOptions)
        {
            string setStream = string.Empty;
            string profileNum = (Convert.ToInt32(Profiles.Current.ProfileKey) + 1).ToString();
            string template =string.Empty;

            if (curVideoOptions.VideoFormat != newVideoOptions.VideoFormat)
            {
                template = "&EncType{0}={1}";

                string val = string.Empty;
                // H264 is sent as "H.264" and MPEG4 as "MPEG4". Any other format sends an empty
                // value.
                if (newVideoOptions.VideoFormat == StreamFormat.H264)
                    val = "H.264";
                else if (newVideoOptions.VideoFormat == StreamFormat.MPEG4)
                    val = StreamFormat.MPEG4.ToString();

                setStream += string.Format(template, profileNum, val);
            }

            if (curVideoOptions.ResolutionRepresentation != newVideoOptions.ResolutionRepresentation)
            {
                template = "&Resolution{0}={1}";
                setStream += string.Format(template, profileNum, newVideoOptions.ResolutionRepresentation.Replace('x', '*'));
            }

            if (curVideoOptions.RateControl != newVideoOptions.RateControl)
            {
                template = "&BitflowType{0}={1}";
                setStream += string.Format(template, profileNum, newVideoOptions.RateControl);
            }

            if (curVideoOptions.KeyInterval != newVideoOptions.KeyInterval)
            {
                template = "&KeyInterval{0}={1}";
                setStream += string.Format(template, profileNum, newVideoOptions.KeyInterval);
            }

            if (curVideoOptions.Bitrate != newVideoOptions.Bitrate)
            {
                template = "&NormalBitrate{0}={1}";
                setStream += string.Format(template, profileNum, newVideoOptions.Bitrate);
            }

            if (curVideoOptions.FrameRate != newVideoOptions.FrameRate)
            {
                template = "&FrameRate{0}={1}";
                setStream += string.Format(template, profileNum, newVideoOptions.FrameRate);
            }

            if (curVideoOptions.ImageQuality != newVideoOptions.ImageQuality)
            {
                template = "&ImageQuality{0}={1}";
                // NotSoGood is written with spaces. Other qualities use their enum names.
                if (newVideoOptions.ImageQuality == ImageQuality.NotSoGood)
                    setStream += string.Format(template, profileNum, "Not So Good");
                else
                    setStream += string.Format(template, profileNum, newVideoOptions.ImageQuality);
            }

            return setStream;
        }

        // аудио
        public override int StartAudio()
        {
            // Only a flag: it lets NewFrameReceived pass audio frames through. Nothing is sent to
            // the camera.
            isAudioEnabled = true;
            return 0;
        }

        public override int StopAudio()
        {
            isAudioEnabled = false;
            return 0;
        }

        public BSAudioOptions GetAudioConfig()
        {
            return (BSAudioOptions)audioOption.Clone();
        }

        /// <summary>
        /// Fills audioOption from audio_cgi. Only "open" turns audio on. The input is set only for
        /// "Line" or "Mic", and anything else keeps the previous source.
        /// </summary>
        void ExtractAudioConfig()
        {
            CameraResponse cameraResponse = new CameraResponse(
                HttpSource.GetWebRequest(
                    String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}", IpAddPort, "audio_cgi", "get",
                        Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true
                )
            );

            string propName = "audioswitch";
            if (cameraResponse.BodyLines.Contains(propName))
                audioOption.AudioOn = cameraResponse.BodyLines[propName].ToString() == "open";

            propName = "audiotype";
            if (cameraResponse.BodyLines.Contains(propName))
                audioOption.AudioFormatStr = cameraResponse.BodyLines[propName].ToString();

            propName = "audiobitrate";
            if (cameraResponse.BodyLines.Contains(propName))
                audioOption.AudioBitrate = Convert.ToUInt32(cameraResponse.BodyLines[propName].ToString());

            propName = "audioinput";
            if (cameraResponse.BodyLines.Contains(propName))
            {
                string strSource = cameraResponse.BodyLines[propName].ToString();
                if (strSource == "Line")
                    audioOption.Source = VideoSource.AudioSource.LineIn;
                else if (strSource == "Mic")
                    audioOption.Source = VideoSource.AudioSource.Microphone;
            }

            audioOption.AudioMode = "get";
        }

        public void SetAudioConfig(VideoSource.AudioOptions option)
        {
            throw new NotImplementedException("Save audio config");
        }


        #region Inputs

        /// <summary>
        /// Captures the input alarm state before the base handler updates it, so the PTZ reaction
        /// fires only when the alarm was off before this event.
        /// </summary>
        protected override void OnInputAlarm(Object sender, AlarmStatusChangedArgs args)
        {
            try
            {
                bool isInputDetectionWasAlarmOn = isInputDetectionAlarmOnRaised;

                base.OnInputAlarm(sender, args);

                if (args.AlarmType == Peldatro.Camera.AlarmType.Input && !isInputDetectionWasAlarmOn)
                    ptzAlarmEventBySensorDetection(args.IsAlarmOn);
            }
            catch (EventProcessingException ex)
            {
                // Processing exceptions pass through unwrapped. Other failures are wrapped as an
                // input alarm processing failure.
                throw ex;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                throw new EventProcessingException("InputAlarm", conString, exc);
            }
        }



        #endregion

        #region MotionDetection

        /// <summary>
        /// Admin only, and an Unknown level is not refreshed first. It reads detector definitions
        /// through the listener, creating a temporary listener when none exists, and converts them
        /// into configs with fixed grid sizes and scaled sensitivities.
        /// </summary>
        public override List<MotionDetectorConfig> GetMotionDetectorConfigList()
        {
            bool motionDetectorWasInited = true;
            bool motionDetectorWasCreated = false;

            var confList = new List<MotionDetectorConfig>();
            var moveDetectors = new List<ThresholdDefinition>();
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(conString, securityLevel);

            if (cameraTypeSpecificParameters == null)
                cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

            try
            {
                // Waits at most 15 s for the listener gate. A timeout is reported as a reception
                // failure.
                if (isMotionDetectorFree.WaitOne(15000, true))
                {
                    try
                    {
                        motionDetectorWasInited = motionDetector != null;
                        if (!motionDetectorWasInited)
                            motionDetector = new MotionDetectorListener(this, 80);

                        moveDetectors = motionDetector.GetMotionDetectionParamsFromCamera();

                        // A temporary listener is dropped while the gate is still held.
                        // motionDetectorWasCreated tells the finally block that the cleanup is
                        // already done.
                        if (!motionDetectorWasInited && motionDetector != null)
                        {
                            motionDetector = null;
                            motionDetectorWasCreated = true;
                        }
                    }
                    finally
                    {
                        isMotionDetectorFree.Set();
                    }
                }
                else
                {
                    throw new CameraParamsReceptionException(conString, "Motion detector config", "");
                }

                int delayIndex = 0;
                foreach (ThresholdDefinition moveDet in moveDetectors)
                {
                    MotionDetectorConfig curConf = new MotionDetectorConfig();

                    // A detector whose schedule interval is disabled is reported as Off, whatever
                    // state it holds.
                    curConf.State = moveDet.IsSheduleIntervalEnable ? moveDet.State : MotionDetectorState.Off;
                    curConf.ScheduleOnOff = moveDet.isSheduleEnabled;
                    curConf.IsScheduleEnabled = false;
                    curConf.MonitoredRowCount = 576;
                    curConf.MonitoredColumnCount = 704;
                    curConf.IsThresholdEnabled = false;
                    curConf.IsSensitivityShared = true;
                    curConf.IsAreaIntersectPossible = false;
                    curConf.IsAlarmDelayShared = true;

                    foreach (var curMonArea in moveDet.MonitoredAreas)
                    {
                        if (curMonArea.IsEnabled)
                        {
                            // Each enabled area gets the delay stored for its detector's index, or
                            // the shared delay when the list is shorter. Example: list [5] gives
                            // the first detector 5 and later detectors the shared value.
                            curMonArea.AlarmDelay = this.ProgramMotionDetectionDelay;
                            if (ProgramMotionDetectionDelayList.Count > delayIndex)
                                curMonArea.AlarmDelay = this.ProgramMotionDetectionDelayList[delayIndex];
                            else curMonArea.AlarmDelay = this.ProgramMotionDetectionDelay;

                            // Camera sensitivity is mapped onto the scale shown to the user. The
                            // set path applies ReverseScale.
                            curMonArea.Sensitivity = this.SensitivityScale.Scale(curMonArea.Sensitivity);
                            curConf.MonitoredAreas.Add((MonitoredArea)curMonArea.Clone());
                        }
                    }

                    curConf.MonitoredAreaMaxCount = moveDet.MonitoredAreaMaxCount;
                    curConf.ScheduleIntervals = moveDet.ScheduleIntervals;
                    confList.Add(curConf);
                    delayIndex++;
                }
            }
            finally
            {
                // Also drops a temporary listener when an exception skipped the cleanup inside the
                // gate.
                if (!motionDetectorWasInited && !motionDetectorWasCreated)
                  if (motionDetector != null)
                    motionDetector = null;
            }

            return confList;
        }

        /// <summary>
        /// Admin only, refreshing an Unknown level first. It converts each config to a detector
        /// definition with reverse-scaled sensitivity and records alarm delays from each config's
        /// first area, then saves through the listener.
        /// </summary>
        public override void SetMotionDetectorConfigList(List<MotionDetectorConfig> configList)
        {
            if (securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            if ((int)securityLevel < (int)UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(conString, securityLevel);

            var moveDetects = new List<ThresholdDefinition>();
            int i = 0;

            foreach (MotionDetectorConfig detConfig in configList)
            {
                string curVideoRes = VideoResolution.GetNameByResolution(this.curVideoOptions.Resolution);

                var curMoveDet = new ThresholdDefinition();

                curMoveDet.State = detConfig.State;
                curMoveDet.MonitoredAreaMaxCount = detConfig.MonitoredAreaMaxCount;
                int j = 0;
                foreach (MonitoredArea monitoredArea in detConfig.MonitoredAreas)
                {
                    MonitoredArea areaCopy = (MonitoredArea)monitoredArea.Clone();
                    areaCopy.Sensitivity = this.SensitivityScale.ReverseScale(areaCopy.Sensitivity);
                    curMoveDet.MonitoredAreas.Add(areaCopy);
                    j++;
                }

                // Configs without areas leave every stored delay unchanged. Otherwise the first
                // area's delay becomes the shared delay and the entry at this config's index.
                if (detConfig.MonitoredAreas.Count != 0)
                {
                    this.ProgramMotionDetectionDelay = (ushort)detConfig.MonitoredAreas[0].AlarmDelay;
                    if (cameraTypeSpecificParameters != null)
                        this.cameraTypeSpecificParameters.motionAlarmDelay = this.ProgramMotionDetectionDelay;

                    // The list is extended when it has no entry at index i yet, and overwritten in
                    // place otherwise.
                    if (ProgramMotionDetectionDelayList.Count <= i)
                    {
                        this.ProgramMotionDetectionDelayList.Add((ushort) detConfig.MonitoredAreas[0].AlarmDelay);
                        if (cameraTypeSpecificParameters != null)
                            this.ProgramMotionDetectionDelayList.Add((ushort) detConfig.MonitoredAreas[0].AlarmDelay);
                    }
                    else
                    {
                        this.ProgramMotionDetectionDelayList[i] = (ushort)detConfig.MonitoredAreas[0].AlarmDelay;
                        if (cameraTypeSpecificParameters != null)
                            this.ProgramMotionDetectionDelayList[i] = (ushort)detConfig.MonitoredAreas[0].AlarmDelay;
                    }
                }

                moveDetects.Add(curMoveDet);
                i++;
            }

            if (cameraTypeSpecificParameters == null)
                cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

            // A temporary listener is created when none is running and dropped in the finally
            // block.
            bool motionDetectorWasInited = motionDetector != null;
            try
            {
                if (!motionDetectorWasInited)
                  motionDetector = new MotionDetectorListener(this, 80);

                motionDetector.SaveMotionDetectionParamsToCamera(moveDetects);
                // Detection counts as enabled when at least one submitted config has its detector
                // on.
                isMotionDetectorEnabled = configList.Count(td => td.IsDetectorOn == true) > 0;
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(conString, "MotionDetector", exc);
            }
            finally
            {
                if (!motionDetectorWasInited) 
                    if(motionDetector != null)
                        motionDetector = null;
            }
        }

        /// <summary>
        /// Creates and starts the long-lived alarm listener for administrators once the camera is
        /// Connected. It returns early only when motion detection is off or unsupported and sensors
        /// are unsupported as well.
        /// </summary>
        private void MotionDetectorConnect()
        {
            if ((!IsMotionDetectorSupport) || !isMotionDetectorEnabled)
            {
                if (!IsSensorSupport)
                {
                    needConnectMotionDetector = false;
                    return;
                }
            }

            bool isReleased = false;

            try
            {
                // Waits with no timeout for the listener gate.
                isMotionDetectorFree.WaitOne();

                // Viewers get no listener, and an existing listener is kept as is.
                if (motionDetector == null && securityLevel == UserSecurityLevelType.Administrator)
                {
                    if (_status == VideoSource.ConStatus.Connected)
                    {
                        if (cameraTypeSpecificParameters == null)
                            cameraTypeSpecificParameters = new CameraTypeSpecificParameters();

                        motionDetector = new MotionDetectorListener(this, 0);

                        // The gate is released right after creation and before Start. isReleased
                        // stops the finally block from releasing it a second time.
                        isReleased = true;
                        isMotionDetectorFree.Set();

                        // Subscribed before Start, so no signal is lost between start and
                        // subscription.
                        motionDetector.MotionDetectorSignalGet += motionDetector_MotionDetectorSignalGet;

                        lock (motionDetector)
                        {
                            motionDetector.Start();
                            needConnectMotionDetector = false;

                            // Alarm forwarding is attached only if alarm subscribers existed when
                            // the listener started.
                            if (motionDetectorAlarm != null || inputAlarm != null)
                            {
                                motionDetector.MotionDetectionOnHandlers += alarmOnOff;
                                motionDetector.MotionDetectionOffHandlers += alarmOnOff;
                            }
                        }
                    }
                    else
                        needConnectMotionDetector = true;
                }
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new MotionDetectorOnException(conString, exc));
            }
            finally
            {
                if (!isReleased)
                    isMotionDetectorFree.Set();
            }
        }

        /// <summary>
        /// Stops the listener and detaches all three handlers while holding its lock, then drops
        /// the reference so MotionDetectorConnect can create a new one.
        /// </summary>
        private void MotionDetectorDisconnect()
        {
            if (motionDetector != null)
            {
                lock (motionDetector)
                {
                    motionDetector.SignalToStop();
                    motionDetector.Stop();

                    motionDetector.MotionDetectionOnHandlers -= alarmOnOff;
                    motionDetector.MotionDetectionOffHandlers -= alarmOnOff;
                    motionDetector.MotionDetectorSignalGet -= motionDetector_MotionDetectorSignalGet;
                    
                }

                motionDetector = null;
            }
        }

        /// <summary>
        /// Backing delegate for MotionDetectorSignalGet. Only signals that are not motion packets
        /// reach it.
        /// </summary>
        protected MotionDetectorSignalGetHandler motionDetectorSignalGetHandlers;

        public event MotionDetectorSignalGetHandler MotionDetectorSignalGet
        {
            // Removing before adding means a handler added twice is called once per signal.
            // Synchronized accessors lock on this camera instance.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.motionDetectorSignalGetHandlers -= value;
                this.motionDetectorSignalGetHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { this.motionDetectorSignalGetHandlers -= value; }
        }

        /// <summary>
        /// Motion takes precedence over sensor. A value of 1 means the alarm is on and any other
        /// nonzero value means off. Example: motion 0 and sensor 2 gives an input alarm off event,
        /// and both 0 gives no event.
        /// </summary>
        protected virtual void alarmOnOff(Object sender, ALARM_MSG_NOTIFY message)
        {
            try
            {
                ALARM_STATUS_OUTPUT alarmStatus = message.alarmStatus;

                if (alarmStatus.statusMotionAlarm != 0)
                    OnMotionDetectorAlarm(this,
                        new AlarmStatusChangedArgs(Peldatro.Camera.AlarmType.Motion, alarmStatus.statusMotionAlarm == 1));
                else
                if (alarmStatus.statusSensorAlarm != 0)
                    OnInputAlarm(this, new AlarmStatusChangedArgs(Peldatro.Camera.AlarmType.Input, alarmStatus.statusSensorAlarm == 1));
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new EventProcessingException("AlarmOnOff", conString, exc));
            }
        }

        /// <summary>
        /// Motion packets go to OnMotionDetectorPacketReceived and other signals go to external
        /// subscribers. Failures are published, so the listener's calling thread does not receive
        /// an exception.
        /// </summary>
        private void motionDetector_MotionDetectorSignalGet(object sender, object signal)
        {
            try
            {
                if (signal is MotionDetectorPacket)
                {
                    this.OnMotionDetectorPacketReceived((MotionDetectorPacket)signal);
                }
                else
                {
                    if (motionDetectorSignalGetHandlers != null)
                        this.motionDetectorSignalGetHandlers(this, signal);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new EventProcessingException("MotionDetectorSignalGet", conString, exc));
            }
        }

        #endregion

        /// <summary>
        /// Returns null without PTZ or administrator rights. Reading ptzCtrl can itself trigger the
        /// PTZ probe. Values come from the "1"-suffixed keys of com_cgi, and the allowed lists are
        /// fixed.
        /// </summary>
        public override VideoSource.PTZProtocolConfig GetPTZProtocolConfig()
        {
            if (ptzCtrl == null ||
                securityLevel < UserSecurityLevelType.Administrator)
                return null;

            VideoSource.PTZProtocolConfig rightConfig = null;
            HttpWebRequest request = null;
            try
            {
                request = HttpSource.GetWebRequest(
                    String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", IpAddPort, "com_cgi",
                        "get", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password), _conString.channel),
                    _conString,
                    NetworkTimeouts,
                    true,
                    true
                );

                CameraResponse cameraResponse = new CameraResponse(request);
                rightConfig = new VideoSource.PTZProtocolConfig();
                VideoSource.PortConfiguration curConfig = new VideoSource.PortConfiguration();
                // The port type and the single protocol name are fixed, not read from the camera.
                curConfig.Type = VideoSource.PortType.RS232;

                rightConfig.AllowProtocolName.Add("pelco-d");
                curConfig.ProtocolName = "pelco-d";


                if (cameraResponse.BodyLines.Contains("address1"))
                    rightConfig.DeviceAddress = Convert.ToInt32(cameraResponse.BodyLines["address1"]);

                var baudRates = new int[] { 600, 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
                foreach (var  baudRate in baudRates)
                    curConfig.AllowBaudRate.Add(baudRate);

                if (cameraResponse.BodyLines.Contains("baudrate1"))
                    curConfig.BaudRate = Convert.ToInt32(cameraResponse.BodyLines["baudrate1"]);

                for (byte i = 4; i <= 8; i++)
                    curConfig.AllowDataBit.Add(i);

                if (cameraResponse.BodyLines.Contains("databits1"))
                    curConfig.DataBit = Convert.ToByte(cameraResponse.BodyLines["databits1"]);

                curConfig.AllowStopBit.Add(1);
                curConfig.AllowStopBit.Add(2);

                if (cameraResponse.BodyLines.Contains("stopbits1"))
                    curConfig.StopBit = Convert.ToByte(cameraResponse.BodyLines["stopbits1"]);

                curConfig.AllowCheck.Add(VideoSource.CheckType.NONE);
                curConfig.AllowCheck.Add(VideoSource.CheckType.EVEN);
                curConfig.AllowCheck.Add(VideoSource.CheckType.ODD);

                // Enum.Parse is case-sensitive and throws for an unknown name, which fails the
                // whole read as a PTZ reception error.
                if (cameraResponse.BodyLines.Contains("checktype1"))
                    curConfig.Check =
                        (VideoSource.CheckType)
                        Enum.Parse(typeof (VideoSource.CheckType), cameraResponse.BodyLines["checktype1"].ToString());

                curConfig.AllowFlowControl.Add(VideoSource.FlowControl.NONE);
                curConfig.AllowFlowControl.Add(VideoSource.FlowControl.SoftFlowControl);
                curConfig.AllowFlowControl.Add(VideoSource.FlowControl.HardFlowControl);

                if (cameraResponse.BodyLines.Contains("flowctrl1"))
                {
                    // NONE and SoftFlowControl are matched by enum name. Any other value counts as
                    // hardware flow control.
                    if (cameraResponse.BodyLines["flowctrl1"].ToString() == VideoSource.FlowControl.NONE.ToString())
                        curConfig.FlowCtrl = VideoSource.FlowControl.NONE;
                    else
                        if (cameraResponse.BodyLines["flowctrl1"].ToString() == VideoSource.FlowControl.SoftFlowControl.ToString())
                        curConfig.FlowCtrl = VideoSource.FlowControl.SoftFlowControl;
                    else
                        curConfig.FlowCtrl = VideoSource.FlowControl.HardFlowControl;
                }

                rightConfig.PortConfigurationList.Add(curConfig);
            }
            catch (ThreadAbortException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "PTZ", exc);
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }

            return rightConfig;
        }

        /// <summary>
        /// Starts from a failure code. It becomes success only when the camera answers HTTP 200,
        /// and a missing PTZ or administrator right returns the failure code without a request.
        /// </summary>
        public override VideoSource.HHERR_CODE SetPTZProtocolConfig(VideoSource.PTZProtocolConfig newConfig)
        {
            VideoSource.HHERR_CODE retStatus = VideoSource.HHERR_CODE.HHNET_COM_ERROR;

            if (ptzCtrl == null ||
                securityLevel < UserSecurityLevelType.Administrator)
                return retStatus;
            HttpWebRequest request = null;

            try
            {
                string ipAddPort = String.Format("http://{0}/cgi-bin/{1}?action={2}&user={3}&pwd={4}&channel={5}", IpAddPort,
                    "com_cgi", "set", Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password), _conString.channel);

                string changedSettings = GetPTZProtocolChanges(newConfig);
                request = HttpSource.GetWebRequest(ipAddPort + changedSettings, _conString, NetworkTimeouts, true, true
                                              , httpMethod: "GET"
                                              );

                CameraResponse cameraResponse = new CameraResponse(request);

                if (cameraResponse.ResponseCode == HttpStatusCode.OK)
                    retStatus = VideoSource.HHERR_CODE.HHERR_NOERROR;
            }
            catch (ThreadAbortException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new CameraParamsReceptionException(conString, "PTZ", exc);
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }

            return retStatus;
        }

        /// <summary>
        /// Re-reads the current config from the camera and compares only the first port
        /// configuration of each side. An empty port list makes First throw.
        /// </summary>
        private string GetPTZProtocolChanges(VideoSource.PTZProtocolConfig newConfig)
        {
            VideoSource.PTZProtocolConfig curConfig = GetPTZProtocolConfig();
            VideoSource.PortConfiguration curPortConfig = curConfig.PortConfigurationList.First();
            VideoSource.PortConfiguration newPortConfig = newConfig.PortConfigurationList.First();
            string changedSettings = string.Empty;

            string template = "&Address1={0}";
            if (curConfig.DeviceAddress != newConfig.DeviceAddress)
                changedSettings += string.Format(template, newConfig.DeviceAddress);

            template = "&Baudrate1={0}";
            if (curPortConfig.BaudRate != newPortConfig.BaudRate)
                changedSettings += string.Format(template, newPortConfig.BaudRate);

            template = "&DataBits1={0}";
            if (curPortConfig.DataBit != newPortConfig.DataBit)
                changedSettings += string.Format(template, newPortConfig.DataBit);

            template = "&CheckType1={0}";
            if (curPortConfig.Check != newPortConfig.Check)
                changedSettings += string.Format(template, newPortConfig.Check);

            template = "&StopBits1={0}";
            if (curPortConfig.StopBit != newPortConfig.StopBit)
                changedSettings += string.Format(template, newPortConfig.StopBit);

            template = "&FlowCtrl1={0}";
            // HardFlowControl is written as "Xon/Xoff". Other modes use their enum names.
            if (curPortConfig.FlowCtrl != newPortConfig.FlowCtrl)
                if (newPortConfig.FlowCtrl == VideoSource.FlowControl.HardFlowControl)
                    changedSettings += string.Format(template, "Xon/Xoff");
                else
                    changedSettings += string.Format(template, newPortConfig.FlowCtrl.ToString());

            return changedSettings;
        }

        /// <summary>
        /// Acts only when an alarm switches on. A preset target breaks any tour and moves to the
        /// preset. A tour target does nothing if that tour is already running, and otherwise
        /// restarts touring with it.
        /// </summary>
        protected virtual void ptzAlarmEventBySensorDetection(bool isSensorAlarmOn)
        {
            if (!isSensorAlarmOn)
                return;

            try
            {
                if (_ActionOnPTZEvent != null)
                    if (isInputDetectionAlarmOn)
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
            catch (ThreadAbortException)
            { }
            catch (Exception exc)
            {
                throw new AlarmPTZExecutingException(conString, exc);
            }
        }

      /// <summary>
      /// Admin only. The file must exist and its name must contain ".img.ROM". Its bytes are
      /// streamed as the body of a POST to upgrade_cgi, and the call waits for the reply before
      /// signalling awaitReconnectEvent.
      /// </summary>
      public override void UpdateFirmware(string file, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(this.conString, this.securityLevel);

            FileInfo info = new FileInfo(file);
            if (!info.Exists)
                throw new VideoSource.FileMissingException(file);
            if (!file.Contains(".img.ROM"))
                throw new UnknownFirmwareTypeException("*." + info.Extension);

            HttpWebRequest request = null;

            try
            {
                request = HttpSource.GetWebRequest(
                                       String.Format("http://{0}/cgi-bin/{1}?&user={2}&pwd={3}", IpAddPort, "upgrade_cgi",
                                                     Uri.EscapeDataString(_conString.login), Uri.EscapeDataString(_conString.password)),
                                       _conString,
                                       NetworkTimeouts,
                                       true,
                                       true);

                request.Method = "POST";
                // Write buffering is off, so ContentLength must equal the exact file size set
                // below and the body is sent while it is read.
                request.AllowWriteStreamBuffering = false;

                request.ServicePoint.Expect100Continue = false;
                request.ContentLength = info.Length;
                request.ServicePoint.Expect100Continue = false;

                request.KeepAlive = true;

                // create request
                using (Stream requestStream = request.GetRequestStream())
                // Поток на чтение файла
                using (FileStream fileReader = new FileStream(info.FullName, FileMode.Open, FileAccess.Read))
                {
                    // Copies the file in 4096-byte chunks until Read returns 0.
                    byte[] readBuffer = new byte[4096];

                    int readedBytes = fileReader.Read(readBuffer, 0, readBuffer.Length);

                    while (readedBytes > 0)
                    {
                        requestStream.Write(readBuffer, 0, readedBytes);
                        readedBytes = fileReader.Read(readBuffer, 0, readBuffer.Length);
                    }
                }

                // The 240-second timeout is set after the body is written and applies to waiting
                // for the camera's reply.
                request.Timeout = 240000;
                using (WebResponse response = request.GetResponse())
                {
                }
                awaitReconnectEvent.Set();
            }
            catch (Exception exc)
            {
                throw new FirwareUpdateException(conString, exc);
            }
        }


        /// <summary>
        /// A single firmware type, matched by the "*.ROM" pattern.
        /// </summary>
        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            return new FirmwareFileType[]
            {
                new FirmwareFileType("DS_6D_4CH_HD (*.ROM)", "*.ROM"),
            };
        }

        /// <summary>
        /// The IO controller manager exists only when the capability flag is set, and
        /// GetCapabilities always sets it from IsSensorSupport.
        /// </summary>
        protected override IIOControllerManager CreateIOControllerManagerImpl()
        {
            return !Capabilities.IOControllerManagerSupported ? null 
                : new IOControllerManagerBSSeries(this);
        }
    }
}
