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
internal class MainFormResources {
    private static global::System.Resources.ResourceManager resourceMan;
    private static global::System.Globalization.CultureInfo resourceCulture;
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal MainFormResources() {
    }
    /// <summary>
    ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager {
        get {
            if (object.ReferenceEquals(resourceMan, null)) {
                global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("RenveBex.MainFormResources", typeof(MainFormResources).Assembly);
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
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAlarm_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btAlarm_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAlarm_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btAlarm_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAlarm_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btAlarm_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAlarm_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btAlarm_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAudio_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btAudio_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAudio_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btAudio_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAudio_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btAudio_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btAudio_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btAudio_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btBarrier_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btBarrier_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btBarrier_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btBarrier_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btBarrier_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btBarrier_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btBarrier_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btBarrier_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btGate_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btGate_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btGate_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btGate_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btGate_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btGate_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btGate_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btGate_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btKey_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btKey_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btKey_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btKey_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btKey_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btKey_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btKey_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btKey_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btLamp_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btLamp_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btLamp_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btLamp_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btLamp_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btLamp_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btLamp_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btLamp_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btOutAudio_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btOutAudio_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btOutAudio_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btOutAudio_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btOutAudio_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btOutAudio_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btOutAudio_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btOutAudio_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTalk_ImageClampedMouseOver {
        get {
            object obj = ResourceManager.GetObject("btTalk_ImageClampedMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTalk_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btTalk_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTalk_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btTalk_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTalk_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btTalk_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTalk_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btTalk_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourGroupStartStop_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btTourGroupStartStop_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourGroupStartStop_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btTourGroupStartStop_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourGroupStartStop_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btTourGroupStartStop_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourGroupStartStop_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btTourGroupStartStop_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourStartStop_ImageInactive {
        get {
            object obj = ResourceManager.GetObject("btTourStartStop_ImageInactive", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourStartStop_ImageMouseOver {
        get {
            object obj = ResourceManager.GetObject("btTourStartStop_ImageMouseOver", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourStartStop_ImageNormal {
        get {
            object obj = ResourceManager.GetObject("btTourStartStop_ImageNormal", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
    /// <summary>
    ///   Ищет локализованный ресурс типа System.Drawing.Bitmap.
    /// </summary>
    internal static System.Drawing.Bitmap btTourStartStop_ImagePressed {
        get {
            object obj = ResourceManager.GetObject("btTourStartStop_ImagePressed", resourceCulture);
            return ((System.Drawing.Bitmap)(obj));
        }
    }
}
}
