using System.Collections.Generic;
using VideoSource;
using Peldatro.Camera.DeviceSearch;

namespace Peldatro.BDSeries.DeviceSearch
{
    /// <summary>
    /// Registers with the shared discovery mechanism under CamType.BDSeries, so found
    /// devices are reported as that type.
    /// </summary>
    public class DeviceFinder : ManagedDeviceFinder
    {
        public DeviceFinder()
            : base(CamType.BDSeries)
        {
        }

        /// <summary>
        /// Returns only a broadcast request, so discovery covers the local segment only.
        /// </summary>
        protected override IEnumerable<ISearchRequest> GetSearchRequests()
        {
            return new ISearchRequest[]
            {
                new BroadcastSearchRequest()
            };
        }
    }
}
