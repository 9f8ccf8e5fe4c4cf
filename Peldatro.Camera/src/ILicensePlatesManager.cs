using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Peldatro.Camera
{
    /// <summary>
    /// Управление списком номеров авто
    /// </summary>
    public interface ILicensePlatesManager
    {
        /// <summary>
        /// Возвращает коллекцию допустимых символов для ведения номеров авто
        /// </summary>
        char[] NumberValidCharacters { get; }

        /// <summary>
        /// Возвращает минимальное количество разрешенных символов в номере авто
        /// </summary>
        int NumberMinimalCountCharacters { get; }

        /// <summary>
        ///  Возвращает максимальное количество разрешенных символов в номере авто
        /// </summary>
        int NumberMaximumCountCharacters { get; }

        /// <summary>
        /// Добавление настроек номера авто в списки распознавания
        /// </summary>
        /// <param name="set">Добавляемые</param>
        /// <param name="token">Токен отменяющий операцию</param>
        Task AddLicensePlateSettingsAsync(LicensePlateSettings set, CancellationToken token = default);

        /// <summary>
        /// Добавление коллекции номеров авто в список распознавания
        /// </summary>
        /// <param name="sets">Коллекция добавляемых номеров авто</param>
        /// <param name="token">Токен отменяющий операцию</param>
        Task AddLicensePlatesSettingsAsync(IEnumerable<LicensePlateSettings> sets, CancellationToken token = default);

        /// <summary>
        /// Редактирование номера авто в списках распознавания
        /// </summary>
        /// <param name="set">Одиночный номер авто</param>
        /// <param name="token">Токен отменяющий операцию</param>
        Task EditLicensePlateSettingsAsync(LicensePlateSettings set, CancellationToken token = default);

        /// <summary>
        /// Редактирование коллекции номеров авто в спиках распознавания
        /// </summary>
        /// <param name="sets">Коллекция редактируемых номеров авто</param>
        /// <param name="token">Токен отменяющий операцию</param>
        Task EditLicensePlatesSettingsAsync(IEnumerable<LicensePlateSettings> sets, CancellationToken token = default);

        /// <summary>
        /// Удаляет настройки номера автомобиля, из спика распознавания
        /// </summary>
        /// <param name="set">Удаляемый номер</param>
        /// <param name="token">Токен отменяющий операцию</param>
        Task DeleteLicensePlateSettingsAsync(LicensePlateSettings set, CancellationToken token = default);

        /// <summary>
        /// Удаляет настройки номера автомобиля, из спика распознавания
        /// </summary>
        /// <param name="sets">Удаляемые номера</param>
        /// <param name="token">Токен отменяющий операцию</param>
        Task DeleteLicensePlatesSettingsAsync(IEnumerable<LicensePlateSettings> sets, CancellationToken token = default);

        /// <summary>
        /// Очищает список всех номеров авто
        /// </summary>
        /// <param name="token">Токен отменяющий операцию</param>
        Task ClearLicensePlatesSettingsAsync(CancellationToken token = default);

        /// <summary>
        /// Получить полный список номеров авто
        /// </summary>
        /// <param name="token">Токен отменяющий операцию</param>
        Task<IEnumerable<LicensePlateSettings>> ListLicensePlatesSettingsAsync(CancellationToken token = default);
    }
}
