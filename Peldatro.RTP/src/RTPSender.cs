/*
 * Sends byte payloads as RTP packets over the UDP socket of an RtpUdpParticipant. Each send stamps
 * a single reused RTPPacket with the next sequence number, the payload type, the marker, the SSRC
 * and a timestamp, serializes it into a shared buffer and sends it to the remote RTP endpoint. An
 * AutoResetEvent that starts signaled lets only one thread at a time use the shared packet, buffer
 * and counters. A send is skipped without notice when the socket or the remote endpoint is null,
 * and socket failures are wrapped in RTPPacketSendException.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
namespace Peldatro.RTP
{
	
	public class RTPSender : IDisposable
	{
        public uint SSRC { get; set; }
        int payloadType;

		public RtpUdpParticipant RtpParticipant { get; private set; }
		private uint lastSequenceNumber;
		private uint totalByteCount;
		/// <summary>
		/// Starts signaled so that the first caller passes. WaitOne and Set in a finally block make
		/// sends mutually exclusive.
		/// </summary>
		private AutoResetEvent channelBusy = new AutoResetEvent(true);
		private RTPPacket packet = new RTPPacket();
		private byte[] buffer = new byte[1024];
		private uint buffLength;

		public RTPSender(IPEndPoint rtpClientEndpoint, IPEndPoint rtpServerEndpoint, int payloadType)
		{
			RtpParticipant = new RtpUdpParticipant(rtpClientEndpoint, rtpServerEndpoint, null, null);
			this.payloadType = payloadType;
		}

        /// <summary>
        /// Only a UDP participant is accepted, and any other kind throws ArgumentException.
        /// </summary>
        public RTPSender(RtpParticipant rtpParticipant, int payloadType)
		{
			if (!(rtpParticipant is RtpUdpParticipant))
				throw new ArgumentException("rtpParticipant");
			RtpParticipant = rtpParticipant as RtpUdpParticipant;
			this.payloadType = payloadType;
		}

		/// <summary>
		/// Differs from SendData only in taking the payload type and marker from the caller. Both
		/// methods share the same sequence and timestamp counters.
		/// </summary>
		public void SendRTPEvent(byte[] content, int PayloadType, bool marker = false)
		{
			if (RtpParticipant.RtpSocket != null && RtpParticipant.RemoteRtpEndPoint != null)
			{
				channelBusy.WaitOne();
				try
				{
					packet.Data = content;
					// Sequence numbers start at 0 and increase by one for each packet sent by
					// either method.
					packet.SequenceNumber = lastSequenceNumber++;
					packet.PayloadType = PayloadType;
					packet.Marker = marker;
					totalByteCount += (uint)content.Length;
					// The timestamp is the running total of payload bytes sent. For example, two
					// 160-byte sends get timestamps 160 and 320.
					packet.Timestamp = totalByteCount;
					packet.SSRC = SSRC;
					buffLength = 0;
					packet.ToByteArray(ref buffer, ref buffLength);
					try
					{
						RtpParticipant.RtpSocket.SendTo(buffer, (int)buffLength, SocketFlags.None, RtpParticipant.RemoteRtpEndPoint);
					}
					catch (Exception e)
					{
						throw new RTPPacketSendException(RtpParticipant.RemoteRtpEndPoint, e);
					}
				}
				finally
				{
					channelBusy.Set();
				}
			}
		}

        public void SendData(byte[] content)
		{
			if (RtpParticipant.RtpSocket != null && RtpParticipant.RemoteRtpEndPoint != null)
			{
				channelBusy.WaitOne();
				try
				{
					packet.Data = content;
					packet.SequenceNumber = lastSequenceNumber++;
					// Uses the payload type given to the constructor and always clears the marker.
					packet.PayloadType = payloadType;
					packet.Marker = false;
					totalByteCount += (uint)content.Length;
					packet.Timestamp = totalByteCount;
					packet.SSRC = SSRC;
					buffLength = 0;
					packet.ToByteArray(ref buffer, ref buffLength);
					try
					{
						RtpParticipant.RtpSocket.SendTo(buffer, (int)buffLength, SocketFlags.None, RtpParticipant.RemoteRtpEndPoint);
					}
					catch (Exception e)
					{
						throw new RTPPacketSendException(RtpParticipant.RemoteRtpEndPoint, e);
					}
				}
				finally
				{
					channelBusy.Set();
				}
			}
		}

		public void Dispose()
		{
			// Disposes the participant and, with it, the socket that both send methods use.
			RtpParticipant.Dispose();
		}
	}
}
