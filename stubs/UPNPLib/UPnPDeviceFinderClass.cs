// Stand-in for the device finder (UPnPDeviceFinderClass) of Windows' COM library UPNPLib (upnp.dll), which
// no registry serves. A search sends an SSDP M-SEARCH for the type to 239.255.255.250:1900 on every IPv4
// interface, gathers the answers for searchTime ms, reads the description XML at each answer's LOCATION and
// makes a UPnPDevice of the device of that type in it. An asynchronous search reports through the callback
// object's interface IUPnPDeviceFinderCallback (found, as COM does, by its Guid): DeviceAdded per device, then
// SearchComplete.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace UPNPLib
{
    public class UPnPDeviceFinderClass
    {
        private const int searchTime = 4000;
        private static readonly Guid callbackGuid = new Guid("415A984A-88B3-49F3-92AF-0508BEDF0D6C");
        private static readonly IPEndPoint ssdp = new IPEndPoint(IPAddress.Parse("239.255.255.250"), 1900);

        private class AsyncFind
        {
            public string TypeURI;
            public object Callback;
            public volatile bool Cancelled;
        }

        private readonly Dictionary<int, AsyncFind> finds = new Dictionary<int, AsyncFind>();
        private int lastFindData;

        public UPnPDevices FindByType(string bstrTypeURI, int dwFlags)
        {
            UPnPDevices devices = new UPnPDevices();
            // Blocks for the full searchTime of 4000 ms and returns the devices met in that
            // window. dwFlags is not looked at.
            Search(bstrTypeURI, () => false, devices.Add);
            return devices;
        }

        public int CreateAsyncFind(string bstrTypeURI, int dwFlags, object punkDeviceFinderCallback)
        {
            lock (finds)
            {
                finds.Add(++lastFindData, new AsyncFind { TypeURI = bstrTypeURI, Callback = punkDeviceFinderCallback });
                return lastFindData;
            }
        }

        public void StartAsyncFind(int lFindData)
        {
            AsyncFind find;
            lock (finds)
                find = finds[lFindData];
            // The search here is a single pass that ends with SearchComplete, after which no
            // DeviceAdded and never a DeviceRemoved follows. The COM finder instead keeps
            // reporting devices that arrive or leave after SearchComplete until CancelAsyncFind.
            new Thread(() =>
            {
                Search(find.TypeURI, () => find.Cancelled, device => Call(find, "DeviceAdded", lFindData, device));
                Call(find, "SearchComplete", lFindData);
            }) { IsBackground = true }.Start();
        }

        public void CancelAsyncFind(int lFindData)
        {
            lock (finds)
            {
                finds[lFindData].Cancelled = true;
                finds.Remove(lFindData);
            }
        }

        private static void Call(AsyncFind find, string method, params object[] args)
        {
            if (find.Cancelled)
                return;
            Type callback = find.Callback.GetType().GetInterfaces().First(i => i.GUID == callbackGuid);
            try
            {
                callback.GetMethod(method).Invoke(find.Callback, args);
            }
            catch (TargetInvocationException)
            {
                // COM gets a failed HRESULT back from the callback and goes on searching.
            }
        }

        private static void Search(string typeURI, Func<bool> cancelled, Action<UPnPDevice> found)
        {
            byte[] request = Encoding.ASCII.GetBytes("M-SEARCH * HTTP/1.1\r\nHOST: 239.255.255.250:1900\r\n" +
                "MAN: \"ssdp:discover\"\r\nMX: 3\r\nST: " + typeURI + "\r\n\r\n");
            using (UdpClient udp = new UdpClient(new IPEndPoint(IPAddress.Any, 0)))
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

                udp.Client.ReceiveTimeout = 200;
                HashSet<string> locations = new HashSet<string>();
                DateTime end = DateTime.Now.AddMilliseconds(searchTime);
                while (DateTime.Now < end && !cancelled())
                {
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
                        device = Describe(location.Groups[1].Value, typeURI);
                    }
                    catch (Exception ex) when (ex is WebException || ex is System.Xml.XmlException || ex is InvalidOperationException)
                    {
                        continue; // a device whose description cannot be read is not reported
                    }
                    found(device);
                }
            }
        }

        private static UPnPDevice Describe(string location, string typeURI)
        {
            XDocument description;
            using (WebClient web = new WebClient { Proxy = null })
                description = XDocument.Parse(web.DownloadString(location));
            List<XElement> devices = description.Descendants().Where(e => e.Name.LocalName == "device").ToList();
            XElement device = devices.FirstOrDefault(d => d.Elements().Any(e => e.Name.LocalName == "deviceType" && e.Value.Trim() == typeURI))
                ?? devices.First();
            return new UPnPDevice(device, location);
        }
    }
}
