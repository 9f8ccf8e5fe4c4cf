/*
 * Receives this series' video over RTSP through the shared RTSP source, passing null as its last
 * argument and sending RTCP reports every Constants.rtcpSendInterval.
 */
using System.Net.Sockets;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.BSSeries
{
	/// <summary>
	/// Работа с устройством, использующим сетевой протокол RTSP.
	/// </summary>
	public class RTSPSource : Peldatro.WebSourceView.RTSPSource
	{
		#region RTSPSource Constractors

		public RTSPSource(string endAddress, ConString connectingParams, Peldatro.CameraStream.StreamInfo streamInfo)
			: base(endAddress, connectingParams, streamInfo, null)
		{
			RTCPSendEnabled = true;
			RTCPSendInterval = Constants.rtcpSendInterval;
		}

		#endregion
	}
}
