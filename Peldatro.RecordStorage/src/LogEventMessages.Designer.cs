namespace Peldatro.RecordStorage {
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
    class LogEventMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LogEventMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшируемый экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.RecordStorage.LogEventMessages", typeof(LogEventMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Выполняется очистка каталога {0}, режим {1}.
        /// </summary>
        internal static string AutoCleanRunEvent {
            get {
                return ResourceManager.GetString("AutoCleanRunEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очистка каталога {0}, режим {1} закончена.
        /// </summary>
        internal static string AutoCleanStopEvent {
            get {
                return ResourceManager.GetString("AutoCleanStopEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из каталога {0} удалено файлов: {1}.
        /// </summary>
        internal static string CleanEvent {
            get {
                return ResourceManager.GetString("CleanEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Из каталога {0} удалено файлов: {1},  объемом: {2} мегабайт.
        /// </summary>
        internal static string CleanEventWithSize {
            get {
                return ResourceManager.GetString("CleanEventWithSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выполняется регистрация потерянных файлов, каталог {0}.
        /// </summary>
        internal static string RegisterLostFilesRunEvent {
            get {
                return ResourceManager.GetString("RegisterLostFilesRunEvent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Завершение регистрации потерянных файлов, каталог {0}, продолжительность {1} секунд.
        /// </summary>
        internal static string RegisterLostFilesStopEvent {
            get {
                return ResourceManager.GetString("RegisterLostFilesStopEvent", resourceCulture);
            }
        }
    }
}
