namespace Peldatro.SharpAviExtension {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.SharpAviExtension.LogMessages", typeof(LogMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Добавление аудиопотока: {0}..
        /// </summary>
        internal static string Log_AddAudioStream {
            get {
                return ResourceManager.GetString("Log_AddAudioStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Добавление видеопотока: {0}x{1} [{2}]..
        /// </summary>
        internal static string Log_AddVideoStream {
            get {
                return ResourceManager.GetString("Log_AddVideoStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрытие файла.
        /// </summary>
        internal static string Log_CloseFile {
            get {
                return ResourceManager.GetString("Log_CloseFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ремонт заголовков avi-файла..
        /// </summary>
        internal static string Log_FileHeadersRepair {
            get {
                return ResourceManager.GetString("Log_FileHeadersRepair", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Планируется реконструировать метаданные фреймов avi-файла [{0}]..
        /// </summary>
        internal static string Log_FileMetadataReconstruction {
            get {
                return ResourceManager.GetString("Log_FileMetadataReconstruction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ремонт файла выполнен.
        /// </summary>
        internal static string Log_FileRepairSuccess {
            get {
                return ResourceManager.GetString("Log_FileRepairSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершение доступа к потоку фреймов [{0}]..
        /// </summary>
        internal static string Log_FrameStreamClose {
            get {
                return ResourceManager.GetString("Log_FrameStreamClose", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начато получение доступа к потоку фреймов [{0}]..
        /// </summary>
        internal static string Log_FrameStreamOpen {
            get {
                return ResourceManager.GetString("Log_FrameStreamOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер буфера для {0} меньше размера данных: {1} &gt; {2}. Данные будут обрезаны..
        /// </summary>
        internal static string Log_InsufficientAudioBufferSize {
            get {
                return ResourceManager.GetString("Log_InsufficientAudioBufferSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер буфера для {0} {1}x{2} меньше размера данных: {3} &gt; {4}. Данные будут обрезаны..
        /// </summary>
        internal static string Log_InsufficientVideoBufferSize {
            get {
                return ResourceManager.GetString("Log_InsufficientVideoBufferSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружен неверный заголовок avi-файла..
        /// </summary>
        internal static string Log_InvalidAviFileHeader {
            get {
                return ResourceManager.GetString("Log_InvalidAviFileHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружен неверный размер фрейма - другое значение в файле и в таблице сегментов: {0} != {1}..
        /// </summary>
        internal static string Log_InvalidFrameLength {
            get {
                return ResourceManager.GetString("Log_InvalidFrameLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружена запись фрейма в неверную позицию - другое значение в файле и в таблице сегментов: {0} != {1}..
        /// </summary>
        internal static string Log_InvalidFramePosition {
            get {
                return ResourceManager.GetString("Log_InvalidFramePosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При ремонте не обнаружен ни один ключевой видеокадр..
        /// </summary>
        internal static string Log_NoIntraVideoFramesFoundInRepairFile {
            get {
                return ResourceManager.GetString("Log_NoIntraVideoFramesFoundInRepairFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открытие файла [{0}] {1} [{2}x{3}].
        /// </summary>
        internal static string Log_OpenFile {
            get {
                return ResourceManager.GetString("Log_OpenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Поток вернул {0} байт и не дошел до конца, вышел по таймауту..
        /// </summary>
        internal static string Log_StreamReadZeroBytes {
            get {
                return ResourceManager.GetString("Log_StreamReadZeroBytes", resourceCulture);
            }
        }
    }
}
