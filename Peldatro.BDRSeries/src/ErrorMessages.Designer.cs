namespace Peldatro.BDRSeries {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и прочего.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.BDRSeries.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на На запрос устройства по URI: {0} получен неверный код возврата: 0x{1}.
        /// </summary>
        internal static string BadReturnCodeInDeviceResponseException {
            get {
                return ResourceManager.GetString("BadReturnCodeInDeviceResponseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка загрузки конфигурации устройства {0}.
        /// </summary>
        internal static string DeviceConfigurationLoadException {
            get {
                return ResourceManager.GetString("DeviceConfigurationLoadException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Специфический метод перезагрузки сети устройства {0} ({1}) не определен.
        /// </summary>
        internal static string DeviceNetworkRestartNotSpecified {
            get {
                return ResourceManager.GetString("DeviceNetworkRestartNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Команда перезагрузки устройства {0} ({1}) не определена.
        /// </summary>
        internal static string DeviceRebootCommandNotSpecified {
            get {
                return ResourceManager.GetString("DeviceRebootCommandNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ответ на запрос устройства по пути {0} не содержит код возврата..
        /// </summary>
        internal static string DeviceResponseNotContainsReturnCodeException {
            get {
                return ResourceManager.GetString("DeviceResponseNotContainsReturnCodeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Специфический метод сброса параметров устройства {0} ({1}) на установки по умолчанию не определен.
        /// </summary>
        internal static string DeviceSetDefaultParametersNotSpecified {
            get {
                return ResourceManager.GetString("DeviceSetDefaultParametersNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка обновления основного шлюза {0}..
        /// </summary>
        internal static string GatewayUpdateFailException {
            get {
                return ResourceManager.GetString("GatewayUpdateFailException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке остановить RTSP-источник канала {0} устройства {1}.
        /// </summary>
        internal static string PauseRtspSourceException {
            get {
                return ResourceManager.GetString("PauseRtspSourceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка запуска воспроизведения видеовйзаписей на устройстве {0} с {1}.
        /// </summary>
        internal static string PlaybackStartException {
            get {
                return ResourceManager.GetString("PlaybackStartException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке перезапустить RTSP-источник канала {0} устройства {1}.
        /// </summary>
        internal static string RestartRtspSourceException {
            get {
                return ResourceManager.GetString("RestartRtspSourceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при попытке возобнавить RTSP-источник канала {0} устройства {1}.
        /// </summary>
        internal static string ResumeRtspSourceException {
            get {
                return ResourceManager.GetString("ResumeRtspSourceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка авторизации на устройстве. Параметры подключения: {5}@{0}:{1}/{2}. MAC-адрес: {3}. (1) авторизация с поомощью ip-адреса, (2) авторизация с поомощью MAC адреса {4}.&#xD;&#xA;.
        /// </summary>
        internal static string UnsuccessfulDeviceAuthenticateException {
            get {
                return ResourceManager.GetString("UnsuccessfulDeviceAuthenticateException", resourceCulture);
            }
        }
    }
}
