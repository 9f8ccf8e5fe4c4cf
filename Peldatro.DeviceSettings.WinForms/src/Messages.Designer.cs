namespace Peldatro.DeviceSettings.WinForms {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.DeviceSettings.WinForms.Messages", typeof(Messages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Окно.
        /// </summary>
        internal static string Area {
            get {
                return ResourceManager.GetString("Area", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детектор.
        /// </summary>
        internal static string Detector {
            get {
                return ResourceManager.GetString("Detector", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дважды щелкните onо, чтобы изменить имя тура
        ///..
        /// </summary>
        internal static string EditTourNameToolTip {
            get {
                return ResourceManager.GetString("EditTourNameToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чтобы получить/установить пресеты, введите логин и пароль к камере.
        /// </summary>
        internal static string EnterUserAndPass {
            get {
                return ResourceManager.GetString("EnterUserAndPass", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Если Вы не хотите менять пароль оставьте поле &quot;Новый пароль&quot; пустым..
        /// </summary>
        internal static string InCaseOfNotChangingPasswordMessage {
            get {
                return ResourceManager.GetString("InCaseOfNotChangingPasswordMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новый пресет.
        /// </summary>
        internal static string NewPresetDefaultName {
            get {
                return ResourceManager.GetString("NewPresetDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Новый тур.
        /// </summary>
        internal static string NewTourDefaultName {
            get {
                return ResourceManager.GetString("NewTourDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Область с внешней стороны поля зрения камеры не могут редактироваться.
        ///Очистите границы областей.
        /// </summary>
        internal static string OnAreaBorderIntersect {
            get {
                return ResourceManager.GetString("OnAreaBorderIntersect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите удалить пресет &quot;{0}&quot;?.
        /// </summary>
        internal static string OnDeletePreset {
            get {
                return ResourceManager.GetString("OnDeletePreset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите удалить пресет &quot;{1}&quot; из тура &quot;{0}&quot;?.
        /// </summary>
        internal static string OnDeletePresetFromTour {
            get {
                return ResourceManager.GetString("OnDeletePresetFromTour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы уверены, что хотите удалить тур &quot;{0}&quot;?.
        /// </summary>
        internal static string OnDeleteTour {
            get {
                return ResourceManager.GetString("OnDeleteTour", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пресет &quot;{0}&quot; не существует. Используйте функцию создания пресета для добавления нового.
        /// </summary>
        internal static string OnNotExistsMissingPreset {
            get {
                return ResourceManager.GetString("OnNotExistsMissingPreset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Введите название пресета.
        /// </summary>
        internal static string SetPresetCaption {
            get {
                return ResourceManager.GetString("SetPresetCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные получены.
        /// </summary>
        internal static string UserRequestTitle {
            get {
                return ResourceManager.GetString("UserRequestTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание.
        /// </summary>
        internal static string WarningTitle {
            get {
                return ResourceManager.GetString("WarningTitle", resourceCulture);
            }
        }
    }
}
