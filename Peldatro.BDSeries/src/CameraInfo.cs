/*
 * Holds the network details and identity of one camera as strings plus a port number, where only
 * the MAC and IP addresses are fixed at construction.
 */
namespace Peldatro.BDSeries
{
	public class CameraInfo
	{
		/// <summary>
		/// Port is 0 until a caller sets it; the string fields start empty rather than null.
		/// </summary>
		private int port;
		private string macAddress = "";
		private string ipAddress = "";
		private string dnsAddress = "";
		private string gateway = "";
		private string netmask = "";
		private string modelName = "";
		private string uniqueDeviceName = "";

		public string MACAddress
		{
			get { return macAddress; }
		}
		public string IPAddress
		{
			get { return ipAddress; }
		}
		public int Port
		{
			get { return port; }
			set { port = value; }
		}
		public string DNSAddress
		{
			get { return dnsAddress; }
			set { dnsAddress = value; }
		}
		public string Gateway
		{
			get { return gateway; }
			set { gateway = value; }
		}
		public string Netmask
		{
			get { return netmask; }
			set { netmask = value; }
		}
		public string ModelName
		{
			get { return modelName; }
			set { modelName = value; }
		}
		public string UniqueDeviceName
		{
			get { return uniqueDeviceName; }
			set { uniqueDeviceName = value; }
		}

		/// <summary>
		/// The MAC and IP properties have no setters, so this is the only place they are assigned,
		/// and whatever is passed, null included, is kept as is.
		/// </summary>
		public CameraInfo(string macAddress, string ipAddress)
		{
			this.macAddress = macAddress;
			this.ipAddress = ipAddress;
		}
	}
}
