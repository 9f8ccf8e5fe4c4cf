using System.Collections.Generic;

namespace Peldatro.Camera
{
    /// <summary>
    /// Вызывается при смене состояния тревоги (датчик движения, вход, звук)
    /// </summary>
    public delegate void AlarmStatusChangedHandler(object sender, AlarmStatusChangedArgs args);

    /// <summary>
    /// Вызывается при ошибке в асинхронной операции устройства
    /// </summary>
    public delegate void AsyncCallExceptionHandler(IAMCamera sender, ExceptionDescription description);

    /// <summary>
    /// Вызывается после изменения настроек устройства
    /// </summary>
    public delegate void CameraSettingsChangedHandler(IAMCamera sender, List<SettingsItemDescription> settings);

    /// <summary>
    /// Вызывается при внешнем событии (горячая клавиша и т.п.)
    /// </summary>
    public delegate void ExternalEventRaiseHandler(object sender, VideoSource.ExternalEventType eventType, object[] param);

    /// <summary>
    /// Вызывается по окончании загрузки файла в устройство
    /// </summary>
    public delegate void FileUploadFinishedHandler(IAMCamera sender, string path, bool status);

    /// <summary>
    /// Вызывается в ходе загрузки файла в устройство
    /// </summary>
    public delegate void FileUploadInProgressHandler(IAMCamera sender, string path, int percent);

    /// <summary>
    /// Вызывается в ходе получения записей с устройства
    /// </summary>
    public delegate void GetFrameStreamsInProgressHandler(IAMCamera sender, GetFrameStreamsInProgressArgs args);

    /// <summary>
    /// Вызывается при получении кадра
    /// </summary>
    public delegate void FrameRecivedHandler(object sender, object frameData);

    /// <summary>
    /// Вызывается после изменения списка профилей
    /// </summary>
    public delegate void AvailableProfileChanged(AvailableProfileOperation operation, bool changed);

    public enum AvailableProfileOperation
    {
        ProfileAdded,
        ProfileDeleted,
        ResolutionChanged
    }
}
