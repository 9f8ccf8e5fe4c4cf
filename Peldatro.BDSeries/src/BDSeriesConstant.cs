namespace Peldatro.BDSeries
{
	/// <summary>Defines constants to use with BD series cameras.</summary>
	public abstract class BDSeriesConstant
	{
		public const int motionDetectorSignalPort = 5656;

		public const int talkPort = 7878;

		/// <summary>
		/// The constant reports about unsupported resource.
		/// </summary>
		public const string Unsupported = "unsupported";

		/// <summary>Maximum waiting time in msec of data receiving.</summary>
		public static uint receiveTimeOut = 20000;

		/// <summary>Interval in msec to send the next RTCP-packet.</summary>
		public static int rtcpSendInterval = 5000;

		/// <summary>Address the search request is broadcast to.</summary>
		public static string broadCastAddress = "255.255.255.255";

		/// <summary>UDP port the cameras listen on for the search request.</summary>
		public static int sendPort = 5858;

		/// <summary>UDP port the search replies are received on.</summary>
		public static int receivePort = 5859;

		/// <summary>Group of the washer settings (param.cgi keys are lower-cased).</summary>
		public const string WasherRoot = "root.washer";

		public const string SettingWasherEnabled = "enabled";

		public const string SettingWasherOnDelay = "washerondelay";

		public const string SettingWiperOnDelay = "wiperondelay";

		public const string SettingWashingDuration = "washingduration";

		protected BDSeriesConstant()
		{
		}
	}
}
