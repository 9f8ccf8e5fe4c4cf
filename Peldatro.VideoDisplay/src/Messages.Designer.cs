namespace Peldatro.VideoDisplay {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс был автоматически создан при помощи StronglyTypedResourceBuilder.
    // Класс был создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.VideoDisplay.Messages", typeof(Messages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Wrong method call. Clients must not call this method while CorrectRenderTarget is false.
        /// </summary>
        internal static string ClearingWindowClientArea {
            get {
                return ResourceManager.GetString("ClearingWindowClientArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Displayed area is beyond the render-target boundaries..
        /// </summary>
        internal static string DisplayedAreaExtendsBeyondRenderTarget {
            get {
                return ResourceManager.GetString("DisplayedAreaExtendsBeyondRenderTarget", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Displayed area is beyond the video frame boundaries..
        /// </summary>
        internal static string DisplayedAreaExtendsBeyondVideoFrame {
            get {
                return ResourceManager.GetString("DisplayedAreaExtendsBeyondVideoFrame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error while displaying video frame..
        /// </summary>
        internal static string DisplayVideoFrameError {
            get {
                return ResourceManager.GetString("DisplayVideoFrameError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exception occured while drawing title..
        /// </summary>
        internal static string DrawTitleException {
            get {
                return ResourceManager.GetString("DrawTitleException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на One of the necessary references is null - {0}, object disposed? DisplayPanel is null? Frame obtained from having been lost device?.
        /// </summary>
        internal static string NullNecessaryReferenceException {
            get {
                return ResourceManager.GetString("NullNecessaryReferenceException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exception occured while showing OSD..
        /// </summary>
        internal static string OSDShowException {
            get {
                return ResourceManager.GetString("OSDShowException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exception occured while connecting to parent control..
        /// </summary>
        internal static string ParentControlSetException {
            get {
                return ResourceManager.GetString("ParentControlSetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Render target needs to be recreated in cases that are described here: http://msdn.microsoft.com/en-us/library/dn897213(v=VS.85).aspx.
        /// </summary>
        internal static string RenderTargetRecreationRequired {
            get {
                return ResourceManager.GetString("RenderTargetRecreationRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error while resizing render target..
        /// </summary>
        internal static string RenderTargetResizeError {
            get {
                return ResourceManager.GetString("RenderTargetResizeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Render-target size is not compatible with the client size of the parent window..
        /// </summary>
        internal static string RenderTargetSizeMismatchesWindowClientSize {
            get {
                return ResourceManager.GetString("RenderTargetSizeMismatchesWindowClientSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error while displaying video frame..
        /// </summary>
        internal static string ShowFrameException {
            get {
                return ResourceManager.GetString("ShowFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Exception occured while binding to window..
        /// </summary>
        internal static string VideoWindowSetException {
            get {
                return ResourceManager.GetString("VideoWindowSetException", resourceCulture);
            }
        }
    }
}
