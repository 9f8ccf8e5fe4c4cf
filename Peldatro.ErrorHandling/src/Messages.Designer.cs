namespace Peldatro.ErrorHandling
{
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
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.ErrorHandling.Messages", typeof(Messages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Ошибка архивации журнала протокола ошибок. Файл: {0}..
        /// </summary>
        internal static string ArchivationError {
            get {
                return ResourceManager.GetString("ArchivationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при архивировании журнала протокола ошибок. Файл: {0}..
        /// </summary>
        internal static string ArchiveCleanError {
            get {
                return ResourceManager.GetString("ArchiveCleanError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При чистке архива журнала протокола ошибок возникла неопределённая ошибка.     ///Код ошибки: {0}                                                                      ///.
        /// </summary>
        internal static string ArchiveCleanErrUnkn {
            get {
                return ResourceManager.GetString("ArchiveCleanErrUnkn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы действительно хотите удалить все сообщения из журнала ошибок?.
        /// </summary>
        internal static string CleanupConfirmationAll {
            get {
                return ResourceManager.GetString("CleanupConfirmationAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение удаления.
        /// </summary>
        internal static string CleanupConfirmationHeader {
            get {
                return ResourceManager.GetString("CleanupConfirmationHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы действительно хотите удалить сообщения из журнала ошибок?.
        /// </summary>
        internal static string CleanupConfirmationPeriod {
            get {
                return ResourceManager.GetString("CleanupConfirmationPeriod", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при архивировании журнала протокола ошибок...
        /// </summary>
        internal static string ErrorLogArchivationErrorMessage {
            get {
                return ResourceManager.GetString("ErrorLogArchivationErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось завершить выполнение процедуры {0} за {1} c. А именно: {2}        ///                                                                      ///Код ошибки: {0} {3}                                                  ///.
        /// </summary>
        internal static string FunctionTimeout {
            get {
                return ResourceManager.GetString("FunctionTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        internal static string HeaderError {
            get {
                return ResourceManager.GetString("HeaderError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уведомление.
        /// </summary>
        internal static string HeaderNotification {
            get {
                return ResourceManager.GetString("HeaderNotification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Успешно.
        /// </summary>
        internal static string HeaderSuccess {
            get {
                return ResourceManager.GetString("HeaderSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный интервал!.
        /// </summary>
        internal static string InvalidInterval {
            get {
                return ResourceManager.GetString("InvalidInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на [Сообщение отсутствует].
        /// </summary>
        internal static string MessageMissing {
            get {
                return ResourceManager.GetString("MessageMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Функция.
        /// </summary>
        internal static string Method {
            get {
                return ResourceManager.GetString("Method", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неопределенная функция.
        /// </summary>
        internal static string NotDefined {
            get {
                return ResourceManager.GetString("NotDefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время выполнения программы произошла неожиданная ошибка.
        ///                                Для устранения причин можно попробовать перезагрузить сервер и/или повторить действие.
        ///                                                
        ///                                Если ошибка повторяется, то, пожалуйста, затребуйте файл журнала ошибок и вышлите его по адресу: {0}, где подробно опишите,  
        ///                                какие действия Вы предпринимали, чтобы она воспроизвелась 
        ///                                (или отошлите файл журнала вместе с ответом на письмо, полученное Вами от почтового робота...
        /// </summary>
        internal static string NotScaryUserMessageText {
            get {
                return ResourceManager.GetString("NotScaryUserMessageText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошла ошибка при восстановлении журнала протокола ошибок. Код ошибки: {0}.
        /// </summary>
        internal static string RefreshError {
            get {
                return ResourceManager.GetString("RefreshError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string like Send report...
        /// </summary>
        internal static string SendReport {
            get {
                return ResourceManager.GetString("SendReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработка ошибки завершена успешно.
        /// </summary>
        internal static string Success {
            get {
                return ResourceManager.GetString("Success", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Архивирование журнала протокола ошибок {0} завершено успешно..
        /// </summary>
        internal static string SuccessfulArchivation {
            get {
                return ResourceManager.GetString("SuccessfulArchivation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чистка архива журнала протокола ошибок {0} завершена успешно..
        /// </summary>
        internal static string SuccessfulArchiveClean {
            get {
                return ResourceManager.GetString("SuccessfulArchiveClean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Версия ПО.
        /// </summary>
        internal static string SWVersion {
            get {
                return ResourceManager.GetString("SWVersion", resourceCulture);
            }
        }
    }
}
