/*
 * Creates this series' Camera objects for the device factory, with a default Priority of 90. When
 * the caller already states type NSeries, no request is made. Otherwise the admin parameter CGI is
 * queried for product number, full name and firmware version, and ParseResponse collects them.
 * CreateDevice then builds the camera from those values, falls back to the caller's model, or
 * returns null.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera.DeviceFactory;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.NSeries.DeviceFactory {
    public class NSeriesDeviceCreator : BaseDeviceCreator {
        public override int Priority { get; set; } = 90;
        protected override Peldatro.Camera.IAMCamera DoCreateDevice(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false) {
            SysOptions sysOptions = null;
            if (type != CamType.NSeries) {
                var requestString = "&group=General.Brand.ProdNbr&group=General.Brand.ProdFullName&group=Properties.Firmware";
                // The sync path passes a relative CGI path and leaves URL building to HttpSource.
                // The async path below builds the full URI from conString.HttpHost itself.
                CameraResponse response = HttpSource.GetCameraResponse($"/cgi-bin/admin/param?action=list{requestString}", conString, networkTimeouts, cancelToken: token);
                sysOptions = ParseResponse(response);
            }

            return CreateDevice(conString, model, type, sysOptions);
        }

        protected override async Task<Peldatro.Camera.IAMCamera> DoCreateDeviceAsync(ConString conString, CancellationToken token = default, string model = null, CamType type = CamType.Unknown, bool createGeneralizedDevice = false)
        {
            SysOptions sysOptions = null;
            if (type != CamType.NSeries) {
                var requestString = "&group=General.Brand.ProdNbr&group=General.Brand.ProdFullName&group=Properties.Firmware";
                var uri = new System.Uri($"http://{conString.HttpHost}/cgi-bin/admin/param?action=list{requestString}");
                CameraResponse response = await HttpSource.GetResponseAsync(uri, conString, networkTimeouts, cancelToken: token).ConfigureAwait(false);
                sysOptions = ParseResponse(response);
            }

            return CreateDevice(conString, model, type, sysOptions);
        }

        /// <summary>
        /// Model precedence is the device's SysModel, then the caller's model, then "". For
        /// example, if a response holds only a firmware version, SysModel is null and the caller's
        /// model is used. SysName and SysVer may be null when their keys were missing.
        /// </summary>
        private Camera CreateDevice(ConString conString, string model, CamType type, SysOptions sysOptions) {
            if (sysOptions != null) {
                return new Camera(sysOptions.SysModel ?? model ?? string.Empty) {
                    conString = conString,
                    DeviceName = sysOptions.SysName,
                    FirmwareVersion = new Peldatro.Camera.FirmwareVersion(sysOptions.SysVer)
                };
            }

            // Reached when no query was made, or when the response held none of the three keys.
            // Only a caller-declared NSeries type still yields a camera; otherwise the result is
            // null.
            if (type == CamType.NSeries) {
                return new Camera(model ?? string.Empty) {conString = conString};
            }

            return null;
        }

        /// <summary>
        /// SysOptions is created lazily on the first key found, so null means none of the three
        /// keys was present. Values are cast straight to string.
        /// </summary>
        private SysOptions ParseResponse(CameraResponse response) {
            SysOptions sysOptions = null;

            string key = "root.general.brand.prodnbr";
            if (response.BodyLines.ContainsKey(key)) {
                sysOptions = new SysOptions();
                sysOptions.SysModel = (string) response.BodyLines[key];
            }

            key = "root.properties.firmware.version";
            if (response.BodyLines.ContainsKey(key)) {
                if (sysOptions == null) {
                    sysOptions = new SysOptions();
                }

                sysOptions.SysVer = (string) response.BodyLines[key];
            }

            key = "root.general.brand.prodfullname";
            if (response.BodyLines.ContainsKey(key)) {
                if (sysOptions == null) {
                    sysOptions = new SysOptions();
                }

                sysOptions.SysName = (string) response.BodyLines[key];
            }

            return sysOptions;
        }
    }
}
