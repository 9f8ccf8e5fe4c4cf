namespace Peldatro.RTSP {
	using Microsoft.ApplicationBlocks.ExceptionManagement;
	using System.Net.Sockets;
	using System.Collections.Generic;
	using Peldatro.TCPUDPNet;
	using log4net;

	/// <summary>
	/// Объявление делегата нового RTP пакета
	/// </summary>
	/// <param name="packet">Новый RTP пакет</param>
	public delegate bool NewRTPPacketHandler(RTPPacket packet);

	/// <summary>
	/// Объявление делегата нового RTCP пакета
	/// </summary>
	/// <param name="packet">Новый RTCP пакет</param>
	public delegate bool NewRTCPPacketHandler(RTCPCompoundPacket packet);

	//Передача данных
	internal class ReceiveState {
		/// <summary>
		/// Raw datagram buffer for one pending socket read.
		/// </summary>
		public byte[] buffer;
		/// <summary>
		/// Called with the received bytes when the read completes.
		/// </summary>
		public RawDataReceiveDelegate callback;
		public Socket socket;
	}

	/// <summary>
	/// Формирование RTCP пакетов
	/// </summary>
	/// <param name="receiver"></param>
	/// <returns>RTCP пакеты</returns>
	public delegate List<RTCPCompoundPacket> RTCPPacketsFormer(RtpReceiver receiver);
}
