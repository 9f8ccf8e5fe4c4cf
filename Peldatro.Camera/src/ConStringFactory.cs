/*
 * Builds the matching ConString subtype from an address string, a DeviceInfo or a database row,
 * and relays VPN address changes to subscribers. An IP becomes a VpnConString only when
 * VpnIpToMacMapper or the device info supplies a LAN MAC, so the connection can later be resolved
 * again by MAC. Text that is not an IP becomes a UrlConString. VpnConString calls
 * NotifyVpnIpChanged when its refresh finds a new tunnel IP, and the static VpnIpChanged event
 * passes that on to every handler.
 */
using System;
using System.Data;
using Peldatro.NetworkDeviceInfo;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using System.Threading.Tasks;
using System.Net;

namespace Peldatro.Camera
{
    public static class ConStringFactory
    {
        public static event EventHandler<VpnIpChangedArgs> VpnIpChanged;

        public static ConString FromIpOrUrl(string ipOrUrl)
        {
            // Null or empty input yields a default ConString.
            if (string.IsNullOrEmpty(ipOrUrl))
            {
                return new ConString();
            }

            IPAddress address;
            if (IPAddress.TryParse(ipOrUrl, out address))
            {
                // Asking the mapper may block while it refreshes its client list from the VPN
                // server and waits for this entry's MAC lookup to finish.
                byte[] deviceMac = VpnIpToMacMapper.Instance.GetDeviceMacByVpnIp(ipOrUrl);
                if (deviceMac != null)
                {
                    return new VpnConString(ipOrUrl, deviceMac);
                }
                return new ConString { ip = ipOrUrl };
            }
            return new UrlConString {Url = ipOrUrl};
        }

        public static ConString FromDeviceInfo(DeviceInfo devInfo)
        {
            if (devInfo == null)
            {
                return new ConString();
            }

            if (devInfo.MainNetworkInterfaceType != ConnectionType.Vpn)
            {
                return new ConString {ip = devInfo.IPAddress};
            }

            // A VPN device with no known MAC falls back to a plain ConString, because VpnConString
            // rejects a null MAC.
            if (devInfo.MacAddress == null)
            {
                return new ConString {ip = devInfo.IPAddress};
            }

            return new VpnConString(devInfo.IPAddress, devInfo.MacAddress);
        }

        public static ConString FromDataRow(DataRow camInfo)
        {
            if (camInfo == null || camInfo.Table == null)
            {
                return new ConString();
            }

            ConString conStr = null;

            DataColumnCollection columns = camInfo.Table.Columns;

            // MACADDRESS is preferred, and MAC is used only when MACADDRESS is absent.
            string macColumnName = "MACADDRESS";
            bool hasMac = false;
            if (columns.Contains(macColumnName))
            {
                hasMac = true;
            }
            else
            {
                macColumnName = "MAC";
                if (columns.Contains(macColumnName))
                    hasMac = true;
            }

            // Priority: a non-empty URL wins, then a VPN record, then plain IP, else an empty
            // ConString. A VPN record needs IP, REGISTRATIONIP and a MAC column, with a non-empty
            // registration IP and MAC. If IP is empty while those VPN conditions hold, the
            // VpnConString constructor throws ArgumentException.
            if (columns.Contains("URL")
                && !string.IsNullOrEmpty(Convert.ToString(camInfo["URL"])))
            {
                conStr = new UrlConString { Url = Convert.ToString(camInfo["URL"]) };
            }
            else if (columns.Contains("IP")
                && columns.Contains("REGISTRATIONIP")
                && hasMac
                && !string.IsNullOrEmpty(Convert.ToString(camInfo["REGISTRATIONIP"]))
                && !string.IsNullOrEmpty(Convert.ToString(camInfo[macColumnName])))
            {
                conStr = new VpnConString(
                    Convert.ToString(camInfo["IP"]),
                    Convert.ToString(camInfo["REGISTRATIONIP"]),
                    MACAddress.StringToMacAddress(Convert.ToString(camInfo[macColumnName]))
                );
            }
            else if (columns.Contains("IP"))
            {
                conStr = new ConString() { ip = Convert.ToString(camInfo["IP"]) };
            }
            else
            {
                conStr = new ConString();
            }
            // Each remaining field is read only when its column exists, with these fallbacks: 80
            // for the ports, 554 for RTSP, 0 for channel, empty login and password, and the
            // default profile key.
            if (columns.Contains("PORT"))
            {
                conStr.port = camInfo.GetValueOrDefault<ushort>("PORT", 80);
            }

            if (columns.Contains("HTTP"))
            {
                conStr.HttpPort = camInfo.GetValueOrDefault<ushort>("HTTP", 80);
            }
            else if (columns.Contains("HTTPPORT"))
            {
                conStr.HttpPort = camInfo.GetValueOrDefault<ushort>("HTTPPORT", 80);
            }
            
            if (columns.Contains("RTSPPORT"))
            {
                conStr.RtspPort = camInfo.GetValueOrDefault<ushort>("RTSPPORT", 554);
            }

            if (columns.Contains("LOGIN"))
            {
                conStr.login = camInfo.GetValueOrDefault<string>("LOGIN", string.Empty);
            }
            if (columns.Contains("PASS"))
            {
                conStr.password = camInfo.GetValueOrDefault<string>("PASS", string.Empty);
            }
            if (columns.Contains("CHANNEL"))
            {
                conStr.channel = camInfo.GetValueOrDefault<uint>("CHANNEL", 0);
            }
            if (columns.Contains("Profile"))
            {
                conStr.ProfileKey = camInfo.GetValueOrDefault<string>("Profile", ProfileInfo.DefaultProfileKey);
            }

            return conStr;
        }

        public static void NotifyVpnIpChanged(string oldVpnIp, string curVpnIp, byte[] lanMac, string regIp)
        {
            // Copying the event into a local keeps the handler list fixed for this call even if
            // subscribers change meanwhile.
            EventHandler<VpnIpChangedArgs> eventHandler = VpnIpChanged;
            if (eventHandler != null)
            {
                // Handlers run on a task, so the caller, which can be a VpnConString's ip getter,
                // does not wait for them.
                Task.Factory.StartNew(() =>
                {
                    // Each delegate is invoked on its own, so one handler's exception is published
                    // without stopping the rest. Sender is null, and regIp reaches only the
                    // published exception, not the event arguments.
                    foreach (EventHandler<VpnIpChangedArgs> del in eventHandler.GetInvocationList())
                    {
                        try
                        {
                            del(null, new VpnIpChangedArgs(lanMac, oldVpnIp, curVpnIp));
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new VpnIpChangedHandlerException(oldVpnIp, curVpnIp, lanMac, regIp, ex));
                        }
                    }
                });
            }
        }
    }
    public class VpnIpChangedArgs : EventArgs
    {
        public byte[] LanMac { get; private set; }
        public string OldVpnIp { get; private set; }
        public string CurVpnIp { get; private set; }
        public VpnIpChangedArgs(byte[] lanMac, string oldVpnIp, string curVpnIp)
        {
            LanMac = lanMac;
            OldVpnIp = oldVpnIp;
            CurVpnIp = curVpnIp;
        }
    }
}
