// Stands in for the LAN search answer of a B series device: listens on UDP 0.0.0.0:5001 and answers the
// HHNET_SEARCH_SERVER datagram (COMM_HEAD, 28 bytes) with COMM_HEAD + SEARCH_SERVER_INFO (184 bytes), laid out
// as 063_PeldatroBSeries/src/DeviceSearch/DeviceFinder.cs documents it.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace BSeriesCamera
{
    public class SearchResponder
    {
        public const uint Flag = 0x4567;
        public const int SearchCommand = 5;
        public const int HeadSize = 28;
        public const int InfoSize = 156;

        private readonly BSeriesDevice device;
        private UdpClient socket;

        public SearchResponder(BSeriesDevice device)
        {
            this.device = device;
        }

        public void Start(int port)
        {
            var udp = new UdpClient(AddressFamily.InterNetwork);
            // several stand-ins on one machine all hear the broadcast
            udp.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            udp.EnableBroadcast = true;
            udp.Client.Bind(new IPEndPoint(IPAddress.Any, port));
            socket = udp;
            new Thread(() => Listen(udp)) { IsBackground = true, Name = "Search " + port }.Start();
        }

        public void Stop()
        {
            try { socket?.Close(); } catch (Exception) { }
            socket = null;
        }

        private void Listen(UdpClient udp)
        {
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] request;
                try
                {
                    request = udp.Receive(ref from);
                }
                catch (SocketException)
                {
                    if (udp.Client == null)
                        return;
                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                if (!IsSearchRequest(request))
                    continue;
                device.Log("SEARCH from " + from);
                try
                {
                    byte[] answer = BuildAnswer();
                    udp.Send(answer, answer.Length, from);
                }
                catch (Exception ex)
                {
                    device.Log("SEARCH answer failed: " + ex.Message);
                }
            }
        }

        public static bool IsSearchRequest(byte[] request)
        {
            if (request == null || request.Length < HeadSize)
                return false;
            uint flag = BitConverter.ToUInt32(request, 0);
            return (flag == Flag || flag == 0) && BitConverter.ToInt32(request, 4) == SearchCommand;
        }

        /// <summary>COMM_HEAD + SEARCH_SERVER_INFO with the device's current network settings.</summary>
        public byte[] BuildAnswer()
        {
            var answer = new byte[HeadSize + InfoSize];
            PutInt(answer, 0, unchecked((int)Flag));
            PutInt(answer, 4, SearchCommand);
            PutInt(answer, 24, InfoSize);

            var network = device.Store("network_cgi");
            int o = HeadSize;
            PutInt(answer, o + 0, device.Options.DeviceType);
            PutInt(answer, o + 4, unchecked((int)device.Options.DeviceId));
            PutAddress(answer, o + 8, network["IPAddress"]);
            PutAddress(answer, o + 12, network["SubnetMask"]);
            PutAddress(answer, o + 16, network["DefaultRouter"]);
            PutAddress(answer, o + 20, network["DNSServer1"]);
            PutAddress(answer, o + 24, "234.5.6.7");
            PutShort(answer, o + 28, device.HttpPort);
            PutShort(answer, o + 30, device.DataPort);
            PutShort(answer, o + 32, 6000);
            PutShort(answer, o + 34, 1);
            byte[] mac = ParseMac(network["MACAddress"]);
            Buffer.BlockCopy(mac, 0, answer, o + 36, 6);
            PutString(answer, o + 44, 40, network["HostName"] ?? device.Options.Name, Encoding.UTF8);
            PutString(answer, o + 84, 32, device.Firmware, Encoding.ASCII);
            PutString(answer, o + 116, 40, device.Uuid, Encoding.ASCII);
            return answer;
        }

        public static byte[] ParseMac(string mac)
        {
            var result = new byte[6];
            string[] parts = (mac ?? "").Split('-', ':');
            for (int i = 0; i < 6 && i < parts.Length; i++)
                byte.TryParse(parts[i], System.Globalization.NumberStyles.HexNumber, null, out result[i]);
            return result;
        }

        private static void PutInt(byte[] buffer, int offset, int value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, buffer, offset, 4);
        }

        private static void PutShort(byte[] buffer, int offset, int value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes((ushort)value), 0, buffer, offset, 2);
        }

        private static void PutAddress(byte[] buffer, int offset, string address)
        {
            if (IPAddress.TryParse(address ?? "", out IPAddress ip) && ip.AddressFamily == AddressFamily.InterNetwork)
                Buffer.BlockCopy(ip.GetAddressBytes(), 0, buffer, offset, 4);
        }

        private static void PutString(byte[] buffer, int offset, int size, string text, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(text ?? "");
            Buffer.BlockCopy(bytes, 0, buffer, offset, Math.Min(bytes.Length, size - 1));
        }
    }
}
