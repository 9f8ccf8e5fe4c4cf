namespace Peldatro.NVR {
    /// <summary>
    ///   Класс ресурса со строковыми ресурсами, предназначенный для поиска локализованных строк и т.д.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.NVR.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        
        internal static string DeviceConnectTimeoutException {
            get {
                return ResourceManager.GetString("DeviceConnectTimeoutException", resourceCulture);
            }
        }
        
        internal static string MaintenanceDeviceNotConnectException {
            get {
                return ResourceManager.GetString("MaintenanceDeviceNotConnectException", resourceCulture);
            }
        }
        
        internal static string MissingSearchEventSubcriberException {
            get {
                return ResourceManager.GetString("MissingSearchEventSubcriberException", resourceCulture);
            }
        }
        
        internal static string ModelAssemblyNotFoundException {
            get {
                return ResourceManager.GetString("ModelAssemblyNotFoundException", resourceCulture);
            }
        }
        
        internal static string NotActiveChannelException {
            get {
                return ResourceManager.GetString("NotActiveChannelException", resourceCulture);
            }
        }
        
        internal static string NVRSyncFindException {
            get {
                return ResourceManager.GetString("NVRSyncFindException", resourceCulture);
            }
        }
        
        internal static string OnEventHandlingException {
            get {
                return ResourceManager.GetString("OnEventHandlingException", resourceCulture);
            }
        }
        
        internal static string SearchAlreadyInProgressException {
            get {
                return ResourceManager.GetString("SearchAlreadyInProgressException", resourceCulture);
            }
        }
    }
}
