/*
 * Manages the camera's connection lifecycle over its HTTP CGI interface: connecting,
 * disconnecting, rebooting, factory reset, building the video player and recorder, and disposal.
 * Connect checks reachability and firmware state before subscribing to alarms and calling the base
 * connect. Disconnect tears down audio, the stream source and alarms, and resets status only when
 * no reboot is pending. Reboot and SetDefaultParameter share the _needReboot flag and
 * DisconnectAndStartWaitingForAvialability, so a restarting device is waited for instead of simply
 * dropped. Dispose releases the upload timer, stream source and talk handler.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using Peldatro.AlarmListeners;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.Camera.TalkHandler;
using Peldatro.Core;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Player;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.BSeries.API
{
    public partial class CameraAPI :
        BSeriesBaseCamera,
        IAPITransmittedParameters
    {
        #region Members
        #region Service Members
        /// <summary>
        /// Lock object excluded from serialization; readonly, so every thread that locks on it uses
        /// the same instance.
        /// </summary>
        [NonSerialized]
        protected readonly object audioLockObject = new object();

        /// <summary>
        /// Parses the date_cgi reply: month and day, a comma, a four-digit year, an H:M:S time,
        /// then an optional two-digit group read as the NTP time zone, and a last group of word
        /// characters, apostrophes and dots read as the server name. It is compiled once per
        /// instance and reused by GetNTPConfig.
        /// </summary>
        Regex datetimeTemplate = new Regex(
            @"^(?<month>\d{1,2})\s(?<day>\d{1,2})\,\s(?<year>\d{4})\s*(?<hour>\d{1,2}):(?<minutes>\d{1,2}):(?<seconds>\d{1,2})*\s(?<ntp>\d{2})*\s(?<server>[\w'.']{1,})",
            RegexOptions.Compiled);
        #endregion
        #endregion


        #region Additional Methods
        /// <summary>
        /// Builds the player once the stream has left its start-up state. Returns null if the
        /// thread is aborted. A VideoPlayerInitException is rethrown, and any other error is
        /// wrapped in one.
        /// </summary>
        public override Peldatro.Player.IAMPlayer GetVideoPlayer()
        {
            GroundPlayer result = null;
            try
            {
                // Polls every 100 ms for at most about 10 s while the stream is Starting or has
                // NoData. For example, after about 101 polls the elapsed time passes 10 s and the
                // loop breaks.
                DateTime startMoment = DateTime.Now;
                while (VideoStreamState == CameraStream.StreamState.Starting
                    || VideoStreamState == CameraStream.StreamState.NoData)
                {
                    Thread.Sleep(100);
                    var delta = DateTime.Now - startMoment;
                    if (delta.TotalSeconds > 10)
                    {
                        break;
                    }
                }

                // A stream still Starting after the wait has unknown parameters and fails here. A
                // stream that stays in NoData is let through, and the player is built anyway.
                if (VideoStreamState == CameraStream.StreamState.Starting)
                {
                    throw new UnknownStreamParamException(_conString);
                }

                // Profiles are refreshed first, so Current holds the active profile before its
                // options feed UpdateStreamInfo.
                RefreshAvailableProfiles();
                var opt = ((BSeriesProfile)profiles.Current).ProfileOptions;

                // When hardware titling is used, no text overlay is passed, so the player gets no
                // title source of its own.
                var titleSource = IsHardwareTitleUsing ? null : specificParams.textOverlay;
                UpdateStreamInfo(opt);

                // Audio is requested when either listening or talk is on. Cropping is tested as
                // the Crop flag bit of IsImageCropEnabled.
                result = new GroundPlayer(_conString, streamInfo,
                    IsAudioOn || IsTalkOn,
                    (SpecialParams.IsImageCropEnabled & ImageCrop.Crop) == ImageCrop.Crop,
                    titleSource);
                // Firmware older than the third generation is marked as having a variable actual
                // resolution. An unknown (null) version is left unmarked.
                if ((_FirmwareVersion != null) && (_FirmwareVersion < BCamModels.FirmwareVersion3Gen))
                {
                    result.IsActualResolutionVariable = true;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (VideoPlayerInitException ex)
            {
                throw ex;
            }
            catch (Exception ex)
            {
                throw new VideoPlayerInitException(_conString, ex);
            }
            return result;
        }

        public override Peldatro.Camera.IAMRecorder GetRecorder()
        {
            // Intercom is flagged only for the model id B1710.
            bool _hasIntercom = _camModel.In("B1710");
            return new RecorderAPI(this, true, isAudioEnabled, _hasIntercom);
        }

        public override IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            // Connection defaults after a factory reset: SM-series models use 80 as the main port
            // and all others use 5000. HTTP is 80 and RTSP is 554.
            var def_str = new ConString();
            def_str.ip = "192.168.0.99";
            def_str.port = (ushort)(BCamModels.IsSMSeries(CamModel) ? 80 : 5000);
            def_str.HttpPort = (ushort)80;
            def_str.RtspPort = 554;
            def_str.login = "admin";
            def_str.password = "admin";

            var conOpts = new DefaultConnectOptions();
            ((IAMDefaultConnectOptions)conOpts).DefaultConString = def_str;

            return conOpts;
        }

        /// <summary>
        /// Requires administrator level. A device error is reported as
        /// SetDefaultCameraParameterException, and a thread abort is swallowed.
        /// </summary>
        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            CheckSecurityLevel(sl => sl == Camera.UserSecurityLevelType.Administrator, true);
            HttpWebRequest webRequest = null;
            CameraResponse response = null;
            try
            {
                // A true saveNetworkSettings selects factorydefault_cgi, otherwise
                // hardfactorydefault_cgi. Credentials travel in the query string.
                var fac = saveNetworkSettings ? "factorydefault_cgi" : "hardfactorydefault_cgi";
                webRequest = HttpSource.GetWebRequest($"http://{_conString.HttpHost}/cgi-bin/{fac}?user={_conString.login}&pwd={_conString.password}",
                    _conString, NetworkTimeouts, true, true);
                response = new CameraResponse(webRequest, null, 0, true);
                // A 200 reply can still carry "Request failed" in its body, so both are checked.
                if (response.ResponseCode != HttpStatusCode.OK || response.BodyLinesStr.IndexOf("Request failed") >= 0)
                {
                    throw new SetDefaultCameraParameterException(_conString);
                }

                // After the reset the stored credentials become the defaults. When network
                // settings are kept, the connection string is cloned so the previous object is not
                // changed, and only login and password are swapped. Otherwise, unless DHCP is on
                // by default, the whole default connection string replaces it, address included.
                var defCreds = GetDefaultConnectOptions().DefaultConString;
                if (saveNetworkSettings)
                {
                    _conString = (ConString)_conString.Clone();
                    _conString.login = defCreds.login;
                    _conString.password = defCreds.password;
                }
                else if (!CamSupportFunctions.DHCPOnByDefault)
                {
                    _conString = defCreds;
                }

                // Cached device info is marked stale. Network data counts as filled only when the
                // reset kept network settings.
                networkSettings.infoFilled = false;
                networkSettings.networkFilled = saveNetworkSettings;

                if (waitForAvialability)
                {
                    if (status == ConStatus.Connected || status == ConStatus.Reconnect)
                    {
                        // _needReboot is raised around the wait so Disconnect leaves status and
                        // security level untouched while the device restarts; it is cleared
                        // afterwards.
                        _needReboot = true;
                        DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                        _needReboot = false;
                    }
                }
                else if (status == ConStatus.Connected || status == ConStatus.Reconnect)
                    Disconnect();
            }
            catch (ThreadAbortException)
            {
                //skip
            }
            catch (Exception ex)
            {
                // Aborting with the response releases the pending request before the error is
                // wrapped.
                if (webRequest != null) webRequest.Abort(response);
                throw new SetDefaultCameraParameterException(_conString, ex);
            }
        }

        /// <summary>
        /// Returns no error at once when already connected with an equal connection string. While
        /// rebooting, the call is only recorded through _needConnectFl and isReconnecting, and a
        /// communication error is returned.
        /// </summary>
        public override HHERR_CODE Connect(ConString connectingParams)
        {
            if (connectingParams == null || string.IsNullOrEmpty(connectingParams.ip))
            {
                status = ConStatus.ConnectionError;
                throw new ArgumentNullException(nameof(connectingParams));
            }
            if (status == ConStatus.Connected && _conString.Equals(connectingParams))
            {
                return HHERR_CODE.HHERR_NOERROR;
            }
            if (status == ConStatus.Rebooting)
            {
                _needConnectFl = true;
                isReconnecting = true;
                return HHERR_CODE.HHNET_COM_ERROR;
            }
            else
                status = isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
            
            // isReconnecting is consumed here: it only chooses Reconnect over Connecting for this
            // one attempt.
            isReconnecting = false;

            conString = connectingParams;
            // Waits half a second per channel number, so connects to different channels start at
            // different times. For example, channel 3 waits 1500 ms and channel 0 does not wait.
            Thread.Sleep(500 * (int)_conString.channel);

            try
            {
                if (!IsAccessibleCamera(true))
                {
                    _needConnectFl = true;
                    status = ConStatus.ConnectionError;
                    return HHERR_CODE.HHNETERR_CONNECTFAIL;
                }
                // On intermediate firmware the device-type check is skipped. When a device type
                // change is needed, Connect ends here with Connected or ConnectionError. It runs
                // no FillCamInfo, alarm subscription or base connect, and it clears no flags.
                var sysOpts = (BSeriesSystemOptions)GetSysConfig();
                isIntermediateFirmware = IsIntermediateFirmware(sysOpts);
                if (!isIntermediateFirmware)
                {
                    isNeedDeviceTypeChange = IsDeviceTypeChange(sysOpts);
                    if (isNeedDeviceTypeChange)
                    {
                        if (PerformDeviceTypeChange(sysOpts))
                        {
                            status = ConStatus.Connected;
                            return HHERR_CODE.HHERR_NOERROR;
                        }
                        else
                        {
                            status = ConStatus.ConnectionError;
                            return HHERR_CODE.HHNET_COM_ERROR;
                        }
                    }
                }
                FillCamInfo();
                // The requested channel must not exceed the channel count that FillCamInfo has
                // just read.
                if (_conString.channel > channelNum)
                {
                    status = ConStatus.ConnectionError;
                    return HHERR_CODE.WRONG_CHANNEL;
                }
                // Alarms are subscribed before the base connect, and status becomes Connected only
                // when both succeed.
                AlarmConnect();
                base.Connect(_conString);
                status = ConStatus.Connected;
            }
            catch (ThreadAbortException)
            {
                return HHERR_CODE.HHNET_COM_ERROR;
            }
            catch (Exception ex)
            {
                _needConnectFl = true;
                status = ConStatus.ConnectionError;
                throw new CameraConnectionException(_conString.ip, _conString.login, ex);
            }

            // On success the reconnect event is signalled, which wakes waiters such as the
            // firmware update. The pending reconnect, reboot and connect flags are then cleared.
            awaitReconnectEvent.Set();
            _needReconnect = false;
            _needReboot = false;
            _needConnectFl = false;
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Each teardown step runs in its own try, so one failure does not skip the later steps.
        /// Failures add to errorCode: 1 for base disconnect or audio, 2 for source deletion, 4 for
        /// alarms and 16 for the status reset. For example, failing alarms and source give 6, which
        /// is thrown in CamDisconnectException after all steps.
        /// </summary>
        public override HHERR_CODE Disconnect() 
        {
            if (_status == ConStatus.Disconnected) return HHERR_CODE.HHERR_NOERROR;

            int errorCode = 0;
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
            catch (ThreadAbortException)
            {
                //skip
            }
            catch
            {
                ++errorCode;
            }

            try
            {
                cameraSourceDelete();
                VideoStreamState = CameraStream.StreamState.Undefined;
            }
            catch (ThreadAbortException)
            {
                //skip
            }
            catch
            {
                errorCode += 2;
            }

            try
            {
                AlarmDisconnect();
            }
            catch (ThreadAbortException)
            {
                //skip
            }
            catch
            {
                errorCode += 4;
            }

            // While _needReboot is set, status and security level are left as they are. Otherwise
            // they become Disconnected and Unknown.
            if (!_needReboot)
            {
                try
                {
                    securityLevel = Camera.UserSecurityLevelType.Unknown;
                    status = ConStatus.Disconnected;
                }
                catch (ThreadAbortException)
                {
                    //skip
                }
                catch
                {
                    errorCode += 16;
                }

            }
            // Profiles and PTZ control are dropped in every case, even when an error is about to
            // be thrown.
            profiles = null;
            _ptzCtrl = null;

            if (errorCode != 0)
                throw new CamDisconnectException(_conString, new Exception("Error code: " + errorCode.ToString()));
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Does nothing if the camera is already rebooting. Whether it was Connected is read before
        /// the request, because that decides the disconnect or wait afterwards.
        /// </summary>
        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            if (status == ConStatus.Rebooting) return;

            var isClosingConnection = (status == ConStatus.Connected);
            HttpWebRequest webRequest = null;
            CameraResponse response = null;
            if (sendRequestToDevice)
            {
                try
                {
                    // When sendRequestToDevice is false, no restart request is sent and only the
                    // local disconnect or wait runs.
                    webRequest = HttpSource.GetWebRequest($"http://{_conString.HttpHost}/cgi-bin/{"restart_cgi"}?user={_conString.login}&pwd={_conString.password}",
                        _conString, NetworkTimeouts, true, true);
                    response = new CameraResponse(webRequest, null, 0, true);
                }
                catch (ThreadAbortException)
                {
                    //skip
                }
                catch (Exception ex)
                {
                    if (webRequest != null) webRequest.Abort(response);
                    throw new CameraRebootException(_conString, ex);
                }
            }
            // The camera is waited for only if it was connected and waitForAvialability is true. A
            // connected camera without waiting is just disconnected, and an unconnected one is
            // left alone.
            isReconnecting = (isClosingConnection && waitForAvialability);
            if (isReconnecting)
            {
                DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
            }
            else if (isClosingConnection)
            {
                Disconnect();
            }
        }

        protected override IIOControllerManager CreateIOControllerManagerImpl()
        {
            // Returns null when the capabilities report no IO controller support.
            if (!Capabilities.IOControllerManagerSupported) return null;
            return new IOControllerManagerCgi(this);
        }

        public override object Clone()
        {
            // Copies the camera through the protected copy constructor.
            return new CameraAPI(this);
        }

        /// <summary>
        /// Events are unsubscribed before the source and talk handler are stopped, so no callbacks
        /// reach an object being torn down. Errors while stopping the source are ignored, and the
        /// field is cleared in finally.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed) return;
            base.Dispose(disposing);

            // Re-checked after base.Dispose, so the local cleanup is skipped if the base has
            // marked the object disposed.
            if (!disposed)
            {
                if (fileUploadProgressTimer != null)
                {
                    fileUploadProgressTimer.Stop();
                    fileUploadProgressTimer.Dispose();
                    fileUploadProgressTimer = null;
                }

                if (cameraSource != null)
                {
                    try
                    {
                        cameraSource.CameraStreamStateChanged -= CameraStreamStateChanged;
                        cameraSource.NewFrame -= newFrameReceived;

                        cameraSource.SignalToStop();
                        cameraSource.Dispose();
                    }
                    catch (Exception)
                    {
                        //skip
                    }
                    finally
                    {
                        cameraSource = null;
                    }
                }
                if (talkHandler != null)
                {
                    talkHandler.AsyncError -= talkHandler_AsyncError;
                    talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
                    talkHandler.Dispose();
                    talkHandler = null;
                }

                _ptzCtrl = null;

                disposed = true;
            }
        }
        #endregion

        #region Constructors
        public CameraAPI(string camModel = null)
            : base(camModel)
        {
        }

        protected CameraAPI(BSeriesBaseCamera value)
            : base(value)
        {
        }

        public CameraAPI(ConString connectionString)
            : base(connectionString)
        {
        }

        public CameraAPI(DeviceInfo deviceInfo, uint channel)
            : base(deviceInfo, channel)
        {
        }

        public CameraAPI(ConString connectionString, uint channelNum, DVS_MACHINE_TYPE deviceType, CameraNetworkSettings networkSettings, int deviceID)
            : base(connectionString, channelNum, deviceType, networkSettings, deviceID)
        {
        }

#pragma warning disable CS3009 // Отсутствует CLS-совместимость
        /// <summary>
        /// Deserialization constructor; passes the serialized state to the base constructor.
        /// </summary>
        public CameraAPI(SerializationInfo info, StreamingContext context)
#pragma warning restore CS3009 // Отсутствует CLS-совместимость
            : base(info, context)
        {
        }
        #endregion
    }
}
