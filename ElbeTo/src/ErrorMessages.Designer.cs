namespace ElbeTo {
    using System;

    /// <summary>Строковые ресурсы (ErrorMessages.resx).</summary>
    internal class ErrorMessages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ErrorMessages() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("ElbeTo.ErrorMessages", typeof(ErrorMessages).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string OpenDeviceWebException {
            get { return ResourceManager.GetString("OpenDeviceWebException", resourceCulture); }
        }

        internal static string DeviceNetworkSettingsRestoringException {
            get { return ResourceManager.GetString("DeviceNetworkSettingsRestoringException", resourceCulture); }
        }

        internal static string UpgradeDeviceCreateException {
            get { return ResourceManager.GetString("UpgradeDeviceCreateException", resourceCulture); }
        }
    }
}
