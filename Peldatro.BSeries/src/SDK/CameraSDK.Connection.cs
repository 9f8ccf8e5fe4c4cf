/*
 * Handles the connection lifecycle of an SDK-driven B-series camera: connect, disconnect, reboot
 * and factory reset, plus construction, disposal and factories for images, player, recorder and IO
 * controller. Connect validates the parameters, checks that the camera answers, and reads server
 * info for the model and channel count. It then attaches alarms and the base connection before
 * setting Connected. Disconnect tears these down and reports all failed steps in one exception.
 * Reboot and SetDefaultParameter send an SDK command, then either disconnect or hand over to the
 * base class's wait-for-availability loop. _needReboot, _needConnectFl and isReconnecting carry
 * state between these calls.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.Camera.TalkHandler;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Player;
using Peldatro.RecordFileStream;
using Peldatro.UPnP;
using VideoSource;

namespace Peldatro.BSeries.SDK
{
    public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
    {
        public override async Task<byte[]> GetImageAsync(ImageFormat imageFormat = null, VideoResolution resolution = null,
            int timeout = -1, CancellationToken cancelToken = default(CancellationToken))
        {
            Support.ImageGettingProtocol ip = CamSupportFunctions.ImageGettingProtocol;
            // Only the Unsupported setting changes behaviour, returning null instead of an image.
            // Any other protocol value still takes the SDK path.
            if (ip == Support.ImageGettingProtocol.Unsupported) return null;

            return await GetImageBySdkAsync(imageFormat, resolution, timeout, cancelToken).ConfigureAwait(false);
        }
        
        public override IAMPlayer GetVideoPlayer()
        {
            // Audio is requested from the player whenever either listening or talking is on.
            // Cropping is requested only when the Crop bit is set in the image-crop flags.
            return new GroundPlayer(_conString, streamInfo, IsAudioOn || IsTalkOn ? true : false,
                (SpecialParams.IsImageCropEnabled & ImageCrop.Crop) == ImageCrop.Crop);
        }

        public override Peldatro.Camera.IAMRecorder GetRecorder()
        {
            return new RecorderSDK(this);
        }
        
        #region Connect/Disconnect/Reset

        public override VideoSource.IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            VideoSource.ConString conString = new VideoSource.ConString();
            // The default IP depends on whether the model counts as an SDK device. Ports and
            // credentials are the same for every model.
            conString.ip = BCamModels.IsDeviceSDK(_camModel) ? "192.168.55.160" : "192.168.0.99";
            conString.port = 5000;
            conString.HttpPort = 80;
            conString.RtspPort = 554;
            conString.login = "admin";
            conString.password = "admin";
            VideoSource.IAMDefaultConnectOptions options = new DefaultConnectOptions();
            options.DefaultConString = conString;
            return options;
        }
        
        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            // Only an administrator may reset the device, and the check runs before any command is
            // sent.
            CheckSecurityLevel(new Predicate<UserSecurityLevelType>(sl =>
                sl == UserSecurityLevelType.Administrator));
            try
            {
                DirectSDK.SendCommand(_conString, HHCMD_NET.HHCMD_SET_DEFAULT_PARAMETER);
                // The stored connection string is replaced by the defaults from
                // GetDefaultConnectOptions, and cached network info is marked unfilled.
                // networkFilled follows saveNetworkSettings.
                _conString = GetDefaultConnectOptions().DefaultConString;
                networkSettings.infoFilled = false;
                networkSettings.networkFilled = saveNetworkSettings;
                if (waitForAvialability && (status == ConStatus.Connected || status == ConStatus.Disconnected))
                {
                    _needReboot = true; /* Только для лога, выставлять не обязательно */
                    // The wait is given twice the reboot interval, so a 30 s interval becomes 60
                    // s.
                    DisconnectAndStartWaitingForAvialability(new TimeSpan(_rebootInterval.Ticks * 2), ConnectInterval);
                    _needReboot = false;
                }
                else
                {
                    if (status == ConStatus.Connected || status == ConStatus.Disconnected) Disconnect();
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exc)
            {
                throw new SetDefaultCameraParameterException(_conString, exc);
            }
        }
        public override HHERR_CODE Connect(VideoSource.ConString connectingParams)
        {
            // A null or empty IP sets the status to ConnectionError before throwing.
            if (connectingParams == null || String.IsNullOrEmpty(connectingParams.ip))
            {
                status = ConStatus.ConnectionError;
                throw new ArgumentNullException(nameof(connectingParams));
            }
            // Connecting again with equal parameters while already connected is a no-op.
            if (status == ConStatus.Connected && _conString.Equals(connectingParams)) return HHERR_CODE.HHERR_NOERROR;

            // During a reboot the connect is deferred: the flags record that a connection is
            // wanted, and hherr_code_needpolling is returned.
            if (status == ConStatus.Rebooting)
            {
                _needConnectFl = true;
                isReconnecting = true;
                return HHERR_CODE.hherr_code_needpolling;
            }
            // A reconnect flag left by Reboot shows as Reconnect instead of Connecting. The flag
            // is cleared here so it applies only once.
            status = isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
            isReconnecting = false;

            // Запомнить глобабл пароль ДО замены на индивидуальный
            conString = connectingParams;
            if (!IsAccessibleCamera())
            {
                _needConnectFl = true;
                status = ConStatus.ConnectionError;
                throw new CameraConnectionException(connectingParams.ip, connectingParams.login);
            }

            // The start is staggered by 500 ms per channel number, so channel 3 waits 1.5 s before
            // contacting the device.
            Thread.Sleep(500 * (int)_conString.channel);

            try
            {
                try
                {
                    // Установить ключ камеры на сервер и получить кол.-во каналов
                    DirectSDK.ReadServerInfo(_conString, out LOGON_SERVER_INFO serverInfo, out uint channelNumber);
                    // channelNum and the model read here feed FillCamInfo and the channel check
                    // below.
                    channelNum = channelNumber;

                    _camModel = CalculateCamModel((DVS_MACHINE_TYPE)serverInfo.nMachineType);
                }
                catch (Exception exc)
                {
                    throw new CameraConnectParamsInvalidException(_conString, exc);
                }
                
                FillCamInfo();

                // A channel above the device's channel count fails without throwing. The status
                // becomes ConnectionError, ERR_SDK_PARAM is returned, and the flags cleared at the
                // end stay as they were.
                if (_conString.channel > channelNum)
                {
                    status = ConStatus.ConnectionError;
                    return HHERR_CODE.ERR_SDK_PARAM;
                }

                // Alarms are attached before the base connection, and Connected is set only after
                // both succeed.
                AlarmConnect();

                base.Connect(_conString);
                status = ConStatus.Connected;
            }
            catch (ThreadAbortException) { return HHERR_CODE.hherr_code_needpolling; }
            catch (Exception exc)
            {
                _needConnectFl = true;
                status = ConStatus.ConnectionError;
                throw new CameraConnectionException(_conString.ip, _conString.login, exc);
            }

            // Only a full success reaches here. Waiters on awaitReconnectEvent are released, and
            // the pending reconnect, reboot and connect flags are cleared.
            awaitReconnectEvent.Set();
            _needReconnect = false;
            _needReboot = false;
            _needConnectFl = false;
            return HHERR_CODE.HHERR_NOERROR;
        }
        public override HHERR_CODE Disconnect()
        {
            if (_status == ConStatus.Disconnected) return HHERR_CODE.HHERR_NOERROR;
            // Each failed step adds its own value: 1 for base disconnect or audio stop, 2 for
            // source deletion, 8 for alarm detach and 16 for status reset. Failing the first and
            // third steps gives "Error code: 9". Every step is attempted whatever came before.
            int res = 0; // Битовая маска для результатов действий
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
            catch { res++; }

            try
            {
                CameraSourceDelete();
            }
            catch (ThreadAbortException) { }
            catch { res += 2; }

            try
            {
                AlarmDisconnect();
            }
            catch (ThreadAbortException) { }
            catch { res += 8; }
            
            // While _needReboot is set, status and security level are left unchanged.
            if (!_needReboot)
            {
                try
                {
                    securityLevel = UserSecurityLevelType.Unknown;
                    status = ConStatus.Disconnected;
                }
                catch (ThreadAbortException) { }
                catch { res += 16; }
            }

            _ptzCtrl = null;

            if (res != 0) throw new CamDisconnectException(_conString, new Exception("Error code: " + res));

            return HHERR_CODE.HHERR_NOERROR;
        }
        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            // A reboot request that arrives while a reboot is already in progress is ignored.
            if (status == ConStatus.Rebooting) return;
            // The connected state is captured before the command because it decides, after the
            // command, whether to wait for the device or simply disconnect.
            bool bStatus = (status == ConStatus.Connected);

            if (sendRequestToDevice)
            {
                try
                {
                    DirectSDK.SendCommand(_conString, HHCMD_NET.HHCMD_SET_RESTART_DVS);
                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    throw new CameraRebootException(_conString, exc);
                }
            }
            // isReconnecting makes the next Connect report Reconnect. Without waiting, a connected
            // camera is just disconnected and a disconnected one is left as is.
            isReconnecting = (bStatus && waitForAvialability);
            if (isReconnecting) base.DisconnectAndStartWaitingForAvialability(rebootInterval, connectInterval);
            else if (bStatus) Disconnect();
        }
        #endregion

        public override object Clone()
        {
            return new CameraSDK(this);
        }
        [NonSerialized] private readonly object cameraCloseChannelLockObj = new object();
        #region Construct/Destruct

        public CameraSDK(string camModel = null) : base(camModel) {}
        protected CameraSDK(BSeriesBaseCamera value) : base(value) { }
        public CameraSDK(VideoSource.ConString connectionString) : base(connectionString) { }
        /// <summary>
        /// The model comes from the discovered device type. Two types are replaced by older
        /// equivalents, and any raw value of 1024 or more is treated as HH9800MIX before
        /// CalculateCamModel runs.
        /// </summary>
        public CameraSDK(DeviceInfo camInfo, uint channel) : base(camInfo, channel)
        {
            BSeriesDeviceInfo bsdInfo = camInfo as BSeriesDeviceInfo;
            if (bsdInfo != null && bsdInfo.DeviceType.HasValue)
            {
                DVS_MACHINE_TYPE type = bsdInfo.DeviceType.Value;
                if (bsdInfo.DeviceType == DVS_MACHINE_TYPE.B1018_MachineType)
                {
                    // "B1018" мошеннически проверяется на 18ый бит к оборудованию, при этом IS_HH9800D(B1018)=FALSE => делаем подмену уже сейчас
                    type = DVS_MACHINE_TYPE.HH5801D;
                }
                else if (bsdInfo.DeviceType == DVS_MACHINE_TYPE.B1114_MachineType)
                {
                    type = DVS_MACHINE_TYPE.HH5804D;
                }
                else if ((int)bsdInfo.DeviceType.Value >= 1024)
                {
                    type = DVS_MACHINE_TYPE.HH9800MIX;
                }
                _camModel = CalculateCamModel(type);
                networkSettings.CameraModel = _camModel;
            }
        }
        public CameraSDK(VideoSource.ConString connectionString, uint channelNum, DVS_MACHINE_TYPE deviceType, CameraNetworkSettings networkSettings, int deviceID)
            : base(connectionString, channelNum, deviceType, networkSettings, deviceID) { }
        public CameraSDK(SerializationInfo info, StreamingContext context) : base(info, context) { }

        protected override void Dispose(bool disposing)
        {
            // Cleanup runs once. The timer is stopped and talk handler events are unsubscribed
            // before the handler is disposed.
            if (disposed) return;
            
            base.Dispose(disposing);
            
            if (!disposed)
            {
                if (fileUploadProgressTimer != null)
                {
                    fileUploadProgressTimer.Stop();
                    fileUploadProgressTimer.Dispose();
                    fileUploadProgressTimer = null;
                }

                if (talkHandler != null)
                {
                    talkHandler.AsyncError -= talkHandler_AsyncError;
                    talkHandler.RawFrameReceived -= talkHandler_RawFrameReceived;
                    ((IDisposable)talkHandler).Dispose();
                    talkHandler = null; 
                }
                
                _ptzCtrl = null;

                extSchConf = null;
                disposed = true;
            }
        }

        #endregion // Construct/Destruct
        
        protected override IIOControllerManager CreateIOControllerManagerImpl() 
        {
            // Returns null when the capability is missing, so callers must handle a null manager.
            if (!Capabilities.IOControllerManagerSupported) return null;

            return new IOControllerManagerSdk(this);
        }

        #region Update functions

        protected override void InitializeParams()
        {
            base.InitializeParams();
        }
        #endregion // Update functions
    }
}
