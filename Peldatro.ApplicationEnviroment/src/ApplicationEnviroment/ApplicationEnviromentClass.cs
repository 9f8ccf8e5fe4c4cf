using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ApplicationEnviroment
{
    /// <summary>
    /// Process-wide environment of a program: settings folder, interface culture, main window, and
    /// the key/value application settings kept in the settings database (Firebird, through DBManager).
    /// A database name "" means the default database SettingsPath\DB\&lt;GetDefaultDBFileName()&gt;.FDB;
    /// the table defaults to "AppSettings". Values are stored as strings.
    /// </summary>
    public static class ApplicationEnviroment
    {
        private const string DefaultTable = "AppSettings";
        private const string TableStructure = "KEYNAME VARCHAR(250) NOT NULL PRIMARY KEY,KEYVALUE VARCHAR(4000)";
        private const string CultureKey = "languageName";

        private static CultureInfo appCulture;

        /// <summary>
        /// Root folder of the program's data; the settings databases lie in its DB subfolder.
        /// </summary>
        public static string SettingsPath { get; set; }

        public static IntPtr MainFormHandle { get; set; }

        public static CultureInfo[] SupportedCultures { get; } = { CultureInfo.GetCultureInfo("ru-RU"), CultureInfo.GetCultureInfo("en-US") };

        /// <summary>
        /// Culture the threads of the process start with; the OEM default language until SetDefaultCulture.
        /// </summary>
        public static CultureInfo DefaultCulture { get; private set; } = OEMResources.Items.DefaultLanguage;

        /// <summary>
        /// Interface culture chosen by the user, read once from the setting "languageName" of the default
        /// database. Setting it stores the choice there.
        /// </summary>
        public static CultureInfo AppCulture
        {
            get
            {
                if (appCulture == null)
                {
                    try
                    {
                        string name = ReadAppSettings(CultureKey) as string;
                        appCulture = string.IsNullOrEmpty(name) ? DefaultCulture : new CultureInfo(name);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                        appCulture = DefaultCulture;
                    }
                }
                return appCulture;
            }
            set { SetAppCulture(value, true); }
        }

        /// <summary>
        /// Sets the interface culture; with save the choice is also written to the default database.
        /// </summary>
        public static void SetAppCulture(CultureInfo culture, bool save)
        {
            appCulture = culture;
            if (save)
                WriteAppSettings(CultureKey, culture.Name);
        }

        /// <summary>
        /// Makes culture the culture of the calling thread and of every thread started later.
        /// </summary>
        public static void SetDefaultCulture(CultureInfo culture)
        {
            DefaultCulture = culture;
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
        }

        /// <summary>
        /// The per-user local application data folder &lt;LocalAppData&gt;\companyName\dirName, created
        /// when create is set.
        /// </summary>
        public static string GetLocalUserAppDataPath(bool create, string companyName, string dirName)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), companyName, dirName);
            if (create && !Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Name of the program's own settings database: the name of the running program's assembly, or
        /// in an application domain that runs no program of its own (a host's, such as a test runner's)
        /// the name of that domain.
        /// </summary>
        public static string GetDefaultDBFileName()
        {
            Assembly program = Assembly.GetEntryAssembly();
            return program != null ? program.GetName().Name : AppDomain.CurrentDomain.FriendlyName;
        }

        /// <summary>
        /// Opens (creating it if missing) the settings database dbName, or for "" the default one in
        /// SettingsPath (the program's folder while it is not set). Returns null when it cannot be
        /// opened; the caller disposes the manager.
        /// </summary>
        public static DBManager.DBManager GetSettingsDBManager(string dbName)
        {
            if (string.IsNullOrEmpty(dbName))
                dbName = Path.Combine(SettingsPath ?? AppDomain.CurrentDomain.BaseDirectory, "DB", (GetDefaultDBFileName() + ".FDB").ToUpper());
            DBManager.DBManager db = null;
            try
            {
                db = new DBManager.DBManager(dbName);
                db.Connect(dbName);
                return db;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
                db?.Dispose();
                return null;
            }
        }

        public static void ReadAppSettings(ref Hashtable settings)
        {
            ReadAppSettings(ref settings, "", DefaultTable);
        }

        /// <summary>
        /// Replaces the value of each key of settings that is stored in tableName; other keys keep
        /// the value they came with.
        /// </summary>
        public static void ReadAppSettings(ref Hashtable settings, string dbName, string tableName)
        {
            using (DBManager.DBManager db = OpenSettingsTable(dbName, tableName))
            {
                DataSet data = (DataSet)db?.QuerryExecuteSellect("select KEYNAME, KEYVALUE from " + tableName, null);
                if (data == null)
                    return;
                foreach (DataRow row in data.Tables[0].Rows)
                {
                    string key = (string)row[0];
                    if (settings.ContainsKey(key))
                        settings[key] = row[1];
                }
            }
        }

        /// <summary>
        /// The stored value of key, or null when it is not stored.
        /// </summary>
        public static object ReadAppSettings(string key)
        {
            return ReadAppSettings(key, "", DefaultTable);
        }

        public static object ReadAppSettings(string key, string dbName, string tableName)
        {
            Hashtable settings = new Hashtable { { key, null } };
            ReadAppSettings(ref settings, dbName, tableName);
            return settings[key];
        }

        public static void WriteAppSettings(Hashtable settings)
        {
            WriteAppSettings(settings, "", DefaultTable);
        }

        /// <summary>
        /// Stores every key of settings in tableName in one transaction, adding the keys not yet stored.
        /// </summary>
        public static void WriteAppSettings(Hashtable settings, string dbName, string tableName)
        {
            using (DBManager.DBManager db = OpenSettingsTable(dbName, tableName))
            {
                if (db == null)
                    return;
                db.TransactBegin();
                foreach (DictionaryEntry entry in settings)
                {
                    db.QuerryExecuteVoid("update or insert into " + tableName + " (KEYNAME, KEYVALUE) values (?, ?) matching (KEYNAME)",
                        new object[] { entry.Key.ToString(), entry.Value == null ? DBNull.Value : (object)entry.Value.ToString() });
                }
                db.TransactCommit();
            }
        }

        public static void WriteAppSettings(string key, object value)
        {
            WriteAppSettings(key, value, "", DefaultTable);
        }

        public static void WriteAppSettings(string key, object value, string dbName, string tableName)
        {
            WriteAppSettings(new Hashtable { { key, value } }, dbName, tableName);
        }

        /// <summary>
        /// The opened database with tableName present, or null when the database cannot be opened
        /// (the error is published, and reads and writes then do nothing).
        /// </summary>
        private static DBManager.DBManager OpenSettingsTable(string dbName, string tableName)
        {
            DBManager.DBManager db = GetSettingsDBManager(dbName);
            db?.CheckTableStructure(tableName, TableStructure);
            return db;
        }
    }
}
