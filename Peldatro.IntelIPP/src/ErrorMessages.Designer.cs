namespace Peldatro.IntelIPP {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.IntelIPP.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Ошибка выполнения метода Intel IPP {0}: {1}..
        /// </summary>
        internal static string FunctionFailedException {
            get {
                return ResourceManager.GetString("FunctionFailedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка выполнения функции копирования изображения Intel IPP для [w={0};h={1}]..
        /// </summary>
        internal static string ImageCopyException {
            get {
                return ResourceManager.GetString("ImageCopyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка выполнения функции изменения размера и преобразования пиксельного формата изображения Intel IPP для [srcW={0};srcH={1};dstW={2};dstH={3};interpol={4}]..
        /// </summary>
        internal static string ImageResizeAndConvertException {
            get {
                return ResourceManager.GetString("ImageResizeAndConvertException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка выполнения функции изменения размера изображения Intel IPP для [srcW={0};srcH={1};dstW={2};dstH={3};interpol={4}]..
        /// </summary>
        internal static string ImageResizeException {
            get {
                return ResourceManager.GetString("ImageResizeException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка инициализации изменителя размера изображения Intel IPP для [srcW={0};srcH={1};dstW={2};dstH={3};interpol={4}]..
        /// </summary>
        internal static string ImageResizerAndConverterInitException {
            get {
                return ResourceManager.GetString("ImageResizerAndConverterInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка инициализации изменителя размера изображения Intel IPP для [srcW={0};srcH={1};dstW={2};dstH={3};interpol={4}]..
        /// </summary>
        internal static string ImageResizerInitException {
            get {
                return ResourceManager.GetString("ImageResizerInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка выполнения функции установки значения пиксела Intel IPP для [w={0};h={1}]..
        /// </summary>
        internal static string ImageSetException {
            get {
                return ResourceManager.GetString("ImageSetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неподдерживаемое преобразования пиксельного формата изображения Intel IPP из {0} в {1} для [w={2};h={3}]..
        /// </summary>
        internal static string PixelFormatConversionNotSupportedException {
            get {
                return ResourceManager.GetString("PixelFormatConversionNotSupportedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка инициализации преобразователя пиксельного формата изображения Intel IPP из {0} в {1} для [w={2};h={3}]..
        /// </summary>
        internal static string PixelFormatConverterInitException {
            get {
                return ResourceManager.GetString("PixelFormatConverterInitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка выполнения функции преобразования пиксельного формата изображения Intel IPP из {0} в {1} для [w={2};h={3}]..
        /// </summary>
        internal static string PixelFormatConvertException {
            get {
                return ResourceManager.GetString("PixelFormatConvertException", resourceCulture);
            }
        }
    }
}
