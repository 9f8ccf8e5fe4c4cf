namespace Peldatro.Camera {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Camera.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string AddCameraErrorMessage {
            get {
                return ResourceManager.GetString("AddCameraErrorMessage", resourceCulture);
            }
        }
        
        public static string Alarm {
            get {
                return ResourceManager.GetString("Alarm", resourceCulture);
            }
        }
        
        public static string AttentionCaption {
            get {
                return ResourceManager.GetString("AttentionCaption", resourceCulture);
            }
        }
        
        public static string Bad {
            get {
                return ResourceManager.GetString("Bad", resourceCulture);
            }
        }
        
        public static string Barrier {
            get {
                return ResourceManager.GetString("Barrier", resourceCulture);
            }
        }
        
        public static string Best {
            get {
                return ResourceManager.GetString("Best", resourceCulture);
            }
        }
        
        public static string CameraIsConnecting {
            get {
                return ResourceManager.GetString("CameraIsConnecting", resourceCulture);
            }
        }
        
        public static string ChangeProfile {
            get {
                return ResourceManager.GetString("ChangeProfile", resourceCulture);
            }
        }
        
        public static string CharactersLimitExceeded {
            get {
                return ResourceManager.GetString("CharactersLimitExceeded", resourceCulture);
            }
        }
        
        public static string DetectorPort {
            get {
                return ResourceManager.GetString("DetectorPort", resourceCulture);
            }
        }
        
        public static string DeviceIsConnecting {
            get {
                return ResourceManager.GetString("DeviceIsConnecting", resourceCulture);
            }
        }
        
        public static string DevicePasswordRequirements {
            get {
                return ResourceManager.GetString("DevicePasswordRequirements", resourceCulture);
            }
        }
        
        public static string DeviceSavingSettings {
            get {
                return ResourceManager.GetString("DeviceSavingSettings", resourceCulture);
            }
        }
        
        public static string DisableKeepDoorsOpenQuestion {
            get {
                return ResourceManager.GetString("DisableKeepDoorsOpenQuestion", resourceCulture);
            }
        }
        
        public static string DoorsSettingsPathMultiuser {
            get {
                return ResourceManager.GetString("DoorsSettingsPathMultiuser", resourceCulture);
            }
        }
        
        public static string DoorsSettingsPathSingleuser {
            get {
                return ResourceManager.GetString("DoorsSettingsPathSingleuser", resourceCulture);
            }
        }
        
        public static string ErrorIPAssign {
            get {
                return ResourceManager.GetString("ErrorIPAssign", resourceCulture);
            }
        }
        
        public static string ErrorTitle {
            get {
                return ResourceManager.GetString("ErrorTitle", resourceCulture);
            }
        }
        
        public static string FailedToCloseOutputContact {
            get {
                return ResourceManager.GetString("FailedToCloseOutputContact", resourceCulture);
            }
        }
        
        public static string FailedToOpenOutputContact {
            get {
                return ResourceManager.GetString("FailedToOpenOutputContact", resourceCulture);
            }
        }
        
        public static string ForbiddenSymbolMessage {
            get {
                return ResourceManager.GetString("ForbiddenSymbolMessage", resourceCulture);
            }
        }
        
        public static string ForbiddenSymbolsRemovedMessage {
            get {
                return ResourceManager.GetString("ForbiddenSymbolsRemovedMessage", resourceCulture);
            }
        }
        
        public static string Gate {
            get {
                return ResourceManager.GetString("Gate", resourceCulture);
            }
        }
        
        public static string Good {
            get {
                return ResourceManager.GetString("Good", resourceCulture);
            }
        }

        public static string ImpossibleDisableAllProfiles {
            get {
                return ResourceManager.GetString("ImpossibleDisableAllProfiles", resourceCulture);
            }
        }
        
        public static string IncorrectChar {
            get {
                return ResourceManager.GetString("IncorrectChar", resourceCulture);
            }
        }
        
        public static string IncorrectChar2 {
            get {
                return ResourceManager.GetString("IncorrectChar2", resourceCulture);
            }
        }
        
        public static string InputError {
            get {
                return ResourceManager.GetString("InputError", resourceCulture);
            }
        }
        
        public static string InvalidIP {
            get {
                return ResourceManager.GetString("InvalidIP", resourceCulture);
            }
        }
        
        public static string IPOccupied {
            get {
                return ResourceManager.GetString("IPOccupied", resourceCulture);
            }
        }
        
        public static string Key {
            get {
                return ResourceManager.GetString("Key", resourceCulture);
            }
        }
        
        public static string Lamp {
            get {
                return ResourceManager.GetString("Lamp", resourceCulture);
            }
        }
        
        public static string MaxProfileCount {
            get {
                return ResourceManager.GetString("MaxProfileCount", resourceCulture);
            }
        }
        
        public static string NeedMaxResolution {
            get {
                return ResourceManager.GetString("NeedMaxResolution", resourceCulture);
            }
        }
        
        public static string NeedPreviousProfile {
            get {
                return ResourceManager.GetString("NeedPreviousProfile", resourceCulture);
            }
        }
        
        public static string NetworkSettingsToolTipHeader {
            get {
                return ResourceManager.GetString("NetworkSettingsToolTipHeader", resourceCulture);
            }
        }
        
        public static string NetworkToolTipActiveVPN {
            get {
                return ResourceManager.GetString("NetworkToolTipActiveVPN", resourceCulture);
            }
        }
        
        public static string NetworkToolTipDDNS {
            get {
                return ResourceManager.GetString("NetworkToolTipDDNS", resourceCulture);
            }
        }
        
        public static string NetworkToolTipDHCP {
            get {
                return ResourceManager.GetString("NetworkToolTipDHCP", resourceCulture);
            }
        }
        
        public static string NetworkToolTipForwarding {
            get {
                return ResourceManager.GetString("NetworkToolTipForwarding", resourceCulture);
            }
        }
        
        public static string NetworkToolTipMobile {
            get {
                return ResourceManager.GetString("NetworkToolTipMobile", resourceCulture);
            }
        }
        
        public static string Normal {
            get {
                return ResourceManager.GetString("Normal", resourceCulture);
            }
        }
        
        public static string NotEnoughtAddresses {
            get {
                return ResourceManager.GetString("NotEnoughtAddresses", resourceCulture);
            }
        }
        
        public static string NotSoGood {
            get {
                return ResourceManager.GetString("NotSoGood", resourceCulture);
            }
        }
        
        public static string NotSupport {
            get {
                return ResourceManager.GetString("NotSupport", resourceCulture);
            }
        }
        
        public static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        public static string OnParameter {
            get {
                return ResourceManager.GetString("OnParameter", resourceCulture);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        public static string PasswordIsInsufficient {
            get {
                return ResourceManager.GetString("PasswordIsInsufficient", resourceCulture);
            }
        }
        
        public static string PasswordsAreNotEqual {
            get {
                return ResourceManager.GetString("PasswordsAreNotEqual", resourceCulture);
            }
        }
        
        public static string PreviousProfileActivationQuestion {
            get {
                return ResourceManager.GetString("PreviousProfileActivationQuestion", resourceCulture);
            }
        }
        
        public static string ProfileKey {
            get {
                return ResourceManager.GetString("ProfileKey", resourceCulture);
            }
        }
        
        public static string ProfileName {
            get {
                return ResourceManager.GetString("ProfileName", resourceCulture);
            }
        }
        
        public static string QuestionTitle {
            get {
                return ResourceManager.GetString("QuestionTitle", resourceCulture);
            }
        }
        
        public static string Refl_NC {
            get {
                return ResourceManager.GetString("Refl_NC", resourceCulture);
            }
        }
        
        public static string Refl_NO {
            get {
                return ResourceManager.GetString("Refl_NO", resourceCulture);
            }
        }
        
        public static string RequestConfirmCloseOutputContact {
            get {
                return ResourceManager.GetString("RequestConfirmCloseOutputContact", resourceCulture);
            }
        }
        
        public static string RequestConfirmOpenOutputContact {
            get {
                return ResourceManager.GetString("RequestConfirmOpenOutputContact", resourceCulture);
            }
        }
        
        public static string Resolution {
            get {
                return ResourceManager.GetString("Resolution", resourceCulture);
            }
        }
        
        public static string SavingDetectionSettings {
            get {
                return ResourceManager.GetString("SavingDetectionSettings", resourceCulture);
            }
        }
        
        public static string TalkModeInitError {
            get {
                return ResourceManager.GetString("TalkModeInitError", resourceCulture);
            }
        }
        
        public static string TalkModeIsBusy {
            get {
                return ResourceManager.GetString("TalkModeIsBusy", resourceCulture);
            }
        }
        
        public static string TalkModeIsNotSupported {
            get {
                return ResourceManager.GetString("TalkModeIsNotSupported", resourceCulture);
            }
        }
        
        public static string ToOpenDoorEnableSetting {
            get {
                return ResourceManager.GetString("ToOpenDoorEnableSetting", resourceCulture);
            }
        }
        
        public static string TurnOn {
            get {
                return ResourceManager.GetString("TurnOn", resourceCulture);
            }
        }
        
        public static string Undefined {
            get {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }
        
        public static string VideoFormat {
            get {
                return ResourceManager.GetString("VideoFormat", resourceCulture);
            }
        }
        
        public static string Waiting {
            get {
                return ResourceManager.GetString("Waiting", resourceCulture);
            }
        }
        
        public static string WaitPlsCompleteOperation {
            get {
                return ResourceManager.GetString("WaitPlsCompleteOperation", resourceCulture);
            }
        }
        
        public static string WarningTitle {
            get {
                return ResourceManager.GetString("WarningTitle", resourceCulture);
            }
        }
        
        public static string WasherWarring {
            get {
                return ResourceManager.GetString("WasherWarring", resourceCulture);
            }
        }
    }
}
