namespace Peldatro.IPVisorMultiplayer {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.IPVisorMultiplayer.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Невозможно добавить виртуальную камеру.
        /// </summary>
        internal static string AddVirtualCamerasException {
            get {
                return ResourceManager.GetString("AddVirtualCamerasException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выполнена команда поиска записей в IP-камере {0}..
        /// </summary>
        internal static string AsyncFileLoaderCameraSearchException {
            get {
                return ResourceManager.GetString("AsyncFileLoaderCameraSearchException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При вызове метода {0} произошла ошибка в работе делегата для ведения лога. Возможно, что журнал работы приложения заполнен..
        /// </summary>
        internal static string AsyncFileLoaderCompleteSubscriberException {
            get {
                return ResourceManager.GetString("AsyncFileLoaderCompleteSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка подготовки потоков задач к выполнению..
        /// </summary>
        internal static string AsyncFileLoaderPrepareTasksException {
            get {
                return ResourceManager.GetString("AsyncFileLoaderPrepareTasksException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При вызове метода {0} для IP-камеры {1} произошла ошибка в работе делегата для ведения лога. Возможно, что журнал работы приложения заполнен..
        /// </summary>
        internal static string AsyncFileLoaderProgressSubscriberException {
            get {
                return ResourceManager.GetString("AsyncFileLoaderProgressSubscriberException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при запуске потоков задач.
        /// </summary>
        internal static string AsyncFileLoaderStartTasksException {
            get {
                return ResourceManager.GetString("AsyncFileLoaderStartTasksException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при выполнении резервного копирования.
        /// </summary>
        internal static string BackupOperationException {
            get {
                return ResourceManager.GetString("BackupOperationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Невозможно обновить данные после предварительного поиска записей..
        /// </summary>
        internal static string RefreshCurrentDataException {
            get {
                return ResourceManager.GetString("RefreshCurrentDataException", resourceCulture);
            }
        }
    }
}
