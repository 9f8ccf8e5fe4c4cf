/*
 * Builds a DeviceTFR after checking the credentials with a login request. For any requested type
 * other than BSeries it also reads the system config and fills in name, ID, model and firmware
 * version from it. For BSeries it skips that read and uses only the caller's model. If the config
 * read yields null for a non-BSeries request, no device is created and null is returned.
 */
using Peldatro.BSeries.TFR;
using Peldatro.BSeries.TFR.Requests;
using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using System;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

namespace Peldatro.BSeries.DeviceFactory
{
    public class TFRSeriesDeviceCreator : BaseDeviceCreator
    {
        public override int Priority { get; set; } = 50;

        protected override IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default,
            string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            SysOptions sysOptions = null;
            // The login check runs first for every requested type, before any config is read.
            new LoginTFRRequest(conString, networkTimeouts).CheckLogin(token);
            if (type != CamType.BSeries)
                sysOptions = (SysOptions)new SysParamTFRRequest(conString, networkTimeouts).GetSysConfig(token);
            return CreateDevice(conString, model, type, sysOptions);
        }

        protected override async Task<IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default,
            string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            SysOptions sysOptions = null;
            await new LoginTFRRequest(conString, networkTimeouts)
                .CheckLoginAsync(token).ConfigureAwait(false);
            if (type != CamType.BSeries)
            {
                var options = await new SysParamTFRRequest(conString, networkTimeouts)
                    .GetSysConfigAsync(token).ConfigureAwait(false);
                sysOptions = (SysOptions)options;
            }
            return CreateDevice(conString, model, type, sysOptions);
        }

        private DeviceTFR CreateDevice(ConString conString, string model, CamType type, SysOptions sysOptions)
        {
            if (sysOptions != null)
            {
                return new DeviceTFR(conString)
                {
                    DeviceName = sysOptions.SysName,
                    CamID = sysOptions.SysID,
                    CamModel = sysOptions.SysModel ?? model ?? string.Empty,
                    FirmwareVersion = new TFRFirmwareVersion(sysOptions.SysVer)
                };
            }
            if (type == CamType.BSeries)
                return new DeviceTFR(conString) { CamModel = model ?? string.Empty };
            else return null;
        }
    }
}
