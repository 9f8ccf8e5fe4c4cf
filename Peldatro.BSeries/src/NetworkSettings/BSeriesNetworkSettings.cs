/*
 * Keeps per-camera network settings (Ethernet, Wi-Fi, LTE, VPN, DDNS, PPPoE) behind a time-limited
 * cache, so the device is read only when needed. Subclasses supply the device reads and writes
 * through the abstract Get…Internal and Set…Internal methods. Each public getter refreshes its
 * cache when the cache is empty or older than the interval, then returns a clone. Each public
 * setter writes to the device first, then caches a clone of the value. The explicit
 * INetworkSettings members check the argument's type and skip the write when the value equals the
 * cached one.
 */
using System;		// For ArgumentNullException...

using VideoSource;
using Peldatro.BSeries;
using Peldatro.BSeries.Support;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;

namespace Peldatro.BSeries.NetworkSettings
{
	public abstract class BSeriesNetworkSettings : INetworkSettings
	{
		#region CheckSecurityLevel

		/// <summary>
		/// Checks the caller's security level against the predicate and throws
		/// PermissionRestrictionException, carrying the connection string and level, when it fails.
		/// </summary>
		protected virtual void CheckSecurityLevel(Predicate<UserSecurityLevelType> userSecurityLevelCondition)
		{
			if (!userSecurityLevelCondition(SecurityLevel))
			{
				throw new PermissionRestrictionException(ConnectionString, SecurityLevel);
			}
		}

		#endregion

		#region Settings cache

		/// <summary>
		/// One cache slot per settings kind; null means not read yet and forces a device read on
		/// the next get.
		/// </summary>
		protected EthernetSettings ethernetSettingsCache;
		protected WiFiSettings wifiSettingsCache;
		protected MobileSettings lteSettingsCache;
		protected VPNSettings vpnSettingsCache;
		protected DDNSSettings ddnsSettingsCache;
		protected PPPoESettings pppoeSettingsCache;

		/// <summary>
		/// Cache lifetime in seconds, compared against TotalSeconds in IsNeedRefreshSettings; set
		/// to 30 by InitializeParams.
		/// </summary>
		protected ushort intervalUpdateSettingsCache;

		/// <summary>
		/// Times of the last device read or write for each kind; DateTime.MinValue makes the first
		/// check always stale.
		/// </summary>
		protected DateTime lastTimeRefreshEthernetSettings;
		protected DateTime lastTimeRefreshWiFiSettings;
		protected DateTime lastTimeRefreshLTESettings;
		protected DateTime lastTimeRefreshVPNSettings;
		protected DateTime lastTimeRefreshDDNSSettings;
		protected DateTime lastTimeRefreshPPPoESettings;

		/// <summary>
		/// Stale when at least intervalUpdateSettingsCache seconds have passed. With a 30 s
		/// interval, a refresh at 10:00:00 is reused up to 10:00:29.9 and reread from 10:00:30.
		/// </summary>
		protected virtual bool IsNeedRefreshSettings(DateTime lastTimeRefresh)
		{
			TimeSpan elapsedTime = DateTime.Now - lastTimeRefresh;

			return elapsedTime.TotalSeconds >= intervalUpdateSettingsCache;
		}

		#endregion

		#region GetXSettings

		/// <summary>
		/// Subclass hook that reads Ethernet settings from the device; called only when the cache
		/// is stale or empty.
		/// </summary>
		protected abstract EthernetSettings GetEthernetSettingsInternal();

		public virtual EthernetSettings GetEthernetSettings()
		{
			// Either condition triggers a reread; the timestamp is set only after the read
			// returns, so a throwing read leaves the old cache and time untouched.
			if (IsNeedRefreshSettings(lastTimeRefreshEthernetSettings) || ethernetSettingsCache == null)
			{
				ethernetSettingsCache = GetEthernetSettingsInternal();
				lastTimeRefreshEthernetSettings = DateTime.Now;
			}

			// A clone is returned so callers can edit their copy without changing the cached
			// object or the Equals check in the setters.
			return (EthernetSettings)ethernetSettingsCache.Clone();
		}

