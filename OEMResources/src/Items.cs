/*
 * The OEM switch: a program sets OemVersion first; its brand (high 16 bits, Customization) and
 * its product (low 16 bits, MainProduct) pick the icons, images, names and paths it shows.
 * Brands without an own resource fall back to the Peldatro ones.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace OEMResources
{
    public static class Items
    {
        /// <summary>
        /// Every other member reads this value each time it is used, so set it before showing any
        /// icon, name or path; while unset it is 0, which gives brand 0 and product 0.
        /// </summary>
        public static VersionItems OemVersion { get; set; }

        /// <summary>
        /// The high 16 bits: for example 131073 &gt;&gt; 16 gives 2.
        /// </summary>
        private static Customization Brand => (Customization)((uint)OemVersion >> 16);

        /// <summary>
        /// The low 16 bits: for example 393220 &amp; 0xFFFF gives 4.
        /// </summary>
        private static MainProduct Product => (MainProduct)((uint)OemVersion & 0xFFFF);

        // Plug-in assemblies are found by this prefix (Peldatro.*.dll).
        public static string TradeMark => "Peldatro";

        public static string IPVisorName => TradeMark + " IPVisor";

        /// <summary>
        /// The product part is the enum member's name, or its number when no member of MainProduct
        /// matches.
        /// </summary>
        public static string ShortProductName => TradeMark + "_" + Product;

        public static string IPVAndRCCopyrightLabel => IPVisorName + ", " + TradeMark + " RC";

        public static string SupportMail => "support@peldatro.com";

        public static string CompanyWebPage => "https://www.peldatro.com";

        public static string ManualName => IPVisorName + ".pdf";

        public static string AppDataCommonDirName => Product.ToString();

        /// <summary>
        /// Rebuilt on each read; it ends in the same folder name as AppDataCommonDirName, and
        /// nothing here creates it.
        /// </summary>
        public static string ProductDataDirPath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), TradeMark, Product.ToString());

        // The record service and its remoting channel; RecordServiceName is compared lowercase.
        public static string ConnectName => "BRService";

        public static string RecordServiceName => ConnectName.ToLower();

        /// <summary>
        /// Both connection strings end in ConnectName as the object name; TCP uses a fixed loopback
        /// port.
        /// </summary>
        public static string TCPConnectString => "tcp://127.0.0.1:8765/" + ConnectName;

        public static string IPCConnectString => "ipc://" + ConnectName + "/" + ConnectName;

        /// <summary>
        /// A new en-US culture on every read, the same for all brands.
        /// </summary>
        public static CultureInfo DefaultLanguage => new CultureInfo("en-US");

        /// <summary>
        /// Only the FileMultiplayer product gets PlayerForm; every other product gets
        /// MonthGridPlayerForm.
        /// </summary>
        public static FilePlayerClass FilePlayerClass =>
            Product == MainProduct.FileMultiplayer ? FilePlayerClass.PlayerForm : FilePlayerClass.MonthGridPlayerForm;

        /// <summary>
        /// Win1251 holds the text of a Cyrillic default language; any other needs UTF8.
        /// </summary>
        public static bool IsUTF8Needed()
        {
            // With the fixed en-US default, whose ANSI code page is 1252, this returns true.
            return DefaultLanguage.TextInfo.ANSICodePage != 1251;
        }

        /// <summary>
        /// Reads the "name=text" lines of &lt;language&gt;_OEM.lng beside the program; null when
        /// the file or the name is missing.
        /// </summary>
        public static string GetLocalizedText(string name, CultureInfo culture)
        {
            // For a culture such as ru-RU this looks for ru_OEM.lng in the program's base
            // directory.
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, culture.TwoLetterISOLanguageName + "_OEM.lng");
            if (!File.Exists(file))
                return null;
            // The whole file is read again on every call, and the first matching line wins.
            foreach (string line in File.ReadAllLines(file))
            {
                int i = line.IndexOf('=');
                // i > 0 skips lines with no '=' or with '=' first; both sides are trimmed, and the
                // name match is case-sensitive, so "Title = Main" gives "Main".
                if (i > 0 && line.Substring(0, i).Trim() == name)
                    return line.Substring(i + 1).Trim();
            }
            return null;
        }

        /// <summary>
        /// Each inner ByProduct picks one brand's icon for the product, then ByBrand picks the
        /// brand; a null column falls back to the first column. For example, on the last brand any
        /// product other than IPSearcher yields null there, so the first brand's icon for that
        /// product is used.
        /// </summary>
        public static Icon FormIcon => (Icon)Get(ByBrand(
            ByProduct(nameof(Resources.RenveBexIcon), nameof(Resources.icon_peldatro_brc), nameof(Resources.PeldatroIntercomIcon), nameof(Resources.Peldatro_IP_Searcher_formIcon),
                Product == MainProduct.DevicesServiceTool ? nameof(Resources.Peldatro_DevicesServiceTool) : nameof(Resources.icon_peldatro_product)),
            ByProduct(nameof(Resources.velvano_IPV_icon), nameof(Resources.velvano_BRC_icon), nameof(Resources.velvano_intercom_icon), nameof(Resources.velvano_IP_Searcher_formIcon), nameof(Resources.velvano_IPV_icon)),
            ByProduct(nameof(Resources.NoNameIPVisorIcon), nameof(Resources.noName_BRC_icon), nameof(Resources.NoNameIntercomIcon), nameof(Resources.noName_IP_Searcher_formIcon), nameof(Resources.NoNameIPVisorIcon)),
            ByProduct(nameof(Resources.SafeIPVIcon), nameof(Resources.icon_safe_rc), nameof(Resources.SafeIntercomIcon), nameof(Resources.Safe_IP_Searcher_formIcon), nameof(Resources.icon_safe_product)),
            nameof(Resources.icon_karabiner), nameof(Resources.icon_daltania), nameof(Resources.icon_nologo), nameof(Resources.icon_torlelin),
            Product == MainProduct.IPSearcher ? nameof(Resources.Callevel_IP_Searcher_formIcon) : null));

        /// <summary>
        /// Intercom and other products have null in every column, as does the fourth column for RC,
        /// so the name and the result are null and the form icon is used instead.
        /// </summary>
        public static Icon NotifyIcon => (Icon)Get(ByBrand(
            ByProduct(nameof(Resources.PeldatroIPVNotifyIcon), nameof(Resources.notifyIcon_BRC), null, nameof(Resources.Peldatro_IP_Searcher_notify), null),
            ByProduct(nameof(Resources.velvano_IPV_notifyIcon), nameof(Resources.velvano_BRC_notifyIcon), null, nameof(Resources.velvano_IP_Searcher_notify), null),
            ByProduct(nameof(Resources.NoNameIPVisorNotifyIcon), nameof(Resources.noName_BRC_notifyIcon), null, nameof(Resources.noName_IP_Searcher_notify), null),
            ByProduct(nameof(Resources.SafeIPVNotifyIcon), null, null, nameof(Resources.Safe_IP_Searcher_notify), null),
            nameof(Resources.notifyIcon_karabiner), nameof(Resources.notifyIcon_daltania), nameof(Resources.notifyIcon_nologo), null, null)) ?? FormIcon;

        /// <summary>
        /// The same for every product; the last two brand columns fall back to the first one.
        /// </summary>
        public static Icon NotifyIconSecondMon => (Icon)Get(ByBrand(nameof(Resources.PeldatroIPVNotifyIconSecondMon),
            nameof(Resources.velvano_IPV_notifyIconSecondMon), nameof(Resources.NoNameIPVisorNotifyIconSecondMon), nameof(Resources.SafeIPVNotifyIconSecondMon),
            nameof(Resources.notifyIconSMon_karabiner), nameof(Resources.notifyIconSMon_daltania), nameof(Resources.notifyIconSMon_nologo), null, null));

        public static Icon PlayerIcon => Resources.peldatro_player;

        /// <summary>
        /// Two brands are tested before ByBrand because they have no column of their own there and
        /// would otherwise get the first column's image.
        /// </summary>
        public static Image LogoImage => Brand == Customization.BrataVioPeldatro ? Resources.BrataVioPeldatro_logo
            : Brand == Customization.VelvevoTelecom ? Resources.velvevo_telecom_rus_white_logo
            : (Image)Get(ByBrand(nameof(Resources.PeldatroIPVLogoImage), nameof(Resources.velvano_IPV_logoImage), null, nameof(Resources.SafeIPVLogoImage),
                nameof(Resources.logoImage_karabiner), nameof(Resources.logoImage_daltania), nameof(Resources.logoImage_nologo), nameof(Resources.torlelin_logo), null));

        /// <summary>
        /// Only three columns are filled; every other brand gets the first column's image.
        /// </summary>
        public static Image IntercomNotificationsIcon => (Image)Get(ByBrand(nameof(Resources.PeldatroIntercomNotificationsIcon),
            nameof(Resources.velvano_intercom_NotificationsIcon), null, nameof(Resources.SafeIntercomNotificationsIcon), null, null, null, null, null));

        /// <summary>
        /// A null name gives null without a resource lookup, which is what lets callers fall back
        /// with ??.
        /// </summary>
        private static object Get(string name)
        {
            return name == null ? null : Resources.ResourceManager.GetObject(name, Resources.Culture);
        }

        // NJ has no resource of its own name; it takes the one unclaimed brand set, daltania.
        private static string ByBrand(string peldatro, string velvano, string noName, string safe,
            string karabiner, string nj, string noLogo, string torlelin, string callevel)
        {
            // A brand without a case label here, such as VelvevoTelecom, BrataVioPeldatro or any
            // number above the listed ones, gets the first column.
            switch (Brand)
            {
                case Customization.Velvano: return velvano ?? peldatro;
                case Customization.NoName: return noName ?? peldatro;
                case Customization.Safe: return safe ?? peldatro;
                case Customization.Karabiner: return karabiner ?? peldatro;
                case Customization.NJ: return nj ?? peldatro;
                case Customization.NoLogo: return noLogo ?? peldatro;
                case Customization.Torlelin: return torlelin ?? peldatro;
                case Customization.CALLEVEL: return callevel ?? peldatro;
                default: return peldatro;
            }
        }

        private static string ByProduct(string ipVisor, string rc, string intercom, string searcher, string other)
        {
            // Both searcher variants share one name; any other product value takes the last
            // argument.
            switch (Product)
            {
                case MainProduct.IPVisor: return ipVisor;
                case MainProduct.RC: return rc;
                case MainProduct.Intercom: return intercom;
                case MainProduct.IPSearcher:
                case MainProduct.IPSearcherPro: return searcher;
                default: return other;
            }
        }
    }
}
