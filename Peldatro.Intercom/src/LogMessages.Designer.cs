namespace Peldatro.Intercom {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс был автоматически создан классом StronglyTypedResourceBuilder
    // при помощи такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogMessages() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Intercom.LogMessages", typeof(LogMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Resetting thumbnail loader process.
        /// </summary>
        internal static string ResettingThumbLoader {
            get {
                return ResourceManager.GetString("ResettingThumbLoader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на SD card search results: {0}.
        /// </summary>
        internal static string SDCardSearchResults {
            get {
                return ResourceManager.GetString("SDCardSearchResults", resourceCulture);
            }
        }
        
        internal static string RManBufVideoRecordingThreadName {
            get {
                return ResourceManager.GetString("RManBufVideoRecordingThreadName", resourceCulture);
            }
        }
        
        internal static string RManWriteAudioFramePerfCounter {
            get {
                return ResourceManager.GetString("RManWriteAudioFramePerfCounter", resourceCulture);
            }
        }
        
        internal static string RManWriteReverseAudioFramePerfCounter {
            get {
                return ResourceManager.GetString("RManWriteReverseAudioFramePerfCounter", resourceCulture);
            }
        }
        
        internal static string RManWriteVideoFramePerfCounter {
            get {
                return ResourceManager.GetString("RManWriteVideoFramePerfCounter", resourceCulture);
            }
        }
    }
}
