using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera.Settings;

namespace Peldatro.Camera
{
    /// <summary>
    /// Менеджер настройки даты и времени устройства видео-наблюдения
    /// </summary>
    public interface IDateTimeSettingsManager
    {
        /// <summary>
        /// Получить настройки даты и времени устройства видео-наблюдения
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task<BaseDateTimeSettings> GetDateTimeSettingsAsync(CancellationToken cancelToken = default);

        /// <summary>
        /// Установить настройки даты и времени
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task SetDateTimeSettingsAsync(BaseDateTimeSettings set, CancellationToken cancelToken = default);
    }
}
