using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace Peldatro.UPnP
{
    /// <summary>
    /// Reads the UPnP description of one device whose address is known, e.g. a camera behind a VPN,
    /// where a multicast search does not reach.
    /// </summary>
    public static class UPnPInformationGetter
    {
        /// <summary>
        /// Sends an SSDP search for root devices straight to ip:1900 and waits pingTimeout ms for
        /// the answer; then reads the description at the answer's LOCATION (requestTimeout and
        /// readWriteTimeout ms). Returns null when the device does not answer; a description that
        /// cannot be read throws.
        /// </summary>
        public static UPnPDeviceInfo GetCameraInfo(string ip, int pingTimeout, int requestTimeout, int readWriteTimeout)
        {
            string answer;
            using (UdpClient udp = new UdpClient())
            {
                byte[] search = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: " + ip + ":1900\r\n" +
                    "MAN: \"ssdp:discover\"\r\nST: upnp:rootdevice\r\n\r\n");
                udp.Client.ReceiveTimeout = pingTimeout;
                udp.Send(search, search.Length, ip, 1900);
                IPEndPoint from = null;
                try
                {
                    answer = Encoding.ASCII.GetString(udp.Receive(ref from));
                }
                catch (SocketException)
                {
                    return null;
                }
            }

            Match location = Regex.Match(answer, @"^LOCATION:\s*(\S+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            if (!location.Success)
                return null;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(location.Groups[1].Value);
            request.Timeout = requestTimeout;
            request.ReadWriteTimeout = readWriteTimeout;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                return UPnPDeviceInfo.Parse(reader.ReadToEnd());
        }
    }
}
