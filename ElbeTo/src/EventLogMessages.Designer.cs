namespace ElbeTo {
    using System;

    /// <summary>Строковые ресурсы (EventLogMessages.resx).</summary>
    internal class EventLogMessages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal EventLogMessages() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("ElbeTo.EventLogMessages", typeof(EventLogMessages).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string DeviceFirmwareUpgradeFinishFailure_Message {
            get { return ResourceManager.GetString("DeviceFirmwareUpgradeFinishFailure_Message", resourceCulture); }
        }

        internal static string DeviceFirmwareUpgradeFinishSuccessful_Message {
            get { return ResourceManager.GetString("DeviceFirmwareUpgradeFinishSuccessful_Message", resourceCulture); }
        }

        internal static string DeviceFirmwareUpgradeStartSuccessful_Message {
            get { return ResourceManager.GetString("DeviceFirmwareUpgradeStartSuccessful_Message", resourceCulture); }
        }

        internal static string DeviceRebootFailure_Message {
            get { return ResourceManager.GetString("DeviceRebootFailure_Message", resourceCulture); }
        }

        internal static string DeviceRebootSuccessful_Message {
            get { return ResourceManager.GetString("DeviceRebootSuccessful_Message", resourceCulture); }
        }

        internal static string DeviceResetSettingsFailure_Message {
            get { return ResourceManager.GetString("DeviceResetSettingsFailure_Message", resourceCulture); }
        }

        internal static string DeviceResetSettingsSuccessful_Message {
            get { return ResourceManager.GetString("DeviceResetSettingsSuccessful_Message", resourceCulture); }
        }
    }
}
