/*
 * Bridges the static NVRProvider search into the DeviceSearcher pattern. The constructor
 * subscribes to the provider's DeviceFound and SearchCompleted events. Search starts
 * NVRProvider.AsyncFind with the timeout. Found devices go to OnDeviceFound when a found-callback
 * exists, and completion is logged and then forwarded to the base. Dispose removes both
 * subscriptions under syncObject before base disposal.
 */
using Peldatro.NVR;
using log4net;
using System.Net;
using System.Reflection;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Data searcher on PELDATRO NVR using. 
    /// </summary>    
    public class NVRSearcher : DeviceSearcher
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The NVR searcher initialization.
        /// </summary>
        public NVRSearcher(DeviceFoundDelegate deviceFindCallback, DeviceSearchCompleteDelegate deviceSearchCompleteCallback, IPAddress[] subnets, bool isSubnetFilteringDisabled = false, IDeviceAddingPolicy deviceAddingPolicy = null)
            : base(deviceFindCallback, deviceSearchCompleteCallback, subnets, isSubnetFilteringDisabled, deviceAddingPolicy)
        {
            // These are static events, so the provider keeps a reference to this instance until
            // Dispose removes the handlers.
            NVRProvider.DeviceFound += AddFoundDevice;
            NVRProvider.SearchCompleted += CompletedDeviceSearch;
        }

        /// <summary>
        /// Runs asynchronous NVR searching. 
        /// </summary>
        /// <param name="searchTimeOut">Search timeout.</param>
        public override void Search(uint searchTimeOut)
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(Messages.Log_BeginSearch, nameof(NVRSearcher));
            }
            // base.Search is not called here; the end of the search is reported only through the
            // provider's SearchCompleted event.
            NVRProvider.AsyncFind(searchTimeOut);
        }

        // Adds found NVR device.
        private void AddFoundDevice(NVRSearchInfo foundDeviceInfo)
        {
            if (deviceFoundCallback != null)
            {
                // Devices are forwarded only when a found-callback was supplied to the
                // constructor.
                OnDeviceFound(foundDeviceInfo);
            }
        }

        ///<inheritdoc/>
        protected override void CompletedDeviceSearch()
        {
            if (log.IsDebugEnabled)
            {
                log.DebugFormat(Messages.Log_EndSearch, nameof(NVRSearcher));
            }

            base.CompletedDeviceSearch();
        }

        ///<inheritdoc/>
        public override void Dispose()
        {
            lock (syncObject)
            {
                // Exceptions from unsubscribing are swallowed so that base.Dispose below still
                // runs.
                try
                {
                    NVRProvider.DeviceFound -= AddFoundDevice;
                    NVRProvider.SearchCompleted -= CompletedDeviceSearch;
                }
                catch { }
            }

            base.Dispose();
        }
    }
}