		/// <summary>
		/// Interface form of the getter; it returns the same clone typed as IEthernetSettings.
		/// </summary>
		IEthernetSettings INetworkSettings.GetEthernetSettings() => GetEthernetSettings();

		protected abstract WiFiSettings GetWiFiSettingsInternal();

		/// <summary>
		/// Same stale-or-empty refresh and clone return as the Ethernet getter, for Wi-Fi.
		/// </summary>
		public virtual WiFiSettings GetWiFiSettings()
		{
			if (IsNeedRefreshSettings(lastTimeRefreshWiFiSettings) || wifiSettingsCache == null)
			{
				wifiSettingsCache = GetWiFiSettingsInternal();
				lastTimeRefreshWiFiSettings = DateTime.Now;
			}

			return (WiFiSettings)wifiSettingsCache.Clone();
		}

		IWiFiSettings INetworkSettings.GetWiFiSettings() => GetWiFiSettings();

		protected abstract MobileSettings GetLTESettingsInternal();

		/// <summary>
		/// Same refresh pattern for the LTE slot, which holds MobileSettings.
		/// </summary>
		public virtual MobileSettings GetLTESettings()
		{
			if (IsNeedRefreshSettings(lastTimeRefreshLTESettings) || lteSettingsCache == null)
			{
				lteSettingsCache = GetLTESettingsInternal();
				lastTimeRefreshLTESettings = DateTime.Now;
			}

			return (MobileSettings)lteSettingsCache.Clone();
		}

		IMobileSettings INetworkSettings.GetLTESettings() => GetLTESettings();

		protected abstract VPNSettings GetVPNSettingsInternal();

		/// <summary>
		/// Same refresh pattern for VPN settings.
		/// </summary>
		public virtual VPNSettings GetVPNSettings()
		{
			if (IsNeedRefreshSettings(lastTimeRefreshVPNSettings) || vpnSettingsCache == null)
			{
				vpnSettingsCache = GetVPNSettingsInternal();
				lastTimeRefreshVPNSettings = DateTime.Now;
			}

			return (VPNSettings)vpnSettingsCache.Clone();
		}

		IVPNSettings INetworkSettings.GetVPNSettings() => GetVPNSettings();

		protected abstract DDNSSettings GetDDNSSettingsInternal();

		/// <summary>
		/// Same refresh pattern for DDNS settings.
		/// </summary>
		public virtual DDNSSettings GetDDNSSettings()
		{
			if (IsNeedRefreshSettings(lastTimeRefreshDDNSSettings) || ddnsSettingsCache == null)
			{
				ddnsSettingsCache = GetDDNSSettingsInternal();
				lastTimeRefreshDDNSSettings = DateTime.Now;
			}

			return (DDNSSettings)ddnsSettingsCache.Clone();
		}

		IDDNSSettings INetworkSettings.GetDDNSSettings() => GetDDNSSettings();

		protected abstract PPPoESettings GetPPPoESettingsInternal();

		/// <summary>
		/// Same refresh pattern for PPPoE settings.
		/// </summary>
		public virtual PPPoESettings GetPPPoESettings()
		{
			if (IsNeedRefreshSettings(lastTimeRefreshPPPoESettings) || pppoeSettingsCache == null)
			{
				pppoeSettingsCache = GetPPPoESettingsInternal();
				lastTimeRefreshPPPoESettings = DateTime.Now;
			}

			return (PPPoESettings)pppoeSettingsCache.Clone();
		}

		IPPPoESettings INetworkSettings.GetPPPoESettings() => GetPPPoESettings();

		#endregion

		#region SetXSettings

		/// <summary>
		/// Raised through OnSettingsChanged; the setters here do not raise it themselves.
		/// </summary>
		public event EventHandler<SettingsChangedArgs> SettingsChanged;

