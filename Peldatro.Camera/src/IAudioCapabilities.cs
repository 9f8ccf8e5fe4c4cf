namespace Peldatro.Camera
{
    /// <summary>
    /// Интерфейс для построения класса с информацией о доступных камере действиях с аудио
    /// </summary>
    public interface IAudioCapabilities
    {
        /// <summary>
        /// Доступна загрузка файлов аудио
        /// </summary>
        bool AudioInSupported { get; }

        /// <summary>
        /// Доступно проигрывание загруженных аудио файлов
        /// </summary>
        bool AudioOutSupported { get; }

        /// <summary>
        /// Доступны настройки аудио (громкость микрофона, громкость динамика)
        /// </summary>
        bool AudioSettingsSupported { get; }
    }
}
