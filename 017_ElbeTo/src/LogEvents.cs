/*
 * Defines log event types for the outcomes of a camera firmware upgrade, settings reset and
 * reboot. Each constructor passes the base Event a message from the EventLogMessages resources, an
 * event category and an empty string. It then attaches a CamInfoForEvent built from the camera's
 * connection IP, a copy of its MAC bytes, its device name and its channel.
 */
using Peldatro.ApplicationLog;
using Peldatro.Camera;
using Peldatro.CamSearch;

namespace ElbeTo {
    class LogEvents {
        public class DeviceFirmwareUpgradeStartSuccessful : Event{
            /// <summary>
            /// Only the upgrade-start message is formatted with the current firmware version as
            /// well as the file path; the finish messages take the path alone.
            /// </summary>
            public DeviceFirmwareUpgradeStartSuccessful( IAMCamera device, string fwFilePath) :
                base(string.Format( EventLogMessages.DeviceFirmwareUpgradeStartSuccessful_Message, device.FirmwareVersion, fwFilePath ), EventType.DeviceFirmwareUpgrade, "") {
                // The MAC array is cloned so the event keeps its own copy of the bytes,
                // independent of the camera object.
                this.Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        /// <summary>
        /// Upgrade success and failure differ only in the resource message; both use the
        /// DeviceFirmwareUpgrade category.
        /// </summary>
        public class DeviceFirmwareUpgradeFinishSuccessful : Event
        {
            public DeviceFirmwareUpgradeFinishSuccessful(IAMCamera device, string fwFilePath) :
                base(string.Format(EventLogMessages.DeviceFirmwareUpgradeFinishSuccessful_Message, fwFilePath), EventType.DeviceFirmwareUpgrade, "")
            {
                this.Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        public class DeviceFirmwareUpgradeFinishFailure : Event
        {
            public DeviceFirmwareUpgradeFinishFailure(IAMCamera device, string fwFilePath) :
                base(string.Format(EventLogMessages.DeviceFirmwareUpgradeFinishFailure_Message, fwFilePath), EventType.DeviceFirmwareUpgrade, "")
            {
                this.Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        /// <summary>
        /// Reset events are logged as SettingOperation and reboot events as DisconnectOperation;
        /// none of these messages takes format arguments.
        /// </summary>
        public class DeviceResetSettingsSuccessful : Event {
            public DeviceResetSettingsSuccessful( IAMCamera device ) :
                base( EventLogMessages.DeviceResetSettingsSuccessful_Message, EventType.SettingOperation, "" ) {
                this.Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }
        
        public class DeviceResetSettingsFailure : Event {
            public DeviceResetSettingsFailure( IAMCamera device ) :
                base( EventLogMessages.DeviceResetSettingsFailure_Message, EventType.SettingOperation, "" ) {
                this.Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        public class DeviceRebootSuccessful : Event{
            public DeviceRebootSuccessful(IAMCamera device) :
                base(EventLogMessages.DeviceRebootSuccessful_Message, EventType.DisconnectOperation, "") {
                this.Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }

        public class DeviceRebootFailure : Event{
            public DeviceRebootFailure(IAMCamera device) :
                base(EventLogMessages.DeviceRebootFailure_Message, EventType.DisconnectOperation, "") {
                this.Param = new CamInfoForEvent(device.conString.ip, (byte[])device.MacAddress.Clone(), device.DeviceName, device.conString.channel);
            }
        }
    }
}
