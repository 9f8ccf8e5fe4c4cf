/*
 * Holds where a search request is sent and which local port replies are received on. The address
 * and ports are fixed at construction, while the receive buffer size can be set later.
 */
using System.Net;
using System.Text;

namespace Peldatro.Camera.DeviceSearch
{
    public class SearchRequestParameters
    {
        public IPAddress IP { get; private set; }
        public int SendPort { get; private set; }
        public int ReceivePort { get; private set; }
        /// <summary>
        /// Zero or less leaves the socket's default buffer size.
        /// </summary>
        public int SocketReceiveBufferSize { get; set; }

        public SearchRequestParameters(IPAddress ip, int sendReceivePort)
        {
            IP = ip;
            SendPort = sendReceivePort;
            ReceivePort = sendReceivePort;
        }

        public SearchRequestParameters(IPAddress ip, int sendPort, int receivePort)
        {
            IP = ip;
            SendPort = sendPort;
            ReceivePort = receivePort;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}(", nameof(SearchRequestParameters));
            sb.AppendFormat("{0}={1}", nameof(IP), IP);
            sb.AppendFormat(", {0}={1}", nameof(SendPort), SendPort);
            sb.AppendFormat(", {0}={1}", nameof(ReceivePort), ReceivePort);
            sb.Append(')');
            return sb.ToString();
        }
    }

    public class BroadcastSearchRequestParameters : SearchRequestParameters
    {
        /// <summary>
        /// Sends to IPAddress.Broadcast, the limited broadcast address 255.255.255.255.
        /// </summary>
        public BroadcastSearchRequestParameters(int sendPort, int receivePort)
            : base(IPAddress.Broadcast, sendPort, receivePort)
        { }
    }
}
