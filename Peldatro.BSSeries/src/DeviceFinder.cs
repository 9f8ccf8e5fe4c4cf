/*
 * Finds devices of this series with one multicast search packet and turns each reply into a
 * BSSeriesDeviceInfo. The request supplies the packet text and the reply parser; the finder then
 * sets a fixed model name on each found device before passing it on.
 */
using Peldatro.Camera.DeviceSearch;
using System.Collections.Generic;
using System.Net;
using VideoSource;

namespace Peldatro.BSSeries
{
    public class DeviceFinder : ManagedDeviceFinder
    {
        public DeviceFinder()
            : base(CamType.BSSeries)
        {

        }
        protected override IEnumerable<ISearchRequest> GetSearchRequests()
        {
            yield return new MulticastSearchRequest();
        }
        protected override void ProcessDeviceFound(DeviceFoundEventArgs args)
        {
            // Overwrites the model taken from the reply's device type number, so every found
            // device reports the same model.
            args.DeviceInfo.Model = "BS1114";
            base.ProcessDeviceFound(args);
        }
    }
    class MulticastSearchRequest : Peldatro.Camera.DeviceSearch.MulticastSearchRequest
    {
        public MulticastSearchRequest()
            : base(CamType.BSSeries, new SearchRequestParameters(IPAddress.Parse(Constants.multiSearchAddress), Constants.multiSearchSendPort, Constants.multiSearchReceivePort))
        {
        }

        protected override byte[] GetRequestContent()
        {
            return System.Text.Encoding.Default.GetBytes(Constants.multiSearchSendText);
        }

        protected override Peldatro.NetworkDeviceInfo.DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, System.Net.IPEndPoint deviceEndPoint)
        {
            if (buffer != null)
            {
                // A packet whose text equals the search text is treated as the request itself, not
                // a device reply, and yields null just as a null buffer does.
                if (System.Text.Encoding.Default.GetString(buffer, bufferOffset, bufferLength) != Constants.multiSearchSendText)
                    return new BSSeriesDeviceInfo(deviceEndPoint.Address.ToString(), buffer, bufferOffset, bufferLength);
            }
            return null;
        }
       
    }
}
