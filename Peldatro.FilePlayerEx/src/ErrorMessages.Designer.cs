namespace Peldatro.FilePlayerEx {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.FilePlayerEx.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на При выполнении метода {0} класса подписчика событий об устанощлси позиции voдеопользователем возникло исключение.
        /// </summary>
        internal static string AllPlayersInPositionSubscriberException {
            get {
                return ResourceManager.GetString("AllPlayersInPositionSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выполнении метода {0} класса подписчика событий о переключении видеопотока на другую камеру вoзникло исключение.
        /// </summary>
        internal static string AllPlayersSwitchPlayerModeSubscriberException {
            get {
                return ResourceManager.GetString("AllPlayersSwitchPlayerModeSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не поддерживается работа в расширенном для асинхронных операций режиме. Возможно декодер не поддерживает работу в многопоточном режиме или декодер даёт задержку в показе следующего кадра до тех пор, пока не будут показаны 2 предыдущих,или декодер показывает в первом кадре старый кадр белый прямоугольник. Попробуйте выключить режим декодирования MultiThreaded. .
        /// </summary>
        internal static string AsynchronousOperationSupportingException {
            get {
                return ResourceManager.GetString("AsynchronousOperationSupportingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плеер не поддерживает воспроизведение на звуковой карте данного звукового формата {0}.
        /// </summary>
        internal static string AudioFormatNotSupportedException {
            get {
                return ResourceManager.GetString("AudioFormatNotSupportedException", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошло исключение при создании плеера для источника с адресом ip={0}.
        /// </summary>
        internal static string CreationPlayerException {
            get {
                return ResourceManager.GetString("CreationPlayerException", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошло исключение при удалении плеера.
        /// </summary>
        internal static string DeletingPlayerException {
            get {
                return ResourceManager.GetString("DeletingPlayerException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плеер не поддерживает указанный тип отбражения формы. .
        /// </summary>
        internal static string DontSupportTypeVeiwException {
            get {
                return ResourceManager.GetString("DontSupportTypeVeiwException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При завершении при выводе кадра в файл {0} возникло исключение.
        /// </summary>
        internal static string DrawEndExportFrameException {
            get {
                return ResourceManager.GetString("DrawEndExportFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выполнении операции DoWork на потоке, производящем экспорт видеоданных, возникло исключение.
        /// </summary>
        internal static string ExportDoWorkException {
            get {
                return ResourceManager.GetString("ExportDoWorkException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выполнении оперции экспорта возникло исключение.
        /// </summary>
        internal static string ExportException {
            get {
                return ResourceManager.GetString("ExportException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выводе кадра в файл {0} возникло исключение.
        /// </summary>
        internal static string FramePresentException {
            get {
                return ResourceManager.GetString("FramePresentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошло исключение при получении декодера для формата потока {0} и значения разрешения {1}.
        /// </summary>
        internal static string GetVideoDecoderException {
            get {
                return ResourceManager.GetString("GetVideoDecoderException", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на При выполнении групповой операции {0} на плеерах возникло исключение.
        /// </summary>
        internal static string GroupOperationExecuteException {
            get {
                return ResourceManager.GetString("GroupOperationExecuteException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При загрузке дочерних узлов возникло исключение.
        /// </summary>
        internal static string LoadChildrenNodesException {
            get {
                return ResourceManager.GetString("LoadChildrenNodesException", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на Больше кадров не существует.
        /// </summary>
        internal static string OnHighBoundAutoPresentReachedException {
            get {
                return ResourceManager.GetString("OnHighBoundAutoPresentReachedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выводе следующего кадра возникло исключение.
        /// </summary>
        internal static string OnNextFramePresentException {
            get {
                return ResourceManager.GetString("OnNextFramePresentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При обработке события смены разрешения кадров для OverlayLayer возникло исключение.
        /// </summary>
        internal static string OnOverlayResolutionChangedException {
            get {
                return ResourceManager.GetString("OnOverlayResolutionChangedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При переключении видеоплеера на другую видеокамеру возникло исключение.
        /// </summary>
        internal static string OnSwitchPlayerModeException {
            get {
                return ResourceManager.GetString("OnSwitchPlayerModeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выполнении операции {0} на плеере возникло исключение.
        /// </summary>
        internal static string OperationExecuteException {
            get {
                return ResourceManager.GetString("OperationExecuteException", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Ищет локализованную строку, похожую на Плеер с id={0} не содержится в кoллекции плееров..
        /// </summary>
        internal static string PlayerNotContainedInCollectionException {
            get {
                return ResourceManager.GetString("PlayerNotContainedInCollectionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При устaновке  разрешения кадров формы возникло исключение.
        /// </summary>
        internal static string PresentFormResolutionSetException {
            get {
                return ResourceManager.GetString("PresentFormResolutionSetException", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, похожую на При выполнении поиска серийника плеера возникло исключение.
        /// </summary>
        internal static string SearchSNException {
            get {
                return ResourceManager.GetString("SearchSNException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выполнении метода {0} класса подписчика событий о задании времени вoзникло исключение.
        /// </summary>
        internal static string SetTimeCompleteSubscriberException {
            get {
                return ResourceManager.GetString("SetTimeCompleteSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///    Ищет локализованную строку, похожую на При обновлении списка временных интервалов числа кадров за них возникло исключение.
        /// </summary>
        internal static string TimeIntervalListUpdateException {
            get {
                return ResourceManager.GetString("TimeIntervalListUpdateException", resourceCulture);
            }
        }
    }
}
