namespace Peldatro.BSeries.CamSettings {
    /// <summary>
    ///   Класс ресурсной строки со строгим типом для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан с помощью класса StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, отредактируйте файл .ResX и снова запустите ResGen
    // с параметром /str или заново постройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.BSeries.CamSettings.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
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
        ///   Ищет локализованную строку, похожую на Возникла ошибка при попытке аудиопотока денотации аудиоформатов (transcoding=0), подключения к камере по адресу: {0}.
        /// </summary>
        internal static string AudioFormatsDenotationException {
            get {
                return ResourceManager.GetString("AudioFormatsDenotationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Камера вернула сообщение различное от объекта подключения!
        /// ID из запроса: {2}, ID в ответе: {3}
        /// Адрес камеры: {0}:{1}..
        /// </summary>
        internal static string CameraConnectCamIDInvalidException {
            get {
                return ResourceManager.GetString("CameraConnectCamIDInvalidException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При закрытии канала связи с камерой с номером канала: {0} на IP-адрес: {1} возникла ошибка..
        /// </summary>
        internal static string CloseChannelException {
            get {
                return ResourceManager.GetString("CloseChannelException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла ошибка при попытке конфигурирования видеопотока камеры по адресу: {0}.
        /// </summary>
        internal static string ConfigureVideoException {
            get {
                return ResourceManager.GetString("ConfigureVideoException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при извлечении данных из управляемого буфера SDK в управляемый массив данных {0} камеры на IP {1}. Вторичный размер массива: {2} .
        /// </summary>
        internal static string FrameMemCpyException {
            get {
                return ResourceManager.GetString("FrameMemCpyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при обработке управляемого массива данных из SDK на запрошенном видеопотоке камеры {0} по адресу {1}.
        /// </summary>
        internal static string FrameReceivingCallbackException {
            get {
                return ResourceManager.GetString("FrameReceivingCallbackException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Попытка получить настройки тревог по сенсорам и движению от IP-камеры для профиля безопасности {0} на адрес камеры: {1}, вернула ошибку.
        /// </summary>
        internal static string GetAlarmDelayForCameraException {
            get {
                return ResourceManager.GetString("GetAlarmDelayForCameraException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Попытка получить данные по UserID для учетной записи {0} камеры на IP-адрес {1} вернула ошибку.
        /// </summary>
        internal static string GetUserSecurityLevelException {
            get {
                return ResourceManager.GetString("GetUserSecurityLevelException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно выгрузиться из камеры: {0}:{1}..
        /// </summary>
        internal static string LogoffException {
            get {
                return ResourceManager.GetString("LogoffException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытки добавления таймера в пинговый поток на адрес камер: {0}. Соответствующий код локации: {1}.
        /// </summary>
        internal static string PingTimerChangeException {
            get {
                return ResourceManager.GetString("PingTimerChangeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Попытка пере подключения к камере по адресу {0} NOT SUCCESS с кодом возврата : {1}.
        /// </summary>
        internal static string ReconnectException {
            get {
                return ResourceManager.GetString("ReconnectException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка InvalidOperation при попытки добавления таймера в таймер переподключения на адрес камер: {0}. Соответствующий код локации: {1}.
        /// </summary>
        internal static string ReconnectTimerAccessException {
            get {
                return ResourceManager.GetString("ReconnectTimerAccessException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При вызове фунции: {0} на адрес сервера камеры: {1} была возвращена ошибка: {2}..
        /// </summary>
        internal static string SDKFunctionCallException {
            get {
                return ResourceManager.GetString("SDKFunctionCallException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка в ходе обработки возвращенного сообщения команды : {0} при попытке выполнить действие : {1}, на адрес камеры: {2}. Код результата: {3}, аргумент: {4}..
        /// </summary>
        internal static string SDKMessageProcessingException {
            get {
                return ResourceManager.GetString("SDKMessageProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке загрузки формы трансляции камеры : {0} на основе IP-камеры: {1}.
        /// </summary>
        internal static string SensorFormLoadException {
            get {
                return ResourceManager.GetString("SensorFormLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Попытка создания заголовка файла записи видеопотока с камеры на IP: {0}.
        /// </summary>
        internal static string StreamRecordingFileHeaderCreationException {
            get {
                return ResourceManager.GetString("StreamRecordingFileHeaderCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное использование структуры {0}.
        /// </summary>
        internal static string StructMisuseException {
            get {
                return ResourceManager.GetString("StructMisuseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка {0} файла при попытке регистрации записываемого файла с камеры: {1}.
        /// </summary>
        internal static string WritedFileRegistrationException {
            get {
                return ResourceManager.GetString("WritedFileRegistrationException", resourceCulture);
            }
        }
    }
}
