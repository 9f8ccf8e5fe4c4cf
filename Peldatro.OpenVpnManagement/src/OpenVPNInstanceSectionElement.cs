using System;
using System.Configuration;

namespace Peldatro.OpenVpnManagement
{
	/// <summary>
	/// Представляет элемент экземпляра OpenVPN в конфигурационном файле
	/// </summary>
	public class OpenVPNInstanceSectionElement : ConfigurationElement
	{
        /// <summary>
		/// Configuration included: 
		/// Port
		/// </summary>
		[ConfigurationProperty("Port", IsRequired = true)]
		public int Port
		{
			get { return Convert.ToInt32(this["Port"]); }
		}
        /// <summary>
		/// Configuration included: 
		/// ManagementIP
		/// </summary>
		[ConfigurationProperty("ManagementIP", DefaultValue = "", IsRequired = false)]
		public String ManagementIP
		{
			get { return (String)this["ManagementIP"]; }
		}
		/// <summary>
		/// Configuration included: 
		/// ManagementPort
		/// </summary>
		[ConfigurationProperty("ManagementPort", IsRequired = true)]
		public int ManagementPort
		{
			get { return Convert.ToInt32(this["ManagementPort"]); }
		}
		/// <summary>
		/// Configuration included: 
		/// ConnectionEventsSupported
		/// </summary>
		[ConfigurationProperty("ConnectionEventsSupported", DefaultValue = false, IsRequired = false)]
		public bool ConnectionEventsSupported
		{
			get { return (bool)this["ConnectionEventsSupported"]; }
		}
		/// <summary>
		/// Configuration included: 
		/// StatusFilePath
		/// </summary>
		[ConfigurationProperty("StatusFilePath", DefaultValue = "", IsRequired = false)]
		public String StatusFilePath
		{
			get { return (string)this["StatusFilePath"]; }
		}
        /// <summary>
		/// Configuration included: 
		/// IsDefault
		/// </summary>
		[ConfigurationProperty("IsDefault", DefaultValue = false, IsRequired = false)]
		public bool IsDefault
		{
			get { return (bool)this["IsDefault"]; }
		}
    }
}
