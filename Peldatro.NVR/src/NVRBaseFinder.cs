using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Net;
using Peldatro.NetworkDeviceInfo;

namespace Peldatro.NVR
{
	/// <summary>
	/// Базовый класс для поиска устройств NVR/DVR.
	/// </summary>
	public class NVRBaseFinder : IDeviceFinder
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(NVRBaseFinder));

		/// <summary>
		/// Массив IP-адресов хоста, с которых выполняется поиск.<br/>
		/// Если не назначено, то используются все адреса хоста.
		/// </summary>
		protected IPAddress[] hostAddress;

		/// <summary>
		/// Get/Set Host IP Address
		/// </summary>
		public IPAddress[] HostAddress
		{
			get
			{
				if (hostAddress == null)
					return Dns.GetHostEntry(Dns.GetHostName()).AddressList;
				else
					return hostAddress;
			}
			set
			{
				hostAddress = value;
			}
		}

		/// <summary>
		/// Событие обнаружения устройства.
		/// </summary>
		public event DeviceFoundDelegate DeviceFound;

		public event Action SearchCompleted;

		/// <summary>
		/// Список найденных устройств
		/// </summary>
		protected List<NVRSearchInfo> deviceList = new List<NVRSearchInfo>();

		/// <summary>
		/// Начать поиск устройств в отдельном потоке. Найденные устройства передаются в событие <see cref="DeviceFound"/>.
		/// </summary>
		/// <param name="searchTimeOut">Таймаут ожидания поиска.</param>	   
		public void AsyncFind(uint searchTimeOut)
		{
			if (SearchCompleted == null)
				throw new MissingSearchEventSubcriberException("SearchCompleted");
			if (DeviceFound == null)
				throw new MissingSearchEventSubcriberException("DeviceFound");

			ThreadPool.QueueUserWorkItem(x =>
			{
				try
				{
					SyncFind(searchTimeOut);
				}
				catch (Exception e)
				{
					ExceptionManager.Publish(e);
				}
			});
		}

		/// <summary>
		/// Начать простой синхронный поиск устройств
		/// </summary>
		/// <param name="searchTimeOut">Таймаут ожидания поиска.</param>
		/// <returns>Список найденных устройств.</returns>
		public virtual List<NVRSearchInfo> SyncFind(uint searchTimeOut)
		{
			lock (deviceList)
			{
				deviceList.Clear();
			}

			return deviceList;
		}

		/// <summary>
		/// Защищенный метод для уведомляния об окончании текущего поиска.
		/// </summary>
		protected void OnSearchComplete()
		{
			var handler = SearchCompleted;
			if (handler != null)
			{
				try
				{
					handler();
				}
				catch {}
			}
		}

		/// <summary>
		/// Защищенный метод для уведомляния о наличии очередного устройства.
		/// </summary>
		/// <param name="deviceInfo">Информация о найденном устройстве</param>
		protected virtual void OnDeviceFound(NVRSearchInfo deviceInfo)
		{
			// Устройства, не относящиеся к заданным адресам хоста, не обрабатываются
			if (hostAddress != null && hostAddress.Length > 0 && !Peldatro.Net.NetUtils.IsValidInterfaceIP(deviceInfo.IPAddress, hostAddress))
				return;

			bool isNewDevice = false;
			lock (deviceList)
			{
				isNewDevice = !deviceList.Any(info => info.MacAddressPresent == deviceInfo.MacAddressPresent);

				if (isNewDevice)
					deviceList.Add(deviceInfo);
			}
			if (isNewDevice && DeviceFound != null)
			{
				try
				{
					DeviceFound(deviceInfo);
				}
				catch {}
			}
		}
	}
}
