using System;
using System.Collections;
using System.Data;
using System.IO;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;

namespace Peldatro.RecordStorage
{
    /// <summary>
    /// Rule by which an auto-cleaner frees a record folder. The folder's limit (column
    /// free_space_limit) is megabytes of free disk space, megabytes of recordings, or days kept.
    /// </summary>
    public enum AutoCleanType
    {
        freeSpace,
        usedSpace,
        savingDays
    }

    /// <summary>
    /// Where recorded files are registered: found by the folder layout on disk (LowRegister,
    /// FileSystem), or in a table of an MS SQL (Database) or MySQL (MySQLDatabase) database.
    /// </summary>
    public enum FileRegistrationType
    {
        None,
        LowRegister,
        FileSystem,
        Database,
        MySQLDatabase
    }

    public static class RecordSettingsConstants
    {
        /// <summary>
        /// Default database for the registration of recorded files.
        /// </summary>
        public const string SQLDBName = "RecordStorage";

        public const string MySQLServerInstanceDefaultName = "localhost";
    }

    /// <summary>
    /// Settings of the record storage: the registration of files and the record folders, each
    /// row with its login for a network share and its auto-clean rule. A new instance reads the
    /// stored settings (application settings of the program); WriteSettings stores them.
    /// </summary>
    public class RecordStorageSettings : ICloneable
    {
        private const string RegTypeKey = "recordStorageRegistrationType", DbServerKey = "recordStorageDbServer",
            DbNameKey = "recordStorageDbName", DbLoginKey = "recordStorageDbLogin", DbPassKey = "recordStorageDbPass",
            DirectoriesKey = "recordStorageDirectories";

        public string DbServer { get; set; } = "";
        public string DbName { get; set; } = RecordSettingsConstants.SQLDBName;
        public string DbLogin { get; set; } = "";
        public string DbPass { get; set; } = "";
        public FileRegistrationType FileRegistrationType { get; set; }

        /// <summary>
        /// Record folders: dir, dir_login, dir_pass, auto_clear_type (an AutoCleanType name),
        /// free_space_limit (0: no auto-clean).
        /// </summary>
        public DataTable DirectoriesSettings { get; private set; }

        /// <summary>
        /// Set when the registration or the folders were changed since the last WriteSettings.
        /// </summary>
        public bool IsRegFilesSettingsChanged { get; set; }

        public RecordStorageSettings()
        {
            DirectoriesSettings = new DataTable("RootFolders");
            DirectoriesSettings.Columns.Add("dir");
            DirectoriesSettings.Columns.Add("dir_login");
            DirectoriesSettings.Columns.Add("dir_pass");
            DirectoriesSettings.Columns.Add("auto_clear_type");
            DirectoriesSettings.Columns.Add("free_space_limit", typeof(uint)).DefaultValue = 0u;

            try
            {
                Hashtable stored = new Hashtable { { RegTypeKey, null }, { DbServerKey, null }, { DbNameKey, null }, { DbLoginKey, null }, { DbPassKey, null } };
                AppEnv.ReadAppSettings(ref stored);
                if (stored[RegTypeKey] != null)
                    FileRegistrationType = (FileRegistrationType)Enum.Parse(typeof(FileRegistrationType), stored[RegTypeKey].ToString());
                DbServer = (string)stored[DbServerKey] ?? DbServer;
                DbName = (string)stored[DbNameKey] ?? DbName;
                DbLogin = (string)stored[DbLoginKey] ?? DbLogin;
                DbPass = (string)stored[DbPassKey] ?? DbPass;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new ReadRegistrationFilesSettingsException(ex));
            }

            try
            {
                string xml = AppEnv.ReadAppSettings(DirectoriesKey) as string;
                if (!string.IsNullOrEmpty(xml))
                    DirectoriesSettings.ReadXml(new StringReader(xml));
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new ReadDirectoriesSettingsException(ex));
            }
        }

        public void WriteSettings()
        {
            try
            {
                AppEnv.WriteAppSettings(new Hashtable { { RegTypeKey, FileRegistrationType }, { DbServerKey, DbServer },
                    { DbNameKey, DbName }, { DbLoginKey, DbLogin }, { DbPassKey, DbPass } });
            }
            catch (Exception ex)
            {
                throw new WriteRegistrationFilesSettingsException(ex);
            }

            try
            {
                StringWriter xml = new StringWriter();
                DirectoriesSettings.WriteXml(xml);
                AppEnv.WriteAppSettings(DirectoriesKey, xml.ToString());
            }
            catch (Exception ex)
            {
                throw new WriteDirectoriesSettingsException(ex);
            }
            IsRegFilesSettingsChanged = false;
        }

        public object Clone()
        {
            RecordStorageSettings clone = (RecordStorageSettings)MemberwiseClone();
            clone.DirectoriesSettings = DirectoriesSettings.Copy();
            return clone;
        }
    }
}
