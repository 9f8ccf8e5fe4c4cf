namespace Peldatro.BDRSeries {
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.BDRSeries.Messages", typeof(Messages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Configure image.
        /// </summary>
        internal static string ConfigureImage {
            get {
                return ResourceManager.GetString("ConfigureImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Configure network settings.
        /// </summary>
        internal static string ConfigureNetworkSettings {
            get {
                return ResourceManager.GetString("ConfigureNetworkSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DDNS.DynDns.
        /// </summary>
        internal static string DDNSChangeIP {
            get {
                return ResourceManager.GetString("DDNSChangeIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DDNS.iViewer.
        /// </summary>
        internal static string DDNSIView {
            get {
                return ResourceManager.GetString("DDNSIView", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}_SubstreamCh{1}.
        /// </summary>
        internal static string DualStream {
            get {
                return ResourceManager.GetString("DualStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Configuring motion detectors on device 192.168.100.130.
        /// </summary>
        internal static string GetMotionDetectorConfigList {
            get {
                return ResourceManager.GetString("GetMotionDetectorConfigList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device 192.168.100.130 failed to get channels configuration..
        /// </summary>
        internal static string Log_ChannelsConfigLoadFail {
            get {
                return ResourceManager.GetString("Log_ChannelsConfigLoadFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device 192.168.100.130 reauthenticates in 20131 seconds..
        /// </summary>
        internal static string Log_DeviceReAuthenticate {
            get {
                return ResourceManager.GetString("Log_DeviceReAuthenticate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device 192.168.100.130 failed to get DhcpEnabled.
        ///Invalid value for configuration DhcpEnabled..
        /// </summary>
        internal static string Log_DhcpConfigLoadFail {
            get {
                return ResourceManager.GetString("Log_DhcpConfigLoadFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device 192.168.100.130 failed to get network configuration..
        /// </summary>
        internal static string Log_MainNetworkConfigLoadFail {
            get {
                return ResourceManager.GetString("Log_MainNetworkConfigLoadFail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PageInfo.MainSteamDescriptor of device 192.168.100.130 is not found!.
        /// </summary>
        internal static string Log_MainSteamDescriptorMissing {
            get {
                return ResourceManager.GetString("Log_MainSteamDescriptorMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на SendRebootCommandToDevice RestartDevice completed 192.168.100.130, Result = True, State = TimedOut.
        /// </summary>
        internal static string Log_SendRebootCommandToDevice {
            get {
                return ResourceManager.GetString("Log_SendRebootCommandToDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на PageInfo.SteamsDescriptor of device 192.168.100.130 is not found!.
        /// </summary>
        internal static string Log_SteamsDescriptorMissing {
            get {
                return ResourceManager.GetString("Log_SteamsDescriptorMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на System auto request [{0}] RestartDevice(3000).
        /// </summary>
        internal static string Log_StreamAutoRequest {
            get {
                return ResourceManager.GetString("Log_StreamAutoRequest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Failed to find streamname of device 192.168.100.130.
        ///Request URI: /PSIA/Streaming/channels/33..
        /// </summary>
        internal static string Log_StreamnameNotFound {
            get {
                return ResourceManager.GetString("Log_StreamnameNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device 192.168.100.130 more streams 33 than profiles 32.
        ///startId = 2, startIdReal = 1.
        /// </summary>
        internal static string Log_StreamsMoreThanProfiles {
            get {
                return ResourceManager.GetString("Log_StreamsMoreThanProfiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на {0}_MainstreamCh{1}.
        /// </summary>
        internal static string MainStream {
            get {
                return ResourceManager.GetString("MainStream", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Not implemented yet.
        /// </summary>
        internal static string Msg_NotImplemented {
            get {
                return ResourceManager.GetString("Msg_NotImplemented", resourceCulture);
            }
        }
    }
}
