/*
 * Gives the base device finder, set up for the RK series, one search request: the RK broadcast
 * search.
 */
using System.Collections.Generic;
using Peldatro.Camera.DeviceSearch;

namespace Peldatro.RKSeries
{
    public class DeviceFinder : ManagedDeviceFinder
    {
        public DeviceFinder() : base(VideoSource.CamType.RKSeries) { }

        protected override IEnumerable<ISearchRequest> GetSearchRequests()
        {
            return new List<ISearchRequest>(1) { new Peldatro.RKSeries.DeviceSearch.BroadcastSearchRequest() };
        }
    }
}
