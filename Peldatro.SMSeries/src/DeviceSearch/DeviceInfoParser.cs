/*
 * Turns a discovery reply into a SM-series DeviceInfo. The bytes are decoded as UTF-8, and the
 * reply returns null unless it holds the status-200 marker and both address fields. The first
 * position of each known key is found in a lowercased copy. A local function then cuts each value
 * from the end of its key up to the nearest later key position, reading the text from the original
 * string.
 */
using Peldatro.NetworkDeviceInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using VideoSource;

namespace Peldatro.SMSeries.DeviceSearch
{
    internal static class DeviceInfoParser
    {
		public static DeviceInfo ParseSearchBuffer(byte[] buffer, int bufferOffset, int bufferLength, IPEndPoint deviceEndPoint)
		{
			string response = Encoding.UTF8.GetString(buffer, bufferOffset, bufferLength);
			// These checks are case-sensitive on the original text, while the key search below
			// uses lowercased text.
			if (!response.Contains("EchoStatus: 200") || !response.Contains("IPaddress") || !response.Contains("mac-address"))
				return null;

			DeviceInfo info = new DeviceInfo()
			{
				Series = CamType.SM_Series,
			};

			string lowerResponse = response.ToLower();
			// Keys that are never mapped, such as display or dhcp, are still recorded so that they
			// end the value of the key before them.
			string[] keys = new string[]
			{
				"response:",
				"status:",
				"mac-address:",
				"sw-version:",
				"serial-number:",
				"display:",
				"description:",
				"ipaddress:",
				"subnetmask:",
				"gateway:",
				"dhcp:",
				"webservertype:",
				"port:",
				"id:",
				"hardware:",
			};

			Dictionary<string, int> keyPositions = new Dictionary<string, int>();
			foreach (string key in keys)
			{
				// Only the first occurrence of each key is recorded.
				if (lowerResponse.Contains(key))
					keyPositions.Add(key, lowerResponse.IndexOf(key));
			}

			int keyPositionsCount = keyPositions.Count;
			for (int i = 0; i < keyPositionsCount; ++i)
			{
				var keyPosition = keyPositions.ElementAt(i);

				string role;
				if (TryGetValue("mac-address:", keyPosition.Key, keyPosition.Value, i, out role)
					&& role.Length == (2 * 6 + 5)) // mac-address string length
				{
					info.MacAddress = MACAddress.StringToMacAddress(role);
				}
				else if (TryGetValue("sw-version:", keyPosition.Key, keyPosition.Value, i, out role))
				{
					info.FirmwareVersion = role;
				}
				else if (TryGetValue("serial-number:", keyPosition.Key, keyPosition.Value, i, out role))
				{
					// The serial-number value fills Model.
					info.Model = role;
				}
				else if (TryGetValue("ipaddress:", keyPosition.Key, keyPosition.Value, i, out role))
				{
					info.IPAddress = role;
				}
				else if (TryGetValue("subnetmask:", keyPosition.Key, keyPosition.Value, i, out role))
				{
					info.Mask = role;
				}
				else if (TryGetValue("gateway:", keyPosition.Key, keyPosition.Value, i, out role))
				{
					info.Gateway = role;
				}
				else if (TryGetValue("description:", keyPosition.Key, keyPosition.Value, i, out role))
				{
					info.Name = role;
				}
				else if (TryGetValue("port:", keyPosition.Key, keyPosition.Value, i, out role)
					&& int.TryParse(role, out int port))
				{
					// One parsed port serves as both the data port and the web port.
					info.DataPort = info.WebPort = port;
				}
			}
		
			// Port 80 is used when no port parsed or the parsed port was zero.
			if (info.WebPort == 0)
				info.DataPort = info.WebPort = 80;

			return info;

			bool TryGetValue(string requiredKey, string availableKey, int keyPosition, int keyPositionIndex, out string foundValue)
			{
				foundValue = string.Empty;
				if (requiredKey == availableKey)
				{
					int startIndex = keyPosition + availableKey.Length;
					int nextPosition = keyPositions.Values.Where(p => p >= startIndex).DefaultIfEmpty(response.Length).Min();
					int valueLength = nextPosition - startIndex;

					foundValue = response.Substring(startIndex, valueLength).Trim();
					// A blank value counts as not found, so that field keeps its default.
					return !string.IsNullOrEmpty(foundValue);
				}

				return false;
			}
		}
    }
}
