namespace Peldatro.Intercom.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "12.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2.1.0.1.54.18")]
        [global::System.Configuration.SettingsDescriptionAttribute("Самая ранняя версия прошивки домофона, поддерживающая заливку и воспроизведение д" +
            "омофоном аудио при нажатии на кнопку вызова")]
        public string MinFirmwareVersionSupportsAudio {
            get {
                return ((string)(this["MinFirmwareVersionSupportsAudio"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("defaultInstalledLang")]
        public string InstallLang {
            get {
                return ((string)(this["InstallLang"]));
            }
        }
    }
}
