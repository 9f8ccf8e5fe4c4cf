namespace Peldatro.Intercom.Recording {
    using System.Reflection;
    using System.Runtime.CompilerServices;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Для добавления или удаления члена измените файл .ResX, а затем перезапустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        internal Messages() {
        }

        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Intercom.Recording.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        private static global::System.Resources.ResourceManager resourceMan;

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
        private static global::System.Globalization.CultureInfo resourceCulture;

        /// <summary>
        ///   Ищет локализованную строку, подобную &quot;Вам звонили&quot;.
        /// </summary>
        internal static string AnsweredCall {
            get {
                return ResourceManager.GetString("AnsweredCall", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную Запись видеофайла &apos;{0}&apos; удалена из-за превышения лимита доступного дискового пространства. Очищено {1} мегабайт..
        /// </summary>
        internal static string Log_AutoCleanBySizeLimit {
            get {
                return ResourceManager.GetString("Log_AutoCleanBySizeLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную Запись видеофайла &apos;{0}&apos; удалена в соответствии с &quot;Временем хранения&quot;.
        /// </summary>
        internal static string Log_AutoCleanByTimeLimit {
            get {
                return ResourceManager.GetString("Log_AutoCleanByTimeLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную Удалена директория &apos;{0}&apos; из-за отсутствия записей вызовов в ней..
        /// </summary>
        internal static string Log_AutoCleanDeletedDirs {
            get {
                return ResourceManager.GetString("Log_AutoCleanDeletedDirs", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную Удалена запись от {0} {1}..
        /// </summary>
        internal static string Log_AutoCleanDeletedRecords {
            get {
                return ResourceManager.GetString("Log_AutoCleanDeletedRecords", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную В домофон звонили &quot;Вам звонили&quot;.
        /// </summary>
        internal static string MissedCall {
            get {
                return ResourceManager.GetString("MissedCall", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную Запись сохраняется.
        /// </summary>
        internal static string RecordIsBeingSaved {
            get {
                return ResourceManager.GetString("RecordIsBeingSaved", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную (Запись создана по таймауту).
        /// </summary>
        internal static string RManByTimeout {
            get {
                return ResourceManager.GetString("RManByTimeout", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную (Запись создана по запросу пользователя).
        /// </summary>
        internal static string RManByUserRequest {
            get {
                return ResourceManager.GetString("RManByUserRequest", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную наблюдение.
        /// </summary>
        internal static string UserSnapshot {
            get {
                return ResourceManager.GetString("UserSnapshot", resourceCulture);
            }
        }

        /// <summary>
        ///   Ищет локализованную строку, подобную просмотр.
        /// </summary>
        internal static string UserVideo {
            get {
                return ResourceManager.GetString("UserVideo", resourceCulture);
            }
        }
    }
}
