/*
 * Connects the application's camera layer to an SM Series device, reading and writing its settings
 * through blocking calls on Requests.XmlserviceRequest. Connect checks that the device is
 * reachable, then FillCamInfo reads all settings in one request (user level, model, name,
 * firmware, network) before the alarm channel and the base connection start. UpdateNetworkConfig
 * picks _connectionMethod from the interface whose address matches the connection IP.
 * CreateNetworkOptions and SetNetworkConfig both depend on that choice, so a read of the network
 * settings should come before any write. GetTemplate and LoadTemplate turn system, network and
 * user settings into SettingsItemDescription entries keyed by group prefix. Reset, reboot and
 * firmware update share the status flags and awaitReconnectEvent with the base class's reconnect
 * logic.
 */
namespace Peldatro.SMSeries
{
    using suString = System.String;
    using Peldatro.Camera;
    using Peldatro.CameraStream;
    using Peldatro.Core;
    using Peldatro.DifferentPublishExceptions;
    using Peldatro.NetworkDeviceInfo;
    using Peldatro.WebSourceView;
    using log4net;
    using Microsoft.ApplicationBlocks.ExceptionManagement;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.NetworkInformation;
    using System.Threading;
    using System.Threading.Tasks;
    using VideoSource;
    using Peldatro.SMSeries.Components;

    /// <summary>Радара</summary>
    public class DeviceSM : BaseCamera
    {
        /// <summary>
        /// Set when Connect is called while the device is rebooting. The next real Connect then
        /// reports Reconnect instead of Connecting and clears the flag. The attribute keeps it out
        /// of binary serialization.
        /// </summary>
        [NonSerialized] protected bool isReconnecting = false;
        /// <summary>
        /// Credentials that RestoreNetworkSettings writes into conString after a factory reset,
        /// when the device can only be reached with its reset login.
        /// </summary>
        private suString defaultLogin = "admin", defaultPassword = "admin";

        #region Constructors
        /// <summary>
        /// Marks both the device and its networkSettings as SM_Series and sets a 35-second reboot
        /// interval. The other constructors run this one first.
        /// </summary>
        public DeviceSM() : base()
        {
            _type = CamType.SM_Series;
            networkSettings.CameraSeries = CamType.SM_Series;
            _rebootInterval = new TimeSpan(0, 0, 35);
        }

        /// <summary>
        /// A null or empty model leaves the model fields untouched. A plain `new DeviceSM()` still
        /// binds to the parameterless constructor, because C# prefers the overload that needs no
        /// default arguments.
        /// </summary>
        public DeviceSM(suString camModel = null): this()
        {
            if (!string.IsNullOrEmpty(camModel))
            {
                _camModel = camModel;
                NetworkSettings.CameraModel = camModel;
            }

        }

        /// <summary>
        /// Builds a device from a discovery result. Null login or password becomes an empty string,
        /// and the firmware version is parsed only when the discovered string is non-empty. The
        /// channel is copied into the connection string, but channelNum is forced to 0.
        /// </summary>
        public DeviceSM(DeviceInfo deviceInfo) : this(deviceInfo.Model)
        {
            // The connection string's port is the discovered web port, while the data port goes
            // only to networkSettings.Port. The int ports are cast to ushort, so they must lie
            // within 0..65535 to keep their value.
            _conString = new ConString
            {
                ip = deviceInfo.IPAddress,
                port = (ushort)deviceInfo.WebPort,
                channel = deviceInfo.Channel,
                login = deviceInfo.Login ?? "",
                password = deviceInfo.Password ?? ""
            };
            channelNum = 0;
            DeviceName = deviceInfo.Name;
            _macAddress = deviceInfo.MacAddress;
            // The camera ID is the discovered MAC address, so two DeviceSM objects for the same
            // hardware share an ID.
            _CamID = _macAddress;
            _camModel = deviceInfo.Model;
            if (!string.IsNullOrEmpty(deviceInfo.FirmwareVersion))
            {
                FirmwareVersion = new SMFirmwareVersion(deviceInfo.FirmwareVersion);
            }

            networkSettings.CameraModel = _camModel;
            networkSettings.CameraName = DeviceName;
            networkSettings.MACAddress = _macAddress;
            networkSettings.conString = _conString;

            networkSettings.Port = (ushort)deviceInfo.DataPort;
            networkSettings.WebPort = (ushort)deviceInfo.WebPort;
            networkSettings.Mask = deviceInfo.Mask;
            networkSettings.Gateway = deviceInfo.Gateway;
            networkSettings.DNS = deviceInfo.DNS;
        }

        /// <summary>
        /// Runs the default constructor for type and reboot settings, then lets CopyTo overwrite
        /// the connection, network and identity fields from the source.
        /// </summary>
        protected DeviceSM(DeviceSM value) : this()
        {
            CopyTo(value, this);
        }
        #endregion

        #region Methods

