using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;

using System.Timers;

using Peldatro.Log4net.Extensions;
using log4net;

using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;

using VideoSource;

using Peldatro.BSeries.SDK.Definitions;

namespace Peldatro.BSeries.SDK
{
    public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
    {
        #region INetwork methods's realizations

        /// <summary>
        /// Applies a full network configuration and then keeps the client's connection address in
        /// step with it, so the code after a reconnect targets the camera where it will now be
        /// reachable. Requires Administrator level and a non-null value; finishes by raising
        /// SendCameraSettingsChanged with the caller's options.
        /// </summary>
        public override void SetNetworkConfig(IAMNetworkOptions value)
        {
            if (value == null)
            {
                throw (new ArgumentNullException());
            }

            // Проверка прав доступа
            CheckSecurityLevel(sl => (sl == UserSecurityLevelType.Administrator), true);
            // GetNetworkConfig is called while the connection method is still Unknown, before the
            // three-way branch on _connectionMethod below.
            if (_connectionMethod == ConnectionMethods.Unknown)
            {
              GetNetworkConfig();
            }

            bool isDDNSDomainNameExplicitlySpecifiedInConstringGuess = true;

            //На случай, если мы подключились не по доменному имени
            foreach (char ch in _conString.ip)
            {
                if (!Char.IsNumber(ch) && !Char.IsPunctuation(ch))
                {
                    isDDNSDomainNameExplicitlySpecifiedInConstringGuess = false;
                    break;
                }
            }
            
            // LAN path: the whole configuration, addresses included, is written with fullSettings
            // true.
            if (_connectionMethod == ConnectionMethods.LAN)
            {
                SetLanConfig(value, true);
                if (!isDDNSDomainNameExplicitlySpecifiedInConstringGuess)
                  if (value.DDNSOn)
                  {

                    // With DDNS on, a non-empty domain name different from the current address
                    // becomes the new address; an empty name falls back to value.IP; a name equal
                    // to the current address leaves it unchanged.
                    if (value.DDNSDomainName != _conString.ip && value.DDNSDomainName != "")
                      _conString.ip = value.DDNSDomainName;
                    else if (value.DDNSDomainName == "")
                      _conString.ip = value.IP;
                  }
                  else
                    _conString.ip = value.IP;

            }
            else if (_connectionMethod == ConnectionMethods.Other)
            {
              // Keeps the current address, resolved through DNS to its first address when it is a
              // host name, so it is captured before SetLanConfig changes the camera.
              // GetHostAddresses throws if the name cannot be resolved, and indexing [0] throws on
              // an empty result.
              string connectionString_ip = _conString.ip;
              if (!isDDNSDomainNameExplicitlySpecifiedInConstringGuess)
                connectionString_ip = Dns.GetHostAddresses(_conString.ip)[0].ToString();

              //Базовый LAN конфиг тоже обновляем так как UDP_SET_DEVICE_INFO меняет IP, Gateway и маску
              SetLanConfig(value, true);

               if (!isDDNSDomainNameExplicitlySpecifiedInConstringGuess)
                 if (value.DDNSOn)
                 {
                   // Same DDNS rule as the LAN path, except that the fallback is the address
                   // captured above, not value.IP.
                   if (value.DDNSDomainName != _conString.ip && value.DDNSDomainName != "")
                     _conString.ip = value.DDNSDomainName;
                   else if (value.DDNSDomainName == "")
                     _conString.ip = connectionString_ip;
                 }
                 else
                   _conString.ip = connectionString_ip;

            }
            else
            {
              // Remaining connection methods: the LAN addresses from value are copied into a Wi-Fi
              // settings object. Because SetWiFiSettings is later called with fullSettings false,
              // these four addresses are not written to the camera's Wi-Fi struct; wi.IPAddress
              // only serves as the new connection address below.
              Peldatro.Camera.NetworkSettings.WiFiSettings wi = new Peldatro.Camera.NetworkSettings.WiFiSettings();
              wi.IPAddress = value.IP;
              wi.Gateway = value.Gateway;
              wi.DNS1 = value.DNS;
              wi.SubnetMask = value.Subnet;

                // fullSettings false keeps the camera's current IP, gateway, mask and primary DNS
                // in the LAN struct; then the code waits up to 90000 ms (90 s) on
                // awaitReconnectEvent before touching Wi-Fi, and the wait's outcome is not
                // checked.
                SetLanConfig(value, false);
                awaitReconnectEvent.Wait(90000);
                //В случае PPPoE меняются параметры сети
                SetWiFiSettings(wi, false);
                if (!isDDNSDomainNameExplicitlySpecifiedInConstringGuess)
                  if (value.DDNSOn)
                  {
                    // Unlike the other two paths, any case other than a non-empty domain name
                    // differing from the current address, including an empty name, sets the
                    // address to wi.IPAddress.
                    if (value.DDNSDomainName != _conString.ip && value.DDNSDomainName != "")
                      _conString.ip = value.DDNSDomainName;
                    else
                      _conString.ip = wi.IPAddress;
                  }
                  else
                    _conString.ip = wi.IPAddress;

            }

            SendCameraSettingsChanged(value);
        }

        /// <summary>
        /// Builds a NetworkOptions from the camera's NET_CONFIG: 32-bit address fields go through
        /// SDKUtils.IntToIP, ports, MAC and DDNS/PPPoE strings are copied as they are. Any failure
        /// except thread abort is wrapped in CameraParamsReceptionException with the operation name
        /// "GetLanConfig".
        /// </summary>
        public IAMNetworkOptions GetLanConfig()
        {
            NetworkOptions netSets = new NetworkOptions();
            try
            {
                NET_CONFIG nConfig = getLanConfigByStruct();

                netSets.IP = SDKUtils.IntToIP(nConfig.IPAddr);
                netSets.Subnet = SDKUtils.IntToIP(nConfig.SubNetMask);
                netSets.Gateway = SDKUtils.IntToIP(nConfig.GateWay);
                netSets.DataPort = nConfig.ComPortNo;
                netSets.WebPort = nConfig.WebPortNo;
                netSets.MAC = nConfig.RT8139MAC;

                #region DNS and DDNS
                netSets.DNS = SDKUtils.IntToIP(nConfig.DNSHostIP);
                netSets.DNS2 = SDKUtils.IntToIP(nConfig.DNSHostIP2);

                netSets.DDNSProvider = nConfig.DdnsIP;
                netSets.DDNSRegname = nConfig.DdnsName;
                netSets.DDNSPass = nConfig.DdnsPass;
                netSets.MulticastIP = SDKUtils.IntToIP(nConfig.MultiCastIPAddr);
                netSets.MulticastPort = nConfig.MultiCastPortNo;
                netSets.DDNSServerPort = nConfig.DdnsPortNo;     // DDNS translating port
                netSets.DDNSDomainName = nConfig.sysByname;
                // DdnsOpen feeds two properties: DDNSOn is true for any non-zero value, while
                // DDNSSelection keeps the raw value, e.g. 2 gives DDNSOn true and DDNSSelection 2.
                netSets.DDNSOn = (nConfig.DdnsOpen != 0);      // True - DDNS enabled
                netSets.DDNSSelection = (byte)nConfig.DdnsOpen;   // Value can be: 0 = disabled, 1 = manual DDNS port mapping, 2 = automatic DDNS port mapping
                netSets.DDNSDataPort = nConfig.DdnsMapDataPort;  // External port number for receiving data through DDNS
                netSets.DDNSWebPort = nConfig.DdnsMapWebPort;   // External port number for receiving web page through DDNS
                #endregion

                #region PPPOE
                netSets.PPPOEOn = (nConfig.PppoeOpen != 0);
                netSets.PPPOEIP = SDKUtils.IntToIP(nConfig.PppoeIPAddr);
                netSets.PPPOERetries = nConfig.PppoeTimes;
                netSets.PPPOELogin = nConfig.PppoeName;
                netSets.PPPOEPwd = nConfig.PppoePass;
                #endregion
                #region VPN
                if (IsNewModel && FirmwareVersion != null && FirmwareVersion > new BSeriesFirmwareVersion("2.3.0.3"))
                {
                    VPN_CONFIG vpnSettingsStruct = getVPNConfigByStruct();
                    netSets.VPNOn = (vpnSettingsStruct.nVpnOpen != 0);
                    // Each fixed-size byte buffer is decoded as ASCII and cut at the first NUL, so
                    // trailing zero padding never reaches the string; a buffer with no NUL yields
                    // its whole text.
                    netSets.VPNServer = (ToolsClass.ByteToStr(vpnSettingsStruct.szVpnSvr, Encoding.ASCII, -1)).Split('\0')[0];
                    netSets.VPNLogin = (ToolsClass.ByteToStr(vpnSettingsStruct.szUsr, Encoding.ASCII, -1)).Split('\0')[0];
                    netSets.VPNPassword = (ToolsClass.ByteToStr(vpnSettingsStruct.szPsw, Encoding.ASCII, -1)).Split('\0')[0];
                    netSets.VPNIP = SDKUtils.IntToIP(vpnSettingsStruct.nVpnIp);
                }
                #endregion
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, "GetLanConfig", e);
            }

            return netSets;
        }

