/*
 * Reads and writes a B-series camera's Ethernet, Wi-Fi, LTE, VPN and DDNS settings by sending HTTP
 * GET requests to one CGI endpoint per area, with action=get or action=set and the login and
 * password in the query string. Each getter builds the URL, sends it with the shared network
 * timeouts, rejects a failure reply through ThrowIfRequestFailed, and copies each key it finds in
 * the reply's body lines into a new settings object; absent keys keep that object's defaults,
 * apart from a few derived values. Each setter first requires the Administrator security level,
 * then appends only the fields that differ from the cached settings (non-null ones for nullable
 * fields), with the Wi-Fi switch always sent. It then sends the request and raises a
 * settings-changed event carrying a clone of the value and reboot and reconnect flags read from
 * the reply. Every method aborts its request in a finally block, and wraps failures other than
 * thread aborts in a reception or set exception that names the operation.
 */
using System;
using System.Net;
using System.Text;
using Peldatro.WebSourceView;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using VideoSource;

namespace Peldatro.BSeries.NetworkSettings
{
    /// <summary>
    /// The get/set overrides are called by the base class. The setters compare against the base
    /// class's ethernetSettingsCache, wifiSettingsCache, lteSettingsCache, vpnSettingsCache and
    /// ddnsSettingsCache, so what a setter sends depends on what those caches hold when it runs.
    /// </summary>
    public class BSeriesAPINetworkSettings : BSeriesNetworkSettings
    {        
        /// <summary>
        /// Every request in this class passes these timeouts to HttpSource.GetWebRequest. The cast
        /// needs transmittedParameters to implement IAPITransmittedParameters; otherwise the first
        /// access throws InvalidCastException, which the get/set methods then wrap in their own
        /// exceptions.
        /// </summary>
        protected VideoSource.INetworkTimeoutAggregator NetworkTimeouts => ((Peldatro.BSeries.API.IAPITransmittedParameters)transmittedParameters).NetworkTimeouts;

        /// <summary>
        /// Feeds the reconnect flag of the settings-changed event. At this level no reply asks for
        /// a reconnect, so the flag is always false unless a derived class overrides this.
        /// </summary>
        protected virtual bool IsNeedReconnectDevice(string response)
        {
            return false;
        }

        /// <summary>
        /// Feeds the reboot flag of the settings-changed event. The reply is lower-cased first, so
        /// "Device is rebooting" and "DEVICE IS REBOOTING" both match; any other text gives false.
        /// </summary>
        protected virtual bool IsNeedRebootDevice(string response)
        {            
            return response.ToLower().IndexOf("device is rebooting") >= 0;
        }

        /// <summary>
        /// Called by every setter only after ThrowIfRequestFailed has passed, so the event is
        /// raised only for replies without a failure marker. The setters pass a clone of the value,
        /// so the event does not share the caller's object.
        /// </summary>
        protected virtual void SendSettingsChanged(string response, object settings, bool forceReboot = false)
        {
            var needReconnect = IsNeedReconnectDevice(response);
            // The reply can ask for a reboot, or the caller can force one. Only the Wi-Fi setter
            // forces it, so its event always reports a reboot whatever the camera answered.
            var needReboot = IsNeedRebootDevice(response) || forceReboot;
            var eArg = new SettingsChangedArgs(settings, needReboot, needReconnect);
            OnSettingsChanged(eArg);
        }

        /// <summary>
        /// The camera reports errors in the reply body rather than through the HTTP call, so every
        /// method runs this check right after reading the body. Matching is case-insensitive
        /// because the text is lower-cased once here.
        /// </summary>
        protected virtual void ThrowIfRequestFailed(string request, string response)
        {
            var response_lower = response.ToLower();

            if (response_lower.IndexOf("request failed") >= 0)
            {
                // The credential error is only looked for inside a "request failed" reply. A reply
                // that mentions it without that marker passes the check.
                if (response_lower.Contains("user or password error"))
                {
                    // In the get/set methods this exception is thrown inside their try block.
                    // Their callers therefore receive it as the inner exception of a
                    // CameraParamsReceptionException or CameraParamsSetException, not directly.
                    throw new CameraConnectParamsInvalidException(ConnectionString, null);
                }

                // Carries the full request string, which includes the query parameters, so the
                // failing call can be identified.
                throw new RequestFailedException(request);
            }
        }

