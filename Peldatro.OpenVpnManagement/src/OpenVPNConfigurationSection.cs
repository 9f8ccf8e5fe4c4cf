using System;
using System.Configuration;

namespace Peldatro.OpenVpnManagement
{
	/// <summary>
	/// Maps the OpenVPNConnectionConfiguration section's attributes to typed properties, each
	/// optional with the default shown in its attribute, and holds the nested list of service
	/// instances.
	/// </summary>
	public class OpenVPNConfigurationSection : ConfigurationSection
	{
		[ConfigurationProperty("Installed", DefaultValue = true, IsRequired = false)]
		public bool Installed => (bool)this["Installed"];

		[ConfigurationProperty("hostIP", DefaultValue = "", IsRequired = false)]
		public string HostIP => (string)this["hostIP"];

		[ConfigurationProperty("VpnHostIP", DefaultValue = "", IsRequired = false)]
		public string VpnHostIP => (string)this["VpnHostIP"];

		[ConfigurationProperty("tcpport", DefaultValue = 0, IsRequired = false)]
		public int Tcpport => (int)this["tcpport"];

		/// <summary>
		/// Default -1 is passed through unchanged to OpenVPNConfiguration.MillisecondsTimeout.
		/// </summary>
		[ConfigurationProperty("MillisecondsTimeout", DefaultValue = -1, IsRequired = false)]
		public int MillisecondsTimeout => (int)this["MillisecondsTimeout"];

		[ConfigurationProperty("StatusFilePath", DefaultValue = "", IsRequired = false)]
		public string StatusFilePath => (string)this["StatusFilePath"];

		[ConfigurationProperty("AlwaysFromFile", DefaultValue = false, IsRequired = false)]
		public bool AlwaysFromFile => (bool)this["AlwaysFromFile"];

		[ConfigurationProperty("ClientsMaxCount", DefaultValue = 58, IsRequired = false)]
		public int ClientsMaxCount => (int)this["ClientsMaxCount"];
        
		/// <summary>
		/// With no elements present the collection is empty, which makes OpenVPNConfiguration
		/// synthesize a single default instance.
		/// </summary>
		[ConfigurationProperty("ServiceInstances")]
		public OpenVPNInstanceSectionCollection ServiceInstances => (OpenVPNInstanceSectionCollection)this["ServiceInstances"];

		/// <summary>
		/// Uses Convert.ToInt32 instead of a cast, so a stored value of another numeric type is
		/// converted rather than failing the unboxing.
		/// </summary>
		[ConfigurationProperty("PlannedClientTimeLimit", DefaultValue = 30, IsRequired = false)]
		public int PlannedClientTimeLimit => Convert.ToInt32(this["PlannedClientTimeLimit"]);

		[ConfigurationProperty("MinimumClientFixationInterval", DefaultValue = 2, IsRequired = false)]
		public int MinimumClientFixationInterval => Convert.ToInt32(this["MinimumClientFixationInterval"]);
	}

	[ConfigurationCollection(typeof(OpenVPNInstanceSectionElement))]
	public class OpenVPNInstanceSectionCollection : ConfigurationElementCollection
	{
		protected override ConfigurationElement CreateNewElement()
		{
			return new OpenVPNInstanceSectionElement();
		}

		/// <summary>
		/// Elements are keyed by Port, so Port is what identifies an entry within the collection.
		/// </summary>
		protected override object GetElementKey(ConfigurationElement element)
		{
			return ((OpenVPNInstanceSectionElement) element).Port;
		}

		/// <summary>
		/// Indexes by position in the collection, not by the Port key.
		/// </summary>
		public OpenVPNInstanceSectionElement this[int idx] => (OpenVPNInstanceSectionElement) BaseGet(idx);
	}
}
