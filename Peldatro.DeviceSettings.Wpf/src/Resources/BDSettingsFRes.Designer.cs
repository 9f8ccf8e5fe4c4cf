namespace Peldatro.DeviceSettings.Wpf.Resources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class BDSettingsFRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal BDSettingsFRes() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.DeviceSettings.Wpf.Resources.BDSettingsFRes", typeof(BDSettingsFRes).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio.
        /// </summary>
        public static string audioSettings {
            get {
                return ResourceManager.GetString("audioSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bitrate:.
        /// </summary>
        public static string audioSettingsBitrate {
            get {
                return ResourceManager.GetString("audioSettingsBitrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Enabled.
        /// </summary>
        public static string audioSettingsEnabled {
            get {
                return ResourceManager.GetString("audioSettingsEnabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Gain:.
        /// </summary>
        public static string audioSettingsInputGain {
            get {
                return ResourceManager.GetString("audioSettingsInputGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Codec:.
        /// </summary>
        public static string audioSettingsMode {
            get {
                return ResourceManager.GetString("audioSettingsMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio Output Volume:.
        /// </summary>
        public static string audioSettingsOutputGain {
            get {
                return ResourceManager.GetString("audioSettingsOutputGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sample Rate:.
        /// </summary>
        public static string audioSettingsSampleRate {
            get {
                return ResourceManager.GetString("audioSettingsSampleRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Audio Settings.
        /// </summary>
        public static string audioSettingsTitle {
            get {
                return ResourceManager.GetString("audioSettingsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Cancel.
        /// </summary>
        public static string btnCancel {
            get {
                return ResourceManager.GetString("btnCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Default.
        /// </summary>
        public static string btnDefault {
            get {
                return ResourceManager.GetString("btnDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        public static string btnOk {
            get {
                return ResourceManager.GetString("btnOk", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Video Codec:.
        /// </summary>
        public static string codec {
            get {
                return ResourceManager.GetString("codec", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device Settings.
        /// </summary>
        public static string formCaption {
            get {
                return ResourceManager.GetString("formCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Full.
        /// </summary>
        public static string imageScaleFull {
            get {
                return ResourceManager.GetString("imageScaleFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Optimal.
        /// </summary>
        public static string imageScaleOpt {
            get {
                return ResourceManager.GetString("imageScaleOpt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на With Crop.
        /// </summary>
        public static string imageScaleWithCrop {
            get {
                return ResourceManager.GetString("imageScaleWithCrop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Network.
        /// </summary>
        public static string netSettings {
            get {
                return ResourceManager.GetString("netSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Network type (in fact):.
        /// </summary>
        public static string netSettingsProtocol {
            get {
                return ResourceManager.GetString("netSettingsProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Other.
        /// </summary>
        public static string other {
            get {
                return ResourceManager.GetString("other", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mode:.
        /// </summary>
        public static string other2DNR {
            get {
                return ResourceManager.GetString("other2DNR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mode:.
        /// </summary>
        public static string other3DNR {
            get {
                return ResourceManager.GetString("other3DNR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на BLC Mode:.
        /// </summary>
        public static string otherBLC {
            get {
                return ResourceManager.GetString("otherBLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IR Cut Filter Mode:.
        /// </summary>
        public static string otherICR {
            get {
                return ResourceManager.GetString("otherICR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IR Mode:.
        /// </summary>
        public static string otherIR {
            get {
                return ResourceManager.GetString("otherIR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на WDR Mode:.
        /// </summary>
        public static string otherWDR {
            get {
                return ResourceManager.GetString("otherWDR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bit Rate:.
        /// </summary>
        public static string profileBitrate {
            get {
                return ResourceManager.GetString("profileBitrate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Frame Rate:.
        /// </summary>
        public static string profileFrameRate {
            get {
                return ResourceManager.GetString("profileFrameRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Interval Stream Key Frames:.
        /// </summary>
        public static string profileGOV {
            get {
                return ResourceManager.GetString("profileGOV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Quality:.
        /// </summary>
        public static string profileQuality {
            get {
                return ResourceManager.GetString("profileQuality", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Bitrate Control:.
        /// </summary>
        public static string profileRateControl {
            get {
                return ResourceManager.GetString("profileRateControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Resolution:.
        /// </summary>
        public static string profileResolution {
            get {
                return ResourceManager.GetString("profileResolution", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exposure.
        /// </summary>
        public static string settingsExposure {
            get {
                return ResourceManager.GetString("settingsExposure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Iris:.
        /// </summary>
        public static string settingsExposureIris {
            get {
                return ResourceManager.GetString("settingsExposureIris", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Max Gain:.
        /// </summary>
        public static string settingsExposureMaxGain {
            get {
                return ResourceManager.GetString("settingsExposureMaxGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exposure Mode:.
        /// </summary>
        public static string settingsExposureMode {
            get {
                return ResourceManager.GetString("settingsExposureMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Shutter Speed:.
        /// </summary>
        public static string settingsExposureShutterSpeed {
            get {
                return ResourceManager.GetString("settingsExposureShutterSpeed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Fisheye.
        /// </summary>
        public static string settingsFishE {
            get {
                return ResourceManager.GetString("settingsFishE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mode:.
        /// </summary>
        public static string settingsFishECorrection {
            get {
                return ResourceManager.GetString("settingsFishECorrection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на View Mode:.
        /// </summary>
        public static string settingsFishEStatus {
            get {
                return ResourceManager.GetString("settingsFishEStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Portrait Mode:.
        /// </summary>
        public static string settingsPortraitMode {
            get {
                return ResourceManager.GetString("settingsPortraitMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Rotation.
        /// </summary>
        public static string settingsRotation {
            get {
                return ResourceManager.GetString("settingsRotation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Mode:.
        /// </summary>
        public static string settingsRotationMode {
            get {
                return ResourceManager.GetString("settingsRotationMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на White Balance.
        /// </summary>
        public static string settingsWB {
            get {
                return ResourceManager.GetString("settingsWB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Level:.
        /// </summary>
        public static string settingsWBBlueLevel {
            get {
                return ResourceManager.GetString("settingsWBBlueLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на WB Mode:.
        /// </summary>
        public static string settingsWBMode {
            get {
                return ResourceManager.GetString("settingsWBMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Level:.
        /// </summary>
        public static string settingsWBRedLevel {
            get {
                return ResourceManager.GetString("settingsWBRedLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Stream Options:.
        /// </summary>
        public static string streamOpt {
            get {
                return ResourceManager.GetString("streamOpt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Always.
        /// </summary>
        public static string streamOptAlways {
            get {
                return ResourceManager.GetString("streamOptAlways", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Only when there is no default real-time stream (mandatory).
        /// </summary>
        public static string streamOptIfOnView {
            get {
                return ResourceManager.GetString("streamOptIfOnView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Advanced.
        /// </summary>
        public static string tabAdvanced {
            get {
                return ResourceManager.GetString("tabAdvanced", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Display.
        /// </summary>
        public static string tabDsiplay {
            get {
                return ResourceManager.GetString("tabDsiplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Image.
        /// </summary>
        public static string tabImage {
            get {
                return ResourceManager.GetString("tabImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Profiles.
        /// </summary>
        public static string tabProfiles {
            get {
                return ResourceManager.GetString("tabProfiles", resourceCulture);
            }
        }
    }
}