        #region ethernet settings
        /// <summary>
        /// Reads network_cgi with action=get. Each recognised key overwrites one property of a new
        /// EthernetSettings; keys missing from the reply leave that property at its default.
        /// </summary>
        protected override EthernetSettings GetEthernetSettingsInternal()
        {
            // Declared outside the try so that the finally block can abort whatever request was
            // created, including when a step after its creation throws.
            HttpWebRequest request = null;
            CameraResponse response = null;
            var result = new EthernetSettings();

            try
            {
                // The login and password are escaped and null is turned into an empty string, so a
                // missing credential still yields a well-formed query such as user=&pwd=.
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"network_cgi"}?action={"get"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";
                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                // Runs before any parsing, so a failure reply is never read as settings.
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                var parameter = string.Empty;

                parameter = "subnetmask";
                if (response.BodyLines.Contains(parameter))
                    result.SubnetMask = response.BodyLines[parameter].ToString();
                parameter = "defaultrouter";
                if (response.BodyLines.Contains(parameter))
                    result.Gateway = response.BodyLines[parameter].ToString();
                parameter = "dnsserver1";
                if (response.BodyLines.Contains(parameter))
                    result.DNS1 = response.BodyLines[parameter].ToString();
                parameter = "dnsserver2";
                if (response.BodyLines.Contains(parameter))
                    result.DNS2 = response.BodyLines[parameter].ToString();
                
                // Three keys can carry the web port and they are read in this order, so a later
                // key overwrites an earlier one. For example, a reply with port=80 and
                // webport=8080 gives WebPort 8080. Convert.ToUInt16 throws for text that is not a
                // number or exceeds 65535, and the whole read then fails through the catch below.
                parameter = "port";
                if (response.BodyLines.Contains(parameter))
                    result.WebPort = Convert.ToUInt16(response.BodyLines[parameter]);
                parameter = "web port";
                if (response.BodyLines.Contains(parameter))
                    result.WebPort = Convert.ToUInt16(response.BodyLines[parameter]);
                parameter = "webport";
                if (response.BodyLines.Contains(parameter))
                    result.WebPort = Convert.ToUInt16(response.BodyLines[parameter]);
                
                parameter = "dataport";
                if (response.BodyLines.Contains(parameter))
                    result.DataPort = Convert.ToUInt16(response.BodyLines[parameter]);
                
                // Only the exact value "dhcp" counts as DHCP on. Any other value, including "DHCP"
                // in another case, gives false. The setters send "dhcp" or "none" for the same
                // key.
                parameter = "bootproto";
                if (response.BodyLines.Contains(parameter))
                    result.DHCPOn = response.BodyLines[parameter].ToString() == "dhcp";
                parameter = "macaddress";
                if (response.BodyLines.Contains(parameter))
                    result.MacAddress = MACAddress.StringToMacAddress(response.BodyLines[parameter].ToString());
                parameter = "ipaddress";
                if (response.BodyLines.Contains(parameter))
                    result.IPAddress = response.BodyLines[parameter].ToString();
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Every other failure, including a bad port number, a failed request or the
                // credential error, becomes a CameraParamsReceptionException tagged with the
                // operation name and keeping the original as its inner exception.
                throw new CameraParamsReceptionException(ConnectionString, "GetEthernetSettings", ex);
            }
            finally
            {
                // Runs on success as well as on failure, so a request is never left open after the
                // method returns. No request exists yet when building the URL throws, which the
                // null check covers.
                if (request != null)
                    request.Abort(response);
            }

            return result;
        }

