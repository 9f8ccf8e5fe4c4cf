namespace Peldatro.FilePlayerEx {
    /// <summary>
    ///   Класс ресурса со строковыми данными и т.д. с поддержкой привязки.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, используемый этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Peldatro.FilePlayerEx.Messages", typeof(Messages).Assembly);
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
        ///   Ищет локализованную строку, похожую на Добавление потоков кадров.
        /// </summary>
        internal static string AddFrameStreamsOperation {
            get {
                return ResourceManager.GetString("AddFrameStreamsOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Все плееры синхронизированы.
        /// </summary>
        internal static string AllPlayersInPositionHandler {
            get {
                return ResourceManager.GetString("AllPlayersInPositionHandler", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбранный поток не загружен. Загрузить поток?.
        /// </summary>
        internal static string AskPreloadedStreamUnloaded {
            get {
                return ResourceManager.GetString("AskPreloadedStreamUnloaded", resourceCulture);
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
        ///   Ищет локализованную строку, похожую на Звук.
        /// </summary>
        internal static string btnAudio_Tooltip {
            get {
                return ResourceManager.GetString("btnAudio_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сохранить кадр.
        /// </summary>
        internal static string btnCapture_Tooltip {
            get {
                return ResourceManager.GetString("btnCapture_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть.
        /// </summary>
        internal static string btnExit_Tooltip {
            get {
                return ResourceManager.GetString("btnExit_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свернуть.
        /// </summary>
        internal static string btnMinimize_Tooltip {
            get {
                return ResourceManager.GetString("btnMinimize_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пауза.
        /// </summary>
        internal static string btnPause_Tooltip {
            get {
                return ResourceManager.GetString("btnPause_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Воспроизведение.
        /// </summary>
        internal static string btnPlayForward_Tooltip {
            get {
                return ResourceManager.GetString("btnPlayForward_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начать экспорт.
        /// </summary>
        internal static string btnSave_Tooltip {
            get {
                return ResourceManager.GetString("btnSave_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Свойства.
        /// </summary>
        internal static string btnSettings_Tooltip {
            get {
                return ResourceManager.GetString("btnSettings_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скорость воспроизведения.
        /// </summary>
        internal static string btnSpeed_Tooltip {
            get {
                return ResourceManager.GetString("btnSpeed_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Покадровое воспроизведение назад.
        /// </summary>
        internal static string btnStepBackward_Tooltip {
            get {
                return ResourceManager.GetString("btnStepBackward_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Покадровое воспроизведение вперед.
        /// </summary>
        internal static string btnStepForward_Tooltip {
            get {
                return ResourceManager.GetString("btnStepForward_Tooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рассчет....
        /// </summary>
        internal static string Calculating {
            get {
                return ResourceManager.GetString("Calculating", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Захват кадра.
        /// </summary>
        internal static string CapturePictureOperation {
            get {
                return ResourceManager.GetString("CapturePictureOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Канал.
        /// </summary>
        internal static string Channel {
            get {
                return ResourceManager.GetString("Channel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список каналов пуст.
        /// </summary>
        internal static string ChannelListIsEmpty {
            get {
                return ResourceManager.GetString("ChannelListIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создание плееров.
        /// </summary>
        internal static string CreationPlayersOperation {
            get {
                return ResourceManager.GetString("CreationPlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные в интервале еще не готовы.
        /// </summary>
        internal static string DataIsNotReady {
            get {
                return ResourceManager.GetString("DataIsNotReady", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Потерялась необходимая информация. Возможно файлы данных удалены со средним.
        /// </summary>
        internal static string DataMissing {
            get {
                return ResourceManager.GetString("DataMissing", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаление плееров.
        /// </summary>
        internal static string DeletePlayersOperation {
            get {
                return ResourceManager.GetString("DeletePlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть программу?.
        /// </summary>
        internal static string ExitConfirm {
            get {
                return ResourceManager.GetString("ExitConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспорт завершен.
        /// </summary>
        internal static string ExportCompleted {
            get {
                return ResourceManager.GetString("ExportCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на На диске не хватает свободного места, сохранение видео прерывается.
        /// </summary>
        internal static string ExportNotEnoughFreeDiskSpace {
            get {
                return ResourceManager.GetString("ExportNotEnoughFreeDiskSpace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспорт в AVI файл.
        /// </summary>
        internal static string ExportOperation {
            get {
                return ResourceManager.GetString("ExportOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Процесс выполнения.
        /// </summary>
        internal static string ExportProgress {
            get {
                return ResourceManager.GetString("ExportProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановить экспорт?.
        /// </summary>
        internal static string ExportStopConfirm {
            get {
                return ResourceManager.GetString("ExportStopConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Экспорт прерван пользователем.
        /// </summary>
        internal static string ExportSuspended {
            get {
                return ResourceManager.GetString("ExportSuspended", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кадров {0}/{1} с, задержка {2}/{3}.
        /// </summary>
        internal static string FramerateProgress {
            get {
                return ResourceManager.GetString("FramerateProgress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Шаг кадра.
        /// </summary>
        internal static string FrameStepOperation {
            get {
                return ResourceManager.GetString("FrameStepOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Захват кадра.
        /// </summary>
        internal static string GetPictureOperation {
            get {
                return ResourceManager.GetString("GetPictureOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Получение состояния потоков.
        /// </summary>
        internal static string GetPlayerStatusOperation {
            get {
                return ResourceManager.GetString("GetPlayerStatusOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перемотка.
        /// </summary>
        internal static string GetPresentTimeOperation {
            get {
                return ResourceManager.GetString("GetPresentTimeOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Правая граница интервала меньше левой.
        /// </summary>
        internal static string HighBoundSmallerLowBound {
            get {
                return ResourceManager.GetString("HighBoundSmallerLowBound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное значение правой границы интервала.
        /// </summary>
        internal static string IncorrectHighBoundInput {
            get {
                return ResourceManager.GetString("IncorrectHighBoundInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное значение интервала.
        /// </summary>
        internal static string IncorrectIntervalInput {
            get {
                return ResourceManager.GetString("IncorrectIntervalInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверное значение левой границы интервала.
        /// </summary>
        internal static string IncorrectLowBoundInput {
            get {
                return ResourceManager.GetString("IncorrectLowBoundInput", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на После выбора нового языка программа должна быть перезапущена, чтобы изменения были применены.
        /// </summary>
        internal static string LanguageChangeMessage {
            get {
                return ResourceManager.GetString("LanguageChangeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Детекция движения.
        /// </summary>
        internal static string lblMotionDetection_text {
            get {
                return ResourceManager.GetString("lblMotionDetection_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Непрерывная запись.
        /// </summary>
        internal static string lblPermanent_text {
            get {
                return ResourceManager.GetString("lblPermanent_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тревожный вход.
        /// </summary>
        internal static string lblSensor_text {
            get {
                return ResourceManager.GetString("lblSensor_text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Произошло переключение режима внутреннего контроллера на новое значение {0} от {1}.
        /// </summary>
        internal static string Log_ControllerModeChange {
            get {
                return ResourceManager.GetString("Log_ControllerModeChange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Установка настроек внутреннего контроллера плеера завершена.
        /// </summary>
        internal static string Log_ControllerSetTimeComplete {
            get {
                return ResourceManager.GetString("Log_ControllerSetTimeComplete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Декодированный видеопоток: нет свободных буферов для поступившего кадра.
        /// </summary>
        internal static string Log_DropDecodedVideoFrames {
            get {
                return ResourceManager.GetString("Log_DropDecodedVideoFrames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Входной видеопоток: нет свободных буферов для поступившего кадра.
        /// </summary>
        internal static string Log_DropInputVideoFrames {
            get {
                return ResourceManager.GetString("Log_DropInputVideoFrames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренний таймер переключен не успешно.
        /// </summary>
        internal static string Log_InternalSetPresentTimeFailure {
            get {
                return ResourceManager.GetString("Log_InternalSetPresentTimeFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внутренний таймер переключен успешно.
        /// </summary>
        internal static string Log_InternalSetPresentTimeSuccess {
            get {
                return ResourceManager.GetString("Log_InternalSetPresentTimeSuccess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плеер {0} переключился асинхронно путём {1}.
        /// </summary>
        internal static string Log_PlayerSetPresentTimeAsync {
            get {
                return ResourceManager.GetString("Log_PlayerSetPresentTimeAsync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пулл плееров переключился путём {0}.
        /// </summary>
        internal static string Log_PoolSetPresentTime {
            get {
                return ResourceManager.GetString("Log_PoolSetPresentTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пулл плееров переключился путём {0} асинхронно.
        /// </summary>
        internal static string Log_PoolSetPresentTimeAsync {
            get {
                return ResourceManager.GetString("Log_PoolSetPresentTimeAsync", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Плеры синхронизированы. Переход на режим полета по временам плеера..
        /// </summary>
        internal static string Log_PoolTime2OnlyPlayerTime {
            get {
                return ResourceManager.GetString("Log_PoolTime2OnlyPlayerTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Правая граница интервала не может быть меньше левой.
        /// </summary>
        internal static string LowBoundLargerHighBound {
            get {
                return ResourceManager.GetString("LowBoundLargerHighBound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Интервал не может быть меньше 1 секунды.
        /// </summary>
        internal static string MinimalInterval {
            get {
                return ResourceManager.GetString("MinimalInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Информация для данной записи отсутствует.
        /// </summary>
        internal static string NoDataFiles {
            get {
                return ResourceManager.GetString("NoDataFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уведомление.
        /// </summary>
        internal static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пауза потоков.
        /// </summary>
        internal static string PausePlayersOperation {
            get {
                return ResourceManager.GetString("PausePlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Во время воспроизведения произошла ошибка.
        /// </summary>
        internal static string PlaybackError {
            get {
                return ResourceManager.GetString("PlaybackError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Текущий кадр.
        /// </summary>
        internal static string PresentCurrentFrameOperation {
            get {
                return ResourceManager.GetString("PresentCurrentFrameOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вопрос.
        /// </summary>
        internal static string Question {
            get {
                return ResourceManager.GetString("Question", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Чтение аудиопакета.
        /// </summary>
        internal static string ReadAudioPacket {
            get {
                return ResourceManager.GetString("ReadAudioPacket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вывод аудиопакета.
        /// </summary>
        internal static string RenderAudioPacket {
            get {
                return ResourceManager.GetString("RenderAudioPacket", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Смещение.
        /// </summary>
        internal static string SetPresentTimeOperation {
            get {
                return ResourceManager.GetString("SetPresentTimeOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запуск потоков.
        /// </summary>
        internal static string StartPlayersOperation {
            get {
                return ResourceManager.GetString("StartPlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Останов потоков.
        /// </summary>
        internal static string StopPlayersOperation {
            get {
                return ResourceManager.GetString("StopPlayersOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переключение аудио.
        /// </summary>
        internal static string SwitchAudioOperation {
            get {
                return ResourceManager.GetString("SwitchAudioOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Переключение внутреннего контроллера плеера.
        /// </summary>
        internal static string SwitchPlayerModeProcessingOperation {
            get {
                return ResourceManager.GetString("SwitchPlayerModeProcessingOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Список устройств и каналов.
        /// </summary>
        internal static string tvDeviceList_Tooltip {
            get {
                return ResourceManager.GetString("tvDeviceList_Tooltip", resourceCulture);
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
