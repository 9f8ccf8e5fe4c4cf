/*
 * Builds a BS-series camera object for a connection and identifies the device over the network
 * unless the caller already gives the type. The blocking and asynchronous entry points both fetch
 * system info only when the type is not CamType.BSSeries. They then share one helper that builds
 * the camera from whatever was learned.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.BSSeries.CgiRequests;
using Peldatro.Core;
using VideoSource;

namespace Peldatro.BSSeries.DeviceFactory
{
   public class BSSeriesDeviceCreator : Peldatro.Camera.DeviceFactory.BaseDeviceCreator
   {
      public override int Priority { get; set; } = 70;

      protected override Peldatro.Camera.IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
      {
         SysOptions sysOptions = null;
         // A known BS-series type skips the network query and yields a camera with no device name
         // or firmware version filled in.
         if (type != CamType.BSSeries)
         {
            var request = new SysteminfoCgiRequest(conString, networkTimeouts);
            sysOptions = request.GetSysOptions(token);
         }

         return CreateDevice(conString, model, type, sysOptions);
      }

      protected override async Task<Peldatro.Camera.IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
      {
         SysOptions sysOptions = null;
         if (type != CamType.BSSeries)
         {
            var request = new SysteminfoCgiRequest(conString, networkTimeouts);
            sysOptions = await request.GetSysOptionsAsync(token).ConfigureAwait(false);
         }
         
         return CreateDevice(conString, model, type, sysOptions);
      }

      private Camera CreateDevice(ConString conString, string model, CamType type, SysOptions sysOptions)
      {
         // The model comes from the device first, then the caller's model, then an empty string.
         if (sysOptions != null)
            return new Camera(sysOptions.SysModel ?? model ?? string.Empty)
            {
               conString = conString,
               DeviceName = sysOptions.SysName,
               FirmwareVersion = new Peldatro.Camera.FirmwareVersion(sysOptions.SysVer)
            };

         if (type == CamType.BSSeries)
            return new Camera(model ?? string.Empty)
            {
               conString = conString
            };

         // Null results when there is neither system info nor a BS-series type to build from.
         return null;
      }
   }
}