        /// <summary>
        /// Writes through network_cgi with action=set. The query carries only what changed against
        /// the cached Ethernet settings, so an unchanged value produces a request with no setting
        /// parameters at all.
        /// </summary>
        protected override void SetEthernetSettingsInternal(EthernetSettings value)
        {
            // This check and the security check below run outside the try block, so their
            // exceptions reach the caller without being wrapped in CameraParamsSetException.
            if (value is null)
                throw new ArgumentNullException("value");

            // Any level other than Administrator is rejected before a request is built or sent.
            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            HttpWebRequest request = null;
            CameraResponse response = null;

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"network_cgi"}?action={"set"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";

                if (value.IPAddress != null && value.IPAddress != ethernetSettingsCache.IPAddress)
                    request_str += $"&IPAddress={Uri.EscapeDataString(value.IPAddress)}";
                if (value.SubnetMask != null && value.SubnetMask != ethernetSettingsCache.SubnetMask)
                    request_str += $"&SubnetMask={Uri.EscapeDataString(value.SubnetMask)}";
                // The parameter names sent here differ from the keys read back by the getter:
                // Gateway goes out as DefaultRouter and the DNS servers as DNSServer1 and
                // DNSServer2.
                if (value.Gateway != null && value.Gateway != ethernetSettingsCache.Gateway)
                    request_str += $"&DefaultRouter={Uri.EscapeDataString(value.Gateway)}";
                if (value.DNS1 != null && value.DNS1 != ethernetSettingsCache.DNS1)
                    request_str += $"&DNSServer1={Uri.EscapeDataString(value.DNS1)}";
                if (value.DNS2 != null && value.DNS2 != ethernetSettingsCache.DNS2)
                    request_str += $"&DNSServer2={Uri.EscapeDataString(value.DNS2)}";

                // One changed web port is sent under both Port and WebPort, matching the several
                // keys the getter accepts for it. For example, 8080 gives &Port=8080&WebPort=8080.
                if (value.WebPort != null && value.WebPort != ethernetSettingsCache.WebPort)
                    request_str += $"&Port={value.WebPort.Value}&WebPort={value.WebPort.Value}";
                if (value.DataPort != null && value.DataPort != ethernetSettingsCache.DataPort)
                    request_str += $"&DataPort={value.DataPort.Value}";

                // The nullable flag is sent only when it is set and differs from the cache. true
                // maps to "dhcp" and false to "none".
                if (value.DHCPOn != null && value.DHCPOn != ethernetSettingsCache.DHCPOn)
                    request_str += $"&BootProto={(value.DHCPOn.Value ? "dhcp" : "none")}";

                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                // The event is raised only after the failure check. The clone, not the caller's
                // object, goes into the event arguments.
                SendSettingsChanged(response.BodyLinesStr, value.Clone());
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // All failures after the security check, including a failure reply, surface as
                // CameraParamsSetException tagged with the operation name.
                throw new CameraParamsSetException(ConnectionString, "SetEthernetSettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }
        }
        #endregion ethernet settings

        #region wifi settings
        /// <summary>
        /// Reads wifi_cgi with action=get. The catch block below returns the partly filled result
        /// instead of throwing in one case, so callers can receive settings with some fields unset.
        /// </summary>
        protected override WiFiSettings GetWiFiSettingsInternal()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;
            var result = new WiFiSettings();

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"wifi_cgi"}?action={"get"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";
                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                var parameter = string.Empty;

                // The switch and presence flags are true only for "open", compared
                // case-insensitively. Any other value, such as "close", gives false.
                parameter = "wifiswitch";
                if (response.BodyLines.Contains(parameter))
                    result.Enabled = response.BodyLines[parameter].ToString().ToLower() == "open";
                parameter = "wifiexists";
                if (response.BodyLines.Contains(parameter))
                    result.Exists = response.BodyLines[parameter].ToString().ToLower() == "open";
                parameter = "bootproto";
                if (response.BodyLines.Contains(parameter))
                    result.DHCPOn = response.BodyLines[parameter].ToString() == "dhcp";                
                parameter = "ipaddress";
                if (response.BodyLines.Contains(parameter))
                    result.IPAddress = response.BodyLines[parameter].ToString();
                parameter = "subnetmask";
                if (response.BodyLines.Contains(parameter))
                    result.SubnetMask = response.BodyLines[parameter].ToString();
                parameter = "gateway";
                if (response.BodyLines.Contains(parameter))
                    result.Gateway = response.BodyLines[parameter].ToString();
                parameter = "macaddress";
                if (response.BodyLines.Contains(parameter))
                    result.MacAddress = MACAddress.StringToMacAddress(response.BodyLines[parameter].ToString());
                // The SSID and password arrive Base64 encoded and are decoded with the platform's
                // default encoding. The setter encodes them the same way. An invalid Base64 string
                // throws FormatException, which fails the whole read.
                parameter = "ssid";
                if (response.BodyLines.Contains(parameter))
                    result.SSID = Encoding.Default.GetString(Convert.FromBase64String(response.BodyLines[parameter].ToString()));
                parameter = "password";
                if (response.BodyLines.Contains(parameter))
                    result.Password = Encoding.Default.GetString(Convert.FromBase64String(response.BodyLines[parameter].ToString()));
                // Authentication types are matched after lower-casing. A value outside the four
                // known names throws NotImplementedException, which the catch below wraps unless
                // it takes the early-return path.
                parameter = "authtype";
                if (response.BodyLines.Contains(parameter))
                {
                    var at_type = response.BodyLines[parameter].ToString().ToLower();
                    
                    switch (at_type)
                    {
                        case "none":
                            result.EncryptionType = EncryptionTypeWiFi.None;
                            break;
                        case "wep":
                            result.EncryptionType = EncryptionTypeWiFi.WEP;
                            break;
                        case "wpa":
                            result.EncryptionType = EncryptionTypeWiFi.WPA;
                            break;
                        case "wpa2":
                            result.EncryptionType = EncryptionTypeWiFi.WPA2;
                            break;
                        default:
                            throw new NotImplementedException($"WiFiConfig.EncryptionType = {at_type}");
                    }
                }
                // Encryption modes are matched after lower-casing. For example, "AES" and "aes"
                // both give EncryptionModeWiFi.AES.
                parameter = "enctype";
                if (response.BodyLines.Contains(parameter))
                {
                    var em_type = response.BodyLines[parameter].ToString().ToLower();

                    switch (em_type)
                    {
                        case "tkip":
                            result.EncryptionMode = EncryptionModeWiFi.TKIP;
                            break;
                        case "aes":
                            result.EncryptionMode = EncryptionModeWiFi.AES;
                            break;
                        case "opensystem":
                            result.EncryptionMode = EncryptionModeWiFi.OpenSystem;
                            break;
                        case "sharedkey":
                            result.EncryptionMode = EncryptionModeWiFi.SharedKey;
                            break;
                        case "automaticallyselect":
                            result.EncryptionMode = EncryptionModeWiFi.AutomaticallySelect;
                            break;
                        default:
                            throw new NotImplementedException($"WiFiConfig.EncryptionMode = {em_type}");
                    }
                }
                else
                {
                    // A reply without enctype is read as no encryption mode. The setter never
                    // sends EncType when the mode is None, so the two sides stay consistent.
                    result.EncryptionMode = EncryptionModeWiFi.None;
                }                
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception exc)
            {
                // When the caught exception's inner exception is a WebException and the user is an
                // Administrator, whatever was parsed before the failure is returned and the error
                // is dropped. All other failures are wrapped below.
                if ((exc.InnerException is WebException) && (SecurityLevel == UserSecurityLevelType.Administrator))
                    return result;

                throw new CameraParamsReceptionException(ConnectionString, "GetWiFiSettings", exc);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }

