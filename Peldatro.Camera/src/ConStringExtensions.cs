/*
 * Copies connection settings between a ConString and a DataRow camera record, and builds display
 * strings from them. ToDataRow writes only the columns the table has, so one method serves tables
 * with different schemas; ConStringFactory.FromDataRow does the reverse. GetRegistrationIP gives
 * the external registration address for VPN devices and the plain IP otherwise. The key and title
 * builders both use it, so a VPN device keeps its key when its tunnel IP changes.
 */
using System.Data;
using VideoSource;

namespace Peldatro.Camera
{
    public static class ConStringExtensions
    {
        public static void ToDataRow(this ConString conString, DataRow camInfo)
        {
            DataColumnCollection columns = camInfo.Table.Columns;

            // The row is written under a lock on its table, so another writer that locks the same
            // table cannot interleave its field writes with these.
            lock (camInfo.Table)
            {
                // URL and REGISTRATIONIP are cleared first because at most one of them is filled
                // below. Without this, a row that earlier held a URL and now receives a VPN or
                // plain connection would keep the old value.
                if (columns.Contains("URL"))
                {
                    camInfo["URL"] = null;
                }
                if (columns.Contains("REGISTRATIONIP"))
                {
                    camInfo["REGISTRATIONIP"] = null;
                }

                if (conString is UrlConString && columns.Contains("URL"))
                {
                    camInfo["URL"] = ((UrlConString)conString).Url;
                }
                else if (conString is VpnConString && columns.Contains("REGISTRATIONIP"))
                {
                    camInfo["REGISTRATIONIP"] = ((VpnConString)conString).RegistrationIP;
                }

                if (columns.Contains("IP"))
                {
                    // For a VpnConString, reading ip may first refresh the tunnel address from
                    // VpnIpToMacMapper, so the row gets the current VPN IP.
                    camInfo["IP"] = conString.ip;
                }
                if (columns.Contains("PORT"))
                {
                    camInfo["PORT"] = conString.port;
                }

                // Only one HTTP port column is written, and HTTP wins when the table has both, the
                // same order FromDataRow reads them in.
                if (columns.Contains("HTTP"))
                {
                    camInfo["HTTP"] = conString.HttpPort;
                }
                else if (columns.Contains("HTTPPORT"))
                {
                    camInfo["HTTPPORT"] = conString.HttpPort;
                }

                if (columns.Contains("RTSPPORT"))
                {
                    camInfo["RTSPPORT"] = conString.RtspPort;
                }

                if (columns.Contains("LOGIN"))
                {
                    camInfo["LOGIN"] = conString.login;
                }
                if (columns.Contains("PASS"))
                {
                    camInfo["PASS"] = conString.password;
                }
                if (columns.Contains("CHANNEL"))
                {
                    camInfo["CHANNEL"] = conString.channel;
                }
                if (columns.Contains("Profile"))
                {
                    camInfo["Profile"] = conString.ProfileKey;
                }
            }
        }

        public static string GetRegistrationIP(this ConString conString)
        {
            if (conString is VpnConString)
            {
                return (conString as VpnConString).RegistrationIP;
            }
            return conString.ip;
        }

        /// <summary>
        /// Stores regIp only on a VPN connection that has no registration IP yet, and then returns
        /// an empty string. Otherwise regIp is ignored and the result is the existing registration
        /// IP, or ip for a non-VPN connection. An empty result therefore means the value was
        /// stored.
        /// </summary>
        public static string SetRegistrationIP(this ConString conString, string regIp)
        {
            VpnConString vpnConString = conString as VpnConString;
            if (vpnConString != null)
            {
                if (string.IsNullOrEmpty(vpnConString.RegistrationIP))
                {
                    vpnConString.RegistrationIP = regIp;
                    return string.Empty;
                }
                return vpnConString.RegistrationIP;
            }
            return conString.ip;
        }

        public static string CreateDeviceKey(this ConString conString, bool showChannel, string group = null)
        {
            // Example: registration IP R, channel 2 and port 80 give "R-ch2:80" with showChannel
            // and "R:80" without; group "G" turns the first into "G R-ch2:80".
            string deviceKey = showChannel
                ? string.Format("{0}-ch{1}:{2}", conString.GetRegistrationIP(), conString.channel, conString.port)
                : string.Format("{0}:{1}", conString.GetRegistrationIP(), conString.port);

            if (!string.IsNullOrEmpty(group))
            {
                return string.Format("{0} {1}", group, deviceKey);
            }
            return deviceKey;
        }

        public static string СreateDeviceTitle(
            this ConString conString, string channelName, bool isMultiChannel, DeviceNameDisplayFormat displayFormat)
        {
            string registrationIp = conString.GetRegistrationIP();
            // Both addresses are shown only when they differ, which only a VpnConString can
            // produce, e.g. "V (R)" for tunnel V and registration R. For a plain connection
            // GetRegistrationIP returns ip itself.
            string ip = conString.ip == registrationIp ? registrationIp : string.Format("{0} ({1})", conString.ip, registrationIp);
            string deviceKey = isMultiChannel
                ? string.Format("{0}-ch{1}:{2}", ip, conString.channel, conString.port)
                : string.Format("{0}:{1}", ip, conString.port);

            // DeviceNameOnly returns the channel name alone and DeviceWithIpAndName gives "key
            // (name)"; any other format falls through to the bare address key.
            switch (displayFormat)
            {
                case DeviceNameDisplayFormat.DeviceNameOnly:
                    return channelName;
                case DeviceNameDisplayFormat.DeviceWithIpAndName:
                    return string.Format("{0} ({1})", deviceKey, channelName);
            }
            
            return deviceKey;
        }
    }
}
