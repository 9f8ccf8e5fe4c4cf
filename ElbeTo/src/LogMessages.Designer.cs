namespace ElbeTo {
    using System;

    /// <summary>Строковые ресурсы (LogMessages.resx).</summary>
    internal class LogMessages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal LogMessages() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("ElbeTo.LogMessages", typeof(LogMessages).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Log_DeviceFound {
            get { return ResourceManager.GetString("Log_DeviceFound", resourceCulture); }
        }

        internal static string Log_DeviceIsAvailable {
            get { return ResourceManager.GetString("Log_DeviceIsAvailable", resourceCulture); }
        }

        internal static string Log_DeviceIsNotAvailable {
            get { return ResourceManager.GetString("Log_DeviceIsNotAvailable", resourceCulture); }
        }

        internal static string Log_DeviceNetworkSettingsRestoringSuccess {
            get { return ResourceManager.GetString("Log_DeviceNetworkSettingsRestoringSuccess", resourceCulture); }
        }

        internal static string Log_DeviceReboot {
            get { return ResourceManager.GetString("Log_DeviceReboot", resourceCulture); }
        }

        internal static string Log_DeviceReconnect {
            get { return ResourceManager.GetString("Log_DeviceReconnect", resourceCulture); }
        }

        internal static string Log_DeviceStatusChanged {
            get { return ResourceManager.GetString("Log_DeviceStatusChanged", resourceCulture); }
        }

        internal static string Log_FirmwareFileUploadSuccess {
            get { return ResourceManager.GetString("Log_FirmwareFileUploadSuccess", resourceCulture); }
        }

        internal static string Log_FirmwareFilesUploadBegin {
            get { return ResourceManager.GetString("Log_FirmwareFilesUploadBegin", resourceCulture); }
        }

        internal static string Log_FirmwareFilesUploadEnd {
            get { return ResourceManager.GetString("Log_FirmwareFilesUploadEnd", resourceCulture); }
        }

        internal static string Log_FirmwareUpgradeBegin {
            get { return ResourceManager.GetString("Log_FirmwareUpgradeBegin", resourceCulture); }
        }

        internal static string Log_FirmwareUpgradeSuccess {
            get { return ResourceManager.GetString("Log_FirmwareUpgradeSuccess", resourceCulture); }
        }

        internal static string Log_SetDeviceDefaultSettings {
            get { return ResourceManager.GetString("Log_SetDeviceDefaultSettings", resourceCulture); }
        }
    }
}
