namespace Peldatro.NSeries {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    class ErrorMessages {
        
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.NSeries.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        
        internal static string CameraMotionDetectionSendErrorException {
            get {
                return ResourceManager.GetString("CameraMotionDetectionSendErrorException", resourceCulture);
            }
        }
        
        internal static string CameraSensorSignalReceivingException {
            get {
                return ResourceManager.GetString("CameraSensorSignalReceivingException", resourceCulture);
            }
        }
        
        internal static string FillCamMACException {
            get {
                return ResourceManager.GetString("FillCamMACException", resourceCulture);
            }
        }
        
        internal static string MotionDetectionProcessingException {
            get {
                return ResourceManager.GetString("MotionDetectionProcessingException", resourceCulture);
            }
        }
        
        internal static string SensorDataProcessingException {
            get {
                return ResourceManager.GetString("SensorDataProcessingException", resourceCulture);
            }
        }
        
        internal static string GetVideoConfigConnectException {
            get {
                return ResourceManager.GetString("GetVideoConfigConnectException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid parameter value: {0} (value: {1}).
        /// </summary>
        internal static string ChangeVideoFormatStreamRequestingException {
            get {
                return ResourceManager.GetString("ChangeVideoFormatStreamRequestingException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на The device did not respond within the specified timeout {0} ({1}).
        /// </summary>
        internal static string DeviceConnectTimeoutException {
            get {
                return ResourceManager.GetString("DeviceConnectTimeoutException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на The device response does not contain the required parameter: {0} (parameter: {1}).
        /// </summary>
        internal static string DeviceResponseNotContainParamException {
            get {
                return ResourceManager.GetString("DeviceResponseNotContainParamException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на An error occurred while receiving the frame: {0}.
        /// </summary>
        internal static string FrameReceivingException {
            get {
                return ResourceManager.GetString("FrameReceivingException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на An error occurred while retrieving the list of devices available on the network: {0}.
        /// </summary>
        internal static string GetAvailableCamerasListException {
            get {
                return ResourceManager.GetString("GetAvailableCamerasListException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на An error occurred while retrieving the camera parameters sensor: {0}.
        /// </summary>
        internal static string GetMegaPixelSettingException {
            get {
                return ResourceManager.GetString("GetMegaPixelSettingException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Invalid Image Settings : {0}.
        /// </summary>
        internal static string ImageSettingsOutOfRangeException {
            get {
                return ResourceManager.GetString("ImageSettingsOutOfRangeException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на An error occurred while loading the firmware: the file is incompatible with this device: {0}.
        /// </summary>
        internal static string IncompatibleFirmwareFileException {
            get {
                return ResourceManager.GetString("IncompatibleFirmwareFileException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error creating motion detector: {0}.
        /// </summary>
        internal static string MotionDetectorRecreationError {
            get {
                return ResourceManager.GetString("MotionDetectorRecreationError", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to determine FPS options {0}.
        /// </summary>
        internal static string NoFrameRateValuesException {
            get {
                return ResourceManager.GetString("NoFrameRateValuesException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error parsing bitrate: {0}.
        /// </summary>
        internal static string ParseBitrateException {
            get {
                return ResourceManager.GetString("ParseBitrateException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error parsing frame rate: {0}.
        /// </summary>
        internal static string ParseFrameRateException {
            get {
                return ResourceManager.GetString("ParseFrameRateException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error parsing quality: {0}.
        /// </summary>
        internal static string ParseQualityException {
            get {
                return ResourceManager.GetString("ParseQualityException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на An error occurred while setting the event motion detector for the device: {0}.
        /// </summary>
        internal static string SetMotionDetectorEventsException {
            get {
                return ResourceManager.GetString("SetMotionDetectorEventsException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Parse error: version system {0}.
        /// </summary>
        internal static string SysVerParseException {
            get {
                return ResourceManager.GetString("SysVerParseException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to initialize audio handler to transmit the audio stream: {0}.
        /// </summary>
        internal static string TalkHandlerInitException {
            get {
                return ResourceManager.GetString("TalkHandlerInitException", resourceCulture);
            }
        }
        /// <summary>
        ///   Ищет локализованную строку, похожую на An error variable &apos;SettingsType&apos; value &lt;{0}&gt;.
        /// </summary>
        internal static string UnknownSettingsTypeException {
            get {
                return ResourceManager.GetString("UnknownSettingsTypeException", resourceCulture);
            }
        }
    }
}
