namespace Peldatro.Player {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан средством StronglyTypedResourceBuilder
    // класс с помощью таких средств, как ResGen или Visual Studio.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Player.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при получении фрейма аудио с камеры {0}.
        ///{1}.
        /// </summary>
        internal static string AudioFrameIncomingException {
            get {
                return ResourceManager.GetString("AudioFrameIncomingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при проигрывании аудио-фрейма, полученного с камеры {0}.
        ///{1}.
        /// </summary>
        internal static string AudioFramePlayException {
            get {
                return ResourceManager.GetString("AudioFramePlayException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при инициализации аудио-плеера. {0}.
        /// </summary>
        internal static string AudioPlayerInitException {
            get {
                return ResourceManager.GetString("AudioPlayerInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Обработка критической ошибки. Проблема, {0}.
        /// </summary>
        internal static string CriticalErrorProcessingException {
            get {
                return ResourceManager.GetString("CriticalErrorProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при обработке сигнала управления отображением изображения(ВКЛ/ВЫКЛ/Масштаб) {0}.
        /// </summary>
        internal static string DigitalZoomProcessingException {
            get {
                return ResourceManager.GetString("DigitalZoomProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при показе фрейма видео, полученного с камеры {0}.
        ///{1}.
        /// </summary>
        internal static string FramePlayException {
            get {
                return ResourceManager.GetString("FramePlayException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при очистке входной очереди аудио.
        ///{0}.
        /// </summary>
        internal static string InputAudioQueueClearException {
            get {
                return ResourceManager.GetString("InputAudioQueueClearException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при очистке входной очереди.
        ///{0}.
        /// </summary>
        internal static string InputQueueClearException {
            get {
                return ResourceManager.GetString("InputQueueClearException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при очистке входной очереди видео.
        ///{0}.
        /// </summary>
        internal static string InputVideoQueueClearException {
            get {
                return ResourceManager.GetString("InputVideoQueueClearException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///При попытке установить зависимость плеера от основной формы, отсутствует хэндлер указанной основной формы.
        ///{0}.
        /// </summary>
        internal static string MainFormHandleMissingException {
            get {
                return ResourceManager.GetString("MainFormHandleMissingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Возникла исключительная ситуация при работе с плеером. Плеер ещё не был запущен. Продолжение работы невозможно. 
        ///{0}.
        /// </summary>
        internal static string NotStartedPlayerUsedException {
            get {
                return ResourceManager.GetString("NotStartedPlayerUsedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при {0} с компонентом.
        ///{1}.
        /// </summary>
        internal static string ParentControlInvokeException {
            get {
                return ResourceManager.GetString("ParentControlInvokeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Обработка остановки/закрытия/выгрузки плеера. Проблема, {0}.
        /// </summary>
        internal static string PlayerEndDisposingProcessingException {
            get {
                return ResourceManager.GetString("PlayerEndDisposingProcessingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при установке видимой области.
        ///Размер видео оверлея {0}, размер контрола {1}, параметр видимой области - дробные числа &gt; 0 и &lt;= 1 {2}, {3}.
        /// </summary>
        internal static string SetDisplayedAreaException {
            get {
                return ResourceManager.GetString("SetDisplayedAreaException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///video pix format is not supported.
        /// </summary>
        internal static string TitlePixFormatIsNotSupport {
            get {
                return ResourceManager.GetString("TitlePixFormatIsNotSupport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Не определилось разрешение видеопотока, отдаваемого камерой {0}.
        /// </summary>
        internal static string UnknownStreamVideoResolutionException {
            get {
                return ResourceManager.GetString("UnknownStreamVideoResolutionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при получении фрейма видео с камеры {0}.
        ///{1}.
        /// </summary>
        internal static string VideoFrameIncomingException {
            get {
                return ResourceManager.GetString("VideoFrameIncomingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при проигрывании видеофрейма, полученного с камеры {0} или при передаче его для показа.
        ///{1}.
        /// </summary>
        internal static string VideoFramePlayException {
            get {
                return ResourceManager.GetString("VideoFramePlayException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при инициализации плеера, показывающего фреймы видео, полученные с камеры {0}.
        ///{1}.
        /// </summary>
        internal static string VideoPlayerDisposeException {
            get {
                return ResourceManager.GetString("VideoPlayerDisposeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при инициализации плеера, показывающего фреймы видео, полученные с камеры {0}.
        ///{1}.
        /// </summary>
        internal static string VideoPlayerInitException {
            get {
                return ResourceManager.GetString("VideoPlayerInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема в работе плеера видео. Плеер управляется непотдерживаемым компонентом.
        ///{0}.
        /// </summary>
        internal static string VideoPlayerManagementException {
            get {
                return ResourceManager.GetString("VideoPlayerManagementException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при установке прораметров объекта плеера видео, перечень параметров {0}.
        ///{1}.
        /// </summary>
        internal static string VideoPlayerParamsSettingException {
            get {
                return ResourceManager.GetString("VideoPlayerParamsSettingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на 
        ///Проблема, при запуске плеера, показывающего фреймы видео, полученные с камеры {0}.
        ///{1}.
        /// </summary>
        internal static string VideoPlayerStartException {
            get {
                return ResourceManager.GetString("VideoPlayerStartException", resourceCulture);
            }
        }
    }
}
