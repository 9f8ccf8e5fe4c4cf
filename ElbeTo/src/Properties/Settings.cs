/*
 * Stores per-user program settings through ApplicationSettingsBase. Each property reads and writes
 * the indexer under its own name, so the property name and the key must stay equal. Defaults come
 * from the DefaultSettingValue strings. ExcludeSubnets and ShortKeys have none and read as null
 * until a value is set or loaded. Changes persist only when Save is called.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;

namespace ElbeTo.Properties
{
    /// <summary>Пользовательские настройки программы (user.config).</summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the single shared instance so that Default can be used from several
        /// threads.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>Версия сборки, записавшей настройки; при несовпадении настройки переносятся (Upgrade).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string AssemblyVersion
        {
            get { return (string)this["AssemblyVersion"]; }
            set { this["AssemblyVersion"] = value; }
        }

        /// <summary>Интервал повторения поиска, с.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("10")]
        public uint SearchTimeOut
        {
            get { return (uint)this["SearchTimeOut"]; }
            set { this["SearchTimeOut"] = value; }
        }

        /// <summary>Адреса интерфейсов, исключённых из поиска.</summary>
        [UserScopedSetting]
        public StringCollection ExcludeSubnets
        {
            get { return (StringCollection)this["ExcludeSubnets"]; }
            set { this["ExcludeSubnets"] = value; }
        }

        /// <summary>Горячие клавиши пунктов меню.</summary>
        [UserScopedSetting]
        public List<ShortKeyItem> ShortKeys
        {
            get { return (List<ShortKeyItem>)this["ShortKeys"]; }
            set { this["ShortKeys"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsSubnetFilteringDisabled
        {
            get { return (bool)this["IsSubnetFilteringDisabled"]; }
            set { this["IsSubnetFilteringDisabled"] = value; }
        }

        /// <summary>Язык интерфейса (имя культуры); пустая строка - язык по умолчанию.</summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Language
        {
            // Program reads this at start-up, and a name that is not a valid culture makes
            // start-up fail there.
            get { return (string)this["Language"]; }
            set { this["Language"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseComToOpenIE
        {
            get { return (bool)this["UseComToOpenIE"]; }
            set { this["UseComToOpenIE"] = value; }
        }
    }
}
