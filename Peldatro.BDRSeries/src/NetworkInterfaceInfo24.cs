/*
 * Holds one network interface's settings as parsed from a device dictionary and gives them value
 * semantics. Clone, ==, Equals and GetHashCode all use reflection to walk the public instance
 * properties this class declares, and they treat MAC by its text form. DeviceConfiguration24 uses
 * the == comparison to decide which interfaces need a restart command.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;

using Peldatro.Camera;

namespace Peldatro.BDRSeries
{
	public class NetworkInterfaceInfo24 : ICloneable
	{
		public String FullName { get; set; }

		public String InterfaceName { get; set; }

		public String InterfaceIndex { get; set; }

		public String IP { get; set; }

		public Byte[] MAC { get; set; }

		public Boolean DHCPOn { get; set; }

		public String Netmask { get; set; }

		public String Gateway { get; set; }

		public String PDNS { get; set; }

		public String SDNS { get; set; }

		public Int32 HttpPort { get; set; }

		public Int32 HttpsPort { get; set; }

		public Int32 RtspPort { get; set; }

		public Boolean PPPOEOn { get; set; }

		public String PPPEAcc { get; set; }

		public String PPPPwd { get; set; }

		/// <summary>
		/// Takes the index from a name containing, for example, '(eth1)', giving index '1' and name
		/// 'eth1'. The group is a single digit or dot, so '(eth10)' does not match and leaves the
		/// name and index unset.
		/// </summary>
		private static Regex nameTemplate = new Regex(@"\(eth(?<number>[\d\.])\)", 
															RegexOptions.Compiled | RegexOptions.IgnoreCase);

		public void Parse(Dictionary<String, Object> dict)
		{
			foreach (var key in dict.Keys)
			{
				// Keys are matched case-insensitively and unknown keys are ignored. DHCP and PPPOE
				// are on only for the text ENABLE, in any case.
				switch(key.ToUpper())
				{
					case "NAME":
						FullName = Convert.ToString(dict[key]);
						var match = nameTemplate.Match(FullName);
						if (match.Groups["number"].Success)
						{
							InterfaceIndex = match.Groups["number"].Value;
							InterfaceName = $"eth{InterfaceIndex}";
						}
						break;

					case "DHCP":
						DHCPOn = Convert.ToString(dict[key]).ToUpper() == "ENABLE";
						break;

					case "IP":
						IP = Convert.ToString(dict[key]);
						break;

					case "NETMASK":
						Netmask = Convert.ToString(dict[key]);
						break;

					case "GATEWAY":
						Gateway = Convert.ToString(dict[key]);
						break;

					case "PDNS":
						PDNS = Convert.ToString(dict[key]);
						break;

					case "SDNS":
						SDNS = Convert.ToString(dict[key]);
						break;

					case "MAC":
						MAC = MACAddress.StringToMacAddress(Convert.ToString(dict[key]));
						break;

					case "HTTP_PORT":
						HttpPort = Convert.ToInt32(dict[key]);
						break;

					case "HTTPS_PORT":
						HttpsPort = Convert.ToInt32(dict[key]);
						break;

					case "RTSP_PORT":
						RtspPort = Convert.ToInt32(dict[key]);
						break;

					case "PPPOE":
						PPPOEOn = Convert.ToString(dict[key]).ToUpper() == "ENABLE";
						break;

					case "PPPACC":
						PPPEAcc = Convert.ToString(dict[key]);
						break;

					case "PPPPWD":
						PPPPwd = Convert.ToString(dict[key]);
						break;
				}
			}
		}

		public Object Clone()
		{
			var copy = new NetworkInterfaceInfo24();
			// Reflection copies the MAC array by reference, so it is replaced below with its own
			// copy. Any new public property is copied here without further edits.
			PropertyInfo[] properties = MethodInfo.GetCurrentMethod().DeclaringType.
				GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo info in properties)
			{
				info.SetValue(copy, info.GetValue(this, null), null);
			}

			if (MAC != null)
			{
				copy.MAC = (Byte[])MAC.Clone();
			}
			return copy;
		}

		public static Boolean operator == (NetworkInterfaceInfo24 left, NetworkInterfaceInfo24 right)
		{
			// Two nulls are equal; a single null is unequal.
			if (Object.Equals(left, null) || Object.Equals(right, null))
			{
				return Object.Equals(left, right);
			}
			PropertyInfo[] properties = MethodInfo.GetCurrentMethod().DeclaringType.
				GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo targetProperty in properties)
			{
				if (targetProperty.Name == "MAC")
				{
					// MACs are compared as text, so separate arrays holding the same bytes are
					// equal.
					if (MACAddress.MacAddressToString(left.MAC, "-") != MACAddress.MacAddressToString(right.MAC, "-"))
					{
						return false;
					}
				}
				else
				{
					Object leftValue = targetProperty.GetValue(left, null);
					Object rightValue = targetProperty.GetValue(right, null);
					// Two null values count as equal; otherwise both values must be non-null and
					// equal by Equals.
					if (leftValue != null || rightValue != null)
					{
						if (leftValue == null || rightValue == null || !leftValue.Equals(rightValue))
							return false;
					}
				}
			}
			return true;
		}

		public static Boolean operator != (NetworkInterfaceInfo24 left, NetworkInterfaceInfo24 right)
		{
			return !(left == right);
		}

		public override Boolean Equals(Object obj)
		{
			// Objects of other types fall back to reference equality.
			return obj is NetworkInterfaceInfo24 ? this == (NetworkInterfaceInfo24)obj : base.Equals(obj);
		}

		public override Int32 GetHashCode()
		{
			Int32 hash = 0;
			PropertyInfo[] properties = MethodInfo.GetCurrentMethod().DeclaringType.
				GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
			foreach (PropertyInfo property in properties)
			{
				if (property.Name == "MAC")
				{
					// MAC hashes by its text and the other properties by their values, so
					// instances that are equal under == hash alike.
					hash ^= MACAddress.MacAddressToString(MAC, "-").GetHashCode();
				}
				else
				{
					hash ^= property.GetValue(this, null)?.GetHashCode() ?? 0;
				}
			}
			return hash;
		}
	}
}
