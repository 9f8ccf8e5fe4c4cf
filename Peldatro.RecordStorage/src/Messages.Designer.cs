namespace Peldatro.RecordStorage {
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
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.RecordStorage.Messages", typeof(Messages).Assembly);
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
        
        internal static string CantConnectFolder {
            get {
                return ResourceManager.GetString("CantConnectFolder", resourceCulture);
            }
        }
        
        internal static string ChannelsNum {
            get {
                return ResourceManager.GetString("ChannelsNum", resourceCulture);
            }
        }
        
        internal static string CleanFoldersList {
            get {
                return ResourceManager.GetString("CleanFoldersList", resourceCulture);
            }
        }
        
        internal static string DataBaseAccessError {
            get {
                return ResourceManager.GetString("DataBaseAccessError", resourceCulture);
            }
        }
        
        internal static string DataBaseReadError {
            get {
                return ResourceManager.GetString("DataBaseReadError", resourceCulture);
            }
        }
        
        internal static string DbSuccessfulyTested {
            get {
                return ResourceManager.GetString("DbSuccessfulyTested", resourceCulture);
            }
        }
        
        internal static string DeleteEmptyFolder {
            get {
                return ResourceManager.GetString("DeleteEmptyFolder", resourceCulture);
            }
        }
        
        internal static string DeleteEmptyFolders {
            get {
                return ResourceManager.GetString("DeleteEmptyFolders", resourceCulture);
            }
        }
        
        internal static string DeleteFilesFromFolders {
            get {
                return ResourceManager.GetString("DeleteFilesFromFolders", resourceCulture);
            }
        }
        
        internal static string DeleteFoldersFromDisk {
            get {
                return ResourceManager.GetString("DeleteFoldersFromDisk", resourceCulture);
            }
        }
        
        internal static string DeleteFoldersFromList {
            get {
                return ResourceManager.GetString("DeleteFoldersFromList", resourceCulture);
            }
        }
        
        internal static string DirectoriesAddAtLeastOne {
            get {
                return ResourceManager.GetString("DirectoriesAddAtLeastOne", resourceCulture);
            }
        }
        
        internal static string DirectoryUnauthorized {
            get {
                return ResourceManager.GetString("DirectoryUnauthorized", resourceCulture);
            }
        }
        
        internal static string DirectoryWriteUnability {
            get {
                return ResourceManager.GetString("DirectoryWriteUnability", resourceCulture);
            }
        }
        
        internal static string Done {
            get {
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string FolderEditingComplete {
            get {
                return ResourceManager.GetString("FolderEditingComplete", resourceCulture);
            }
        }
        
        internal static string FreeSpaceClean {
            get {
                return ResourceManager.GetString("FreeSpaceClean", resourceCulture);
            }
        }
        
        internal static string HeaderError {
            get {
                return ResourceManager.GetString("HeaderError", resourceCulture);
            }
        }
        
        internal static string HeaderNotification {
            get {
                return ResourceManager.GetString("HeaderNotification", resourceCulture);
            }
        }
        
        internal static string HeaderSuccess {
            get {
                return ResourceManager.GetString("HeaderSuccess", resourceCulture);
            }
        }
        
        internal static string HeaderWarning {
            get {
                return ResourceManager.GetString("HeaderWarning", resourceCulture);
            }
        }
        
        internal static string InFolders {
            get {
                return ResourceManager.GetString("InFolders", resourceCulture);
            }
        }
        
        internal static string InvalidSQLServerName {
            get {
                return ResourceManager.GetString("InvalidSQLServerName", resourceCulture);
            }
        }
        
        internal static string InvalidSQLUserName {
            get {
                return ResourceManager.GetString("InvalidSQLUserName", resourceCulture);
            }
        }
        
        internal static string InvalidSQLUserPass {
            get {
                return ResourceManager.GetString("InvalidSQLUserPass", resourceCulture);
            }
        }
        
        internal static string IPAdress {
            get {
                return ResourceManager.GetString("IPAdress", resourceCulture);
            }
        }
        
        internal static string MergingComplete {
            get {
                return ResourceManager.GetString("MergingComplete", resourceCulture);
            }
        }
        
        internal static string NoDirSettingsData {
            get {
                return ResourceManager.GetString("NoDirSettingsData", resourceCulture);
            }
        }
        
        internal static string NoRegFilesSettingsData {
            get {
                return ResourceManager.GetString("NoRegFilesSettingsData", resourceCulture);
            }
        }
        
        internal static string NoSuchDirectory {
            get {
                return ResourceManager.GetString("NoSuchDirectory", resourceCulture);
            }
        }
        
        internal static string PathTooLong {
            get {
                return ResourceManager.GetString("PathTooLong", resourceCulture);
            }
        }
        
        internal static string ReadingFS {
            get {
                return ResourceManager.GetString("ReadingFS", resourceCulture);
            }
        }
        
        internal static string ReadingSQLBase {
            get {
                return ResourceManager.GetString("ReadingSQLBase", resourceCulture);
            }
        }
        
        internal static string SavingDaysClean {
            get {
                return ResourceManager.GetString("SavingDaysClean", resourceCulture);
            }
        }
        
        internal static string SuchFolderAlreadyExist {
            get {
                return ResourceManager.GetString("SuchFolderAlreadyExist", resourceCulture);
            }
        }
        
        internal static string SyncAborted {
            get {
                return ResourceManager.GetString("SyncAborted", resourceCulture);
            }
        }
        
        internal static string SyncFSSQL {
            get {
                return ResourceManager.GetString("SyncFSSQL", resourceCulture);
            }
        }
        
        internal static string SynchronizationCompleteError {
            get {
                return ResourceManager.GetString("SynchronizationCompleteError", resourceCulture);
            }
        }
        
        internal static string SynchronizationCompleteSuccess {
            get {
                return ResourceManager.GetString("SynchronizationCompleteSuccess", resourceCulture);
            }
        }
        
        internal static string SyncSQLFSAdd {
            get {
                return ResourceManager.GetString("SyncSQLFSAdd", resourceCulture);
            }
        }
        
        internal static string SyncSQLFSDelete {
            get {
                return ResourceManager.GetString("SyncSQLFSDelete", resourceCulture);
            }
        }
        
        internal static string UnableToCopyInThisFolder {
            get {
                return ResourceManager.GetString("UnableToCopyInThisFolder", resourceCulture);
            }
        }
        
        internal static string UnableToCreateFolder {
            get {
                return ResourceManager.GetString("UnableToCreateFolder", resourceCulture);
            }
        }
        
        internal static string UnableToCreateFolderChooseAnother {
            get {
                return ResourceManager.GetString("UnableToCreateFolderChooseAnother", resourceCulture);
            }
        }
        
        internal static string UnableToCreateFolderNoCopy {
            get {
                return ResourceManager.GetString("UnableToCreateFolderNoCopy", resourceCulture);
            }
        }
        
        internal static string UnableToCreateFolderNoDelete {
            get {
                return ResourceManager.GetString("UnableToCreateFolderNoDelete", resourceCulture);
            }
        }
        
        internal static string UnableToMoveInThisFolder {
            get {
                return ResourceManager.GetString("UnableToMoveInThisFolder", resourceCulture);
            }
        }
        
        internal static string UnableToRollback {
            get {
                return ResourceManager.GetString("UnableToRollback", resourceCulture);
            }
        }
        
        internal static string UnableToWriteInThisFolder {
            get {
                return ResourceManager.GetString("UnableToWriteInThisFolder", resourceCulture);
            }
        }
        
        internal static string UsedSpaceClean {
            get {
                return ResourceManager.GetString("UsedSpaceClean", resourceCulture);
            }
        }
        
        internal static string WrongLoginOrPassword {
            get {
                return ResourceManager.GetString("WrongLoginOrPassword", resourceCulture);
            }
        }
        
        internal static string WrongLoginOrPasswordNoAdd {
            get {
                return ResourceManager.GetString("WrongLoginOrPasswordNoAdd", resourceCulture);
            }
        }
    }
}
