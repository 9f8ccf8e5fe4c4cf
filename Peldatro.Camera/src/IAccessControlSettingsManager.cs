using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera.Settings;

namespace Peldatro.Camera
{
    /// <summary>
    /// Менеджер настройки управления доступом устройства видео-наблюдения
    /// </summary>
    public interface IAccessControlSettingsManager
	{
        /// <summary>
        /// Максимальное количество персоналий, которые можно сохранить в устройстве
        /// </summary>
        int MaxPersonsOnDeviceCount { get; }
        /// <summary>
        /// Максимальное количество единовременно добавляемых персоналий, указанное в base64
        /// </summary>
        int MaxAddPersonsPerRequestBase64 { get; }
        /// <summary>
        /// Добавление настройки характеризующей разрешение на доступ к охраняемому объекту для конкретной персоналии
        /// </summary>
        /// <param name="person">Личность обладающая предоставленными разрешениями для прохода</param>
        /// <param name="сheckPortraitUnique">Флаг определяющий необходимость проверки на наличие персоны с таким же портретом</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task AddPersonSettingsAsync(PersonSettings person, bool сheckPortraitUnique = true, CancellationToken cancelToken = default);
        /// <summary>
        /// Добавление настройки характеризующей разрешение на доступ к охраняемому объекту для всех пресоналий
        /// </summary>
        /// <param name="personRange">Коллекция от разрешениях и соотвествующих им портретах</param>
        /// <param name="сheckPortraitUnique">Флаг определяющий необходимость проверки на наличие персоны с таким же портретом</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task AddPersonSettingsAsync(IEnumerable<PersonSettings> personRange, bool сheckPortraitUnique = true, CancellationToken cancelToken = default);
        /// <summary>
        /// Обновление настройки характеризующей разрешение на доступ к охраняемому объекту
        /// </summary>
        /// <param name="person">Личность обладающая изменяемими разрешениями для прохода</param>
        /// <param name="updatePicture">Обновление данных связанных с портретом</param>
        /// <param name="сheckPortraitUnique">Флаг определяющий необходимость проверки на наличие персоны с таким же портретом</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task UpdatePersonSettingsAsync(PersonSettings person, bool updatePicture = false, bool сheckPortraitUnique = true, CancellationToken cancelToken = default);
        /// <summary>
        /// Обновление настройки характеризующей разрешение на доступ к охраняемому объекту или её добавление (при отсутствии)
        /// </summary>
        /// <param name="person">Личность обладающая опредёлёнными разрешениями для прохода</param>
        /// <param name="updatePicture">Обновление данных связанных с портретом</param>
        /// <param name="сheckPortraitUnique">Флаг определяющий необходимость проверки на наличие персоны с таким же портретом</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task AddOrUpdatePersonSettingsAsync(PersonSettings person, bool updatePicture = false, bool сheckPortraitUnique = true, CancellationToken cancelToken = default);
        /// <summary>
        /// Получить настройки характеризующую разрешение на доступ к охраняемому объекту для конкретной персоналии
        /// </summary>
        /// <param name="id">Srt_ID Personal_file</param>
        /// <param name="getPicture">Получить данные портрета</param>
        /// <returns>Настройки разрешения на доступ</returns>
        Task<PersonSettings> GetPersonSettingsAsync(int id, bool getPicture = false, CancellationToken cancelToken = default);
        /// <summary>
        /// Удалить настройку характеризующую разрешение на доступ к охраняемому объекту
        /// </summary>
        /// <param name="person">Личность обладающая разрешениями для прохода</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task RemovePersonSettingsAsync(PersonSettings person, CancellationToken cancelToken = default);
        /// <summary>
        /// Удалить настройки характеризующие разрешения на доступ к охраняемому объекту
        /// </summary>
        /// <param name="personRange">Коллекция характеризующая разрешения на доступ к охраняемому объекту для персоналий</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task RemovePersonSettingsAsync(IEnumerable<PersonSettings> personRange, CancellationToken cancelToken = default);
        /// <summary>
        /// Удалить настройку характеризующую разрешение на доступ к охраняемому объекту
        /// </summary>
        /// <param name="targetId">Идентификационные данные персоналии, запись о которой планируется удалить</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task RemovePersonSettingsAsync(PersonIdentifierPair targetId, CancellationToken cancelToken = default);
        /// <summary>
        /// Удалить настройки характеризующие разрешения на доступ к охраняемому объекту
        /// </summary>
        /// <param name="targetsId">Коллекция идентификационных данных персоналий, записи о которых планируется удалить</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task RemovePersonSettingsAsync(IEnumerable<PersonIdentifierPair> targetsId, CancellationToken cancelToken = default);
        /// <summary>
        /// Удалить настройки характеризующие разрешения на доступ к охраняемому объекту для всех персоналий
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task ClearPersonSettingsAsync(CancellationToken cancelToken = default);

        /// <summary>
        /// Получить коллекцию настроек характеризующих разрешения на доступ к охраняемому объекту для настроек
        /// </summary>
        /// <param name="beginDateTime">Начальная дата и время окончания действия разрешений</param>
        /// <param name="endDateTime">Конечная дата и время окончания действия разрешений</param>
        /// <param name="beginIndex">Порядковый номер специального пользователя, с которого необходимо вывести результаты</param>
        /// <param name="count">Количество пользователей</param>
        /// <param name="getPicture">Получить данные портрета</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task<IEnumerable<PersonSettings>> ListPersonSettingsAsync(System.DateTime beginDateTime = default, System.DateTime endDateTime = default,
            int beginIndex = 0, int count = int.MaxValue, bool getPicture = false, CancellationToken cancelToken = default);
        /// <summary>
        /// Получить коллекцию идентификационных данных характеризующих разрешения на доступ к охраняемому объекту для настроек
        /// </summary>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        Task<IEnumerable<PersonIdentifierPair>> ListPersonIdsAsync(CancellationToken cancelToken = default);
        /// <summary>
        /// Получить максимальное количество записей, разрешенное к выдаче за один раз
        /// </summary>        
        /// <param name="getPicture">Получить данные портрета</param>
        int GetMaxPaginationCount(bool getPicture);
    }
}
