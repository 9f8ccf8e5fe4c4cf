/*
 * Discovers BD series cameras by wrapping a CameraFinder and passing each camera it reports into
 * the shared DeviceSearcher found-device path. The constructor subscribes to the finder's event.
 * Search gives the finder the subnets and starts an asynchronous find whose completion runs
 * CompletedDeviceSearch. Dispose detaches the handler and drops the finder under the base lock.
 */
using System.Net;
using Peldatro.BDSeries;
using Peldatro.NetworkDeviceInfo;
using System.Reflection;
using log4net;

namespace Peldatro.CamSearch
{
    internal class BDSeriesSearcher : DeviceSearcher
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private CameraFinder finder;
        private string searcherName = "BDSeriesSearcher";

        public BDSeriesSearcher(DeviceFoundDelegate deviceFindCallback, DeviceSearchCompleteDelegate deviceSearchCompleteCallback,
            IPAddress[] subnets, bool isSubnetFilteringDisabled = false, IDeviceAddingPolicy deviceAddingPolicy = null)
            : base(deviceFindCallback, deviceSearchCompleteCallback, subnets, isSubnetFilteringDisabled, deviceAddingPolicy)
        {
            // After Dispose this field is null, so Search must not be called on a disposed
            // instance.
            finder = new CameraFinder();
            finder.CameraAdded += new CameraFinder.CameraAddedEventHandler(Finder_CameraAdded);
        }

        public override void Search(uint searchTimeOut)
        {
            // The finder always receives the subnets here; isSubnetFilteringDisabled is not
            // consulted in this searcher.
            finder.HostAddress = subnets;
            base.Search(searchTimeOut);
            if (log.IsDebugEnabled) { log.DebugFormat(Messages.Log_BeginSearch, searcherName); }
            finder.AsyncFind(searchTimeOut, CompletedDeviceSearch);
        }

        private void Finder_CameraAdded(DeviceInfo camInfo)
        {
            // Cameras reported while no found-device callback is set are dropped instead of passed
            // on.
            if (deviceFoundCallback != null)
            {
                OnDeviceFound(camInfo);
            }
        }

        protected override void CompletedDeviceSearch()
        {
            if (log.IsDebugEnabled) { log.DebugFormat(Messages.Log_EndSearch, searcherName); }
            base.CompletedDeviceSearch();
        }

        /// <summary>
        /// Освобождает выделенные ресурсы и сбрасывает обработчик события finder.CameraAdded
        /// </summary>
        public override void Dispose()  // #AE27.464 (Операции Dispose должны быть полностью синхронизированы - race condition)
        {
            lock (syncObject)
            {
                if (finder != null)
                {
                    try
                    {
                        // A newly built delegate removes the subscription because delegates
                        // compare by target and method. Any failure is swallowed and the finally
                        // still nulls the finder, so a repeated Dispose skips this block.
                        finder.CameraAdded -= new CameraFinder.CameraAddedEventHandler(Finder_CameraAdded);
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
