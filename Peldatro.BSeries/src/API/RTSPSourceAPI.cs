/*
 * Wraps RTSPSource for B-series streams, passing null as the base's fourth argument and turning on
 * periodic RTCP sending every 5000.
 */
using Peldatro.CameraStream;
using VideoSource;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.API
{
	/// <summary>
	/// Источник RTSP
	/// </summary>
	public class RTSPSourceAPI : RTSPSource
	{
		public RTSPSourceAPI(string endAddress, ConString connectingParams, StreamInfo streamInfo):base(endAddress, connectingParams, streamInfo, null)
		{
			RTCPSendEnabled = true;
			RTCPSendInterval = 5000;
		}
	}
}
