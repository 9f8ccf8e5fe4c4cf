namespace Peldatro.RTP
{
	/// <summary>
	/// The suppported RTCP packet types
	/// </summary>
	public enum RTCPType
	{
		SR = 200,
		RR = 201,
		SDES = 202,
		BYE = 203,
		APP = 204,
		RTPFB = 205,
		PSFB = 206
	}
}
