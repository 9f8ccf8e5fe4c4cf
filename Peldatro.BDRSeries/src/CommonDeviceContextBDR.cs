/*
 * Controls a networked recorder over its HTTP JSON interface through a DevicesResponsesRecipient
 * that is created on first use. The model name in NetworkSettings picks a model-specific device
 * configuration the first time DeviceTypeParameters is read. Most operations then delegate to that
 * configuration and return null, empty or false when the model is not recognised. Connect logs in
 * and sets ConnectionStatus to Connected, and the GetResponse helpers send nothing until that
 * status is reached. SyncObject serialises connecting, refreshing and device commands, while
 * playback keys and the configuration choice each have their own lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;

using log4net;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Core;
using Peldatro.NVR;
using Peldatro.RecordFileStreamBase;
using Peldatro.WebSourceView;

namespace Peldatro.BDRSeries
{
    [Serializable]
    class CommonDeviceContextBDR : CommonDeviceContext
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The null-conditional covers only a null NetworkSettings; a NetworkSettings that is not a
        /// CameraNetworkSettings makes the cast throw.
        /// </summary>
        public ConString ConString
        {
            get
            {
                return ((CameraNetworkSettings)NetworkSettings)?.conString;
            }
        }

        /// <summary>
        /// Both accessors call FillDeviceInfo first, which may connect to the device on first use,
        /// so reading the firmware can cost a network round trip. The setter stores a clone, so
        /// later changes to the caller's object do not reach the configuration. SysOptions.SysVer
        /// is updated even when no configuration exists.
        /// </summary>
        public override FirmwareVersion FirmwareVersion {
            get {
                FillDeviceInfo();

                return deviceConfiguration?.FirmwareVersion;
            }

            set {
                FillDeviceInfo();

                if (deviceConfiguration != null)
                    deviceConfiguration.FirmwareVersion = (FirmwareVersion) value.Clone();

                SysOptions.SysVer = value.String;
            }
        }

        public bool IsDefaultNetworkSettingsSupported
        {
            get
            {
                return deviceConfiguration?.IsDefaultNetworkSettingsSupported ?? false;
            }
        }

        /// <summary>
        /// A recipient that already exists gets the new aggregator at once. If none exists yet,
        /// devicesResponsesRecipient picks the value up when it creates one.
        /// </summary>
        public INetworkTimeoutAggregator NetworkTimeouts
        {
            get
            {
                return networkTimeouts;
            }
            set
            {
                networkTimeouts = value;

                if (_devicesResponsesRecipient != null)
                {
                    _devicesResponsesRecipient.NetworkTimeouts = networkTimeouts;
                }
            }
        }

        /// <summary>
        /// Built on first read from the current ConString, NetworkTimeouts and MAC address. Later
        /// address changes are pushed into it by ResetConnectParams instead of creating a new one.
        /// </summary>
        protected DevicesResponsesRecipient devicesResponsesRecipient
        {
            get
            {
                if (_devicesResponsesRecipient == null)
                {
                    _devicesResponsesRecipient = new DevicesResponsesRecipient(ConString, NetworkTimeouts, NetworkSettings.MACAddress);
                }

                return _devicesResponsesRecipient;
            }
        }

        /// <summary>
        /// Null unless DeviceTypeParameters holds a DeviceTypeParameters instance, for example when
        /// the model was not recognised.
        /// </summary>
        private IDeviceConfiguration deviceConfiguration
        {
            get
            {
                return (DeviceTypeParameters == null) || !(DeviceTypeParameters is DeviceTypeParameters) ? null : ((DeviceTypeParameters)DeviceTypeParameters).DeviceConfiguration;
            }
        }

        public int RtspPort
        {
            get
            {
                return deviceConfiguration?.RtspPort ?? 0;
            }
        }

        /// <summary>
        /// Double-checked locking creates the parameters once per model choice. The model name is
        /// lower-cased first, so "BDR24VP8" becomes "bdr24vp8" and selects DeviceConfiguration24.
        /// An unknown model leaves the field null, so every read repeats the switch and
        /// deviceConfiguration stays null. SetDefaultParameter clears the field to force a fresh
        /// choice.
        /// </summary>
        public override object DeviceTypeParameters
        {
            get
            {
                if (deviceTypeParameters == null)
                {
                    lock (deviceTypeParametersSyncObject)
                    {
                        if (deviceTypeParameters == null)
                        {
                            switch (NetworkSettings.CameraModel.ToLower())
                            {
                                case "bdr16v":
                                case "bdr16vp":
                                    deviceTypeParameters = new DeviceTypeParameters(this, typeof(DeviceConfiguration16));
                                    break;
                                case "bdr24v":
                                case "bdr24vp8":
                                case "bdr24vp16":
                                    deviceTypeParameters = new DeviceTypeParameters(this, typeof(DeviceConfiguration24));
                                    break;
                            }
                        }
                    }
                }

                return deviceTypeParameters;
            }

            set
            {
                base.DeviceTypeParameters = value;
            }
        }

        // INFO: для сериализации
        public List<IChannelItem> Channels
        {
            // The configuration refreshes only while connected, and gets the minimum refresh
            // interval from BDRConstants. When disconnected it returns the configuration's current
            // list as is. With no configuration it returns a new empty list.
            get
            {
                lock (SyncObject)
                {
                    if (deviceConfiguration != null)
                    {
                        if (ConnectionStatus == ConStatus.Connected)
                            deviceConfiguration.Refresh(TimeSpan.FromSeconds(BDRConstants.CONNECTED_CHANNELS_REFRESH_MIN_INTERVAL_SECONDS));

                        return deviceConfiguration.Channels;
                    }
                }

                return new List<IChannelItem>();
            }
        }

        public override List<ChannelInfo> ConnectedChannels
        {
            // Follows the same refresh rule as Channels, but returns channel info entries.
            get
            {
                lock (SyncObject)
                {
                    if (deviceConfiguration != null)
                    {
                        if (ConnectionStatus == ConStatus.Connected)
                            deviceConfiguration.Refresh(TimeSpan.FromSeconds(BDRConstants.CONNECTED_CHANNELS_REFRESH_MIN_INTERVAL_SECONDS));

                        return deviceConfiguration.ConnectedChannels;
                    }
                }

                return new List<ChannelInfo>();
            }
        }

        private INetworkTimeoutAggregator networkTimeouts;

        private DevicesResponsesRecipient _devicesResponsesRecipient;

        /// <summary>
        /// Guards creating and clearing deviceTypeParameters, separately from SyncObject.
        /// </summary>
        private readonly object deviceTypeParametersSyncObject = new object();

        public CommonDeviceContextBDR(ConString conString)
            : base(conString)
        {
        }

        /// <summary>
        /// The first check runs outside the lock so an already connected context returns at once.
        /// After taking the lock the status is checked again, because another thread may have
        /// connected meanwhile.
        /// </summary>
        public override void Connect()
        {
            if (ConnectionStatus == ConStatus.Connected)
                return;

            lock (SyncObject)
            {
                // В процессе подключения? - ждем
                switch (this.ConnectionStatus)
                {
                    // While another attempt is connecting or reconnecting, this polls every 100 ms
                    // for up to 30 seconds. It throws a timeout if the status has not changed.
                    // Once the status has changed, the switch breaks and falls through to a new
                    // login attempt below.
                    case ConStatus.Connecting:
                    case ConStatus.Reconnect:
                        var status = ConnectionStatus;
                        var dtOfStart = DateTime.Now;

                        while (ConnectionStatus == status)
                        {
                            Thread.Sleep(100);

                            if ((DateTime.Now - dtOfStart).TotalSeconds > 30)
                                break;
                        }

                        if (ConnectionStatus == status)
                            throw new DeviceConnectTimeoutException(ConString);

                        break;
                    // These statuses return without trying to connect. Any other status, such as
                    // ConnectionError, goes on to the login attempt.
                    case ConStatus.VideoLost:
                    case ConStatus.Connected:
                    case ConStatus.Error:
                        return;
                    default:
                        break;
                }

                try
                {
                    // A failed ping marks ConnectionError and returns without throwing. Failures
                    // in the steps below are rethrown after setting the same status.
                    if (NetworkTimeouts.PingEnabled)
                    {
                        if (!ConString.IsHostAccessible(ConString.ip, NetworkTimeouts.PingTimeout, true))
                        {
                            ConnectionStatus = ConStatus.ConnectionError;
                            return;
                        }
                    }

                    int tcpConnectTimeout = NetworkTimeouts.GetHostAccessibleTimeoutByIP(ConString.ip);

                    ConString.IsHostAndPortAccessible(ConString.ip, ConString.port, tcpConnectTimeout);

                    // The recipient is called directly here because GetResponseJSON refuses to
                    // send anything until the status is Connected. A missing VERSION or CH key
                    // keeps the earlier value, and a non-numeric CH makes Convert throw, which the
                    // catch below turns into ConnectionError.
                    var props = devicesResponsesRecipient.GetResponseJSON("/auth/login", "GET", null, "text/plain");
                    string item = "VERSION";
                    if (props.ContainsKey(item))
                        WebServerVersion = new FirmwareVersion(props[item]);
                    item = "CH";
                    if (props.ContainsKey(item))
                        ChannelTotal = Convert.ToUInt32(props[item]);

                    ConnectionStatus = ConStatus.Connected;
                }
                catch (System.Threading.ThreadAbortException)
                {
                }
                catch
                {
                    // Any other failure marks the context as ConnectionError and rethrows the
                    // original exception.
                    ConnectionStatus = ConStatus.ConnectionError;
                    throw;
                }
            }
        }

        /// <summary>
        /// Clears the recipient's stored authentication before the base disconnect. Reading
        /// devicesResponsesRecipient creates a recipient if none exists yet.
        /// </summary>
        public override void Disconnect(int channel = -1)
        {
            devicesResponsesRecipient.ClearAuthenticationParams();

            base.Disconnect();
        }

        /// <summary>
        /// Double-checked on infoFilled, so the device is queried once per fill. If there is no
        /// configuration, or Connect throws, infoFilled stays false and the next call tries again.
        /// SysVer becomes "" when the configuration reports no firmware.
        /// </summary>
        public override void FillDeviceInfo()
        {
            if (!NetworkSettings.infoFilled)
            {
                lock (SyncObject)
                {
                    if (!NetworkSettings.infoFilled && (deviceConfiguration != null))
                    {
                        Connect();
                        deviceConfiguration.FillDeviceInfo();
                        deviceConfiguration.FillNetworkSettings(NetworkSettings);

                        NetworkSettings.infoFilled = true;

                        SysOptions.SysVer = deviceConfiguration.FirmwareVersion != null ? deviceConfiguration.FirmwareVersion.ToString() : "";
                    }
                }
            }
        }

        // Возвращает список потоков с кадрами с данного устройства
        public override List<FrameStream> GetFrameStreams(int channel, TimeSpanBound interval, DataTable descriptor, bool snapshot)
        {
            // Snapshot requests always throw. Other requests delegate to the configuration and
            // return null when there is none.
            if (snapshot)
            {
                throw new NotImplementedException("snapshot notiImplemented");
            }
            else
            {
                if (deviceConfiguration != null)
                    return deviceConfiguration.GetFrameStreams(channel, interval, descriptor);
            }
            return null;
        }

        /// <summary>
        /// Uses a throwaway recipient with minimum default timeouts and no MAC address, so it can
        /// query any address without touching this context's connection. It returns the MODEL
        /// value, or "" when the key is absent.
        /// </summary>
        public virtual string GetDeviceModel(ConString conString)
        {
            DevicesResponsesRecipient recipient = new DevicesResponsesRecipient(conString, NetworkTimeoutAggregator.MinimumDefault, null);

            var props = recipient.GetResponseJSON("/information/sys_info_get", "GET", null, "text/plain");
            string item = "MODEL";
            return props.ContainsKey(item) ? props[item] : "";
        }

        public override IAMNetworkOptions GetNetworkConfig()
        {
            return deviceConfiguration?.GetNetworkInfo();
        }

        /// <summary>
        /// The localisation delegate is assigned to a static member of SettingsItemDescription, so
        /// it applies to every description, not only this template. Items are added in this order:
        /// video, then connection, then camera name. A thread abort returns whatever was collected
        /// so far. Other errors are wrapped in CameraTemplateGettingException, although video-group
        /// errors are already published and swallowed inside FillVideoGroupTemplate.
        /// </summary>
        public List<SettingsItemDescription> GetTemplate()
        {
            var template = new List<SettingsItemDescription>();

            SettingsItemDescription item = null;

            try
            {
                var getLocalizedTextDelegate = new SettingsItemDescription.GetLocalizedTextDelegate(Messages.ResourceManager.GetString);
                SettingsItemDescription.GetLocalizedText = getLocalizedTextDelegate;

                FillVideoGroupTemplate(template);
                FillConnectionGroupTemplate(template);

                item = new SettingsItemDescription()
                {
                    defstrval = DeviceName,
                    name = "CameraTitle",
                    group = "System.",
                    ruPath = "Системные.Имя камеры",
                    enPath = "Systeme.Camera name",
                    type = SettingsItemTypes.Str
                };
                template.Add(item);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception e)
            {
                throw new CameraTemplateGettingException(ConString, e);
            }

            return template;
        }

        /// <summary>
        /// Reads the configuration's ConnectedChannels directly, so no refresh happens here. A
        /// channel counts as active when some entry has SequenceNumber equal to channel.
        /// </summary>
        public override bool IsChannelActive(int channel)
        {
            bool result = false;

            if (deviceConfiguration != null)
            {
                List<ChannelInfo> channels = deviceConfiguration.ConnectedChannels;

                result = (channels != null) && (channels.Find(c => c.SequenceNumber == channel) != null);
            }

            return result;
        }

        // INFO: Резервируем доступ (запись времени в архиве)
        public string PlaybackAuthorityRegister()
        {
            // Reuses the stored key while it is non-empty and was obtained within the last two
            // minutes. For example, a key fetched at 10:00 is returned again at 10:01, but a call
            // at 10:03 requests a new one. PlaybackAuthorityUnregister empties the stored key to
            // force a new request.
            lock (playbackKeyLock)
            {
                //INFO: просим новый ключ не чаще, чем раз в 2 минуты
                if (string.IsNullOrEmpty(storedPlaybackKey) || (DateTime.Now - lastPlaybackKeyRequestTime).TotalMinutes > 2)
                {
                    Dictionary<string, string> props =
                            GetResponseJSON(
                                "/datasearch/playback_authority_register",
                                "GET");

                    storedPlaybackKey = props["KEY"];
                    lastPlaybackKeyRequestTime = DateTime.Now;
                }

                return storedPlaybackKey;
            }
        }

        // INFO: Освобождаем доступ (запись времени в архиве)
        public void PlaybackAuthorityUnregister(string playbackKey)
        {
            // Ignores an empty key. The stored key is cleared only when it is the one being
            // released, so another caller's fresh key survives.
            lock (playbackKeyLock)
            {
                if (!string.IsNullOrEmpty(playbackKey))
                {
                    GetResponseJSON(
                            $"/datasearch/playback_authority_unregister?KEY={playbackKey}",
                            "GET");

                    if (playbackKey == storedPlaybackKey)
                        storedPlaybackKey = "";
                }
            }
        }

        // INFO: Паузим стриминг
        public void PlaybackPause(string playbackKey)
        {
            // Like the other playback commands, this sends nothing when not connected, because
            // GetResponseJSON returns null first.
            GetResponseJSON(
                    $"/datasearch/playback_pause?KEY={playbackKey}",
                    "GET");
        }

        // INFO: Продолжаем стриминг
        public void PlaybackResume(string playbackKey)
        {
            GetResponseJSON(
                    $"/datasearch/playback_pause_return?KEY={playbackKey}",
                    "GET");
        }

        public void PlaybackStart(string playbackKey, DateTime initTime, int direction = 0, double speed = 1)
        {
            try
            {
                // Does nothing without a configuration. A thread abort is rethrown unchanged, and
                // any other error is wrapped in PlaybackStartException with the device IP and
                // start time.
                if (deviceConfiguration != null)
                    deviceConfiguration.PlaybackStart(playbackKey, initTime, direction, speed);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new PlaybackStartException(ConString.ip, initTime, e);
            }
        }

        public void PlaybackStop(string playbackKey)
        {
            GetResponseJSON(
                    $"/datasearch/playback_stop?KEY={playbackKey}",
                    "GET");
        }

        /// <summary>
        /// The command text comes from the model configuration. If it is missing, this throws
        /// before any connection check. The command is sent only while connected, followed by
        /// Disconnect, and otherwise the method returns false.
        /// </summary>
        public override bool Reboot(int channel)
        {
            bool result = false;

            string rebootCommand = "";

            if (deviceConfiguration != null)
                rebootCommand = deviceConfiguration.GetRebootCommandText();

            if (string.IsNullOrEmpty(rebootCommand))
                throw new DeviceRebootCommandNotSpecified(ConString, NetworkSettings.CameraModel);

            lock (SyncObject)
            {
                if (ConnectionStatus == ConStatus.Connected)
                {
                    GetResponseJSON(rebootCommand);
                    log.Debug(string.Format(Messages.Log_SendRebootCommandToDevice, ConString.ip, ConString.port));

                    result = true;

                    Disconnect();
                }
            }

            return result;
        }

        /// <summary>
        /// The new parameters reach an existing recipient only if the base accepted them. A
        /// recipient created later already uses the new ConString.
        /// </summary>
        public override bool ResetConnectParams(ConString conString)
        {
            var result = base.ResetConnectParams(conString);

            if (result && (_devicesResponsesRecipient != null))
                _devicesResponsesRecipient.ResetConnectParams(conString);

            return result;
        }

        /// <summary>
        /// Uses the same pattern as Reboot: the command is required, is sent only while connected,
        /// and is followed by Disconnect. After success the cached device type parameters are
        /// dropped, so the next read chooses the model configuration again.
        /// </summary>
        public override bool SetDefaultParameter(
            bool saveNetworkSettings,
            int channel)
        {
            bool result = false;

            string cmd = "";

            if (deviceConfiguration != null)

                cmd = deviceConfiguration.GetSetDefaultParametersCommandText();

            if (string.IsNullOrEmpty(cmd))

                throw new DeviceSetDefaultParametersNotSpecified(ConString, NetworkSettings.CameraModel);

            lock (SyncObject)
            {
                if (ConnectionStatus == ConStatus.Connected)
                {
                    GetResponseJSON(cmd);
                    result = true;

                    Disconnect();
                }
            }

            if (result)
                lock (deviceTypeParametersSyncObject)
                {
                    deviceTypeParameters = null;
                }

            return result;
        }

        /// <summary>
        /// Returns false and sends nothing when the configuration answers "no update". Otherwise
        /// the text may hold several commands separated by ';'. They are sent in order with a
        /// 15-second pause after each, all under SyncObject, so three commands hold the lock for
        /// about 45 seconds.
        /// </summary>
        public override bool SetNetworkConfig(IAMNetworkOptions networkOptions)
        {
            bool result = false;

            string cmd = "";

            if (deviceConfiguration != null)
                cmd = deviceConfiguration.GetNetworkRestartCommandText(networkOptions);

            if (string.IsNullOrEmpty(cmd))
                throw new DeviceNetworkRestartNotSpecified(ConString, NetworkSettings.CameraModel);

            if (cmd != "no update")
            {
                lock (SyncObject)
                {
                    if (ConnectionStatus == ConStatus.Connected)
                    {
                        var cmds = cmd.Split(';');

                        foreach (var c in cmds)
                        {
                            GetResponseJSON(c);
                            System.Threading.Thread.Sleep(15000);
                        }

                        // Marks the network data stale, both here and in the configuration, so the
                        // next read fetches it from the device again.
                        if (NetworkSettings != null)
                        {
                            NetworkSettings.networkFilled = false;
                        }

                        deviceConfiguration.ReleaseNetworkInfo();

                        result = true;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reading Channels may trigger a refresh. The main stream is the first one flagged IsMain,
        /// and the substream is the first stream that differs from it. A channel with no main
        /// stream therefore has its first stream listed under Profile_Sub. Errors other than thread
        /// aborts are published and swallowed, so the template keeps the items already added.
        /// </summary>
        private void FillVideoGroupTemplate(List<SettingsItemDescription> template)
        {
            try
            {
                List<IChannelItem> channels = Channels;
                int channelTotal = channels.Count;

                foreach (var channel in channels)
                {
                    var mainStream = channel.Streams.Find(s => s.IsMain);

                    if (mainStream != null)
                        FillVideoGroupStreamTemplate(
                            template,
                            $"{"Profile_Main"}.{channel.Number}.",
                            "Profile_Main.",
                            "Профиль_Основной.",
                            channel.Number,
                            channelTotal,
                            mainStream);

                    var substream = channel.Streams.Find(s => s != mainStream);

                    if (substream != null)
                        FillVideoGroupStreamTemplate(
                            template,
                            $"{"Profile_Sub"}.{channel.Number}.",
                            "Profile_Sub.",
                            "Профиль_Вспомогательный.",
                            channel.Number,
                            channelTotal,
                            substream);
                }
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }
        }

        /// <summary>
        /// Setting names carry the channel number, for example "Profile_Main.3.Framerate".
        /// Framerate and bitrate are multi-value items created with channelsTotal as their size
        /// argument. Only the slot indexed by channelNum is filled, and each range runs from 0 up
        /// to the stream's current value.
        /// </summary>
        private void FillVideoGroupStreamTemplate(
            List<SettingsItemDescription> template,
            string settingsNamePrefix,
            string enProfileName,
            string ruProfileName,
            int channelNum,
            int channelsTotal,
            IStreamItem stream)
        {
            string videoEn = "Video.";
            string videoRu = "Видео.";

            string groupEn = videoEn + enProfileName;

            // Resolution is offered as a one-entry enumeration holding only the current value,
            // preselected.
            if (stream.Resolution != null)
                template.Add(
                    new SettingsItemDescription()
                    {
                        group = groupEn,
                        name = settingsNamePrefix + "Resolution",
                        ruPath = videoRu + ruProfileName + "Разрешение",
                        enPath = videoEn + enProfileName + "Resolution",
                        type = SettingsItemTypes.Enumeration,
                        values = new string[] { stream.Resolution.Representation },
                        selvalIndex = 0
                    });

            var item = new SettingsItemDescription(groupEn, settingsNamePrefix + "Framerate", SettingsItemTypes.MulInt, (uint)channelsTotal)
            {
                ruPath = videoRu + ruProfileName + "Частота кадров",
                enPath = videoEn + enProfileName + "Framerate",
                minval = 0,
                maxval = stream.Fps
            };
            item.multiVal[channelNum] = stream.Fps;
            template.Add(item);

            item = new SettingsItemDescription(groupEn, settingsNamePrefix + "Bitrate", SettingsItemTypes.MulInt, (uint)channelsTotal)
            {
                ruPath = videoRu + ruProfileName + "Битрейт",
                enPath = videoEn + enProfileName + "Bitrate",
                minval = 0,
                maxval = stream.Bitrate
            };
            item.multiVal[channelNum] = stream.Bitrate;
            template.Add(item);
        }

        /// <summary>
        /// Adds no items when the configuration reports no network info.
        /// </summary>
        private void FillConnectionGroupTemplate(List<SettingsItemDescription> template)
        {
            try
            {
                IAMNetworkOptions info = GetNetworkConfig();

                if (info != null)
                {
                    string connection = "Connection.";

                    template.Add(new SettingsItemDescription()
                    {
                        Check = info.DHCPOn,
                        name = "DHCPOn",
                        group = connection,
                        ruPath = "Подключение.DHCP вкл/выкл",
                        enPath = "Connection.DHCP on/off",
                        type = SettingsItemTypes.Checkbox
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.IP,
                        name = "IP",
                        group = connection,
                        ruPath = "Подключение.IP адрес",
                        enPath = "Connection.IP address",
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.Subnet,
                        name = "Mask",
                        group = connection,
                        ruPath = "Подключение.Маска подсети",
                        enPath = "Connection.Subnet",
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.Gateway,
                        name = "Gateway",
                        group = connection,
                        ruPath = "Подключение.Шлюз",
                        enPath = "Connection.Gateway",
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.DNS,
                        name = "DNS",
                        group = connection,
                        ruPath = "Подключение.Предпочитаемый DNS",
                        enPath = "Connection.Primary DNS",
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.DNS2,
                        name = "DNS2",
                        group = connection,
                        ruPath = "Подключение.Альтернативный DNS",
                        enPath = "Connection.Secondary DNS",
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        Check = info.DDNSOn,
                        name = "DDNSOn",
                        group = connection,
                        ruPath = "Подключение.DDNS вкл/выкл",
                        enPath = "Connection.DDNS on/off",
                        type = SettingsItemTypes.Checkbox
                    });

                    var provider = new SettingsItemDescription()
                    {
                        name = "DDNSProvider",
                        group = connection,
                        ruPath = "Подключение.DDNS провайдер",
                        enPath = "Connection.DDNS provider",
                        maxlen = 100,
                        type = SettingsItemTypes.Enumeration
                    };

                    // The selected index defaults to 0. It changes only on an exact match with the
                    // device's provider name, so "ChangeIP" selects index 1 and an unknown name
                    // stays at 0.
                    provider.values = new string[] { "IView", "ChangeIP" };
                    provider.SetLocalizedValueNames(new string[] { "DDNSIView", "DDNSChangeIP" });
                    provider.selvalIndex = 0;
                    for (int i = 0; i < provider.values.Length; i++)
                    {
                        if (provider.values[i] == info.DDNSProvider)
                            provider.selvalIndex = i;
                    }

                    template.Add(provider);

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.DDNSDomainName,
                        name = "DomainName",
                        group = connection,
                        ruPath = "Подключение.Домен DDNS",
                        enPath = "Connection.DDNS domain",
                        maxlen = 100,
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.DDNSRegname,
                        name = "RegName",
                        group = connection,
                        ruPath = "Подключение.Имя пользователя DDNS",
                        enPath = "Connection.DDNS user name",
                        maxlen = 100,
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.DDNSPass,
                        name = "RegPwd",
                        group = connection,
                        ruPath = "Подключение.Пароль DDNS",
                        enPath = "Connection.DDNS password",
                        maxlen = 100,
                        type = SettingsItemTypes.Str
                    });

                    // The port range 0x1 to 0xFFFF is 1 to 65535, the valid TCP port numbers.
                    template.Add(new SettingsItemDescription()
                    {
                        defval = info.WebPort,
                        name = "WebPort",
                        group = connection,
                        ruPath = "Подключение.Порт HTTP",
                        enPath = "Connection.HTTP порт",
                        minval = 0x1,
                        maxval = 0xFFFF,
                        type = SettingsItemTypes.Integer
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.PPPOELogin,
                        name = "PPPOELogin",
                        group = connection,
                        ruPath = "Подключение.Логин PPPoE",
                        enPath = "Connection.PPPoE login",
                        maxlen = 100,
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.PPPOEPwd,
                        name = "PPPOEPwd",
                        group = connection,
                        ruPath = "Подключение.Пароль PPPoE",
                        enPath = "Connection.PPPoE password",
                        maxlen = 100,
                        type = SettingsItemTypes.Str
                    });

                    template.Add(new SettingsItemDescription()
                    {
                        defstrval = info.PPPOEIP,
                        name = "PPPOEIP",
                        group = connection,
                        ruPath = "Подключение.IP-адрес PPPoE",
                        enPath = "Connection.PPPoE IP address",
                        maxlen = 0,
                        type = SettingsItemTypes.Str
                    });
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns null without contacting the device unless the status is Connected.
        /// GetResponseJSONObject, GetResponseXML and GetResponse follow the same rule, and all send
        /// text/plain with no body.
        /// </summary>
        internal Dictionary<string, string> GetResponseJSON(string uri, string method = "GET")
        {
            if (ConnectionStatus != ConStatus.Connected)
                return null;

            return devicesResponsesRecipient.GetResponseJSON(uri, method, null, "text/plain");
        }

        public object GetResponseJSONObject(string uri, string method = "GET")
        {
            if (ConnectionStatus != ConStatus.Connected)
                return null;

            return devicesResponsesRecipient.GetResponseJSONObject(uri, method, null, "text/plain");
        }

        internal XDocument GetResponseXML(string uri, string method = "GET")
        {
            if (ConnectionStatus != ConStatus.Connected)
                return null;

            return devicesResponsesRecipient.GetResponseXML(uri, method, null, "text/plain");
        }

        public CameraResponse GetResponse(string uri, string method = "GET")
        {
            if (ConnectionStatus != ConStatus.Connected)
                return null;

            return devicesResponsesRecipient.GetResponse(uri, method, null, "text/plain");
        }

        /// <summary>
        /// Guards storedPlaybackKey and lastPlaybackKeyRequestTime together, so checking a key's
        /// age and replacing the key happen as one step.
        /// </summary>
        private readonly object playbackKeyLock = new object();

        /// <summary>
        /// An empty string means no key is held, which makes the next PlaybackAuthorityRegister
        /// request a new one.
        /// </summary>
        private string storedPlaybackKey = "";

        private DateTime lastPlaybackKeyRequestTime = DateTime.MinValue;
    }
}
