/*
 * Finds RK devices by broadcasting a small JSON search command to port 6666 and turning each JSON
 * reply into a DeviceInfo. Replies without a data object that holds both a MAC and an IP address
 * yield null.
 */
using System.Net;
using System.Text;
using Peldatro.Camera.DeviceSearch;
using Peldatro.Core;
using Peldatro.NetworkDeviceInfo;
using Peldatro.RKSeries.Requests;
using Newtonsoft.Json.Linq;
using VideoSource;

namespace Peldatro.RKSeries.DeviceSearch
{
    /// <summary>
    /// Поиск устройств RK: широковещательный JSON-запрос, ответ - JSON с теми же полями, что и у API SystemInfo/NetBase
    /// </summary>
    internal class BroadcastSearchRequest : Peldatro.Camera.DeviceSearch.BroadcastSearchRequest
    {
        private const int SearchPort = 6666;

        public BroadcastSearchRequest() : base(CamType.RKSeries, new BroadcastSearchRequestParameters(SearchPort, 0)) { }

        protected override byte[] GetRequestContent()
        {
            // Sends {"version":"1.0","data":{"cmd":"search"}} encoded as UTF-8.
            return Encoding.UTF8.GetBytes(new JObject(new JProperty("version", "1.0"), new JProperty("data", new JObject(new JProperty("cmd", "search")))).ToString());
        }

        protected override DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, IPEndPoint deviceEndPoint)
        {
            // A reply that is not valid JSON throws here rather than returning null.
            var dataJson = JObject.Parse(Encoding.UTF8.GetString(buffer, bufferOffset, bufferLength))["data"];
            if (dataJson?["mac_address"] == null || dataJson["ip_address"] == null)
                return null;

            // Absent name, model or firmware fields stay null.
            var info = new DeviceInfo
            {
                Series = CamType.RKSeries,
                Name = (string)dataJson["device_name"],
                Model = (string)dataJson["device_type"],
                FirmwareVersion = (string)dataJson["software_version"],
                IPAddress = NetworkConfigRKRequest.ConvertIpToString((string)dataJson["ip_address"]),
                Mask = NetworkConfigRKRequest.ConvertIpToString((string)dataJson["subnet_mask"] ?? ""),
                Gateway = NetworkConfigRKRequest.ConvertIpToString((string)dataJson["gateway"] ?? ""),
                DNS = NetworkConfigRKRequest.ConvertIpToString((string)dataJson["dns1"] ?? "")
            };
            info.MacAddress = MACAddress.StringToMacAddress((string)dataJson["mac_address"]);
            // One port serves as both data and web port, and it is 80 when the reply has no
            // internal_port.
            info.DataPort = info.WebPort = (int?)dataJson["internal_port"] ?? 80;
            return info;
        }
    }
}
