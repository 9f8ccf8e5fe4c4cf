namespace Peldatro.BSSeries {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой VS-проект.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.BSSeries.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Ошибка во время чтения данных пришедших от {0}. Более подробно см. внутреннее исключение..
        /// </summary>
        internal static string DataParseException {
            get {
                return ResourceManager.GetString("DataParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск устройств: Ошибка поиска устройств. Невозможно провести процедуру поиска устройства, поскольку запрос на поиск устройства не передан ни в одном из активных сетевом интерфейсе. Необходимо проверить конфигурацию работающих сетевых интерфесов. Более подробно см. внутреннее исключение..
        /// </summary>
        internal static string DeviceSearchException {
            get {
                return ResourceManager.GetString("DeviceSearchException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск устройств: Ошибка поиска устройств с помощью сетевого интерфейса  {0}. Более подробно см. внутреннее исключение..
        /// </summary>
        internal static string DeviceSearchOnNetworkInterfaceException {
            get {
                return ResourceManager.GetString("DeviceSearchOnNetworkInterfaceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при обновлении прошивки устройства. Отсутствует ответ от устройства после обновления файла {0}. Адрес устройства на котором производится обновление прошивки {1}. Обновление прошивки не произошло. Более подробно см. внутреннее исключение..
        /// </summary>
        internal static string FirmwareUpdateResponseException {
            get {
                return ResourceManager.GetString("FirmwareUpdateResponseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка передачи  видеоданных с устройства {0}. Более подробно см. внутреннее исключение..
        /// </summary>
        internal static string FrameReceivingException {
            get {
                return ResourceManager.GetString("FrameReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при получении списка доступных камер. См. внутреннее исключение.
        /// </summary>
        internal static string GetAvailableCamerasListException {
            get {
                return ResourceManager.GetString("GetAvailableCamerasListException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск устройств: Ошибки при получении ответных данных на запрос по адресу {0}. Более подробно см. внутреннее исключение..
        /// </summary>
        internal static string SearchRequestAnswerReceivingException {
            get {
                return ResourceManager.GetString("SearchRequestAnswerReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поиск устройств: Ошибка при отправке запроса на адрес {0} на сетевом интерфейсе {1}. Более подробно см. внутреннее исключение..
        /// </summary>
        internal static string SearchRequestSendingException {
            get {
                return ResourceManager.GetString("SearchRequestSendingException", resourceCulture);
            }
        }
        
        internal static string TalkHandlerDisposeException {
            get {
                return ResourceManager.GetString("TalkHandlerDisposeException", resourceCulture);
            }
        }
        
        internal static string TalkHandlerException {
            get {
                return ResourceManager.GetString("TalkHandlerException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неизвестный формат аудиопотока {0} камеры {1}. Невозможно закодировать аудиоданные..
        /// </summary>
        internal static string UnknownEncodeAudioFormatException {
            get {
                return ResourceManager.GetString("UnknownEncodeAudioFormatException", resourceCulture);
            }
        }
    }
}
