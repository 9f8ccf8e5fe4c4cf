namespace Peldatro.NSeries {
    using System;
    
    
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.NSeries.Messages", typeof(Messages).Assembly);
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
        
        internal static string AdHoc {
            get {
                return ResourceManager.GetString("AdHoc", resourceCulture);
            }
        }
        
        internal static string Always {
            get {
                return ResourceManager.GetString("Always", resourceCulture);
            }
        }
        
        internal static string Auto {
            get {
                return ResourceManager.GetString("Auto", resourceCulture);
            }
        }
        
        internal static string AutoFastShutter {
            get {
                return ResourceManager.GetString("AutoFastShutter", resourceCulture);
            }
        }
        
        internal static string bit {
            get {
                return ResourceManager.GetString("bit", resourceCulture);
            }
        }
        
        internal static string Black {
            get {
                return ResourceManager.GetString("Black", resourceCulture);
            }
        }
        
        internal static string BlackAndWhite {
            get {
                return ResourceManager.GetString("BlackAndWhite", resourceCulture);
            }
        }
        
        internal static string Bottom {
            get {
                return ResourceManager.GetString("Bottom", resourceCulture);
            }
        }
        
        internal static string CBR {
            get {
                return ResourceManager.GetString("CBR", resourceCulture);
            }
        }
        
        internal static string Client {
            get {
                return ResourceManager.GetString("Client", resourceCulture);
            }
        }
        
        internal static string Cloudy {
            get {
                return ResourceManager.GetString("Cloudy", resourceCulture);
            }
        }
        
        internal static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        internal static string DateTime {
            get {
                return ResourceManager.GetString("DateTime", resourceCulture);
            }
        }
        
        internal static string ddmmyyyy {
            get {
                return ResourceManager.GetString("ddmmyyyy", resourceCulture);
            }
        }
        
        internal static string Fluorescent {
            get {
                return ResourceManager.GetString("Fluorescent", resourceCulture);
            }
        }
        
        internal static string Freq50 {
            get {
                return ResourceManager.GetString("Freq50", resourceCulture);
            }
        }
        
        internal static string Freq60 {
            get {
                return ResourceManager.GetString("Freq60", resourceCulture);
            }
        }
        
        internal static string GMT_0 {
            get {
                return ResourceManager.GetString("GMT_0", resourceCulture);
            }
        }
        
        internal static string GMT_1 {
            get {
                return ResourceManager.GetString("GMT_1", resourceCulture);
            }
        }
        
        internal static string GMT_10 {
            get {
                return ResourceManager.GetString("GMT_10", resourceCulture);
            }
        }
        
        internal static string GMT_11 {
            get {
                return ResourceManager.GetString("GMT_11", resourceCulture);
            }
        }
        
        internal static string GMT_12 {
            get {
                return ResourceManager.GetString("GMT_12", resourceCulture);
            }
        }
        
        internal static string GMT_13 {
            get {
                return ResourceManager.GetString("GMT_13", resourceCulture);
            }
        }
        
        internal static string GMT_14 {
            get {
                return ResourceManager.GetString("GMT_14", resourceCulture);
            }
        }
        
        internal static string GMT_15 {
            get {
                return ResourceManager.GetString("GMT_15", resourceCulture);
            }
        }
        
        internal static string GMT_16 {
            get {
                return ResourceManager.GetString("GMT_16", resourceCulture);
            }
        }
        
        internal static string GMT_17 {
            get {
                return ResourceManager.GetString("GMT_17", resourceCulture);
            }
        }
        
        internal static string GMT_18 {
            get {
                return ResourceManager.GetString("GMT_18", resourceCulture);
            }
        }
        
        internal static string GMT_19 {
            get {
                return ResourceManager.GetString("GMT_19", resourceCulture);
            }
        }
        
        internal static string GMT_2 {
            get {
                return ResourceManager.GetString("GMT_2", resourceCulture);
            }
        }
        
        internal static string GMT_20 {
            get {
                return ResourceManager.GetString("GMT_20", resourceCulture);
            }
        }
        
        internal static string GMT_21 {
            get {
                return ResourceManager.GetString("GMT_21", resourceCulture);
            }
        }
        
        internal static string GMT_22 {
            get {
                return ResourceManager.GetString("GMT_22", resourceCulture);
            }
        }
        
        internal static string GMT_23 {
            get {
                return ResourceManager.GetString("GMT_23", resourceCulture);
            }
        }
        
        internal static string GMT_24 {
            get {
                return ResourceManager.GetString("GMT_24", resourceCulture);
            }
        }
        
        internal static string GMT_25 {
            get {
                return ResourceManager.GetString("GMT_25", resourceCulture);
            }
        }
        
        internal static string GMT_26 {
            get {
                return ResourceManager.GetString("GMT_26", resourceCulture);
            }
        }
        
        internal static string GMT_27 {
            get {
                return ResourceManager.GetString("GMT_27", resourceCulture);
            }
        }
        
        internal static string GMT_28 {
            get {
                return ResourceManager.GetString("GMT_28", resourceCulture);
            }
        }
        
        internal static string GMT_29 {
            get {
                return ResourceManager.GetString("GMT_29", resourceCulture);
            }
        }
        
        internal static string GMT_3 {
            get {
                return ResourceManager.GetString("GMT_3", resourceCulture);
            }
        }
        
        internal static string GMT_30 {
            get {
                return ResourceManager.GetString("GMT_30", resourceCulture);
            }
        }
        
        internal static string GMT_31 {
            get {
                return ResourceManager.GetString("GMT_31", resourceCulture);
            }
        }
        
        internal static string GMT_32 {
            get {
                return ResourceManager.GetString("GMT_32", resourceCulture);
            }
        }
        
        internal static string GMT_33 {
            get {
                return ResourceManager.GetString("GMT_33", resourceCulture);
            }
        }
        
        internal static string GMT_34 {
            get {
                return ResourceManager.GetString("GMT_34", resourceCulture);
            }
        }
        
        internal static string GMT_35 {
            get {
                return ResourceManager.GetString("GMT_35", resourceCulture);
            }
        }
        
        internal static string GMT_36 {
            get {
                return ResourceManager.GetString("GMT_36", resourceCulture);
            }
        }
        
        internal static string GMT_37 {
            get {
                return ResourceManager.GetString("GMT_37", resourceCulture);
            }
        }
        
        internal static string GMT_38 {
            get {
                return ResourceManager.GetString("GMT_38", resourceCulture);
            }
        }
        
        internal static string GMT_39 {
            get {
                return ResourceManager.GetString("GMT_39", resourceCulture);
            }
        }
        
        internal static string GMT_4 {
            get {
                return ResourceManager.GetString("GMT_4", resourceCulture);
            }
        }
        
        internal static string GMT_40 {
            get {
                return ResourceManager.GetString("GMT_40", resourceCulture);
            }
        }
        
        internal static string GMT_41 {
            get {
                return ResourceManager.GetString("GMT_41", resourceCulture);
            }
        }
        
        internal static string GMT_42 {
            get {
                return ResourceManager.GetString("GMT_42", resourceCulture);
            }
        }
        
        internal static string GMT_43 {
            get {
                return ResourceManager.GetString("GMT_43", resourceCulture);
            }
        }
        
        internal static string GMT_44 {
            get {
                return ResourceManager.GetString("GMT_44", resourceCulture);
            }
        }
        
        internal static string GMT_45 {
            get {
                return ResourceManager.GetString("GMT_45", resourceCulture);
            }
        }
        
        internal static string GMT_46 {
            get {
                return ResourceManager.GetString("GMT_46", resourceCulture);
            }
        }
        
        internal static string GMT_47 {
            get {
                return ResourceManager.GetString("GMT_47", resourceCulture);
            }
        }
        
        internal static string GMT_48 {
            get {
                return ResourceManager.GetString("GMT_48", resourceCulture);
            }
        }
        
        internal static string GMT_49 {
            get {
                return ResourceManager.GetString("GMT_49", resourceCulture);
            }
        }
        
        internal static string GMT_5 {
            get {
                return ResourceManager.GetString("GMT_5", resourceCulture);
            }
        }
        
        internal static string GMT_50 {
            get {
                return ResourceManager.GetString("GMT_50", resourceCulture);
            }
        }
        
        internal static string GMT_51 {
            get {
                return ResourceManager.GetString("GMT_51", resourceCulture);
            }
        }
        
        internal static string GMT_52 {
            get {
                return ResourceManager.GetString("GMT_52", resourceCulture);
            }
        }
        
        internal static string GMT_53 {
            get {
                return ResourceManager.GetString("GMT_53", resourceCulture);
            }
        }
        
        internal static string GMT_54 {
            get {
                return ResourceManager.GetString("GMT_54", resourceCulture);
            }
        }
        
        internal static string GMT_55 {
            get {
                return ResourceManager.GetString("GMT_55", resourceCulture);
            }
        }
        
        internal static string GMT_56 {
            get {
                return ResourceManager.GetString("GMT_56", resourceCulture);
            }
        }
        
        internal static string GMT_57 {
            get {
                return ResourceManager.GetString("GMT_57", resourceCulture);
            }
        }
        
        internal static string GMT_58 {
            get {
                return ResourceManager.GetString("GMT_58", resourceCulture);
            }
        }
        
        internal static string GMT_59 {
            get {
                return ResourceManager.GetString("GMT_59", resourceCulture);
            }
        }
        
        internal static string GMT_6 {
            get {
                return ResourceManager.GetString("GMT_6", resourceCulture);
            }
        }
        
        internal static string GMT_60 {
            get {
                return ResourceManager.GetString("GMT_60", resourceCulture);
            }
        }
        
        internal static string GMT_61 {
            get {
                return ResourceManager.GetString("GMT_61", resourceCulture);
            }
        }
        
        internal static string GMT_62 {
            get {
                return ResourceManager.GetString("GMT_62", resourceCulture);
            }
        }
        
        internal static string GMT_63 {
            get {
                return ResourceManager.GetString("GMT_63", resourceCulture);
            }
        }
        
        internal static string GMT_64 {
            get {
                return ResourceManager.GetString("GMT_64", resourceCulture);
            }
        }
        
        internal static string GMT_65 {
            get {
                return ResourceManager.GetString("GMT_65", resourceCulture);
            }
        }
        
        internal static string GMT_66 {
            get {
                return ResourceManager.GetString("GMT_66", resourceCulture);
            }
        }
        
        internal static string GMT_67 {
            get {
                return ResourceManager.GetString("GMT_67", resourceCulture);
            }
        }
        
        internal static string GMT_68 {
            get {
                return ResourceManager.GetString("GMT_68", resourceCulture);
            }
        }
        
        internal static string GMT_69 {
            get {
                return ResourceManager.GetString("GMT_69", resourceCulture);
            }
        }
        
        internal static string GMT_7 {
            get {
                return ResourceManager.GetString("GMT_7", resourceCulture);
            }
        }
        
        internal static string GMT_70 {
            get {
                return ResourceManager.GetString("GMT_70", resourceCulture);
            }
        }
        
        internal static string GMT_71 {
            get {
                return ResourceManager.GetString("GMT_71", resourceCulture);
            }
        }
        
        internal static string GMT_72 {
            get {
                return ResourceManager.GetString("GMT_72", resourceCulture);
            }
        }
        
        internal static string GMT_8 {
            get {
                return ResourceManager.GetString("GMT_8", resourceCulture);
            }
        }
        
        internal static string GMT_9 {
            get {
                return ResourceManager.GetString("GMT_9", resourceCulture);
            }
        }
        
        internal static string Image {
            get {
                return ResourceManager.GetString("Image", resourceCulture);
            }
        }
        
        internal static string Incandescent {
            get {
                return ResourceManager.GetString("Incandescent", resourceCulture);
            }
        }
        
        internal static string Log_AttemptConnectDisposedObject {
            get {
                return ResourceManager.GetString("Log_AttemptConnectDisposedObject", resourceCulture);
            }
        }
        
        internal static string Log_BeginMethod {
            get {
                return ResourceManager.GetString("Log_BeginMethod", resourceCulture);
            }
        }
        
        internal static string Log_ChangeDeviceStatus {
            get {
                return ResourceManager.GetString("Log_ChangeDeviceStatus", resourceCulture);
            }
        }
        
        internal static string Log_DeviceParamsUpdate {
            get {
                return ResourceManager.GetString("Log_DeviceParamsUpdate", resourceCulture);
            }
        }
        
        internal static string Log_EndMethod {
            get {
                return ResourceManager.GetString("Log_EndMethod", resourceCulture);
            }
        }
        
        internal static string Log_InvalidHttpPort {
            get {
                return ResourceManager.GetString("Log_InvalidHttpPort", resourceCulture);
            }
        }
        
        internal static string Log_StreamAutoRequest {
            get {
                return ResourceManager.GetString("Log_StreamAutoRequest", resourceCulture);
            }
        }
        
        internal static string Log_SubscribeToEvent {
            get {
                return ResourceManager.GetString("Log_SubscribeToEvent", resourceCulture);
            }
        }
        
        internal static string Log_UnSubscribeToEvent {
            get {
                return ResourceManager.GetString("Log_UnSubscribeToEvent", resourceCulture);
            }
        }
        
        internal static string Log_VideoStreamProtocolChange {
            get {
                return ResourceManager.GetString("Log_VideoStreamProtocolChange", resourceCulture);
            }
        }
        
        internal static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        internal static string mmddyyyy {
            get {
                return ResourceManager.GetString("mmddyyyy", resourceCulture);
            }
        }
        
        internal static string MSG_FileNotFound {
            get {
                return ResourceManager.GetString("MSG_FileNotFound", resourceCulture);
            }
        }
        
        internal static string MSG_StreamReconnect {
            get {
                return ResourceManager.GetString("MSG_StreamReconnect", resourceCulture);
            }
        }
        
        internal static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        internal static string NTP {
            get {
                return ResourceManager.GetString("NTP", resourceCulture);
            }
        }
        
        internal static string Off {
            get {
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        internal static string On {
            get {
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        internal static string OpenSystem {
            get {
                return ResourceManager.GetString("OpenSystem", resourceCulture);
            }
        }
        
        internal static string PC {
            get {
                return ResourceManager.GetString("PC", resourceCulture);
            }
        }
        
        internal static string Profile {
            get {
                return ResourceManager.GetString("Profile", resourceCulture);
            }
        }
        
        internal static string Schedule {
            get {
                return ResourceManager.GetString("Schedule", resourceCulture);
            }
        }
        
        internal static string SequenceNumber {
            get {
                return ResourceManager.GetString("SequenceNumber", resourceCulture);
            }
        }
        
        internal static string SharedKey {
            get {
                return ResourceManager.GetString("SharedKey", resourceCulture);
            }
        }
        
        internal static string Sunny {
            get {
                return ResourceManager.GetString("Sunny", resourceCulture);
            }
        }
        
        internal static string Time {
            get {
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        internal static string Top {
            get {
                return ResourceManager.GetString("Top", resourceCulture);
            }
        }
        
        internal static string Transparent {
            get {
                return ResourceManager.GetString("Transparent", resourceCulture);
            }
        }
        
        internal static string UnixNet {
            get {
                return ResourceManager.GetString("UnixNet", resourceCulture);
            }
        }
        
        internal static string VBR {
            get {
                return ResourceManager.GetString("VBR", resourceCulture);
            }
        }
        
        internal static string Video {
            get {
                return ResourceManager.GetString("Video", resourceCulture);
            }
        }
        
        internal static string WEP {
            get {
                return ResourceManager.GetString("WEP", resourceCulture);
            }
        }
        
        internal static string Wep128 {
            get {
                return ResourceManager.GetString("Wep128", resourceCulture);
            }
        }
        
        internal static string Wep64 {
            get {
                return ResourceManager.GetString("Wep64", resourceCulture);
            }
        }
        
        internal static string White {
            get {
                return ResourceManager.GetString("White", resourceCulture);
            }
        }
        
        internal static string WhiteBalance_cloudy {
            get {
                return ResourceManager.GetString("WhiteBalance_cloudy", resourceCulture);
            }
        }
        
        internal static string WhiteBalance_fluorescent {
            get {
                return ResourceManager.GetString("WhiteBalance_fluorescent", resourceCulture);
            }
        }
        
        internal static string WhiteBalance_incandescent {
            get {
                return ResourceManager.GetString("WhiteBalance_incandescent", resourceCulture);
            }
        }
        
        internal static string WhiteBalance_sunny {
            get {
                return ResourceManager.GetString("WhiteBalance_sunny", resourceCulture);
            }
        }
        
        internal static string WindowsNet {
            get {
                return ResourceManager.GetString("WindowsNet", resourceCulture);
            }
        }
        
        internal static string WPA {
            get {
                return ResourceManager.GetString("WPA", resourceCulture);
            }
        }
        
        internal static string WPA2 {
            get {
                return ResourceManager.GetString("WPA2", resourceCulture);
            }
        }
        
        internal static string yyyymmdd {
            get {
                return ResourceManager.GetString("yyyymmdd", resourceCulture);
            }
        }
    }
}
