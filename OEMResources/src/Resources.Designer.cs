namespace OEMResources {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т. д.
    /// </summary>
    // Этот класс был автоматически создан платформой StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("OEMResources.Resources", typeof(Resources).Assembly);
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
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap AboutImage_VelvevoTelecom {
            get {
                object obj = ResourceManager.GetObject("AboutImage_VelvevoTelecom", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap AboutImage_daltania {
            get {
                object obj = ResourceManager.GetObject("AboutImage_daltania", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap AboutImage_karabiner {
            get {
                object obj = ResourceManager.GetObject("AboutImage_karabiner", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap AboutImage_nologo {
            get {
                object obj = ResourceManager.GetObject("AboutImage_nologo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_BRC_icon {
            get {
                object obj = ResourceManager.GetObject("velvano_BRC_icon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_BRC_notifyIcon {
            get {
                object obj = ResourceManager.GetObject("velvano_BRC_notifyIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_intercom_icon {
            get {
                object obj = ResourceManager.GetObject("velvano_intercom_icon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_intercom_LogoAbout {
            get {
                object obj = ResourceManager.GetObject("velvano_intercom_LogoAbout", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_intercom_LogoOnlineForm {
            get {
                object obj = ResourceManager.GetObject("velvano_intercom_LogoOnlineForm", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_intercom_NotificationsIcon {
            get {
                object obj = ResourceManager.GetObject("velvano_intercom_NotificationsIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_IP_Searcher_about {
            get {
                object obj = ResourceManager.GetObject("velvano_IP_Searcher_about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_IP_Searcher_formIcon {
            get {
                object obj = ResourceManager.GetObject("velvano_IP_Searcher_formIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_IP_Searcher_logoImage {
            get {
                object obj = ResourceManager.GetObject("velvano_IP_Searcher_logoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_IP_Searcher_notify {
            get {
                object obj = ResourceManager.GetObject("velvano_IP_Searcher_notify", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_IPV_about {
            get {
                object obj = ResourceManager.GetObject("velvano_IPV_about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_IPV_icon {
            get {
                object obj = ResourceManager.GetObject("velvano_IPV_icon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_IPV_logoImage {
            get {
                object obj = ResourceManager.GetObject("velvano_IPV_logoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_IPV_NotificationsIcon {
            get {
                object obj = ResourceManager.GetObject("velvano_IPV_NotificationsIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_IPV_notifyIcon {
            get {
                object obj = ResourceManager.GetObject("velvano_IPV_notifyIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon velvano_IPV_notifyIconSecondMon {
            get {
                object obj = ResourceManager.GetObject("velvano_IPV_notifyIconSecondMon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvano_IPV_splash {
            get {
                object obj = ResourceManager.GetObject("velvano_IPV_splash", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap velvevo_telecom_rus_white_logo {
            get {
                object obj = ResourceManager.GetObject("velvevo_telecom_rus_white_logo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Peldatro_DevicesServiceTool {
            get {
                object obj = ResourceManager.GetObject("Peldatro_DevicesServiceTool", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon peldatro_green_player {
            get {
                object obj = ResourceManager.GetObject("peldatro_green_player", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap Peldatro_IP_Searcher_about {
            get {
                object obj = ResourceManager.GetObject("Peldatro_IP_Searcher_about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Peldatro_IP_Searcher_formIcon {
            get {
                object obj = ResourceManager.GetObject("Peldatro_IP_Searcher_formIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap Peldatro_IP_Searcher_logoImage {
            get {
                object obj = ResourceManager.GetObject("Peldatro_IP_Searcher_logoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Peldatro_IP_Searcher_notify {
            get {
                object obj = ResourceManager.GetObject("Peldatro_IP_Searcher_notify", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon peldatro_player {
            get {
                object obj = ResourceManager.GetObject("peldatro_player", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon PeldatroIntercomIcon {
            get {
                object obj = ResourceManager.GetObject("PeldatroIntercomIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap PeldatroIntercomLogoAbout {
            get {
                object obj = ResourceManager.GetObject("PeldatroIntercomLogoAbout", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap PeldatroIntercomLogoOnlineForm {
            get {
                object obj = ResourceManager.GetObject("PeldatroIntercomLogoOnlineForm", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap PeldatroIntercomNotificationsIcon {
            get {
                object obj = ResourceManager.GetObject("PeldatroIntercomNotificationsIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap PeldatroIPVAbout {
            get {
                object obj = ResourceManager.GetObject("PeldatroIPVAbout", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon RenveBexIcon {
            get {
                object obj = ResourceManager.GetObject("RenveBexIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap PeldatroIPVLogoImage {
            get {
                object obj = ResourceManager.GetObject("PeldatroIPVLogoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap PeldatroIPVNotificationsIcon {
            get {
                object obj = ResourceManager.GetObject("PeldatroIPVNotificationsIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon PeldatroIPVNotifyIcon {
            get {
                object obj = ResourceManager.GetObject("PeldatroIPVNotifyIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon PeldatroIPVNotifyIconSecondMon {
            get {
                object obj = ResourceManager.GetObject("PeldatroIPVNotifyIconSecondMon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap PeldatroIPVSplash {
            get {
                object obj = ResourceManager.GetObject("PeldatroIPVSplash", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_peldatro_brc {
            get {
                object obj = ResourceManager.GetObject("icon_peldatro_brc", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_peldatro_product {
            get {
                object obj = ResourceManager.GetObject("icon_peldatro_product", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_daltania {
            get {
                object obj = ResourceManager.GetObject("icon_daltania", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_karabiner {
            get {
                object obj = ResourceManager.GetObject("icon_karabiner", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_nologo {
            get {
                object obj = ResourceManager.GetObject("icon_nologo", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_safe_product {
            get {
                object obj = ResourceManager.GetObject("icon_safe_product", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_safe_rc {
            get {
                object obj = ResourceManager.GetObject("icon_safe_rc", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon icon_torlelin {
            get {
                object obj = ResourceManager.GetObject("icon_torlelin", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap logoImage_daltania {
            get {
                object obj = ResourceManager.GetObject("logoImage_daltania", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap logoImage_karabiner {
            get {
                object obj = ResourceManager.GetObject("logoImage_karabiner", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap logoImage_nologo {
            get {
                object obj = ResourceManager.GetObject("logoImage_nologo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap Callevel_IP_Searcher_about {
            get {
                object obj = ResourceManager.GetObject("Callevel_IP_Searcher_about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Callevel_IP_Searcher_formIcon {
            get {
                object obj = ResourceManager.GetObject("Callevel_IP_Searcher_formIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap Callevel_IP_Searcher_logoImage {
            get {
                object obj = ResourceManager.GetObject("Callevel_IP_Searcher_logoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap NoLogoIPVSplash {
            get {
                object obj = ResourceManager.GetObject("NoLogoIPVSplash", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon noName_BRC_icon {
            get {
                object obj = ResourceManager.GetObject("noName_BRC_icon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon noName_BRC_notifyIcon {
            get {
                object obj = ResourceManager.GetObject("noName_BRC_notifyIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap noName_IP_Searcher_about {
            get {
                object obj = ResourceManager.GetObject("noName_IP_Searcher_about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon noName_IP_Searcher_formIcon {
            get {
                object obj = ResourceManager.GetObject("noName_IP_Searcher_formIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap noName_IP_Searcher_logoImage {
            get {
                object obj = ResourceManager.GetObject("noName_IP_Searcher_logoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon noName_IP_Searcher_notify {
            get {
                object obj = ResourceManager.GetObject("noName_IP_Searcher_notify", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon NoNameIntercomIcon {
            get {
                object obj = ResourceManager.GetObject("NoNameIntercomIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap NoNameIntercomWizardImageFile {
            get {
                object obj = ResourceManager.GetObject("NoNameIntercomWizardImageFile", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap NoNameIntercomWizardSmallImageFile {
            get {
                object obj = ResourceManager.GetObject("NoNameIntercomWizardSmallImageFile", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon NoNameIPVisorIcon {
            get {
                object obj = ResourceManager.GetObject("NoNameIPVisorIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap NoNameIPVisorNotificationsIcon {
            get {
                object obj = ResourceManager.GetObject("NoNameIPVisorNotificationsIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon NoNameIPVisorNotifyIcon {
            get {
                object obj = ResourceManager.GetObject("NoNameIPVisorNotifyIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon NoNameIPVisorNotifyIconSecondMon {
            get {
                object obj = ResourceManager.GetObject("NoNameIPVisorNotifyIconSecondMon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap NoNameIPVisorSplash {
            get {
                object obj = ResourceManager.GetObject("NoNameIPVisorSplash", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap NoNameIPVisorWizardImageFile {
            get {
                object obj = ResourceManager.GetObject("NoNameIPVisorWizardImageFile", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap NoNameIPVisorWizardSmallImageFile {
            get {
                object obj = ResourceManager.GetObject("NoNameIPVisorWizardSmallImageFile", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon notifyIcon_BRC {
            get {
                object obj = ResourceManager.GetObject("notifyIcon_BRC", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon notifyIcon_daltania {
            get {
                object obj = ResourceManager.GetObject("notifyIcon_daltania", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon notifyIcon_karabiner {
            get {
                object obj = ResourceManager.GetObject("notifyIcon_karabiner", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon notifyIcon_nologo {
            get {
                object obj = ResourceManager.GetObject("notifyIcon_nologo", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon notifyIconSMon_daltania {
            get {
                object obj = ResourceManager.GetObject("notifyIconSMon_daltania", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon notifyIconSMon_karabiner {
            get {
                object obj = ResourceManager.GetObject("notifyIconSMon_karabiner", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon notifyIconSMon_nologo {
            get {
                object obj = ResourceManager.GetObject("notifyIconSMon_nologo", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap Safe_IP_Searcher_about {
            get {
                object obj = ResourceManager.GetObject("Safe_IP_Searcher_about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Safe_IP_Searcher_formIcon {
            get {
                object obj = ResourceManager.GetObject("Safe_IP_Searcher_formIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap Safe_IP_Searcher_logoImage {
            get {
                object obj = ResourceManager.GetObject("Safe_IP_Searcher_logoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon Safe_IP_Searcher_notify {
            get {
                object obj = ResourceManager.GetObject("Safe_IP_Searcher_notify", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon SafeIntercomIcon {
            get {
                object obj = ResourceManager.GetObject("SafeIntercomIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap SafeIntercomLogoAbout {
            get {
                object obj = ResourceManager.GetObject("SafeIntercomLogoAbout", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap SafeIntercomLogoOnlineForm {
            get {
                object obj = ResourceManager.GetObject("SafeIntercomLogoOnlineForm", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap SafeIntercomNotificationsIcon {
            get {
                object obj = ResourceManager.GetObject("SafeIntercomNotificationsIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap SafeIPVAbout {
            get {
                object obj = ResourceManager.GetObject("SafeIPVAbout", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon SafeIPVIcon {
            get {
                object obj = ResourceManager.GetObject("SafeIPVIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap SafeIPVLogoImage {
            get {
                object obj = ResourceManager.GetObject("SafeIPVLogoImage", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap SafeIPVNotificationsIcon {
            get {
                object obj = ResourceManager.GetObject("SafeIPVNotificationsIcon", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon SafeIPVNotifyIcon {
            get {
                object obj = ResourceManager.GetObject("SafeIPVNotifyIcon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Icon.
        /// </summary>
        public static global::System.Drawing.Icon SafeIPVNotifyIconSecondMon {
            get {
                object obj = ResourceManager.GetObject("SafeIPVNotifyIconSecondMon", resourceCulture);
                return ((global::System.Drawing.Icon)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap SafeIPVSplash {
            get {
                object obj = ResourceManager.GetObject("SafeIPVSplash", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap BrataVioPeldatro_About {
            get {
                object obj = ResourceManager.GetObject("BrataVioPeldatro_About", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap BrataVioPeldatro_logo {
            get {
                object obj = ResourceManager.GetObject("BrataVioPeldatro_logo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap torlelin_about {
            get {
                object obj = ResourceManager.GetObject("torlelin_about", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static global::System.Drawing.Bitmap torlelin_logo {
            get {
                object obj = ResourceManager.GetObject("torlelin_logo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
