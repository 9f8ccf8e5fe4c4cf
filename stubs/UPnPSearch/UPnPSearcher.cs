// Stand-in for the searcher (UPnPSearcher) of the UPnP search library UPnPSearch, which no registry serves.
// StartSearchAsync sends an SSDP M-SEARCH for the type to 239.255.255.250:1900 on every IPv4 interface, again
// every few seconds until StopSearch, reads the description XML at each new answer's LOCATION and reports the
// device of that type in it once through OnAddedDevice.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace UPnPSearch
{
    public delegate void DeviceAddedEventHandler(UPnPSearcher sender, UPnPDevice device);

    public class UPnPSearcher : IDisposable
    {
        private const int repeatTime = 5000;
        private static readonly IPEndPoint ssdp = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);
        private CancellationTokenSource stop;

        public event DeviceAddedEventHandler OnAddedDevice;

        public Task StartSearchAsync(string deviceType)
        {
            StopSearch();
            CancellationTokenSource cts = stop = new CancellationTokenSource();
            return Task.Run(() => Search(deviceType, cts.Token));
        }

        public void StopSearch()
        {
            if (stop != null)
                stop.Cancel();
            stop = null;
        }

        public void Dispose()
        {
            StopSearch();
        }

        private void Search(string deviceType, CancellationToken cancel)
        {
            byte[] request = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\n" +
                "MAN: \"ssdp:discover\"\r\nMX: 3\r\nST: " + deviceType + "\r\n\r\n");
            HashSet<string> locations = new HashSet<string>();
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
            {
                udp.Client.ReceiveTimeout = 200;
                DateTime nextSend = DateTime.MinValue;
                while (!cancel.IsCancellationRequested)
                {
                    if (DateTime.Now >= nextSend)
                    {
                        foreach (UnicastIPAddressInformation address in NetworkInterface.GetAllNetworkInterfaces()
                            .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                            .Where(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
                        {
                            try
                            {
                                udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, address.Address.GetAddressBytes());
                                udp.Send(request, request.Length, ssdp);
                            }
                            catch (SocketException) { } // an interface that is down or cannot send multicast
                        }
                        nextSend = DateTime.Now.AddMilliseconds(repeatTime);
                    }

                    IPEndPoint from = null;
                    string answer;
                    try { answer = Encoding.ASCII.GetString(udp.Receive(ref from)); }
                    catch (SocketException) { continue; }

                    Match location = Regex.Match(answer, @"^LOCATION:\s*(\S+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
                    if (!location.Success || !locations.Add(location.Groups[1].Value))
                        continue;
                    UPnPDevice device;
                    try
                    {
                        device = Describe(location.Groups[1].Value, deviceType);
                    }
                    catch (Exception ex) when (ex is WebException || ex is System.Xml.XmlException || ex is InvalidOperationException)
                    {
                        continue; // a device whose description cannot be read is not reported
                    }
                    if (!cancel.IsCancellationRequested && OnAddedDevice != null)
                        OnAddedDevice(this, device);
                }
            }
        }

        private static UPnPDevice Describe(string location, string deviceType)
        {
            XDocument description;
            using (WebClient web = new WebClient { Proxy = null })
                description = XDocument.Parse(web.DownloadString(location));
            List<XElement> devices = description.Descendants().Where(e => e.Name.LocalName == "device").ToList();
            XElement device = devices.FirstOrDefault(d => d.Elements().Any(e => e.Name.LocalName == "deviceType" && e.Value.Trim() == deviceType))
                ?? devices.First();
            return new UPnPDevice(device, location);
        }
    }
}
