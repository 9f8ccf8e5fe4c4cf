/*
 * Looks up a camera's network device record by its MAC address and builds connection settings for
 * one address of a device node. The lookup swallows any exception from the search, logs it only
 * when a logger is supplied, and then returns null, so callers must handle a null result.
 */
using Peldatro;
using Peldatro.ApplicationLog;
using Peldatro.Camera;
using Peldatro.CamSearch;
using Peldatro.NetworkDeviceInfo;

using VideoSource;

using log4net;

using System.Threading;

namespace ElbeTo
{
    public static class DeviceFinderByMac
    {
        public static DeviceInfo FinDeviceByMac(IAMCamera device, CancellationToken operationWaitCancelToken = default(CancellationToken), ILog log = null)
        {
            // Passed unchanged as the third argument of Find.
            const int taskDelay = 300000;

            DeviceInfo deviceInfo = null;

            try
            {
                deviceInfo = new DeviceFinderOnMacAddress(device.MacAddress, null).Find(operationWaitCancelToken, null, taskDelay);
            }
            catch
            {
                // The error names the MAC in colon-separated form; the exception itself is
                // discarded.
                log?.Error(new FindDeviceException(MACAddress.MacAddressToString(device.MacAddress, ":")));
            }

            return deviceInfo;
        }

        /// <summary>
        /// Both ports come from the node's entry for the given address, cast to ushort; credentials
        /// come from the node itself.
        /// </summary>
        public static ConString CreateConString(DeviceNode deviceNode, string ipAddress) =>
              new ConString
              {
                  ip = ipAddress,
                  port = (ushort)deviceNode[ipAddress].DataPort,
                  HttpPort = (ushort)deviceNode[ipAddress].WebPort,

                  login = deviceNode.Login,
                  password = deviceNode.Password
              };
    }
}
