using Peldatro.Camera.NetworkSettings;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управляет настройками Ethernet
    /// </summary>
    public interface IEthernetSettingsManager
    {
        /// <summary>
        /// Возвращает настройки Ethernet
        /// </summary>
        EthernetSettings Get();
        /// <summary>
        /// Возвращает настройки Ethernet
        /// </summary>
        /// <param name="cancellationToken">Токен отміны</param>
        Task<EthernetSettings> GetAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// Устанавливает настройки Ethernet
        /// </summary>
        /// <param name="settings">Настройки для установки</param>
        void Set(EthernetSettings settings);
        /// <summary>
        /// Устанавливает настройки Ethernet
        /// </summary>
        /// <param name="settings">Настройки для установки</param>
        /// <param name="cancellationToken">Токен отміны</param>
        Task SetAsync(EthernetSettings settings, CancellationToken cancellationToken = default);
    }
}
