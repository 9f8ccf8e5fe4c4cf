using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera.Settings;

namespace Peldatro.Camera
{
    /// <summary>
    /// Менеджер настройки аудио видеокамеры
    /// </summary>
    public interface IAudioSettingsManager
	{
        /// <summary>
        /// Получить настройки аудио видеокамеры
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        BaseAudioSettings Get(CancellationToken cancelToken = default);

        /// <summary>
        /// Устанавливает настройки аудио видеокамеры
        /// </summary>
        /// <param name="settings">Устанавливаемые настройки</param>
        /// <param name="forced">Определяет необходимость повторной установки настроек при совпадении устанавливаемых настроек с
        /// записанными</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        void Set(BaseAudioSettings settings, bool forced = false, CancellationToken cancelToken = default);

        /// <summary>
        /// Асинхронное получение настроек аудио видеокамеры
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task<BaseAudioSettings> GetAsync(CancellationToken cancelToken = default);

        /// <summary>
        /// Асинхронная установка настроек аудио видеокамеры
        /// </summary>
        /// <param name="settings">Устанавливаемые настройки</param>
        /// <param name="forced">Определяет необходимость повторной установки настроек при совпадении устанавливаемых настроек с
        /// записанными</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task SetAsync(BaseAudioSettings settings, bool forced = false, CancellationToken cancelToken = default);
    }
}
