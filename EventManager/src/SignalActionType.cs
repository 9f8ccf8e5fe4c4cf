namespace EventManager
{
    /// <summary>
    /// Действие по тревожному сигналу. Хранится в таблицах CameraSignalAction/CameraSignalAction2
    /// своим именем (колонка SignalActionType).
    /// </summary>
    public enum SignalActionType
    {
        /// <summary>
        /// Тревожная запись (через службу записи)
        /// </summary>
        EnableAlarmRecord,
        /// <summary>
        /// Проигрывание звукового файла на компьютере
        /// </summary>
        OutAudio,
        /// <summary>
        /// Включение звука камеры на время тревоги
        /// </summary>
        OutAudioDetection,
        /// <summary>
        /// Окно с сообщением
        /// </summary>
        ShowMessage,
        /// <summary>
        /// Всплывающее окно с видео камеры
        /// </summary>
        PopupWindow
    }
}
