/*
 * Adapts an IDeviceFinder to the DeviceSearcher base. The constructor subscribes to the finder's
 * DeviceFound event, and each found device goes to OnDeviceFound. Search restricts the finder to
 * the configured subnets unless filtering is disabled, then runs FindAsync with the timeout and
 * the base's dispose token. When that task ends, CompletedDeviceSearch is called. Dispose removes
 * the subscription before base disposal.
 */
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using System;
using System.Net;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Designed for search cams of any series with DeviceFinder.
    /// </summary>    
    public class AnySeriesSearcher : DeviceSearcher
    {
        public AnySeriesSearcher(IDeviceFinder finder, DeviceFoundDelegate deviceFindCallback, DeviceSearchCompleteDelegate deviceSearchCompleteCallback, IPAddress[] subnets, bool isSubnetFilteringDisabled = false, IDeviceAddingPolicy deviceAddingPolicy = null)
            : base(deviceFindCallback, deviceSearchCompleteCallback, subnets, isSubnetFilteringDisabled, deviceAddingPolicy)
        {
            this.finder = finder ?? throw new ArgumentNullException(nameof(finder));

            finder.DeviceFound += DeviceFinder_DeviceAdded;
        }

        /// <summary>
        /// Starts searching.
        /// </summary>        
        public override void Search(uint searchTimeOut)
        {
            base.Search(searchTimeOut);

            // Subnets are passed only while filtering is enabled; otherwise the finder gets null.
            finder.LocalSearchAddresses = !isSubnetFilteringDisabled
                ? subnets
                : null;

            // ContinueWith runs whether the task completes, faults or is cancelled, so completion
            // is reported in every case.
            finder.FindAsync((int)searchTimeOut, disposeTokenSource.Token).ContinueWith(t =>
            {
                CompletedDeviceSearch();
            });
        }

        private void DeviceFinder_DeviceAdded(object sender, DeviceInfoEventArgs args)
        {
            if (deviceFoundCallback != null)
            {
                OnDeviceFound(args.DeviceInfo);
            }
        }
        
        ///<inheritdoc/>
        public override void Dispose()
        {
            lock (syncObject)
            {
                if (finder != null)
                {
                    // Unsubscribing stops the finder from calling into this searcher after
                    // disposal.
                    finder.DeviceFound -= DeviceFinder_DeviceAdded;
                }
            }
           
            base.Dispose();
        }

        private IDeviceFinder finder;
    }
}
