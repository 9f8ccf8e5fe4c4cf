namespace DBManager {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ErrorMessages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ErrorMessages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DBManager.ErrorMessages", typeof(ErrorMessages).Assembly);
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
        ///   Ищет локализованную строку, похожую на BackupException.
        /// </summary>
        internal static string BackupException {
            get {
                return ResourceManager.GetString("BackupException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на BackupNotImplementedException.
        /// </summary>
        internal static string BackupNotImplementedException {
            get {
                return ResourceManager.GetString("BackupNotImplementedException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CheckTableIndexesException.
        /// </summary>
        internal static string CheckTableIndexesException {
            get {
                return ResourceManager.GetString("CheckTableIndexesException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CheckTableStructureException.
        /// </summary>
        internal static string CheckTableStructureException {
            get {
                return ResourceManager.GetString("CheckTableStructureException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на CommandExecuteException.
        /// </summary>
        internal static string CommandExecuteException {
            get {
                return ResourceManager.GetString("CommandExecuteException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DataBaseConnectionException.
        /// </summary>
        internal static string DataBaseConnectionException {
            get {
                return ResourceManager.GetString("DataBaseConnectionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DataBaseCreateException.
        /// </summary>
        internal static string DataBaseCreateException {
            get {
                return ResourceManager.GetString("DataBaseCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DatabaseDisconnectException.
        /// </summary>
        internal static string DatabaseDisconnectException {
            get {
                return ResourceManager.GetString("DatabaseDisconnectException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на DBManagerMissingException.
        /// </summary>
        internal static string DBManagerMissingException {
            get {
                return ResourceManager.GetString("DBManagerMissingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значения не могут быть пустыми.
        /// </summary>
        internal static string EmptyValue {
            get {
                return ResourceManager.GetString("EmptyValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось изменить кодировку для {0}.{1}.
        /// </summary>
        internal static string ErrorChangeCharsetException {
            get {
                return ResourceManager.GetString("ErrorChangeCharsetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось создать таблицу {0} в базе данных {1}.
        /// </summary>
        internal static string ErrorCreateTableException {
            get {
                return ResourceManager.GetString("ErrorCreateTableException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При проверке кодировки базы данных {0} произошла ошибка.
        /// </summary>
        internal static string ErrorErrorCheckingCarsetException {
            get {
                return ResourceManager.GetString("ErrorErrorCheckingCarsetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить список таблиц базы данных {0}.
        /// </summary>
        internal static string ErrorGetTableListException {
            get {
                return ResourceManager.GetString("ErrorGetTableListException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Определение типа {0} для таблицы {1} вызвало исключение.
        /// </summary>
        internal static string FieldTypeDefinitionException {
            get {
                return ResourceManager.GetString("FieldTypeDefinitionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Определение типа {0} для таблицы {1} вызвало исключение.
        /// </summary>
        internal static string FieldTypeVerificationException {
            get {
                return ResourceManager.GetString("FieldTypeVerificationException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось сгенерировать Id.
        /// </summary>
        internal static string GenerateIDException {
            get {
                return ResourceManager.GetString("GenerateIDException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить кодировку для таблицы {0}.
        /// </summary>
        internal static string GetTableCharsetException {
            get {
                return ResourceManager.GetString("GetTableCharsetException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить тип таблицы {0}.
        /// </summary>
        internal static string GetTableEngineException {
            get {
                return ResourceManager.GetString("GetTableEngineException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время создания индекса ({0}) для таблицы {1} произошла ошибка.
        /// </summary>
        internal static string IndexCreatingException {
            get {
                return ResourceManager.GetString("IndexCreatingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не задано соединение с базой данных.
        /// </summary>
        internal static string MissingDatabaseConnectionException {
            get {
                return ResourceManager.GetString("MissingDatabaseConnectionException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано имя базы данных.
        /// </summary>
        internal static string MissingDatabaseNameException {
            get {
                return ResourceManager.GetString("MissingDatabaseNameException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось создать/проверить таблицы для MSSQL базы данных {0}.
        /// </summary>
        internal static string MSSQLDbManagerCreateException {
            get {
                return ResourceManager.GetString("MSSQLDbManagerCreateException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Указаны некорректные параметры подключения к MSSQL базе данных: {0}.
        /// </summary>
        internal static string MSSQLInvalidConnectionParameters {
            get {
                return ResourceManager.GetString("MSSQLInvalidConnectionParameters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на NeedAdd.
        /// </summary>
        internal static string NeedAdd {
            get {
                return ResourceManager.GetString("NeedAdd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на NeedChange.
        /// </summary>
        internal static string NeedChange {
            get {
                return ResourceManager.GetString("NeedChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на NeedRemove.
        /// </summary>
        internal static string NeedRemove {
            get {
                return ResourceManager.GetString("NeedRemove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка проверки наличия таблицы {0} в базе данных {1}.
        /// </summary>
        internal static string TableExistenceCheckingException {
            get {
                return ResourceManager.GetString("TableExistenceCheckingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При модификации индексов таблицы {0} вазникло исключение.
        /// </summary>
        internal static string TableIndexesModifyException {
            get {
                return ResourceManager.GetString("TableIndexesModifyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В базе данных не найдена таблица {0}.
        /// </summary>
        internal static string TableNotFoundException {
            get {
                return ResourceManager.GetString("TableNotFoundException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось модифицировать структуру таблицы {0}.
        /// </summary>
        internal static string TableStructureModifyException {
            get {
                return ResourceManager.GetString("TableStructureModifyException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось начать транзакцию.
        /// </summary>
        internal static string TransactBeginException {
            get {
                return ResourceManager.GetString("TransactBeginException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось подтвердить транзакцию.
        /// </summary>
        internal static string TransactCommitException {
            get {
                return ResourceManager.GetString("TransactCommitException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось отменить транзакцию.
        /// </summary>
        internal static string TransactRollbackException {
            get {
                return ResourceManager.GetString("TransactRollbackException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удается обнаружить MySQL.
        /// </summary>
        internal static string UnableToFindMySQLException {
            get {
                return ResourceManager.GetString("UnableToFindMySQLException", resourceCulture);
            }
        }
    }
}
