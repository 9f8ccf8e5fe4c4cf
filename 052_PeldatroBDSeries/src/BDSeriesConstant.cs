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

		protected BDSeriesConstant()
		{
		}
	}
}
