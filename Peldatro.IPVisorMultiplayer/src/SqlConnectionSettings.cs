/*
 * Holds the MS SQL connection parameters as user-scoped settings. Each property reads and writes
 * the ApplicationSettingsBase indexer under its own name, and one shared synchronized instance is
 * reached through Default, so all readers see the same values.
 */
using System.Configuration;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Параметры соединения с MS SQL, которые SqlConnectionControl хранит в user.config
    /// </summary>
    public sealed class SqlConnectionSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns SettingsBase, so the cast is needed to get the typed instance back;
        /// the marked instance makes the base indexer lock on each access.
        /// </summary>
        private static readonly SqlConnectionSettings defaultInstance = (SqlConnectionSettings)Synchronized(new SqlConnectionSettings());

        public static SqlConnectionSettings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Server
        {
            // The key string must match the property name exactly, because the base class finds
            // the setting by that name; a different key throws SettingsPropertyNotFoundException.
            get { return (string)this["Server"]; }
            set { this["Server"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string Database
        {
            get { return (string)this["Database"]; }
            set { this["Database"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SqlUser
        {
            get { return (string)this["SqlUser"]; }
            set { this["SqlUser"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SqlPassword
        {
            get { return (string)this["SqlPassword"]; }
            set { this["SqlPassword"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SqlAuthorization
        {
            // The "False" default is converted to bool when the settings load, so this unboxing
            // cast gets a bool.
            get { return (bool)this["SqlAuthorization"]; }
            set { this["SqlAuthorization"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ConnectionString
        {
            get { return (string)this["ConnectionString"]; }
            set { this["ConnectionString"] = value; }
        }

        /// <summary>Новая версия программы: значения переносятся из настроек прежней (Upgrade)</summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool UpgradeRequired
        {
            // A fresh user.config reads True from the default until False is stored and the
            // settings are saved.
            get { return (bool)this["UpgradeRequired"]; }
            set { this["UpgradeRequired"] = value; }
        }
    }
}
