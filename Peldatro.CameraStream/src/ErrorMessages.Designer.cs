namespace Peldatro.CameraStream {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.CameraStream.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Ошибка обработки сообщения об изменении состояния тревоги. Порт отправки сообщений об изменении состояния тревоги камеры/управляющего IP-видеопорта {0}..
        /// </summary>
        internal static string AlarmStatusChangedProcessingException {
            get {
                return ResourceManager.GetString("AlarmStatusChangedProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка вычисления порогового значения для неделимой статистики. Ip-адрес камеры/управляющего IP-видеопорта {0}, имя списка {1}..
        /// </summary>
        internal static string CalculatingIndivisibleBlocksStatisticException {
            get {
                return ResourceManager.GetString("CalculatingIndivisibleBlocksStatisticException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки кадра от детектора - {0}. Ip-адрес камеры/управляющего IP-видеопорта {1}..
        /// </summary>
        internal static string DetectorPacketProcessingException {
            get {
                return ResourceManager.GetString("DetectorPacketProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка приема видеопотока от детектора - {0}. Ip-адрес камеры/управляющего IP-видеопорта {1}..
        /// </summary>
        internal static string DetectorStreamReceivingException {
            get {
                return ResourceManager.GetString("DetectorStreamReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка запуска потока - прием видеопотока из буфера для камеры/управляющего IP-видеопорта {0}..
        /// </summary>
        internal static string DeviceStreamBufferException {
            get {
                return ResourceManager.GetString("DeviceStreamBufferException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка запуска потока - установка соединения с камерой/управляющим IP-видеопортом {0}. Камера соединение с камерой не дала ответа в течение {1} мс..
        /// </summary>
        internal static string DeviceStreamConnectionException {
            get {
                return ResourceManager.GetString("DeviceStreamConnectionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка создания потока - {0}..
        /// </summary>
        internal static string DeviceStreamCreatingException {
            get {
                return ResourceManager.GetString("DeviceStreamCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка выборки заголовка из полученного кадра..
        /// </summary>
        internal static string DeviceStreamFrameHeaderFillException {
            get {
                return ResourceManager.GetString("DeviceStreamFrameHeaderFillException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при приеме данных от камеры/управляющего IP-видеопорта {0} на локальный адрес {1}..
        /// </summary>
        internal static string DeviceStreamReceivingException {
            get {
                return ResourceManager.GetString("DeviceStreamReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при отправке данных по потоку на локальный адрес - {0}..
        /// </summary>
        internal static string DeviceStreamSenderException {
            get {
                return ResourceManager.GetString("DeviceStreamSenderException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытки заполнения кадра - {0} размером {1} Байт из источника данных типа - {2}..
        /// </summary>
        internal static string FillFrameException {
            get {
                return ResourceManager.GetString("FillFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на byte[].
        /// </summary>
        internal static string FillFrameExceptionSourceByte {
            get {
                return ResourceManager.GetString("FillFrameExceptionSourceByte", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на IntPtr.
        /// </summary>
        internal static string FillFrameExceptionSourceIntPtr {
            get {
                return ResourceManager.GetString("FillFrameExceptionSourceIntPtr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытки заполнения кадра - размером {0} Байт из источника данных типа - {1}..
        /// </summary>
        internal static string FillIndefiniteFrameException {
            get {
                return ResourceManager.GetString("FillIndefiniteFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка копирования заголовка кадра..
        /// </summary>
        internal static string FrameHeaderCopyException {
            get {
                return ResourceManager.GetString("FrameHeaderCopyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки кадра. Ip-адрес камеры/управляющего IP-видеопорта {0}..
        /// </summary>
        internal static string FrameProcessingException {
            get {
                return ResourceManager.GetString("FrameProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка получения контента запроса. Ip-адрес камеры/управляющего IP-видеопорта {0}..
        /// </summary>
        internal static string GetRequestContentException {
            get {
                return ResourceManager.GetString("GetRequestContentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Изменен расчет порога для неделимой статистики. Ip-адрес камеры/управляющего IP-видеопорта {0}, имя отображаемое в журнале приложения {1}, Тип кадра {2}, пороговое значение {3} до {4}..
        /// </summary>
        internal static string IndivisibleStatisticChangedFormat {
            get {
                return ResourceManager.GetString("IndivisibleStatisticChangedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно расчитать порог для неделимой статистики. Неподдерживаемый формат видеопотока для статистики {0}. Ip-адрес камеры/управляющего IP-видеопорта {1}, имя списка {2}..
        /// </summary>
        internal static string IndivisibleStatisticUnsupportedFormat {
            get {
                return ResourceManager.GetString("IndivisibleStatisticUnsupportedFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки пакета из потока событий движения. Ip-адрес камеры/управляющего IP-видеопорта {0}..
        /// </summary>
        internal static string MDPacketProcessingException {
            get {
                return ResourceManager.GetString("MDPacketProcessingException", resourceCulture);
            }
        }
        
        internal static string MotionDetectorPacketParseException {
            get {
                return ResourceManager.GetString("MotionDetectorPacketParseException", resourceCulture);
            }
        }
        
        internal static string MotionDetectorStreamCreatingException {
            get {
                return ResourceManager.GetString("MotionDetectorStreamCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалость сериализовать объект для передачи в виде массива - {0}..
        /// </summary>
        internal static string MotionDetectorPacketToByteArrayException {
            get {
                return ResourceManager.GetString("MotionDetectorPacketToByteArrayException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалость сериализовать объект для передачи в виде массива - {0}..
        /// </summary>
        internal static string PirDetectorPacketToByteArrayException {
            get {
                return ResourceManager.GetString("PirDetectorPacketToByteArrayException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка запуска потока - запрощенный сервис {0} отказал в обработке запроса..
        /// </summary>
        internal static string RequestedServiceRefuseException {
            get {
                return ResourceManager.GetString("RequestedServiceRefuseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки запроса запрашиваемого сервиса. Ip-адрес камеры/управляющего IP-видеопорта {0}..
        /// </summary>
        internal static string RequestReceivedProcessingException {
            get {
                return ResourceManager.GetString("RequestReceivedProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки сообщения об изменении состояния потока. Порт отправки сообщений об изменении состояния потока испускателя {0}..
        /// </summary>
        internal static string StreamStateChangedProcessingException {
            get {
                return ResourceManager.GetString("StreamStateChangedProcessingException", resourceCulture);
            }
        }
    }
}
