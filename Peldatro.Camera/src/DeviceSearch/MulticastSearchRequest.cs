/*
 * Multicast variant of the search request. It fixes the protocol to Multicast and has the bound
 * socket join the group at requestParams.IP on the interface hostIP, so replies sent to that group
 * reach it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Sockets;

using VideoSource;

namespace Peldatro.Camera.DeviceSearch
{
    public abstract class MulticastSearchRequest : BaseSearchRequest
    {
        protected MulticastSearchRequest(CamType deviceSeries, SearchRequestParameters requestParams)
            : base(deviceSeries, DeviceSearchProtocol.Multicast, requestParams)
        { }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Reviewed")]
        protected sealed override Socket DoGetSocket(IPAddress hostIP)
        {
            Socket result = base.DoGetSocket(hostIP);
            try
            {
                // The join fails unless requestParams.IP is a multicast address; the socket is
                // then disposed and the error rethrown.
                result.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership,
                new MulticastOption(requestParams.IP, hostIP));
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
