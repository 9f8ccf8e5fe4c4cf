/*
 * Reads and writes the wireless interface parameters through the parameter CGI, mirroring the
 * wired handling but under the General.Network.Wireless group. The Get methods list that group,
 * and ParseGetResponse maps the lowercase keys it finds, including the enabled flag, onto a
 * WiFiSettings. The Set methods send one update query in which the enabled flag is always present
 * and the other fields only when non-null. Every call wraps failures in a reception or set
 * exception carrying conString.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;

namespace Peldatro.NSeries.CgiRequests {
    internal class WiFiCgiRequest : NSeriesCgiRequest {
        public WiFiCgiRequest(Camera nCamera) : base(nCamera) {
        }

        public WiFiSettings GetWiFiSettings() {
            try {
                var response = Send($"param?action=list&group=General.Network.Wireless");
                return ParseGetResponse(response.BodyLines);
            }
            catch (Exception e) {
                throw new CameraParamsReceptionException(conString, nameof(WiFiSettings), e);
            }
        }

        public async Task<WiFiSettings> GetWiFiSettingsAsync(CancellationToken cancellationToken = default)
        {
            try {
                var response = await SendAsync("param?action=list&group=General.Network.Wireless", cancellationToken).ConfigureAwait(false);
                return ParseGetResponse(response.BodyLines);
            }
            catch (Exception e) {
                throw new CameraParamsReceptionException(conString, nameof(WiFiSettings), e);
            }
        }

        public void SetWiFiSettings(WiFiSettings settings) {
            try {
                Send(FillRequestString(settings, $"param?action=update"));
            }
            catch (Exception e) {
                throw new CameraParamsSetException(conString, nameof(WiFiSettings), e);
            }
        }

        public async Task SetWiFiSettingsAsync(WiFiSettings settings, CancellationToken cancellationToken = default)
        {
            try {
                await SendAsync(FillRequestString(settings, $"param?action=update"), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) {
                throw new CameraParamsSetException(conString, nameof(WiFiSettings), e);
            }
        }

        /// <summary>
        /// Absent keys leave the WiFiSettings defaults untouched; only the MAC is converted, and
        /// everything else is copied as a raw string.
        /// </summary>
        private WiFiSettings ParseGetResponse(Hashtable bodyLines) {
            var result = new WiFiSettings();

            string key = "root.general.network.wireless.enabled";
            if (bodyLines.Contains(key)) {
                // Only the exact value "yes" counts as enabled; any other present value reads as
                // false.
                result.Enabled = (bodyLines[key].ToString() == "yes");
            }

            key = "root.general.network.wireless.bootproto";
            if (bodyLines.Contains(key)) {
                result.DHCPOn = (bodyLines[key].ToString() == "dhcp");
            }

            // DHCPOn is nullable, so dnsauto is consulted only when bootproto was present and not
            // "dhcp". For example, bootproto "none" with dnsauto "on" reports true. A missing
            // bootproto leaves DHCPOn null.
            if (result.DHCPOn == false) {
                key = "root.general.network.wireless.dnsauto";
                if (bodyLines.Contains(key)) {
                    result.DHCPOn = (bodyLines[key].ToString() == "on");
                }
            }

            key = "root.general.network.wireless.dnsserver1";
            if (bodyLines.Contains(key)) {
                result.DNS1 = bodyLines[key].ToString();
            }

            key = "root.general.network.wireless.dnsserver2";
            if (bodyLines.Contains(key)) {
                result.DNS2 = bodyLines[key].ToString();
            }

            key = "root.general.network.wireless.defaultrouter";
            if (bodyLines.Contains(key)) {
                result.Gateway = bodyLines[key].ToString();
            }

            key = "root.general.network.wireless.ipaddress";
            if (bodyLines.Contains(key)) {
                result.IPAddress = bodyLines[key].ToString();
            }

            key = "root.general.network.wireless.macaddress";
            if (bodyLines.Contains(key)) {
                // The MAC is read here only; FillRequestString never sends it.
                result.MacAddress = Peldatro.MACAddress.StringToMacAddress(bodyLines[key].ToString());
            }

            key = "root.general.network.wireless.subnetmask";
            if (bodyLines.Contains(key)) {
                result.SubnetMask = bodyLines[key].ToString();
            }

            return result;
        }
        
        /// <summary>
        /// Enabled is a plain bool and is always written. A settings object built just to change
        /// DNS therefore also switches the radio to whatever Enabled holds. For example, Enabled
        /// false and DHCPOn true give
        /// "&amp;General.Network.Wireless.Enabled=no&amp;General.Network.Wireless.BootProto=dhcp&amp;General.Network.Wireless.DNSAuto=on".
        /// </summary>
        private string FillRequestString(WiFiSettings settings, string requestString) {
            var stringBuilder = new StringBuilder(requestString);
            stringBuilder.Append("&General.Network.Wireless.Enabled=");
            stringBuilder.Append(settings.Enabled ? "yes" : "no");
            
            if (settings.DHCPOn != null) {
                stringBuilder.Append("&General.Network.Wireless.BootProto=");
                stringBuilder.Append((bool)settings.DHCPOn ? "dhcp" : "none");
                stringBuilder.Append("&General.Network.Wireless.DNSAuto=");
                stringBuilder.Append((bool)settings.DHCPOn ? "on" : "off");
            }

            // Null fields are skipped so the device keeps its current value. Values are appended
            // as given, with no URL encoding.
            if (settings.DNS1 != null) {
                stringBuilder.Append("&General.Network.Wireless.DNSServer1=" + settings.DNS1);
            }

            if (settings.DNS2 != null) {
                stringBuilder.Append("&General.Network.Wireless.DNSServer2=" + settings.DNS2);
            }

            if (settings.IPAddress != null) {
                stringBuilder.Append("&General.Network.Wireless.IPAddress=" + settings.IPAddress);
            }

            if (settings.SubnetMask != null) {
                stringBuilder.Append("&General.Network.Wireless.SubnetMask=" + settings.SubnetMask);
            }

            if (settings.Gateway != null) {
                stringBuilder.Append("&General.Network.Wireless.DefaultRouter=" + settings.Gateway);
            }

            
            return stringBuilder.ToString();
        }
    }
}
