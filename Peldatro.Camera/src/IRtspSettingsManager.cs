using System.Threading;
using System.Threading.Tasks;
namespace Peldatro.Camera
{
    /// <summary>
    /// Управляет настройками сетевого протокола RTSP
    /// </summary>
    public interface IRtspSettingsManager
    {
        /// <summary>
        /// Возвращает настройки сетевого протокола RTSP
        /// </summary>
        RtspSettings Get();
        /// <summary>
        /// Возвращает настройки сетевого протокола RTSP
        /// </summary>
        /// <param name="cancelToken">Токен отміны</param>
        Task<RtspSettings> GetAsync(CancellationToken cancelToken = default);
        /// <summary>
        /// Устанавливает настройки сетевого протокола RTSP
        /// </summary>
        /// <param name="settings">Настройки для установки</param>
        void Set(RtspSettings settings);
        /// <summary>
        /// Устанавливает настройки сетевого протокола RTSP
        /// </summary>
        /// <param name="settings">Настройки для установки</param>
        /// <param name="cancelToken">Токен отміны</param>
        Task SetAsync(RtspSettings settings, CancellationToken cancelToken = default);
    }
}
