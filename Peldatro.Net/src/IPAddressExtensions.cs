using System;
using System.Net;
using System.Net.Sockets;

namespace Peldatro.Net
{
	public static class IPAddressExtensions
	{
		/// <summary>
		/// Determines whether the address is a multicast address.
		/// </summary>
		/// <param name="ip">The ip.</param>
		/// <returns>
		///   <c>true</c> if the specified IP is multicast; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsMulticast(this IPAddress ip)
		{
			if (ip.AddressFamily == AddressFamily.InterNetworkV6)
				return ip.IsIPv6Multicast;
			byte[] bytes = ip.GetAddressBytes();
			return (bytes[0] >= 224 && bytes[0] <= 239);
		}

		/// <summary>
		/// Converts to Unsigned Int 32.
		/// </summary>
		/// <param name="ip">IP adress</param>
		/// <returns>Unsigned int representation</returns>
		public static uint ToUInt32(this IPAddress ip)
		{
			return BitConverter.ToUInt32(ip.GetAddressBytes(), 0);
		}
	}
}
