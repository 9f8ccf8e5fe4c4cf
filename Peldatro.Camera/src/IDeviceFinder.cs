using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System;
using System.Net;
using System.Net.NetworkInformation;
using log4net;
using Peldatro.NetworkDeviceInfo;
using Peldatro.Net;
using System.Threading;

namespace Peldatro.Camera
{
    /// <summary>
    /// Сервис, реализующий поиск устройств в сети
    /// </summary>
    public interface IDeviceFinder
    {
        /// <summary>
        /// Вызывается, когда обнаружено устройство
        /// </summary>
        event EventHandler<DeviceInfoEventArgs> DeviceFound;

        /// <summary>
        /// Возвращает отфильтрованные сетевые адреса исходя из текущего списка возможных интерфейсов
        /// </summary>
        IPAddress[] LocalSearchAddresses { get; set; }
        /// <summary>
        /// Кэш сетевых интерфейсов системы
        /// </summary>
        NetworkInterfaceCache NetworkInterfaceCache { get; set; }
        /// <summary>
        /// Ищет устройства в сети
        /// </summary>
        /// <param name="timeoutMs">Время поиска устройства, мс</param>
        /// <param name="cancelToken">Токен отменяющий операцию</param>
        /// <returns>Найденные устройства</returns>
        Task<IEnumerable<DeviceInfo>> FindAsync(int timeoutMs, CancellationToken cancelToken = default);
    }
}
