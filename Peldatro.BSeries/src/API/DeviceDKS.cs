/*
 * Adapts the base camera API to a device that also has a separate controller with its own
 * firmware, reached through an intercom CGI endpoint. System info comes from the base class and is
 * then topped up with the controller firmware version, and the sensor config is returned with
 * EnabledAll forced on. Controller firmware (.fm) and second-part main images (.udx with "part2"
 * in the name) get a longer reboot wait, and .fm uploads go to the intercom upgrade URL unless the
 * caller passes one.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.Camera;
using Peldatro.NetworkDeviceInfo;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.BSeries.API
{
    [Serializable]
    public class DeviceDKS : CameraAPI
    {

        public override IAMSysOptions GetSysConfig()
        {
            //Determining firmware version and general device info
            var result = (BSeriesSystemOptions)base.GetSysConfig();

            //Determining MC version
            string intercomFirmwareVersion = "";
            // A failed intercom query is published to monitoring only and not rethrown, so
            // GetSysConfig still returns the base options.
            try
            {
                var intercom_cgi_request = new IntercomCgiRequest(_conString, NetworkTimeouts);
                intercomFirmwareVersion = intercom_cgi_request.GetMCFirmwareVersion();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CameraParamsReceptionException(_conString, "GetSysConfig",
                    ex, "", DifferentPublishExceptions.PublishVariants.OnlyToMonitoring));
            }
            // An empty answer leaves whatever ControllerFirmwareVersion the base class set.
            if (!string.IsNullOrEmpty(intercomFirmwareVersion))
            {
                result.ControllerFirmwareVersion = intercomFirmwareVersion;
            }
            return result;
        }

        public override PinOptions GetSensorConfig()
        {
            var result = base.GetSensorConfig();
            result.EnabledAll = true;
            return result;
        }

        private static string mcFirmwareFileExt = ".fm";
        private static string mainFirmwareFilesExt = ".udx";


        /// <summary>
        /// Only the reboot wait changes: the old _rebootInterval is saved first and restored in
        /// finally, so it comes back even when the base update throws or is cancelled.
        /// </summary>
        public override void UpdateFirmware(string fullPath, CancellationTokenSource cancelSource = null, bool checkFirmware = true)
        {
            TimeSpan backupRebootInterval = _rebootInterval;
            // The extension checks are case-sensitive, while the name check lowercases first:
            // "fw_Part2.udx" gets the 80 s wait, but "fw_part2.UDX" and "fw_part1.udx" do not.
            if ((Path.GetExtension(fullPath) == mainFirmwareFilesExt && Path.GetFileNameWithoutExtension(fullPath).ToLower().Contains("part2")) ||
                Path.GetExtension(fullPath) == mcFirmwareFileExt)
            {
                _rebootInterval = TimeSpan.FromSeconds(80);
            }
            try
            {
                base.UpdateFirmware(fullPath, cancelSource, checkFirmware);
            }
            finally
            {
                _rebootInterval = backupRebootInterval;
            }
        }

        public override void UploadFile(FileInfo fileInfo,
            CancellationTokenSource cancelSource = null,
            string requestStr = null)
        {
            if (fileInfo.Extension == mcFirmwareFileExt)
            {
                if (string.IsNullOrEmpty(requestStr))
                {
                    requestStr = $"http://{_conString.HttpHost}/cgi-bin/{"intercom_cgi"}?action={"upgrade"}";
                }
                base.UploadFile(fileInfo, cancelSource, requestStr);
            }
            else base.UploadFile(fileInfo, cancelSource, requestStr);
        }

        public override CheckFirmwareStates CheckFirmwareModel(string fullPath)
        {
            return base.CheckFirmwareModel(fullPath);
        }

        /// <summary>
        /// Copies through the protected BSeriesBaseCamera constructor, so the clone is still a
        /// DeviceDKS.
        /// </summary>
        public override object Clone()
        {
            return new DeviceDKS(this);
        }

        #region Constructors
        public DeviceDKS(ConString connectionString)
            : base(connectionString)
        {
        }

        protected DeviceDKS(BSeriesBaseCamera value)
            : base(value)
        {
        }

        public DeviceDKS(DeviceInfo deviceInfo, uint channel)
            : base(deviceInfo, channel)
        {
        }

        public DeviceDKS(ConString connectionString, uint channelNum, DVS_MACHINE_TYPE deviceType, CameraNetworkSettings networkSettings, int deviceID)
            : base(connectionString, channelNum, deviceType, networkSettings, deviceID)
        {
        }
#pragma warning disable CS3009 // Отсутствует CLS-совместимость
        public DeviceDKS(SerializationInfo info, StreamingContext context)
#pragma warning restore CS3009 // Отсутствует CLS-совместимость 
            : base(info, context)
        {
        }
        #endregion
    }
}
