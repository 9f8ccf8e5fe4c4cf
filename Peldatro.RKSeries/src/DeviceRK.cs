/*
 * Drives an RK series camera over HTTP for the BaseCamera framework: connecting, reading and
 * writing network settings, listing users, rebooting, factory reset and firmware upload. Each
 * device call builds a request from the lazily created authorization context, the current
 * conString and the network timeouts, then blocks on its async result. Connect checks reachability
 * and then calls FillCamInfo, which reads the security level, system info and network settings;
 * UpdateNetworkConfig then works out which interface carries the connection and may rewrite
 * _conString with the address and web port the device reports. GetTemplate turns system,
 * connection and user data into settings items, and LoadTemplate applies them back, posting system
 * and network data only when a value differs. Connect, LoadTemplate and UpdateFirmware share
 * awaitReconnectEvent to signal that a connection has come back.
 */
using log4net;
using System;
using System.Linq;
using Peldatro.CameraStream;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Core;
using Peldatro.RKSeries.Requests;

namespace Peldatro.RKSeries
{
    /// <summary>
    /// Camera driver whose capability flags are all false and whose image, video, OSD, time and
    /// system writes are no-ops. The real device traffic is network configuration, user listing,
    /// reboot, reset and firmware upload.
    /// </summary>
    [Serializable]
    public class DeviceRK : BaseCamera
    {
        #region Fields
        /// <summary>
        /// Set when Connect is called while the device is rebooting, so the next Connect reports
        /// Reconnect instead of Connecting. It is not serialized, so a deserialized instance starts
        /// with false.
        /// </summary>
        [NonSerialized]
        protected bool isReconnecting = false;
        /// <summary>
        /// Not serialized; the HttpAuthorizationContext property recreates it on first use, so a
        /// deserialized instance gets a fresh context.
        /// </summary>
        [NonSerialized]
        private HttpAuthorizationContext httpAuthorizationContext;
        /// <summary>
        /// Position in the device's Ethernet list whose IP address equals conString.ip.
        /// CreateNetworkOptions sets it and SetNetworkConfig reads it to pick the LAN entry to
        /// edit; it keeps its previous value when no entry matches.
        /// </summary>
        private int networkInterfaceIndex;
        #endregion

        #region Properties
        /// <summary>
        /// No audio, sensor, PTZ, focus, lamp or motion features are exposed, so callers that check
        /// these flags skip the related calls.
        /// </summary>
        public override bool IsAudioSupported => false;
        public override bool IsOutAudioSupported => false;
        public override bool IsSensorSupport => false;
        public override bool IsOutputSensorSupported => false;
        public override bool isPanSupported => false;
        public override bool isTiltSupported => false;
        public override bool isZoomSupported => false;
        public override bool isFocusSupported => false;
        public override bool isAutoFocusSupported => false;
        public override bool isBrushSupported => false;
        public override bool isLampSupported => false;
        public bool isPTZSupported => false;
        public override bool isEPTZSupported => false;
        public override bool IsMotionDetectorSupport => false;
        /// <summary>
        /// Backed by base fields that Disconnect checks before calling StopAudio and StopOutAudio.
        /// </summary>
        public override bool IsTalkEnabled => isTalkEnabled;
        public override bool IsAudioEnabled => isAudioEnabled;
        /// <summary>
        /// Each get returns a new empty list, profile set or stream info, so changes made to the
        /// result are not kept.
        /// </summary>
        protected override IEnumerable<string> AvaliableKeys => new List<string>();
        public override DeviceProfiles Profiles => new DeviceProfiles();
        public override StreamInfo StreamInfo => new StreamInfo();

        /// <summary>
        /// Lazy accessor that every request constructor here goes through, so the shared context is
        /// created on first use and reused by later requests.
        /// </summary>
        private HttpAuthorizationContext HttpAuthorizationContext
        {
            get
            {
                // The null check also covers the case where the non-serialized field was lost
                // during deserialization.
                if (httpAuthorizationContext == null)
                    httpAuthorizationContext = new HttpAuthorizationContext();
                return httpAuthorizationContext;
            }
        }
        #endregion

        #region .ctor
        /// <summary>
        /// Copied into NetworkOptions.DefaultDHCPOn by CreateNetworkOptions.
        /// </summary>
        [NonSerialized]
        private readonly bool dhcpOnByDefault = true;

        /// <summary>
        /// Base constructor shared by the other constructors through this(). It marks the type and
        /// network series as RK and sets the reboot interval to 120 seconds, which UpdateFirmware
        /// triples.
        /// </summary>
        public DeviceRK() {
            _type = CamType.RKSeries;
            networkSettings.CameraSeries = CamType.RKSeries;
            _rebootInterval = new TimeSpan(0, 0, 120);
        }

        /// <summary>
        /// A null or empty model leaves the model fields as they were after the parameterless
        /// constructor.
        /// </summary>
        public DeviceRK(string camModel = null) : this()
        {
            if (!string.IsNullOrEmpty(camModel))
            {
                _camModel = camModel;
                NetworkSettings.CameraModel = camModel;
            }
        }

        /// <summary>
        /// Builds the camera from discovered device info; the model passes through the model
        /// constructor first and is then also set directly.
        /// </summary>
        public DeviceRK(DeviceInfo deviceInfo) : this(deviceInfo.Model)
        {
            // Null login or password becomes an empty string, so later code can use the
            // credentials without null checks.
            _conString = new ConString
            {
                ip = deviceInfo.IPAddress,
                port = (UInt16)deviceInfo.WebPort,
                channel = deviceInfo.Channel,
                login = deviceInfo.Login ?? "",
                password = deviceInfo.Password ?? ""
            };
            // Uses channel 0 regardless of deviceInfo.Channel, which is only stored in the
            // connection string.
            channelNum = 0;
            DeviceName = deviceInfo.Name;
            _macAddress = deviceInfo.MacAddress;
            // The MAC address doubles as the camera ID.
            _CamID = _macAddress;
            _camModel = deviceInfo.Model;

            // The firmware version is parsed only when the discovery info supplied one; otherwise
            // it is filled later by FillCamInfo from the system info.
            if (!string.IsNullOrEmpty(deviceInfo.FirmwareVersion))
                FirmwareVersion = new RKFirmwareVersion(deviceInfo.FirmwareVersion);

            networkSettings.CameraModel = _camModel;
            networkSettings.CameraName = DeviceName;
            networkSettings.MACAddress = _macAddress;
            networkSettings.conString = _conString;
            // The data port goes to Port and the web port to WebPort; the connection string above
            // uses the web port as its port.
            networkSettings.Port = (UInt16)deviceInfo.DataPort;
            networkSettings.WebPort = (UInt16)deviceInfo.WebPort;
            networkSettings.Mask = deviceInfo.Mask;
            networkSettings.Gateway = deviceInfo.Gateway;
            networkSettings.DNS = deviceInfo.DNS;
        }
        /// <summary>
        /// Copy constructor: this() resets type and reboot interval first, then CopyTo overwrites
        /// them from value, the source.
        /// </summary>
        protected DeviceRK(DeviceRK value) : this()
        {
            CopyTo(value, this);
        }
        #endregion

