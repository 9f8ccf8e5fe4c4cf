namespace Peldatro.DeviceSettings.Wpf.Resources {
    using System;
    
    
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
    public class DateTimeSettingsControlRes {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal DateTimeSettingsControlRes() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.DeviceSettings.Wpf.Resources.DateTimeSettingsControlRes", typeof(DateTimeSettingsControlRes).Assembly);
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
        ///   Ищет локализованную строку, похожую на Computer Date and Time: .
        /// </summary>
        public static string currentComputerDateTime {
            get {
                return ResourceManager.GetString("currentComputerDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device Date and Time: .
        /// </summary>
        public static string currentDeviceDateTime {
            get {
                return ResourceManager.GetString("currentDeviceDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на New Device Date and Time: .
        /// </summary>
        public static string newDeviceDateTime {
            get {
                return ResourceManager.GetString("newDeviceDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на NTP Server Address.
        /// </summary>
        public static string ntpServerAddress {
            get {
                return ResourceManager.GetString("ntpServerAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на NTP Server Port: .
        /// </summary>
        public static string ntpServerPort {
            get {
                return ResourceManager.GetString("ntpServerPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Set date and Time Manually.
        /// </summary>
        public static string ntpServerSetManually {
            get {
                return ResourceManager.GetString("ntpServerSetManually", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Sync interval (min): .
        /// </summary>
        public static string ntpSyncInterval {
            get {
                return ResourceManager.GetString("ntpSyncInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Date and Time.
        /// </summary>
        public static string pageHeader {
            get {
                return ResourceManager.GetString("pageHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Synchronization mode: .
        /// </summary>
        public static string syncMode {
            get {
                return ResourceManager.GetString("syncMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DateTime.
        /// </summary>
        public static string tabHeader {
            get {
                return ResourceManager.GetString("tabHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Time zone: .
        /// </summary>
        public static string timeZone {
            get {
                return ResourceManager.GetString("timeZone", resourceCulture);
            }
        }
    }
}
