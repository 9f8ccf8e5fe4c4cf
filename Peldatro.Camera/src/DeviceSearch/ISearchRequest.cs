using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using Peldatro.NetworkDeviceInfo;
using log4net;

namespace Peldatro.Camera.DeviceSearch
{
	/// <summary>
	/// Поиск устройства в сети посредством его API
	/// </summary>
	public interface ISearchRequest
	{
        /// <summary>
        /// Вызывается при нахождении устройства
        /// </summary>
        event EventHandler<DeviceFoundEventArgs> DeviceFound;
		/// <summary>
		/// Посылает запрос
		/// </summary>
		/// <param name="hostIP">ip-адрес хоста</param>
		/// <param name="cancelToken">Токен отменяющий операцию</param>
		Task<IEnumerable<DeviceInfo>> SendAsync(IPAddress hostIP, CancellationToken cancelToken); 
	}
}
