namespace Peldatro.Dravinia {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogMessages() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Dravinia.LogMessages", typeof(LogMessages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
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
        ///   Ищет локализованную строку, похожую на Add audio stream: \FileName: {0}\WaveFormat.Channels: {2}\WaveFormat.BitsPerSample: {3}\WaveFormat.AvgBytesPerSec: {4}\WaveFormat.SampleRate: {5}\WaveFormat.Duration: {6}\WaveFormat.FormatTag: {1}\StreamId: {7}.
        /// </summary>
        internal static string Log_AddAudioStream {
            get {
                return ResourceManager.GetString("Log_AddAudioStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Add subtitle stream: \FileName: {0}\StreamId: {1}.
        /// </summary>
        internal static string Log_AddSubtitleStream {
            get {
                return ResourceManager.GetString("Log_AddSubtitleStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Add video stream: \FileName: {0}\Width: {1}\Height: {2}\Compression: {3}\Fps: {4}.
        /// </summary>
        internal static string Log_AddVideoStream {
            get {
                return ResourceManager.GetString("Log_AddVideoStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File closed: \FileName: {0}.
        /// </summary>
        internal static string Log_CloseFile {
            get {
                return ResourceManager.GetString("Log_CloseFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на File opened: \FileName: {0}.
        /// </summary>
        internal static string Log_OpenFile {
            get {
                return ResourceManager.GetString("Log_OpenFile", resourceCulture);
            }
        }
    }
}
