/*
 * Reads and writes the wired (eth0) network parameters through the parameter CGI. The Get methods
 * list General.Network.eth0, and ParseGetResponse copies the lowercase response keys it finds onto
 * an EthernetSettings. The Set methods send a single update query built from the settings'
 * non-null fields. Every call wraps any failure in a reception or set exception carrying
 * conString, and no state is kept between calls.
 */
using System;
using System.Collections;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;

namespace Peldatro.NSeries.CgiRequests {
    internal class EthernetCgiRequest : NSeriesCgiRequest {
        public EthernetCgiRequest(Camera nCamera) : base(nCamera) {
        }

        public EthernetSettings GetEthernetSettings() {
            try {
                var response = Send($"param?action=list&group=General.Network.eth0");
                return ParseGetResponse(response.BodyLines);
            }
            catch (Exception e) {
                throw new CameraParamsReceptionException(conString, nameof(EthernetSettings), e);
            }
        }

        public async Task<EthernetSettings> GetEthernetSettingsAsync(CancellationToken cancellationToken = default) {
            try {
                var response = await SendAsync($"param?action=list&group=General.Network.eth0", cancellationToken).ConfigureAwait(false);
                return ParseGetResponse(response.BodyLines);
            }
            catch (Exception e) {
                throw new CameraParamsReceptionException(conString, nameof(EthernetSettings), e);
            }
        }

        public void SetEthernetSettings(EthernetSettings settings) {
            try {
                Send(FillRequestString(settings,$"param?action=update"));
            }
            catch (Exception e) {
                throw new CameraParamsSetException(conString, nameof(EthernetSettings), e);
            }
        }

        public async Task SetEthernetSettingsAsync(EthernetSettings settings, CancellationToken cancellationToken = default)
        {
            try {
                await SendAsync(FillRequestString(settings,$"param?action=update"), cancellationToken).ConfigureAwait(false);
            }
            catch (Exception e) {
                throw new CameraParamsSetException(conString, nameof(EthernetSettings), e);
            }
        }

        /// <summary>
        /// Only keys present in the response are copied; missing keys leave the new
        /// EthernetSettings at its own defaults. Values are taken as raw strings without
        /// validation.
        /// </summary>
        private EthernetSettings ParseGetResponse(Hashtable bodyLines) {
            var result = new EthernetSettings();

            string key = "root.general.network.eth0.bootproto";
            if (bodyLines.Contains(key)) {
                result.DHCPOn = (bodyLines[key].ToString() == "dhcp");
            }

            // DHCPOn is nullable, so this branch runs only when bootproto was present and not
            // "dhcp". Then dnsauto "on" still reports DHCP. For example, bootproto "none" with
            // dnsauto "on" gives true. If bootproto is missing, DHCPOn stays null and dnsauto is
            // not read.
            if (result.DHCPOn == false) {
                key = "root.general.network.eth0.dnsauto";
                if (bodyLines.Contains(key)) {
                    result.DHCPOn = (bodyLines[key].ToString() == "on");
                }
            }

            key = "root.general.network.eth0.dnsserver1";
            if (bodyLines.Contains(key)) {
                result.DNS1 = bodyLines[key].ToString();
            }

            key = "root.general.network.eth0.dnsserver2";
            if (bodyLines.Contains(key)) {
                result.DNS2 = bodyLines[key].ToString();
            }

            key = "root.general.network.eth0.defaultrouter";
            if (bodyLines.Contains(key)) {
                result.Gateway = bodyLines[key].ToString();
            }

            key = "root.general.network.eth0.ipaddress";
            if (bodyLines.Contains(key)) {
                result.IPAddress = bodyLines[key].ToString();
            }

            key = "root.general.network.eth0.macaddress";
            if (bodyLines.Contains(key)) {
                // Only the MAC is converted into a typed value; FillRequestString never writes it
                // back.
                result.MacAddress = Peldatro.MACAddress.StringToMacAddress(bodyLines[key].ToString());
            }

            key = "root.general.network.eth0.subnetmask";
            if (bodyLines.Contains(key)) {
                result.SubnetMask = bodyLines[key].ToString();
            }

            return result;
        }
        
        /// <summary>
        /// A null field means "leave unchanged on the device" and is skipped. DHCPOn drives two
        /// parameters at once: false yields
        /// "&amp;General.Network.eth0.BootProto=none&amp;General.Network.eth0.DNSAuto=off". Values
        /// are appended exactly as given, with no URL encoding.
        /// </summary>
        private string FillRequestString(EthernetSettings settings, string requestString) {
            var stringBuilder = new StringBuilder(requestString);
            
            if (settings.DHCPOn != null) {
                stringBuilder.Append("&General.Network.eth0.BootProto=");
                stringBuilder.Append((bool)settings.DHCPOn ? "dhcp" : "none");
                stringBuilder.Append("&General.Network.eth0.DNSAuto=");
                stringBuilder.Append((bool)settings.DHCPOn ? "on" : "off");
            }

            if (settings.DNS1 != null) {
                stringBuilder.Append("&General.Network.eth0.DNSServer1=" + settings.DNS1);
            }

            if (settings.DNS2 != null) {
                stringBuilder.Append("&General.Network.eth0.DNSServer2=" + settings.DNS2);
            }

            if (settings.IPAddress != null) {
                stringBuilder.Append("&General.Network.eth0.IPAddress=" + settings.IPAddress);
            }

            if (settings.SubnetMask != null) {
                stringBuilder.Append("&General.Network.eth0.SubnetMask=" + settings.SubnetMask);
            }

            if (settings.Gateway != null) {
                stringBuilder.Append("&General.Network.eth0.DefaultRouter=" + settings.Gateway);
            }

            
            // If every field is null, only the bare "param?action=update" is returned and sent.
            return stringBuilder.ToString();
        }
    }
}
