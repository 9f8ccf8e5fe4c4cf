namespace Peldatro.IPVisorMultiplayer {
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
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.IPVisorMultiplayer.Messages", typeof(Messages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Внимание.
        /// </summary>
        internal static string Attention {
            get {
                return ResourceManager.GetString("Attention", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Резервное копирование успешно завершено.
        /// </summary>
        internal static string BackupSuccessful {
            get {
                return ResourceManager.GetString("BackupSuccessful", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Камера.
        /// </summary>
        internal static string Camera {
            get {
                return ResourceManager.GetString("Camera", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отменить.
        /// </summary>
        internal static string CardForm_ButtonCancelText {
            get {
                return ResourceManager.GetString("CardForm_ButtonCancelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить.
        /// </summary>
        internal static string CardForm_ButtonSaveText {
            get {
                return ResourceManager.GetString("CardForm_ButtonSaveText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание подключения к устройству.
        /// </summary>
        internal static string CardForm_TitleTest {
            get {
                return ResourceManager.GetString("CardForm_TitleTest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение сохранения.
        /// </summary>
        internal static string ChangeSavingConfirmation {
            get {
                return ResourceManager.GetString("ChangeSavingConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В текущей конфигурации имеются изменения, требующие сохранения.&lt;br&gt;Сохранить изменения в конфигурации?.
        /// </summary>
        internal static string ChangeSavingQuestion {
            get {
                return ResourceManager.GetString("ChangeSavingQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация обновлена.
        /// </summary>
        internal static string ConfigUpdated {
            get {
                return ResourceManager.GetString("ConfigUpdated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось создать подключение к устройству.
        /// </summary>
        internal static string ConnectionFailed {
            get {
                return ResourceManager.GetString("ConnectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Результат создания подключения к устройству.
        /// </summary>
        internal static string ConnectionResult {
            get {
                return ResourceManager.GetString("ConnectionResult", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключение получено.
        /// </summary>
        internal static string ConnectionSuccessfully {
            get {
                return ResourceManager.GetString("ConnectionSuccessfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Идет копирование....
        /// </summary>
        internal static string Copying {
            get {
                return ResourceManager.GetString("Copying", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание плееров.
        /// </summary>
        internal static string CreatingPlayersOperation {
            get {
                return ResourceManager.GetString("CreatingPlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Загрузка данных.
        /// </summary>
        internal static string DataLoading {
            get {
                return ResourceManager.GetString("DataLoading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уничтожение плееров.
        /// </summary>
        internal static string DeletePlayersOperation {
            get {
                return ResourceManager.GetString("DeletePlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство снимок.
        /// </summary>
        internal static string DeviceSnapShot {
            get {
                return ResourceManager.GetString("DeviceSnapShot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство видео.
        /// </summary>
        internal static string DeviceVideo {
            get {
                return ResourceManager.GetString("DeviceVideo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Стереть скопированное.
        /// </summary>
        internal static string EraseCopied {
            get {
                return ResourceManager.GetString("EraseCopied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Error.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при получении списка последовательностей устройства.
        /// </summary>
        internal static string ErrorGettingFileList {
            get {
                return ResourceManager.GetString("ErrorGettingFileList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при выполнении резервного копирования.
        /// </summary>
        internal static string ErrorOnBackup {
            get {
                return ResourceManager.GetString("ErrorOnBackup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подтверждение выхода.
        /// </summary>
        internal static string ExitConfirm {
            get {
                return ResourceManager.GetString("ExitConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Резервное копирование видеофайлов.
        /// </summary>
        internal static string FolderDescription {
            get {
                return ResourceManager.GetString("FolderDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не указано имя каталога.
        /// </summary>
        internal static string FolderNameNotSpecified {
            get {
                return ResourceManager.GetString("FolderNameNotSpecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При удалении каталога будут удалены и все данные конфигурации сформирванные в нем.
        ///Вы уверены, что хотите удалить выбранный каталог?.
        /// </summary>
        internal static string FolderRemoveConfirmation {
            get {
                return ResourceManager.GetString("FolderRemoveConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Папки.
        /// </summary>
        internal static string Folders {
            get {
                return ResourceManager.GetString("Folders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пошаговый просмотр плееров.
        /// </summary>
        internal static string FrameStepPlayersOperation {
            get {
                return ResourceManager.GetString("FrameStepPlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для применения изменений необходимо сохранить текущую конфигурацию и перезапуститть программу.
        ///Сохранить конфигурацию и перезапустить программу?.
        /// </summary>
        internal static string LanguageChangeMessage {
            get {
                return ResourceManager.GetString("LanguageChangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Все плееры в позиции.
        /// </summary>
        internal static string Log_AllPlayersInPosition {
            get {
                return ResourceManager.GetString("Log_AllPlayersInPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Главная форма. Все плееры ожидают открытия файлов.
        /// </summary>
        internal static string Log_MainFormAllPlayersWaiting {
            get {
                return ResourceManager.GetString("Log_MainFormAllPlayersWaiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удалить сопоставление плеера с видеокамерой?.
        /// </summary>
        internal static string MappingDeletionConfirmation {
            get {
                return ResourceManager.GetString("MappingDeletionConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление сопоставления плеера с видеокамерой.
        /// </summary>
        internal static string MappingDeletionHeader {
            get {
                return ResourceManager.GetString("MappingDeletionHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть.
        /// </summary>
        internal static string MSG_Close {
            get {
                return ResourceManager.GetString("MSG_Close", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Файл конфигурации успешно загружен.
        /// </summary>
        internal static string MSG_FileSaved {
            get {
                return ResourceManager.GetString("MSG_FileSaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный интервал.
        /// </summary>
        internal static string MSG_InvalidInterval {
            get {
                return ResourceManager.GetString("MSG_InvalidInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Устройство не было выбрано.
        ///Пожалуйста, выберите устройство и начальный момент времени размещения.
        /// </summary>
        internal static string MSG_NotDeviceSelect {
            get {
                return ResourceManager.GetString("MSG_NotDeviceSelect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на OK.
        /// </summary>
        internal static string MSG_OK {
            get {
                return ResourceManager.GetString("MSG_OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данное устройство уже выбрано для размещения в текущих координатах.
        /// </summary>
        internal static string MSG_SimultaneouslyDevice {
            get {
                return ResourceManager.GetString("MSG_SimultaneouslyDevice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Для выбранных каталогов видеофайлы не обнаружены.
        /// </summary>
        internal static string MSG_VideoFilesNotFound {
            get {
                return ResourceManager.GetString("MSG_VideoFilesNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время запуска программы была запущена операция. 
        ///Дождитесь завершения запущенной операции и повторите попытку.
        /// </summary>
        internal static string MSG_WaitPrevoiceOperation {
            get {
                return ResourceManager.GetString("MSG_WaitPrevoiceOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет файлов для экспорта..
        /// </summary>
        internal static string NoFilesToExport {
            get {
                return ResourceManager.GetString("NoFilesToExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На целевом томе недостаточно свободного места..
        /// </summary>
        internal static string NotEnoughSpace {
            get {
                return ResourceManager.GetString("NotEnoughSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внимание.
        /// </summary>
        internal static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция отменена.
        /// </summary>
        internal static string OperationCancelled {
            get {
                return ResourceManager.GetString("OperationCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После нажатия &quot;Сохранить&quot;, все изменения в настройках языка сохранятся и вот примернение языка просходит после перезапуска программы.
        ///При нажатии &quot;Отменить&quot;, изменения сохранены не будут..
        /// </summary>
        internal static string OtherLanguageChangeMessage {
            get {
                return ResourceManager.GetString("OtherLanguageChangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пауза плееров.
        /// </summary>
        internal static string PausePlayersOperation {
            get {
                return ResourceManager.GetString("PausePlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плеер.
        /// </summary>
        internal static string PlayerFormTitle {
            get {
                return ResourceManager.GetString("PlayerFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Печать даты и времени.
        /// </summary>
        internal static string PrintingDateTime {
            get {
                return ResourceManager.GetString("PrintingDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запись даты и времени.
        /// </summary>
        internal static string RecordingDateTime {
            get {
                return ResourceManager.GetString("RecordingDateTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы действительно хотите удалить указанную папку? .
        /// </summary>
        internal static string RemoveFolderQuestion {
            get {
                return ResourceManager.GetString("RemoveFolderQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка отметки синхронизации каждого плеера.
        /// </summary>
        internal static string SetClockingMarkPlayerOperation {
            get {
                return ResourceManager.GetString("SetClockingMarkPlayerOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка скорости плееров.
        /// </summary>
        internal static string SetRatePlayersOperation {
            get {
                return ResourceManager.GetString("SetRatePlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск плееров.
        /// </summary>
        internal static string StartPlayersOperation {
            get {
                return ResourceManager.GetString("StartPlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Останов плееров.
        /// </summary>
        internal static string StopPlayersOperation {
            get {
                return ResourceManager.GetString("StopPlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не удалось получить доступ к выбранному каталогу.
        /// </summary>
        internal static string UnableToGetAccessFolder {
            get {
                return ResourceManager.GetString("UnableToGetAccessFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидайте....
        /// </summary>
        internal static string Wait {
            get {
                return ResourceManager.GetString("Wait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ожидайте, устройство еще не ответило....
        /// </summary>
        internal static string WaitingCameraResponse {
            get {
                return ResourceManager.GetString("WaitingCameraResponse", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предупреждение.
        /// </summary>
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
    }
}
