using Peldatro.Net;
using System.Threading.Tasks;
using System.Threading;
using VideoSource;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управляет настройками MAC адресса устройства видео-наблюдения
    /// </summary>
    public interface IMacSettingsManager
    {
        /// <summary>
        /// Возвращает настройки MAC адресса устройства видео-наблюдения
        /// </summary>
        /// <param name="networkTimeouts">Сетевые таймауты</param>
        /// <param name="token">Токен отмены</param>
        MacAddress Get(
            INetworkTimeoutAggregator networkTimeouts = null,
            CancellationToken token = default);

        /// <summary>
        /// Возвращает настройки MAC адресса устройства видео-наблюдения
        /// </summary>
        /// <param name="networkTimeouts">Сетевые таймауты</param>
        /// <param name="token">Токен отмены</param>
        Task<MacAddress> GetAsync(
            INetworkTimeoutAggregator networkTimeouts = null,
            CancellationToken token = default);
    }
}
