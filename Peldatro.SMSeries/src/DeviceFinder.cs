/*
 * Sets up device search for the SM series: the base finder gets a fixed camera type value, and the
 * only search it runs is one SM-series broadcast request.
 */
using Peldatro.Camera.DeviceSearch;
using Peldatro.SMSeries.DeviceSearch;
using VideoSource;
using System.Collections.Generic;

namespace Peldatro.SMSeries
{
    public class DeviceFinder : ManagedDeviceFinder
    {
        public DeviceFinder()
            : base((CamType)8) { }

        protected override IEnumerable<ISearchRequest> GetSearchRequests()
        {
            return new List<ISearchRequest>(1)
            {
                new DeviceSearch.BroadcastSearchRequest()
            };
        }
    }
}
