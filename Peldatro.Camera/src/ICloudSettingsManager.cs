using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
    /// <summary>
    /// Менеджер настройки облака
    /// </summary>
    public interface ICloudSettingsManager
    {
        /// <summary>
        /// Получить настройки облака устройства видео-наблюдения
        /// </summary>
        CloudSettings GetCloudSettings();

        /// <summary>
        /// Установка настроек облака устройства видео-наблюдения
        /// </summary>
        void SetCloudSettings(CloudSettings set);
    }
}
