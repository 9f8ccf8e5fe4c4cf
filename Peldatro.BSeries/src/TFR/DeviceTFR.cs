/*
 * Implements the TFR-series camera on top of BSeriesBaseCamera. Settings, time, login, reboot,
 * factory reset and firmware calls each build a fresh request object from conString and
 * networkTimeouts. Connect must reach Connected before GetVideoStream will open an RTSP session;
 * frames from that session are forwarded and can be buffered for picture capture. A stream Error
 * state tears the session down on a pool thread and either reports a fatal error or reopens the
 * stream. The shared state is status, the _needConnectFl/_needReconnect/_needReboot flags,
 * awaitReconnectEvent (which UpdateFirmware and LoadTemplate read) and cameraSource, which two
 * lock objects guard. Image, sensor and video-setting writes throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Net.Sockets;
using System.IO;
using IO = Peldatro.ByteController;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.NetworkDeviceInfo;
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Player;
using Peldatro.WebSourceView;
using Peldatro.Camera;

namespace Peldatro.BSeries.TFR
{
    /// <summary>
    /// Серия RF.
    /// </summary>
    [Serializable]
    public class DeviceTFR : BSeriesBaseCamera, ITransmittedParameters
    {
        #region Fields

        /// <summary>
        /// Сеанса видеотрансляции с камеры.
        /// </summary>
        [NonSerialized]
        private RTSPSource cameraSource;

        /// <summary>
        /// Пользовательский объект синхронизации для закрытия видеосессии.
        /// </summary>
        [NonSerialized]
        private readonly object cameraSourceDiscLockObj = new object();

        /// <summary>
        /// Признак, запрещающий закрытие видеосессии при распаде соединения с камерой.
        /// </summary>
        [NonSerialized]
        private bool isSourceDisconnected = false;

        /// <summary>
        /// Guards isAudioEnabled in StartAudio and StopAudio so the reboot check and the flag
        /// change happen as one step.
        /// </summary>
        [NonSerialized]
        protected readonly object audioLockObject = new object();

        #endregion


        #region Initializers

        public DeviceTFR(VideoSource.ConString connectionString) : base(connectionString) {}
        /// <summary>
        /// Copy constructor used by Clone; how much state is shared with the source object is
        /// decided by the base class.
        /// </summary>
        protected DeviceTFR(BSeriesBaseCamera value) : base(value) { }
        public DeviceTFR(DeviceInfo deviceInfo, uint channel)
            : base(deviceInfo, channel)
        { }
        public DeviceTFR(VideoSource.ConString connectionString, uint channelNum, Peldatro.BSeries.SDK.Definitions.DVS_MACHINE_TYPE deviceType,
                CameraNetworkSettings networkSettings, int deviceID)
            : base(connectionString, channelNum, deviceType, networkSettings, deviceID)
        { }

        /// <summary>
        /// Deserialization constructor; the state is restored by the base class, and the
        /// NonSerialized fields get their initializer values because this constructor runs
        /// normally.
        /// </summary>
        public DeviceTFR(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #endregion


        #region Methods

        public override object Clone()
        {
            return new DeviceTFR(this);
        }


        /// <summary>
        /// Authorization is either accepted or not: a successful login check reports Administrator,
        /// and any exception, including a network failure, reports Unknown.
        /// </summary>
        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            try
            {
                CheckAuthorization(conString, networkTimeouts);
                return UserSecurityLevelType.Administrator;
            }
            catch
            {
                return UserSecurityLevelType.Unknown;
            }
        }

        /// <summary>
        /// Reports one user built from the current connection credentials with level 1, without
        /// asking the device.
        /// </summary>
        public override List<VideoSource.UserOptions> GetUserConfig()
        {
            return new List<VideoSource.UserOptions>
            {
                new VideoSource.UserOptions 
                { 
                    Username = conString.login, 
                    Password = conString.password, 
                    Level = 1 
                }
            };
        }


        /// <summary>
        /// Подключает камеру с указанными параметрами.
        /// </summary>
        /// <param name="connectingParams">Параметры подключения к камере.</param>
        public override VideoSource.HHERR_CODE Connect(VideoSource.ConString connectingParams)
        {
            #region Параметры подключения

            // The status is set to ConnectionError before throwing, so anyone watching status sees
            // the failed attempt even though the caller gets an exception.
            if (connectingParams == null
                || string.IsNullOrEmpty(connectingParams.ip))
            {
                status = VideoSource.ConStatus.ConnectionError;
                throw new ArgumentNullException("connectingParams");
            }

            // A repeated Connect with an equal connection string while already connected is a
            // no-op; a different string falls through and connects again with the new parameters.
            if (this.status == VideoSource.ConStatus.Connected
                && this._conString.Equals(connectingParams))
            {
                return VideoSource.HHERR_CODE.HHERR_NOERROR;
            }
            // During a reboot the request is only recorded: _needConnectFl marks the connection as
            // still wanted, and isReconnecting makes the next real attempt report Reconnect
            // instead of Connecting.
            if (this.status == VideoSource.ConStatus.Rebooting)
            {
                this._needConnectFl = true;
                this.isReconnecting = true;
                return VideoSource.HHERR_CODE.hherr_code_needpolling;
            }

            // isReconnecting affects this one attempt only and is cleared immediately, so a later
            // plain Connect reports Connecting again.
            this.status = this.isReconnecting ? VideoSource.ConStatus.Reconnect : VideoSource.ConStatus.Connecting;
            this.isReconnecting = false;
            this.conString = connectingParams;

            #endregion


            try
            {
                // An unreachable camera returns an error code without throwing and leaves
                // _needConnectFl set to mark the connection as still wanted.
                if (!this.IsAccessibleCamera(false))
                {
                    this._needConnectFl = true;
                    this.status = VideoSource.ConStatus.ConnectionError;
                    return VideoSource.HHERR_CODE.ERROR_NOT_INITILIZATION;
                }


                // System options are queried and camera info is filled before the title and
                // channel checks; an exception from either call ends in the general catch below
                // and becomes CameraConnectionException.
                BSeriesSystemOptions sysOptions = (BSeriesSystemOptions)this.GetSysConfig();
                this.FillCamInfo();

                // По сути тут мы первый раз задаем имя устройства (с камеры) в TextOverlay.
                if (this.specificParams != null
                    && this.specificParams.textOverlay != null
                    && string.IsNullOrEmpty(this.specificParams.textOverlay.Title))
                {
                    // The device name is copied only into an empty overlay title, so a title the
                    // user has already set is never overwritten.
                    this.specificParams.textOverlay.Title = this.deviceName;
                }

                // Channels up to and including channelNum pass. For example, with channelNum 4,
                // channel 4 connects and channel 5 returns WRONG_CHANNEL with status
                // ConnectionError.
                if (this._conString.channel > this.channelNum)
                {
                    this.status = VideoSource.ConStatus.ConnectionError;
                    return VideoSource.HHERR_CODE.WRONG_CHANNEL;
                }

                // The alarm connection comes before base.Connect, and status becomes Connected
                // only after both return without an exception.
                this.AlarmConnect();
                base.Connect(this._conString);

                this.status = VideoSource.ConStatus.Connected;
            }
            catch(ThreadAbortException) { return VideoSource.HHERR_CODE.hherr_code_needpolling; }
            catch (Exception e)
            {
                // Any failure other than a thread abort marks the connection as wanted, sets
                // ConnectionError, and rethrows wrapped with the ip and login for diagnosis.
                this._needConnectFl = true;
                this.status = VideoSource.ConStatus.ConnectionError;
                throw new CameraConnectionException(this._conString.ip, this._conString.login, e);
            }

            // Setting awaitReconnectEvent releases UpdateFirmware, which waits on it after a
            // reboot; the pending reconnect, reboot and connect flags are cleared only on this
            // successful path.
            this.awaitReconnectEvent.Set();
            this._needReconnect = false;
            this._needReboot = false;
            this._needConnectFl = false;
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Отключает камеру от текущего соединения.
        /// </summary>
        public override VideoSource.HHERR_CODE Disconnect()
        {
            // A second Disconnect does nothing, so callers such as SetDefaultParameter and Reboot
            // can call it without checking first.
            if (this._status == VideoSource.ConStatus.Disconnected) { return VideoSource.HHERR_CODE.HHERR_NOERROR; }

            Int32 errorFlags = 0;

            // Each teardown step has its own try, so a failure while closing the stream still lets
            // the alarm disconnect and the status reset run; thread aborts raised while cameras
            // unload are swallowed.
            try { this.cameraSourceDelete(); }

            // Это обрыв при выгрузке камер
            catch (ThreadAbortException) {}
            catch { errorFlags += 0x02; }

            try { this.AlarmDisconnect(); }

            catch (ThreadAbortException) {}
            catch { errorFlags += 0x04; }

            // When _needReboot is set, status and security level are deliberately left alone, so
            // the caller that set the flag keeps control of the status during the reboot.
            if (!this._needReboot) // При рестарте эти операции делаются в ручную.
            {
                try
                {
                    this.securityLevel = UserSecurityLevelType.Unknown;
                    this.status = ConStatus.Disconnected;
                }

                catch (ThreadAbortException) {}
                catch { errorFlags += 0x10; }
            }

            // The cached profile list is dropped on every path that reaches here, and the method
            // returns NOERROR even when a teardown step failed.
            this.profiles = null;
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }


        #region Network

        /// <summary>
        /// Each call opens a new request with no cancellation, so it blocks for as long as the
        /// configured network timeouts allow.
        /// </summary>
        public override VideoSource.IAMSysOptions GetSysConfig()
        {
            var sysRequest = new SysParamTFRRequest(conString, networkTimeouts);
            var sysOptions = (BSeriesSystemOptions)sysRequest.GetSysConfig(CancellationToken.None);

            #region fix

            // Этот параметр появился в каком-то из внутренних релизов.
            // Поэтому, если CameraRef++ прошивка старая, то параметр будет равен нулю, что неправильно.
            // Если в будующем какая-то камера будет иметь 0 входов, то будет та же ошибка, только наоборот.
            if (sysOptions != null
                && sysOptions.SysInputNum == 0)
            {
                // В любом случае, оставленно на всякий случай на всех камерах
                sysOptions.SysInputNum = 1;
            }

            #endregion

            // A null result from the request is returned as null, because the input-count
            // correction above is skipped for it.
            return sysOptions;
        }

        public override void SetSysConfig(VideoSource.IAMSysOptions value)
        {
            // The options are sent as given, with no merging against the current device values.
            if (value == null) { throw new ArgumentNullException("value"); }

            var sysRequest = new SysParamTFRRequest(conString, networkTimeouts);
            sysRequest.SetSysConfig(value);
        }


        /// <summary>
        /// The network options are reread from the device, adjusted according to how the camera is
        /// reached, and then cached through UpdateParams.
        /// </summary>
        public override IAMNetworkOptions GetNetworkConfig()
        {
            var netParamRequest = new NetParamTFRRequest(conString, networkTimeouts);

            var netOpts = (NetworkOptions)netParamRequest.GetNetworkConfig();

            // When the device reports the same IP this object dials, the connection is treated as
            // LAN and the DHCP default comes from the model's support functions. Otherwise the
            // method is Other, and the MAC the device reports is replaced by the cached
            // _macAddress when that address is not empty.
            if (netOpts.IP == this._conString.ip)
            {
                this._connectionMethod = ConnectionMethods.LAN;

                #region fix

                // Просто тупое объяснение того, что сервер нам выдал.
                netOpts.DefaultDHCPOn = CamSupportFunctions.DHCPOnByDefault;

                #endregion
            }
            else
            {
                this._connectionMethod = ConnectionMethods.Other;

                if (!MACAddress.IsEmpty(this._macAddress))
                {
                    netOpts.MAC = this._macAddress;
                }
            }

            this.UpdateParams(netOpts);
            return netOpts;
        }

        public override void SetNetworkConfig(VideoSource.IAMNetworkOptions value)
        {
            if (value == null) { throw new ArgumentNullException("value"); }

            // The cast requires the concrete NetworkOptions type; any other IAMNetworkOptions
            // implementation throws InvalidCastException before anything is sent.
            var opts = (VideoSource.NetworkOptions)value;

            var netParamRequest = new NetParamTFRRequest(conString, networkTimeouts);
            netParamRequest.SetNetworkConfig(opts);

            // A clone is cached, so later changes the caller makes to value do not alter the
            // cached parameters.
            UpdateParams(opts.Clone());

            // After a network change the camera is disconnected and availability is awaited using
            // this object's RebootInterval and ConnectInterval.
            base.DisconnectAndStartWaitingForAvialability(this.RebootInterval, ConnectInterval);
        }


        public override DateTime GetDateTime()
        {
            var sysTimeRequest = new SysTimeTFRRequest(conString, networkTimeouts);
            return sysTimeRequest.GetSysTime(CancellationToken.None);
        }

        /// <summary>
        /// Returns NOERROR whenever the request does not throw; a failed request reaches the caller
        /// as an exception, not as an error code.
        /// </summary>
        public override VideoSource.HHERR_CODE SetDateTime(DateTime dt)
        {
            var sysTimeRequest = new SysTimeTFRRequest(conString, networkTimeouts);
            sysTimeRequest.SetSysTime(dt, CancellationToken.None);

            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }

        #endregion

        /// <summary>
        /// Every available profile gets its localized name, and the profile whose key matches the
        /// connection's ProfileKey supplies the result. If no profile matches, an empty
        /// BSeriesVideoOptions is returned.
        /// </summary>
        public override VideoSource.IAMVideoOptions GetVideoConfig()
        {
            VideoSource.IAMVideoOptions videoOptions = new BSeriesVideoOptions();

            try
            {
                // A thread abort during enumeration returns whatever options were selected up to
                // that point.
                foreach (BSeriesProfile profile in this.GetAvaliableProfiles())
                {
                    profile.Name = BSeriesProfile.GetLocalizedNameForKey(profile.ProfileKey);
                    if (profile.ProfileKey == this._conString.ProfileKey)
                    {
                        videoOptions = profile.ProfileOptions;
                    }
                }
            }
            catch (ThreadAbortException e) { }
            catch (Exception e) // Если камера достаточно древняя, или нет соответствующего разрешения (привелегии)
            {
                throw new CameraParamsReceptionException(this._conString, "GetVideoConfig", e);
            }

            return videoOptions;
        }

        // API терминала (action/*) читает параметры кодирования (EncodeParamTFRRequest), но не задаёт их; настроек изображения
        // и входов у терминала нет (SupportFunctions моделей TFR: ImageOptionsProtocol = ImageOptionsProtocol.Unsupported, SensorSupported = false)
        public override VideoSource.HHERR_CODE SetVideoConfig(VideoSource.IAMVideoOptions value)
        {
            throw new NotSupportedException("SetVideoConfig");
        }

        public override VideoSource.IAMImageOptions GetImageOptions()
        {
            throw new NotSupportedException("GetImageOptions");
        }

        protected override VideoSource.HHERR_CODE SendImageOptions2Camera(VideoSource.IAMImageOptions value)
        {
            throw new NotSupportedException("SendImageOptions2Camera");
        }

        public override PinOptions GetSensorConfig()
        {
            throw new NotSupportedException("GetSensorConfig");
        }

        public override VideoSource.HHERR_CODE SetSensorConfig(PinOptions value)
        {
            throw new NotSupportedException("SetSensorConfig");
        }

        /// <summary>
        /// Получает список доступных профилей на устройстве.
        /// </summary>
        /// <returns>Список доступных профилей на устройстве.</returns>
        protected override Peldatro.Camera.DeviceProfiles GetAvaliableProfiles()
        {
            // The encode request needs a model name; the cached _camModel is used unless it is the
            // empty string, and in that case the model is read from the device's system options.
            String modelName = (_camModel != "") ? _camModel
                : ((BSeriesSystemOptions)this.GetSysConfig()).SysModel;

            var encodeParamRequest = new EncodeParamTFRRequest(
                this.conString,
                this.NetworkTimeouts,
                modelName);

            return encodeParamRequest.GetAvaliableProfiles();
        }


        #region Video Strem

        /// <summary>
        /// Получить видеопоток на выбор от камеры к камере или от камеры к передающему серверу.
        /// </summary>
        public override VideoSource.HHERR_CODE GetVideoStream()
        {
            // This 10-second lock is shared with CloseVideoStream, so opening and closing a stream
            // never overlap; on timeout the caller gets CameraStreamReceivingException wrapping a
            // TimeoutException.
            bool lockWasTaken = Monitor.TryEnter(this.videoStreamLockObject, 10000);
            if (!lockWasTaken)
            {
                throw new CameraStreamReceivingException(this._conString, new TimeoutException());
            }

            try
            {
                if (this.status == VideoSource.ConStatus.Reconnect)
                {
                    // Возврат статуса "В обработке" при переподключении: иначе на приемном конце
                    // будет видно мигание изображение
                    return HHERR_CODE.hherr_code_needpolling;
                }
                else if (this.status != VideoSource.ConStatus.Connected
                    && this.status != VideoSource.ConStatus.Error)
                {
                    // Error is let through with Connected so a stream can be reopened after a
                    // failure. For any other state the request is remembered in
                    // _needGetVideoStreamFl and leftovers are closed; CloseVideoStream can take
                    // the same lock again because Monitor locks are reentrant on one thread.
                    this._needGetVideoStreamFl = true;
                    this.CloseVideoStream();
                    throw new GetVideoStreamFromUnconnectedDeviceException(this._conString);
                }

                // An existing session makes the call idempotent, so repeated calls do not open
                // duplicate RTSP sessions.
                if (this.cameraSource != null) { return VideoSource.HHERR_CODE.HHERR_NOERROR; }

                // Profiles are refreshed before a session starts so that streamInfo, including
                // RtspPort, matches the current profile.
                this.RefreshAvailableProfiles();
                BSeriesVideoOptions vo = (this.profiles.Current as BSeriesProfile).ProfileOptions;
                this.UpdateStreamInfo(vo);

                // The reachability probe uses the host-specific timeout; any exception it raises
                // is caught below and wrapped into CameraStreamReceivingException, with status set
                // to Error.
                var hostAccessibleTimeout = this.networkTimeouts.GetHostAccessibleTimeoutByIP(this._conString.ip);

                ConString.IsHostAndPortAccessible(
                                                    this._conString.ip, (ushort)this.streamInfo.RtspPort,
                                                    hostAccessibleTimeout
                                                 );


                // The stream URI is built from the connection's channel and ProfileKey through the
                // model's RTSP pattern.
                this.cameraSource = new RTSPSource
                (
                    String.Format(CamSupportFunctions.RtspUriPattern,  this._conString.channel, this._conString.ProfileKey),
                    this._conString,
                    this.streamInfo,
                    null
                );
                cameraSource.RTCPSendEnabled = true;
                cameraSource.RTCPSendInterval = 5000;

                // streamInfo is switched to the session's own object so that the counters
                // initialized below and later readers see the live session.
                this.streamInfo = cameraSource.StreamInfo;

                // Both handlers are attached before Start so the first frames and state changes
                // are not lost.
                cameraSource.NewFrame += this.newFrameReceived;
                cameraSource.CameraStreamStateChanged += this.CameraStreamStateChanged;
                this.streamInfo.InitCounts();

                this.cameraSource.Start(String.Empty, String.Empty, 0);
                // A settings-changed notification is sent only when there are subscribers, using
                // the options of the profile just started.
                if (this.cameraSettingsChanged != null)
                {
                    this.SendCameraSettingsChanged(vo, this._protocol);
                }
                this.status = VideoSource.ConStatus.Connected;
            }
            catch (ThreadAbortException) { return VideoSource.HHERR_CODE.HHERR_NOERROR; }
            catch (Exception e)
            {
                // On any failure the status becomes Error, which still lets a later GetVideoStream
                // retry, and partial state is closed before the exception is wrapped.
                this.status = VideoSource.ConStatus.Error;
                this.CloseVideoStream();
                throw new CameraStreamReceivingException(this._conString, e);
            }
            finally
            {
                // lockWasTaken is always true here because a failed TryEnter throws before the
                // try; the check keeps the Exit paired with the Enter.
                if (lockWasTaken) { Monitor.Exit(this.videoStreamLockObject); }
            }

            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Обработка события поступления нового видеокадра.
        /// </summary>
        private void newFrameReceived(Object sender, StreamFrame frame)
        {
            // Audio frames are dropped unless audio or talk is enabled, so StopAudio takes effect
            // on the next frame.
            if (frame.IsAudio && !this.isAudioEnabled && !this.isTalkEnabled)
            {
                return;
            }

            try
            {
                // Every accepted frame is forwarded to subscribers before any picture buffering.
                this.OnFrameRecived(this, frame);

                if (isPictureCapturingOn && frame.IsVideo)
                {
                    lock (pictureBuffer)
                    {
                        if (frame.Type == FrameType.VideoI && pictureBuffer.Count > 0)
                        {
                            pictureBuffer.Clear();
                        }

                        // A copy of exactly frame.Length bytes is buffered, not frame.Content
                        // itself, so the buffer never shares the frame's array.
                        Byte[] content = new Byte[frame.Length];
                        Array.Copy(frame.Content, content, frame.Length);

                        pictureBuffer.Add(content);
                    }
                }
            }
            catch(ThreadAbortException) {}
            catch (Exception e)
            {
                // Failures in subscribers or buffering are rethrown as FrameReceivingException
                // with the connection details; thread aborts are swallowed.
                throw new FrameReceivingException(_conString, e);
            }
        }

        protected override void CameraStreamStateChanged(Peldatro.CameraStream.StreamState state, string note)
        {
            // The base class handles the state first; this override adds the recovery step for
            // stream errors.
            base.CameraStreamStateChanged(state, note);

            // isSourceDisconnected is true only while cameraSourceDelete is tearing the session
            // down, so an Error caused by a deliberate stop does not start a reconnect.
            if (state == Peldatro.CameraStream.StreamState.Error
                && !this.isSourceDisconnected)
            {
                try
                {
                    // The note, the Reconnect status and the _needReconnect flag are set right
                    // away, before the background work, so observers see the recovery at once.
                    this.Note.CameraStatusChangeNote = note;
                    this.status = ConStatus.Reconnect;
                    this._needReconnect = true;

                    // Teardown and restart run on a pool thread, so this handler returns without
                    // waiting for the source to stop and be disposed.
                    Task.Run(() =>
                    {
                        try
                        {
                            Exception cameraSourceException = null;
                            if (this.cameraSource != null)
                            {
                                // FatalError is read before cameraSourceDelete nulls the source,
                                // because afterwards it can no longer be reached.
                                cameraSourceException = this.cameraSource.FatalError;
                                this.cameraSourceDelete();
                            }

                            // A fatal error is reported once, through the async-exception event
                            // when it has subscribers and through ExceptionManager otherwise. The
                            // status then stays Error and no restart is attempted.
                            if (cameraSourceException != null)
                            {
                                if (this.asyncCallException != null)
                                {
                                    this.OnAsyncCallException(this, 
                                            new ExceptionDescription(
                                                "ResetCameraSourceMethod",
                                                new CameraStreamFatalException(this._conString, cameraSourceException)));
                                }
                                else
                                {
                                    ExceptionManager.Publish(
                                        new CameraStreamFatalException(this._conString, cameraSourceException));
                                } 
                                this.status = ConStatus.Error;
                            }
                            else
                            {
                                // Without a fatal error the stream is reopened through the base
                                // reconnect path with a zero wait.
                                this.GetVideoStreamWithConnect(TimeSpan.Zero);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure inside the background task cannot reach the caller, so it
                            // is published and the status becomes Error.
                            this.status = ConStatus.Error;
                            ExceptionManager.Publish(new CameraStreamFatalException(this._conString, ex));
                        }
                    });
                }
                catch { }
            }
            // VideoStreamState is updated for every state, after the recovery has been scheduled;
            // GetVideoPlayer polls this value.
            this.VideoStreamState = state;
        }

        /// <summary>
        /// Закрывает видеопоток с указанной камеры.
        /// </summary>
        private void cameraSourceDelete()
        {
            // Disconnect, CloseVideoStream and the error task can all call this; the lock and the
            // null check make the second caller return, so the source is disposed once.
            lock (this.cameraSourceDiscLockObj)
            {
                if (this.cameraSource == null) { return; }

                // The flag is raised before SignalToStop, so an Error state raised by the stop is
                // ignored by CameraStreamStateChanged.
                this.isSourceDisconnected = true;
                this.cameraSource.NewFrame -= this.newFrameReceived;

                this.cameraSource.SignalToStop();
                // The state handler is detached only after the stop signal, so states raised while
                // stopping still reach it and are filtered by the flag above.
                this.cameraSource.CameraStreamStateChanged -= this.CameraStreamStateChanged;
                Thread.Sleep(250);
                this.cameraSource.Dispose();

                this.cameraSource = null;
                // The flag is cleared only after cameraSource is null, so a later Error from a new
                // session is handled normally.
                this.isSourceDisconnected = false;
            }
        }

        /// <summary>
        /// Отключает видеопоток с камеры.
        /// </summary>
        public override void CloseVideoStream()
        {
            // Uses the same lock and 10-second limit as GetVideoStream; on timeout it throws
            // CameraStreamDisconnectionException instead of closing without the lock.
            bool lockWasTaken = Monitor.TryEnter(this.videoStreamLockObject, 10000);
            if (!lockWasTaken)
            {
                throw new CameraStreamDisconnectionException(this._conString, new TimeoutException());
            }

            try
            {
                // The base stream state is closed before the RTSP session is deleted; thread
                // aborts are swallowed and other errors are wrapped.
                base.CloseVideoStream();
                this.cameraSourceDelete();
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                throw new CameraStreamDisconnectionException(this._conString, e);
            }
            finally
            {
                if (lockWasTaken) { Monitor.Exit(this.videoStreamLockObject); }
            }

        }

        #endregion


        public override Int32 StartAudio()
        {
            lock (audioLockObject)
            {
                // RegulateAudioOnState runs before the reboot check. While a reboot is pending or
                // running, audio stays disabled but the method still returns 0.
                this.RegulateAudioOnState();
                if (this._needReboot || this.status == ConStatus.Rebooting) { return 0; }

                this.isAudioEnabled = true;
            }

            return 0;
        }

        public override Int32 StopAudio()
        {
            lock (audioLockObject)
            {
                // Once the flag is cleared, newFrameReceived drops audio frames unless talk is
                // enabled.
                this.isAudioEnabled = false;
            }

            return 0;
        }



        #region Services

        /// <summary>
        /// Устанавливает значения "по умолчанию".
        /// </summary>
        /// <param name="waitForAvialability">Флаг ожидания готовности камеры после Reboot-а.</param>
        /// <param name="saveNetworkSettings">Флаг, определяющий будут ли сохранены текущие параметры сети или возвращены
        /// установки по умолчанию.</param>
        public override void SetDefaultParameter(Boolean saveNetworkSettings = false,
                                                 Boolean waitForAvialability = true)
        {
            var request = new SetFactoryDefaultTFRRequest(conString, networkTimeouts);
            // DefaultNetParams is the inverse of saveNetworkSettings, so keeping the network
            // settings asks the device to reset everything except its network parameters.
            request.SetDefaultParams(new SetDefaultTFRConfig { DefaultNetParams = !saveNetworkSettings });

            var defaultConnectOptions = ((VideoSource.DefaultConnectOptions)GetDefaultConnectOptions()).DefaultConString;

            #region LocalConnectionParams

            // With network settings kept, only the credentials return to the defaults; the
            // connection string is cloned first, so any other holder of the old instance is not
            // changed.
            if (saveNetworkSettings)
            {
                _conString = (ConString)_conString.Clone();
                _conString.login = defaultConnectOptions.login;
                _conString.password = defaultConnectOptions.password;
            }
            else if(!CamSupportFunctions.DHCPOnByDefault)
            {
                // When network settings are reset and DHCP is off by default, the whole connection
                // string becomes the default one. When DHCP is on by default, _conString is left
                // as it was.
                _conString = defaultConnectOptions;
            }

            #endregion


            #region Cached Info

            // Cached device info is marked stale, and cached network settings stay valid only when
            // they were kept.
            this.networkSettings.infoFilled = false;
            this.networkSettings.networkFilled = saveNetworkSettings;

            #endregion

            #region Disconnect

            // With waiting requested on a connected or reconnecting camera, _needReboot is held
            // true only around the disconnect-and-wait call, and the method returns from there.
            if (waitForAvialability)
            {
                if (status == VideoSource.ConStatus.Connected ||
                    status == VideoSource.ConStatus.Reconnect)
                {
                    _needReboot = true;
                    this.DisconnectAndStartWaitingForAvialability(this.RebootInterval, ConnectInterval);
                    _needReboot = false;
                    return;
                }
            }

            // Without waiting, a connected or reconnecting camera is simply disconnected; other
            // states are left alone.
            if (status == VideoSource.ConStatus.Connected ||
                status == VideoSource.ConStatus.Reconnect)
            {
                this.Disconnect();
            }
        }

            #endregion

        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, 
                                    Boolean sendRequestToDevice = true, Boolean waitForAvialability = true)
        {
            // A reboot already in progress makes further calls no-ops.
            if (this.status == VideoSource.ConStatus.Rebooting) { return; }

            // The connected state is captured before the reboot request is sent, because the
            // request may change the device's state.
            Boolean wasConnected = this.status == VideoSource.ConStatus.Connected;

            // Behaviour on .Dispose() 
            if (sendRequestToDevice)
            {
                var request = new RebootDeviceTRFRequest(conString, networkTimeouts);
                request.Reboot();
            }

            // isReconnecting is set only when the camera was connected and waiting is requested,
            // so the next Connect reports Reconnect. The wait uses this object's RebootInterval
            // and ConnectInterval.
            this.isReconnecting = wasConnected && waitForAvialability;

            if(this.isReconnecting)
            {
                base.DisconnectAndStartWaitingForAvialability(this.RebootInterval, ConnectInterval);
            }
            else
            {
                // Without waiting, a camera that was connected is disconnected; a camera that was
                // not connected is only sent the reboot request.
                if (wasConnected) { this.Disconnect(); }
            }
        }

        #endregion

        public override IAMRecorder GetRecorder()
        {
            // The recorder gets the audio flag as it is at the time of this call.
            return new RecorderTFR(this, true, isAudioEnabled);
        }

        /// <summary>
        /// Получить видеопроигрыватель к данной камере.
        /// </summary>
        /// <returns>Видеопроигрыватель</returns>
        public override Peldatro.Player.IAMPlayer GetVideoPlayer()
        {
            // Waits in 100 ms steps while the stream is starting or in error, up to about 10
            // seconds. After the wait an Error state throws, while Starting goes ahead.
            GroundPlayer player = null;

            try
            {
                // Ожидание готовности видеопотока.
                var eventCheckBegin = DateTime.Now;
                while (this.VideoStreamState == StreamState.Error
                    || this.VideoStreamState == StreamState.Starting)
                {
                    Thread.Sleep(100);
                    if ((DateTime.Now - eventCheckBegin).TotalSeconds > 10.0) { break; }
                }
                if (this.VideoStreamState == StreamState.Error)
                {
                    throw new UnknownStreamParamException(this._conString);
                }

                this.RefreshAvailableProfiles();
                BSeriesVideoOptions vo = (this.profiles.Current as BSeriesProfile).ProfileOptions;
                // The software overlay is passed only when the hardware title is not in use, so
                // the title is not drawn twice.
                IAMTextOverlay txOverlay = (!this.IsHardwareTitleUsing)
                    ? this.specificParams.textOverlay : null;

                this.UpdateStreamInfo(vo);

                // Audio is on when audio or talk is enabled, and cropping is on when the lowest
                // bit of IsImageCropEnabled is set. For example, a value of 3 enables it and a
                // value of 2 does not.
                player = new GroundPlayer(this._conString, this.streamInfo,
                                                    this.IsAudioOn || base.IsTalkOn, 
                                                    ((int)this.SpecialParams.IsImageCropEnabled & 1) == 1,
                                                    txOverlay, true, true, false);
                player.PostprocessImage += this.OnPostprocessImage;
            }

            catch (ThreadAbortException) { }
            catch (VideoPlayerInitException e) { throw e; }
            catch (Exception e)
            {
                // VideoPlayerInitException passes through unchanged and every other exception is
                // wrapped in one; a thread abort returns a null player.
                throw new VideoPlayerInitException(this._conString, e);
            }

            return player;
        }


        /// <summary>
        /// Получить настройки подключения "по умолчанию".
        /// </summary>
        /// <returns>Настройки подключения "по умолчанию".</returns>
        public override VideoSource.IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            // Fixed factory connection values with HTTP port 80 and RTSP port 554;
            // SetDefaultParameter copies credentials or the whole connection string from here.
            var connectOpts = new ConString
            {
                ip = "192.168.0.99",
                port = 80,
                HttpPort = 80,
                RtspPort = 554,
                login = "admin",
                password = "admin"
            };

            var result = new VideoSource.DefaultConnectOptions
            {
                DefaultConString = connectOpts
            };
            return result;
        }


        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            return new FirmwareFileType[]
            {
                new FirmwareFileType("SWX file (*.swx)", "*.swx"),
            };
        }

        public override CheckFirmwareStates CheckFirmwareModel(String fullPath)
        {
            // A missing path throws before the file-system check, and a missing file throws
            // FileNotFoundException with a localized message.
            if (String.IsNullOrEmpty(fullPath)) { throw new ArgumentNullException("file"); }
            if (!File.Exists(fullPath)) { throw new FileNotFoundException(String.Format(Messages.MSG_FileNotFound, fullPath)); }

            // The extension comparison is exact and case-sensitive, so "a.swx" is OK and "a.SWX"
            // returns UnknownFileType.
            return (Path.GetExtension(fullPath) == ".swx") ? CheckFirmwareStates.OK : CheckFirmwareStates.UnknownFileType;
        }

        public override void UpdateFirmware(String fullPath, CancellationTokenSource cancelSource = null, Boolean checkFirmware = true)
        {
            // Without a cancellation source the upload cannot be cancelled, and the reconnect wait
            // below has no cancellation.
            CancellationToken token = (cancelSource != null) ? cancelSource.Token : CancellationToken.None;
            var request = new WhateverFileUpgradeTFRRequest(conString, networkTimeouts);

            int uploadPercent = 0;
            bool updateInProgress = true; // Признак того, что в данный момент происходит обновление прошивки.
            // Progress is a timer, not real upload data: one percent per second, capped at 99. For
            // example, an upload plus reboot lasting 40 seconds reports 1 through 40, and a
            // lengthy one stops at 99.
            Task progressTask = Task.Run(async () =>
                {
                    while (updateInProgress && uploadPercent < 99 && !token.IsCancellationRequested)
                    {
                        ++uploadPercent;
                        try
                        {
                            OnFileUploadInProgress(this, fullPath, uploadPercent);
                        }
                        catch(Exception e)
                        {
                            ExceptionManager.Publish(
                                new EventProcessingException("FileUploadInProgress", conString, e));
                        }
                        await Task.Delay(1000).ConfigureAwait(false);
                    }
                });

            bool updateResult = false;

            try
            {
                request.UpdateFirmware(fullPath, MACAddress.MacAddressToString(this.MacAddress, ":"), cancelSource);
                // The firmware reboot wait is three times RebootInterval; for example, 60 seconds
                // becomes 180 seconds.
                var firmRebootInterval = new TimeSpan(this.RebootInterval.Ticks * 3);
                DisconnectAndStartWaitingForAvialability(firmRebootInterval, ConnectInterval);
                TimeSpan waitTimeout = firmRebootInterval;
                // When reboot timing is known, its TotalInterval plus 5 seconds replaces the
                // tripled interval.
                if (this.rebootInfo != null)
                {
                    waitTimeout = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000);
                }
                // Success means Connect set awaitReconnectEvent within the timeout, proving the
                // camera came back; a timeout gives false and cancellation gives false through the
                // swallowed OperationCanceledException.
                updateResult = this.awaitReconnectEvent.Wait(waitTimeout, token);
            }
            catch(ThreadAbortException) { }
            catch (OperationCanceledException) { }
            catch (Exception e)
            {
                throw new FirwareUpdateException(conString, e);
            }
            finally
            {
                // Stopping the progress loop and resetting the upload state run on every exit
                // path, including cancellation and wrapped failures, before the finished event
                // reports the result.
                updateInProgress = false;
                this._uploadPath = String.Empty;
                this._uploadPercent = 0;

                // На случай если было обновление BSD и мы его сами закрыли
                if (!updateResult) { this.awaitReconnectEvent.Set(); }

                // Определяем, что прошло успешно, чтобы маркер на клиенте был успешный.
                OnFileUploadFinished(this, fullPath, updateResult);
            }
        }

        public override void UpdateActivexVersion() { }


        #region Template

        /// <summary>
        /// Получить информацию о совокупности настроек устройства в формате пригодным для передачи по сети.
        /// Какие настройки вносить в шаблон определяется на уровне реализации (т.е. конкретного устройства)
        /// </summary>
        /// <returns>Настройки устройства.</returns>
        public override List<SettingsItemDescription> GetTemplate()
        {
            // The template has only the System.CameraTitle item, limited to 32 characters. If
            // reading system options fails, the error is swallowed and an empty list is returned.
            var result = new List<SettingsItemDescription>();
            try
            {
                // The localization delegate is static, so this assignment applies to all
                // SettingsItemDescription instances, not only this device's.
                SettingsItemDescription.GetLocalizedText = Messages.ResourceManager.GetString;
                SettingsItemDescription item = null;

                #region SystemOpt

                // Если будут доступны новые параметры, то тут нужно добавить нужное количество приведений.

                try
                {
                    var sysOpt = (BSeriesSystemOptions)this.GetSysConfig() as VideoSource.SysOptions;
                    item = new SettingsItemDescription("System.", "CameraTitle", SettingsItemTypes.Str, this.channelNum)
                    {
                        defstrval = sysOpt.SysName,
                        maxlen = 32,
                        ruPath = "Системные.Имя камеры",
                        enPath = "System.Camera name",
                    };

                    result.Add(item);
                }
                catch { }

                #endregion
            }
            catch (Exception e)
            {
                throw new CameraTemplateGettingException(this._conString, e);
            }

            return result;
        }


        /// <summary>
        /// Устанавливает параметры устройства из шаблона.
        /// </summary>
        /// <param name="template">Настройки устройства.</param>
        /// <returns>Код ошибки работы метода.</returns>
        public override VideoSource.HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
        {
            // A 1 ms wait only samples whether awaitReconnectEvent is set now; the same state is
            // restored after saving, so loading a template does not disturb a pending reconnect.
            bool reconnectNeeded = this.awaitReconnectEvent.Wait(TimeSpan.FromMilliseconds(1));

            #region Groups

            var groups = new Dictionary<string, List<SettingsItemDescription>>();
            try
            {
                OnTemplateLoadingInProgress(this, 0);
                OnFileUploadInProgress(this, this.templateName, 0);

                // Items are grouped by name in template order, and items with a null group are
                // dropped.
                foreach (var item in template)
                {
                    if (item.group != null)
                    {
                        if (!groups.ContainsKey(item.group))
                        {
                            var i = new List<SettingsItemDescription>();
                            i.Add(item);
                            groups.Add(item.group, i);
                        }
                        else
                        {
                            groups[item.group].Add(item);
                        }
                    }
                }

                OnTemplateLoadingInProgress(this, 5);
                OnFileUploadInProgress(this, this.templateName, 5);
            }
            catch (Exception e)
            {
                throw e;
            }

            #endregion


            var needSaveSystemOptions = false;

            BSeriesSystemOptions sysOpts = null;

            OnTemplateLoadingInProgress(this, 10);
            OnFileUploadInProgress(this, this.templateName, 10);

            foreach (var groupName in groups.Keys)
            {
                // Each group reports progress 10, or 15 when the System group was read; groups
                // other than "System." are counted but not applied.
                Int32 eventValue = 10;
                if (groupName == "System.")
                {
                    try
                    {
                        sysOpts = (BSeriesSystemOptions)this.GetSysConfig();

                        foreach (SettingsItemDescription item in groups[groupName])
                        {
                            // Only CameraTitle is applied, and only when it differs from the
                            // device name, so an unchanged template causes no write.
                            if (item.name == "CameraTitle" && sysOpts.SysName != item.defstrval)
                            {
                                sysOpts.SysName = item.defstrval;
                                needSaveSystemOptions = true;
                            }
                        }

                        // If reading system options throws, the error is swallowed and
                        // needSaveSystemOptions stays false, so the load still reports success.
                        eventValue += 5;
                    }
                    catch { }
                }

                OnTemplateLoadingInProgress(this, eventValue);
                OnFileUploadInProgress(this, this.templateName, eventValue);
            }

            // save setup
            for (Int32 i = 0; i < 2; ++i) // Тут просто, что бы не делать отдельный метод.
            {
                // Saving is tried at most twice: a failed first write sets the flag again for a
                // second try, and a success clears it and leaves the loop.
                try
                {
                    if (needSaveSystemOptions)
                    {
                        this.SetSysConfig(sysOpts);
                        needSaveSystemOptions = false;
                    }
                }
                catch
                {
                    needSaveSystemOptions = true;
                }

                OnTemplateLoadingInProgress(this, 82);
                OnFileUploadInProgress(this, this.templateName, 82);

                if (!needSaveSystemOptions) { break; }
            }


            // The state sampled at the start is restored whether the save succeeded or not.
            if (reconnectNeeded) { this.awaitReconnectEvent.Set(); }
            else { this.awaitReconnectEvent.Reset(); }

            // A save that is still pending after both tries is reported as a failed load through
            // both finished events and then thrown.
            if (needSaveSystemOptions)
            {
                OnTemplateLoadingFinished(this, false);
                OnFileUploadFinished(this, this.templateName, false);
                throw new CameraTemplateLoadingException(this._conString);
            }
            else
            {
                OnTemplateLoadingFinished(this, true);
                OnFileUploadFinished(this, this.templateName, true);
                return VideoSource.HHERR_CODE.HHERR_NOERROR;
            }
        }

        #endregion


        /// <summary>
        /// Firmware version strings of this series are parsed by TFRFirmwareVersion.
        /// </summary>
        protected override FirmwareVersion GetFirmwareVersionFromStr(String firmVer) 
        {
            // Не, ну ведь очевидно, что на разных сериях прошивки в разных научных форматах?
            return new TFRFirmwareVersion(firmVer);
        }


        #region Statical Functions

        /// <summary>
        /// Throws when the login is rejected or the request fails; GetUserSecurityLevel relies on
        /// that to return Unknown. A null timeout falls back to
        /// NetworkTimeoutAggregator.MaximumDefault.
        /// </summary>
        public static void CheckAuthorization(ConString conStr, 
            VideoSource.INetworkTimeoutAggregator timeout = null)
        {
            var login = conStr;
            var t = timeout ?? VideoSource.NetworkTimeoutAggregator.MaximumDefault;

            var request = new LoginTFRRequest(login, t);
            request.CheckLogin(CancellationToken.None);
        }

        #endregion


        #region Create IOControllerManager

        protected override IIOControllerManager CreateIOControllerManagerImpl()
        {
            // Returns null when the device capabilities do not include an IO controller manager,
            // so callers must handle a missing manager.
            if (!base.Capabilities.IOControllerManagerSupported)
            {
                return null;
            }

            return new IOControllerManagerTfr(this);
        }

        #endregion

        #endregion


        #region IDisposable

        /// <summary>
        /// true - объект освобожден; false - объект не освобожден
        /// </summary>
        private Boolean disposed = false;

        /// <summary>
        /// Метод освобождения ресурсов. true - освобождить managed ресурсы; false - managed ресурсы освобождаются сборщиком мусора.
        /// В любом случае, unmanaged ресурсы освобождаются.
        /// </summary>
        /// <param name="disposing">true - освобождить managed ресурсы; false - managed ресурсы освобождаются сборщиком мусора</param>
        protected override void Dispose(Boolean disposing)
        {
            // Repeated calls return at once. The base class is disposed first, then the RTSP
            // session is detached, stopped and disposed.
            if (this.disposed) { return; }

            base.Dispose(disposing);
            
            if (!this.disposed)
            {
                if(this.cameraSource != null)
                {
                    // Errors while releasing the session are ignored, and the reference is cleared
                    // in every case, so a partly disposed source is not reused.
                    try
                    {
                        cameraSource.CameraStreamStateChanged -= this.CameraStreamStateChanged;
                        cameraSource.NewFrame -= this.newFrameReceived;
                        cameraSource.SignalToStop();

                        this.cameraSource.Dispose();
                    }
                    catch { }
                    finally { this.cameraSource = null; }
                }

                // The PTZ controller reference is only dropped here, not disposed.
                if (this._ptzCtrl != null) { this._ptzCtrl = null; }

                this.disposed = true;
            }
        }
        #endregion
    }
}