        /// <summary>
        /// Fetches the full parameter block and returns only its sysNet part. New models use
        /// HHCMD_GET_ALL_PARAMETER_NEW with DVS_Parameter_New, older ones HHCMD_GET_ALL_PARAMETER
        /// with DVS_Parameter; SetLanConfig reads its starting struct from here, so fields it does
        /// not set keep the camera's values.
        /// </summary>
        private NET_CONFIG getLanConfigByStruct()
        {
            NET_CONFIG nConfig = new NET_CONFIG();
            if (IsNewModel)
            {
                DVS_Parameter_New sets;
                DirectSDK.GetServerConfig<DVS_Parameter_New>(_conString, HHCMD_NET.HHCMD_GET_ALL_PARAMETER_NEW, out sets);
                nConfig = sets.sysNet;
            }
            else
            {
                DVS_Parameter sets;
                DirectSDK.GetServerConfig<DVS_Parameter>(_conString, HHCMD_NET.HHCMD_GET_ALL_PARAMETER, out sets);
                nConfig = sets.sysNet;
            }

            return nConfig;
        }

        /// <summary>
        /// Reads the VPN struct with HHCMD_GET_VPN_CONFIG; used both by GetLanConfig and as the
        /// base that SetLanConfig edits.
        /// </summary>
        private VPN_CONFIG getVPNConfigByStruct()
        {
            VPN_CONFIG vpnConfig;
            DirectSDK.GetServerConfig<VPN_CONFIG>(_conString, HHCMD_NET.HHCMD_GET_VPN_CONFIG, out vpnConfig);
            return vpnConfig;
        }