		protected virtual void OnSettingsChanged(SettingsChangedArgs args)
		{
			SettingsChanged?.Invoke(this, args);
		}

		protected abstract void SetEthernetSettingsInternal(EthernetSettings value);

		/// <summary>
		/// Writes to the device and then refreshes the cache, so the next get within the interval
		/// returns this value without a device read.
		/// </summary>
		public virtual void SetEthernetSettings(EthernetSettings value)
		{
			// Runs before the cache update: if the device write throws, the cache still holds the
			// previous settings.
			SetEthernetSettingsInternal(value);

			// Caches a clone so later changes to the caller's object do not reach the cache.
			ethernetSettingsCache = (EthernetSettings)value.Clone();
			lastTimeRefreshEthernetSettings = DateTime.Now;
		}

		/// <summary>
		/// Interface setter: null gives ArgumentNullException and any other IEthernetSettings
		/// implementation gives ArgumentException.
		/// </summary>
		void INetworkSettings.SetEthernetSettings(IEthernetSettings value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			if (!(value is EthernetSettings))
			{
				throw new ArgumentException(nameof(value));
			}

			// Compares with the cached object, not the device, so a value equal to what was last
			// read or written causes no device write.
			if (!(value.Equals(ethernetSettingsCache)))
			{
				SetEthernetSettings((EthernetSettings)value);
			}
		}

		protected abstract void SetWiFiSettingsInternal(WiFiSettings value);

		/// <summary>
		/// Device write, then cache a clone with a fresh timestamp, as for Ethernet.
		/// </summary>
		public virtual void SetWiFiSettings(WiFiSettings value)
		{
			SetWiFiSettingsInternal(value);

			wifiSettingsCache = (WiFiSettings)value.Clone();
			lastTimeRefreshWiFiSettings = DateTime.Now;
		}

		void INetworkSettings.SetWiFiSettings(IWiFiSettings value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			if (!(value is WiFiSettings))
			{
				throw new ArgumentException(nameof(value));
			}

			if (!(value.Equals(wifiSettingsCache)))
			{
				SetWiFiSettings((WiFiSettings)value);
			}
		}

		protected abstract void SetLTESettingsInternal(MobileSettings value);

		/// <summary>
		/// Device write, then cache a clone for the LTE slot.
		/// </summary>
		public virtual void SetLTESettings(MobileSettings value)
		{
			SetLTESettingsInternal(value);

			lteSettingsCache = (MobileSettings)value.Clone();
			lastTimeRefreshLTESettings = DateTime.Now;
		}

		void INetworkSettings.SetLTESettings(IMobileSettings value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			if (!(value is MobileSettings))
			{
				throw new ArgumentException(nameof(value));
			}

			if (!(value.Equals(lteSettingsCache)))
			{
				SetLTESettings((MobileSettings)value);
			}
		}

		protected abstract void SetVPNSettingsInternal(VPNSettings value);

		/// <summary>
		/// Device write, then cache a clone for VPN.
		/// </summary>
		public virtual void SetVPNSettings(VPNSettings value)
		{
			SetVPNSettingsInternal(value);

			vpnSettingsCache = (VPNSettings)value.Clone();
			lastTimeRefreshVPNSettings = DateTime.Now;
		}

		void INetworkSettings.SetVPNSettings(IVPNSettings value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			if (!(value is VPNSettings))
			{
				throw new ArgumentException(nameof(value));
			}

			if (!(value.Equals(vpnSettingsCache)))
			{
				SetVPNSettings((VPNSettings)value);
			}
		}

		protected abstract void SetDDNSSettingsInternal(DDNSSettings value);

		/// <summary>
		/// Device write, then cache a clone for DDNS.
		/// </summary>
		public virtual void SetDDNSSettings(DDNSSettings value)
		{
			SetDDNSSettingsInternal(value);

			ddnsSettingsCache = (DDNSSettings)value.Clone();
			lastTimeRefreshDDNSSettings = DateTime.Now;
		}

