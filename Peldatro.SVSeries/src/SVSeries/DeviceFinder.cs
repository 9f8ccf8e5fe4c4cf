/*
 * Device finder for the SV-series camera type whose only search request is a multicast search
 * built with a null argument.
 */
using System.Collections.Generic;
using Peldatro.Camera.DeviceSearch;
using VideoSource;

namespace Peldatro.SVSeries
{
    public class DeviceFinder : ManagedDeviceFinder
    {
        public DeviceFinder() : base(CamType.Peldatro_SV_SERIES)
        { }

        protected override IEnumerable<ISearchRequest> GetSearchRequests()
        {
            return new ISearchRequest[] { new DeviceSearch.MulticastSearchRequest(null) };
        }
    }
}
