namespace Peldatro.Intercom.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.Intercom.Properties.Resources", typeof(Resources).Assembly);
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
        
        internal static System.Drawing.Bitmap _01_Over {
            get {
                object obj = ResourceManager.GetObject("_01_Over", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _01_Pressed {
            get {
                object obj = ResourceManager.GetObject("_01_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _02_Over {
            get {
                object obj = ResourceManager.GetObject("_02_Over", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _02_Pressed {
            get {
                object obj = ResourceManager.GetObject("_02_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _03_Over {
            get {
                object obj = ResourceManager.GetObject("_03_Over", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _03_Pressed {
            get {
                object obj = ResourceManager.GetObject("_03_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _04_Over {
            get {
                object obj = ResourceManager.GetObject("_04_Over", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _04_Pressed {
            get {
                object obj = ResourceManager.GetObject("_04_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _05_Over {
            get {
                object obj = ResourceManager.GetObject("_05_Over", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _05_Pressed {
            get {
                object obj = ResourceManager.GetObject("_05_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _08_Over {
            get {
                object obj = ResourceManager.GetObject("_08_Over", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap _08_Pressed {
            get {
                object obj = ResourceManager.GetObject("_08_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Acutance {
            get {
                object obj = ResourceManager.GetObject("Acutance", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AddInactive {
            get {
                object obj = ResourceManager.GetObject("AddInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AddNormal {
            get {
                object obj = ResourceManager.GetObject("AddNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AddOver {
            get {
                object obj = ResourceManager.GetObject("AddOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AddPressed {
            get {
                object obj = ResourceManager.GetObject("AddPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmInactive {
            get {
                object obj = ResourceManager.GetObject("AlarmInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmInactiveForSmall {
            get {
                object obj = ResourceManager.GetObject("AlarmInactiveForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmNormal {
            get {
                object obj = ResourceManager.GetObject("AlarmNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmNormalForSmall {
            get {
                object obj = ResourceManager.GetObject("AlarmNormalForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmOver {
            get {
                object obj = ResourceManager.GetObject("AlarmOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmOverForSmall {
            get {
                object obj = ResourceManager.GetObject("AlarmOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmPressed {
            get {
                object obj = ResourceManager.GetObject("AlarmPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmPressedForSmall {
            get {
                object obj = ResourceManager.GetObject("AlarmPressedForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmPressedOver {
            get {
                object obj = ResourceManager.GetObject("AlarmPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap AlarmPressedOverForSmall {
            get {
                object obj = ResourceManager.GetObject("AlarmPressedOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap audio_volume_high2 {
            get {
                object obj = ResourceManager.GetObject("audio_volume_high2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap audio_volume_muted2 {
            get {
                object obj = ResourceManager.GetObject("audio_volume_muted2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BackInactive {
            get {
                object obj = ResourceManager.GetObject("BackInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BackNormal {
            get {
                object obj = ResourceManager.GetObject("BackNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BackOver {
            get {
                object obj = ResourceManager.GetObject("BackOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BackPressed {
            get {
                object obj = ResourceManager.GetObject("BackPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersInactive {
            get {
                object obj = ResourceManager.GetObject("BarriersInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersInactiveForSmall {
            get {
                object obj = ResourceManager.GetObject("BarriersInactiveForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersNormal {
            get {
                object obj = ResourceManager.GetObject("BarriersNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersNormalForSmall {
            get {
                object obj = ResourceManager.GetObject("BarriersNormalForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersOver {
            get {
                object obj = ResourceManager.GetObject("BarriersOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersOverForSmall {
            get {
                object obj = ResourceManager.GetObject("BarriersOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersPressed {
            get {
                object obj = ResourceManager.GetObject("BarriersPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersPressedForSmall {
            get {
                object obj = ResourceManager.GetObject("BarriersPressedForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersPressedOver {
            get {
                object obj = ResourceManager.GetObject("BarriersPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap BarriersPressedOverForSmall {
            get {
                object obj = ResourceManager.GetObject("BarriersPressedOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream bell {
            get {
                return ResourceManager.GetStream("bell", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap Brightness {
            get {
                object obj = ResourceManager.GetObject("Brightness", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CalendarLeft {
            get {
                object obj = ResourceManager.GetObject("CalendarLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CalendarRecord30x23 {
            get {
                object obj = ResourceManager.GetObject("CalendarRecord30x23", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CalendarRecord32x32 {
            get {
                object obj = ResourceManager.GetObject("CalendarRecord32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CalendarRecord64x64 {
            get {
                object obj = ResourceManager.GetObject("CalendarRecord64x64", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CalendarRedFrame {
            get {
                object obj = ResourceManager.GetObject("CalendarRedFrame", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CalendarRedFrame30x23 {
            get {
                object obj = ResourceManager.GetObject("CalendarRedFrame30x23", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CalendarRight {
            get {
                object obj = ResourceManager.GetObject("CalendarRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CallmissedGrayNormal {
            get {
                object obj = ResourceManager.GetObject("CallmissedGrayNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CallmissedNormal {
            get {
                object obj = ResourceManager.GetObject("CallmissedNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CallmissedOver {
            get {
                object obj = ResourceManager.GetObject("CallmissedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CallmissedPressed {
            get {
                object obj = ResourceManager.GetObject("CallmissedPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CloseNormal {
            get {
                object obj = ResourceManager.GetObject("CloseNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap CloseOver {
            get {
                object obj = ResourceManager.GetObject("CloseOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ClosePressed {
            get {
                object obj = ResourceManager.GetObject("ClosePressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Contrast {
            get {
                object obj = ResourceManager.GetObject("Contrast", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] DoorBell {
            get {
                object obj = ResourceManager.GetObject("DoorBell", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ExitNormal {
            get {
                object obj = ResourceManager.GetObject("ExitNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ExitOver {
            get {
                object obj = ResourceManager.GetObject("ExitOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Forall {
            get {
                object obj = ResourceManager.GetObject("Forall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Forall_Over {
            get {
                object obj = ResourceManager.GetObject("Forall_Over", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Forall_Pressed {
            get {
                object obj = ResourceManager.GetObject("Forall_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameHorisontalNormal {
            get {
                object obj = ResourceManager.GetObject("FrameHorisontalNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameHorisontalOver {
            get {
                object obj = ResourceManager.GetObject("FrameHorisontalOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameHorisontalPressed {
            get {
                object obj = ResourceManager.GetObject("FrameHorisontalPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameTopBottom {
            get {
                object obj = ResourceManager.GetObject("FrameTopBottom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameTopBottom_transparent {
            get {
                object obj = ResourceManager.GetObject("FrameTopBottom_transparent", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameVerticalNormal {
            get {
                object obj = ResourceManager.GetObject("FrameVerticalNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameVerticalOver {
            get {
                object obj = ResourceManager.GetObject("FrameVerticalOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap FrameVerticalPressed {
            get {
                object obj = ResourceManager.GetObject("FrameVerticalPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Gamma {
            get {
                object obj = ResourceManager.GetObject("Gamma", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesInactive {
            get {
                object obj = ResourceManager.GetObject("GatesInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesInactiveForSmall {
            get {
                object obj = ResourceManager.GetObject("GatesInactiveForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesNormal {
            get {
                object obj = ResourceManager.GetObject("GatesNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesNormalForSmall {
            get {
                object obj = ResourceManager.GetObject("GatesNormalForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesOver {
            get {
                object obj = ResourceManager.GetObject("GatesOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesOverForSmall {
            get {
                object obj = ResourceManager.GetObject("GatesOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesPressed {
            get {
                object obj = ResourceManager.GetObject("GatesPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesPressedForSmall {
            get {
                object obj = ResourceManager.GetObject("GatesPressedForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesPressedOver {
            get {
                object obj = ResourceManager.GetObject("GatesPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap GatesPressedOverForSmall {
            get {
                object obj = ResourceManager.GetObject("GatesPressedOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Hue {
            get {
                object obj = ResourceManager.GetObject("Hue", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IconWindowJournal {
            get {
                object obj = ResourceManager.GetObject("IconWindowJournal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IncomingCallIcon {
            get {
                object obj = ResourceManager.GetObject("IncomingCallIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomAddInactive {
            get {
                object obj = ResourceManager.GetObject("IntercomAddInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomAddNormal {
            get {
                object obj = ResourceManager.GetObject("IntercomAddNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomAddOver {
            get {
                object obj = ResourceManager.GetObject("IntercomAddOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomAddPressed {
            get {
                object obj = ResourceManager.GetObject("IntercomAddPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomDelInactive {
            get {
                object obj = ResourceManager.GetObject("IntercomDelInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomDellPressed {
            get {
                object obj = ResourceManager.GetObject("IntercomDellPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomDelNormal {
            get {
                object obj = ResourceManager.GetObject("IntercomDelNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomDelOver {
            get {
                object obj = ResourceManager.GetObject("IntercomDelOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomEditInactive {
            get {
                object obj = ResourceManager.GetObject("IntercomEditInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomEditNormal {
            get {
                object obj = ResourceManager.GetObject("IntercomEditNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomEditOver {
            get {
                object obj = ResourceManager.GetObject("IntercomEditOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap IntercomEditPressed {
            get {
                object obj = ResourceManager.GetObject("IntercomEditPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap JournalInactive {
            get {
                object obj = ResourceManager.GetObject("JournalInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap JournalNormal {
            get {
                object obj = ResourceManager.GetObject("JournalNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap JournalOver {
            get {
                object obj = ResourceManager.GetObject("JournalOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap JournalPressed {
            get {
                object obj = ResourceManager.GetObject("JournalPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap JournalPressedOver {
            get {
                object obj = ResourceManager.GetObject("JournalPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampInactive {
            get {
                object obj = ResourceManager.GetObject("LampInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampInactiveForSmall {
            get {
                object obj = ResourceManager.GetObject("LampInactiveForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampNormal {
            get {
                object obj = ResourceManager.GetObject("LampNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampNormalForSmall {
            get {
                object obj = ResourceManager.GetObject("LampNormalForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampOver {
            get {
                object obj = ResourceManager.GetObject("LampOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampOverForSmall {
            get {
                object obj = ResourceManager.GetObject("LampOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampPressed {
            get {
                object obj = ResourceManager.GetObject("LampPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampPressedForSmall {
            get {
                object obj = ResourceManager.GetObject("LampPressedForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampPressedOver {
            get {
                object obj = ResourceManager.GetObject("LampPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LampPressedOverForSmall {
            get {
                object obj = ResourceManager.GetObject("LampPressedOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListDownInactive {
            get {
                object obj = ResourceManager.GetObject("ListDownInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListDownNormal {
            get {
                object obj = ResourceManager.GetObject("ListDownNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListDownOver {
            get {
                object obj = ResourceManager.GetObject("ListDownOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListDownPressed {
            get {
                object obj = ResourceManager.GetObject("ListDownPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListLeftInactivel {
            get {
                object obj = ResourceManager.GetObject("ListLeftInactivel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListLeftNormal {
            get {
                object obj = ResourceManager.GetObject("ListLeftNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListLeftOver {
            get {
                object obj = ResourceManager.GetObject("ListLeftOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListLeftPressed {
            get {
                object obj = ResourceManager.GetObject("ListLeftPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListRightInactivel {
            get {
                object obj = ResourceManager.GetObject("ListRightInactivel", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListRightNormal {
            get {
                object obj = ResourceManager.GetObject("ListRightNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListRightOver {
            get {
                object obj = ResourceManager.GetObject("ListRightOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListRightPressed {
            get {
                object obj = ResourceManager.GetObject("ListRightPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListUpInactive {
            get {
                object obj = ResourceManager.GetObject("ListUpInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListUpNormal {
            get {
                object obj = ResourceManager.GetObject("ListUpNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListUpOver {
            get {
                object obj = ResourceManager.GetObject("ListUpOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ListUpPressed {
            get {
                object obj = ResourceManager.GetObject("ListUpPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Loading {
            get {
                object obj = ResourceManager.GetObject("Loading", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LoadThumbsClamped {
            get {
                object obj = ResourceManager.GetObject("LoadThumbsClamped", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LoadThumbsClampedOver {
            get {
                object obj = ResourceManager.GetObject("LoadThumbsClampedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LoadThumbsNormal {
            get {
                object obj = ResourceManager.GetObject("LoadThumbsNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LoadThumbsOver {
            get {
                object obj = ResourceManager.GetObject("LoadThumbsOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap LogoIntercom {
            get {
                object obj = ResourceManager.GetObject("LogoIntercom", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeInWindowNormal {
            get {
                object obj = ResourceManager.GetObject("MaximizeInWindowNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeInWindowOver {
            get {
                object obj = ResourceManager.GetObject("MaximizeInWindowOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeInWindowPressed {
            get {
                object obj = ResourceManager.GetObject("MaximizeInWindowPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeNormal {
            get {
                object obj = ResourceManager.GetObject("MaximizeNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeOver {
            get {
                object obj = ResourceManager.GetObject("MaximizeOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeSmallNormal {
            get {
                object obj = ResourceManager.GetObject("MaximizeSmallNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeSmallOver {
            get {
                object obj = ResourceManager.GetObject("MaximizeSmallOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MaximizeSmallPressed {
            get {
                object obj = ResourceManager.GetObject("MaximizeSmallPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MinimizeNormal {
            get {
                object obj = ResourceManager.GetObject("MinimizeNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MinimizeOver {
            get {
                object obj = ResourceManager.GetObject("MinimizeOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MinimizeSmallNormal {
            get {
                object obj = ResourceManager.GetObject("MinimizeSmallNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MinimizeSmallOver {
            get {
                object obj = ResourceManager.GetObject("MinimizeSmallOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MinimizeSmallPressed {
            get {
                object obj = ResourceManager.GetObject("MinimizeSmallPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MinimizeTheWindowNormal {
            get {
                object obj = ResourceManager.GetObject("MinimizeTheWindowNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MinimizeTheWindowOver {
            get {
                object obj = ResourceManager.GetObject("MinimizeTheWindowOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MissedCallIcon {
            get {
                object obj = ResourceManager.GetObject("MissedCallIcon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] MoveSound {
            get {
                object obj = ResourceManager.GetObject("MoveSound", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MyRecords {
            get {
                object obj = ResourceManager.GetObject("MyRecords", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MyRecordsInactive {
            get {
                object obj = ResourceManager.GetObject("MyRecordsInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MyRecordsNormal {
            get {
                object obj = ResourceManager.GetObject("MyRecordsNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MyRecordsOver {
            get {
                object obj = ResourceManager.GetObject("MyRecordsOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MyRecordsPressed {
            get {
                object obj = ResourceManager.GetObject("MyRecordsPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap MyRecordsPressedOver {
            get {
                object obj = ResourceManager.GetObject("MyRecordsPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NextInactive {
            get {
                object obj = ResourceManager.GetObject("NextInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NextNormal {
            get {
                object obj = ResourceManager.GetObject("NextNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NextOver {
            get {
                object obj = ResourceManager.GetObject("NextOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap NextPressed {
            get {
                object obj = ResourceManager.GetObject("NextPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenFolderNormal {
            get {
                object obj = ResourceManager.GetObject("OpenFolderNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenFolderOver {
            get {
                object obj = ResourceManager.GetObject("OpenFolderOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenFolderPressed {
            get {
                object obj = ResourceManager.GetObject("OpenFolderPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenInactive {
            get {
                object obj = ResourceManager.GetObject("OpenInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenInactive_ForSmal {
            get {
                object obj = ResourceManager.GetObject("OpenInactive_ForSmal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenNormal {
            get {
                object obj = ResourceManager.GetObject("OpenNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenNormal_ForSmal {
            get {
                object obj = ResourceManager.GetObject("OpenNormal_ForSmal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenNotifNormal {
            get {
                object obj = ResourceManager.GetObject("OpenNotifNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenOver {
            get {
                object obj = ResourceManager.GetObject("OpenOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenOverForSmall {
            get {
                object obj = ResourceManager.GetObject("OpenOverForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenPressed {
            get {
                object obj = ResourceManager.GetObject("OpenPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenPressedForSmall {
            get {
                object obj = ResourceManager.GetObject("OpenPressedForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenPressedOver {
            get {
                object obj = ResourceManager.GetObject("OpenPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OpenPressedOver_ForSmal {
            get {
                object obj = ResourceManager.GetObject("OpenPressedOver_ForSmal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] OpenSound {
            get {
                object obj = ResourceManager.GetObject("OpenSound", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OverviewInactive {
            get {
                object obj = ResourceManager.GetObject("OverviewInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OverviewNormal {
            get {
                object obj = ResourceManager.GetObject("OverviewNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OverviewOver {
            get {
                object obj = ResourceManager.GetObject("OverviewOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OverviewPressed {
            get {
                object obj = ResourceManager.GetObject("OverviewPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap OverviewPressedOver {
            get {
                object obj = ResourceManager.GetObject("OverviewPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayerLeftInactive {
            get {
                object obj = ResourceManager.GetObject("PlayerLeftInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayerLeftNormal {
            get {
                object obj = ResourceManager.GetObject("PlayerLeftNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayerLeftOver {
            get {
                object obj = ResourceManager.GetObject("PlayerLeftOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayerRightInactive {
            get {
                object obj = ResourceManager.GetObject("PlayerRightInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayerRightNormal {
            get {
                object obj = ResourceManager.GetObject("PlayerRightNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayerRightOver {
            get {
                object obj = ResourceManager.GetObject("PlayerRightOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayMusicInactive {
            get {
                object obj = ResourceManager.GetObject("PlayMusicInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayMusicNormal {
            get {
                object obj = ResourceManager.GetObject("PlayMusicNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayMusicOver {
            get {
                object obj = ResourceManager.GetObject("PlayMusicOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayMusicStopNormal {
            get {
                object obj = ResourceManager.GetObject("PlayMusicStopNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayMusicStopOver {
            get {
                object obj = ResourceManager.GetObject("PlayMusicStopOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayPauseInactive {
            get {
                object obj = ResourceManager.GetObject("PlayPauseInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayPauseNormal {
            get {
                object obj = ResourceManager.GetObject("PlayPauseNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayPauseOver {
            get {
                object obj = ResourceManager.GetObject("PlayPauseOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayPausePressed {
            get {
                object obj = ResourceManager.GetObject("PlayPausePressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap PlayPausePressedOver {
            get {
                object obj = ResourceManager.GetObject("PlayPausePressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Icon right_resize_ico_Normal {
            get {
                object obj = ResourceManager.GetObject("right_resize_ico_Normal", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Saturation {
            get {
                object obj = ResourceManager.GetObject("Saturation", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ScrollLeftNormal {
            get {
                object obj = ResourceManager.GetObject("ScrollLeftNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ScrollLeftOver {
            get {
                object obj = ResourceManager.GetObject("ScrollLeftOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ScrollRightNormal {
            get {
                object obj = ResourceManager.GetObject("ScrollRightNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap ScrollRightOver {
            get {
                object obj = ResourceManager.GetObject("ScrollRightOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDCardNormal {
            get {
                object obj = ResourceManager.GetObject("SDCardNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDCardOver {
            get {
                object obj = ResourceManager.GetObject("SDCardOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDCardPressed {
            get {
                object obj = ResourceManager.GetObject("SDCardPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDLoading_130x100 {
            get {
                object obj = ResourceManager.GetObject("SDLoading_130x100", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDLoadThumbsClamped {
            get {
                object obj = ResourceManager.GetObject("SDLoadThumbsClamped", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDLoadThumbsClampedOver {
            get {
                object obj = ResourceManager.GetObject("SDLoadThumbsClampedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDLoadThumbsClampedPressed {
            get {
                object obj = ResourceManager.GetObject("SDLoadThumbsClampedPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDLoadThumbsNormal {
            get {
                object obj = ResourceManager.GetObject("SDLoadThumbsNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDLoadThumbsOver {
            get {
                object obj = ResourceManager.GetObject("SDLoadThumbsOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SDLoadThumbsPressed {
            get {
                object obj = ResourceManager.GetObject("SDLoadThumbsPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SearchInactive {
            get {
                object obj = ResourceManager.GetObject("SearchInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SearchNormal {
            get {
                object obj = ResourceManager.GetObject("SearchNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SearchOver {
            get {
                object obj = ResourceManager.GetObject("SearchOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SearchPressed {
            get {
                object obj = ResourceManager.GetObject("SearchPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static byte[] segoeui {
            get {
                object obj = ResourceManager.GetObject("segoeui", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] seguisb {
            get {
                object obj = ResourceManager.GetObject("seguisb", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static System.Drawing.Bitmap Selected {
            get {
                object obj = ResourceManager.GetObject("Selected", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SettingsNormal {
            get {
                object obj = ResourceManager.GetObject("SettingsNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SettingsOver_Pressed {
            get {
                object obj = ResourceManager.GetObject("SettingsOver_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SnapshotInactive {
            get {
                object obj = ResourceManager.GetObject("SnapshotInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SnapshotNormal {
            get {
                object obj = ResourceManager.GetObject("SnapshotNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SnapshotOver {
            get {
                object obj = ResourceManager.GetObject("SnapshotOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SnapshotPressed {
            get {
                object obj = ResourceManager.GetObject("SnapshotPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SnapshotPressedOver {
            get {
                object obj = ResourceManager.GetObject("SnapshotPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SoundOffNormal {
            get {
                object obj = ResourceManager.GetObject("SoundOffNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SoundOffOver_Pressed {
            get {
                object obj = ResourceManager.GetObject("SoundOffOver_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SoundOnNormal {
            get {
                object obj = ResourceManager.GetObject("SoundOnNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap SoundOnOver_Pressed {
            get {
                object obj = ResourceManager.GetObject("SoundOnOver_Pressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TabActive {
            get {
                object obj = ResourceManager.GetObject("TabActive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TabInactive {
            get {
                object obj = ResourceManager.GetObject("TabInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkInactive {
            get {
                object obj = ResourceManager.GetObject("TalkInactive", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkInactive_ForSmall {
            get {
                object obj = ResourceManager.GetObject("TalkInactive_ForSmall", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkNormal {
            get {
                object obj = ResourceManager.GetObject("TalkNormal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkNormal_ForSmal {
            get {
                object obj = ResourceManager.GetObject("TalkNormal_ForSmal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkOver {
            get {
                object obj = ResourceManager.GetObject("TalkOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkOver_ForSmal {
            get {
                object obj = ResourceManager.GetObject("TalkOver_ForSmal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkPressed {
            get {
                object obj = ResourceManager.GetObject("TalkPressed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkPressed_ForSmal {
            get {
                object obj = ResourceManager.GetObject("TalkPressed_ForSmal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkPressedOver {
            get {
                object obj = ResourceManager.GetObject("TalkPressedOver", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap TalkPressedOver_ForSmal {
            get {
                object obj = ResourceManager.GetObject("TalkPressedOver_ForSmal", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.IO.UnmanagedMemoryStream voice {
            get {
                return ResourceManager.GetStream("voice", resourceCulture);
            }
        }
    }
}