		void INetworkSettings.SetDDNSSettings(IDDNSSettings value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			if (!(value is DDNSSettings))
			{
				throw new ArgumentException(nameof(value));
			}

			if (!(value.Equals(ddnsSettingsCache)))
			{
				SetDDNSSettings((DDNSSettings)value);
			}
		}

		protected abstract void SetPPPoESettingsInternal(PPPoESettings value);

		/// <summary>
		/// Device write, then cache a clone for PPPoE.
		/// </summary>
		public virtual void SetPPPoESettings(PPPoESettings value)
		{
			SetPPPoESettingsInternal(value);

			pppoeSettingsCache = (PPPoESettings)value.Clone();
			lastTimeRefreshPPPoESettings = DateTime.Now;
		}

		void INetworkSettings.SetPPPoESettings(IPPPoESettings value)
		{
			if (value == null)
			{
				throw new ArgumentNullException(nameof(value));
			}
			if (!(value is PPPoESettings))
			{
				throw new ArgumentException(nameof(value));
			}

			if (!(value.Equals(pppoeSettingsCache)))
			{
				SetPPPoESettings((PPPoESettings)value);
			}
		}

		#endregion

		#region SupportFunctions

		protected ITransmittedParameters transmittedParameters;
		/// <summary>
		/// Source of the connection string, security level and supported-function flags; the setter
		/// rejects null, but the protected constructor leaves it unset.
		/// </summary>
		public ITransmittedParameters TransmittedParameters
		{
			get
			{
				return transmittedParameters;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException(nameof(TransmittedParameters));
				}

				transmittedParameters = value;
			}
		}

		/// <summary>
		/// These accessors dereference transmittedParameters, so they fail if it was never
		/// assigned.
		/// </summary>
		protected ConString ConnectionString => transmittedParameters.conString;

		protected UserSecurityLevelType SecurityLevel => transmittedParameters.SecurityLevel;

		/// <summary>
		/// The Is…Supported flags below read this object, except Ethernet, which is reported as
		/// supported for every camera.
		/// </summary>
		public SupportFunctions SupportFunctions => transmittedParameters.CamSupportFunctions;

		public bool IsEthernetSupported => true;

		public bool IsWiFiSupported => SupportFunctions.WiFiSupported;

		public bool IsLTESupported => SupportFunctions.LTESupported;

		public bool IsVPNSupported => SupportFunctions.VPNSupported;

		public bool IsDDNSSupported => SupportFunctions.DDNSSupported;

		public bool IsPPPoESupported => SupportFunctions.PPPoESupported;
		#endregion

		/// <summary>
		/// Sets the cache interval and marks every kind stale; both constructors run it before
		/// anything else.
		/// </summary>
		protected virtual void InitializeParams()
		{
			intervalUpdateSettingsCache = 30;	// Сек.

			lastTimeRefreshEthernetSettings = DateTime.MinValue;
			lastTimeRefreshWiFiSettings = DateTime.MinValue;
			lastTimeRefreshLTESettings = DateTime.MinValue;
			lastTimeRefreshVPNSettings = DateTime.MinValue;
			lastTimeRefreshDDNSSettings = DateTime.MinValue;
			lastTimeRefreshPPPoESettings = DateTime.MinValue;
		}

		/// <summary>
		/// Leaves transmittedParameters null; a subclass using it must assign TransmittedParameters
		/// before any settings call.
		/// </summary>
		protected BSeriesNetworkSettings()
		{
			InitializeParams();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the cache defaults are in place before
		/// the null check.
		/// </summary>
		public BSeriesNetworkSettings(ITransmittedParameters transmittedParameters) : this()
		{
			if (transmittedParameters == null)
			{
				throw new ArgumentNullException(nameof(transmittedParameters));
			}

			this.transmittedParameters = transmittedParameters;
		}
	}
}
