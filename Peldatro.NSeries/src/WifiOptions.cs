/*
 * Holds a wireless and IP network configuration. It covers addressing (IP, subnet, gateway, two
 * DNS entries, and DHCP and automatic-DNS switches), the SSID, WPA settings, WEP settings with
 * four key slots, the selected adapter and a MAC byte array. Properties store values as given,
 * with no format or range checks. Clone copies all 27 fields. The MAC array is the only mutable
 * reference among them, so it alone is copied into a new array.
 */
using System;

namespace Peldatro.NSeries
{
	public class WifiOptions : ICloneable
	{
		private bool dhcpOn;
		
		private bool wifiOn;
		
		private string ip;
		
		private string subnet;
		
		private string gateway;
		
		private string dns;
		
		private string dns2;
		
		private string ssid;
		
		private string pwd;
		
		/// <summary>
		/// A plain int with no bounds check; its valid range depends on the code that reads it.
		/// </summary>
		private int selectedAdapter;
		
		private bool dnsAuto;
		
		private bool managedType;
		
		private string authType;
		
		private string wpaEncr;
		
		private string wpaMethod;
		public string WpaMethod
		{
			get { return wpaMethod; }
			set { wpaMethod = value; }
		}
		
		private string wpaPhrase;
		
		private string wpaKey;
		
		/// <summary>
		/// The MAC property hands out and accepts this array by reference, so a caller that edits
		/// the returned bytes changes this instance. Only Clone makes a separate copy.
		/// </summary>
		private byte[] mac;
		
		private bool wepEncr;
		public bool WepEncr
		{
			get { return wepEncr; }
			set { wepEncr = value; }
		}
		
		private bool wepLong;
		public bool WepLong
		{
			get { return wepLong; }
			set { wepLong = value; }
		}
		
		private bool wepHexMode;
		public bool WepHexMode
		{
			get { return wepHexMode; }
			set { wepHexMode = value; }
		}
		
		private string wepPass;
		public string WepPass
		{
			get { return wepPass; }
			set { wepPass = value; }
		}
		
		private string wepKey0;
		public string WepKey0
		{
			get { return wepKey0; }
			set { wepKey0 = value; }
		}
		
		private string wepKey1;
		public string WepKey1
		{
			get { return wepKey1; }
			set { wepKey1 = value; }
		}
		
		private string wepKey2;
		public string WepKey2
		{
			get { return wepKey2; }
			set { wepKey2 = value; }
		}
		
		private string wepKey3;
		public string WepKey3
		{
			get { return wepKey3; }
			set { wepKey3 = value; }
		}
		
		/// <summary>
		/// Stored as given, with no range check.
		/// </summary>
		private int wepActiveKey;
		public int WepActiveKey
		{
			get { return wepActiveKey; }
			set { wepActiveKey = value; }
		}
		
		public bool DHCPOn
		{
			get
			{
				return this.dhcpOn;
			}
			set
			{
				this.dhcpOn = value;
			}
		}

		public bool DNSAuto
		{
			get
			{
				return this.dnsAuto;
			}
			set
			{
				this.dnsAuto = value;
			}
		}

		public bool WifiOn
		{
			get
			{
				return this.wifiOn;
			}
			set
			{
				this.wifiOn = value;
			}
		}
		
		public string IP
		{
			get
			{
				return this.ip;
			}
			set
			{
				this.ip = value;
			}
		}
		
		public string Subnet
		{
			get
			{
				return this.subnet;
			}
			set
			{
				this.subnet = value;
			}
		}

		public string Gateway
		{
			get
			{
				return this.gateway;
			}
			set
			{
				this.gateway = value;
			}
		}

		public string DNS
		{
			get
			{
				return this.dns;
			}
			set
			{
				this.dns = value;
			}
		}

		public string DNS2
		{
			get
			{
				return this.dns2;
			}
			set
			{
				this.dns2 = value;
			}
		}

		public string SSID
		{
			get
			{
				return this.ssid;
			}
			set
			{
				this.ssid = value;
			}
		}

		public string Pwd
		{
			get
			{
				return this.pwd;
			}
			set
			{
				this.pwd = value;
			}
		}

		public int SelectedAdapter
		{
			get
			{
				return this.selectedAdapter;
			}
			set
			{
				this.selectedAdapter = value;
			}
		}

		public bool ManagedType
		{
			get
			{
				return this.managedType;
			}
			set
			{
				this.managedType = value;
			}
		}

		public string WpaEncr
		{
			get
			{
				return this.wpaEncr;
			}
			set
			{
				this.wpaEncr = value;
			}
		}

		public string WpaPhrase
		{
			get
			{
				return this.wpaPhrase;
			}
			set
			{
				this.wpaPhrase = value;
			}
		}

		public string WpaKey
		{
			get
			{
				return this.wpaKey;
			}
			set
			{
				this.wpaKey = value;
			}
		}

		public string AuthType
		{
			get
			{
				return this.authType;
			}
			set
			{
				this.authType = value;
			}
		}

		public byte[] MAC
		{
			get
			{
				return this.mac;
			}
			set
			{
				this.mac = value;
			}
		}

		public WifiOptions()
		{
		}

		public object Clone()
		{
			// Fields are assigned one by one. A field added to the class must also be added here,
			// or clones keep its default value.
			WifiOptions wio = new WifiOptions();
			wio.dhcpOn = dhcpOn;
			wio.wifiOn = wifiOn;
			wio.ip = ip;
			wio.subnet = subnet;
			wio.gateway = gateway;
			wio.dns = dns;
			wio.dns2 = dns2;
			wio.ssid = ssid;
			wio.pwd = pwd;
			// A null MAC stays null in the clone. Otherwise a new array of the same length
			// receives a copy, so six source bytes give a six-byte array, and later edits to
			// either array do not affect the other.
			if (this.mac != null)
			{
				wio.mac = new byte[this.mac.Length];
				Array.Copy(mac, wio.mac, this.mac.Length);
			}
			wio.selectedAdapter = selectedAdapter;
			wio.dnsAuto = dnsAuto;
			wio.managedType = managedType;
			wio.authType = authType;
			wio.wpaEncr = wpaEncr;
			wio.wpaMethod = wpaMethod;
			wio.wpaPhrase = wpaPhrase;
			wio.wpaKey = wpaKey;
			wio.wepEncr = wepEncr;
			wio.wepActiveKey = wepActiveKey;
			wio.wepHexMode = wepHexMode;
			wio.wepKey0 = wepKey0;
			wio.wepKey1 = wepKey1;
			wio.wepKey2 = wepKey2;
			wio.wepKey3 = wepKey3;
			wio.wepLong = wepLong;
			wio.wepPass = wepPass;
			return wio;
		}
	}
}
