/*
 * Creates a BDSeries camera object for a connection, asking the device for its host name and
 * firmware version unless the caller already says the type is BDSeries. The sync and async paths
 * differ only in how they issue the request. Both hand the response to ParseResponse and the
 * parsed options to CreateDevice, which decides whether a camera is built at all.
 */
using System;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

using Peldatro.Camera;
using Peldatro.Camera.DeviceFactory;
using Peldatro.WebSourceView;

using VideoSource;

namespace Peldatro.BDSeries.DeviceFactory
{
    public class BDSeriesDeviceCreator : BaseDeviceCreator
    {

        /// <summary>
        /// Defaults to 100 and can be reassigned.
        /// </summary>
        public override int Priority
        {
            get;
            set;
        } = 100;

        protected override IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default(CancellationToken),
                                                            string model = null, CamType type = CamType.Unknown,
                                                            bool createGeneralizedDevice = false)
        {

            SysOptions sysOptions = null;

            // A known BDSeries type skips the network round trip, and CreateDevice then builds a
            // camera from the model argument alone.
            if (type != CamType.BDSeries)
            {

                // Only the path and query are given here, with conString passed alongside. The
                // async path instead builds the full URI from conString.HttpHost.
                var response = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list" +
                                                            "&group=Network.HostName" +
                                                            "&group=Properties.Firmware",
                                                            conString,
                                                            networkTimeouts, cancelToken: token, isByForce: true);

                sysOptions = ParseResponse(response);
            }

            return CreateDevice(conString, model, type, sysOptions);
        }

        protected override async Task<IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default(CancellationToken),
                                                            string model = null, CamType type = CamType.Unknown,
                                                            bool createGeneralizedDevice = false)
        {

            SysOptions sysOptions = null;

            if (type != CamType.BDSeries)
            {
                var response = await HttpSource.GetResponseAsync(
                        new Uri($"http://{conString.HttpHost}/cgi-bin/admin/param.cgi?action=list" +
                            $"&group=Network.HostName" +
                            $"&group=Properties.Firmware"),
                        conString, networkTimeouts, cancelToken: token).ConfigureAwait(false);

                sysOptions = ParseResponse(response);
            }

            return CreateDevice(conString, model, type, sysOptions);
        }

        /// <summary>
        /// Returns a camera when parsing produced options or the type is BDSeries, and null
        /// otherwise, for example for an unknown type whose response lacks both keys. The model
        /// falls back from SysModel to the model argument and then to an empty string.
        /// </summary>
        private IAMCamera CreateDevice(ConString conString, string model, CamType type, SysOptions sysOptions)
        {
            if (sysOptions != null)              
            {
                return new BDSeries.Camera(sysOptions.SysModel ?? model ?? string.Empty)
                {
                    conString = conString,
                    DeviceName = sysOptions.SysName,
                    FirmwareVersion = new BDFirmwareVersion(sysOptions.SysVer)
                };
            }
            else if (type == CamType.BDSeries)
            {
                return new BDSeries.Camera(model ?? string.Empty)
                {
                    conString = conString,
                };
            }

            return null;
        }

        /// <summary>
        /// Returns null unless the body holds the firmware version key or the host name key. Either
        /// key alone creates the options object, and the other field keeps its default. Values are
        /// cast to string, so a non-string entry throws.
        /// </summary>
        private SysOptions ParseResponse(CameraResponse response)
        {
            SysOptions sysOptions = null;

            string key = "root.properties.firmware.version";
            
            if (response.BodyLines.ContainsKey(key))
            {
                sysOptions = new SysOptions() { SysVer = (string)response.BodyLines[key] };
            }

            key = "root.network.hostname";
            if (response.BodyLines.ContainsKey(key))
            {
                if (sysOptions == null) 
                    sysOptions = new SysOptions();
                
                sysOptions.SysName = (string)response.BodyLines[key];
            }

            return sysOptions;
        }
    }
}
