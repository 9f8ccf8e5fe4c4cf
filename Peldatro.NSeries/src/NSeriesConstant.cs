/*
 * Collects N-series timing and port constants, plus request lifetimes that depend on the entry
 * assembly's name.
 */
using System.Reflection;

namespace Peldatro.NSeries
{
	public abstract class NSeriesConstant
	{
        public const int videoLostTimeout = 20 * 1000,
			HttpPortLowBound = 1124,
            HttpPortHighBound = 65534;
		public static int rtcpSendInterval = 60000;
		public const int MAXIMUM_DEVIATION_DEVICE_AND_COMPUTER_TIME_SECONDS = 3;

		private static int _RequestLifetime = _RequestLifetimeDefaultValue;
		private const int _RequestLifetimeDefaultValue = -1;
		public static int MaxRequestLifetime
		{
			get
			{
				// Lowercasing makes the match case-insensitive. A null entry assembly yields
				// false, so the result is 0.
				if (Assembly.GetEntryAssembly()?.FullName.ToLower().Contains("ipvisor") ?? false)
					return int.MaxValue;
				return 0;
			}
		}

		public static int RequestLifetime
		{
			get
			{
				// -1 marks "not yet computed". The first read caches 10 or 0, and later reads
				// return that value unchanged.
				if (_RequestLifetime == _RequestLifetimeDefaultValue)
				{
					if (Assembly.GetEntryAssembly()?.FullName.ToLower().Contains("ipvisor") ?? false)
						_RequestLifetime = 10;
					else
						_RequestLifetime = 0;
				}
				return _RequestLifetime;
			}
		}
	}
}
