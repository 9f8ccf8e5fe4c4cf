namespace Peldatro.DeviceStreamReceptionInterface {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан диспетчером StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogMessages() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.DeviceStreamReceptionInterface.LogMessages", typeof(LogMessages).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, укажите Начало ожидания времени ожидания подключения сетевого уровня 3 исключительных исключений.
        /// </summary>
        internal static string Log_BeginReceiveTimeout {
            get {
                return ResourceManager.GetString("Log_BeginReceiveTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, укажите Неизвестный параметр сообщения о событии устройства {0}: {1}.
        /// </summary>
        internal static string Log_DeviceEventMessageUnknownParameter {
            get {
                return ResourceManager.GetString("Log_DeviceEventMessageUnknownParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную длину длины неверной длин.
        /// </summary>
        internal static string Log_InvalidMacAddressLength {
            get {
                return ResourceManager.GetString("Log_InvalidMacAddressLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на проекции полученного шаблона успеха {0} byte(s) for device [{1}]..
        /// </summary>
        internal static string Log_ReceivedScreenshotSuccess {
            get {
                return ResourceManager.GetString("Log_ReceivedScreenshotSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную пару значений устройства {0} не получили из зачета &quot;{1}&quot;..
        /// </summary>
        internal static string Log_SettingsReceivedMissing {
            get {
                return ResourceManager.GetString("Log_SettingsReceivedMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную на неизвестный адрес MAC устройства: {0}.
        /// </summary>
        internal static string Log_UnknownMacAddress {
            get {
                return ResourceManager.GetString("Log_UnknownMacAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную пару значений устройства {0}: {1}.
        /// </summary>
        internal static string ToLog_Default {
            get {
                return ResourceManager.GetString("ToLog_Default", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную по запросу обнаружения движения{0}: {1}.
        /// </summary>
        internal static string ToLog_MotionDetectionStreamTypeName {
            get {
                return ResourceManager.GetString("ToLog_MotionDetectionStreamTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную в режиме ожидания {0}: {1}.
        /// </summary>
        internal static string ToLog_PirDetectionStreamTypeName {
            get {
                return ResourceManager.GetString("ToLog_PirDetectionStreamTypeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ища только одну строку, указанную запрос на видео{0}: {1}.
        /// </summary>
        internal static string ToLog_VideoStreamTypeName {
            get {
                return ResourceManager.GetString("ToLog_VideoStreamTypeName", resourceCulture);
            }
        }
    }
}
