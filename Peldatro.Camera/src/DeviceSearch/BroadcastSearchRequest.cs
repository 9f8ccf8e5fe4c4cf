/*
 * Broadcast variant of the search request. It fixes the protocol to Broadcast and adds the
 * Broadcast socket option to the bound socket from the base class, which the system requires
 * before a datagram can be sent to a broadcast address such as IPAddress.Broadcast.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;

using VideoSource;

namespace Peldatro.Camera.DeviceSearch
{
    public abstract class BroadcastSearchRequest : BaseSearchRequest
    {
        protected BroadcastSearchRequest(CamType deviceSeries, BroadcastSearchRequestParameters requestParams)
            : base(deviceSeries, DeviceSearchProtocol.Broadcast, requestParams)
        { }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        protected sealed override Socket DoGetSocket(IPAddress hostIP)
        {
            Socket result = base.DoGetSocket(hostIP);
            try
            {
                result.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            }
            catch
            {
                result.Dispose();
                throw;
            }
            return result;
        }
    }
}
