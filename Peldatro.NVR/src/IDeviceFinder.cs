using System.Collections.Generic;

namespace Peldatro.NVR
{
    /// <summary>
    /// Предоставляет интерфейс поиска устройств Peldatro
    /// </summary>
    public interface IDeviceFinder
    {
        /// <summary>
        /// Регистрация обработчика события обнаружения устройства
        /// </summary>
        event DeviceFoundDelegate DeviceFound;

        /// <summary>
        /// Регистрация обработчика события окончания поиска
        /// </summary>
        event System.Action SearchCompleted;

        /// <summary>
        /// Выполнение асинхронного поиска устройств Peldatro
        /// </summary>
        /// <param name="searchTimeOut">Таймаут поиска в мс</param>
        void AsyncFind(uint searchTimeOut);

        /// <summary>
        /// Выполнение синхронного поиска устройств Peldatro
        /// </summary>
        /// <param name="searchTimeOut">Таймаут поиска в мс</param>
        List<NVRSearchInfo> SyncFind(uint searchTimeOut);
    }
}
