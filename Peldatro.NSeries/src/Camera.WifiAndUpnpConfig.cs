/*
 * Reads and writes the camera's wireless-network and UPnP settings through its HTTP parameter CGI,
 * as part of the partial Camera class. GetWifiConfig and GetUpnpConfig send an action=list request
 * for one parameter group and map the returned key/value lines onto WifiOptions or UpnpOptions.
 * Each getter then throws one CameraParamsReceptionException that names every expected key that
 * was absent. SetWifiConfig sends an action=update request holding only the fields that differ
 * from cachedWifi, which GetWifiConfig fills, and then marks that cache stale; SetUpnpConfig sends
 * every UPnP field each time. Both setters check the user's security level first and report
 * request failures as an HHERR_CODE instead of throwing.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;

using VideoSource;

using Peldatro.Camera;
using Peldatro.WebSourceView;
using Peldatro.DifferentPublishExceptions;


namespace Peldatro.NSeries
{
    /// <summary>
    /// Camera class for PELDATRO - N100 series
    /// </summary>
    public partial class Camera : BaseCamera
    {
        /// <summary>
        /// Получить параметры WIFI
        /// </summary>
        private WifiOptions GetWifiConfig()
        {
            // IP starts as the address used to reach the camera, so if the wireless address key is
            // missing, the ARP lookup further down still has an address to query.
            WifiOptions wifiConfig = new WifiOptions { IP = conString.ip };

            // Collects the comma-separated names of keys the camera did not return, for example
            // "DHCP,DNS2" when those two are absent. It is checked only after the try block, so
            // every missing key is gathered before a single exception is thrown.
            string badParams = "";
            HttpWebRequest request = null;

            try
            {
                request = HttpSource.GetWebRequest(
                    string.Format("http://{0}{1}/cgi-bin/admin/param?action=list&group=General.Network.Wireless",
                    conString.ip,
                    conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : ""),
                    this.conString,
                    this.NetworkTimeouts);

                // The response is built from the request, and the code below reads its parsed
                // lines from BodyLines, looked up by lower-case "root."-prefixed parameter names.
                CameraResponse response = new CameraResponse(
                    request,
                    null,
                    0,
                    true,
                    null
                );

                // Only the exact value "yes" turns Wi-Fi on; any other value that is present means
                // off, and only a missing key is reported.
                if(response.BodyLines.ContainsKey("root.general.network.wireless.enabled"))
                {
                    if ( (string)response.BodyLines["root.general.network.wireless.enabled"] == "yes")
                        wifiConfig.WifiOn = true;
                    else
                        wifiConfig.WifiOn = false;
                }
                else badParams = "Enabled";

                // "dhcp" means the camera gets its wireless address automatically; any other value
                // is read as a static address.
                if (response.BodyLines.ContainsKey("root.general.network.wireless.bootproto"))
                {
                    if ((string)response.BodyLines["root.general.network.wireless.bootproto"] == "dhcp")
                        wifiConfig.DHCPOn = true;
                    else
                        wifiConfig.DHCPOn = false;
                }
                else badParams += (badParams.Length == 0 ? "" : ",") + "DHCP";

                // When present, this replaces the connection address set when wifiConfig was
                // created.
                if(response.BodyLines.ContainsKey("root.general.network.wireless.ipaddress"))
                    wifiConfig.IP = (string)response.BodyLines["root.general.network.wireless.ipaddress"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "IP";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.subnetmask"))
                    wifiConfig.Subnet = (string)response.BodyLines["root.general.network.wireless.subnetmask"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "Subnet";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.defaultrouter"))
                    wifiConfig.Gateway = (string)response.BodyLines["root.general.network.wireless.defaultrouter"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "Gateway";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.dnsserver1"))
                    wifiConfig.DNS = (string)response.BodyLines["root.general.network.wireless.dnsserver1"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "DNS";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.dnsserver2"))
                    wifiConfig.DNS2 = (string)response.BodyLines["root.general.network.wireless.dnsserver2"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "DNS2";

                // MAC is taken from the camera if the key is given. Otherwise, when
                // EnableGetMacByARP is set, it is looked up by ARP on wifiConfig.IP, and it is
                // reported missing only if that lookup is disabled or throws.
                if (response.BodyLines.ContainsKey("root.general.network.wireless.macaddress"))
                    wifiConfig.MAC = MACAddress.StringToMacAddress((string)response.BodyLines["root.general.network.wireless.macaddress"]);
                else if (EnableGetMacByARP)
                    try
                    {
                        // Any exception from the ARP lookup becomes a missing MAC entry instead of
                        // failing the whole read.
                        wifiConfig.MAC = ToolsClass.GetMacByARP(wifiConfig.IP);
                    }
                    catch (Exception) { badParams += (badParams.Length == 0 ? "" : ",") + "MAC"; }
                else badParams += (badParams.Length == 0 ? "" : ",") + "MAC";

                // The value "none" leaves SelectedAdapter at its default without counting as
                // missing. Any other value must be numeric, otherwise Convert.ToInt32 throws and
                // the whole read fails as "WifiParams".
                if (response.BodyLines.ContainsKey("root.general.network.wireless.activesettingindex"))
                {
                    if ((string)response.BodyLines["root.general.network.wireless.activesettingindex"] != "none")
                        wifiConfig.SelectedAdapter = Convert.ToInt32((string)response.BodyLines["root.general.network.wireless.activesettingindex"]);
                }
                else badParams += (badParams.Length == 0 ? "" : ",") + "SelectedAdapter";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.ssid"))
                    wifiConfig.SSID = (string)response.BodyLines["root.general.network.wireless.w0.ssid"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "SSID";

                // Only "Managed" sets ManagedType; any other value, such as the "Adhoc" that
                // SetWifiConfig writes, clears it.
                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.nettype"))
                    if ((string)response.BodyLines["root.general.network.wireless.w0.nettype"] == "Managed")
                        wifiConfig.ManagedType = true;
                    else
                        wifiConfig.ManagedType = false;
                else badParams += (badParams.Length == 0 ? "" : ",") + "ManagedType";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.authentication"))
                    wifiConfig.AuthType = (string)response.BodyLines["root.general.network.wireless.w0.authentication"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "Authentication";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wpadataencrypt"))
                    wifiConfig.WpaEncr = (string)response.BodyLines["root.general.network.wireless.w0.wpadataencrypt"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WpaEncrypt";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wpagenmethod"))
                    wifiConfig.WpaMethod = (string)response.BodyLines["root.general.network.wireless.w0.wpagenmethod"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WpaGenMethod";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wpaphrase"))
                    wifiConfig.WpaPhrase = (string)response.BodyLines["root.general.network.wireless.w0.wpaphrase"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WpaPhrase";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wpakey"))
                    wifiConfig.WpaKey = (string)response.BodyLines["root.general.network.wireless.w0.wpakey"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WpaKey";

                // Both "SharedKey" and "WEP" count as WEP on, matching the two words SetWifiConfig
                // writes depending on the camera subtype; anything else means no WEP.
                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepdataencrypt"))
                    if ((string)response.BodyLines["root.general.network.wireless.w0.wepdataencrypt"] == "SharedKey" || 
                        (string)response.BodyLines["root.general.network.wireless.w0.wepdataencrypt"] == "WEP")
                        wifiConfig.WepEncr = true;
                    else
                        wifiConfig.WepEncr = false;
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepMode";

                // "128bit" sets WepLong; any other value, such as "64bit", clears it.
                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepkeylength"))
                    if ((string)response.BodyLines["root.general.network.wireless.w0.wepkeylength"] == "128bit")
                        wifiConfig.WepLong = true;
                    else
                        wifiConfig.WepLong = false;
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepLong";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepgenmethod"))
                    if ((string)response.BodyLines["root.general.network.wireless.w0.wepgenmethod"] == "Hex")
                        wifiConfig.WepHexMode = true;
                    else
                        wifiConfig.WepHexMode = false;
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepHex";

                // A non-numeric active key index makes Convert.ToInt32 throw, which fails the
                // whole read.
                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepactivekey"))
                    wifiConfig.WepActiveKey = Convert.ToInt32((string)response.BodyLines["root.general.network.wireless.w0.wepactivekey"]);
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepActiveKey";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.weppassphrase"))
                    wifiConfig.WepPass = (string)response.BodyLines["root.general.network.wireless.w0.weppassphrase"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepPass";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepkey0"))
                    wifiConfig.WepKey0 = (string)response.BodyLines["root.general.network.wireless.w0.wepkey0"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepKey0";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepkey1"))
                    wifiConfig.WepKey1 = (string)response.BodyLines["root.general.network.wireless.w0.wepkey1"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepKey1";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepkey2"))
                    wifiConfig.WepKey2 = (string)response.BodyLines["root.general.network.wireless.w0.wepkey2"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepKey2";

                if (response.BodyLines.ContainsKey("root.general.network.wireless.w0.wepkey3"))
                    wifiConfig.WepKey3 = (string)response.BodyLines["root.general.network.wireless.w0.wepkey3"];
                else badParams += (badParams.Length == 0 ? "" : ",") + "WepKey3";
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Any failure during the request or parsing is wrapped with the group name
                // "WifiParams" and the original exception as the inner exception. This is separate
                // from the missing-key exception thrown after the block.
                throw new CameraParamsReceptionException(_conString,
                    "WifiParams", ex);
            }
            finally
            {
                // Aborting the request in finally releases it whether parsing succeeded or threw.
                if (request != null)
                    request.Abort();
            }

            // This is thrown only after all keys were checked, so the message lists every missing
            // one. It also means the cache below is never updated with a partial result.
            if (badParams.Length > 0)
                throw new CameraParamsReceptionException(_conString,
                    badParams);

            // The cache is the baseline SetWifiConfig compares against to decide which fields to
            // send; clearing invalidateWifi records that it is fresh.
            cachedWifi = wifiConfig;
            invalidateWifi = false;

            // A clone is returned so a caller editing the result cannot change cachedWifi, which
            // would hide those edits from the comparison in SetWifiConfig.
            return (WifiOptions)wifiConfig.Clone();
        }

        /// <summary>
        /// Задать параметры WIFI
        /// </summary>
        /// <param name="options">Параметры WIFI</param>
        /// <param name="fullSetting">True - полный набор параметров, False - некоторые параметры</param>
        public HHERR_CODE SetWifiConfig(WifiOptions options, bool fullSetting)
        {
            // The security level is fetched once and stored; later calls reuse the stored value.
            if (securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();

            // Below Administrator the method throws instead of returning an error code, so callers
            // must handle PermissionRestrictionException separately from HHNET_COM_ERROR.
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(this._conString, securityLevel);

            // GetNetworkConfig is called when the connection method is not yet known or either
            // invalidate flag is set. This matters because the comparisons below read cachedWifi
            // and the cache update afterwards depends on _connectionMethod.
            if(_connectionMethod == ConnectionMethods.Unknown || invalidateLAN || invalidateWifi)
                GetNetworkConfig();

            HHERR_CODE hherr = HHERR_CODE.HHERR_NOERROR;

            HttpWebRequest request = null;

            // The base URL uses conString.Host rather than the ip and port suffix built in the
            // getters. Each changed field is appended as another "&Name=value" pair.
            string requestString = string.Format("http://{0}/cgi-bin/admin/param?action=update", conString.Host);
            try
            {
                // NeedReboot is set before the request is sent, so it stays set even if the
                // request then fails.
                NeedReboot = true;

                // A full setting sends every changed wireless field. A partial one, in the else
                // branch, considers only address, mask, gateway and first DNS server.
                if (fullSetting)
                {
                    // Address fields are sent only when IsIPValid accepts them and they differ
                    // from the cached value; an invalid entry is skipped rather than rejected.
                    if (IsIPValid(options.IP) && cachedWifi.IP != options.IP)
                        requestString += "&General.Network.Wireless.IPAddress=" + options.IP;
                    if (IsIPValid(options.Subnet) && cachedWifi.Subnet != options.Subnet)
                        requestString += "&General.Network.Wireless.SubnetMask=" + options.Subnet;
                    if (IsIPValid(options.Gateway) && cachedWifi.Gateway != options.Gateway)
                        requestString += "&General.Network.Wireless.DefaultRouter=" + options.Gateway;
                    // An empty string or "..." is treated as no DNS entry and is never sent.
                    if (options.DNS != "" && options.DNS != "..." && cachedWifi.DNS != options.DNS)
                        requestString += "&General.Network.Wireless.DNSServer1=" + options.DNS;
                    if (options.DNS2 != "" && options.DNS2 != "..." && cachedWifi.DNS2 != options.DNS2)
                        requestString += "&General.Network.Wireless.DNSServer2=" + options.DNS2;
                    // For the remaining fields only a difference from cachedWifi matters, and
                    // unchanged fields are left out. If nothing changed, the request carries only
                    // "action=update".
                    if (cachedWifi.SelectedAdapter != options.SelectedAdapter)
                        requestString += "&General.Network.Wireless.ActiveSettingIndex=" + options.SelectedAdapter.ToString();
                    if (cachedWifi.WifiOn != options.WifiOn)
                        requestString += "&General.Network.Wireless.Enabled=" + ((options.WifiOn == true) ? "yes" : "no");
                    if (cachedWifi.DHCPOn != options.DHCPOn)
                        requestString += "&General.Network.Wireless.BootProto=" + ((options.DHCPOn == true) ? "dhcp" : "none");
                    if (cachedWifi.DNSAuto != options.DNSAuto)
                        requestString += "&General.Network.Wireless.DNSAuto=" + ((options.DNSAuto == true) ? "on" : "off");
                    // Free-text values such as the SSID, passphrases and keys are percent-encoded
                    // with Uri.EscapeDataString, and null is sent as an empty value. The fixed
                    // words and numbers are appended as they are.
                    if (cachedWifi.SSID != options.SSID)
                        requestString += "&General.Network.Wireless.W0.SSID=" + Uri.EscapeDataString(options.SSID ?? "");
                    if (cachedWifi.ManagedType != options.ManagedType)
                        requestString += "&General.Network.Wireless.W0.NetType=" + ((options.ManagedType == true) ? "Managed" : "Adhoc");
                    if (cachedWifi.AuthType != options.AuthType)
                        requestString += "&General.Network.Wireless.W0.Authentication=" + options.AuthType;
                    if (cachedWifi.WpaEncr != options.WpaEncr)
                        requestString += "&General.Network.Wireless.W0.WpaDataEncrypt=" + options.WpaEncr;
                    if (cachedWifi.WpaMethod != options.WpaMethod)
                        requestString += "&General.Network.Wireless.W0.WpaGenMethod=" + options.WpaMethod;
                    if (cachedWifi.WpaPhrase != options.WpaPhrase)
                        requestString += "&General.Network.Wireless.W0.WpaPhrase=" + Uri.EscapeDataString(options.WpaPhrase ?? "");
                    if (cachedWifi.WpaKey != options.WpaKey)
                        requestString += "&General.Network.Wireless.W0.WpaKey=" + Uri.EscapeDataString(options.WpaKey ?? "");
                    if (cachedWifi.WepEncr != options.WepEncr)
                        requestString += "&General.Network.Wireless.W0.WepDataEncrypt=" +
                            (cameraSubtype == CameraSubtype.Megapixel ? (options.WepEncr == true) ? "SharedKey" : "NoSecurity" : (options.WepEncr == true) ? "WEP" : "NoSecurity");
                    if (cachedWifi.WepLong != options.WepLong)
                        requestString += "&General.Network.Wireless.W0.WepKeyLength=" + ((options.WepLong == true) ? "128bit" : "64bit");
                    if (cachedWifi.WepHexMode != options.WepHexMode)
                        requestString += "&General.Network.Wireless.W0.WepGenMethod=" + ((options.WepHexMode == true) ? "Hex" : "Ascii");
                    if (cachedWifi.WepActiveKey != options.WepActiveKey)
                        requestString += "&General.Network.Wireless.W0.WepActiveKey=" + options.WepActiveKey.ToString();
                    if (cachedWifi.WepPass != options.WepPass)
                        requestString += "&General.Network.Wireless.W0.WepPassphrase=" + Uri.EscapeDataString(options.WepPass ?? "");
                    if (cachedWifi.WepKey0 != options.WepKey0)
                        requestString += "&General.Network.Wireless.W0.WepKey0=" + Uri.EscapeDataString(options.WepKey0 ?? "");
                    if (cachedWifi.WepKey1 != options.WepKey1)
                        requestString += "&General.Network.Wireless.W0.WepKey1=" + Uri.EscapeDataString(options.WepKey1 ?? "");
                    if (cachedWifi.WepKey2 != options.WepKey2)
                        requestString += "&General.Network.Wireless.W0.WepKey2=" + Uri.EscapeDataString(options.WepKey2 ?? "");
                    if (cachedWifi.WepKey3 != options.WepKey3)
                        requestString += "&General.Network.Wireless.W0.WepKey3=" + Uri.EscapeDataString(options.WepKey3 ?? "");
                }
                else
                {
                    if (IsIPValid(options.IP) && cachedWifi.IP != options.IP)
                        requestString += "&General.Network.Wireless.IPAddress=" + options.IP;
                    if (IsIPValid(options.Subnet) && cachedWifi.Subnet != options.Subnet)
                        requestString += "&General.Network.Wireless.SubnetMask=" + options.Subnet;
                    if (IsIPValid(options.Gateway) && cachedWifi.Gateway != options.Gateway)
                        requestString += "&General.Network.Wireless.DefaultRouter=" + options.Gateway;
                    if (options.DNS != "" && options.DNS != "..." && cachedWifi.DNS != options.DNS)
                        requestString += "&General.Network.Wireless.DNSServer1=" + options.DNS;
                }

                // The response content is never inspected, so only an exception from building the
                // request or response counts as failure.
                request = HttpSource.GetWebRequest(requestString, this.conString,this.NetworkTimeouts);

                CameraResponse response = new CameraResponse(
                    request,
                    null,
                    0,
                    true,
                    null
                );

                // When the client is connected over Wi-Fi, the new wireless address becomes the
                // connection address, so later requests reach the camera at its new address. The
                // same validity rules as in the request decide which values are copied.
                if (this._connectionMethod == ConnectionMethods.WiFi)
                {
                    //Menage Cache
                    if (IsIPValid(options.IP))
                    {
                        // Both conString and NetworkSettings.conString are updated so they keep
                        // the same address.
                        this.conString.ip = options.IP;
                        this.NetworkSettings.conString.ip = this.conString.ip;
                    }
                    if (IsIPValid(options.Subnet))
                        this.NetworkSettings.Mask = options.Subnet;
                    if (IsIPValid(options.Gateway))
                        this.NetworkSettings.Gateway = options.Gateway;
                    if (options.DNS != "" && options.DNS != "...")
                        this.NetworkSettings.DNS = options.DNS;

                    this.NetworkSettings.networkFilled = true;
                }

                

                // Setting the flag marks cachedWifi as stale, so the next SetWifiConfig call runs
                // GetNetworkConfig before comparing.
                invalidateWifi = true;
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Unlike the getters, this setter does not rethrow: the error is published through
                // ExceptionManager and reported to the caller as HHNET_COM_ERROR.
                ExceptionManager.Publish(new CameraParamsSetException(
                    this.conString,
                    "WifiParams", ex));
                hherr = HHERR_CODE.HHNET_COM_ERROR;
            }
            finally
            {
                if(request != null)
                    request.Abort();
            }

            return hherr;
        }

        /// <summary>
        /// Получить параметры UPnP
        /// </summary>
        private UpnpOptions GetUpnpConfig()
        {
            // Unlike GetWifiConfig, the result is not cached and no clone is made, so each call
            // queries the camera anew.
            UpnpOptions upnpConfig = new UpnpOptions();

            string badParams = "";
            HttpWebRequest request = null;
           
            try
            {
                request = HttpSource.GetWebRequest(
                    string.Format("http://{0}{1}/cgi-bin/admin/param?action=list&group=General.Network.UPnP",
                    conString.ip,
                    conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : ""),
                    this.conString, this.NetworkTimeouts);

                CameraResponse response = new CameraResponse(
                    request,
                    null,
                    0,
                    true,
                    null
                );

                // The camera may answer yes/no or on/off, and the format seen is stored in
                // UpnpOnFormat so SetUpnpConfig writes the value back in the same words. An
                // unrecognised value leaves both fields at their defaults and is not reported as
                // missing.
                if (response.BodyLines.ContainsKey("root.general.network.upnp.enabled"))
                {
                    switch ((string)response.BodyLines["root.general.network.upnp.enabled"])
                    {
                        case "yes":
                            upnpConfig.UpnpOpn = true;
                            upnpConfig.UpnpOnFormat = BoolFormat.YesNo;
                            break;

                        case "no":
                            upnpConfig.UpnpOpn = false;
                            upnpConfig.UpnpOnFormat = BoolFormat.YesNo;
                            break;

                        case "on":
                            upnpConfig.UpnpOpn = true;
                            upnpConfig.UpnpOnFormat = BoolFormat.OnOff;
                            break;

                        case "off":
                            upnpConfig.UpnpOpn = false;
                            upnpConfig.UpnpOnFormat = BoolFormat.OnOff;
                            break;

                        default: break;
                    }
                }
                else badParams = "Enabled";

                // Only "yes" enables NAT traversal; "on" or any other value reads as off.
                if (response.BodyLines.ContainsKey("root.general.network.upnp.nattraversal.enabled"))
                {
                    if((string)response.BodyLines["root.general.network.upnp.nattraversal.enabled"] == "yes")
                        upnpConfig.UpnpNatOpn = true;
                    else
                        upnpConfig.UpnpNatOpn = false;
                }
                else badParams += (badParams.Length == 0? "": ",") + "NATTraversal";

                // Ports are parsed with Convert.ToUInt16, so a non-numeric value or one outside 0
                // to 65535 throws, and the read fails as "UPNPParams".
                if (response.BodyLines.ContainsKey("root.general.network.upnp.nattraversal.httpport"))
                    upnpConfig.UpnpHTTP =
                        Convert.ToUInt16((string)response.BodyLines["root.general.network.upnp.nattraversal.httpport"]);
                else badParams += (badParams.Length == 0 ? "" : ",") + "HTTPPort";

                // The HTTPS port key is read as httpsport, or else httpviewerportssl. The first
                // one present is used, and the field is reported missing only when neither exists.
                if (response.BodyLines.ContainsKey("root.general.network.upnp.nattraversal.httpsport"))
                    upnpConfig.UpnpHTTPS =
                        Convert.ToUInt16((string)response.BodyLines["root.general.network.upnp.nattraversal.httpsport"]);
                else if (response.BodyLines.ContainsKey("root.general.network.upnp.nattraversal.httpviewerportssl"))
                    upnpConfig.UpnpHTTPS =
                        Convert.ToUInt16((string)response.BodyLines["root.general.network.upnp.nattraversal.httpviewerportssl"]);
                else badParams += (badParams.Length == 0 ? "" : ",") + "HTTPSPort";

                // The RTSP port likewise falls back from rtspport to httpviewerport3.
                if (response.BodyLines.ContainsKey("root.general.network.upnp.nattraversal.rtspport"))
                    upnpConfig.UpnpRTSP =
                        Convert.ToUInt16((string)response.BodyLines["root.general.network.upnp.nattraversal.rtspport"]);
                else if (response.BodyLines.ContainsKey("root.general.network.upnp.nattraversal.httpviewerport3"))
                    upnpConfig.UpnpRTSP =
                        Convert.ToUInt16((string)response.BodyLines["root.general.network.upnp.nattraversal.httpviewerport3"]);
                else badParams += (badParams.Length == 0 ? "" : ",") + "RTSPPort";
            }
            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Request and parse failures are wrapped as "UPNPParams"; missing keys are
                // reported separately after the block.
                throw new CameraParamsReceptionException(_conString,
                    "UPNPParams", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort();
            }

            if (badParams.Length > 0)
                throw new CameraParamsReceptionException(_conString,
                    badParams);

            // The object is returned directly, with no cache or copy kept here.
            return upnpConfig;
        }
        /// <summary>
        /// Установить параметры UPnP
        /// </summary>
        public HHERR_CODE SetUpnpConfig(UpnpOptions options)
        {
            // This is the same permission check as in SetWifiConfig: the level is fetched once,
            // and non-administrators get an exception rather than an error code.
            if (securityLevel == UserSecurityLevelType.Unknown)
                securityLevel = GetUserSecurityLevel();
            
            if (securityLevel < UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(this._conString, securityLevel);

            HHERR_CODE hherr = HHERR_CODE.HHERR_NOERROR;

            HttpWebRequest request = null;
            try
            {
                // Every UPnP field is sent each time, with no comparison to earlier values. The
                // values are joined into the format string itself, but they are only fixed words
                // and numbers, so no braces besides {0} and {1} reach string.Format. For example,
                // OnOff format with UpnpOpn true gives "Enabled=on". Megapixel cameras get
                // HTTPSPort and RTSPPort keys, others HTTPViewerPortSSL and HTTPViewerPort3, the
                // same alternative keys GetUpnpConfig accepts.
                request = HttpSource.GetWebRequest(
                    string.Format("http://{0}{1}/cgi-bin/admin/param?action=update&General.Network.UPnP.Enabled=" +
                    (options.UpnpOnFormat == BoolFormat.YesNo ? 
                    (options.UpnpOpn == true ? "yes" : "no") : (options.UpnpOpn == true ? "on" : "off")) +
                    "&General.Network.UPnP.NATTraversal.Enabled=" + (options.UpnpNatOpn == true ? "yes" : "no") + 
                    "&General.Network.UPnP.NATTraversal.HTTPPort=" + options.UpnpHTTP.ToString() + 
                    (cameraSubtype == CameraSubtype.Megapixel ? ("&General.Network.UPnP.NATTraversal.HTTPSPort=" + options.UpnpHTTPS.ToString()) : ("&General.Network.UPnP.NATTraversal.HTTPViewerPortSSL=" + options.UpnpHTTPS.ToString())) +
                    (cameraSubtype == CameraSubtype.Megapixel ? ("&General.Network.UPnP.NATTraversal.RTSPPort=" + options.UpnpRTSP.ToString()) : ("&General.Network.UPnP.NATTraversal.HTTPViewerPort3=" + options.UpnpRTSP.ToString())),
                    conString.ip,
                    conString.port > 0 && conString.port != 80 ? ":" + conString.port.ToString() : ""
                    ),
                    this.conString, this.NetworkTimeouts);
                
                // The response content is not checked; only an exception is treated as failure.
                CameraResponse response = new CameraResponse(
                    request,
                    null,
                    0,
                    true,
                    null
                );
            }

            catch (ThreadAbortException) { }
            catch (Exception ex)
            {
                // Failures are published and returned as HHNET_COM_ERROR, not thrown.
                ExceptionManager.Publish(new CameraParamsSetException(
                    conString,
                    "UPNPParams", ex));
                hherr = HHERR_CODE.HHNET_COM_ERROR;
            }
            finally
            {
                if(request != null)
                    request.Abort();
            }

            return hherr; ;
        }
    }
}
