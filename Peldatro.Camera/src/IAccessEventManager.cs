using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Peldatro.Camera.Settings;

namespace Peldatro.Camera
{
    public interface IAccessEventManager
    {
        /// <summary>
        /// Максимальное количество событий в одном запросе
        /// </summary>
        int MaxEventsByRequest { get; }

        /// <summary>
        /// Получить событий контроля доступа
        /// </summary>
        IAccessEventReader GetAccessEventReader(DateTime begin = default, DateTime end = default,
            bool getActualPicture = false, bool getRegistrationPicture = false);

        /// <summary>
        /// Получить событий перехвата без оператора
        /// </summary>
        IAccessEventReader GetCaptureEventReader(DateTime begin = default, DateTime end = default);
    }

    public interface IAccessEventReader
    {
        /// <summary>
        /// Максимальное количество событий в одном запросе
        /// </summary>
        int MaxEventsByRequest { get; }

        /// <summary>
        /// Получить количество событий
        /// </summary>
        Task<int> GetEventsCountAsync(CancellationToken token = default);
        /// <summary>
        /// Получить коллекцию событий контроля доступа
        /// </summary>
        Task<IEnumerable<AccessEvent>> ReadAsync(int index = 0, int count = 100, bool dtAscending = true, CancellationToken cancelToken = default);
    }
}
