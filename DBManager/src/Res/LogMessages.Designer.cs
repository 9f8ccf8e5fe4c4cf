namespace DBManager.Res {
    /// <summary>
    ///   Log texts of DBManager, read from LogMessages.resx.
    /// </summary>
    internal class LogMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("DBManager.Res.LogMessages", typeof(LogMessages).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string Log_AddIndexes {
            get {
                return ResourceManager.GetString("Log_AddIndexes", resourceCulture);
            }
        }

        internal static string Log_AddTableFields {
            get {
                return ResourceManager.GetString("Log_AddTableFields", resourceCulture);
            }
        }

        internal static string Log_AlterTableFields {
            get {
                return ResourceManager.GetString("Log_AlterTableFields", resourceCulture);
            }
        }

        internal static string Log_CreateTable {
            get {
                return ResourceManager.GetString("Log_CreateTable", resourceCulture);
            }
        }

        internal static string Log_DropIndexes {
            get {
                return ResourceManager.GetString("Log_DropIndexes", resourceCulture);
            }
        }

        internal static string Log_DropTableFields {
            get {
                return ResourceManager.GetString("Log_DropTableFields", resourceCulture);
            }
        }

        internal static string Log_ReconnectComplete {
            get {
                return ResourceManager.GetString("Log_ReconnectComplete", resourceCulture);
            }
        }

        internal static string Log_SecondAttemptQueryExecute {
            get {
                return ResourceManager.GetString("Log_SecondAttemptQueryExecute", resourceCulture);
            }
        }
    }
}
