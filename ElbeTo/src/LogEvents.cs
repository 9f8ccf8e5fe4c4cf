/*
 * Defines event-log records for device firmware upgrades, settings resets and reboots, each as a
 * nested Event subclass. Every constructor passes the Event base a message from EventLogMessages,
 * an EventType and an empty third argument. It then attaches a CamInfoForEvent built from the
 * camera's IP, a copy of its MAC, its name and its channel. Paired success and failure events
 * share one EventType and differ only in message text.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;

namespace ElbeTo
{
    /// <summary>
    /// The outer class only groups the event types; the nested classes are used as LogEvents.Name
    /// and need no LogEvents instance.
    /// </summary>
    internal class LogEvents
    {
        public LogEvents()
        {
        }
        // блок описания EventLog событий, связанных с прошивкой устройства
        #region Device_Firmware_Upgrade
        /// <summary>
        /// Произошла попытка запуска обновления ПО.
        /// Начат процесс обновления ПО устройства.
        /// </summary>
        public class DeviceFirmwareUpgradeStartSuccessful : Event
        {
            /// <summary>
            /// The start message formats two values: the firmware version the device reports at the
            /// moment this event is constructed, and the firmware file path.
            /// </summary>
            public DeviceFirmwareUpgradeStartSuccessful(IAMCamera device, string fwFilePath) :
                base(
                        string.Format(EventLogMessages.DeviceFirmwareUpgradeStartSuccessful_Message, device.FirmwareVersion,
                                      fwFilePath), EventType.CamFirmwareUpdateStart, "")
            {
                // The MAC array is cloned so that later changes to the camera's array do not alter
                // the logged record; device and its MacAddress must be non-null, or this line
                // throws NullReferenceException.
                Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

         public class DeviceFirmwareUpgradeFinishSuccessful : Event
        {
            /// <summary>
            /// Unlike the start event, the finish message formats only the firmware file path, not
            /// the version.
            /// </summary>
            public DeviceFirmwareUpgradeFinishSuccessful(IAMCamera device, string fwFilePath) :
                base(
                        string.Format(EventLogMessages.DeviceFirmwareUpgradeFinishSuccessful_Message, fwFilePath), EventType.CamFirmwareUpdateFinish, "")
             {
                 Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
             }
        }

         public class DeviceFirmwareUpgradeFinishFailure : Event
        {
            /// <summary>
            /// Shares EventType.CamFirmwareUpdateFinish with the successful variant, so only the
            /// message text tells success from failure.
            /// </summary>
            public DeviceFirmwareUpgradeFinishFailure(IAMCamera device, string fwFilePath) :
                base(
                        string.Format(EventLogMessages.DeviceFirmwareUpgradeFinishFailure_Message, fwFilePath), EventType.CamFirmwareUpdateFinish, "")
            {
                Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        #endregion

        // блок описания EventLog событий, связанных со сбросом настроек устройства
        #region Device_Reset_Settings
        public class DeviceResetSettingsSuccessful : Event
        {
            /// <summary>
            /// Reset and reboot messages take no format arguments and are passed to the base
            /// unchanged.
            /// </summary>
            public DeviceResetSettingsSuccessful(IAMCamera device) :
                base(
                        EventLogMessages.DeviceResetSettingsSuccessful_Message, EventType.CamResetSettings, "")
            {
                Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        public class DeviceResetSettingsFailure : Event
        {
            public DeviceResetSettingsFailure(IAMCamera device) :
                base(
                        EventLogMessages.DeviceResetSettingsFailure_Message, EventType.CamResetSettings, "")
            {
                Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }
        #endregion

        // блок описания EventLog событий, связанных с перезагрузкой устройства
        #region Device_Reboot
        public class DeviceRebootSuccessful : Event
        {
            /// <summary>
            /// Reboot events follow the same pattern under EventType.CamReboot, with the same Param
            /// assignment as every other event here.
            /// </summary>
            public DeviceRebootSuccessful(IAMCamera device) :
                base(
                        EventLogMessages.DeviceRebootSuccessful_Message, EventType.CamReboot, "")
            {
                Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        public class DeviceRebootFailure : Event
        {
            public DeviceRebootFailure(IAMCamera device) :
                base(
                        EventLogMessages.DeviceRebootFailure_Message, EventType.CamReboot, "")
            {
                Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }
        #endregion
    }
}