        /// <summary>
        /// Writes wired-network settings by read-modify-write. fullSettings false leaves IP,
        /// gateway, subnet and primary DNS as the camera has them, while all other fields are still
        /// overwritten. value must be a NetworkOptions, as it is cast directly. Returns
        /// HHERR_NOERROR whenever it does not throw; failures become CameraParamsSetException
        /// carrying this method's name.
        /// </summary>
        public HHERR_CODE SetLanConfig(IAMNetworkOptions value, bool fullSettings)
        {
            if (value == null)
            {
                throw (new ArgumentNullException("value"));
            }

            // Проверка прав доступа
            CheckSecurityLevel(sl => (sl == UserSecurityLevelType.Administrator), true);

            try
            {
                NetworkOptions settings = (NetworkOptions)value;
                byte[] temp = null;
                #region VPN
                // VPN is written first and separately, only for new models with firmware above
                // 2.3.0.3. Server, login and password are each cut to at most 32 characters and
                // copied into fresh zeroed 32-byte buffers, so shorter strings stay NUL-padded.
                if (IsNewModel && FirmwareVersion > new BSeriesFirmwareVersion("2.3.0.3"))
                {
                    VPN_CONFIG vpnSettingsStruct = getVPNConfigByStruct();

                    vpnSettingsStruct.nVpnOpen = Convert.ToByte(settings.VPNOn);
                    vpnSettingsStruct.szVpnSvr = new byte[32];
                    temp = ToolsClass.StrToByte(settings.VPNServer.Substring(0, Math.Min(settings.VPNServer.Length, 32)), -1);
                    Array.Copy(temp, vpnSettingsStruct.szVpnSvr, temp.Length);
                    vpnSettingsStruct.szUsr = new byte[32];
                    temp = ToolsClass.StrToByte(settings.VPNLogin.Substring(0, Math.Min(settings.VPNLogin.Length, 32)), -1);
                    Array.Copy(temp, vpnSettingsStruct.szUsr, temp.Length);
                    vpnSettingsStruct.szPsw = new byte[32];
                    temp = ToolsClass.StrToByte(settings.VPNPassword.Substring(0, Math.Min(settings.VPNPassword.Length, 32)), -1);
                    Array.Copy(temp, vpnSettingsStruct.szPsw, temp.Length);

                    setVPNConfigByStruct(vpnSettingsStruct);
                }
                #endregion

                // Starts from the camera's current NET_CONFIG, so any field this method does not
                // assign is sent back unchanged.
                NET_CONFIG net_conf = getLanConfigByStruct();
                #region Data port
                // The data port is changed only when the caller supplied one; a null DataPort
                // keeps the camera's value.
                if (settings.DataPort.HasValue)
                {
                    net_conf.ComPortNo = (ushort)settings.DataPort;
                }
                #endregion
                #region DNS and DDNS
                net_conf.DdnsName = settings.DDNSRegname;
                net_conf.DdnsPass = settings.DDNSPass;
                net_conf.DdnsIP = settings.DDNSProvider;

                #endregion

                #region PPPOE
                net_conf.PppoeName = settings.PPPOELogin;
                net_conf.PppoePass = settings.PPPOEPwd;

                #endregion
                // DHCP is stored as 1 when DHCPOn is true and 0 when false.
                net_conf.DHCP = Convert.ToByte(settings.DHCPOn);

                #region MAC address
                //Проверяем, если MAC ненулевое, то отправляем его в параметрах
                //при отправке нулевого MAC, камера отвечала ошибкой.
                if (settings.MAC != null)
                    net_conf.RT8139MAC = settings.MAC;
                #endregion
                #region UI для ввода второго DNS и мульткаст адреса
                // The secondary DNS and multicast address are converted and written on every call,
                // even when fullSettings is false.
                net_conf.DNSHostIP2 = SDKUtils.IPtoInt(settings.DNS2);
                net_conf.MultiCastIPAddr = SDKUtils.IPtoInt(settings.MulticastIP);
                #endregion
                #region Web and DDNS ports
                net_conf.WebPortNo = (ushort)settings.WebPort;
                net_conf.DdnsPortNo = (ushort)settings.DDNSServerPort;
                net_conf.DdnsMapDataPort = Convert.ToUInt16(settings.DDNSDataPort);
                net_conf.DdnsMapWebPort = Convert.ToUInt16(settings.DDNSWebPort);
                #endregion
                // DDNS mode: when DDNS is on, a selection of 0 is stored as 1 and any other
                // selection as it is (selection 2 stays 2); when off, 0 is stored whatever the
                // selection.
                if (settings.DDNSOn)
                {
                  net_conf.DdnsOpen = (uint)(settings.DDNSSelection == 0 ? 1 : settings.DDNSSelection);
                }
                else
                  net_conf.DdnsOpen = 0;
                //Маленькая, но гадость
                //Это влияет на первый MulticastPort
                net_conf.MultiCastPortNo = (ushort)settings.MulticastPort;

                net_conf.PppoeOpen = Convert.ToByte(settings.PPPOEOn);

                //Не применяется после нажатия на кнопку "Применить общие настройки"
                net_conf.PppoeIPAddr = SDKUtils.IPtoInt(settings.PPPOEIP);

                net_conf.PppoeTimes = settings.PPPOERetries;
                net_conf.sysByname = settings.DDNSDomainName;

                // Если не надо сохранять такие параметры как IP/gateway/subnet/DNS
                // при смене конфигурации камеры по другому интерфейсу... или при клонировании
                if (fullSettings)
                {
                    if (settings.IP != "" && settings.IP != "..." && settings.IP != "0.0.0.0")
                    {
                        net_conf.IPAddr = SDKUtils.IPtoInt(settings.IP);
                    }

                    if (settings.Gateway != "" && settings.Gateway != "..." && settings.Gateway != "0.0.0.0")
                    {
                        net_conf.GateWay = SDKUtils.IPtoInt(settings.Gateway);
                    }

                    if (settings.Subnet != "" && settings.Subnet != "..." && settings.Subnet != "0.0.0.0")
                    {
                        net_conf.SubNetMask = SDKUtils.IPtoInt(settings.Subnet);
                    }

                    if (settings.DNS != "" && settings.DNS != "...")
                    {
                        net_conf.DNSHostIP = SDKUtils.IPtoInt(settings.DNS);
                    }
                }

                // Order matters: the struct is sent before UpdateParams stores a clone of the
                // caller's options, and only after both is the connection dropped.
                setLanConfigByStruct(net_conf);
                UpdateParams(settings.Clone());

                // When the client is connected or reconnecting, _needReboot is raised only for the
                // duration of DisconnectAndStartWaitingForAvialability, called with RebootInterval
                // and ConnectInterval, and is cleared again once that call returns.
                if ((status == ConStatus.Reconnect) || (status == ConStatus.Connected))
                {
                    _needReboot = true;
                    DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                    _needReboot = false;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }

            return HHERR_CODE.HHERR_NOERROR;
        }


        /// <summary>
        /// Sends the LAN struct with HHCMD_SET_NET_CONFIG on channel 0; the returned code is always
        /// HHERR_NOERROR, so failure can only surface as an exception from DirectSDK.
        /// </summary>
        private HHERR_CODE setLanConfigByStruct(NET_CONFIG value)
        {
            DirectSDK.SetServerConfig<NET_CONFIG>(_conString, HHCMD_NET.HHCMD_SET_NET_CONFIG, value, 0);
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Sends the VPN struct with HHCMD_SET_VPN_CONFIG, using the connection's own channel
        /// rather than 0.
        /// </summary>
        private HHERR_CODE setVPNConfigByStruct(VPN_CONFIG value)
        {
            DirectSDK.SetServerConfig<VPN_CONFIG>(_conString, HHCMD_NET.HHCMD_SET_VPN_CONFIG, value, _conString.channel);
            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion

        #region WiFi

        /// <summary>
        /// Reads the Wi-Fi struct and maps it into WiFiSettings: Exists is set true whenever the
        /// read succeeds, Enabled and DHCPOn are true only for the exact value 1, addresses go
        /// through IntToIP, and SSID and password are decoded from their byte buffers. Failures are
        /// wrapped with the operation name "GetWiFiConfig".
        /// </summary>
        public Peldatro.Camera.NetworkSettings.IWiFiSettings GetWiFiSettings()
        {
            Peldatro.Camera.NetworkSettings.WiFiSettings settings = new Peldatro.Camera.NetworkSettings.WiFiSettings();
            try
            {
                WF_NET_CONFIG configStruct = getWiFiConfigByStruct();
                settings = new Peldatro.Camera.NetworkSettings.WiFiSettings()
                    {
                        Enabled = (configStruct.wfOpen == 1),
                        Exists = true,
                        DHCPOn = configStruct.dhcpOpen == 1,
                        IPAddress = SDKUtils.IntToIP(configStruct.ipAddress),
                        SubnetMask = SDKUtils.IntToIP(configStruct.subMask),
                        Gateway = SDKUtils.IntToIP(configStruct.gateWay),
                        DNS1 = SDKUtils.IntToIP(configStruct.dnsIP1),
                        DNS2 = SDKUtils.IntToIP(configStruct.dnsIP2),
                        MacAddress = configStruct.macAddress,
                        SSID = ToolsClass.ByteToStr(configStruct.ssidName, null, -1),
                        Password = ToolsClass.ByteToStr(configStruct.pswText, null, -1),
                        Channel = configStruct.channel
                    };
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, "GetWiFiConfig", e);
            }

            return settings;
        }

        /// <summary>
        /// Reads the Wi-Fi struct with HHCMD_GET_WFNET; SetWiFiSettings uses it as the base for its
        /// read-modify-write.
        /// </summary>
        private WF_NET_CONFIG getWiFiConfigByStruct()
        {
            WF_NET_CONFIG configStruct;
            DirectSDK.GetServerConfig<WF_NET_CONFIG>(_conString, HHCMD_NET.HHCMD_GET_WFNET, out configStruct);
            return configStruct;
        }

        /// <summary>
        /// Writes Wi-Fi settings the same way SetLanConfig writes LAN ones: fetch, overwrite, send,
        /// UpdateParams, then reconnect when connected or reconnecting. value must be a
        /// WiFiSettings because it is cast directly; Administrator level is required.
        /// </summary>
        protected HHERR_CODE SetWiFiSettings(Peldatro.Camera.NetworkSettings.IWiFiSettings value, bool fullSettings)
        {
            if (value == null)
                throw (new ArgumentNullException("value"));

            // Проверка прав доступа
            CheckSecurityLevel(sl => (sl == UserSecurityLevelType.Administrator), true);

            Peldatro.Camera.NetworkSettings.WiFiSettings settings = (Peldatro.Camera.NetworkSettings.WiFiSettings)value;

            try
            {
                WF_NET_CONFIG net_conf = getWiFiConfigByStruct();
                net_conf.wfOpen = Convert.ToByte(settings.Enabled);

                // DHCP and channel are overwritten only when the caller set them; null keeps the
                // camera's current values.
                if (settings.DHCPOn != null)
                    net_conf.dhcpOpen = Convert.ToByte(settings.DHCPOn);
                if (settings.Channel != null)
                    net_conf.channel = settings.Channel.Value;
                // The MAC struct field is replaced by a new array of the caller's length, so the
                // struct takes whatever MAC length the settings carry.
                net_conf.macAddress = new byte[settings.MacAddress.Length];
                Array.Copy(settings.MacAddress, net_conf.macAddress, settings.MacAddress.Length);
                // ssidLen takes the untruncated SSID length, and Convert.ToByte throws for lengths
                // above 255, which ends in CameraParamsSetException; the name bytes themselves are
                // cut to 34 characters in a zeroed 34-byte buffer.
                net_conf.ssidLen = Convert.ToByte(settings.SSID.Length);
                net_conf.ssidName = new byte[34];
                byte[] temp = ToolsClass.StrToByte(settings.SSID.Substring(0, Math.Min(settings.SSID.Length, 34)), -1);
                Array.Copy(temp, net_conf.ssidName, temp.Length);
                // The password length is capped at 34, matching the 34-byte buffer the truncated
                // password is copied into; e.g. a 40-character password gives pswLen 34.
                net_conf.pswLen = Convert.ToByte(Math.Min(settings.Password.Length, 34));
                net_conf.pswText = new byte[34];
                temp = ToolsClass.StrToByte(settings.Password.Substring(0, Math.Min(settings.Password.Length, 34)), -1);
                Array.Copy(temp, net_conf.pswText, temp.Length);
                // The secondary DNS is written regardless of fullSettings.
                net_conf.dnsIP2 = SDKUtils.IPtoInt(settings.DNS2);

                // Если не надо сохранять такие параметры как IP/gateway/subnet/DNS
                // при смене конфигурации камеры по другому интерфейсу... или при клонировании
                if (fullSettings)
                {
                    if (settings.IPAddress != "" && settings.IPAddress != "..." && settings.IPAddress != "0.0.0.0")
                    {
                        net_conf.ipAddress = SDKUtils.IPtoInt(settings.IPAddress);
                    }

                    if (settings.Gateway != "" && settings.Gateway != "..." && settings.Gateway != "0.0.0.0")
                    {
                        net_conf.gateWay = SDKUtils.IPtoInt(settings.Gateway);
                    }

                    if (settings.SubnetMask != "" && settings.SubnetMask != "..." && settings.SubnetMask != "0.0.0.0")
                    {
                        net_conf.subMask = SDKUtils.IPtoInt(settings.SubnetMask);
                    }

                    if (settings.DNS1 != "" && settings.DNS1 != "...")
                    {
                        net_conf.dnsIP1 = SDKUtils.IPtoInt(settings.DNS1);
                    }
                }

                // Sent before UpdateParams and the reconnect; _needReboot is raised only for the
                // duration of the reconnect call, as in SetLanConfig.
                setWiFiConfigByStruct(net_conf);
                UpdateParams(settings.Clone());

                if ((status == ConStatus.Reconnect) || (status == ConStatus.Connected))
                {
                    _needReboot = true;
                    DisconnectAndStartWaitingForAvialability(RebootInterval, ConnectInterval);
                    _needReboot = false;
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }

            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Sends the Wi-Fi struct with HHCMD_SET_WFNET on channel 0; the result is always
        /// HHERR_NOERROR unless DirectSDK throws.
        /// </summary>
        private HHERR_CODE setWiFiConfigByStruct(WF_NET_CONFIG value)
        {
            DirectSDK.SetServerConfig<WF_NET_CONFIG>(_conString, HHCMD_NET.HHCMD_SET_WFNET, value, 0);
            return HHERR_CODE.HHERR_NOERROR;
        }

        #endregion WiFi

        #region UPnP
        /// <summary>
        /// Reads the UPnP struct with HHCMD_GET_UPNP and wraps it in UpnpConfig; failures become
        /// CameraParamsReceptionException named after this method.
        /// </summary>
        public UpnpConfig GetUpnpConfig()
        {
            UpnpConfig cfg = new UpnpConfig();
            try
            {
                UPNP_CONFIG configStruct;
                DirectSDK.GetServerConfig<UPNP_CONFIG>(_conString, HHCMD_NET.HHCMD_GET_UPNP, out configStruct);
                cfg = new UpnpConfig(configStruct);
            }
            catch(System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }

            return cfg;
        }

        /// <summary>
        /// Sends the struct held in value.InternalData as it is with HHCMD_SET_UPNP on channel 0;
        /// no read-modify-write, no UpdateParams and no reconnect, unlike the LAN and Wi-Fi
        /// setters.
        /// </summary>
        public HHERR_CODE SetUpnpConfig(UpnpConfig value)
        {
            if (value == null)
            {
                throw (new ArgumentNullException("value"));
            }

            // Проверка прав доступа
            CheckSecurityLevel(sl => (sl == UserSecurityLevelType.Administrator), true);

            try
            {
                UPNP_CONFIG net_conf = value.InternalData;
                DirectSDK.SetServerConfig<UPNP_CONFIG>(_conString, HHCMD_NET.HHCMD_SET_UPNP, net_conf, 0);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }
            return HHERR_CODE.HHERR_NOERROR;
        }
        #endregion

        #region Mail

        /// <summary>
        /// Reads the mail struct with HHCMD_GET_MAIL and wraps it in MailConfig; errors are wrapped
        /// with this method's name.
        /// </summary>
        public MailConfig GetMailConfig()
        {
            MailConfig cfg = new MailConfig();
            try
            {
                MAIL_CONFIG configStruct;
                DirectSDK.GetServerConfig<MAIL_CONFIG>(_conString, HHCMD_NET.HHCMD_GET_MAIL, out configStruct);
                cfg = new MailConfig(configStruct);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }

            return cfg;
        }

        /// <summary>
        /// Sends value.InternalData directly with HHCMD_SET_MAIL after the Administrator check; the
        /// only result other than an exception is HHERR_NOERROR.
        /// </summary>
        public HHERR_CODE SetMailConfig(MailConfig value)
        {
            if (value == null)
            {
                throw (new ArgumentNullException("value"));
            }

            // Проверка прав доступа
            CheckSecurityLevel(sl => (sl == UserSecurityLevelType.Administrator), true);

            try
            {
                MAIL_CONFIG net_conf = value.InternalData;
                DirectSDK.SetServerConfig<MAIL_CONFIG>(_conString, HHCMD_NET.HHCMD_SET_MAIL, net_conf, 0);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }
            return HHERR_CODE.HHERR_NOERROR;
        }

        #endregion

        #region FTP

        /// <summary>
        /// The "B-9xx" model returns a default FTPConfig without asking the camera; any other model
        /// reads FTP_CONFIG with HHCMD_GET_FTP_CONFIG.
        /// </summary>
        public FTPConfig GetFtpConfig()
        {
            FTPConfig cfg = new FTPConfig();
            try
            {
                if (_camModel == "B-9xx")
                {
                    return cfg; //не поддерживает FTP
                }

                FTP_CONFIG configStruct;
                DirectSDK.GetServerConfig<FTP_CONFIG>(_conString, HHCMD_NET.HHCMD_GET_FTP_CONFIG, out configStruct);
                cfg = new FTPConfig(configStruct);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }

            return cfg;
        }

        /// <summary>
        /// For "B-9xx" the method returns HHNET_COM_ERROR without contacting the camera, but only
        /// after the null and Administrator checks, so those can still throw for that model.
        /// </summary>
        public HHERR_CODE SetFtpConfig(FTPConfig value)
        {
            if (value == null)
            {
                throw (new ArgumentNullException("value"));
            }

            // Проверка прав доступа
            CheckSecurityLevel(sl => (sl == UserSecurityLevelType.Administrator), true);

            if (_camModel == "B-9xx")
            {
                return HHERR_CODE.HHNET_COM_ERROR; //не поддерживает FTP
            }

            try
            {
                FTP_CONFIG net_conf = value.InternalData;
                DirectSDK.SetServerConfig<FTP_CONFIG>(_conString, HHCMD_NET.HHCMD_SET_FTP_CONFIG, net_conf, 0);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsSetException(_conString, System.Reflection.MethodBase.GetCurrentMethod().Name, e);
            }
            return HHERR_CODE.HHERR_NOERROR;
        }

        #endregion

        #region Методы интерфейса IAMVideoMotionDetection

        /// <summary>
        /// Builds a MotionDetectorConfig for the connection's channel. Channels 4 and above get a
        /// default config with no camera call. New models report areas as pixel rectangles on a
        /// 704x576 grid; older ones report one bitmask per row of a 22x18 cell grid, turned into
        /// rectangles by getDetectedAreas. At most four areas are returned, and only schedule entry
        /// 0 is read, stored under day-of-week key 7.
        /// </summary>
        public override Peldatro.MotionDetection.MotionDetectorConfig GetMotionDetectorConfig()
        {
            Peldatro.MotionDetection.MotionDetectorConfig settings = new Peldatro.MotionDetection.MotionDetectorConfig();
            if (_conString.channel >= 4)
            {
                return settings; //не поддерживает детектор движения
            }

            try
            {
                // Alarm delay and sensitivity are shared by all areas, threshold is disabled, and
                // areas may not intersect, for both model lines.
                settings = new Peldatro.MotionDetection.MotionDetectorConfig();
                settings.IsAlarmDelayShared = true;
                settings.IsSensitivityShared = true;
                settings.IsThresholdShared = false;
                settings.IsThresholdEnabled = false;
                settings.MonitoredAreaMaxCount = 4;
                settings.IsAreaIntersectPossible = false;

                if (IsNewModel)
                {
                    settings.MonitoredRowCount = 576;
                    settings.MonitoredColumnCount = 704;
                    // Camera level maps to percent in steps of 25: level 3 gives 75; level 5 gives
                    // 125, which the cap below clamps to 100.
                    settings.SensetivityStep = 25; //100/4
                    VIDEOMOTION_CONFIG_NEW detectorParams = getDVSParameterNew().sysVideoMotion[_conString.channel];
                    int level = detectorParams.DetectLevel;

                    settings.IsDetectorOn = Convert.ToBoolean(detectorParams.DetectOpen);
                    Schedule.ScheduleTask schTask = new Schedule.ScheduleTask();
                    schTask.DOW = 7;
                    schTask.IsUsed = Convert.ToBoolean(detectorParams.tSchTable1[0].bDetectOpen);
                    // Only hour and minute come from the camera; year, month, day and the second
                    // are fixed in code. An hour above 23 or a minute above 59 makes the DateTime
                    // constructor throw, which ends in CameraParamsReceptionException.
                    schTask.StartTime = new DateTime(2000, 1, 1, detectorParams.tSchTable1[0].nBgnHour,
                        detectorParams.tSchTable1[0].nBgnMinute, 1);
                    schTask.EndTime = new DateTime(2000, 1, 1, detectorParams.tSchTable1[0].nEndHour,
                        detectorParams.tSchTable1[0].nEndMinute, 1);

                    settings.WeeklySchedule = new Dictionary<int, Schedule.ScheduleTask>(1);
                    settings.WeeklySchedule[7] = schTask;

                    foreach (AREA_RECT ar in detectorParams.DetectArea)
                    {
                        Peldatro.MotionDetection.MonitoredArea ma = new Peldatro.MotionDetection.MonitoredArea();
                        ma.Bounds = new Rectangle(ar.X, ar.Y, ar.W, ar.H);
                        // Every area gets the same alarm delay, taken from
                        // ProgramMotionDetectionDelay rather than from the camera struct.
                        ma.AlarmDelay = (int)ProgramMotionDetectionDelay;
                        ma.Sensitivity = level * 25;
                        if (ma.Sensitivity > 100)
                        {
                            ma.Sensitivity = 100;
                        }

                        // Areas whose IsBoundSquare is false are skipped and do not count toward
                        // the four-area limit.
                        if (ma.IsBoundSquare)
                        {
                            settings.MonitoredAreas.Add(ma);
                        }

                        if (settings.MonitoredAreas.Count == settings.MonitoredAreaMaxCount)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    settings.MonitoredRowCount = 18;
                    settings.MonitoredColumnCount = 22;
                    // Old models expose sensitivity in steps of 5 and the raw camera level is used
                    // as it is, without scaling or clamping.
                    settings.SensetivityStep = 5; //20/4
                    VIDEO_MOTION_CONFIG detectorParams = getDVSParameter().sysVideoMotion[_conString.channel];
                    int level = detectorParams.DetectLevel;

                    settings.IsDetectorOn = Convert.ToBoolean(detectorParams.DetectOpen);
                    Schedule.ScheduleTask schTask = new Schedule.ScheduleTask();
                    schTask.DOW = 7;
                    schTask.IsUsed = Convert.ToBoolean(detectorParams.tSchTable[0].bDetectOpen);
                    schTask.StartTime = new DateTime(2000, 1, 1, detectorParams.tSchTable[0].nBgnHour,
                        detectorParams.tSchTable[0].nBgnMinute, 1);
                    schTask.EndTime = new DateTime(2000, 1, 1, detectorParams.tSchTable[0].nEndHour,
                        detectorParams.tSchTable[0].nEndMinute, 1);

                    settings.WeeklySchedule = new Dictionary<int, Schedule.ScheduleTask>(1);
                    settings.WeeklySchedule[7] = schTask;

                    // The 22-column width bounds how many low bits of each row mask are read; the
                    // 18-row count is not passed, so the number of rows follows the length of the
                    // camera's DetectArea array.
                    List<Rectangle> Areas = getDetectedAreas(detectorParams.DetectArea, settings.MonitoredColumnCount);
                    foreach (Rectangle recor in Areas)
                    {
                        Peldatro.MotionDetection.MonitoredArea ma = new Peldatro.MotionDetection.MonitoredArea();
                        ma.Bounds = recor;
                        ma.AlarmDelay = (int)ProgramMotionDetectionDelay;
                        ma.Sensitivity = level;
                        settings.MonitoredAreas.Add(ma);

                        if (settings.MonitoredAreas.Count == settings.MonitoredAreaMaxCount)
                        {
                            break;
                        }
                    }

                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new CameraParamsReceptionException(_conString, "GetMotionDetectorConfig", e);
            }

            return settings;
        }

        /// <summary>
        /// Converts per-row bitmasks into rectangles in two passes. Row i is areasFromCamera[i];
        /// bit j (least significant first) set means cell (j, i) is active. Pass one joins adjacent
        /// set bits in a row into runs; pass two stacks runs from consecutive rows into one
        /// rectangle when their left and right edges match. columnCount must be at most 32, since a
        /// BitArray built from one int holds 32 bits. Example: rows 0 and 1 both 6 (bits 1 and 2)
        /// give runs (1,0,2,1) and (1,1,2,1), merged into (1,0,2,2).
        /// </summary>
        List<Rectangle> getDetectedAreas(int[] areasFromCamera, int columnCount)
        {
            List<Rectangle> first = new List<Rectangle>();
            List<Rectangle> hOptimization = new List<Rectangle>();

            Rectangle tempRect;
            int optimizedIndex;
            BitArray bitArray;

            int i = 0;
            foreach (int subArea in areasFromCamera)
            {
                bitArray = new BitArray(new int[] { subArea });

                for (int j = 0; j < columnCount; j++)
                {
                    if (bitArray[j] == true)
                    {

                        tempRect = new Rectangle(j, i, 1, 1);
                        optimizedIndex = -1;

                        // Bits are scanned left to right, so a new cell extends the run in its row
                        // whose Right equals the cell's Left; otherwise it starts a new run. E.g.
                        // bits 0,1,3 give runs (0,i,2,1) and (3,i,1,1).
                        for (int x = 0; x < hOptimization.Count; x++)
                        {
                            if (hOptimization[x].Y == i)
                            {
                                if (hOptimization[x].Right == tempRect.Left)
                                {
                                    optimizedIndex = x;
                                    break;
                                }
                            }
                        }
                        if (optimizedIndex == -1)
                        {
                            hOptimization.Add(tempRect);
                        }
                        else
                        {
                            hOptimization[optimizedIndex] = Rectangle.Union(hOptimization[optimizedIndex], tempRect);
                        }
                    }
                }
                i++;
            }

            // Runs are visited in row order, so a run joins the first rectangle whose Bottom
            // equals its Top and whose Left and Right both match. An L-shape therefore stays as
            // two rectangles; runs of different widths are never merged.
            foreach (Rectangle resRect in hOptimization)
            {
                optimizedIndex = -1;
                for (int x = 0; x < first.Count; x++)
                {
                    if (resRect.Top == first[x].Bottom)
                    {
                        if (resRect.Left == first[x].Left)
                        {
                            if (resRect.Right == first[x].Right)
                            {
                                optimizedIndex = x;
                                break;
                            }
                        }
                    }
                }
                if (optimizedIndex == -1)
                {
                    first.Add(resRect);
                }
                else
                {
                    first[optimizedIndex] = Rectangle.Union(first[optimizedIndex], resRect);
                }
            }

            return first;
        }
        #endregion
    }
}
