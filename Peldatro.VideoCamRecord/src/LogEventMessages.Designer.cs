namespace Peldatro.VideoCamRecord {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogEventMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogEventMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.VideoCamRecord.LogEventMessages", typeof(LogEventMessages).Assembly);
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
        ///   Ищет локализованную строку, аналогичную Отключена аудио детекция движения.
        /// </summary>
        internal static string AlarmAudioDetectionDisablePermanent_Message {
            get {
                return ResourceManager.GetString("AlarmAudioDetectionDisablePermanent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Аудио детекция включена.
        /// </summary>
        internal static string AlarmAudioDetectionEnablePermanent_Message {
            get {
                return ResourceManager.GetString("AlarmAudioDetectionEnablePermanent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Отключена детекция движения по расписанию.
        /// </summary>
        internal static string AlarmDetectionDisableBySchedule_Message {
            get {
                return ResourceManager.GetString("AlarmDetectionDisableBySchedule_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Детекция движения отключена.
        /// </summary>
        internal static string AlarmDetectionDisablePermanent_Message {
            get {
                return ResourceManager.GetString("AlarmDetectionDisablePermanent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Включена детекция движения по расписанию.
        /// </summary>
        internal static string AlarmDetectionEnableBySchedule_Message {
            get {
                return ResourceManager.GetString("AlarmDetectionEnableBySchedule_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Детекция движения включена.
        /// </summary>
        internal static string AlarmDetectionEnablePermanent_Message {
            get {
                return ResourceManager.GetString("AlarmDetectionEnablePermanent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Отключен сенсорный вход по расписанию.
        /// </summary>
        internal static string AlarmSensorDisableBySchedule_Message {
            get {
                return ResourceManager.GetString("AlarmSensorDisableBySchedule_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Сенсорный вход отключен.
        /// </summary>
        internal static string AlarmSensorDisablePermanent_Message {
            get {
                return ResourceManager.GetString("AlarmSensorDisablePermanent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Включен сенсорный вход по расписанию.
        /// </summary>
        internal static string AlarmSensorEnableBySchedule_Message {
            get {
                return ResourceManager.GetString("AlarmSensorEnableBySchedule_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Сенсорный вход включен.
        /// </summary>
        internal static string AlarmSensorEnablePermanent_Message {
            get {
                return ResourceManager.GetString("AlarmSensorEnablePermanent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Каталог &quot;%1&quot; стал доступен..
        /// </summary>
        internal static string DirAvailable_Message {
            get {
                return ResourceManager.GetString("DirAvailable_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Каталог &quot;%1&quot; не найден.
        /// </summary>
        internal static string DirUnavailable_Message {
            get {
                return ResourceManager.GetString("DirUnavailable_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Создан файл записи: %1 (%2).
        /// </summary>
        internal static string FileWriteBeginLogEvent_Message {
            get {
                return ResourceManager.GetString("FileWriteBeginLogEvent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Файл записи %1 закрыт..
        /// </summary>
        internal static string FileWriteEndLogEvent_Message {
            get {
                return ResourceManager.GetString("FileWriteEndLogEvent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Превышен лимит свободного места на устройстве: %1.
        /// </summary>
        internal static string HDDSpaceLimitExceededLogEvent_Message {
            get {
                return ResourceManager.GetString("HDDSpaceLimitExceededLogEvent_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную обнаружение движения.
        /// </summary>
        internal static string MOTION_DETECT {
            get {
                return ResourceManager.GetString("MOTION_DETECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись остановлена.
        /// </summary>
        internal static string PermanentRecordSropped_Message {
            get {
                return ResourceManager.GetString("PermanentRecordSropped_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись запущена.
        /// </summary>
        internal static string PermanentRecordStarted_Message {
            get {
                return ResourceManager.GetString("PermanentRecordStarted_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись запущена от тревожной аудиодетекции.
        /// </summary>
        internal static string RecordStartedByAudioDetection_Message {
            get {
                return ResourceManager.GetString("RecordStartedByAudioDetection_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись запущена от тревожного сигнала дуплексного аудио.
        /// </summary>
        internal static string RecordStartedByDuplexAudioOn_Message {
            get {
                return ResourceManager.GetString("RecordStartedByDuplexAudioOn_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись запущена от тревожной кнопки домофона.
        /// </summary>
        internal static string RecordStartedByIntercomButton_Message {
            get {
                return ResourceManager.GetString("RecordStartedByIntercomButton_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись запущена от тревожной детекции движения.
        /// </summary>
        internal static string RecordStartedByMotion_Message {
            get {
                return ResourceManager.GetString("RecordStartedByMotion_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись запущена по расписанию.
        /// </summary>
        internal static string RecordStartedBySchedule_Message {
            get {
                return ResourceManager.GetString("RecordStartedBySchedule_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись запущена от тревожного сигнала сенсорного входа.
        /// </summary>
        internal static string RecordStartedBySensor_Message {
            get {
                return ResourceManager.GetString("RecordStartedBySensor_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись прервана от тревожной аудиодетекции.
        /// </summary>
        internal static string RecordStoppedByAudioDetection_Message {
            get {
                return ResourceManager.GetString("RecordStoppedByAudioDetection_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись прервана от тревожного сигнала дуплексного аудио.
        /// </summary>
        internal static string RecordStoppedByDuplexAudioOn_Message {
            get {
                return ResourceManager.GetString("RecordStoppedByDuplexAudioOn_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись прервана от тревожной кнопки домофона.
        /// </summary>
        internal static string RecordStoppedByIntercomButton_Message {
            get {
                return ResourceManager.GetString("RecordStoppedByIntercomButton_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись прервана от тревожной детекции движения.
        /// </summary>
        internal static string RecordStoppedByMotion_Message {
            get {
                return ResourceManager.GetString("RecordStoppedByMotion_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись прервана по расписанию.
        /// </summary>
        internal static string RecordStoppedBySchedule_Message {
            get {
                return ResourceManager.GetString("RecordStoppedBySchedule_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись прервана от тревожного сигнала сенсорного входа.
        /// </summary>
        internal static string RecordStoppedBySensor_Message {
            get {
                return ResourceManager.GetString("RecordStoppedBySensor_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную расписание.
        /// </summary>
        internal static string SCHEDULER_DETECT {
            get {
                return ResourceManager.GetString("SCHEDULER_DETECT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, аналогичную Запись на устройстве %1 восстановлена. Пауза закончилась.
        /// </summary>
        internal static string WriteRestoredLogEvent_Message {
            get {
                return ResourceManager.GetString("WriteRestoredLogEvent_Message", resourceCulture);
            }
        }
    }
}
