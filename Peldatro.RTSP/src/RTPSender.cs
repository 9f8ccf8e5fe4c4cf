/*
 * Sends each content buffer as one RTP packet over a UDP socket, numbering packets consecutively
 * and using the running payload byte total as the timestamp. The base gets no RTCP endpoints, so
 * it opens only the RTP socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Peldatro.RTSP
{
	public class RTPSender : RtpUdpParticipant
	{
		private int payloadType;
		private uint lastSequenceNumber;
		private uint totalByteCount;
		private byte[] buffer = new byte[1024];
		/// <summary>
		/// Starts signalled so the first send proceeds, and it serializes use of the shared packet,
		/// buffer and counters.
		/// </summary>
		AutoResetEvent channelBusy = new AutoResetEvent(true);
		RTPPacket packet = new RTPPacket();
		UInt32 buffLength;



		public RTPSender(IPEndPoint rtpClientEndpoint, IPEndPoint rtpServerEndpoint, int payloadType)
			: base(rtpClientEndpoint, rtpServerEndpoint, null, null, 0)
		{
			this.payloadType = payloadType;
		}

		
		public void SendData(byte[] content)
		{
			if (rtp_socket != null && rtpServer != null)
			{
				channelBusy.WaitOne();
				try
				{
					packet.Data = content;
					packet.SequenceNumber = lastSequenceNumber++;
					packet.PayloadType = payloadType;
					totalByteCount += (uint)content.Length;
					// The timestamp is the cumulative byte count including this packet; for
					// example, payloads of 100 and 250 bytes get timestamps 100 and 350.
					packet.Timestamp = totalByteCount;
					buffLength = 0;
					packet.ToByteArray(ref buffer, ref buffLength);
					try
					{
						rtp_socket.SendTo(buffer, (int) buffLength, SocketFlags.None, rtpServer);
					}
					catch (Exception ex)
					{
						throw new RTPPacketSendException(rtpServer, ex);
					}
				}
				finally
				{
					// Released even when serialization or sending throws, so a failure does not
					// block later calls.
					channelBusy.Set();
				}
			}
		}
	}
}
