namespace ElbeTo {
    using System;

    /// <summary>Строковые ресурсы (Messages.resx).</summary>
    internal class Messages {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Messages() {
        }

        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null))
                    resourceMan = new global::System.Resources.ResourceManager("ElbeTo.Messages", typeof(Messages).Assembly);
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AskFirmwareFileRemoveContinue {
            get { return ResourceManager.GetString("AskFirmwareFileRemoveContinue", resourceCulture); }
        }

        internal static string ChooseSearchSubnet {
            get { return ResourceManager.GetString("ChooseSearchSubnet", resourceCulture); }
        }

        internal static string ErrorLog {
            get { return ResourceManager.GetString("ErrorLog", resourceCulture); }
        }

        internal static string EventLog {
            get { return ResourceManager.GetString("EventLog", resourceCulture); }
        }

        internal static string Exit {
            get { return ResourceManager.GetString("Exit", resourceCulture); }
        }

        internal static string FirmwareFileRemove {
            get { return ResourceManager.GetString("FirmwareFileRemove", resourceCulture); }
        }

        internal static string FirmwareUpdating {
            get { return ResourceManager.GetString("FirmwareUpdating", resourceCulture); }
        }

        internal static string InterfaceLanguageChanging {
            get { return ResourceManager.GetString("InterfaceLanguageChanging", resourceCulture); }
        }

        internal static string MainWindow {
            get { return ResourceManager.GetString("MainWindow", resourceCulture); }
        }

        internal static string Msg_DeviceConnection {
            get { return ResourceManager.GetString("Msg_DeviceConnection", resourceCulture); }
        }

        internal static string Msg_DeviceRebootFailure {
            get { return ResourceManager.GetString("Msg_DeviceRebootFailure", resourceCulture); }
        }

        internal static string Msg_DeviceRebooting {
            get { return ResourceManager.GetString("Msg_DeviceRebooting", resourceCulture); }
        }

        internal static string Msg_DeviceSearch {
            get { return ResourceManager.GetString("Msg_DeviceSearch", resourceCulture); }
        }

        internal static string Msg_FirmwareUpdatingNotImplemented {
            get { return ResourceManager.GetString("Msg_FirmwareUpdatingNotImplemented", resourceCulture); }
        }

        internal static string Msg_FirmwareUpgradeFailure {
            get { return ResourceManager.GetString("Msg_FirmwareUpgradeFailure", resourceCulture); }
        }

        internal static string Msg_FirmwareUpgradeSuccess {
            get { return ResourceManager.GetString("Msg_FirmwareUpgradeSuccess", resourceCulture); }
        }

        internal static string Msg_LanguageChange {
            get { return ResourceManager.GetString("Msg_LanguageChange", resourceCulture); }
        }

        internal static string Msg_NetworkSettingsCheck {
            get { return ResourceManager.GetString("Msg_NetworkSettingsCheck", resourceCulture); }
        }

        internal static string Msg_NetworkSettingsSet {
            get { return ResourceManager.GetString("Msg_NetworkSettingsSet", resourceCulture); }
        }

        internal static string Msg_OperationFailure {
            get { return ResourceManager.GetString("Msg_OperationFailure", resourceCulture); }
        }

        internal static string Msg_OperationSuccess {
            get { return ResourceManager.GetString("Msg_OperationSuccess", resourceCulture); }
        }

        internal static string Msg_SetDefaultSettings {
            get { return ResourceManager.GetString("Msg_SetDefaultSettings", resourceCulture); }
        }

        internal static string Msg_UpdateFirnwareFormCloseBan {
            get { return ResourceManager.GetString("Msg_UpdateFirnwareFormCloseBan", resourceCulture); }
        }

        internal static string NotAwailableAfterOperation {
            get { return ResourceManager.GetString("NotAwailableAfterOperation", resourceCulture); }
        }

        internal static string OpenIE {
            get { return ResourceManager.GetString("OpenIE", resourceCulture); }
        }

        internal static string OperationInterruption {
            get { return ResourceManager.GetString("OperationInterruption", resourceCulture); }
        }

        internal static string OperationInterruptionConfirm {
            get { return ResourceManager.GetString("OperationInterruptionConfirm", resourceCulture); }
        }

        internal static string Parameters {
            get { return ResourceManager.GetString("Parameters", resourceCulture); }
        }

        internal static string ShortKeyAlreadyAssigned {
            get { return ResourceManager.GetString("ShortKeyAlreadyAssigned", resourceCulture); }
        }

        internal static string Warning {
            get { return ResourceManager.GetString("Warning", resourceCulture); }
        }

        internal static string WorkingInOne {
            get { return ResourceManager.GetString("WorkingInOne", resourceCulture); }
        }

        internal static string Reboot {
            get { return ResourceManager.GetString("Reboot", resourceCulture); }
        }

        internal static string SetDefaultSettings {
            get { return ResourceManager.GetString("SetDefaultSettings", resourceCulture); }
        }

        internal static string FirmwareUpgrade {
            get { return ResourceManager.GetString("FirmwareUpgrade", resourceCulture); }
        }

        internal static string NetworkSettings {
            get { return ResourceManager.GetString("NetworkSettings", resourceCulture); }
        }

        internal static string DevicesFound {
            get { return ResourceManager.GetString("DevicesFound", resourceCulture); }
        }

        internal static string File {
            get { return ResourceManager.GetString("File", resourceCulture); }
        }

        internal static string Device {
            get { return ResourceManager.GetString("Device", resourceCulture); }
        }

        internal static string Journals {
            get { return ResourceManager.GetString("Journals", resourceCulture); }
        }

        internal static string OperationConfirm {
            get { return ResourceManager.GetString("OperationConfirm", resourceCulture); }
        }

        internal static string Show {
            get { return ResourceManager.GetString("Show", resourceCulture); }
        }

        internal static string ColModel {
            get { return ResourceManager.GetString("ColModel", resourceCulture); }
        }

        internal static string ColName {
            get { return ResourceManager.GetString("ColName", resourceCulture); }
        }

        internal static string ColFirmware {
            get { return ResourceManager.GetString("ColFirmware", resourceCulture); }
        }

        internal static string ColIP {
            get { return ResourceManager.GetString("ColIP", resourceCulture); }
        }

        internal static string ColMac {
            get { return ResourceManager.GetString("ColMac", resourceCulture); }
        }

        internal static string ColPort {
            get { return ResourceManager.GetString("ColPort", resourceCulture); }
        }

        internal static string ColSeries {
            get { return ResourceManager.GetString("ColSeries", resourceCulture); }
        }
    }
}
