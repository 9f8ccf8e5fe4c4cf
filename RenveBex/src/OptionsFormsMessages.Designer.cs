namespace RenveBex {



/// <summary>
///   Класс ресурса со строгим типом для поиска локализованных строк и прочего.
/// </summary>
// Этот класс был автоматически создан с помощью StronglyTypedResourceBuilder
// с помощью такого средства, как ResGen или Visual Studio.
// Для добавления или удаления члена измените файл .ResX, а затем перезапустите ResGen
// с параметром /str или перестройте свой проект VS.
[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
internal class OptionsFormsMessages {
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal OptionsFormsMessages() {
    }

    /// <summary>
    ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenveBex.OptionsFormsMessages", typeof(OptionsFormsMessages).Assembly);
                resourceMan = temp;
            }
            return resourceMan;
        }
    }
    
    /// <summary>
    ///   Переопределяет свойство CurrentUICulture текущего потока для всех
    ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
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
    ///   Ищет локализованную строку, похожую на Внимание.
    /// </summary>
    internal static string Attention {
        get {
            return ResourceManager.GetString("Attention", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на {0}
    ///Пожалуйста, дождитесь окончания этого процесса..
    /// </summary>
    internal static string CamMovingFormMessage {
        get {
            return ResourceManager.GetString("CamMovingFormMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Удалить устройство {0}?.
    /// </summary>
    internal static string ConfirmRemoveDeviceOptionsForm {
        get {
            return ResourceManager.GetString("ConfirmRemoveDeviceOptionsForm", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Удалить отмеченные устройства?.
    /// </summary>
    internal static string ConfirmRemoveDevicesOptionsForm {
        get {
            return ResourceManager.GetString("ConfirmRemoveDevicesOptionsForm", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Настройки подключения были изменены. Для применения новых настроек необходимо перезапустить программу.
    /// </summary>
    internal static string ConnectionSettingsChangedMessage {
        get {
            return ResourceManager.GetString("ConnectionSettingsChangedMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Устройство недоступно. Ошибка {0}..
    /// </summary>
    internal static string DeviceUnaccessibleOptionsForm {
        get {
            return ResourceManager.GetString("DeviceUnaccessibleOptionsForm", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Отображение ячеек с 0.
    /// </summary>
    internal static string DisplayNumericOptionsForm {
        get {
            return ResourceManager.GetString("DisplayNumericOptionsForm", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Количество возможных подключений для устройства исчерпано. Программа может не вернуть устройство к живой картинке. В случае нарушения отображения, перезагрузите устройство..
    /// </summary>
    internal static string MaxConnectionCountExceeded {
        get {
            return ResourceManager.GetString("MaxConnectionCountExceeded", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Многоканальный режим.
    /// </summary>
    internal static string MultiChannelMode {
        get {
            return ResourceManager.GetString("MultiChannelMode", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Выключить.
    /// </summary>
    internal static string OptionsDisable {
        get {
            return ResourceManager.GetString("OptionsDisable", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Одноканальный режим.
    /// </summary>
    internal static string SingleChannelMode {
        get {
            return ResourceManager.GetString("SingleChannelMode", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Надпись не может быть пустой..
    /// </summary>
    internal static string tbOSDTitleEmptyMessage {
        get {
            return ResourceManager.GetString("tbOSDTitleEmptyMessage", resourceCulture);
        }
    }

    /// <summary>
    ///   Ищет локализованную строку, похожую на Внимание.
    /// </summary>
    internal static string WarningMessage {
        get {
            return ResourceManager.GetString("WarningMessage", resourceCulture);
        }
    }
}
}
