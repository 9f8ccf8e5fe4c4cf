using Peldatro.Camera.NetworkSettings;
using System.Threading;
using System.Threading.Tasks;
namespace Peldatro.Camera
{
    /// <summary>
    /// Управляет настройками WiFi
    /// </summary>
    public interface IWiFiSettingsManager
    {
        /// <summary>
        /// Возвращает настройки WiFi
        /// </summary>
        WiFiSettings Get();
        /// <summary>
        /// Возвращает настройки WiFi
        /// </summary>
        /// <param name="cancellationToken">Токен отміны</param>
        Task<WiFiSettings> GetAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// Устанавливает настройки WiFi
        /// </summary>
        /// <param name="settings">Настройки для установки</param>
        void Set(WiFiSettings settings);
        /// <summary>
        /// Устанавливает настройки WiFi
        /// </summary>
        /// <param name="settings">Настройки для установки</param>
        /// <param name="cancellationToken">Токен отміны</param>
        Task SetAsync(WiFiSettings settings, CancellationToken cancellationToken = default);
    }
}
