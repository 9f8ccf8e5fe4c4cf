/*
 * Stores UPnP switches, a format value and three port numbers, and copies all six fields in Clone.
 */
using System;

namespace Peldatro.NSeries
{
	public class UpnpOptions : ICloneable
	{
		private BoolFormat upnpOnFormat;
		public BoolFormat UpnpOnFormat
		{
			get { return this.upnpOnFormat;  }
			set { this.upnpOnFormat = value; }
		}
		
		private bool upnpOn;
		/// <summary>
		/// The property names UpnpOpn and UpnpNatOpn differ from their fields; callers bind to
		/// these property names.
		/// </summary>
		public bool UpnpOpn
		{
			get { return this.upnpOn; }
			set { this.upnpOn = value; }
		}
		
		private bool upnpNatOn;
		public bool UpnpNatOpn
		{
			get { return this.upnpNatOn; }
			set { this.upnpNatOn = value; }
		}
		
		/// <summary>
		/// The ports are ushort, so the type limits them to 0–65535; no further check is made.
		/// </summary>
		private ushort upnpHTTP;
		public ushort UpnpHTTP
		{
			get { return this.upnpHTTP; }
			set { this.upnpHTTP = value; }
		}
		
		private ushort upnpHTTPS;
		public ushort UpnpHTTPS
		{
			get { return this.upnpHTTPS; }
			set { this.upnpHTTPS = value; }
		}
		
		private ushort upnpRTSP;
		public ushort UpnpRTSP
		{
			get { return this.upnpRTSP; }
			set { this.upnpRTSP = value; }
		}
		
		public UpnpOptions()
		{
		}
		
		public object Clone()
		{
			return new UpnpOptions
			{
				upnpHTTP   = this.upnpHTTP,
				upnpHTTPS  = this.upnpHTTPS,
				upnpNatOn  = this.upnpNatOn,
				upnpOn     = this.upnpOn,
				upnpRTSP   = this.upnpRTSP,
				upnpOnFormat = this.upnpOnFormat
			};
		}
	}
}
