/*
 * Provides the SM-series broadcast search. The base search class is set up with the SM_Series type
 * and search parameters 8002 and 0, and this class adds the request payload. Each reply is handed
 * to DeviceInfoParser, which builds a DeviceInfo for the endpoint that answered.
 */
using System.Net;
using System.Text;
using Peldatro.Camera.DeviceSearch;
using Peldatro.NetworkDeviceInfo;
using VideoSource;

namespace Peldatro.SMSeries.DeviceSearch
{
    class BroadcastSearchRequest : Peldatro.Camera.DeviceSearch.BroadcastSearchRequest
    {
        public BroadcastSearchRequest() : base(CamType.SM_Series, new BroadcastSearchRequestParameters(8002, 0)) { }

        protected override byte[] GetRequestContent()
        {
            string rS = $"hip/1.0\nrequest: echo";
            // ASCII encodes one byte per character, so an array sized to the string length holds
            // the whole text, including the newline.
            var data = new byte[rS.Length];
            Encoding.ASCII.GetBytes(rS, 0, rS.Length, data, 0);
            return data;
        }
        protected override DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength,
            IPEndPoint deviceEndPoint)
        {
            return DeviceInfoParser.ParseSearchBuffer(buffer, bufferOffset, bufferLength, deviceEndPoint);
        }
    }
}
