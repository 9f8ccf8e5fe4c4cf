namespace Peldatro.CamSearch {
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
    public class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.CamSearch.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при добавлении поисковика {0}!.
        /// </summary>
        public static string AddSearcherException {
            get {
                return ResourceManager.GetString("AddSearcherException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка вызова обработчика событий завершения поиска устройств!.
        /// </summary>
        public static string BackgroundSearchTimerTickException {
            get {
                return ResourceManager.GetString("BackgroundSearchTimerTickException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось вызвать обработку события завершения поиска устройств!.
        /// </summary>
        public static string CompletedDeviceSearchCallbackException {
            get {
                return ResourceManager.GetString("CompletedDeviceSearchCallbackException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При создании информации об устройстве {0} произошла ошибка!.
        /// </summary>
        public static string CreateDeviceInfoException {
            get {
                return ResourceManager.GetString("CreateDeviceInfoException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось отправить сообщение на поиск устройства {0}, процесс закончен!.
        /// </summary>
        public static string DeviceFinderIsBusyException {
            get {
                return ResourceManager.GetString("DeviceFinderIsBusyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при добавлении устройства!.
        /// </summary>
        public static string DeviceFoundCallbackException {
            get {
                return ResourceManager.GetString("DeviceFoundCallbackException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не найдено устройство с MAC-адресом {0}!.
        /// </summary>
        public static string DeviceModelCannotBeAdded {
            get {
                return ResourceManager.GetString("DeviceModelCannotBeAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при поиске устройства с MAC-адресом {0}!.
        /// </summary>
        public static string DeviceModelFindingException {
            get {
                return ResourceManager.GetString("DeviceModelFindingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обнаружено устройство с неизвестной серией {0}.
        /// </summary>
        public static string DeviceSeriesUnknowException {
            get {
                return ResourceManager.GetString("DeviceSeriesUnknowException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить порт управления устройством по MAC-адресу. Обнаружено устройство с MAC-адресом {0}!.
        /// </summary>
        public static string FindDeviceException {
            get {
                return ResourceManager.GetString("FindDeviceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При получении списка каналов устройства {0} произошла ошибка!.
        /// </summary>
        public static string GetDeviceChannelsException {
            get {
                return ResourceManager.GetString("GetDeviceChannelsException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При получении ссылки устройства {0} (MAC: {1}) произошла ошибка!.
        /// </summary>
        public static string RestoreDeviceException {
            get {
                return ResourceManager.GetString("RestoreDeviceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при запуске поиска устройств!.
        /// </summary>
        public static string StartSearchException {
            get {
                return ResourceManager.GetString("StartSearchException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при остановке поиска устройств!.
        /// </summary>
        public static string StopSearchException {
            get {
                return ResourceManager.GetString("StopSearchException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось подключиться к серверу открытого VPN и получить метку синхронизации!.
        /// </summary>
        public static string VpnSearchException {
            get {
                return ResourceManager.GetString("VpnSearchException", resourceCulture);
            }
        }
    }
}
