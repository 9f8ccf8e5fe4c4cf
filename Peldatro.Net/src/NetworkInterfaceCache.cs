using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;

namespace Peldatro.Net
{
	/// <summary>	Network interface cache. </summary>
	public class NetworkInterfaceCache
	{
		#region Public field

		/// <summary> Gets or sets a time interval between updates of cache. </summary>
		/// <value> Time interval between updates in 00:00:00 format. </value>
		public TimeSpan RefreshInterval { get; set; }

		#endregion

		#region private fields

		private DateTime lastUpdateTime = DateTime.MinValue;
		private readonly object locker = new object();
		private IEnumerable<NetworkInterface> networkInterfaces;
		#endregion

		#region Constructor

		/// <summary> Initializes a new instance of the <see cref="NetworkInterfaceCache"/> class. </summary>
		/// <exception cref="ArgumentOutOfRangeException"> refreshInterval is less than zero. </exception> 
		/// <param name="refreshInterval"> Time interval between updates in 00:00:00 format. </param>
		public NetworkInterfaceCache(TimeSpan refreshInterval)
		{
			if (refreshInterval < TimeSpan.Zero)
			{
				throw new ArgumentOutOfRangeExceptionWithRange(nameof(refreshInterval), refreshInterval, TimeSpan.Zero, TimeSpan.MaxValue);
			}
			RefreshInterval = refreshInterval;
		}

		#endregion

		#region GetAllNetworkInterfaces

		/// <summary>
		/// Gets all network interfaces.
		/// This method reuses previously acquired results until the refresh interval elapses.
		/// </summary>
		public IEnumerable<NetworkInterface> GetAllNetworkInterfaces()
		{
			lock (locker)
			{
				if (DateTime.UtcNow - lastUpdateTime > RefreshInterval)
				{
					networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
					lastUpdateTime = DateTime.UtcNow;
				}
				return networkInterfaces;
			}
		}

		#endregion
	}
}
