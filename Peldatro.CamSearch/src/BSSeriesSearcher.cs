/*
 * Discovers BS series cameras through a DeviceFinder and reports each one through the
 * DeviceSearcher found-device path, with its model set to one fixed value. Search picks the
 * address scope and starts an asynchronous find that calls CompletedDeviceSearch when done.
 * Dispose unhooks the event handler under the base lock before the base cleanup runs.
 */
using System.Net;
using Peldatro.BSSeries;
using Peldatro.NetworkDeviceInfo;
using System.Reflection;
using log4net;

namespace Peldatro.CamSearch
{
    internal class BSSeriesSearcher : DeviceSearcher
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private DeviceFinder finder;

        public BSSeriesSearcher(DeviceFoundDelegate deviceFindCallback, DeviceSearchCompleteDelegate deviceSearchCompleteCallback,
            IPAddress[] subnets, bool isSubnetFilteringDisabled = false, IDeviceAddingPolicy deviceAddingPolicy = null)
            : base(deviceFindCallback, deviceSearchCompleteCallback, subnets, isSubnetFilteringDisabled, deviceAddingPolicy)
        {
            finder = new DeviceFinder();
            finder.CameraAdded += new DeviceFinder.CameraAddedEventHandler(AddFoundDevice);
        }

        public override void Search(uint searchTimeOut)
        {
            // A null HostAddress is passed when subnet filtering is disabled; otherwise the finder
            // is limited to the configured subnets.
            finder.HostAddress = isSubnetFilteringDisabled ? null : subnets;
            if (log.IsDebugEnabled) { log.DebugFormat(Messages.Log_BeginSearch, "BSSeriesSearcher"); }
            finder.AsyncFind(searchTimeOut, CompletedDeviceSearch);
        }

        private void AddFoundDevice(BSSeriesDeviceInfo foundDeviceInfo)
        {
            if (deviceFoundCallback != null)
            {
                // Whatever model the finder reported is overwritten before the callback sees it,
                // and only when a callback is set.
                foundDeviceInfo.Model = "BS1114";   // #AE27.439 (У всех камер серии BS одна и та же модель)
                OnDeviceFound(foundDeviceInfo);
            }
        }

        protected override void CompletedDeviceSearch()
        {
            if (log.IsDebugEnabled) { log.DebugFormat(Messages.Log_EndSearch, "BSSeriesSearcher"); }
            base.CompletedDeviceSearch();
        }

        public override void Dispose()  // #AE27.464 (Операции Dispose должны быть полностью синхронизированы - race condition)
        {
            lock (syncObject)
            {
                if (finder != null)
                {
                    try
                    {
                        // Removing with a new delegate works because delegate equality compares
                        // target and method. Errors are ignored and the finder is nulled
                        // regardless, so a second Dispose does nothing here.
                        finder.CameraAdded -= new DeviceFinder.CameraAddedEventHandler(AddFoundDevice);
                    }
                    catch
                    { }
                    finally
                    {
                        finder = null;
                    }
                }
            }
            base.Dispose();
        }
    }
}
