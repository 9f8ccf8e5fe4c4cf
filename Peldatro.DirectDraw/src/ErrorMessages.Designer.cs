namespace Peldatro.DirectDraw {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.DirectDraw.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на ReleaseResources method failed..
        /// </summary>
        internal static string DestroyResourceInvokeException {
            get {
                return ResourceManager.GetString("DestroyResourceInvokeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device registration is required before it can be used.
        /// </summary>
        internal static string DeviceNotRegisterException {
            get {
                return ResourceManager.GetString("DeviceNotRegisterException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DirectX device creation failed..
        /// </summary>
        internal static string Direct3DDeviceCreatingException {
            get {
                return ResourceManager.GetString("Direct3DDeviceCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DirectX device list swap failure.
        /// </summary>
        internal static string Direct3DDevicePresentException {
            get {
                return ResourceManager.GetString("Direct3DDevicePresentException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DirectX device resetting error. Render device is requred new state.
        /// </summary>
        internal static string Direct3DDeviceResetingException {
            get {
                return ResourceManager.GetString("Direct3DDeviceResetingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DirectX plain offscreen surface creation failed..
        /// </summary>
        internal static string Direct3DSurfaceCreatingException {
            get {
                return ResourceManager.GetString("Direct3DSurfaceCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Swap chain creation failed..
        /// </summary>
        internal static string Direct3DSwapChainCreatingException {
            get {
                return ResourceManager.GetString("Direct3DSwapChainCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Display registration is required before it can be used.
        /// </summary>
        internal static string DisplayNotRegisterException {
            get {
                return ResourceManager.GetString("DisplayNotRegisterException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Display registration failed..
        /// </summary>
        internal static string DisplayRegistrationException {
            get {
                return ResourceManager.GetString("DisplayRegistrationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Display unregistration failed..
        /// </summary>
        internal static string DisplayUnRegistrationException {
            get {
                return ResourceManager.GetString("DisplayUnRegistrationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DirectX title image drawing failed..
        /// </summary>
        internal static string DrawTitleException {
            get {
                return ResourceManager.GetString("DrawTitleException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Display surface is NULL..
        /// </summary>
        internal static string NullNecessaryReferenceException {
            get {
                return ResourceManager.GetString("NullNecessaryReferenceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OSD show method failed..
        /// </summary>
        internal static string OSDShowException {
            get {
                return ResourceManager.GetString("OSDShowException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Parent control failed..
        /// </summary>
        internal static string ParentControlSetException {
            get {
                return ResourceManager.GetString("ParentControlSetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to determine the size of the image display area. {0}.
        /// </summary>
        internal static string SetDisplayRectanglesException {
            get {
                return ResourceManager.GetString("SetDisplayRectanglesException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Frame show failed..
        /// </summary>
        internal static string ShowFrameException {
            get {
                return ResourceManager.GetString("ShowFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Plain offscreen surface fill failed..
        /// </summary>
        internal static string SurfaceFillException {
            get {
                return ResourceManager.GetString("SurfaceFillException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Surface back buffer format {0} is not supported..
        /// </summary>
        internal static string UnexpectedBackBufferFormatException {
            get {
                return ResourceManager.GetString("UnexpectedBackBufferFormatException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Unknown source format..
        /// </summary>
        internal static string UnknownSourceFormat {
            get {
                return ResourceManager.GetString("UnknownSourceFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Resetting back and front buffer size failed..
        /// </summary>
        internal static string UpdateSizeException {
            get {
                return ResourceManager.GetString("UpdateSizeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Set video window failed.
        ///{0}.
        /// </summary>
        internal static string VideoWindowSetException {
            get {
                return ResourceManager.GetString("VideoWindowSetException", resourceCulture);
            }
        }
    }
}
