/*
 * Holds time settings as plain stored values: DHCP switch, date and time, date format, sync
 * source, zone, servers and update interval. An explicit ICloneable.Clone copies all eight fields
 * into a new instance.
 */
using System;

namespace Peldatro.NSeries
{
	public class TimeConfig : ICloneable
	{
		private bool useDHCP;
		public bool UseDHCP
		{
			get { return useDHCP; }
			set { useDHCP = value; }
		}
		
		private DateTime datetime;
		
		public DateTime Datetime
		{
			get { return datetime; }
			set { datetime = value; }
		}
		
		private string dateFormat;
		
		public string DateFormat
		{
			get { return dateFormat; }
			set { dateFormat = value; }
		}
		
		private string syncSource;
		
		public string SyncSource
		{
			get { return syncSource; }
			set { syncSource = value; }
		}
		
		private string timeZone;
		
		public string TimeZone
		{
			get { return timeZone; }
			set { timeZone = value; }
		}
		
		private string timeServer;
		
		public string TimeServer
		{
			get { return timeServer; }
			set { timeServer = value; }
		}
		
		private string tempServer;
		
		public string TempServer
		{
			get { return tempServer; }
			set { tempServer = value; }
		}
		
		/// <summary>
		/// Stored as a DateTime and copied as is; nothing here converts it to a span.
		/// </summary>
		private DateTime updateInterval;
		
		public DateTime UpdateInterval
		{
			get { return updateInterval; }
			set { updateInterval = value; }
		}
		
		public TimeConfig()
		{
		}
		
		/// <summary>
		/// As an explicit implementation, Clone is reachable only through an ICloneable reference,
		/// for example ((ICloneable)config).Clone(). The DateTime and string fields leave no shared
		/// mutable state.
		/// </summary>
		object ICloneable.Clone()
		{
			return new TimeConfig()
			       {
			       	dateFormat   = dateFormat,
			       	datetime     = datetime,
			       	syncSource   = syncSource,
			       	tempServer   = tempServer,
			       	timeServer   = timeServer,
			       	timeZone     = timeZone,
			       	updateInterval = updateInterval,
			       	useDHCP      = useDHCP
			       };
		}
	}
}
