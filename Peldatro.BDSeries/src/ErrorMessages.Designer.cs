namespace Peldatro.BDSeries {
    using System;
    
    
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.BDSeries.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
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
        ///   Ищет локализованную строку, похожую на Ошибка функции &quot;Asynch Find&quot;
        ///  Причина: {0}.
        /// </summary>
        internal static string AsyncFindException {
            get {
                return ResourceManager.GetString("AsyncFindException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось установить приём широковещательных запросов на порту {0}. Возможно, на этом порту уже работает другое приложение. Причина: {1}.
        /// </summary>
        internal static string BindAsyncFindListenerException {
            get {
                return ResourceManager.GetString("BindAsyncFindListenerException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка метода &quot;CapturedFramePrepared&quot;
        ///  Причина: {0}.
        /// </summary>
        internal static string CapturedFramePreparedSubscriberException {
            get {
                return ResourceManager.GetString("CapturedFramePreparedSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла критическая ошибка при обработке и декодировании видеокадра. 
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string DecodeAndDewarpFrameException {
            get {
                return ResourceManager.GetString("DecodeAndDewarpFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось извлечь настройки устройства из файла конфигурации. 
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string DeviceConfigurationOptionsLoadException {
            get {
                return ResourceManager.GetString("DeviceConfigurationOptionsLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При поиске устройств произошла ошибка. 
        ///
        ///Обратитесь к системному администратору..
        /// </summary>
        internal static string DeviceFindException {
            get {
                return ResourceManager.GetString("DeviceFindException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не допустимое значение параметра ({0}).
        /// </summary>
        internal static string DontSupportParamValueException {
            get {
                return ResourceManager.GetString("DontSupportParamValueException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось освободить ресурсы, выделенные для обработки изображений в структуре г-p профилей.
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string EPTZWrapperDisposeException {
            get {
                return ResourceManager.GetString("EPTZWrapperDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при раборе пресета номера позиции.
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string ErrorOfParsePresetNumberException {
            get {
                return ResourceManager.GetString("ErrorOfParsePresetNumberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникли проблемы с формированием запроса к заданному устройству..
        /// </summary>
        internal static string ErrorOfRequestCreationException {
            get {
                return ResourceManager.GetString("ErrorOfRequestCreationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Программой уже используется прослушивание порта {0}. Невозможно использовать один и тот же порт для получения ответа.
        /// </summary>
        internal static string ExclusiveAddressUseException {
            get {
                return ResourceManager.GetString("ExclusiveAddressUseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Одна из согласующих система команд дала неожиданный ответ для обновления прошивки {0} на устройстве IP ={1}.
        /// </summary>
        internal static string FirmwareUpdateResponseException {
            get {
                return ResourceManager.GetString("FirmwareUpdateResponseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при инициализации объекта дивиртификации.
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string FisheyeInitializationException {
            get {
                return ResourceManager.GetString("FisheyeInitializationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Строка не является строкой, в которой содержатся параметры, указанные в формате:
        ///{параметр1}={значение1}&amp;{парае2}={значение2}&amp;...&amp;{параметрN}={значениеN}.
        /// </summary>
        internal static string FormatException {
            get {
                return ResourceManager.GetString("FormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По каким-то причинам видеопоток  не идет .. Проверьте правильность IP адреса, возможно на выходе потерялся пакет или вы используйте не правильную аутентификацию ( Добавьте логин/пароль ).
        ///{0}.
        /// </summary>
        internal static string FrameReceivingException {
            get {
                return ResourceManager.GetString("FrameReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить список доступных в сети камер.
        /// </summary>
        internal static string GetAvailableCamerasListException {
            get {
                return ResourceManager.GetString("GetAvailableCamerasListException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Camera informarion. PTZFlag = {0}. PrecisePTZFlag = {1}..
        /// </summary>
        internal static string GetCamInfoArgumentException {
            get {
                return ResourceManager.GetString("GetCamInfoArgumentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операции над изображениями возможны только для профилей с указанным в настройках кодеком MJPEG.
        /// </summary>
        internal static string GetImageUnsupportedIfNoMjpegProfile {
            get {
                return ResourceManager.GetString("GetImageUnsupportedIfNoMjpegProfile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый файл прошивки.
        ///
        ///Возможные причины - в конце файла, добавленного в процессе компиляции, отсутствует информация для корректного расчета контрольной суммы файла. Это может быть вызвано неправильными настройками автоматической генерации контрольной суммы файла.
        ///
        ///В качестве решения проблемы воспользуйтесь утилитой калькулятором контрольной суммы, для дополнения информации необходимой для расчета контрольной суммы файла. Обратите внимание, чтобы внесенные изменения не были отменены в процессе компил [остальной текст в файле].
        /// </summary>
        internal static string InvalidFirmwareFileException {
            get {
                return ResourceManager.GetString("InvalidFirmwareFileException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Некорректные значения параметров PTZ или пресетов.
        /// </summary>
        internal static string InvalidParametersException {
            get {
                return ResourceManager.GetString("InvalidParametersException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось создать прослушиватель  с адресом {0} и портом {1}.
        /// </summary>
        internal static string ListenerCreateException {
            get {
                return ResourceManager.GetString("ListenerCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заданные параметры {0}&amp;профиль {1} - не чувствительны к применённым настройкам.. Устройство будет перезагружено. Силами устройства возможно автоматически создать необходимый профиль.
        /// </summary>
        internal static string MotionDetectorRecreationError {
            get {
                return ResourceManager.GetString("MotionDetectorRecreationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла ошибка при разборе настроек профиля для режима Ф/С.
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string ParseFPSException {
            get {
                return ResourceManager.GetString("ParseFPSException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Часть пресетов итогам разбора ответа на команду &quot;GetAllPresets&quot; не указала номера своих позиций. Пресет возможно не исполнится.
        /// </summary>
        internal static string ProcessSearchResponseException {
            get {
                return ResourceManager.GetString("ProcessSearchResponseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла ошибка при попытке записи в профили размера изображения, задержки в канале, количества используемых буферов соответствующих факторам задержки 500ms, 1s и 3s с учетом установленных значений ф/с и размера картинки.
        ///</summary>
        internal static string ProfileConfigSetException {
            get {
                return ResourceManager.GetString("ProfileConfigSetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запрошенная функция выдала ошибку. Данная функция доступна только уполномоченному персоналу..
        /// </summary>
        internal static string PtzCommandFailureException {
            get {
                return ResourceManager.GetString("PtzCommandFailureException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка во время загрузки списка допустимых разрешений.
        ///
        ///Описание: {0}.
        /// </summary>
        internal static string ResolutionsListLoadException {
            get {
                return ResourceManager.GetString("ResolutionsListLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла ошибка при разборе ответа от камеры о состоянии детектора движения.
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string ResponseOfMotionDetectionParametresException {
            get {
                return ResourceManager.GetString("ResponseOfMotionDetectionParametresException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время поиска видеорегистраторов произошла ошибка.
        ///
        ///Обратитесь к системному администратору..
        /// </summary>
        internal static string SearchException {
            get {
                return ResourceManager.GetString("SearchException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка приёма широковещательных запросов по порту {1}, адаптер {0}.
        /// </summary>
        internal static string SendSearchRequestException {
            get {
                return ResourceManager.GetString("SendSearchRequestException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла ошибка при дивиртификации картинки.
        ///
        ///Причина: {0},.
        /// </summary>
        internal static string SetDewarpFishEyeImageException {
            get {
                return ResourceManager.GetString("SetDewarpFishEyeImageException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при установке параметров дивиртификации.
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string SetFishEyeParametrsException {
            get {
                return ResourceManager.GetString("SetFishEyeParametrsException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возникла ошибка при разборе ответа от камеры.
        ///
        ///Причина: {0}.
        /// </summary>
        internal static string StringBlockParseException {
            get {
                return ResourceManager.GetString("StringBlockParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получен код неизвестного аудиоформата {0} на кодирование.
        /// </summary>
        internal static string UnknownEncodeAudioFormatException {
            get {
                return ResourceManager.GetString("UnknownEncodeAudioFormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось автоматически выбрать аудиокодек {0} с битрейтом {1} для модели {2}.
        /// </summary>
        internal static string AutoSelectAudioCodecException {
            get {
                return ResourceManager.GetString("AutoSelectAudioCodecException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось создать широковещательный сокет поиска устройств на адресе {0}, порт {1}.
        /// </summary>
        internal static string BroadcasterCreateException {
            get {
                return ResourceManager.GetString("BroadcasterCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка разбора данных {0}.
        /// </summary>
        internal static string DataParseException {
            get {
                return ResourceManager.GetString("DataParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка разбора разрешения видео.
        /// </summary>
        internal static string ParseResolutionException {
            get {
                return ResourceManager.GetString("ParseResolutionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка заполнения сообщения поиска устройств.
        /// </summary>
        internal static string FiledFillMasegeException {
            get {
                return ResourceManager.GetString("FiledFillMasegeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка освобождения канала передачи звука на устройство {0}.
        /// </summary>
        internal static string TalkHandlerDisposeException {
            get {
                return ResourceManager.GetString("TalkHandlerDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка канала передачи звука на устройство {0}.
        /// </summary>
        internal static string TalkHandlerException {
            get {
                return ResourceManager.GetString("TalkHandlerException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка инициализации канала передачи звука на устройство {0}.
        /// </summary>
        internal static string TalkHandlerInitException {
            get {
                return ResourceManager.GetString("TalkHandlerInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки данных детектора движения {1} от устройства {0}.
        /// </summary>
        internal static string MotionDetectionProcessingException {
            get {
                return ResourceManager.GetString("MotionDetectionProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки данных датчика от устройства {0}.
        /// </summary>
        internal static string SensorDataProcessingException {
            get {
                return ResourceManager.GetString("SensorDataProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка приёма сигналов тревоги от устройства {0}.
        /// </summary>
        internal static string CameraAlarmStateSignalReceivingException {
            get {
                return ResourceManager.GetString("CameraAlarmStateSignalReceivingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка оповещения об изменении состояния видеопотока устройства {0}.
        /// </summary>
        internal static string OnCameraStreamStateChangedException {
            get {
                return ResourceManager.GetString("OnCameraStreamStateChangedException", resourceCulture);
            }
        }
    }
}