        #region IAMCamera members
        /// <summary>
        /// Установка соединения
        /// </summary>
        /// <param name="connectingParams">Строка установке соединения</param>
        public override HHERR_CODE Connect(ConString connectingParams)
        {
            // Status is marked as an error before throwing, so observers see the failed attempt
            // even though no request was sent.
            if (connectingParams == null || string.IsNullOrEmpty(connectingParams.ip))
            {
                status = ConStatus.ConnectionError;
                throw new ArgumentNullException(nameof(connectingParams));
            }

            // A repeat call with equal parameters on a live connection returns at once without any
            // device traffic.
            if (status == ConStatus.Connected && _conString.Equals(connectingParams))
                return HHERR_CODE.HHERR_NOERROR;

            // While rebooting, the request is deferred: _needConnectFl asks for a later connect,
            // isReconnecting makes that attempt report Reconnect, and needpolling tells the caller
            // to try again.
            if (status == ConStatus.Rebooting)
            {
                _needConnectFl = true;
                isReconnecting = true;
                return HHERR_CODE.hherr_code_needpolling;
            }

            // The reconnect flag is consumed here, so only the first attempt after a reboot is
            // reported as Reconnect.
            status = isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
            isReconnecting = false;
            // Assigned before the reachability check because every request here is built from
            // conString.
            conString = connectingParams;

            try
            {
                // An unreachable camera returns an error code without throwing and leaves
                // _needConnectFl set so a later connect is requested.
                if (!IsAccessibleCamera(true))
                {
                    _needConnectFl = true;
                    status = ConStatus.ConnectionError;
                    return HHERR_CODE.HHNET_COM_ERROR;
                }
                // Runs before base.Connect because UpdateNetworkConfig, called from it, may
                // replace _conString's IP and ports with the values the device reports, and
                // base.Connect then uses the updated string.
                FillCamInfo();

                base.Connect(_conString);

                status = ConStatus.Connected;
            }
            catch (ThreadAbortException)
            {
                // Thread aborts pass through unwrapped so they are not turned into connection
                // errors.
                throw;
            }
            catch (Exception ex)
            {
                // Any other failure, including one from FillCamInfo, marks a pending connect and
                // is wrapped with the IP and login for the caller.
                _needConnectFl = true;
                status = ConStatus.ConnectionError;
                throw new CameraConnectionException(_conString.ip, _conString.login, ex);
            }

            // Wakes anything waiting for the camera to come back, for example UpdateFirmware's
            // wait after it starts the reboot.
            awaitReconnectEvent.Set();
            
            // A successful connect clears all pending reconnect, reboot and connect requests.
            _needReconnect = false;
            _needReboot = false;
            _needConnectFl = false;

            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Разрыв соединения и освобождение разделяемых ресурсов
        /// </summary>
        public override HHERR_CODE Disconnect()
        {
            // A second Disconnect is a no-op.
            if (_status == ConStatus.Disconnected)
                return HHERR_CODE.HHERR_NOERROR;

            // Failures from each stage add a different value: 1 for base disconnect or audio stop,
            // 4 for the alarm, 16 for the status reset. For example, an audio failure plus an
            // alarm failure gives 5. Every stage is attempted before the total is checked.
            int errorCode = 0;

            try
            {
                // If base.Disconnect throws, the audio stops in the same block are skipped and
                // only code 1 is recorded.
                base.Disconnect();
                if (isAudioEnabled)
                    StopAudio();

                if (isTalkEnabled)
                    StopOutAudio();
            }
            catch (ThreadAbortException)
            {
            }
            catch
            {
                ++errorCode;
            }

            try
            {
                // The alarm is disconnected even when the first stage failed, because it has its
                // own try block.
                AlarmDisconnect();
            }
            catch (ThreadAbortException)
            {
            }
            catch
            {
                errorCode += 4;
            }

            // When a reboot is pending, status and security level are left unchanged so the reboot
            // handling still sees the current state. Otherwise the security level becomes Unknown,
            // so CheckSecurityLevel queries it again after the next connect.
            if (!_needReboot)
            {
                try
                {
                    securityLevel = UserSecurityLevelType.Unknown;
                    status = ConStatus.Disconnected;
                }
                catch (ThreadAbortException)
                {
                }
                catch
                {
                    errorCode += 16;
                }
            }
            // The PTZ controller is dropped in every case, including a pending reboot.
            _ptzCtrl = null;

            // The combined code is carried in the exception message, so a caller can tell which
            // stages failed.
            if (errorCode != 0)
                throw new CamDisconnectException(_conString, new Exception($"Error code: {errorCode}"));

            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Получение данных конфигурации устройства
        /// </summary>
        public override HHERR_CODE FillCamInfo()
        {
            try
            {
                // Fetches the user list, which is a device request that can fail; the level itself
                // comes back as Administrator.
                securityLevel = GetUserSecurityLevel();

                // GetSysConfig also stores the device MAC address in MacAddress as a side effect.
                var sys = (SysOptions) GetSysConfig();

                CamModel = sys.SysModel;
                DeviceName = sys.SysName;
                FirmwareVersion = new RKFirmwareVersion(sys.SysVer);

                // Two requests: the network options and the system info that supplies the MAC
                // address.
                var networkConfig = GetNetworkSettings();
                // Sets the connection method and may update _conString before the flags below mark
                // the network info as filled.
                UpdateNetworkConfig(networkConfig);

                networkSettings.CameraSeries = _type;
                networkSettings.networkFilled = true;
                networkSettings.infoFilled = true;

                // The base result becomes this method's result once the RK-specific fields are
                // set.
                return base.FillCamInfo();
            }
            catch (ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any failure in the steps above, including a failed user or system query, is
                // reported as a parameter reception error for FillCamInfo.
                throw new CameraParamsReceptionException(_conString, "FillCamInfo", ex);
            }
        }

        /// <summary>
        /// Формирует список представлений параметров камеры
        /// </summary>
        /// <returns>Список представлений параметров камеры</returns>
        public override List<SettingsItemDescription> GetTemplate()
        {
            // Only an Administrator level passes; any other level throws
            // PermissionRestrictionException before anything is read.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            var template = new List<SettingsItemDescription>();
            try
            {
                // Assigns a static localizer, so it affects every SettingsItemDescription in the
                // process, not only this template.
                SettingsItemDescription.GetLocalizedText = LogMessages.ResourceManager.GetString;
                SettingsItemDescription siDesc = null;
                string groupStart = "";

                #region System.
                // Each group has its own empty catch: a failed read leaves that group out and the
                // template is returned anyway, possibly empty.
                try
                {
                    var so = (SysOptions)GetSysConfig();

                    groupStart = "System.";
                    // Items carry group "System." and name "CameraTitle"; LoadTemplate matches on
                    // exactly these strings.
                    siDesc = new SettingsItemDescription(groupStart, "CameraTitle", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = so.SysName,
                        maxlen = 32,
                        ruPath = "Системные.Имя камеры",
                        enPath = "System.Camera name"
                    };
                    template.Add(siDesc);
                }
                catch
                {
                }
                #endregion

                #region Connection.
                // If reading fails partway, items added before the failure stay in the template
                // and the rest of the Connection group is left out.
                try
                {
                    var no = (NetworkOptions)GetNetworkConfig();

                    groupStart = "Connection.";
                    // The MAC address is rendered with "-" separators; LoadTemplate has no case
                    // for this name, so it is shown but never written back.
                    siDesc = new SettingsItemDescription(groupStart, "MAC", SettingsItemTypes.Str, channelNum)
                    {
                        ruPath = "Подключение.MAC адрес",
                        enPath = "Connection.MAC address",
                        defstrval = MACAddress.MacAddressToString(no.MAC, "-"),
                        maxlen = 25
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "DHCPOn", SettingsItemTypes.Checkbox, channelNum)
                    {
                        ruPath = "Подключение.DHCP вкл/выкл",
                        enPath = "Connection.DHCP on/off",
                        Check = no.DHCPOn
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "IP", SettingsItemTypes.Str, channelNum)
                    {
                        ruPath = "Подключение.IP адрес",
                        enPath = "Connection.IP address",
                        defstrval = no.IP,
                        maxlen = 25
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "Mask", SettingsItemTypes.Str, channelNum)
                    {
                        ruPath = "Подключение.Подсеть",
                        enPath = "Connection.Subnet",
                        defstrval = no.Subnet,
                        maxlen = 25
                    };
                    template.Add(siDesc);
                    
                    siDesc = new SettingsItemDescription(groupStart, "Gateway", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = no.Gateway,
                        ruPath = "Подключение.Шлюз",
                        enPath = "Connection.Gateway",
                        maxlen = 25
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "DNS", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = no.DNS,
                        ruPath = "Подключение.Предпочитаемый DNS",
                        enPath = "Connection.DNS",
                        maxlen = 25
                    };
                    template.Add(siDesc);
                    siDesc = new SettingsItemDescription(groupStart, "DNS2", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = no.DNS2,
                        ruPath = "Подключение.Альтернативный DNS",
                        enPath = "Connection.Alternative DNS",
                        maxlen = 25
                    };
                    template.Add(siDesc);
                    // Data port range is 18 to 65534. DataPort is nullable, and .Value throws when
                    // it is empty, which ends the Connection group at this point.
                    siDesc = new SettingsItemDescription(groupStart, "DataPort", SettingsItemTypes.Integer, channelNum)
                    {
                        defval = no.DataPort.Value,
                        ruPath = "Подключение.Порт данных",
                        enPath = "Connection.Data port",
                        minval = 18,
                        maxval = 65534
                    };
                    template.Add(siDesc);
                    // Web port range is 80 to 65534; the DDNS port below allows 1 to 65534.
                    siDesc = new SettingsItemDescription(groupStart, "WebPort", SettingsItemTypes.Integer, channelNum)
                    {
                        defval = no.WebPort,
                        ruPath = "Подключение.Порт веб",
                        enPath = "Connection.Web port",
                        minval = 80,
                        maxval = 65534
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "DDNSOn", SettingsItemTypes.Checkbox, channelNum)
                    {
                        Check = no.DDNSOn,
                        ruPath = "Подключение.DDNS вкл/выкл",
                        enPath = "Connection.DDNS on/off"
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "DDNSProvider", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = no.DDNSProvider,
                        ruPath = "Подключение.Адрес провайдера DDNS",
                        enPath = "Connection.DDNS provider address",
                        maxlen = 100
                    };
                    template.Add(siDesc);

                    // The DDNS fields map to differently named NetworkOptions members, for example
                    // DDNSPort to DDNSServerPort; LoadTemplate uses the same pairing.
                    siDesc = new SettingsItemDescription(groupStart, "DDNSPort", SettingsItemTypes.Integer, channelNum)
                    {
                        defval = no.DDNSServerPort,
                        ruPath = "Подключение.Порт DDNS",
                        enPath = "Connection.DDNS port",
                        minval = 1,
                        maxval = 65534
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "DomainName", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = no.DDNSDomainName,
                        ruPath = "Подключение.Домен DDNS",
                        enPath = "Connection.DDNS domain",
                        maxlen = 100
                    };
                    template.Add(siDesc);

                    siDesc = new SettingsItemDescription(groupStart, "RegName", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = no.DDNSRegname,
                        ruPath = "Подключение.Имя пользователя DDNS",
                        enPath = "Connection.DDNS username",
                        maxlen = 100
                    };
                    template.Add(siDesc);
                    siDesc = new SettingsItemDescription(groupStart, "RegPwd", SettingsItemTypes.Str, channelNum)
                    {
                        defstrval = no.DDNSPass,
                        ruPath = "Подключение.Пароль для DDNS",
                        enPath = "Connection.DDNS password",
                        maxlen = 100
                    };
                    template.Add(siDesc);
                }
                catch
                {
                }
                #endregion

                #region Users.
                // Builds one enumeration item from the device user list.
                try
                {
                    var uos = GetUserConfig();

                    groupStart = "Users.";
                    // The array has one slot per device user, in the device's order, and
                    // LoadTemplate writes back by that same index.
                    siDesc = new SettingsItemDescription(groupStart, "UserList", SettingsItemTypes.Enumeration, channelNum)
                    {
                        values = new string[uos.Count()]
                    };
                    for (int i = 0; i < uos.Count(); ++i)
                    {
                        // The format is username:password:level. It must stay in step with the
                        // Split(':') in LoadTemplate, which reads the three parts by position.
                        siDesc.values[i] = string.Concat(uos[i].Username, ":", uos[i].Password, ":", uos[i].Level);
                        // Selects the user with level 1; if several users have level 1 the last
                        // one wins, and if none does selvalIndex keeps its default. For example,
                        // users at levels 1 and 2 give selvalIndex 0.
                        if (uos[i].Level == 1)
                            siDesc.selvalIndex = i;
                    }

                    siDesc.ruPath = "Пользователи.Список пользователей";
                    siDesc.enPath = "Users.User list";
                    template.Add(siDesc);
                }
                catch
                {
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Only failures outside the per-group blocks reach here, since each group swallows
                // its own errors.
                throw new CameraTemplateGettingException(_conString, ex);
            }

            return template;
        }

        /// <summary>
        /// Применить сформированный список представлений параметров камеры
        /// </summary>
        /// <param name="template">Список представлений параметров камеры</param>
        public override HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
        {
            // Same Administrator-only rule as GetTemplate, checked before any progress events are
            // raised.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            // Waits at most 1 ms just to learn whether the event is currently set; the result
            // restores that state at the end.
            var wasWaiting = awaitReconnectEvent.Wait(1);

            // Items with a null group are ignored; the others are bucketed by group name, keeping
            // their order inside each group.
            var groups = new Dictionary<string, List<SettingsItemDescription>>();

            try
            {
                OnTemplateLoadingInProgress(this, 0);
                OnFileUploadInProgress(this, templateName, 0);

                // A duplicate item name within a group is applied twice, and the later value wins.
                foreach (var item in template)
                    if (item.group != null)
                        if (!groups.ContainsKey(item.group))
                        {
                            var descList = new List<SettingsItemDescription>();
                            descList.Add(item);
                            groups.Add(item.group, descList);
                        }
                        else
                            groups[item.group].Add(item);

                OnTemplateLoadingInProgress(this, 5);
                OnFileUploadInProgress(this, templateName, 5);
            }
            catch (Exception ex)
            {
                // Rethrows the caught exception object instead of wrapping it.
                throw ex;
            }

            // Each group's options are read only if the template contains that group. A flag is
            // set only when something must be posted to the device.
            bool needPostSysConfig = false;
            SysOptions so = null;
            bool needPostNetConfig = false;
            NetworkOptions no = null;
            bool needPostUsersConfig = false;
            List<UserOptions> uos = null;

            // Progress runs 0, 5 and 10 while grouping, then 15 for each group read without error
            // (10 if reading failed), then 82, 88 and 100 for each posting pass.
            OnTemplateLoadingInProgress(this, 10);
            OnFileUploadInProgress(this, templateName, 10);

            foreach (var groupName in groups.Keys)
            {
                // Reset to 10 for every group, so the value reported after each group is 15 on
                // success and 10 on failure, not a running total.
                int progressPercent = 10;

                switch (groupName)
                {
                    case "System.":
                        #region System.
                        try
                        {
                            // Reads the current device values and changes only differing fields,
                            // so a template that matches the device posts nothing for this group.
                            so = (SysOptions)GetSysConfig();

                            foreach (var desc in groups[groupName])
                            {
                                switch (desc.name)
                                {
                                    case "CameraTitle":
                                        // A failure to read system options is swallowed and leaves
                                        // needPostSysConfig false, so the system group is neither
                                        // written nor reported as failed.
                                        if (so.SysName != desc.defstrval)
                                        {
                                            so.SysName = desc.defstrval;
                                            needPostSysConfig = true;
                                        }
                                        break;
                                }
                            }
                            // Only reached when reading and applying succeeded.
                            progressPercent += 5;
                        }
                        catch
                        {
                        }
                        break;
                    #endregion

                    case "Connection.":
                        #region Connection.
                        try
                        {
                            // Unlike the system group, a read failure here forces a failed result
                            // (see the catch below).
                            no = (NetworkOptions)GetNetworkConfig();

                            foreach (var desc in groups[groupName])
                            {
                                switch (desc.name)
                                {
                                    case "DHCPOn":
                                        // Each case compares before assigning, so only a real
                                        // difference sets needPostNetConfig.
                                        if (no.DHCPOn != desc.Check)
                                        {
                                            no.DHCPOn = desc.Check;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "IP":
                                        if (no.IP != desc.defstrval)
                                        {
                                            no.IP = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "Mask":
                                        if (no.Subnet != desc.defstrval)
                                        {
                                            no.Subnet = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "Gateway":
                                        if (no.Gateway != desc.defstrval)
                                        {
                                            no.Gateway = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "DNS":
                                        if (no.DNS != desc.defstrval)
                                        {
                                            no.DNS = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "DNS2":
                                        if (no.DNS2 != desc.defstrval)
                                        {
                                            no.DNS2 = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "DataPort":
                                        // DataPort is nullable, so a device that reported no data
                                        // port differs from any template value and gets one
                                        // written.
                                        if (no.DataPort != desc.defval)
                                        {
                                            no.DataPort = desc.defval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "WebPort":
                                        if (no.WebPort != desc.defval)
                                        {
                                            no.WebPort = desc.defval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "DDNSOn":
                                        if (no.DDNSOn != desc.Check)
                                        {
                                            no.DDNSOn = desc.Check;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "DDNSProvider":
                                        if (no.DDNSProvider != desc.defstrval)
                                        {
                                            no.DDNSProvider = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "DomainName":
                                        if (no.DDNSDomainName != desc.defstrval)
                                        {
                                            no.DDNSDomainName = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "RegName":
                                        if (no.DDNSRegname != desc.defstrval)
                                        {
                                            no.DDNSRegname = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "RegPwd":
                                        if (no.DDNSPass != desc.defstrval)
                                        {
                                            no.DDNSPass = desc.defstrval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                    case "DDNSPort":
                                        if (no.DDNSServerPort != desc.defval)
                                        {
                                            no.DDNSServerPort = desc.defval;
                                            needPostNetConfig = true;
                                        }
                                        break;
                                }
                            }
                            progressPercent += 5;
                        }
                        catch
                        {
                            // Setting no to null with the flag true makes SetNetworkConfig throw
                            // ArgumentNullException on every pass, so the flag stays set and the
                            // method ends with CameraTemplateLoadingException.
                            no = null;
                            needPostNetConfig = true;
                        }
                        break;
                    #endregion

                    case "Users.":
                        #region Users.
                        try
                        {
                            // The device list defines how many entries are read from the template,
                            // one per device user.
                            uos = GetUserConfig();

                            foreach (var desc in groups[groupName])
                            {
                                switch (desc.name)
                                {
                                    case "UserList":
                                        // Writes desc.values[i] back over device user i. If the
                                        // template has fewer values than the device has users,
                                        // indexing throws and the catch leaves needPostUsersConfig
                                        // false.
                                        for (int i = 0; i < uos.Count; i++)
                                        {
                                            // A username or password containing ':' splits into
                                            // extra parts and shifts the fields read below.
                                            string[] user = desc.values[i].Split(':');

                                            uos[i].Username = user[0];
                                            uos[i].Password = user[1];
                                            // The level must be an integer string, or
                                            // Convert.ToInt32 throws and the user group is not
                                            // posted.
                                            uos[i].Level = Convert.ToInt32(user[2]);
                                        }
                                        break;
                                }
                            }
                            // Set after any successful read, even when no value changed.
                            needPostUsersConfig = true;

                            progressPercent += 5;
                        }
                        catch
                        {
                        }
                        break;
                        #endregion
                }


                OnTemplateLoadingInProgress(this, progressPercent);
                OnFileUploadInProgress(this, templateName, progressPercent);
            }

            // At most two posting passes; each pass retries only the posts still flagged, and the
            // loop ends early once all flags are clear.
            int nTry = 2;

            for (int i = 0; i < nTry; ++i)
            {

                if (needPostSysConfig)
                {
                    try
                    {
                        // SetSysConfig does nothing in this class, so this flag clears on the
                        // first pass.
                        SetSysConfig(so);
                        needPostSysConfig = false;
                    }
                    catch
                    {
                        needPostSysConfig = true;
                    }
                }
                OnTemplateLoadingInProgress(this, 82);
                OnFileUploadInProgress(this, templateName, 82);

                if (needPostNetConfig)
                {
                    try
                    {

                        // May move _conString to a new IP or web port and may start a disconnect
                        // and reboot wait, so a system post earlier in the same pass still goes to
                        // the old address.
                        SetNetworkConfig(no);
                        needPostNetConfig = false;
                    }
                    catch
                    {
                        needPostNetConfig = true;
                    }
                }
                OnTemplateLoadingInProgress(this, 88);
                OnFileUploadInProgress(this, templateName, 88);

                if (needPostUsersConfig)
                {
                    try
                    {
                        // SetUserConfig here returns no error without contacting the device, so
                        // this flag clears on the first successful pass.
                        needPostUsersConfig = SetUserConfig(uos) != HHERR_CODE.HHERR_NOERROR;
                    }
                    catch
                    {
                        needPostUsersConfig = true;
                    }
                }

                OnTemplateLoadingInProgress(this, 100);
                OnFileUploadInProgress(this, templateName, 100);

                // Stops retrying once every post has succeeded.
                if (!(needPostSysConfig || needPostNetConfig || needPostUsersConfig))
                    break;
            }

            // Puts the reconnect event back into the state observed at entry, so waiters are not
            // released or blocked by the template load.
            if (wasWaiting)
                awaitReconnectEvent.Set();
            else
                awaitReconnectEvent.Reset();

            // A post still flagged after both passes reports the load as failed to both progress
            // listeners and then throws.
            if (needPostSysConfig || needPostNetConfig || needPostUsersConfig)
            {
                OnTemplateLoadingFinished(this, false);
                OnFileUploadFinished(this, templateName, false);
                throw new CameraTemplateLoadingException(_conString);
            }



            OnTemplateLoadingFinished(this, true);
            OnFileUploadFinished(this, templateName, true);
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Получить текущие параметра настроек изображения камеры
        /// </summary>
        /// <returns>Текущие параметры настроек изображения камеры, или null - в случае ошибки</returns>
        public override IAMImageOptions GetImageOptions()
        {
            // Returns default-constructed options without querying the device.
            return new ImageOptions();
        }

        /// <summary>
        /// Задать параметры настроек изображениях камеры
        /// </summary>
        /// <param name="opt">Параметры настроек изображениях камеры</param>
        public override void SetImageOptions(IAMImageOptions opt)
        { }

        /// <summary>
        /// Установить параметры настроек изображения камеры в значения по умолчанию
        /// </summary>
        /// <returns>Параметры настроек изображениях камеры после назначения значений по умолчанию, или null - в случае ошибки</returns>
        public override IAMImageOptions SetDefaultImageSet()
        {
            // No device request; the result is a new default ImageOptions.
            return new ImageOptions();
        }

        /// <summary>
        /// Задать параметры сетевой части
        /// </summary>
        /// <param name="value">Параметры сетевой части</param>
        public override void SetNetworkConfig(IAMNetworkOptions value)
        {
            // A null argument throws immediately, outside the wrapping try block.
            if (value == null)
                throw new ArgumentNullException();

            try
            {
                // Reads the current settings from the device, including the MAC address request.
                var prevSettings = GetNetworkSettings();
                // The copy keeps the device values as read. The fetched object is then edited, and
                // both are passed to the request: the unedited copy first, then the edited one.
                var settingsToSet = (NetworkSettings)prevSettings.Clone();

                // Refreshes _connectionMethod and networkInterfaceIndex from the current device
                // state before deciding which interface to edit.
                UpdateNetworkConfig(prevSettings);

                var opt = (NetworkOptions)value;

                // The new web port goes to every Ethernet entry whatever the connection method.
                // Convert.ToUInt16 throws OverflowException for a negative value or one above
                // 65535, and that is wrapped below.
                prevSettings.EthernetSettings.ForAll(es => es.WebPort = Convert.ToUInt16(value.WebPort));

                // Only the Ethernet entry the connection came in on is edited; other LAN
                // interfaces keep their settings.
                if (_connectionMethod == ConnectionMethods.LAN)
                {
                    // Returns null when the stored index is past the end of the list, in which
                    // case no LAN address fields change.
                    var settings = prevSettings.EthernetSettings.ElementAtOrDefault(networkInterfaceIndex);
                    if (settings != null)
                    {
                        settings.IPAddress = opt.IP;
                        settings.SubnetMask = opt.Subnet;
                        // DHCP, gateway and DNS are written only where the device reported the
                        // field as present, so a missing field is not sent.
                        if (settings.DHCPOn.HasValue)
                            settings.DHCPOn = opt.DHCPOn;
                        if (settings.GatewayAvailable)
                            settings.Gateway = opt.Gateway;
                        if (settings.DNS1Available)
                            settings.DNS1 = opt.DNS;
                        if (settings.DNS2Available)
                            settings.DNS2 = opt.DNS2;
                    }
                }
                else if (_connectionMethod == ConnectionMethods.WiFi)
                {
                    // Over WiFi only the IP address is changed.
                    prevSettings.WifiSettings.IPAddress = opt.IP;
                }
                else if (_connectionMethod == ConnectionMethods.Mobile)
                {
                    // Mobile changes address, mask, gateway and both DNS entries, but not DHCP.
                    prevSettings.MobileSettings.IPAddress = opt.IP;
                    prevSettings.MobileSettings.SubnetMask = opt.Subnet;

                    prevSettings.MobileSettings.Gateway = opt.Gateway;
                    prevSettings.MobileSettings.DNS1 = opt.DNS;
                    prevSettings.MobileSettings.DNS2 = opt.DNS2;
                }
                // PPPoE settings are applied for every connection method.
                prevSettings.PppoeSettings.Enabled = opt.PPPOEOn;
                prevSettings.PppoeSettings.UserName = opt.PPPOELogin;
                prevSettings.PppoeSettings.Password = opt.PPPOEPwd;
                prevSettings.PppoeSettings.IPAddress = opt.PPPOEIP;

                // The request uses conString as it is before the address change below.
                var request = new NetworkConfigRKRequest(HttpAuthorizationContext, conString, networkTimeouts);
                request.SetNetworkOptionsAsync(settingsToSet, prevSettings).GetAwaiter().GetResult();

                // Points the local connection string at the new address and web port so later
                // requests reach the device there; a connection method of Other leaves the string
                // unchanged.
                if (_connectionMethod != ConnectionMethods.Other)
                {
                    if (!string.IsNullOrEmpty(opt.IP))
                        _conString.ip = opt.IP;
                    if (opt.WebPort != 0)
                        _conString.HttpPort = _conString.port = (UInt16)opt.WebPort;
                }
                // Notifies listeners with the options that were requested, after the device
                // accepted them.
                SendCameraSettingsChanged(opt);

                // When a reboot has been flagged, the camera is disconnected and availability is
                // awaited with the configured intervals; the flag is then cleared.
                if (_needReboot)
                {
                    DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                    _needReboot = false;
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(_conString, "SetNetworkConfig", ex);
            }
        }

        /// <summary>
        /// Получить параметры сетевой части
        /// </summary>
        /// <returns>Сетвые параметры, или null - в случае ошибки</returns>
        public override IAMNetworkOptions GetNetworkConfig()
        {
            // Stays an empty NetworkOptions when a thread abort is caught.
            var res = new NetworkOptions();
            try
            {
                var settings = GetNetworkSettings();

                UpdateNetworkConfig(settings);
                res = CreateNetworkOptions(settings);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetNetworkConfig", ex);
            }

            return res;
        }

        /// <summary>
        /// Combines two requests into one settings object: network options, and the MAC address
        /// from the system info. Other failures are wrapped as reception errors.
        /// </summary>
        private NetworkSettings GetNetworkSettings()
        {
            try
            {
                // Both requests use the same authorization context, connection string and
                // timeouts.
                var request = new NetworkConfigRKRequest(HttpAuthorizationContext, conString, networkTimeouts);
                var settings = request.GetNetworkOptionsAsync().GetAwaiter().GetResult();

                //get mac address
                var request_mac = new SystemInfoRKRequest(HttpAuthorizationContext, conString, networkTimeouts);
                // The tuple's second item is the MAC address as a string.
                var sysInfo = request_mac.GetSysOptionsAsync().GetAwaiter().GetResult();
                var mac = MACAddress.StringToMacAddress(sysInfo.Item2);

                // The same MAC address is copied onto every Ethernet entry and onto the WiFi and
                // mobile entries.
                settings.EthernetSettings.ForAll(es => es.MacAddress = mac);
                settings.WifiSettings.MacAddress = settings.MobileSettings.MacAddress = mac;

                return settings;
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(_conString, "GetNetworkSettings", ex);
            }
            // Reached only after a thread abort has been caught above.
            return null;
        }
        /// <summary>
        /// Works out which interface carries the current connection and copies its details into the
        /// local connection string and into networkSettings.
        /// </summary>
        public void UpdateNetworkConfig(NetworkSettings settings)
        {
            // Matches the current IP against Ethernet addresses first, then WiFi, then mobile. An
            // IP found on none, for example a NAT or DDNS address, gives Other.
            if (conString.ip.In(settings.EthernetSettings.Select(es => es.IPAddress).ToArray()))
                _connectionMethod = ConnectionMethods.LAN;
            else if (conString.ip == settings.WifiSettings.IPAddress)
                _connectionMethod = ConnectionMethods.WiFi;
            else if (conString.ip == settings.MobileSettings.IPAddress)
                _connectionMethod = ConnectionMethods.Mobile;
            else
                _connectionMethod = ConnectionMethods.Other;

            // Must follow the classification above, because CreateNetworkOptions picks WiFi or
            // mobile fields by _connectionMethod.
            var networkOptions = CreateNetworkOptions(settings);
            _macAddress = networkOptions.MAC;
            // For Other the device's own address is not usable from here, so the connection string
            // keeps the address the caller supplied.
            if (_connectionMethod != ConnectionMethods.Other)
            {
                if (!string.IsNullOrEmpty(networkOptions.IP))
                    _conString.ip = networkOptions.IP;
                if (networkOptions.WebPort != 0)
                    _conString.HttpPort = _conString.port = (UInt16)networkOptions.WebPort;
            }
                
            networkSettings.MACAddress = networkOptions.MAC;
            // Stores a copy, so later edits to _conString do not change the stored network
            // settings.
            networkSettings.conString = (ConString)_conString.Clone();
            networkSettings.WebPort = _conString.HttpPort;
            networkSettings.Port = _conString.port;
            networkSettings.Mask = networkOptions.Subnet;
            networkSettings.Gateway = networkOptions.Gateway;
            networkSettings.DNS = networkOptions.DNS;
            networkSettings.MulticastIP = networkOptions.MulticastIP;
            // Multicast and DDNS ports are cast to UInt16 to fit the network settings fields.
            networkSettings.MulticastPort = (UInt16)networkOptions.MulticastPort;
            networkSettings.DDNSEnabled = networkOptions.DDNSOn;
            networkSettings.DDNSProvider = networkOptions.DDNSProvider;
            networkSettings.DDNSServerPort = (UInt16)networkOptions.DDNSServerPort;
            networkSettings.DDNSDomain = networkOptions.DDNSDomainName;
            networkSettings.DDNSRegName = networkOptions.DDNSRegname;
            networkSettings.DDNSPassword = networkOptions.DDNSPass;
        }

        /// <summary>
        /// Builds flat NetworkOptions from the interface whose address matches conString.ip;
        /// networkInterfaceIndex is set as a side effect.
        /// </summary>
        public NetworkOptions CreateNetworkOptions(NetworkSettings networkSettings)
        {
            if (networkSettings == null)
                throw new ArgumentNullException(nameof(networkSettings));

            var opt = new NetworkOptions();

            // Counts entries until the first IP match; a match on the third entry sets
            // networkInterfaceIndex to 2. With no match, the index keeps its old value and the
            // Ethernet fields stay at their defaults.
            int i = 0;
            foreach (var settings in networkSettings.EthernetSettings)
                if (conString.ip == settings.IPAddress)
                {
                    opt.IP = settings.IPAddress;
                    opt.Subnet = settings.SubnetMask;
                    opt.Gateway = settings.Gateway;
                    opt.DNS = settings.DNS1;
                    opt.DNS2 = settings.DNS2;
                    opt.DHCPOn = settings.DHCPOn.GetValueOrDefault();
                    opt.MAC = settings.MacAddress;
                    // WebPort is nullable, and .Value throws if the matching entry has none.
                    opt.WebPort = settings.WebPort.Value;
                    networkInterfaceIndex = i;
                    break;
                }
                else
                    ++i;

            // PPPoE fields are filled whichever interface matched.
            opt.PPPOEOn = networkSettings.PppoeSettings.Enabled;
            opt.PPPOELogin = networkSettings.PppoeSettings.UserName;
            opt.PPPOEPwd = networkSettings.PppoeSettings.Password;

            // WiFi and mobile overwrite the address fields; web port and PPPoE stay as set above.
            if (_connectionMethod == ConnectionMethods.WiFi)
            {
                opt.IP = networkSettings.WifiSettings.IPAddress;
                opt.Subnet = networkSettings.WifiSettings.SubnetMask;
                opt.Gateway = networkSettings.WifiSettings.Gateway;
                opt.DNS = networkSettings.WifiSettings.DNS1;
                opt.DNS2 = networkSettings.WifiSettings.DNS2;
                opt.DHCPOn = networkSettings.WifiSettings.DHCPOn.GetValueOrDefault();
                opt.MAC = networkSettings.WifiSettings.MacAddress;
            }
            else if (_connectionMethod == ConnectionMethods.Mobile)
            {
                // The mobile branch does not set DHCPOn, so it keeps whatever value it had before.
                opt.IP = networkSettings.MobileSettings.IPAddress;
                opt.Subnet = networkSettings.MobileSettings.SubnetMask;
                opt.Gateway = networkSettings.MobileSettings.Gateway;
                opt.DNS = networkSettings.MobileSettings.DNS1;
                opt.DNS2 = networkSettings.MobileSettings.DNS2;
                opt.MAC = networkSettings.MobileSettings.MacAddress;
            }
            // The default DHCP state is reported on every result.
            opt.DefaultDHCPOn = dhcpOnByDefault;

            return opt;
        }

        /// <summary>
        /// Получить параметры настройки соединения, установленные по умолчанию
        /// </summary>
        /// <returns>Параметры настройки соединения, установленные по умолчанию</returns>
        public override IAMDefaultConnectOptions GetDefaultConnectOptions()
        {
            // Factory connection defaults; SetDefaultParameter uses the login and password from
            // here after a reset.
            var defaultConString = new ConString();
            defaultConString.ip = "192.168.0.99";
            defaultConString.port = 80;
            defaultConString.login = null;       // все устройства с undefined логином
            defaultConString.password = null;    // все устройства с undefined паролем

            var defaultOptions = new DefaultConnectOptions();
            defaultOptions.DefaultConString = defaultConString;

            return defaultOptions;
        }

        /// <summary>
        /// Получить данные о пользователях
        /// </summary> 
        /// <returns>Данные о пользователях, или null - в случае ошибки</returns>
        public override List<UserOptions> GetUserConfig()
        {
            // Blocks on the async request; any failure propagates unwrapped to the caller.
            var request = new UserRKRequest(HttpAuthorizationContext, conString, networkTimeouts);
            return request.GetUserConfigAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Задать данные о пользователях
        /// </summary>
        /// <param name="opt">Данные о пользователях</param>
        public override HHERR_CODE SetUserConfig(List<UserOptions> opt)
        {
            // Returns success without sending anything to the device, which is why LoadTemplate's
            // user post clears its flag.
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Получить уровень безопасности пользователя, под которым установлено соединение
        /// </summary>
        /// <returns>Уровень безопасности пользоателя</returns>
        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            // The user list is fetched (and can throw) even though the overload below does not
            // look at it.
            return GetUserSecurityLevel(GetUserConfig());
        }

        public UserSecurityLevelType GetUserSecurityLevel(List<UserOptions> userOptions)
        {
            // Returns Administrator for any list, including null or empty.
            return UserSecurityLevelType.Administrator;
        }

        /// <summary>
        /// Loads the level on first use, tests it against the predicate, and either throws or
        /// returns false when it fails.
        /// </summary>
        protected bool CheckSecurityLevel(Predicate<UserSecurityLevelType> userSecurityLevelCondition, bool throwPermissionRestrictionException = true)
        {
            // Unknown is the state Disconnect leaves, so the first check after reconnecting
            // triggers a device query.
            if (securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();

            // With throwPermissionRestrictionException false a failed check returns false instead
            // of throwing.
            if (!userSecurityLevelCondition(securityLevel))
            {
                if (throwPermissionRestrictionException)
                    throw new PermissionRestrictionException(_conString, securityLevel);

                return false;
            }

            return true;
        }


        /// <summary>
        /// Получить параметры текущего состояния аппаратной части сетевого устройства
        /// </summary>
        /// <returns>Параметры текущего состояния аппаратной части сетевого устройства, или null - в случае ошибки</returns>
        public override IAMSysOptions GetSysConfig()
        {
            // The tuple carries the system options in Item1 and the MAC address string in Item2.
            var request = new SystemInfoRKRequest(HttpAuthorizationContext, conString, networkTimeouts);
            var result = request.GetSysOptionsAsync().GetAwaiter().GetResult();

            // Side effect: stores the MAC address that UpdateFirmware formats for its upgrade
            // request.
            MacAddress = MACAddress.StringToMacAddress(result.Item2);

            return result.Item1;
        }

        /// <summary>
        /// No-op: system settings are never written to the device, so a changed camera title is
        /// accepted but not applied.
        /// </summary>
        public override void SetSysConfig(IAMSysOptions opt)
        {
        }

        /// <summary>
        /// Получить текущие параметры видеоканала(ов) камеры 
        /// </summary>
        /// <returns>Текущие параметры видеоканала(ов) камеры, или null - в случае ошибки</returns>
        public override IAMVideoOptions GetVideoConfig()
        {
            // The video, OSD and time methods here return defaults or success without contacting
            // the device.
            return new VideoOptions();
        }

        /// <summary>
        /// Изменить параметры видеоканала (ов) камеры
        /// </summary>
        /// <param name="opt">Параметры видеоканала(ов) камеры</param>
        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Камера: Задать параметры текстовых надписей на экране
        /// </summary>
        /// <param name="opt">Параметры текстовых надписей</param>
        public override HHERR_CODE SetOSDConfig(IAMTextOverlay opt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Камера: Получить текущие параметры текстовых надписей на экране
        /// </summary>
        /// <returns>Текущие параметры текстовых надписей, или null - в случае ошибки</returns>
        public override IAMTextOverlay GetOSDConfig()
        {
            return new TextOverlay();
        }

        /// <summary>
        /// Камера: Установка времени
        /// </summary>
        /// <param name="dt">Настраиваемое время</param>
        public override HHERR_CODE SetDateTime(DateTime dt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }

        public override void RefreshAvailableProfiles()
        {
        }

        public override HHERR_CODE GetVideoStream()
        {
            // No separate stream request is made, so this returns success directly.
            return HHERR_CODE.HHERR_NOERROR;//не требуется
        }

        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            // With sendRequestToDevice false only the base reboot handling runs, for a device that
            // is already restarting.
            if (sendRequestToDevice)
            {
                var request = new DeviceRebootRKRequest(HttpAuthorizationContext, conString, networkTimeouts);
                request.SendAsync().GetAwaiter().GetResult();
            }

            // The base implementation receives the same arguments, including whether to wait for
            // availability.
            base.Reboot(rebootInterval, connectInterval, sendRequestToDevice, waitForAvialability);
        }

        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvailability = true)
        {
            // saveNetworkSettings is passed on with the reset request.
            var request = new ResetRKRequest(HttpAuthorizationContext, conString, networkTimeouts);
            request.SendAsync(saveNetworkSettings).GetAwaiter().GetResult();

            // If Disconnect throws CamDisconnectException, the credentials below are not reset.
            Disconnect();

            var defaultOptions = GetDefaultConnectOptions();
            // The login and password revert to the defaults (null) so the next connect uses them;
            // the IP address is left as it is.
            conString.login = defaultOptions.DefaultConString.login;
            conString.password = defaultOptions.DefaultConString.password;
        }

        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            // A single file filter; CheckFirmwareModel accepts the same extension.
            return new FirmwareFileType[] { new FirmwareFileType("SW file (*.sw)", "*.sw") };
        }

        public override CheckFirmwareStates CheckFirmwareModel(string fullPath)
        {
            // The reported parameter name is "file", not fullPath.
            if (string.IsNullOrEmpty(fullPath))
                throw new ArgumentNullException("file");

            if (!System.IO.File.Exists(fullPath))
                throw new System.IO.FileNotFoundException(string.Format(Messages.MSG_FileNotFound, fullPath));

            // GetExtension keeps the leading dot and the comparison is case-sensitive, so
            // "image.sw" is OK and "IMAGE.SW" gives UnknownFileType.
            if (System.IO.Path.GetExtension(fullPath) == ".sw")
                return CheckFirmwareStates.OK;
            return CheckFirmwareStates.UnknownFileType;
        }

        /// <summary>
        /// Проверна соответствие версии прошивки модели устройства
        /// Для устройств группы RK неактуально - веса прошивок невелики, проверка излишня
        /// </summary>
        /// <param name="fullPath">Путь к файлу прошивки</param>
        /// <returns>Код ошибки проверки</returns>
        public override CheckFirmwareStates CheckFirmwareVersion(string fullPath)
        {
            // Returns OK for any path, including one that does not exist.
            return CheckFirmwareStates.OK;
        }

        public override void UpdateFirmware(string fullPath, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            // Without a source, CancellationToken.None is used and the upload cannot be cancelled.
            var token = cancelSource?.Token ?? CancellationToken.None;

            // The MAC address comes from MacAddress, which GetSysConfig sets; it is sent as a
            // dash-separated string.
            var request = new SystemUpgradeRKRequest(HttpAuthorizationContext, conString, MACAddress.MacAddressToString(MacAddress, "-"), networkTimeouts);
            // Progress is estimated by time, not measured: the counter rises by one each second up
            // to 99 while the upload runs.
            int uploadPercent = 0;
            bool updateInProgress = true;

            var wasRebooting = false;
            try
            {
                // The loop stops when the finally block clears updateInProgress, when 99 is
                // reached, or when cancellation is requested.
                var uploadLoopTask = Task.Factory.StartNew(async () =>
                {
                    while (updateInProgress && uploadPercent < 99 && !token.IsCancellationRequested)
                    {
                        try
                        {
                            // A progress handler that throws is published to the exception manager
                            // and the loop continues.
                            OnFileUploadInProgress(this, fullPath, ++uploadPercent);                        
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new EventProcessingException("FileUploadInProgress", conString, ex));
                        }
                        await Task.Delay(1000);
                    }
                });

                // Update firmware
                request.UpdateFirmware(fullPath).GetAwaiter().GetResult();
                
                // Reboot
                var rebootingTime = new TimeSpan(RebootInterval.Ticks * 3);
                // The upload call above blocks until it completes. The reboot window is three
                // times RebootInterval, 360 seconds with the default of 120; the camera is then
                // disconnected and availability is awaited.
                DisconnectAndStartWaitingForAvialability(rebootingTime, ConnectInterval);

                //Wait Reconnection
                var waitTimeout = rebootingTime;
                // When reboot info exists, its total interval plus 5 seconds replaces the tripled
                // interval as the wait limit.
                if (rebootInfo != null)
                    waitTimeout = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000);
                // Returns true only if Connect sets the event before the timeout; cancellation
                // throws OperationCanceledException, which is caught, leaving wasRebooting false.
                wasRebooting = awaitReconnectEvent.Wait(waitTimeout, token);
            }
            catch (ThreadAbortException)
            {
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                throw new FirwareUpdateException(_conString, ex);
            }
            finally
            {
                // Runs on success, failure and cancellation, so the progress loop always stops and
                // the upload state is cleared.
                updateInProgress = false;
                _uploadPath = string.Empty;
                _uploadPercent = 0;

                // When no reconnect was seen, the event is set anyway so other waiters, such as
                // LoadTemplate, are not left blocked.
                if (!wasRebooting)
                    awaitReconnectEvent.Set();

                // The finished event reports success only when the camera reconnected, so an
                // upload whose device never came back is reported as failed.
                OnFileUploadFinished(this, fullPath, wasRebooting);
            }
        }

        #endregion

        /// <summary>
        /// Copies device state from source into target. Connection string, network settings,
        /// timeouts, special parameters, firmware version and output programs are cloned; the
        /// detection delay values and list are assigned by reference.
        /// </summary>
        protected static void CopyTo(DeviceRK source, DeviceRK target)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (target == null)
                throw new ArgumentNullException(nameof(target));

            target._connectionMethod = source._connectionMethod;

            // Null special parameters or firmware version on the source leave the target's own
            // values.
            if (source.SpecialParams != null)
                target.SpecialParams = (CameraSpecialParams)source.SpecialParams.Clone();
            if (source.FirmwareVersion != null)
                target.FirmwareVersion = (FirmwareVersion)source.FirmwareVersion.Clone();

            target.channelName = source.channelName;
            // The list is shared rather than cloned, so later changes through either camera are
            // visible in both.
            target.ProgramMotionDetectionDelayList = source.ProgramMotionDetectionDelayList;
            target.ProgramInputDetectionDelay = source.ProgramInputDetectionDelay;
            target.ProgramAudioDetectionDelay = source.ProgramAudioDetectionDelay;
            // Deep-cloned, so the two cameras' output contact programs can be edited
            // independently.
            target.outputContactProgramList = source.outputContactProgramList.DeepClone();
            target._conString = (ConString)source._conString.Clone();
            target.networkSettings = (CameraNetworkSettings)source.networkSettings.Clone();
            target.networkTimeouts = (VideoSource.INetworkTimeoutAggregator)source.networkTimeouts.Clone();
            target._type = source._type;
            target.cameraID = source.cameraID;
            try
            {
                // If assigning the ID throws, the target keeps its own ID and copying continues.
                target._CamID = source._CamID;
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
            // The Profiles getter in this class builds a new DeviceProfiles on each call, so the
            // null check passes and the target is given a clone of an empty profile set.
            if (source.Profiles != null)
                target.Profiles = (DeviceProfiles)source.Profiles.Clone();
        }
    }
}
