/*
 * Builds a DeviceRK camera from a connection string. Unless the caller already names the type as
 * RKSeries, it first asks the device for its system options and MAC over HTTP. The sync and async
 * entry points run the same probe and pass the result to a shared private builder. That builder
 * returns null when the probe yielded nothing and the type is not RKSeries.
 */
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using Peldatro.RKSeries.Requests;
using Peldatro.WebSourceView;
using System;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.RKSeries
{
    public class RKSeriesDeviceCreator : BaseDeviceCreator
    {
        public override int Priority { get; set; } = 30;
        protected override IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default(CancellationToken), string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            SysOptions sysOptions = null;
            string mac = string.Empty;
            // A caller-supplied RKSeries type skips the network probe, so the device gets no name,
            // firmware or MAC.
            if (type != CamType.RKSeries)
            {
                var sysInfoRequest = new SystemInfoRKRequest(new HttpAuthorizationContext(), conString, networkTimeouts);
                // Blocks the calling thread on the async request so the synchronous override can
                // reuse it.
                var sysoptsTuple = sysInfoRequest.GetSysOptionsAsync(token).GetAwaiter().GetResult();
                // A null result leaves sysOptions null. Since the type here is not RKSeries,
                // CreateDevice then returns null.
                if (sysoptsTuple != null)
                {
                    sysOptions = sysoptsTuple.Item1;
                    mac = sysoptsTuple.Item2;
                }
            }
            return CreateDevice(conString, model, type, sysOptions, mac);
        }

        protected override async Task<IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default(CancellationToken), string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            SysOptions sysOptions = null;
            string mac = string.Empty;
            if (type != CamType.RKSeries)
            {
                var sysInfoRequest = new SystemInfoRKRequest(new HttpAuthorizationContext(), conString, networkTimeouts);
                var sysoptsTuple = await sysInfoRequest.GetSysOptionsAsync(token).ConfigureAwait(false);
                if (sysoptsTuple != null)
                {
                    sysOptions = sysoptsTuple.Item1;
                    mac = sysoptsTuple.Item2;
                }
            }
            return CreateDevice(conString, model, type, sysOptions, mac);
        }
        private DeviceRK CreateDevice(ConString conString, string model, CamType type, SysOptions sysOptions, string mac) 
        {
            if (sysOptions != null)
            {
                // The model reported by the device wins over the caller's model. Empty is used
                // only when both are null.
                return new DeviceRK(sysOptions.SysModel ?? model ?? string.Empty)
                {
                    conString = conString,
                    DeviceName = sysOptions.SysName,
                    FirmwareVersion = new FirmwareVersion(sysOptions.SysVer),
                    MacAddress = MACAddress.StringToMacAddress(mac)
                };
            }
            else if (type == CamType.RKSeries)
            {
                return new DeviceRK(model ?? string.Empty) { conString = conString };
            }
            else
            {
                // Null tells the caller that no RK device was recognised at this address.
                return null;
            }
        }
    }
}
