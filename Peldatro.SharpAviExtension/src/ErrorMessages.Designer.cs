namespace Peldatro.SharpAviExtension {


    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и перезапустите ResGen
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.SharpAviExtension.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Не удалось проверить дополнительный аудиопоток (streamId={0}) в файле {1}: файл является основным или используется другой задачей.
        /// </summary>
        internal static string CheckAudioStreamException {
            get {
                return ResourceManager.GetString("CheckAudioStreamException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось проверить дополнительный видеопоток в файле {0}: файл является основным или используется другой задачей.
        /// </summary>
        internal static string CheckVideoStreamException {
            get {
                return ResourceManager.GetString("CheckVideoStreamException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось проверить запись в файл: файл является основным или используется другой задачей.
        /// </summary>
        internal static string CheckWriterException {
            get {
                return ResourceManager.GetString("CheckWriterException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка использования пустой ссылки при выполнении метода: {0}.
        /// </summary>
        internal static string NullReferenceExceptionMessage {
            get {
                return ResourceManager.GetString("NullReferenceExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер раздела тэга {0} составляет {1} байт, а должен быть равным {2} байт.
        /// </summary>
        internal static string UnexpectedChunkSizeException {
            get {
                return ResourceManager.GetString("UnexpectedChunkSizeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось записать аудиокадр в дополнительный аудиопоток (streamId={1}) файла {0}.
        /// </summary>
        internal static string WriteAudioFrameException {
            get {
                return ResourceManager.GetString("WriteAudioFrameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось записать видеокадр в дополнительный видеопоток файла {0}.
        /// </summary>
        internal static string WriteVideoFrameException {
            get {
                return ResourceManager.GetString("WriteVideoFrameException", resourceCulture);
            }
        }
    }
}
