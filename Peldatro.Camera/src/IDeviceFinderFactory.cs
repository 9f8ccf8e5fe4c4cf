using System.Collections.Generic;
using log4net;
using Microsoft.Extensions.Logging;

namespace Peldatro.Camera
{
    /// <summary>
    ///     Фабрика поисковиков девайсов в сети
    /// </summary>
    public interface IDeviceFinderFactory
    {
        /// <summary>
        ///     Создает все доступные поисковики
        /// </summary>
        /// <param name="finderAssemblyNames">имена сборок, где лежат поисковики</param>
        IEnumerable<IDeviceFinder> CreateAll(params string[] finderAssemblyNames);
    }
}
