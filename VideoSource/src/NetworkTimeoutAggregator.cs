/*
 * Holds a set of network timeouts and picks the local or global value for an address, using
 * ConString's private-range and 10.x checks. Presets are built fresh on each access, so changing
 * one never changes another. Equality and hashing are by value over the six settings.
 */
using System;

namespace VideoSource
{
	/// <summary>Класс настроек сетевых таймаутов</summary>
	[Serializable]
	public class NetworkTimeoutAggregator : INetworkTimeoutAggregator, IRequestTimeout, ICloneable, IHostAccessibleTimeout, IPingTimeout
	{
		/// <summary>
		/// Infinite sets request timeouts to -1 and ping to int.MaxValue, but leaves the
		/// host-accessible timeouts at the constructor's 3000 and 6000.
		/// </summary>
		public static NetworkTimeoutAggregator Infinite { get => new NetworkTimeoutAggregator { PingEnabled = false, PingTimeout = int.MaxValue, LocalRequestTimeout = -1, GlobalRequestTimeout = -1 }; }
		public static NetworkTimeoutAggregator Default { get => new NetworkTimeoutAggregator(); }
		/// <summary>
		/// MinimumDefault and MaximumDefault set all six settings explicitly.
		/// </summary>
		public static NetworkTimeoutAggregator MinimumDefault { get => new NetworkTimeoutAggregator { PingEnabled = false, PingTimeout = 100, LocalHostAccessibleTimeout = 250, GlobalHostAccessibleTimeout = 500, LocalRequestTimeout = 250, GlobalRequestTimeout = 500 }; }
		public static NetworkTimeoutAggregator MaximumDefault { get => new NetworkTimeoutAggregator { PingEnabled = false, PingTimeout = 2000, LocalHostAccessibleTimeout = 3000, GlobalHostAccessibleTimeout = 6000, LocalRequestTimeout = 120000, GlobalRequestTimeout = 120000 }; }

		public NetworkTimeoutAggregator()
		{
			this.PingEnabled = false;
			PingTimeout = 1000;

			LocalHostAccessibleTimeout = 3000;
			GlobalHostAccessibleTimeout = 6000;

			LocalRequestTimeout = 5000;
			GlobalRequestTimeout = 10000;
		}

		public bool PingEnabled { get; set; }

		public int PingTimeout { get; set; }

		/// <summary> таймаут доступности хоста для проверки локальной сети</summary>
		public int LocalHostAccessibleTimeout { get; set; }

		/// <summary> таймаут доступности хоста для проверки глобальной сети</summary>
		public int GlobalHostAccessibleTimeout { get; set; }

		/// <summary> таймаут запроса для проверки локальной сети</summary>
		public int LocalRequestTimeout { get; set; }

		/// <summary> таймаут запроса для проверки глобальной сети</summary>
		public int GlobalRequestTimeout { get; set; }

		public int GetHostAccessibleTimeoutByIP(string ipAddress)
		{
			if (ConString.IsIPLocal(ipAddress) && !ConString.IsIP_VPN(ipAddress))
			{
				return LocalHostAccessibleTimeout;
			}
			else
			{
				return GlobalHostAccessibleTimeout; 
			}
		}

		public int GetRequestTimeoutByIP(string ipAddress)
		{
			if (ConString.IsIPLocal(ipAddress) && !ConString.IsIP_VPN(ipAddress))
			{
				return LocalRequestTimeout;
			}
			else
			{
				return GlobalRequestTimeout; 
			}
		}

		public object Clone()
		{
			// All fields are value types, so the shallow copy is fully independent.
			return MemberwiseClone();
		}

		/// <summary>
		/// Equality is decided by comparing each of the six settings in turn.
		/// </summary>
		public override bool Equals(object obj)
		{
			return obj is NetworkTimeoutAggregator other
				&& PingEnabled == other.PingEnabled
				&& PingTimeout == other.PingTimeout
				&& LocalHostAccessibleTimeout == other.LocalHostAccessibleTimeout
				&& GlobalHostAccessibleTimeout == other.GlobalHostAccessibleTimeout
				&& LocalRequestTimeout == other.LocalRequestTimeout
				&& GlobalRequestTimeout == other.GlobalRequestTimeout;
		}
	
		/// <summary>
		/// XOR over the same six values that Equals compares, so equal instances hash equally.
		/// </summary>
		public override int GetHashCode()
		{
			return PingEnabled.GetHashCode()
			^ PingTimeout.GetHashCode()
			^ LocalHostAccessibleTimeout.GetHashCode()
			^ GlobalHostAccessibleTimeout.GetHashCode()
			^ LocalRequestTimeout.GetHashCode()
			^ GlobalRequestTimeout.GetHashCode();
		}

		public static bool operator ==(NetworkTimeoutAggregator x, NetworkTimeoutAggregator y)
		{
			// Two nulls are equal; a null on only one side is unequal, because Equals returns
			// false for a null argument.
			if (x is null) return y is null;
			return x.Equals(y);
		}

		public static bool operator !=(NetworkTimeoutAggregator x, NetworkTimeoutAggregator y)
		{
			return !(x == y);
		}
	}
}
