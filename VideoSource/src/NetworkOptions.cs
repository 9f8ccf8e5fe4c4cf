/*
 * Plain data holder for a device's network configuration: addressing and DHCP, DNS, PPPoE, VPN,
 * DDNS, multicast, web-port bounds and push-notification settings. No setter validates or links
 * values, so for example DHCPOn and IP can disagree and WebPort is not checked against its bounds.
 * Clone gives an independent copy of everything except the shared PushNotificationOptions object.
 */
using System;

namespace VideoSource
{
	public class NetworkOptions : IAMNetworkOptions, ICloneable
	{
		/// <summary>
		/// No setter in this class updates this flag; callers set and clear it themselves.
		/// </summary>
		private bool _Changed;
		public bool Changed { get => _Changed; set => _Changed = value; }

		private bool _DHCPOn;
		/// <summary>
		/// Virtual properties let subclasses add device-specific behaviour to the core settings;
		/// the PPPoE IP, VPN and DDNS values are not virtual.
		/// </summary>
		public virtual bool DHCPOn { get => _DHCPOn; set => _DHCPOn = value; }

		private bool _DefaultDHCPOn;
		public bool DefaultDHCPOn { get => _DefaultDHCPOn; set => _DefaultDHCPOn = value; }

		private bool _AutoDNS;

		public bool AutoDNS
		{
			get
			{
				return _AutoDNS;
			}
			set
			{
				_AutoDNS = value;
			}
		}
		private string _IP;
		public virtual string IP { get => _IP; set => _IP = value; }
		private string _Subnet;
		public virtual string Subnet { get => _Subnet; set => _Subnet = value; }
		private string _Gateway;
		public virtual string Gateway { get => _Gateway; set => _Gateway = value; }
		private string _DNS;
		public virtual string DNS { get => _DNS; set => _DNS = value; }
		private string _DNS2;
		public virtual string DNS2 { get => _DNS2; set => _DNS2 = value; }
		private int _WebPort;
		public virtual int WebPort { get => _WebPort; set => _WebPort = value; }
		/// <summary>
		/// Nullable so that "no data port" is distinct from port 0.
		/// </summary>
		private int? _DataPort;
		public int? DataPort { get => _DataPort; set => _DataPort = value; }
		/// <summary>
		/// The only array field; Clone gives the copy its own array.
		/// </summary>
		private byte[] _MAC;
		public virtual byte[] MAC { get => _MAC; set => _MAC = value; }
		private bool _PPPOEOn;
		public virtual bool PPPOEOn { get => _PPPOEOn; set => _PPPOEOn = value; }
		private bool _PPPOEAutoDNS;

		public bool PPPOEAutoDNS
		{
			get
			{
				return _PPPOEAutoDNS;
			}
			set
			{
				_PPPOEAutoDNS = value;
			}
		}

		private string _PPPOELogin;
		public virtual string PPPOELogin { get => _PPPOELogin; set => _PPPOELogin = value; }
		private string _PPPOEPwd;
		public virtual string PPPOEPwd { get => _PPPOEPwd; set => _PPPOEPwd = value; }
		private string _PPPOEIP;
		public string PPPOEIP { get => _PPPOEIP; set => _PPPOEIP = value; }
		private uint _PPPOERetries;
		public uint PPPOERetries { get => _PPPOERetries; set => _PPPOERetries = value; }
		private string _PPPOEDNS1;
		public string PPPOEDNS1 { get => _PPPOEDNS1; set => _PPPOEDNS1 = value; }
		private string _PPPOEDNS2;
		public string PPPOEDNS2 { get => _PPPOEDNS2; set => _PPPOEDNS2 = value; }
		private bool _VPNOn;
		public bool VPNOn { get => _VPNOn; set => _VPNOn = value; }
		private string _VPNServer;
		public string VPNServer { get => _VPNServer; set => _VPNServer = value; }
		private string _VPNLogin;
		public string VPNLogin { get => _VPNLogin; set => _VPNLogin = value; }
		private string _VPNPassword;
		public string VPNPassword { get => _VPNPassword; set => _VPNPassword = value; }
		private string _VPNIP;
		public string VPNIP { get => _VPNIP; set => _VPNIP = value; }
		private bool _DDNSOn;

		public bool DDNSOn
		{
			get
			{
				return _DDNSOn;
			}
			set
			{
				_DDNSOn = value;
			}
		}

		private byte _DDNSSelection;
		public byte DDNSSelection { get => _DDNSSelection; set => _DDNSSelection = value; }
		private string _DDNSProvider;

		public string DDNSProvider
		{
			get
			{
				return _DDNSProvider;
			}
			set
			{
				_DDNSProvider = value;
			}
		}
		private string _DDNSRegname;

		public string DDNSRegname
		{
			get
			{
				return _DDNSRegname;
			}
			set
			{
				_DDNSRegname = value;
			}
		}
		private string _DDNSPass;

		public string DDNSPass
		{
			get
			{
				return _DDNSPass;
			}
			set
			{
				_DDNSPass = value;
			}
		}
		private string _DDNSDomainName;
		public string DDNSDomainName { get => _DDNSDomainName; set => _DDNSDomainName = value; }
		private int _DDNSServerPort;
		public int DDNSServerPort { get => _DDNSServerPort; set => _DDNSServerPort = value; }
		private int _DDNSDataPort;
		public int DDNSDataPort { get => _DDNSDataPort; set => _DDNSDataPort = value; }
		private int _DDNSWebPort;
		public int DDNSWebPort { get => _DDNSWebPort; set => _DDNSWebPort = value; }
		private string _MulticastIP;
		public string MulticastIP { get => _MulticastIP; set => _MulticastIP = value; }
		private int _MulticastPort;
		public int MulticastPort { get => _MulticastPort; set => _MulticastPort = value; }
		/// <summary>
		/// Bounds are stored only; nothing here compares WebPort against them.
		/// </summary>
		public int WebPortLowBound { get; set; }
		public int WebPortHighBound { get; set; }

        /// <summary>
        /// Clone copies this reference, so the original and its copy share one
        /// PushNotificationOptions instance.
        /// </summary>
        public PushNotificationOptions PushNotificationOptions { get; set; }

		public virtual object Clone()
		{
			// Strings and value types copied this way cannot be changed in place, so only MAC and
			// PushNotificationOptions remain shared after this line.
			var other = (NetworkOptions)this.MemberwiseClone();

			// MAC gets its own array so editing the copy's bytes leaves the original alone; a null
			// MAC stays null.
			if (MAC != null)
			{
				other.MAC = new byte[MAC.Length];
				Array.Copy(MAC, other.MAC, MAC.Length);
			}

			return other;
		}
	}

    /// <summary>
    /// Settings for a push notification server and its alternative, plus a retry timeout; all are
    /// plain auto-properties.
    /// </summary>
    public class PushNotificationOptions
    {
        public bool IsPushEnabled { get; set; }
        public string MainPushServerUrl { get; set; }
        public string AlternativePushServerUrl { get; set; }
        public int CallRetryTimeout { get; set; }
	}
}
