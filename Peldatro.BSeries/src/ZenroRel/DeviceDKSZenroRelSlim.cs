/*
 * A DKS device built on CameraZenroRelSlim. It adds the intercom controller's firmware version to
 * the system config and reports every sensor pin as enabled. It also lengthens the reboot wait for
 * certain firmware files and routes ".fm" uploads to the intercom_cgi upgrade action on the
 * camera's HTTP host.
 */
using Peldatro.BSeries.API;
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using VideoSource;

namespace Peldatro.BSeries.ZenroRel
{
    [Serializable]
    public class DeviceDKSZenroRelSlim : CameraZenroRelSlim
    {
        #region fields
        /// <summary>
        /// ".fm" files are treated as controller firmware, and ".udx" files as main firmware whose
        /// second part needs a longer reboot wait.
        /// </summary>
        private static string mcFirmwareFileExt = ".fm";
        private static string mainFirmwareFilesExt = ".udx";
        #endregion

        #region ctors
        public DeviceDKSZenroRelSlim(ConString connectionString) : base(connectionString) { }

        protected DeviceDKSZenroRelSlim(BSeriesBaseCamera value) : base(value) { }

        public DeviceDKSZenroRelSlim(Peldatro.NetworkDeviceInfo.DeviceInfo deviceInfo, uint channel)
            : base(deviceInfo, channel) { }

        public DeviceDKSZenroRelSlim(ConString connectionString, uint channelNum, SDK.Definitions.DVS_MACHINE_TYPE deviceType,
            CameraNetworkSettings networkSettings, int deviceID)
            : base(connectionString, channelNum, deviceType, networkSettings, deviceID) { }

        public DeviceDKSZenroRelSlim(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region implement IAMCamera
        public override IAMSysOptions GetSysConfig()
        {
            var baseOptions = (BSeriesSystemOptions)base.GetSysConfig();
            string mcFirmwareVer = "";
            // Any failure reading the controller version is published and ignored, so the base
            // config is still returned unchanged.
            try
            {
                var zenroRelIntercomReq = new IntercomCgiRequest(_conString, NetworkTimeouts);
                mcFirmwareVer = zenroRelIntercomReq.GetMCFirmwareVersion();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            if (!string.IsNullOrEmpty(mcFirmwareVer))
                baseOptions.ControllerFirmwareVersion = mcFirmwareVer;
            return baseOptions;
        }

        public override PinOptions GetSensorConfig()
        {
            var options = base.GetSensorConfig();
            // EnabledAll is forced to true whatever the base implementation reported.
            options.EnabledAll = true;
            return options;
        }

        public override void UpdateFirmware(string fullPath, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            // The current interval is saved and restored in finally, so the longer wait applies
            // only to this call, even if the update throws. Extensions are compared
            // case-sensitively, while "part2" is matched on the lowercased name. For example,
            // "main_Part2.udx" gets 80 seconds but "main_part2.UDX" does not.
            var rebootInt = _rebootInterval;
            if (((Path.GetExtension(fullPath) == mainFirmwareFilesExt)
                    && Path.GetFileNameWithoutExtension(fullPath).ToLower().Contains("part2"))
                || (Path.GetExtension(fullPath) == mcFirmwareFileExt))
                _rebootInterval = TimeSpan.FromSeconds(80);
            try
            {
                base.UpdateFirmware(fullPath, cancelSource, checkFirmware);
            }
            finally { _rebootInterval = rebootInt; }
        }

        public override void UploadFile(FileInfo fileInfo, CancellationTokenSource cancelSource = null, string requestStr = null)
        {
            if (fileInfo.Extension == mcFirmwareFileExt)
            {
                // A caller-supplied request string is kept; only an empty one is replaced with the
                // intercom_cgi upgrade request.
                if (string.IsNullOrEmpty(requestStr))
                    requestStr = string.Format("http://{0}/cgi-bin/{1}?action={2}"
                        , _conString.HttpHost, "intercom_cgi", "upgrade");
                base.UploadFile(fileInfo, cancelSource, requestStr);
            }
            else
                base.UploadFile(fileInfo, cancelSource, requestStr);
        }
        #endregion

        #region public methods
        public override CheckFirmwareStates CheckFirmwareModel(string fullPath)
        {
            return base.CheckFirmwareModel(fullPath);
        }

        /// <summary>
        /// Copies through the protected constructor that takes an existing camera.
        /// </summary>
        public override object Clone()
        {
            return new DeviceDKSZenroRelSlim(this);
        }
        #endregion
    }
}