            return result;
        }

        /// <summary>
        /// Writes through wifi_cgi with action=set. It differs from the other setters in two ways:
        /// the on/off switch is always sent, and the event always requests a reboot.
        /// </summary>
        protected override void SetWiFiSettingsInternal(WiFiSettings value)
        {
            if (value is null)
                throw new ArgumentNullException("value");

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            HttpWebRequest request = null;
            CameraResponse response = null;

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"wifi_cgi"}?action={"set"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";

                // Sent on every call, changed or not, as "open" or "close". Every other Wi-Fi
                // field is sent only when it differs from the cache.
                request_str += $"&WifiSwitch={(value.Enabled ? "open" : "close")}";

                if (value.DHCPOn != null && value.DHCPOn != wifiSettingsCache.DHCPOn)
                    request_str += $"&BootProto={(value.DHCPOn.Value ? "dhcp" : "none")}";

                if (value.IPAddress != null && value.IPAddress != wifiSettingsCache.IPAddress)
                    request_str += $"&IPAddress={Uri.EscapeDataString(value.IPAddress)}";
                if (value.SubnetMask != null && value.SubnetMask != wifiSettingsCache.SubnetMask)
                    request_str += $"&SubnetMask={Uri.EscapeDataString(value.SubnetMask)}";
                if (value.Gateway != null && value.Gateway != wifiSettingsCache.Gateway)
                    request_str += $"&Gateway={Uri.EscapeDataString(value.Gateway)}";
                // Encoded the same way the getter decodes it: default-encoding bytes, then Base64,
                // then URL escaping, so "+", "/" and "=" survive. For example, "cam" becomes Y2Ft.
                if (value.SSID != null && value.SSID != wifiSettingsCache.SSID)
                    request_str += $"&SSID={Uri.EscapeDataString(Convert.ToBase64String(Encoding.Default.GetBytes(value.SSID)))}";
                if (value.Password != null && value.Password != wifiSettingsCache.Password)
                    request_str += $"&Password={Uri.EscapeDataString(Convert.ToBase64String(Encoding.Default.GetBytes(value.Password)))}";

                // EncryptionType is not nullable here, so any difference from the cached value is
                // sent, using the lower-case names the getter accepts.
                if (value.EncryptionType != wifiSettingsCache.EncryptionType)
                {
                    string et_type = "";

                    switch (value.EncryptionType)
                    {
                        case EncryptionTypeWiFi.None:
                            et_type = "none";
                            break;
                        case EncryptionTypeWiFi.WEP:
                            et_type = "wep";
                            break;
                        case EncryptionTypeWiFi.WPA:
                            et_type = "wpa";
                            break;
                        case EncryptionTypeWiFi.WPA2:
                            et_type = "wpa2";
                            break;
                        default:
                            throw new NotImplementedException($"WiFiConfig.EncryptionType = {value.EncryptionType}");
                    }

                    request_str += $"&AuthType={et_type}";
                }

                // A change to None appends nothing, so clearing the mode cannot be expressed
                // through EncType. Other modes are sent in mixed case, such as "AES", which the
                // getter reads back after lower-casing.
                if (value.EncryptionMode != wifiSettingsCache.EncryptionMode)
                {
                    string em_type = "";

                    if (value.EncryptionMode != EncryptionModeWiFi.None)
                    {                        
                        switch (value.EncryptionMode)
                        {
                            case EncryptionModeWiFi.TKIP:
                                em_type = "TKIP";
                                break;
                            case EncryptionModeWiFi.AES:
                                em_type = "AES";
                                break;
                            case EncryptionModeWiFi.OpenSystem:
                                em_type = "OpenSystem";
                                break;
                            case EncryptionModeWiFi.SharedKey:
                                em_type = "SharedKey";
                                break;
                            case EncryptionModeWiFi.AutomaticallySelect:
                                em_type = "AutomaticallySelect";
                                break;
                            default:
                                throw new NotImplementedException($"WiFiConfig.EncryptionMode = {value.EncryptionMode}");
                        }

                        request_str += $"&EncType={em_type}";
                    }
                }
                
                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                // forceReboot makes the event report a reboot even when the reply does not say the
                // device is rebooting.
                SendSettingsChanged(response.BodyLinesStr, value.Clone(), forceReboot: true);
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(ConnectionString, "SetWiFiSettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }
        }
        #endregion wifi settings

        #region lte settings
        /// <summary>
        /// Reads lte_cgi with action=get. Absent keys stay at the new MobileSettings defaults.
        /// </summary>
        protected override MobileSettings GetLTESettingsInternal()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;
            var result = new MobileSettings();

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"lte_cgi"}?action={"get"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";
                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                var parameter = string.Empty;

                // The switch and presence flags use the same case-insensitive "open" test as the
                // Wi-Fi reader.
                parameter = "lteswitch";
                if (response.BodyLines.Contains(parameter))
                    result.Enabled = response.BodyLines[parameter].ToString().ToLower() == "open";
                parameter = "lteexists";
                if (response.BodyLines.Contains(parameter))
                    result.Exists = response.BodyLines[parameter].ToString().ToLower() == "open";
                parameter = "accesspointname";
                if (response.BodyLines.Contains(parameter))
                    result.AccessPointName = response.BodyLines[parameter].ToString();
                parameter = "username";
                if (response.BodyLines.Contains(parameter))
                    result.Login = response.BodyLines[parameter].ToString();
                // Unlike the Wi-Fi password, the LTE password is taken as plain text with no
                // Base64 decoding, and the setter sends it the same way.
                parameter = "password";
                if (response.BodyLines.Contains(parameter))
                    result.Password = response.BodyLines[parameter].ToString();
                parameter = "ipaddress";
                if (response.BodyLines.Contains(parameter))
                    result.IPAddress = response.BodyLines[parameter].ToString();
                parameter = "subnetmask";
                if (response.BodyLines.Contains(parameter))
                    result.SubnetMask = response.BodyLines[parameter].ToString();
                parameter = "defaultrouter";                
                if (response.BodyLines.Contains(parameter))
                    result.Gateway = response.BodyLines[parameter].ToString();
                parameter = "macaddress";
                if (response.BodyLines.Contains(parameter))
                    result.MacAddress = MACAddress.StringToMacAddress(response.BodyLines[parameter].ToString());
                parameter = "dnsserver1";
                if (response.BodyLines.Contains(parameter))
                    result.DNS1 = response.BodyLines[parameter].ToString();
                parameter = "dnsserver2";
                if (response.BodyLines.Contains(parameter))
                    result.DNS2 = response.BodyLines[parameter].ToString();
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(ConnectionString, "GetLTESettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }

            return result;
        }

        /// <summary>
        /// Writes through lte_cgi with action=set. Only the switch, access point name, user name
        /// and password are sent; the address fields read by the getter are never written here.
        /// </summary>
        protected override void SetLTESettingsInternal(MobileSettings value)
        {
            if (value is null)
                throw new ArgumentNullException("value");

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            HttpWebRequest request = null;
            CameraResponse response = null;

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"lte_cgi"}?action={"set"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";

                // Enabled is compared directly without a null test. For example, with the cache
                // enabled and value.Enabled false, &LteSwitch=close is added.
                if (value.Enabled != lteSettingsCache.Enabled)
                    request_str += $"&LteSwitch={(value.Enabled ? "open" : "close")}";
                if (value.AccessPointName != null && value.AccessPointName != lteSettingsCache.AccessPointName)
                    request_str += $"&AccessPointName={Uri.EscapeDataString(value.AccessPointName)}";
                // Login goes out under the parameter name UserName, the same name the getter reads
                // as username.
                if (value.Login != null && value.Login != lteSettingsCache.Login)
                    request_str += $"&UserName={Uri.EscapeDataString(value.Login)}";
                if (value.Password != null && value.Password != lteSettingsCache.Password)
                    request_str += $"&Password={Uri.EscapeDataString(value.Password)}";
                
                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                // Raised only after the failure check. The reboot flag comes solely from the reply
                // text here.
                SendSettingsChanged(response.BodyLinesStr, value.Clone());
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(ConnectionString, "SetLTESettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }
        }
        #endregion lte settings

        #region vpn settings
        /// <summary>
        /// Reads vpn_cgi with action=get. Absent keys stay at the new VPNSettings defaults.
        /// </summary>
        protected override VPNSettings GetVPNSettingsInternal()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;
            var result = new VPNSettings();

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"vpn_cgi"}?action={"get"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";
                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                var parameter = string.Empty;

                // Here the switch value is compared without lower-casing, so only the exact text
                // "open" turns the VPN on.
                parameter = "vpnswitch";
                if (response.BodyLines.Contains(parameter))
                    result.Enabled = response.BodyLines[parameter].ToString() == "open";
                parameter = "vpnserver";
                if (response.BodyLines.Contains(parameter))
                    result.ServerURL = response.BodyLines[parameter].ToString();
                parameter = "vpnname";
                if (response.BodyLines.Contains(parameter))
                    result.UserName = response.BodyLines[parameter].ToString();
                parameter = "vpnpwd";
                if (response.BodyLines.Contains(parameter))
                    result.Password = response.BodyLines[parameter].ToString();
                parameter = "vpnip";
                if (response.BodyLines.Contains(parameter))
                    result.IPAddress = response.BodyLines[parameter].ToString();
                // Status is copied as the camera reports it. The setter never sends it back.
                parameter = "vpnstatus";
                if (response.BodyLines.Contains(parameter))
                    result.Status = response.BodyLines[parameter].ToString();
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(ConnectionString, "GetVPNSettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }

            return result;
        }

        /// <summary>
        /// Writes through vpn_cgi with action=set. It sends the switch, server, name and password,
        /// each only when it differs from the cache.
        /// </summary>
        protected override void SetVPNSettingsInternal(VPNSettings value)
        {
            if (value is null)
                throw new ArgumentNullException("value");

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            HttpWebRequest request = null;
            CameraResponse response = null;

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"vpn_cgi"}?action={"set"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";

                // Enabled is compared directly with the cache and sent as "open" or "close".
                if (value.Enabled != vpnSettingsCache.Enabled)
                    request_str += $"&VpnSwitch={(value.Enabled ? "open" : "close")}";
                if (value.ServerURL != null && value.ServerURL != vpnSettingsCache.ServerURL)
                    request_str += $"&VpnServer={Uri.EscapeDataString(value.ServerURL)}";
                if (value.UserName != null && value.UserName != vpnSettingsCache.UserName)
                    request_str += $"&VpnName={Uri.EscapeDataString(value.UserName)}";
                if (value.Password != null && value.Password != vpnSettingsCache.Password)
                    request_str += $"&VpnPwd={Uri.EscapeDataString(value.Password)}";                

                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                // Raised only after the failure check, with a clone of the value.
                SendSettingsChanged(response.BodyLinesStr, value.Clone());
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(ConnectionString, "SetVPNSettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }
        }
        #endregion vpn settings

        #region ddns settings
        /// <summary>
        /// Reads ddns_cgi with action=get. The enabled state is not read from the reply but derived
        /// from the provider.
        /// </summary>
        protected override DDNSSettings GetDDNSSettingsInternal()
        {
            HttpWebRequest request = null;
            CameraResponse response = null;
            var result = new DDNSSettings();

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"ddns_cgi"}?action={"get"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";
                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                var parameter = string.Empty;

                parameter = "provider";
                if (response.BodyLines.Contains(parameter))
                    result.Provider = response.BodyLines[parameter].ToString();
                // Enabled is derived, so a reply without a provider, or with an empty one, reads
                // as disabled. For example, provider=X gives Enabled true, and no provider key
                // gives false.
                result.Enabled = !string.IsNullOrEmpty(result.Provider);
                parameter = "ddnsname";
                if (response.BodyLines.Contains(parameter))
                    result.UserName = response.BodyLines[parameter].ToString();
                parameter = "ddnspass";
                if (response.BodyLines.Contains(parameter))
                    result.Password = response.BodyLines[parameter].ToString();
                parameter = "domain";
                if (response.BodyLines.Contains(parameter))
                    result.DomainName = response.BodyLines[parameter].ToString();
                parameter = "serverurl";
                if (response.BodyLines.Contains(parameter))
                    result.ServerURL = response.BodyLines[parameter].ToString();
                // The three ports go through Convert.ToUInt16. Non-numeric or out-of-range text
                // fails the whole read through the catch below.
                parameter = "serverport";
                if (response.BodyLines.Contains(parameter))
                    result.ServerPort = Convert.ToUInt16(response.BodyLines[parameter].ToString());
                parameter = "ddnsmapdataport";
                if (response.BodyLines.Contains(parameter))
                    result.MapDataPort = Convert.ToUInt16(response.BodyLines[parameter].ToString());
                parameter = "ddnsmapwebport";
                if (response.BodyLines.Contains(parameter))
                    result.MapWebPort = Convert.ToUInt16(response.BodyLines[parameter].ToString());
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(ConnectionString, "GetDDNSSettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }

            return result;
        }

        /// <summary>
        /// Writes through ddns_cgi with action=set. Disabling is sent as the provider value NULL,
        /// the counterpart of the getter deriving Enabled from the provider.
        /// </summary>
        protected override void SetDDNSSettingsInternal(DDNSSettings value)
        {
            if (value is null)
                throw new ArgumentNullException("value");

            CheckSecurityLevel(sl => sl == UserSecurityLevelType.Administrator);

            HttpWebRequest request = null;
            CameraResponse response = null;

            try
            {
                var request_str = $"http://{ConnectionString.HttpHost}/cgi-bin/{"ddns_cgi"}?action={"set"}&user={Uri.EscapeDataString(ConnectionString.login ?? string.Empty)}&pwd={Uri.EscapeDataString(ConnectionString.password ?? string.Empty)}";

                // This clears Provider on the caller's own object, not only in the request, so
                // after the call the caller's value has an empty provider.
                if (!value.Enabled)
                    value.Provider = "";

                // An empty provider, or Enabled false, is sent as the literal NULL. For example, a
                // cached provider X with Enabled false gives &Provider=NULL. When the cached
                // provider is already empty, nothing is sent for it.
                if (value.Provider != null && value.Provider != ddnsSettingsCache.Provider)
                    request_str += $"&Provider={(value.Enabled && value.Provider != "" ? Uri.EscapeDataString(value.Provider) : "NULL")}";
                if (value.UserName != null && value.UserName != ddnsSettingsCache.UserName)
                    request_str += $"&DdnsName={Uri.EscapeDataString(value.UserName)}";
                if (value.Password != null && value.Password != ddnsSettingsCache.Password)
                    request_str += $"&DdnsPass={Uri.EscapeDataString(value.Password)}";
                if (value.DomainName != null && value.DomainName != ddnsSettingsCache.DomainName)
                    request_str += $"&Domain={Uri.EscapeDataString(value.DomainName)}";
                if (value.ServerURL != null && value.ServerURL != ddnsSettingsCache.ServerURL)
                    request_str += $"&ServerUrl={Uri.EscapeDataString(value.ServerURL)}";

                // The ports are nullable and go out as plain numbers without escaping, only when
                // set and different from the cache.
                if (value.ServerPort != null && value.ServerPort != ddnsSettingsCache.ServerPort)
                    request_str += $"&ServerPort={value.ServerPort.Value}";
                if (value.MapDataPort != null && value.MapDataPort != ddnsSettingsCache.MapDataPort)
                    request_str += $"&DdnsMapDataPort={value.MapDataPort.Value}";
                if (value.MapWebPort != null && value.MapWebPort != ddnsSettingsCache.MapWebPort)
                    request_str += $"&DdnsMapWebPort={value.MapWebPort.Value}";

                request = HttpSource.GetWebRequest(request_str, ConnectionString, NetworkTimeouts, true, true, "GET");
                response = new CameraResponse(request, null);
                ThrowIfRequestFailed(request_str, response.BodyLinesStr);

                // Raised only after the failure check. The clone reflects the cleared provider
                // when Enabled was false.
                SendSettingsChanged(response.BodyLinesStr, value.Clone());
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(ConnectionString, "SetDDNSSettings", ex);
            }
            finally
            {
                if (request != null)
                    request.Abort(response);
            }
        }
        #endregion ddns settings

        /// <summary>
        /// Passes the parameters to the base class. The NetworkTimeouts property later expects them
        /// to implement IAPITransmittedParameters.
        /// </summary>
        public BSeriesAPINetworkSettings(ITransmittedParameters transmittedParameters)
            : base(transmittedParameters) { }

        protected override PPPoESettings GetPPPoESettingsInternal()
        {
            throw new NotImplementedException();
        }

        protected override void SetPPPoESettingsInternal(PPPoESettings value)
        {
            throw new NotImplementedException();
        }
    }
}
