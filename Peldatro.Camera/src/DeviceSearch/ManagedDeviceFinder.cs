/*
 * Performs the device search by sending request objects out from every suitable local network
 * adapter. DoFindAsync picks one address per qualifying adapter and asks the subclass for a fresh
 * set of requests per address. It subscribes to each request's DeviceFound and awaits all sends
 * together. Hits go to the base class's ProcessDeviceFound, and the handlers are detached in the
 * finally block whatever the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;

using VideoSource;

namespace Peldatro.Camera.DeviceSearch
{
    public abstract class ManagedDeviceFinder : BaseDeviceFinder
    {
        protected abstract IEnumerable<ISearchRequest> GetSearchRequests();

        protected ManagedDeviceFinder(CamType deviceSeries)
            : base(deviceSeries)
        {
        }

        protected sealed override async Task DoFindAsync(CancellationToken cancelToken)
        {
            var searchRequests = new List<ISearchRequest>();
            try
            {
                var adapterAddresses = GetSupportedLocalSearchAddresses();
                // With no usable adapter the search completes at once and finds nothing.
                if (adapterAddresses.Count > 0)
                {
                    var tasks = new List<Task>();
                    foreach (var adapterAddress in adapterAddresses)
                    {
                        // Create a net port finder for the current IP adapter
                        foreach (var request in GetSearchRequests())
                        {
                            // Each request is recorded before it is sent, so the finally block can
                            // unsubscribe it even if a later send throws.
                            searchRequests.Add(request);

                            request.DeviceFound += Request_DeviceFound;
                            tasks.Add(request.SendAsync(adapterAddress, cancelToken));
                        }
                    }

                    // All sends run concurrently. Any failure other than cancellation propagates
                    // to FindAsync, which wraps it.
                    await Task.WhenAll(tasks.ToArray()).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
                // Пихать это в ошибки не нужно, т.к. это штатная отмена поиска если он затягивается
            }
            finally
            {
                foreach (var req in searchRequests)
                    req.DeviceFound -= Request_DeviceFound;
            }
        }

        private List<IPAddress> GetSupportedLocalSearchAddresses()
        {
            // An explicitly set LocalSearchAddresses is used as given. Otherwise the host's own
            // addresses are looked up and only IPv4 ones are kept.
            var localAddresses = LocalSearchAddresses ?? System.Net.Dns.GetHostEntry(System.Net.Dns.GetHostName())
                .AddressList
                .Where(address => address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);

            // Only adapters that are up and are wired Ethernet or Wi-Fi qualify. A
            // NetworkInterfaceCache, if set, replaces the live query.
            var adapters = (NetworkInterfaceCache?.GetAllNetworkInterfaces() ?? NetworkInterface.GetAllNetworkInterfaces().AsEnumerable())
                .Where(adapter => adapter.OperationalStatus == OperationalStatus.Up &&
                                  adapter.NetworkInterfaceType.In(NetworkInterfaceType.Ethernet,
                                                                  NetworkInterfaceType.FastEthernetT,
                                                                  NetworkInterfaceType.FastEthernetFx,
                                                                  NetworkInterfaceType.GigabitEthernet,
                                                                  NetworkInterfaceType.Wireless80211));

            var result = new Dictionary<NetworkInterface, IPAddress>();
            foreach (var adressEntry in localAddresses)
            {
                var adapter = NetUtils.GetNetworkInterface(adapters, adressEntry);

                // Keeps the first address per adapter Id and skips addresses with no qualifying
                // adapter. An adapter holding two addresses therefore contributes only the first
                // and is searched once.
                if (adapter != null && !result.Keys.Any(ad => ad.Id == adapter.Id))
                    result.Add(adapter, adressEntry);
            }

            return result.Values.ToList();
        }

        private void Request_DeviceFound(object sender, DeviceFoundEventArgs args)
        {
            // Reports with no args or no DeviceInfo are ignored.
            if (args?.DeviceInfo != null)
            {
                ProcessDeviceFound(args);
            }
        }
    }
}
