/*
 * Event data for a found device that also carries the search's cancellation token, so handlers can
 * stop their own work when the search is cancelled.
 */
using System.Threading;

using Peldatro.NetworkDeviceInfo;

namespace Peldatro.Camera.DeviceSearch
{
    public class DeviceFoundEventArgs : DeviceInfoEventArgs
    {
        public CancellationToken CancelToken { get; private set; }

        public DeviceFoundEventArgs(DeviceInfo deviceInfo, CancellationToken cancelToken)
            : base(deviceInfo)
        {
            CancelToken = cancelToken;
        }
    }
}