        #region Connection
        /// <summary>
        /// Returns HHERR_NOERROR on success, hherr_code_needpolling while the device is rebooting,
        /// and HHNET_COM_ERROR when the device is unreachable. Any other failure throws
        /// CameraConnectionException.
        /// </summary>
        public override HHERR_CODE Connect(ConString connectingParams)
        {
            // A missing IP counts as missing parameters. The status is set to ConnectionError
            // before throwing, so observers see the failure.
            if (connectingParams == null || string.IsNullOrEmpty(connectingParams.ip))
            {
                status = ConStatus.ConnectionError;
                throw new ArgumentNullException("connectingParams");
            }
            else if (status == ConStatus.Connected && _conString.Equals(connectingParams))
            {
                // Connected with equal parameters: returns at once without re-reading the device,
                // so settings changed on the device are not picked up.
                return HHERR_CODE.HHERR_NOERROR;
            }
            else if (status == ConStatus.Rebooting)
            {
                // Remembers the pending connect and reports that the caller must poll again. The
                // next call that gets past this branch will report Reconnect.
                _needConnectFl = true;
                isReconnecting = true;
                return HHERR_CODE.hherr_code_needpolling;
            }
            else
            {
                // Example: a call made during Rebooting sets isReconnecting, so the following call
                // passes Reconnect here and clears the flag.
                status = isReconnecting ? ConStatus.Reconnect : ConStatus.Connecting;
                isReconnecting = false;
                conString = connectingParams;
            }
            try
            {
                // An unreachable device is a normal outcome rather than an exception.
                // _needConnectFl stays set so a later attempt is made.
                if (!IsAccessibleCamera(true))
                {
                    _needConnectFl = true;
                    status = ConStatus.ConnectionError;
                    return HHERR_CODE.HHNET_COM_ERROR;
                }
                // Order matters: FillCamInfo fills securityLevel, model, MAC and
                // _connectionMethod, and the alarm and base connections then use the updated
                // _conString.
                FillCamInfo();
                AlarmConnect();
                base.Connect(_conString);
                status = ConStatus.Connected;
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception caughtErr)
            {
                // Any failure in the reachability check, info reading or connecting leaves the
                // object in ConnectionError with a pending connect. The cause is kept as the inner
                // exception, while ThreadAbortException passes through unwrapped.
                _needConnectFl = true;
                status = ConStatus.ConnectionError;
                throw new CameraConnectionException(_conString.ip, _conString.login, caughtErr);
            }
            // Signals waiters such as UpdateFirmware and LoadTemplate that the device is
            // connected, then clears every pending reconnect, reboot and connect flag.
            awaitReconnectEvent.Set();
            _needReconnect = false;
            _needReboot = false;
            _needConnectFl = false;
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Tries every teardown step even if earlier ones fail, then reports all failures together.
        /// Calling it when already Disconnected is a no-op.
        /// </summary>
        public override HHERR_CODE Disconnect()
        {
            if (_status == ConStatus.Disconnected)
            {
                return HHERR_CODE.HHERR_NOERROR;
            }
            // Each step adds its own weight: 1 for base disconnect and audio stop, 4 for the
            // alarm, 16 for the status change. For example, base and alarm failures give "Error
            // code: 5".
            int failures = 0;
            try { base.Disconnect(); if (isAudioEnabled) StopAudio(); if (isTalkEnabled) StopOutAudio(); }
            catch (ThreadAbortException) { }
            catch { failures++; }
            try { AlarmDisconnect(); }
            catch (ThreadAbortException) { }
            catch { failures += 4; }
            // While _needReboot is set, status and securityLevel are left as they are.
            // SetDefaultParameter relies on this around its wait for the device.
            if (!_needReboot)
            {
                try { securityLevel = 0; status = ConStatus.Disconnected; }
                catch (ThreadAbortException) { }
                catch { failures += 16; }
            }
            // The PTZ controller is dropped whatever the outcome, so a later connection has to
            // build a new one.
            _ptzCtrl = null;
            if (failures != 0)
            {
                throw new CamDisconnectException(_conString, new Exception("Error code: " + failures));
            }

            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion
        #region Device Info

        /// <summary>
        /// One GetAllSettings request feeds every cached identity field. GetAwaiter().GetResult()
        /// blocks the caller and rethrows the original exception rather than an AggregateException.
        /// </summary>
        public override HHERR_CODE FillCamInfo()
        {
            try
            {
                var dr = new Requests.XmlserviceRequest(conString, networkTimeouts);
                var allSettings = dr.GetAllSettingsAsync().GetAwaiter().GetResult();
                // The level comes from the user list entry whose name equals the connection login.
                // CheckSecurityLevel reuses it without another request unless it is Unknown.
                securityLevel = GetUserSecurityLevel(allSettings.UserOptions);
                SysOptions sysOptions;
                sysOptions = allSettings.SysOptions;
                CamModel = sysOptions.SysModel;
                DeviceName = sysOptions.SysName;
                FirmwareVersion = new SMFirmwareVersion(sysOptions.SysVer);
                // Sets _connectionMethod, MAC, IP and web port from the device's network section.
                // Later CreateNetworkOptions and SetNetworkConfig calls depend on the method
                // chosen here.
                UpdateNetworkConfig(allSettings.NetworkSettings);
                networkSettings.CameraModel = _camModel;
                networkSettings.CameraName = DeviceName;
                // The base class finishes the info collection, and its return code becomes the
                // result.
                return base.FillCamInfo();
            }
            catch (ThreadAbortException) { throw; }
            catch (Exception err) { throw new CameraParamsReceptionException(_conString, "FillCamInfo", err); }
        }

        #endregion
        #region Template
        /// <summary>
        /// Only an administrator may read the template. Each section has its own try, so a failed
        /// request drops just that group from the result while the others are still returned.
        /// </summary>
        public override List<SettingsItemDescription> GetTemplate()
        {
            CheckSecurityLevel((UserSecurityLevelType sl) => sl == UserSecurityLevelType.Administrator);
            List<SettingsItemDescription> template = new List<SettingsItemDescription>();
            try
            {
                // This is a static assignment, so it sets the localizer for every
                // SettingsItemDescription in the process, not only this template.
                SettingsItemDescription.GetLocalizedText = LogMessages.ResourceManager.GetString;
                SettingsItemDescription sid = null;
                string group = "";
                try
                {
                    // Costs a full GetAllSettings request, and the cast needs SysOptions to be the
                    // runtime type returned.
                    var so = (SysOptions)GetSysConfig();
                    group = "System.";
                    // LoadTemplate looks for the same group and item name to apply a new camera
                    // title, which is limited here to 32 characters.
                    sid = new SettingsItemDescription(group, "CameraTitle", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = so.SysName; sid.maxlen = 32;
                    sid.ruPath = "Системные.Имя камеры";
                    sid.enPath = "System.Camera name";
                    template.Add(sid);
                }
                catch { }
                try
                {
                    // GetNetworkConfig also refreshes _connectionMethod and networkSettings, so
                    // the values below belong to whichever interface was chosen.
                    var no = (NetworkOptions)GetNetworkConfig();
                    group = "Connection.";
                    sid = new SettingsItemDescription(group, "MAC", SettingsItemTypes.Str, channelNum);
                    sid.ruPath = "Подключение.MAC адрес";
                    sid.enPath = "Connection.MAC address";
                    // The MAC is shown with "-" between bytes. LoadTemplate has no case for this
                    // item, so the MAC is display-only.
                    sid.defstrval =
 MACAddress.MacAddressToString(no.MAC, "-");
                    sid.maxlen = 25; template.Add(sid);
                    sid = new SettingsItemDescription(group, "DHCPOn", SettingsItemTypes.Checkbox, channelNum);
                    sid.ruPath = "Подключение.DHCP вкл/выкл";
                    sid.enPath = "Connection.DHCP on/off";
                    sid.Check = no.DHCPOn; template.Add(sid);
                    sid = new SettingsItemDescription(group, "IP", SettingsItemTypes.Str, channelNum);
                    sid.ruPath = "Подключение.IP адрес";
                    sid.enPath = "Connection.IP address";
                    sid.defstrval = no.IP;
                    sid.maxlen = 25; template.Add(sid);
                    sid = new SettingsItemDescription(group, "Mask", SettingsItemTypes.Str, channelNum);
                    sid.ruPath = "Подключение.Подсеть";
                    sid.enPath = "Connection.Subnet";
                    sid.defstrval = no.Subnet;
                    sid.maxlen = 25; template.Add(sid);
                    sid = new SettingsItemDescription(group, "Gateway", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = no.Gateway;
                    sid.ruPath = "Подключение.Шлюз";
                    sid.enPath = "Connection.Gateway";
                    sid.maxlen = 25; template.Add(sid);
                    sid = new SettingsItemDescription(group, "DNS", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = no.DNS;
                    sid.ruPath = "Подключение.Предпочитаемый DNS";
                    sid.enPath = "Connection.DNS";
                    sid.maxlen = 25; template.Add(sid);
                    sid = new SettingsItemDescription(group, "DNS2", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = no.DNS2;
                    sid.ruPath = "Подключение.Альтернативный DNS";
                    sid.enPath = "Connection.Alternative DNS";
                    sid.maxlen = 25; template.Add(sid);
                    // LoadTemplate matches the item names given here. The integer ranges are
                    // 18..65534 for the data port, 80..65534 for the web port and 1..65534 for the
                    // DDNS port.
                    sid = new SettingsItemDescription(group, "DataPort", SettingsItemTypes.Integer, channelNum);
                    sid.defval = (int)no.DataPort;
                    sid.ruPath = "Подключение.Порт данных";
                    sid.enPath = "Connection.Data port";
                    sid.minval = 18; sid.maxval = 65534; template.Add(sid);
                    sid = new SettingsItemDescription(group, "WebPort", SettingsItemTypes.Integer, channelNum);
                    sid.defval = no.WebPort;
                    sid.ruPath = "Подключение.Порт веб";
                    sid.enPath = "Connection.Web port";
                    sid.minval = 80; sid.maxval = 65534; template.Add(sid);
                    sid = new SettingsItemDescription(group, "DDNSOn", SettingsItemTypes.Checkbox, channelNum);
                    sid.Check = no.DDNSOn;
                    sid.ruPath = "Подключение.DDNS вкл/выкл";
                    sid.enPath = "Connection.DDNS on/off";
                    template.Add(sid);
                    sid = new SettingsItemDescription(group, "DDNSProvider", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = no.DDNSProvider;
                    sid.ruPath = "Подключение.Адрес провайдера DDNS";
                    sid.enPath = "Connection.DDNS provider address";
                    sid.maxlen = 100; template.Add(sid);
                    sid = new SettingsItemDescription(group, "DDNSPort", SettingsItemTypes.Integer, channelNum);
                    sid.defval = no.DDNSServerPort;
                    sid.ruPath = "Подключение.Порт DDNS";
                    sid.enPath = "Connection.DDNS port";
                    sid.minval = 1; sid.maxval =
 65534; template.Add(sid);
                    sid = new SettingsItemDescription(group, "DomainName", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = no.DDNSDomainName;
                    sid.ruPath = "Подключение.Домен DDNS";
                    sid.enPath = "Connection.DDNS domain";
                    sid.maxlen = 100; template.Add(sid);
                    sid = new SettingsItemDescription(group, "RegName", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = no.DDNSRegname;
                    sid.ruPath = "Подключение.Имя пользователя DDNS";
                    sid.enPath = "Connection.DDNS username";
                    sid.maxlen = 100; template.Add(sid);
                    sid = new SettingsItemDescription(group, "RegPwd", SettingsItemTypes.Str, channelNum);
                    sid.defstrval = no.DDNSPass;
                    sid.ruPath = "Подключение.Пароль для DDNS";
                    sid.enPath = "Connection.DDNS password";
                    sid.maxlen = 100; template.Add(sid);
                }
                catch { }
                try
                {
                    // A third full settings request, this time for the user list.
                    var uo = GetUserConfig();
                    group = "Users.";
                    sid = new SettingsItemDescription(group, "UserList", SettingsItemTypes.Enumeration, channelNum);
                    // Each user becomes one "name:password:level" string; for example "u:p:5" is a
                    // level-5 user. selvalIndex ends on the last user whose level is 1, or keeps
                    // its default if no such user exists.
                    sid.values = new suString[uo.Count];
                    for (int i = 0; i < uo.Count; i++)
                    {
                        sid.values[i] = uo[i].Username + ":" + uo[i].Password + ":" + uo[i].Level;
                        if (uo[i].Level == 1) sid.selvalIndex = i;
                    }
                    sid.ruPath = "Пользователи.Список пользователей";
                    sid.enPath = "Users.User list";
                    template.Add(sid);
                }
                catch { }
            }
            catch (Exception err) { throw new CameraTemplateGettingException(_conString, err); }
            return template;
        }
        /// <summary>
        /// Groups the incoming items by prefix and reads the current settings for each known group.
        /// It copies over only the fields that changed, then writes the flagged sections in up to
        /// two passes. It reports progress through both template and upload events and throws
        /// CameraTemplateLoadingException if any section is still unwritten.
        /// </summary>
        public override HHERR_CODE LoadTemplate(List<SettingsItemDescription> template)
        {
            // Same administrator check as GetTemplate, made before anything is read or changed.
            CheckSecurityLevel((UserSecurityLevelType sl) => sl == UserSecurityLevelType.Administrator);
            // Waiting one millisecond only samples whether awaitReconnectEvent is already set. The
            // state is put back after the writes, so this call does not change what other waiters
            // see.
            bool isConnectedInThisMethod = awaitReconnectEvent.Wait(1);
            // Items with a null group are skipped. Items in a group keep their template order,
            // which matters for the users group.
            Dictionary<string, List<SettingsItemDescription>> dct = new Dictionary<string, List<SettingsItemDescription>>();
            try
            {
                OnTemplateLoadingInProgress(this, 0);
                OnFileUploadInProgress(this, templateName, 0);
                foreach (SettingsItemDescription sid in template)
                {
                    if (sid.group != null)
                    {
                        if (!dct.ContainsKey(sid.group))
                        {
                            List<SettingsItemDescription> lsid = new List<SettingsItemDescription>();
                            lsid.Add(sid);
                            dct.Add(sid.group, lsid);
                        }
                        else
                        {
                            dct[sid.group].Add(sid);
                        }
                    }
                }
                OnTemplateLoadingInProgress(this, 5);
                OnFileUploadInProgress(this, templateName, 5);
            }
            catch (Exception err) { throw err; }
            bool sysNeedSet = false;
            SysOptions sysOptions = null;
            bool networkNeedSet = false;
            NetworkOptions networkOptions = null;
            bool usersNeedSet = false;
            List<UserOptions> usersOptions = null;
            OnTemplateLoadingInProgress(this, 10);
            OnFileUploadInProgress(this, templateName, 10);
            // percent restarts at 10 for every group and gains 5 only if that group was read
            // without error. Progress therefore shows 15 or 10 per group, not a running total.
            foreach (suString key in dct.Keys)
            {
                int percent = 10;
                switch (key)
                {
                    case "System.":
                        try
                        {
                            sysOptions = (SysOptions)GetSysConfig();
                            foreach (SettingsItemDescription sid in dct[key])
                            {
                                // Only CameraTitle is applied from the System group. An unchanged
                                // name does not set the flag, so no system write is made.
                                if (sid.name == "CameraTitle" && sysOptions.SysName != sid.defstrval)
                                {
                                    sysOptions.SysName = sid.defstrval;
                                    sysNeedSet = true;
                                }
                            }
                            percent += 5;
                        }
                        catch { }
                        break;
                    case "Connection.":
                        try
                        {
                            // Reading the network config first also refreshes _connectionMethod,
                            // which decides which interface SetNetworkConfig will write.
                            networkOptions = (NetworkOptions)GetNetworkConfig();
                            foreach (SettingsItemDescription sid in dct[key])
                            {
                                switch (sid.name)
                                {
                                    case "DHCPOn": if (networkOptions.DHCPOn != sid.Check) { networkOptions.DHCPOn = sid.Check; networkNeedSet = true; } break;
                                    case "IP": if (networkOptions.IP != sid.defstrval) { networkOptions.IP = sid.defstrval; networkNeedSet = true; } break;
                                    case "Mask": if (networkOptions.Subnet != sid.defstrval) { networkOptions.Subnet = sid.defstrval; networkNeedSet = true; } break;
                                    case "Gateway": if (networkOptions.Gateway != sid.defstrval) { networkOptions.Gateway = sid.defstrval; networkNeedSet = true; } break;
                                    case "DNS": if (networkOptions.DNS != sid.defstrval) { networkOptions.DNS = sid.defstrval; networkNeedSet = true; } break;
                                    case "DNS2": if (networkOptions.DNS2 != sid.defstrval) { networkOptions.DNS2 = sid.defstrval; networkNeedSet = true; } break;
                                    // Numeric items are compared through defval, and string items
                                    // through defstrval. Any difference marks the whole network
                                    // section for writing.
                                    case "DataPort": if (networkOptions.DataPort != sid.defval) { networkOptions.DataPort = sid.defval; networkNeedSet = true; } break;
                                    case "WebPort": if (networkOptions.WebPort != sid.defval) { networkOptions.WebPort = sid.defval; networkNeedSet = true; } break;
                                    case "DDNSOn": if (networkOptions.DDNSOn != sid.Check) { networkOptions.DDNSOn = sid.Check; networkNeedSet = true; } break;
                                    case "DDNSProvider": if (networkOptions.DDNSProvider != sid.defstrval) { networkOptions.DDNSProvider = sid.defstrval; networkNeedSet = true; } break;
                                    case "DomainName": if (networkOptions.DDNSDomainName != sid.defstrval) { networkOptions.DDNSDomainName = sid.defstrval; networkNeedSet = true; } break;
                                    case "RegName": if (networkOptions.DDNSRegname != sid.defstrval) { networkOptions.DDNSRegname = sid.defstrval; networkNeedSet = true; } break;
                                    case "RegPwd": if (networkOptions.DDNSPass != sid.defstrval) { networkOptions.DDNSPass = sid.defstrval; networkNeedSet = true; } break;
                                    case "DDNSPort": if (networkOptions.DDNSServerPort != sid.defval) { networkOptions.DDNSServerPort = sid.defval; networkNeedSet = true; } break;
                                    default: break;
                                }
                            }
                            percent += 5;
                        }
                        catch { }
                        break;
                    case "Users.":
                        try
                        {
                            // Entry i of the template's values is applied to device user i. Any
                            // split, index or number-conversion failure skips the rest of the
                            // group and leaves usersNeedSet false.
                            usersOptions = GetUserConfig();
                            foreach (SettingsItemDescription sid in dct[key])
                            {
                                if (sid.name == "UserList")
                                {
                                    for (int i = 0; i < usersOptions.Count; i++)
                                    {
                                        suString[] arr = sid.values[i].Split(':');
                                        usersOptions[i].Username = arr[0];
                                        usersOptions[i].Password = arr[1];
                                        usersOptions[i].Level = Convert.ToInt32(arr[2]);
                                    }
                                }
                            }
                            // Unlike the other groups, users are marked for writing whenever the
                            // group was read, even if nothing changed.
                            usersNeedSet = true;
                            percent += 5;
                        }
                        catch { }
                        break;
                    default: break;
                }
                OnTemplateLoadingInProgress(this, percent);
                OnFileUploadInProgress(this, templateName, percent);
            }

            // Two passes at most. A section that throws is flagged again and retried in the second
            // pass, and the loop ends early once no section is flagged.
            for (int i = 0, times = 2; i < times; i++)
            {
                try
                {
                    if (sysNeedSet)
                    {
                        SetSysConfig(sysOptions);
                        sysNeedSet = false;
                    }
                }
                catch
                {
                    sysNeedSet = true;
                }
                OnTemplateLoadingInProgress(this, 82);
                OnFileUploadInProgress(this, templateName, 82);
                try
                {
                    if (networkNeedSet)
                    {
                        SetNetworkConfig(networkOptions);
                        networkNeedSet = false;
                    }
                }
                catch
                {
                    networkNeedSet = true;
                }
                OnTemplateLoadingInProgress(this, 88);
                OnFileUploadInProgress(this, templateName, 88);
                try
                {
                    if (usersNeedSet)
                    {
                        // For users, success depends on the returned code as well as on
                        // exceptions; any code other than HHERR_NOERROR keeps the section flagged.
                        usersNeedSet = SetUserConfig(usersOptions) != HHERR_CODE.HHERR_NOERROR;
                    }
                }
                catch
                {
                    usersNeedSet = true;
                }
                OnTemplateLoadingInProgress(this, 100);
                OnFileUploadInProgress(this, templateName, 100);

                if (!sysNeedSet && !networkNeedSet && !usersNeedSet) break;
            }

            // Puts the reconnect event back in the state sampled at the start.
            if (isConnectedInThisMethod)
                awaitReconnectEvent.Set();
            else
                awaitReconnectEvent.Reset();

            // Listeners get a failed finish before the exception is thrown, so progress displays
            // are closed in both outcomes.
            if (sysNeedSet || networkNeedSet || usersNeedSet)
            {
                OnTemplateLoadingFinished(this, false);
                OnFileUploadFinished(this, templateName, false);
                throw new CameraTemplateLoadingException(_conString);
            }
            else
            {
                OnTemplateLoadingFinished(this, true);
                OnFileUploadFinished(this, templateName, true);
            }
            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion

        #region Device Params

        #region ImageOptions methods
        /// <summary>
        /// Image options are not read from the device; each call returns a new ImageOptions object.
        /// </summary>
        public override IAMImageOptions GetImageOptions()
        {
            return new ImageOptions();
        }
        public override void SetImageOptions(IAMImageOptions opt)
        {

        }
        /// <summary>
        /// Returns a new ImageOptions object without sending anything to the device.
        /// </summary>
        public override IAMImageOptions SetDefaultImageSet()
        {
            return new ImageOptions();
        }
        #endregion
        #region Network Configuration
        /// <summary>
        /// Reads the device's current network settings and overwrites the section that matches
        /// _connectionMethod. The result is sent back with the matching LAN or WiFi request, and
        /// only those two methods send one. Failures are wrapped in CameraParamsSetException.
        /// </summary>
        public override void SetNetworkConfig(IAMNetworkOptions value)
        {
            if (value == null) { throw new ArgumentNullException(); }
            try
            {
                var request = new Requests.XmlserviceRequest(conString, networkTimeouts);
                var set = request.GetNetworkSettingsAsync().GetAwaiter().GetResult();

                var no = (NetworkOptions)value;
                // The web port is always written into the Ethernet section. Convert.ToUInt16
                // throws OverflowException for values outside 0..65535, and that exception is
                // wrapped below.
                set.EthernetSettings.WebPort = Convert.ToUInt16(value.WebPort);
                if (_connectionMethod == ConnectionMethods.LAN)
                {
                    // LAN writes address, DHCP, Ethernet PPPoE and VPN fields, and the wired
                    // request is sent.
                    set.EthernetSettings.IPAddress = no.IP;
                    set.EthernetSettings.SubnetMask = no.Subnet;
                    set.EthernetSettings.Gateway = no.Gateway;
                    set.EthernetSettings.DNS1 = no.DNS;
                    set.EthernetSettings.DNS2 = no.DNS2;
                    set.EthernetSettings.DHCPOn = no.DHCPOn;
                    set.EthernetPppoeSettings.Enabled = no.PPPOEOn;
                    set.EthernetPppoeSettings.UserName = no.PPPOELogin;
                    set.EthernetPppoeSettings.Password = no.PPPOEPwd;

                    set.VpnSettings.Enabled = no.VPNOn;
                    set.VpnSettings.ServerURL = no.VPNServer;
                    set.VpnSettings.UserName = no.VPNLogin;
                    set.VpnSettings.Password = no.VPNPassword;

                    request.SetEthernetSettingsAsync(set).GetAwaiter().GetResult();
                }
                else if (_connectionMethod == ConnectionMethods.WiFi)
                {
                    // WiFi writes the same fields into the wireless and wireless-PPPoE sections
                    // and sends the wireless request.
                    set.WifiSettings.IPAddress = no.IP;
                    set.WifiSettings.SubnetMask = no.Subnet;
                    set.WifiSettings.Gateway = no.Gateway;
                    set.WifiSettings.DNS1 = no.DNS;
                    set.WifiSettings.DNS2 = no.DNS2;
                    set.WifiSettings.DHCPOn = no.DHCPOn;
                    set.WifiPppoeSettings.Enabled = no.PPPOEOn;
                    set.WifiPppoeSettings.UserName = no.PPPOELogin;
                    set.WifiPppoeSettings.Password = no.PPPOEPwd;

                    set.VpnSettings.Enabled = no.VPNOn;
                    set.VpnSettings.ServerURL = no.VPNServer;
                    set.VpnSettings.UserName = no.VPNLogin;
                    set.VpnSettings.Password = no.VPNPassword;

                    request.SetWifiSettingsAsync(set).GetAwaiter().GetResult();
                }

                // Listeners receive the options that were applied. If a reboot was requested, the
                // device is disconnected and awaited here, then the flag is cleared.
                SendCameraSettingsChanged(new object[] { no });
                if (_needReboot)
                {
                    DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                    _needReboot = false;
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception err)
            {
                throw new CameraParamsSetException(_conString, "SetNetworkConfig", err);
            }
        }

        /// <summary>
        /// Refreshes the cached connection method and networkSettings before building the options,
        /// so the returned values come from the interface the connection actually uses.
        /// </summary>
        public override IAMNetworkOptions GetNetworkConfig()
        {
            NetworkOptions networkOptions = new NetworkOptions();
            try
            {
                var request = new Requests.XmlserviceRequest(conString, networkTimeouts);
                var set = request.GetNetworkSettingsAsync().GetAwaiter().GetResult();

                UpdateNetworkConfig(set);
                networkOptions = CreateNetworkOptions(set);
            }
            catch (ThreadAbortException) { }
            catch (Exception err)
            {
                throw new CameraParamsReceptionException(_conString, "GetNetworkConfig", err);
            }
            return networkOptions;
        }


        public void UpdateNetworkConfig(NetworkSettings set)
        {
            // A null or empty priority list falls back to the enum's zero value, which is then
            // compared like any other priority.
            bool anyCMIPriority = set.DeviceNetworkInterfacePriority?.Any() == true;
            var priority = anyCMIPriority ? set.DeviceNetworkInterfacePriority[0] : default(ConnectionMethods);
            if (!string.IsNullOrEmpty(set.EthernetSettings.IPAddress) && conString.ip == set.EthernetSettings.IPAddress)
            {
                _connectionMethod = ConnectionMethods.LAN;
            }
            else if (!string.IsNullOrEmpty(set.WifiSettings.IPAddress) && conString.ip == set.WifiSettings.IPAddress)
            {
                _connectionMethod = ConnectionMethods.WiFi;
            }
            else if (!string.IsNullOrEmpty(set.EthernetSettings.IPAddress) && !set.WifiSettings.Enabled
                    || !string.IsNullOrEmpty(set.EthernetSettings.IPAddress) && !string.IsNullOrEmpty(set.WifiSettings.IPAddress))
            {
                _connectionMethod = ConnectionMethods.Both;
            }
            else
            {
                // With WiFi priority, a wireless IP that differs from the connection IP means LAN.
                // Otherwise the result is WiFi only if the wireless interface is enabled. Any
                // other priority gives LAN.
                if (priority == ConnectionMethods.WiFi)
                {
                    if (!string.IsNullOrEmpty(set.WifiSettings.IPAddress) && conString.ip != set.WifiSettings.IPAddress)
                    {
                        _connectionMethod = ConnectionMethods.LAN;
                    }
                    else
                    {
                        if(set.WifiSettings.Enabled)
                            _connectionMethod = ConnectionMethods.WiFi;
                        else
                            _connectionMethod = ConnectionMethods.LAN;
                    }
                }
                else
                {
                    _connectionMethod = ConnectionMethods.LAN;
                }
            }

            // Built after the method is chosen, so MAC, IP and subnet come from the same
            // interface.
            NetworkOptions options = CreateNetworkOptions(set);
            _macAddress = options.MAC;
            // For Both, the connection address is kept as given, because neither interface address
            // matched it. In the other cases the device-reported IP and a non-zero web port
            // replace the connection values.
            if (_connectionMethod != ConnectionMethods.Both)
            {
                if (!string.IsNullOrEmpty(options.IP))
                {
                    _conString.ip = options.IP;
                }
                if (options.WebPort != 0)
                {
                    _conString.HttpPort = (ushort)options.WebPort;
                }
            }

            networkSettings.MACAddress = options.MAC;
            // networkSettings receives the result of Clone() rather than _conString itself,
            // together with the updated web and data ports.
            networkSettings.conString = (ConString)_conString.Clone();
            networkSettings.WebPort = _conString.HttpPort;
            networkSettings.Port = _conString.port;
            networkSettings.Mask = options.Subnet;
            networkSettings.Gateway = options.Gateway;
            networkSettings.DNS = options.DNS;
            networkSettings.MulticastIP = options.MulticastIP;
            // The multicast and DDNS ports are cast to ushort, so their values must be within
            // 0..65535.
            networkSettings.MulticastPort = (ushort)options.MulticastPort;
            networkSettings.DDNSEnabled = options.DDNSOn;
            networkSettings.DDNSProvider = options.DDNSProvider;
            networkSettings.DDNSServerPort = (ushort)options.DDNSServerPort;
            networkSettings.DDNSDomain = options.DDNSDomainName;
            networkSettings.DDNSRegName = options.DDNSRegname;
            networkSettings.DDNSPassword = options.DDNSPass;
        }

        /// <summary>
        /// Fills the options from the Ethernet section first. When _connectionMethod is WiFi, the
        /// address, DHCP, MAC and PPPoE fields are then replaced by the wireless ones. A null DHCP
        /// flag becomes false.
        /// </summary>
        public NetworkOptions CreateNetworkOptions(NetworkSettings networkSettings)
        {
            if (networkSettings == null)
                throw new ArgumentNullException(nameof(networkSettings));

            NetworkOptions options = new NetworkOptions();

            options.IP = networkSettings.EthernetSettings.IPAddress;
            options.Subnet = networkSettings.EthernetSettings.SubnetMask;
            options.Gateway = networkSettings.EthernetSettings.Gateway;
            options.DNS = networkSettings.EthernetSettings.DNS1;
            options.DNS2 = networkSettings.EthernetSettings.DNS2;
            options.DHCPOn = networkSettings.EthernetSettings.DHCPOn ?? false;
            options.MAC = networkSettings.EthernetSettings.MacAddress;

            options.PPPOEOn = networkSettings.EthernetPppoeSettings.Enabled;
            options.PPPOELogin = networkSettings.EthernetPppoeSettings.UserName;
            options.PPPOEPwd = networkSettings.EthernetPppoeSettings.Password;

            // Пока что устанавливаем настройки только для проводного соединения
            options.WebPort = networkSettings.EthernetSettings.WebPort.Value;

            // LAN and Both keep the Ethernet values, so Both reports the wired interface.
            if (_connectionMethod == ConnectionMethods.WiFi)
            {
                options.IP = networkSettings.WifiSettings.IPAddress;
                options.Subnet = networkSettings.WifiSettings.SubnetMask;
                options.Gateway = networkSettings.WifiSettings.Gateway;
                options.DNS = networkSettings.WifiSettings.DNS1;
                options.DNS2 = networkSettings.WifiSettings.DNS2;
                options.DHCPOn = networkSettings.WifiSettings.DHCPOn ?? false;
                options.MAC = networkSettings.WifiSettings.MacAddress;

                options.PPPOEOn = networkSettings.WifiPppoeSettings.Enabled;
                options.PPPOELogin = networkSettings.WifiPppoeSettings.UserName;
                options.PPPOEPwd = networkSettings.WifiPppoeSettings.Password;
            }
            // DefaultDHCPOn records whether DHCP is on after a reset. SetDefaultParameter compares
            // against it to decide whether saved network settings must be written back.
            options.DefaultDHCPOn = SupportFunctions.DHCPOnByDefault;
            return options;
        }
        #endregion
        #region User Methods
        /// <summary>
        /// Every call is a full GetAllSettings request; nothing is cached.
        /// </summary>
        public override List<UserOptions> GetUserConfig()
        {
            var request = new Requests.XmlserviceRequest(conString, networkTimeouts);
            var allSettings = request.GetAllSettingsAsync().GetAwaiter().GetResult();
            return allSettings.UserOptions;
        }
        public override HHERR_CODE SetUserConfig(List<UserOptions> opt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Makes a fresh device request each time, unlike the cached securityLevel used by
        /// CheckSecurityLevel.
        /// </summary>
        public override UserSecurityLevelType GetUserSecurityLevel()
        {
            return GetUserSecurityLevel(GetUserConfig());
        }

        /// <summary>
        /// The first user whose name equals the connection login decides the level: 10 is
        /// Administrator, 5 is Operator, and any other level, or no matching user, is Unknown.
        /// </summary>
        public UserSecurityLevelType GetUserSecurityLevel(List<UserOptions> userOptions)
        {
            foreach (var user in userOptions)
            {
                if (user.Username == conString.login)
                {
                    switch (user.Level)
                    {
                        case 10: return UserSecurityLevelType.Administrator;
                        case 5: return UserSecurityLevelType.Operator;
                        default: return UserSecurityLevelType.Unknown;
                    }
                }
            }
            return UserSecurityLevelType.Unknown;
        }

        /// <summary>
        /// Fetches the level only while it is Unknown, so a login that stays Unknown causes a
        /// device request on every check. It throws PermissionRestrictionException, or returns
        /// false when told not to throw.
        /// </summary>
        protected bool CheckSecurityLevel(Predicate<UserSecurityLevelType> userSecurityLevelCondition, bool throwPermissionRestrictionException = true)
        {
            if (securityLevel == UserSecurityLevelType.Unknown) securityLevel = GetUserSecurityLevel();
            if (!userSecurityLevelCondition(securityLevel))
            {
                if (throwPermissionRestrictionException)
                {
                    throw new PermissionRestrictionException(_conString, securityLevel);
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
        #region System Methods
        /// <summary>
        /// Full GetAllSettings request that keeps only the system section; callers cast the result
        /// to SysOptions.
        /// </summary>
        public override IAMSysOptions GetSysConfig()
        {
            var request = new Requests.XmlserviceRequest(conString, networkTimeouts);
            var allSettings = request.GetAllSettingsAsync().GetAwaiter().GetResult();
            return allSettings.SysOptions;
        }
        public override void SetSysConfig(IAMSysOptions opt)
        {
        }

        #endregion
        #region Video & Audio Methods
        /// <summary>
        /// Video, OSD and stream settings are not read from the device; getters return new objects
        /// and setters report success.
        /// </summary>
        public override IAMVideoOptions GetVideoConfig()
        {
            return new VideoOptions();
        }
        public override HHERR_CODE SetVideoConfig(IAMVideoOptions opt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion
        #region Overlays Methods
        public override HHERR_CODE SetOSDConfig(IAMTextOverlay opt)
        {
            return HHERR_CODE.HHERR_NOERROR;
        }
        public override IAMTextOverlay GetOSDConfig()
        {
            return new TextOverlay();
        }
        public override HHERR_CODE SetDateTime(DateTime dt)
        {
            return HHERR_CODE.HHERR_NOERROR;

        }
        #endregion
        #region Streams Methods
        public override void RefreshAvailableProfiles()
        {
        }
        public override HHERR_CODE GetVideoStream()
        {
            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion

        /// <summary>
        /// No PTZ, audio, sensor or motion features are advertised. Talk and audio state come from
        /// fields kept by the base class.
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
        public override bool IsTalkEnabled => isTalkEnabled;
        public override bool IsAudioEnabled => isAudioEnabled;
        /// <summary>
        /// A new empty key list is returned on every access.
        /// </summary>
        override protected IEnumerable<string> AvaliableKeys => new List<string>();
        #endregion

        /// <summary>
        /// Each access builds a new empty object, so changes made to the returned value are not
        /// kept.
        /// </summary>
        public override DeviceProfiles Profiles => new DeviceProfiles();
        public override StreamInfo StreamInfo => new StreamInfo();
        #region Device Common Methods
        #region Device Management
        /// <summary>
        /// Sends the reboot request to the device before delegating. All four arguments are passed
        /// to the base implementation unchanged.
        /// </summary>
        public override void Reboot(TimeSpan rebootInterval, TimeSpan connectInterval, bool sendRequestToDevice = true, bool waitForAvialability = true)
        {
            var request = new Requests.XmlserviceRequest(conString, networkTimeouts);
            request.RebootAsync().GetAwaiter().GetResult();
            base.Reboot(rebootInterval, connectInterval, sendRequestToDevice, waitForAvialability);
        }

        /// <summary>
        /// Resets the device to factory defaults, optionally keeping its network settings. It
        /// blocks for the reboot interval, rewrites the saved network settings when the firmware
        /// cannot keep them, and then disconnects, optionally waiting for the device to return.
        /// </summary>
        public override void SetDefaultParameter(bool saveNetworkSettings = false, bool waitForAvialability = true)
        {
            IAMNetworkOptions networkOptions = null;
            if (saveNetworkSettings)
            {
                // Read before the reset, while the current address and credentials still work.
                networkOptions = GetNetworkConfig();
            }
            var request = new Requests.XmlserviceRequest(conString, networkTimeouts);
            request.ResetAsync(saveNetworkSettings).GetAwaiter().GetResult();
            // Blocks the calling thread for the whole reboot interval, 35 seconds by default,
            // before looking at the device again.
            Thread.Sleep((int)RebootInterval.TotalMilliseconds);
            // Restoring is needed only when the firmware is unknown or cannot keep network
            // settings during a reset, the caller asked to keep them and they were read.
            if ((FirmwareVersion == null || SupportFunctions.SupportedSaveNetworkSettingsOnReset((SMFirmwareVersion)FirmwareVersion) == false)
                                        && saveNetworkSettings && networkOptions != null)
            {
                ConString defaultCS = GetDefaultConnectOptions().DefaultConString;
                // Restores only if the saved settings differ from what a reset gives. Example:
                // DHCP on, DHCP on by default and the web port equal to the default HttpPort means
                // the reset already matches, so nothing is written.
                if (!networkOptions.DHCPOn
                    || !networkOptions.DefaultDHCPOn
                    || networkOptions.WebPort != defaultCS.HttpPort)
                {
                    RestoreNetworkSettings(networkOptions);
                }
            }
            // _needReboot is set for the duration of the call, and Disconnect in this class then
            // leaves status untouched. Without waiting, a connected device is just disconnected.
            if (waitForAvialability && (status == ConStatus.Connected || status == ConStatus.Reconnect))
            {
                _needReboot = true;
                DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                _needReboot = false;
            }
            else if (status == ConStatus.Connected || status == ConStatus.Reconnect)
            {
                Disconnect();
            }
        }

        /// <summary>
        /// Searches for the reset device by MAC for up to four reboot intervals (140 seconds at 35
        /// seconds), each scan lasting one interval. If it is found, the settings are written
        /// through its discovered address, and the connection then moves to the saved address.
        /// </summary>
        private void RestoreNetworkSettings(IAMNetworkOptions networkSettings)
        {
            if (networkSettings == null)
                return;
            DeviceInfo deviceInfo = null;
            DeviceFinder deviceFinder = new DeviceFinder();
            // This constructor cancels the token after the given number of milliseconds, which
            // bounds the whole search loop.
            var cancelSource = new CancellationTokenSource((int)RebootInterval.TotalMilliseconds * 4);
            var cancelToken = cancelSource.Token;
            while (deviceInfo == null && !cancelToken.IsCancellationRequested)
            {
                var foundDevices = deviceFinder.FindAsync((int)RebootInterval.TotalMilliseconds, cancelToken).GetAwaiter().GetResult();
                foreach (DeviceInfo di in foundDevices)
                {
                    // The first device whose MAC sequence equals the cached _macAddress ends the
                    // scan. Other devices on the network are ignored.
                    if (di.MacAddress.SequenceEqual(_macAddress))
                    {
                        deviceInfo = di;
                        break;
                    }
                }
            }
            if (deviceInfo != null)
            {
                // After a reset the device answers at its discovered address with its default
                // credentials, so those are used for the write.
                UpdateConnectingParams(deviceInfo.IPAddress, deviceInfo.WebPort);
                SetNetworkConfig(networkSettings);
                // Afterwards the connection follows the saved IP and web port, because the device
                // moves there once the settings apply.
                UpdateConnectingParams(networkSettings.IP, networkSettings.WebPort);
            }
            void UpdateConnectingParams(suString ip, int httpPort)
            {
                conString.ip = ip;
                // Both the HTTP port and the main port take the web port, matching how the
                // discovery constructor fills the connection string.
                conString.HttpPort = conString.port = (ushort)httpPort;
                conString.login = defaultLogin;
                conString.password = defaultPassword;
            }
        }
        #endregion
        #region Software Update

        /// <summary>
        /// Only .z firmware files are offered, and CheckFirmwareModel checks the same extension.
        /// </summary>
        public override FirmwareFileType[] GetFirmwareFileTypes()
        {
            return new[] {
                new FirmwareFileType("Z file (*.z)", "*.z"),
            };
        }

        /// <summary>
        /// Checks the path only: a null or empty path throws ArgumentNullException and a missing
        /// file throws FileNotFoundException. The extension must equal ".z" exactly, so a file
        /// ending in ".Z" returns UnknownFileType.
        /// </summary>
        public override CheckFirmwareStates CheckFirmwareModel(suString fullPath)
        {
            if (string.IsNullOrEmpty(fullPath))
            {
                throw new ArgumentNullException("file");
            }
            else if (System.IO.File.Exists(fullPath) == false)
            {
                throw new System.IO.FileNotFoundException(string.Format(VideoSource.Messages.MSG_FileNotFound, fullPath));
            }
            else if (System.IO.Path.GetExtension(fullPath) != ".z")
            {
                return CheckFirmwareStates.UnknownFileType;
            }
            else
            {
                return CheckFirmwareStates.OK;
            }
        }
        /// <summary>
        /// Every file passes the version check.
        /// </summary>
        public override CheckFirmwareStates CheckFirmwareVersion(suString fullPath)
        {
            return CheckFirmwareStates.OK;
        }

        /// <summary>
        /// Uploads firmware through UpdateFirmwareManager while a background counter reports
        /// progress. It then disconnects and waits for Connect to signal awaitReconnectEvent, and
        /// reports success as whether that happened in time. Cancellation ends the wait quietly
        /// with a failed finish.
        /// </summary>
        public override void UpdateFirmware(suString fullPath, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            var cancelToken = cancelSource != null ? cancelSource.Token : CancellationToken.None;
            var updateFirmwareManager = new UpdateFirmwareManager(this);
            int uploadPercent = 0;
            bool updateInProgress = true;
            bool reconnected = false;
            // Этот поток эмулирует процент выполнения, т.к. при работе прошивки данная информация недоступна.
            void RunUploadCounter()
            {
                // The task is started and not awaited. It raises progress by 1 each second and
                // stops at 99, when the update ends or on cancellation; event-handler errors are
                // published and the loop continues.
                Task.Factory.StartNew(async () =>
                {
                    while (updateInProgress && uploadPercent < 99 && !cancelToken.IsCancellationRequested)
                    {
                        try
                        {
                            OnFileUploadInProgress(this, fullPath, ++uploadPercent);
                        }
                        catch (Exception err)
                        {
                            ExceptionManager.Publish(new EventProcessingException("FileUploadInProgress", conString, err));
                        }
                        await Task.Delay(1000);
                    }
                });
            }
            try
            {
                RunUploadCounter();
                // Blocks until the upload finishes. Exceptions other than cancellation become
                // FirwareUpdateException.
                updateFirmwareManager.UpdateFirmwareAsync(fullPath, cancelToken).GetAwaiter().GetResult();
                // The device gets three reboot intervals to come back after flashing, 105 seconds
                // at the default 35.
                TimeSpan updateInterval = new TimeSpan(RebootInterval.Ticks * 3);
                DisconnectAndStartWaitingForAvialability(updateInterval, ConnectInterval);
                TimeSpan realTimeout = updateInterval;
                if (rebootInfo != null)
                {
                    // Увеличим время ожидания за счёт времени работы закадрового этапа перезагрузки иначе получается,
                    // что поток ожидания перезагрузки отваливается раньше, чем она в реальности заканчивается.
                    realTimeout = rebootInfo.TotalInterval + TimeSpan.FromMilliseconds(5000);
                }
                // Connect sets this event once the device is connected again. A cancelled token
                // throws OperationCanceledException, which is caught below and leaves reconnected
                // false.
                reconnected = awaitReconnectEvent.Wait(realTimeout, cancelToken);
            }
            catch (ThreadAbortException) { }
            catch (OperationCanceledException) { }
            catch (Exception err)
            {
                throw new FirwareUpdateException(_conString, err);
            }
            finally
            {
                // Stops the progress counter and clears the upload state on every exit path.
                updateInProgress = false;
                _uploadPath = string.Empty;
                _uploadPercent = 0;
                // On failure or timeout the event is set anyway, so other waiters are not left
                // blocked. Listeners get reconnected as the success flag.
                if (!reconnected)
                    awaitReconnectEvent.Set();
                OnFileUploadFinished(this, fullPath, reconnected);
            }
        }
        #endregion
        #endregion
        #endregion


        #region Copying & Cloning
        /// <summary>
        /// Copies connection, network, identity and detection-program fields from source to target,
        /// using Clone for the settings objects. Null arguments throw ArgumentNullException before
        /// anything is copied.
        /// </summary>
        protected static void CopyTo(DeviceSM source, DeviceSM target)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            if (target == null)
                throw new ArgumentNullException(nameof(target));

            // Copying the connection method keeps CreateNetworkOptions and SetNetworkConfig on the
            // target working with the same interface as the source.
            target._connectionMethod = source._connectionMethod;
            // BaseCamera
            if (source.SpecialParams != null)
            {
                // Special parameters and firmware version are cloned only when present; otherwise
                // the target keeps its own values.
                target.SpecialParams = (CameraSpecialParams)source.SpecialParams.Clone();
            }
            if (source.FirmwareVersion != null)
            {
                target.FirmwareVersion = (FirmwareVersion)source.FirmwareVersion.Clone();
            }
            target.channelName = source.channelName;
            target.ProgramMotionDetectionDelayList = source.ProgramMotionDetectionDelayList;
            target.ProgramInputDetectionDelay = source.ProgramInputDetectionDelay;
            target.ProgramAudioDetectionDelay = source.ProgramAudioDetectionDelay;
            // The output-contact programs use DeepClone, while the delay settings just above are
            // plain assignments.
            target.outputContactProgramList = source.outputContactProgramList.DeepClone();
            // Connection string, network settings and timeouts are cloned, and these three must be
            // non-null on the source or a NullReferenceException is thrown.
            target._conString = (ConString)source._conString.Clone();
            target.networkSettings = (CameraNetworkSettings)source.networkSettings.Clone();
            target.networkTimeouts = (INetworkTimeoutAggregator)source.networkTimeouts.Clone();

            target._type = source._type;
            target.cameraID = source.cameraID;
            try { target._CamID = source._CamID; }
            catch { }
            target.deviceName = source.deviceName;
            target._deviceGroup = source._deviceGroup;
            target._macAddress = source._macAddress;
            target.channelNum = source.channelNum;
            target._rebootInterval = source._rebootInterval;
            target._protocol = source._protocol;
            target._camModel = source._camModel;
            if (source.Profiles != null)
            {
                target.Profiles = (DeviceProfiles)source.Profiles.Clone();
            }
        }
        #endregion
    }
}
