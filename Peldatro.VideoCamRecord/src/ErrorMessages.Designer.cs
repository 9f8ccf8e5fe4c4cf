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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.VideoCamRecord.ErrorMessages", typeof(ErrorMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Ошибка добавления {0}, {1}... во внутренний буфер. Номер фрейма: {2}, тип: {3}, длинна буфера: {4}, таймстемпы: {5}, {6}, {7}. Данное сообщение является техническим..
        /// </summary>
        internal static string AddFrameToBufferException {
            get {
                return ResourceManager.GetString("AddFrameToBufferException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка добавления диапазона {0}, {1}... во внутренний буфер. Диапазов: {2}. Размер диапазонов: {3}, {4}... Данное сообщение является техническим..
        /// </summary>
        internal static string AddRangeFramesToBufferException {
            get {
                return ResourceManager.GetString("AddRangeFramesToBufferException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Попытка создания дубликата нити для процесса записи {0} камеры {1}. Данное сообщение является техническим..
        /// </summary>
        internal static string AttemptCreateDuplicateThreadException {
            get {
                return ResourceManager.GetString("AttemptCreateDuplicateThreadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обработки события от камеры. Данное сообщение является техническим..
        /// </summary>
        internal static string CamEventHandlingException {
            get {
                return ResourceManager.GetString("CamEventHandlingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не получилось подключиться к папке для записи видео {0}. Скорее всего, источник не задействован для записи видео. Данное сообщение является техническим..
        /// </summary>
        internal static string ConnectRecordFolderException {
            get {
                return ResourceManager.GetString("ConnectRecordFolderException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Достигнут аварийный лимит свободного места на диске. Данное сообщение является техническим..
        /// </summary>
        internal static string DiskFreeSpaceCrashLimitIsReached {
            get {
                return ResourceManager.GetString("DiskFreeSpaceCrashLimitIsReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка выполнения ввода/вывода {0}. Данное сообщение является техническим..
        /// </summary>
        internal static string ExecuteIOCommandException {
            get {
                return ResourceManager.GetString("ExecuteIOCommandException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не получилось получить свободное место в Megabytes для директории {0}.
        ///Данное сообщение является техническим..
        /// </summary>
        internal static string GetDirFreeSpaceException {
            get {
                return ResourceManager.GetString("GetDirFreeSpaceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зависание ввода/вывода {0}. Данное сообщение является техническим..
        /// </summary>
        internal static string HungIOCommandException {
            get {
                return ResourceManager.GetString("HungIOCommandException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Зависание ввода/вывода. Данное сообщение является техническим..
        /// </summary>
        internal static string HungIOCommandSlimException {
            get {
                return ResourceManager.GetString("HungIOCommandSlimException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не-верное дата/время указанное для файла: {0}. RTC метка: {1}. Meтка ОС: {2}. Данное сообщение является техническим..
        /// </summary>
        internal static string InvalidDateTimeForFileException {
            get {
                return ResourceManager.GetString("InvalidDateTimeForFileException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка регистрации видео файла в SQL DB. Имя файла: {0}, MAC: {1}, Длинна (сек): {2}. Данное сообщение является техническим..
        /// </summary>
        internal static string MSSQLVideoFileRegistrationException {
            get {
                return ResourceManager.GetString("MSSQLVideoFileRegistrationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет закрытого файла. Данное сообщение является техническим..
        /// </summary>
        internal static string NotClosedFileException {
            get {
                return ResourceManager.GetString("NotClosedFileException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет открытого файла. Данное сообщение является техническим..
        /// </summary>
        internal static string NotOpenedFileException {
            get {
                return ResourceManager.GetString("NotOpenedFileException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}. Номер фрейма: {1}.
        ///Данное сообщение является техническим..
        /// </summary>
        internal static string NotWrittenFrameException {
            get {
                return ResourceManager.GetString("NotWrittenFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Превышен максимальный лимит внутреннего буфера фреймов. Данное сообщение является техническим..
        /// </summary>
        internal static string OutOfBufferMaxLimitException {
            get {
                return ResourceManager.GetString("OutOfBufferMaxLimitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конец фреймов рекордера не достигнут. Данное сообщение является техническим..
        /// </summary>
        internal static string OutOfFrameBufferException {
            get {
                return ResourceManager.GetString("OutOfFrameBufferException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фатальное исключение в процессе записи {0} для камеры {1}. Данное сообщение является техническим..
        /// </summary>
        internal static string ProcessRecordFatalException {
            get {
                return ResourceManager.GetString("ProcessRecordFatalException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Хэндл рекордера {0} не зарегистрирован во внутренней таблице. Данное сообщение является техническим..
        /// </summary>
        internal static string RecorderNotRegisteredInFrameBufferException {
            get {
                return ResourceManager.GetString("RecorderNotRegisteredInFrameBufferException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка инициализации сессии записи для камеры с ip: {0}. Данное сообщение является техническим..
        /// </summary>
        internal static string RecordingSessionForCameraInitException {
            get {
                return ResourceManager.GetString("RecordingSessionForCameraInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка завершения сессии записи для камеры с ip: {0}. Данное сообщение является техническим..
        /// </summary>
        internal static string RecordingSessionForCameraShutdownException {
            get {
                return ResourceManager.GetString("RecordingSessionForCameraShutdownException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фатальное исключение в процессе запуска записи {0} для камеры {1}. Данное сообщение является техническим..
        /// </summary>
        internal static string StartRecordFatalException {
            get {
                return ResourceManager.GetString("StartRecordFatalException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка запуска записи по событию от камеры. Данное сообщение является техническим..
        /// </summary>
        internal static string StartRecordOnCamEventException {
            get {
                return ResourceManager.GetString("StartRecordOnCamEventException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка останова записи по событию от камеры. Данное сообщение является техническим..
        /// </summary>
        internal static string StopRecordOnCamEventException {
            get {
                return ResourceManager.GetString("StopRecordOnCamEventException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Превышен лимит времени ожидания завершения задачи ввода/вывода. Данное сообщение является техническим..
        /// </summary>
        internal static string TaskIOManagerAbortTimeoutException {
            get {
                return ResourceManager.GetString("TaskIOManagerAbortTimeoutException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно создать нить {0}. Данное сообщение является техническим..
        /// </summary>
        internal static string ThreadCreateException {
            get {
                return ResourceManager.GetString("ThreadCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно уничтожить нить {0}. Данное сообщение является техническим..
        /// </summary>
        internal static string TreadDestroyException {
            get {
                return ResourceManager.GetString("TreadDestroyException", resourceCulture);
            }
        }
    }
}
