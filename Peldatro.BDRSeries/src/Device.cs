/*
 * Presents one channel of a network video recorder as a camera. Device-level state lives in a
 * context that the nvrDeviceContext property registers lazily with NVRProvider; most properties
 * read it and write through to it, falling back to base fields or null without one. Connect
 * registers and logs in, then takes the RTSP port, transport and profile; GetVideoStream opens an
 * RTSPSource on the current profile's Uri and forwards its frames. A stream error starts a
 * background thread that closes and reopens the stream. Changing the address, clearing the ip or
 * disposing unregisters the channel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Net;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;

using VideoSource;
using Peldatro.Net;
using Peldatro.Player;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using Peldatro.Core;
using Peldatro.AudioVideoFormats;
using Peldatro.MotionDetection;
using Peldatro.Camera;
using Peldatro.NVR;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.BDRSeries
{
    [Serializable]
    public class Device : BaseCamera, IAMNVR, IAMCamera, IDisposable, ICloneable
    {
        #region Переменные
        /// <summary>
        /// This field is not part of the class's serialized form; WriteCameraTypeParameters and
        /// ReadCameraTypeParameters store it as a separate object holding the transport protocol,
        /// network timeouts and current profile Uri.
        /// </summary>
        [NonSerialized]
        public DeviceTypeSpecificStoredParameters deviceTypeSpecificParameters;
        /// <summary>
        /// Null while no stream is open: GetVideoStream returns early when it is set, and both
        /// CloseVideoStream and the error path of GetVideoStream dispose and clear it.
        /// </summary>
        [NonSerialized]
        public RTSPSource streamSource;

        /// <summary>
        /// Backing field of nvrDeviceContext; null means the channel is not registered. The code
        /// that unregisters also clears it, so the next read registers again.
        /// </summary>
        private ICommonDeviceContext _commonDeviceContext;
        /// <summary>
        /// Lets the ChannelName getter publish a lookup failure once instead of on every read; a
        /// successful lookup clears it.
        /// </summary>
        private Boolean isChannelNameReceptionExceptionPublished;
        /// <summary>
        /// Built lazily by the Profiles getter; the Profiles and conString setters keep its
        /// ConString in step with this device.
        /// </summary>
        private DeviceProfiles profiles;
        /// <summary>
        /// True only while CloseVideoStream tears the source down, so an Error state reported
        /// during that teardown does not start a reopen thread.
        /// </summary>
        [NonSerialized]
        private Boolean isSourceDisconnected;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region Свойства

        /// <summary>
        /// Double-checked locking on syncObject, so concurrent first reads register the channel
        /// once. Registration may yield null, or a context of another type that the as-cast turns
        /// into null; callers then get null.
        /// </summary>
        private CommonDeviceContextBDR nvrDeviceContext
        {
            get
            {
                if (_commonDeviceContext == null)
                {
                    lock (syncObject)
                    {
                        if (_commonDeviceContext == null)
                        {
                            _commonDeviceContext = NVRProvider.RegisterChannel(this, typeof(CommonDeviceContextBDR));

                            if (_commonDeviceContext != null)
                            {
                                // Uses base.CamModel, not CamModel: the CamModel getter reads
                                // nvrDeviceContext, and with the field still null it would
                                // re-enter registration on the same thread without end.
                                _commonDeviceContext.DeviceModel = base.CamModel;
                                (_commonDeviceContext as CommonDeviceContextBDR).NetworkTimeouts = NetworkTimeouts;
                            }
                        }
                    }
                }

                return _commonDeviceContext as CommonDeviceContextBDR;
            }

            set
            {
                // Assigning null only drops the reference; it does not unregister the channel.
                _commonDeviceContext = value;
            }
        }

        public override UserSecurityLevelType SecurityLevel
        {
            get
            {
                // Cached. Unknown means the device has not been asked yet, and Connect resets the
                // value to Unknown, so the first read after a connect queries the device through
                // GetUserSecurityLevel.
                if (securityLevel == UserSecurityLevelType.Unknown)
                {
                    securityLevel = GetUserSecurityLevel();
                }

                return securityLevel;
            }
        }

        public override StreamInfo StreamInfo
        {
            get
            {
                // Lives in videoOptions, so when ResetDeviceConString replaces
                // videoOptions.StreamInfo, this property returns the new instance.
                return videoOptions.StreamInfo;
            }
        }

        private IChannelItem ChannelInfo
        {
            get
            {
                // The context's channel list is indexed by channel number from zero, so channel 3
                // needs at least four entries. The result is null without a context or when the
                // number is out of range.
                IChannelItem result = null;

                if (nvrDeviceContext != null)
                {
                    List<IChannelItem> channels = nvrDeviceContext.Channels;

                    if (channels != null && channels.Count > conString.channel)
                        result = channels[(Int32)conString.channel];
                }

                return result;
            }
        }

        public override VideoResolution CamResolution
        {
            get
            {
                if (StreamInfo != null)
                {
                    // An empty resolution is filled from the channel's stream whose name matches
                    // the current profile's name; a copy is stored so StreamInfo gets its own
                    // instance.
                    if (StreamInfo.Resolution == null || StreamInfo.Resolution.IsEmpty)
                    {
                        // Any failure in this lookup is swallowed and leaves the resolution as it
                        // was, so a failed lookup does not make this getter throw.
                        try
                        {
                            if (CurrentProfile != null)
                            {
                                IChannelItem chInfo = ChannelInfo;

                                if (chInfo != null)
                                {
                                    IStreamItem streamInfo = chInfo.Streams.Find(delegate(IStreamItem s) { return s.Name == CurrentProfile.Name; });
                                    
                                    if (streamInfo != null && streamInfo.Resolution != null)
                                        StreamInfo.Resolution = (VideoResolution)streamInfo.Resolution.Clone();
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                return base.CamResolution;
            }
        }

        private DeviceTypeParameters deviceTypeParameters
        {
            get
            {
                DeviceTypeParameters param = null;

                if (nvrDeviceContext != null && nvrDeviceContext.DeviceTypeParameters != null)
                {
                    // Null when the context holds parameters of another type.
                    param = nvrDeviceContext.DeviceTypeParameters as DeviceTypeParameters;
                }

                return param;
            }
        }

        private IDeviceConfiguration deviceConfiguration
        {
            get
            {
                if (deviceTypeParameters == null)
                    return null;

                return deviceTypeParameters.DeviceConfiguration;
            }
        }

        public override Boolean IsAudioEnabled
        {
            get { return isAudioEnabled; }
        }

        public override Boolean IsTalkEnabled
        {
            get { return isTalkEnabled; }
        }

        public override Boolean IsOutAudioSupported
        {
            get
            {
                return false;
            }
        }

        public override Boolean IsDefaultNetworkSettingsSupported
        {
            get
            {
                if (nvrDeviceContext == null)
                    return false;

                return nvrDeviceContext.IsDefaultNetworkSettingsSupported;
            }
        }

        public override ConString conString
        {
            get
            {
                return base.conString;
            }
            set
            {
                // Acts only on a real change. With a registered context, a changed ip or port, or
                // a null value, has one of two effects. If the ip is missing on either side, the
                // channel is unregistered and the context dropped, so it registers again on next
                // use. Otherwise the context is pointed at the new address.
                if (value != _conString)
                {
                    if (_commonDeviceContext != null)
                    {
                        if (value == null || _conString.ip != value.ip || _conString.port != value.port)
                        {
                            if (String.IsNullOrEmpty(_conString.ip) || value == null || String.IsNullOrEmpty(value.ip))//если ip отсутствует - значит устройство сейчас помечено как удаленное и будет переподключаться с сохранением подключения, значит необходимо отключить устройство и удалить его из списка добавленных в NVR
                            {
                                NVRProvider.UnregisterChannel(this);
                                _commonDeviceContext = null;
                            }
                            else
                                _commonDeviceContext.ResetConnectParams(value);
                        }
                    }

                    base.conString = value;
                    
                    if (profiles != null)
                    {
                        // conString returns base.conString, the value just stored, so the profiles
                        // follow the new address.
                        profiles.ConString = conString;
                    }
                }
            }
        }

        public override String CamModel
        {
            get
            {
                // Lookup order: the stored model, then the context's model, then a query to the
                // device by ip, then an empty string. Reaching the second step registers the
                // channel.
                if (!String.IsNullOrEmpty(base.CamModel))
                    return base.CamModel;

                if (nvrDeviceContext != null && !String.IsNullOrEmpty(nvrDeviceContext.DeviceModel))
                    return nvrDeviceContext.DeviceModel;

                // GetDeviceModel returns an empty string on any failure.
                if (conString != null && !String.IsNullOrEmpty(conString.ip))
                    return GetDeviceModel(conString);

                return "";
            }

            set
            {
                // Writes the context first; reading nvrDeviceContext here registers the channel if
                // it is not registered yet.
                if (nvrDeviceContext != null)
                    nvrDeviceContext.DeviceModel = value;

                base.CamModel = value;
            }
        }

        public override String DeviceName
        {
            get
            {
                // The context's name wins once a context is registered; the base field is used
                // only without a context.
                if (nvrDeviceContext == null)
                    return deviceName;

                return nvrDeviceContext.DeviceName;
            }

            set
            {
                if (nvrDeviceContext != null)
                    nvrDeviceContext.DeviceName = value;

                base.DeviceName = value;
            }
        }

        public override String ChannelName
        {
            get
            {
                String result = channelName;
                if (String.IsNullOrEmpty(result))
                {
                    // The fallback text is the ip and the channel number joined by " - ", used
                    // while no channel name is stored.
                    result = String.Format("{0} - {1}", conString.ip, conString.channel);
                }

                // In these states the device is not queried, and the stored or fallback name is
                // returned as is.
                switch (status)
                {
                    case ConStatus.Connecting:
                    case ConStatus.ConnectionError:
                    case ConStatus.Searching:
                    case ConStatus.Rebooting:
                    case ConStatus.NoDevice:
                        return result;
                }
                ChannelInfo activeChannel = null;

                try
                {
                    List<ChannelInfo> connectedChannels = ConnectedChannels;
                    if (connectedChannels != null)
                        activeChannel = connectedChannels.Find(delegate(ChannelInfo c) { return c.SequenceNumber == conString.channel; });
                    isChannelNameReceptionExceptionPublished = false;
                }
                catch (Exception ex)
                {
                    if (isChannelNameReceptionExceptionPublished == false)
                    {
                        // Published once per run of failures; the next successful read clears the
                        // flag.
                        ExceptionManager.Publish(new CameraParamsReceptionException(
                            conString,
                            "ChannelName",
                            ex));
                        isChannelNameReceptionExceptionPublished = true;
                    }
                }

                if (activeChannel == null)
                    return result;

                return activeChannel.ChannelName;
            }

            set
            {
                base.ChannelName = value;
            }
        }

        public override DeviceProfiles Profiles
        {
            get
            {
                // A null list, left by ResetDeviceConString or GetCopyForChannel, is rebuilt for
                // the current channel on the next read. GetAvaliableProfiles always returns a
                // list, so this getter does not return null.
                if (profiles == null)
                {
                    profiles = GetAvaliableProfiles();
                }
                return profiles;
            }
            set
            {
                profiles = value;

                if (profiles != null)
                {
                    // Stamps the device's current connection string onto an incoming list, cloned
                    // lists included.
                    profiles.ConString = _conString;
                }
            }
        }

        public VideoProfileInfo CurrentProfile
        {
            get
            {
                // When profiles exist but none is current, the current one is restored by matching
                // each profile's Uri against the stored currentProfileUri; no match leaves it
                // null.
                if (this.Profiles != null && this.Profiles.Count > 0 && this.Profiles.Current == null)
                {
                    if (this.deviceTypeSpecificParameters != null && !String.IsNullOrEmpty(this.deviceTypeSpecificParameters.currentProfileUri))
                    {
                        this.Profiles.Current = this.Profiles.Find(delegate(VideoProfileInfo pf) { return pf.Uri == this.deviceTypeSpecificParameters.currentProfileUri; });
                    }
                }

                return this.Profiles.Current;
            }

            set
            {
                // Goes through Profiles, so setting this after Profiles was cleared rebuilds the
                // list first.
                this.Profiles.Current = value;
            }
        }

        public override CameraNetworkSettings NetworkSettings
        {
            get
            {
                // Null without a context. The setter writes to the context when there is one, and
                // always to the base field.
                if (nvrDeviceContext == null)
                    return null;

                return nvrDeviceContext.NetworkSettings;
            }

            set
            {
                // The context receives a new NVRNetworkSettings built from the value, and only
                // when the value differs from what the context holds.
                if (nvrDeviceContext != null && nvrDeviceContext.NetworkSettings != value)
                    nvrDeviceContext.NetworkSettings = new NVRNetworkSettings(value);

                base.NetworkSettings = value;
            }
        }

        public override Byte[] MacAddress
        {
            get
            {
                // MacAddress, FirmwareVersion and WebServerVersion read only the context, so they
                // are null before registration even when the base field was set.
                if (nvrDeviceContext == null)
                    return null;

                return nvrDeviceContext.MACAddress;
            }

            set
            {
                if (nvrDeviceContext != null)
                    nvrDeviceContext.MACAddress = value;

                base.MacAddress = value;
            }
        }

        public override FirmwareVersion FirmwareVersion
        {
            get
            {
                if (nvrDeviceContext == null)
                    return null;

                return nvrDeviceContext.FirmwareVersion;
            }

            set
            {
                if (nvrDeviceContext != null)
                    nvrDeviceContext.FirmwareVersion = value;

                base.FirmwareVersion = value;
            }
        }

        public override FirmwareVersion WebServerVersion
        {
            get
            {
                if (nvrDeviceContext == null)
                    return null;

                return nvrDeviceContext.WebServerVersion;
            }

            set
            {
                if (nvrDeviceContext != null)
                    nvrDeviceContext.WebServerVersion = value;

                base.WebServerVersion = value;
            }
        }

        public override UInt32 ChannelNum
        {
            get
            {
                // Zero without a context; the setter writes to the context only when the count
                // differs.
                if (nvrDeviceContext == null)
                    return 0;

                return nvrDeviceContext.ChannelTotal;
            }

            set
            {
                if (nvrDeviceContext != null && nvrDeviceContext.ChannelTotal != value)
                    nvrDeviceContext.ChannelTotal = value;

                base.ChannelNum = value;
            }
        }

        public List<ChannelInfo> ConnectedChannels
        {
            get
            {
                // An empty list rather than null, so callers can search it without a null check.
                if (nvrDeviceContext == null)
                    return new List<ChannelInfo>();

                return nvrDeviceContext.ConnectedChannels;
            }
        }


        #region PTZ

        /// <summary>
        /// This device reports no pan, tilt, zoom, focus, auto focus, brush or lamp support, and
        /// ptzCtrl below returns null.
        /// </summary>
        public override Boolean isPanSupported
        {
            get { return false; }
        }

        public override Boolean isTiltSupported
        {
            get { return false; }
        }

        public override Boolean isZoomSupported
        {
            get { return false; }
        }

        public override Boolean isFocusSupported
        {
            get { return false; }
        }

        public override Boolean isAutoFocusSupported
        {
            get { return false; }
        }

        public override Boolean isBrushSupported
        {
            get { return false; }
        }

        public override Boolean isLampSupported
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// Motion detection, sensors and electronic PTZ are reported as unsupported as well.
        /// </summary>
        public override Boolean IsMotionDetectorSupport
        {
            get { return false; }
        }

        public override Boolean IsSensorSupport
        {
            get { return false; }
        }

        public override Boolean isEPTZSupported
        {
            get { return false; }
        }

        public override IAMPTZ ptzCtrl
        {
            get { return null; }
        }

        #endregion


        #region Конструкторы
        public Device()
        {
            // Marks the instance as an NVR channel and sets the reboot interval to 60 seconds.
            _type = CamType.NVR;
            _rebootInterval = new TimeSpan(0, 0, 60);
        }

        public Device(ConString conString, UInt32 channelNum, CameraNetworkSettings networkSettings)
            : this()
        {
            // Set first: with no context yet, the conString setter only stores the value.
            this.conString = conString;

            _macAddress = networkSettings.MACAddress;
            // The camera ID is the MAC address here, while the search-result constructor uses the
            // serial number.
            _CamID = _macAddress;
            _camModel = networkSettings.CameraModel;
            // Setting DeviceName reads nvrDeviceContext and registers the channel. By then
            // conString and the model are stored, so registration copies that model.
            DeviceName = networkSettings.CameraName;
            this.channelNum = channelNum;

            // The context is registered by now, so the settings go both to it and to the base
            // field. The CameraSeries write goes to whatever settings the getter returns.
            NetworkSettings = networkSettings;
            NetworkSettings.CameraSeries = _type;
        }

        public Device(NVRSearchInfo searchInfo)
            : this()
        {
            // The context is still unregistered, so this only stores the new string.
            conString = new ConString 
            {
                ip = searchInfo.IPAddress,
                port = (UInt16)searchInfo.DataPort,
                HttpPort = (UInt16)searchInfo.WebPort,
                login = searchInfo.Login,
                password = searchInfo.Password,
                channel = searchInfo.Channel
            };
            
            _macAddress    = searchInfo.MacAddress;
            _camModel      = searchInfo.Model;
            _CamID         = searchInfo.SerialNumber;
            deviceName     = searchInfo.Name;
            channelNum     = (UInt32)searchInfo.ChannelTotal;

            // Reading NetworkSettings registers the channel, with conString and the model already
            // set. These writes need that registration, since the getter returns null without a
            // context.
            NetworkSettings.CameraModel  = _camModel;
            NetworkSettings.Mask         = searchInfo.Mask;
            // A copy, so later changes to the device's connection string do not alter the stored
            // settings.
            NetworkSettings.conString    = (ConString)conString.Clone();
            NetworkSettings.MACAddress   = _macAddress;
            NetworkSettings.CameraName   = deviceName;
            NetworkSettings.Gateway      = searchInfo.Gateway;
        }
        #endregion


        #region Реализация методов интерфейса IAMDevice
        public override HHERR_CODE Connect(ConString conString)
        {
            // During a reboot the request is remembered in _needConnectFl, and an error is
            // returned instead of connecting.
            if (_status == ConStatus.Rebooting)
            {
                _needConnectFl = true;
                return HHERR_CODE.HHNET_COM_ERROR;
            }

            if (_status == ConStatus.Connected)
                return HHERR_CODE.HHERR_NOERROR;
            
            securityLevel = UserSecurityLevelType.Unknown;
            // The caller's string is copied, so later edits on the caller's side do not reach this
            // device; base.Connect still receives the caller's instance.
            this.conString = (ConString)conString.Clone();

            HHERR_CODE result = base.Connect(conString);
            status = ConStatus.Connecting;

            if (result == HHERR_CODE.HHERR_NOERROR)
            {
                try
                {
                    // Without a context the connect fails with a communication error, and the
                    // result check below skips the rest.
                    if (nvrDeviceContext == null)
                        result = HHERR_CODE.HHNET_COM_ERROR;
                    else
                    {
                        if (nvrDeviceContext.NetworkSettings.conString != null)
                        {
                            // Changed credentials are pushed into the context before it connects,
                            // so it logs in with the new ones.
                            if (nvrDeviceContext.NetworkSettings.conString.login != this.conString.login ||
                                nvrDeviceContext.NetworkSettings.conString.password != this.conString.password)
                            {
                                nvrDeviceContext.ResetConnectParams(this.conString);
                            }
                        }

                        nvrDeviceContext.Connect();
                    }
                    

                    if (result == HHERR_CODE.HHERR_NOERROR)
                    {
                        if (log.IsDebugEnabled)
                            log.DebugFormat("Выполнено успешное подключение: ip={0}, port={1}, channel={2}", this.conString.ip,
                                                                                                             this.conString.port,
                                                                                                             this.conString.channel);

                        
                        // The RTSP port comes from the device configuration; a missing
                        // configuration throws here and ends up as CameraConnectionException.
                        this.videoOptions.RtspPort = this.deviceConfiguration.RtspPort;

                        if (deviceTypeSpecificParameters != null)
                        {
                            // Stored settings restore the transport protocol and the chosen
                            // profile, which is matched by name against the stored
                            // currentProfileUri.
                            videoOptions.TransportProtocolType = deviceTypeSpecificParameters.transportProtocolType;
                            this.CurrentProfile = Profiles.Find(delegate(VideoProfileInfo p) { return p.Name == this.deviceTypeSpecificParameters.currentProfileUri; });
                        }

                        // The device's status follows the context's connection status.
                        this.status = nvrDeviceContext.ConnectionStatus;
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    this.status = ConStatus.ConnectionError;
                    // Failures become CameraConnectionException carrying the ip and login, after
                    // the status is set to ConnectionError.
                    throw new CameraConnectionException(conString.ip, conString.login, ex);
                }
            }

            // Reached on each non-throwing path past the two early returns, whether or not the
            // connect succeeded: the reboot flag is cleared and awaitReconnectEvent is signalled
            // for anything waiting on it.
            NeedReboot = false;
            awaitReconnectEvent.Set();

            return result;
        }

        public void ResetDeviceConString(ConString newConString)
        {
            lock (syncObject)
            {
                if (newConString != _conString)
                {
                    if (nvrDeviceContext != null)
                    {
                        // The context gets the whole new string and the status follows it; of the
                        // new string, only the channel is copied into _conString below.
                        nvrDeviceContext.ResetConnectParams(newConString);
                        status = nvrDeviceContext.ConnectionStatus;
                    }

                    if (_conString.channel != newConString.channel)
                    {
                        // A channel change first closes the current connection and stream, since
                        // they belong to the old channel.
                        if (status != ConStatus.Disconnected)
                            Disconnect();

                        _conString.channel = newConString.channel;
                    }

                    // Clearing Profiles and then setting CurrentProfile makes the Profiles getter
                    // rebuild the list for the new channel at once, with no current profile.
                    Profiles = null;
                    CurrentProfile = null;

                    if (videoOptions.StreamInfo != null)
                    {
                        // A fresh StreamInfo drops the format, resolution and codec data learned
                        // from the old source.
                        videoOptions.StreamInfo = new StreamInfo();
                    }
                }
            }
        }


        public String GetDeviceModel(ConString conString)
        {
            try
            {
                // Any failure, a missing context included, yields an empty string.
                return nvrDeviceContext.GetDeviceModel(conString);
            }
            catch
            {
                //empty
            }

            return "";
        }

        public override HHERR_CODE FillCamInfo()
        {
            try
            {
                // A missing context and a failed query both surface as
                // CameraParamsReceptionException.
                nvrDeviceContext.FillDeviceInfo();

                return HHERR_CODE.HHERR_NOERROR;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "CamInfo", ex);
            }
        }

        public override void ConfigureVideo(Object settings) 
        {
            // Settings of another type throw InvalidCastException.
            SetVideoConfig((BDRSeriesVideoOptions)settings);
        }
        
        public override Boolean TryGetForm(SettingsCategory type, out ISettingsChangedNotifier form)
        {
            form = null;

            try
            {
                switch (type)
                {
                    // Image options have no form for this series: a message box is shown, and true
                    // is returned with form left null.
                    case SettingsCategory.ImageOptions:
                        MessageBox.Show(String.Format(Messages.Msg_NotImplemented, CamModel),
                                    Messages.ConfigureImage,
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);

                        return true;

                    case SettingsCategory.VideoOptions:
                        form = new VideoSetForm(videoOptions, this);
                        // The form's save requests are forwarded to this device's
                        // SaveSettingsNeeded handlers.
                        form.SaveSettingsNeeded += this.SaveSettingsNeeded;

                        return true;
                }

                // Other categories are left to the base class; any exception, from here or from
                // the base, is wrapped with the category.
                return base.TryGetForm(type, out form);
            }
            catch(Exception e) 
            {
                throw new GetFormException(conString, type, e);
            }
        }

        public override HHERR_CODE GetVideoStream()
        {
            HHERR_CODE result = HHERR_CODE.HHERR_NOERROR;
            // Waits up to 10 seconds for the stream lock; a timeout throws before the try, so
            // there is nothing to release.
            Boolean lockTaken = Monitor.TryEnter(videoStreamLockObject, 10000);
            if (!lockTaken)
                throw new CameraStreamReceivingException(conString, new TimeoutException());

            try
            {
                // An inactive channel is refused; the catch below wraps that exception like any
                // other failure.
                if (!nvrDeviceContext.IsChannelActive((Int32)_conString.channel))
                    throw new NotActiveChannelException(_conString);

                // A previous stream failure is cleared, so a new attempt starts from Connected.
                if (status == ConStatus.Error)
                    status = ConStatus.Connected;

                // A stream that is already open is kept; the finally still releases the lock.
                if (streamSource != null)
                    return result;

                // Automatic transport is resolved to the default, TCP, before the source is built.
                if (videoOptions.TransportProtocolType == NET_PROTOCOL_TYPE.RTSP_AUTO)
                    videoOptions.TransportProtocolType = videoOptions.DefaultTransportProtocolType;

                streamSource = new RTSPSource(CurrentProfile.Uri, this._conString, StreamInfo);

                // The format is checked right after the source is built. NONE counts as a failure,
                // so the catch disposes the source.
                if (StreamInfo.VideoFormat == StreamFormat.NONE)
                    throw new UnknownStreamVideoFormatException(_conString);

                // Handlers are attached and counters reset before Start, so frames and state
                // changes delivered after Start reach them.
                streamSource.NewFrame               += StreamSource_NewFrame;
                streamSource.CameraStreamStateChanged += CameraStreamStateChanged;
                videoOptions.StreamInfo.InitCounts();
                streamSource.Start();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // On failure the status becomes Error, and a partly built source is disposed and
                // cleared, so the next call builds a new one.
                status = ConStatus.Error;

                if (streamSource != null)
                {
                    try
                    {
                        streamSource.Dispose();
                    }
                    catch
                    {
                        //empty
                    }
                    finally
                    {
                        streamSource = null;
                    }
                }

                throw new CameraStreamReceivingException(conString, ex);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(videoStreamLockObject);
            }

            return result;
        }

        public override IAMPlayer GetVideoPlayer()
        {
            // When not connected the device connects first, and a failed connect throws.
            if (_status != ConStatus.Connected)
                if (Connect() != HHERR_CODE.HHERR_NOERROR)
                    throw new NotConnectedCameraUsedException();

            IAMPlayer result = null;

            try
            {
                DateTime origin = DateTime.Now;
                // Polls every 100 ms while the stream is starting or StreamInfo has no width, and
                // gives up after about 10 seconds. CloseVideoStream resets the resolution to 0x0,
                // so a new stream is awaited here.
                while (VideoStreamState == StreamState.Starting || StreamInfo.Resolution.Width == 0)
                {
                    Thread.Sleep(100);
                    if ((DateTime.Now - origin).TotalSeconds > 10)
                        break;
                }

                // Still starting after the wait means the stream parameters never arrived.
                if (VideoStreamState == StreamState.Starting)
                    throw new UnknownStreamParamException(_conString);

                // CamResolution may still fill the size from the channel's stream list before this
                // check.
                if (CamResolution.Width == 0)
                    throw new UnknownStreamVideoResolutionException(_conString);

                // Audio is wanted when either listening or talking is on; cropping follows the
                // crop flag in SpecialParams.
                result = new GroundPlayer(_conString,
                    StreamInfo,
                    IsAudioOn || IsTalkOn,
                    SpecialParams.IsImageCropEnabled.HasFlag(ImageCrop.Crop),
                    null,
                    true,
                    true);
            }
            catch (ThreadAbortException)
            { 
                //empty
            }
            catch (Exception ex)
            {
                throw new VideoPlayerInitException(_conString, ex);
            }

            return result;
        }

        public override Boolean AuthorizationParamValidate(ConString conStr, Boolean throwException = false)
        {
            // An empty login or password fails without contacting the device.
            if (conStr.login == "" || conStr.password == "")
            {
                return false;
            }

            try
            {
                DevicesResponsesRecipient dev = new DevicesResponsesRecipient(conStr);
                // Credentials are checked with an HTTP GET of the system information page. Only
                // 200 OK counts as valid, and errors give false unless throwException is set.
                CameraResponse resp = dev.GetResponse("/information/sys_info_get", "GET", null, "text/plain");

                return resp.ResponseCode == HttpStatusCode.OK;
            }
            catch (Exception)
            {
                if (throwException)
                    throw;
            }

            return false;
        }

        public override Int32 StartAudio()
        {
            // Only a flag: StreamSource_NewFrame drops audio frames while it is false. Returns 0
            // for success.
            isAudioEnabled = true;

            return 0;
        }

        public override Int32 StopAudio()
        {
            isAudioEnabled = false;

            return 0;
        }

        public override IAMNetworkOptions GetNetworkConfig()
        {
            try
            {
                return nvrDeviceContext.GetNetworkConfig();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "NetworkParams", ex);
            }
        }

        public override void SetNetworkConfig(IAMNetworkOptions networkOptions)
        {
            try
            {
                // Captured first, because ResetDeviceConString updates status from the context.
                ConStatus statusBeforeChange = status;
                if (nvrDeviceContext.SetNetworkConfig(networkOptions))
                {
                    // Only a changed ip or web port leads to a new connection string; the web port
                    // is written into port.
                    if (conString.ip != networkOptions.IP ||
                        conString.port != networkOptions.WebPort)
                    {
                        ConString newConString = (ConString)conString.Clone();
                        newConString.ip = networkOptions.IP;
                        newConString.port = (UInt16)networkOptions.WebPort;
                        ResetDeviceConString(newConString);

                        // If the change knocked a connected device offline, the device must answer
                        // a ping within the reboot-check timeout before reconnecting. Otherwise
                        // ConnectionNotExistsException is thrown and then wrapped.
                        if (statusBeforeChange == ConStatus.Connected && status != ConStatus.Connected)
                        {
                            using (MultiplePing ping = new MultiplePing())
                                if (ping.Send(conString.ip, BDRConstants.REBOOT_CHECK_TIMEOUT_SECONDS * 1000, BDRConstants.DEVICE_PING_ITERATION_TIMEOUT_MILLISECONDS).Status != System.Net.NetworkInformation.IPStatus.Success)
                                    throw new ConnectionNotExistsException(conString.ip);

                            Connect();
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                //empty
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "NetworkParams", ex);
            }
        }

        public override IAMSysOptions GetSysConfig()
        {
            try
            {
                // Device info is refreshed first, so SysOptions reflects the device.
                this.FillCamInfo();

                return nvrDeviceContext.SysOptions;
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "SysConfig", ex);
            }
        }

        public override List<SettingsItemDescription> GetTemplate()
        {
            return nvrDeviceContext.GetTemplate();
        }

        public override HHERR_CODE SetDateTime(DateTime dt)
        {
            HHERR_CODE res = HHERR_CODE.HHERR_NOERROR;

            try
            {
                lock (syncObject)
                {
                    // The time is sent as a query parameter in a GET. A fixed culture formats it,
                    // so the separators do not depend on the application's culture. The response
                    // is ignored, and success means no exception was thrown.
                    nvrDeviceContext.GetResponseJSON(string.Format("/timezone/nvr_time_setup?DateTime={0}", dt.ToString("yyyy/MM/dd HH:mm:ss", new CultureInfo("zh-CN"))),
                                                     "GET");
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, "DateTime", ex);
            }

            return res;
        }

        public override void ReadCameraTypeParameters(MemoryStream stream)
        {
            // The base data comes first and this class's object follows in the same stream, the
            // order in which WriteCameraTypeParameters writes them.
            base.ReadCameraTypeParameters(stream);

            if (deviceTypeSpecificParameters == null)
                deviceTypeSpecificParameters = new DeviceTypeSpecificStoredParameters();
            
            BinaryFormatter formatter = new BinaryFormatter();

            deviceTypeSpecificParameters = (DeviceTypeSpecificStoredParameters)formatter.Deserialize(stream);

            // Stored data without timeouts gets the maximum defaults, which are then applied to
            // the device.
            if (deviceTypeSpecificParameters.networkTimeouts == null)
            {
                deviceTypeSpecificParameters.networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;
            }

            NetworkTimeouts = deviceTypeSpecificParameters.networkTimeouts;
        }

        public override void WriteCameraTypeParameters(MemoryStream stream)
        {
            base.WriteCameraTypeParameters(stream);

            if (deviceTypeSpecificParameters == null)
                deviceTypeSpecificParameters = new DeviceTypeSpecificStoredParameters();

            // Refreshed from live state before writing: the current transport, timeouts and
            // current profile Uri.
            deviceTypeSpecificParameters.transportProtocolType = videoOptions.TransportProtocolType;
            deviceTypeSpecificParameters.networkTimeouts = this.NetworkTimeouts;

            // Needs a current profile; without one this line throws.
            deviceTypeSpecificParameters.currentProfileUri = this.CurrentProfile.Uri;

            BinaryFormatter formatter = new BinaryFormatter();
            formatter.Serialize(stream, deviceTypeSpecificParameters);
        }

        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            try
            {
                // Asks the device configuration for the login's level on this channel; a missing
                // configuration surfaces as CameraParamsReceptionException.
                return deviceConfiguration.GetUserSecurityLevel(_conString.login, (Int32)_conString.channel);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "SecurityLevel", ex);
            }
        }

        public override IAMRecorder GetRecorder()
        {
            return null;
        }

        public override IAMCamera GetCopyForChannel(UInt32 channel)
        {
            // Clone gives the copy its own connection string, so setting the channel here does not
            // touch this device.
            Device result = (Device)this.Clone();

            result.conString.channel = channel;
            // Profiles cloned for the old channel are discarded and rebuilt for the new one.
            result.Profiles = null;
            result.CurrentProfile = null;

            return result;
        }

        public override Object Clone()
        {
            // A new instance rather than a memberwise copy, so the stream source, event handlers
            // and context are not shared. The copy starts disconnected and unregistered, with
            // default video options: TCP and RTSP port 554.
            Device result = new Device();

            result.nvrDeviceContext = null;

            result._conString = (ConString)this.conString.Clone();
            result._status = ConStatus.Disconnected;
            // Read through CamModel, which may query the context or the device when no model is
            // stored.
            result._camModel = this.CamModel;

            if (this.deviceTypeSpecificParameters != null)
                result.deviceTypeSpecificParameters = (DeviceTypeSpecificStoredParameters)this.deviceTypeSpecificParameters.Clone();

            // _conString is assigned before Profiles, so the cloned list is stamped with the
            // copy's connection string.
            if (this.profiles != null)
                result.Profiles = (DeviceProfiles)this.profiles.Clone();

            result.CurrentProfile = this.CurrentProfile;
            
            return result;
        }

        public override void CloseVideoStream()
        {
            // Waits up to 10 seconds for the stream lock but continues even without it, and
            // releases the lock only if it was taken.
            Boolean lockTaken = Monitor.TryEnter(videoStreamLockObject, 10000);

            try
            {
                base.CloseVideoStream();
                
                if (streamSource != null)
                {
                    // Set for the duration of the teardown, so CameraStreamStateChanged ignores an
                    // Error the stopping source may report.
                    isSourceDisconnected = true;

                    // Frames are unhooked before the stop signal, so none arrive during teardown.
                    // After the state handler is unhooked, the source gets 250 ms before disposal.
                    streamSource.NewFrame               -= StreamSource_NewFrame;
                    streamSource.SignalToStop();
                    streamSource.CameraStreamStateChanged -= CameraStreamStateChanged;
                    Thread.Sleep(250);
                    streamSource.Dispose();
                    streamSource = null;

                    isSourceDisconnected = false;
                }
            }
            catch (ThreadAbortException)
            {
                //empty
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamDisconnectException(_conString, ex));
            }
            finally 
            {
                // Stream parameters are reset on every exit, so the next GetVideoStream and
                // GetVideoPlayer wait for a new source to fill them; GetVideoPlayer polls on the
                // 0x0 resolution.
                StreamInfo.VideoFormat          = 
                StreamInfo.AudioFormat          = StreamFormat.NONE;
                StreamInfo.Resolution           = new VideoResolution();
                StreamInfo.VideoBitrate         =
                StreamInfo.AudioBitrate         = 0;
                StreamInfo.AudioSamplesPerSec   =
                StreamInfo.AudioChannels        = 0;
                StreamInfo.VideoCodecExtraData  =
                StreamInfo.AudioCodecExtraData  = null;


                if (lockTaken)
                    Monitor.Exit(videoStreamLockObject);
            }
        }

        public override HHERR_CODE Disconnect()
        {
            try
            {
                // Failures of the base disconnect are published rather than thrown, and the stream
                // is closed either way.
                base.Disconnect();
            }
            catch (ThreadAbortException)
            {
                //empty
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CamDisconnectException(_conString, ex));
            }

            CloseVideoStream();

            // While a reboot is pending the status is left as it is; Disconnect always reports
            // success.
            if (!_needReboot)
            {
                try
                {
                    status = ConStatus.Disconnected;
                }
                catch (ThreadAbortException)
                {
                    //empty
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new CamDisconnectException(_conString, ex));
                }
            }

            return HHERR_CODE.HHERR_NOERROR;
        }

        public override void SetDefaultParameter(Boolean saveNetworkSettings = false, Boolean waitForAvialability = true)
        {
            try
            {
                // The context resets the device's settings for this channel; true means the reset
                // was made.
                if (nvrDeviceContext.SetDefaultParameter(saveNetworkSettings, (Int32)conString.channel))
                {
                    // A reconnect is requested only when the caller waits for availability. Then
                    // the device is disconnected, switched to the default connection string and
                    // given 5 seconds.
                    if(waitForAvialability)
                        NeedReconnect = true;

                    Disconnect();

                    // GetDefaultConnectOptions returns null without a device configuration; this
                    // line then throws, which surfaces as SetDefaultCameraParameterException.
                    conString = (ConString)GetDefaultConnectOptions().DefaultConString.Clone();

                    Thread.Sleep(5 * 1000);
                }
            }
            catch (ThreadAbortException)
            {
                //empty
            }
            catch (Exception ex)
            {
                throw new SetDefaultCameraParameterException(conString, ex);
            }
        }

        public override IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            if (deviceConfiguration != null)
            {
                IAMDefaultConnectOptions result = deviceConfiguration.GetDefaultConnectOptions();

                // Defaults the device lacks are taken from the current string, and the channel is
                // always the current one. An empty ip or a zero port is filled in: a default port
                // 0 with a current port 8000 gives 8000.
                if (String.IsNullOrEmpty(result.DefaultConString.ip))
                    result.DefaultConString.ip = conString.ip;

                if (result.DefaultConString.port == 0)
                    result.DefaultConString.port = conString.port;

                result.DefaultConString.channel = conString.channel;

                return result;
            }

            return null;
        }

        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, Boolean sendRequestToDevice=true, Boolean waitForAvialability = true)
        {
            Int32 rebootTime = 0;

            if (sendRequestToDevice)
            {
                try
                {
                    // A reconnect after the reboot is wanted only if the device is connected now.
                    NeedReconnect = status == ConStatus.Connected;

                    if (nvrDeviceContext.Reboot((Int32)conString.channel))
                    {
                        // An accepted reboot request costs 5 seconds here, which is taken off the
                        // reboot interval below: 60 s becomes 55 s.
                        rebootTime = 5*1000;

                        Thread.Sleep(rebootTime);
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new CameraRebootException(OldConString, ex);
                }
            }

            // Without waiting for availability, the device is only disconnected.
            if (waitForAvialability)
                DisconnectAndStartWaitingForAvialability(rebootInterval.Subtract(TimeSpan.FromMilliseconds(rebootTime)), connectInterval);
            else
                Disconnect();
        }

        public override List<MotionDetectorConfig> GetMotionDetectorConfigList()
        {
            // Not supported by this series: shows a message and returns null.
            MessageBox.Show(String.Format(Messages.Msg_NotImplemented, CamModel),
                        Messages.GetMotionDetectorConfigList,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Asterisk);

            return null;
        }

        public override IAMImageOptions SetDefaultImageSet()
        {
            return null;
        }

        public static void FindDevices(UInt32 searchTimeOut, DeviceFoundDelegate onDeviceFound, Action onSearchCompleted, IPAddress[] hosts = null)
        {
        }

        public override IAMTextOverlay GetOSDConfig()
        {
            return null;
        }

        public override HHERR_CODE SetOSDConfig(IAMTextOverlay opt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }

        public override IAMImageOptions GetImageOptions()
        {
            return null;
        }

        public override void SetImageOptions(IAMImageOptions opt)
        {
        }

        public override void SetSysConfig(IAMSysOptions opt)
        {
        }

        public override IAMVideoOptions GetVideoConfig()
        {
            return videoOptions;
        }

        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            // Only the transport protocol is taken from the given options; options of another type
            // throw InvalidCastException.
            videoOptions.TransportProtocolType = ((BDRSeriesVideoOptions)opt).TransportProtocolType;

            return HHERR_CODE.HHERR_NOERROR;
        }

        public override List<UserOptions> GetUserConfig()
        {
            return null;
        }

        public override HHERR_CODE SetUserConfig(List<UserOptions> opt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }

        public override List<FrameStream> GetFrameStreams(TimeSpanBound interval, out DataTable descriptor, Boolean snapshot)
        {
            if (snapshot)
                throw new ArgumentException("snapshot");

            // The base call supplies the descriptor table, which the context fills with this
            // channel's streams in the interval.
            base.GetFrameStreams(interval, out descriptor, snapshot);

            try
            {
                return nvrDeviceContext.GetFrameStreams((Int32)conString.channel, interval, descriptor, snapshot);
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new RemoteFileSearchException(conString, interval, ex);
            }
        }

        #endregion

        #region Приватные методы

        private void StreamSource_NewFrame(Object sender, StreamFrame frame)
        {
            // Audio frames are dropped until StartAudio enables audio; all other frames go to the
            // frame handlers first.
            if (frame.IsAudio && !isAudioEnabled)
                return;

            try
            {
                OnFrameRecived(this, frame);

                if (isPictureCapturingOn && frame.IsVideo)
                {
                    lock (pictureBuffer)
                    {
                        // A key frame empties the capture buffer, so the buffer holds the latest
                        // I-frame followed by the frames after it.
                        if (frame.Type == FrameType.VideoI)
                            if (pictureBuffer.Count > 0)
                                pictureBuffer.Clear();

                        // Exactly Length bytes are copied into a new array, so the buffer does not
                        // hold frame.Content itself.
                        Byte[] news = new Byte[frame.Length];
                        Buffer.BlockCopy(frame.Content, 0, news, 0, frame.Length);
                        pictureBuffer.Add(news);
                    }
                }
            }
            catch (ThreadAbortException)
            {
                //empty
            }
            catch (Exception ex)
            {
                throw new FrameReceivingException(_conString, ex);
            }
        }

        private DeviceProfiles GetAvaliableProfiles()
        {
            // Always returns a list, which is empty when the channel's stream descriptors are
            // missing.
            DeviceProfiles result = new DeviceProfiles(this.conString);
            IChannelItem channelInfo =  ChannelInfo;

            if (channelInfo != null)
            {
                IStreamItem mainStreamInfo = channelInfo.Streams.Find(delegate(IStreamItem s) { return s.IsMain; });

                if (mainStreamInfo != null)
                {
                    // The main stream becomes profile M, with a Uri of "CH", the channel number in
                    // two digits and "M": channel 3 gives "CH03M", channel 12 gives "CH12M".
                    result.Add(new VideoProfileInfo("M") { Name = mainStreamInfo.Name, Uri = String.Format("CH{0}M", conString.channel.ToString("D2")), IsEnable = true });
                }
                else
                    log.WarnFormat(Messages.Log_MainSteamDescriptorMissing, conString.channel, conString.ip, conString.port);

                foreach (IStreamItem item in channelInfo.Streams)
                {
                    // The reference comparison skips only the main item. The first other stream
                    // becomes profile D and the loop stops, so there are at most two profiles.
                    // With no main stream, the first stream becomes D.
                    if ((Object)item != (Object)mainStreamInfo)
                    {
                        result.Add(new VideoProfileInfo("D") { Name = item.Name, Uri = String.Format("CH{0}D", conString.channel.ToString("D2")), IsEnable = true });
                        break;
                    }
                }

                // Streams beyond the profiles built are only logged.
                if (channelInfo.Streams.Count > result.Count)
                    log.WarnFormat(Messages.Log_StreamsMoreThanProfiles, conString.channel, conString.ip, conString.port, channelInfo.Streams.Count, result.Count);
            }
            else
            {
                log.WarnFormat(Messages.Log_SteamsDescriptorMissing, conString.channel, conString.ip, conString.port);
            }



            return result;
        }

        /// <summary>
        /// Profiles are rebuilt only when the Profiles property is cleared.
        /// </summary>
        public override void RefreshAvailableProfiles() { }
        protected override void CameraStreamStateChanged(StreamState state, String note)
        {
            base.CameraStreamStateChanged(state, note);

            // An Error not caused by CloseVideoStream marks the device Reconnect and reopens the
            // stream on a background thread. This handler returns without waiting, and the thread
            // does not keep the process alive.
            if (state == StreamState.Error && (!isSourceDisconnected))
            {
                Note.CameraStatusChangeNote = note;
                base.status = ConStatus.Reconnect;

                Thread reopenThread = new Thread(ReopenStreamSource)
                {
                    Name = "Source reopen thread for device " + _conString.ip,
                    IsBackground = true,
                    CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                    CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture,
                };

                reopenThread.Start();
            }

            // The state is recorded after the reopen thread starts, Error included.
            this.VideoStreamState = state;
        }

        private void ReopenStreamSource()
        {
            try
            {
                Exception fatalEx = null;
                if (streamSource != null)
                {
                    // The fatal error is read before CloseVideoStream disposes and clears the
                    // source.
                    fatalEx = streamSource.FatalError;

                    CloseVideoStream();
                }

                if (fatalEx != null)
                {
                    // A fatal error is reported through the async exception handlers when any are
                    // attached and is published otherwise; the device then stays in Error.
                    if (asyncCallException != null)
                        base.OnAsyncCallException(this, new ExceptionDescription("ReopenCameraSource", new CameraStreamFatalException(_conString, fatalEx)));
                    else
                        ExceptionManager.Publish(new CameraStreamFatalException(_conString, fatalEx));

                    status = ConStatus.Error;
                }
                else
                {
                    log.Warn(String.Format(Messages.Log_StreamAutoRequest,
                                    _conString.ip, _conString.port, _conString.channel,
                                    (MacAddress != null) ? MACAddress.MacAddressToString(MacAddress, ":") : "---"));

                    GetVideoStreamWithConnect(TimeSpan.Zero);
                }
                
            }
            catch (Exception ex)
            {
                // Any failure while reopening leaves the device in Error and is published, since
                // no caller waits on this thread.
                status = ConStatus.Error;
                ExceptionManager.Publish(new CameraStreamFatalException(_conString, ex));
            }
        }
        public override FirmwareFileType[] GetFirmwareFileTypes() { return null; }

        protected override void Dispose(Boolean disposing)
        {
            // Base disposal runs first. The channel is then unregistered under syncObject, with
            // failures ignored and the field cleared regardless, so repeated calls do nothing
            // more.
            base.Dispose(disposing);

            lock (syncObject)
            {
                if (_commonDeviceContext != null)
                {
                    try
                    {
                        NVRProvider.UnregisterChannel(this);
                    }
                    catch
                    {
                        //empty
                    }
                    finally
                    {
                        _commonDeviceContext = null;
                    }
                }
            }
        }
        #endregion



        /// <summary>
        /// Holds the StreamInfo, RTSP port and transport protocol. It is not serialized with the
        /// device; the protocol is kept in deviceTypeSpecificParameters instead.
        /// </summary>
        [NonSerialized]
        private BDRSeriesVideoOptions videoOptions = new BDRSeriesVideoOptions();
        /// <summary>
        /// Guards context registration, ResetDeviceConString, SetDateTime and the unregistration in
        /// Dispose.
        /// </summary>
        private Object syncObject = new Object();
    }
}
