/*
 * Turns raw RTP and RTCP data delivered by an RtpParticipant into parsed packets and passes them
 * to subscribers. The participant is either built here for an interleaved RTSP TCP socket or for
 * UDP endpoints, or it is supplied by the caller. Start hooks the participant's RTCP timer and
 * hands it the two private data callbacks, but only for streams that already have handlers. The
 * RTP path first raises the raw event, then parses the packet, records sender SSRCs, tracks
 * sequence numbers per SSRC to log gaps, duplicates and reordering, raises the parsed event and
 * returns the SSRC to the participant. Subscriber exceptions are published through
 * ExceptionManager instead of reaching the participant's receive loop.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.RTP
{
	public class RtpReceiver : CheckDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection
																	 .MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// The remote RTP and RTCP endpoints; in this class they only tag published exceptions and
		/// warning messages.
		/// </summary>
		protected IPEndPoint rtpServer;
		protected IPEndPoint rtcpServer;
		RtpParticipant rtpParticipant;
		protected RtpParticipant RtpParticipant
		{
			get { return rtpParticipant; }
			set { rtpParticipant = value; }
		}

		/// <summary>
		/// Falls back to 0 when there is no participant, for example after Dispose has cleared it.
		/// </summary>
		public virtual uint SSRC
		{
			get { return rtpParticipant?.SSRC ?? 0u; }
		}

		/// <summary>
		/// Every distinct SSRC seen in an RTP packet, in first-seen order; it is filled under a
		/// lock on the list itself, and SenderSSRCs hands out the same instance, so readers should
		/// take that lock while iterating.
		/// </summary>
		protected readonly List<uint> senderSsrcs = new List<uint>();
		public List<uint> SenderSSRCs
		{
			get { return senderSsrcs; }
		}
		/// <summary>
		/// Last accepted sequence number per SSRC; the RTP callback uses it to detect gaps and
		/// reordering.
		/// </summary>
		readonly Dictionary<uint, ushort> lastSequenceNumbers = new Dictionary<uint, ushort>();

		/// <summary>
		/// RTP and RTCP share the RTSP connection here, so both endpoints are the socket's remote
		/// endpoint.
		/// </summary>
		public RtpReceiver(Socket rtspTcp, int rtcpSendInterval)
		{
			rtpServer = (IPEndPoint)rtspTcp.RemoteEndPoint;
			rtcpServer = (IPEndPoint)rtspTcp.RemoteEndPoint;
			rtpParticipant = new RtpTcpParticipant(rtspTcp, rtcpSendInterval);
		}

		public RtpReceiver(IPEndPoint rtpClientEndpoint, IPEndPoint rtpServerEndpoint,
						   IPEndPoint rtcpClientEndpoint, IPEndPoint rtcpServerEndpoint, int rtcpSendInterval)
		{
			rtpServer = rtpServerEndpoint;
			rtcpServer = rtcpServerEndpoint;
			rtpParticipant = new RtpUdpParticipant(rtpClientEndpoint, rtpServerEndpoint,
											   rtcpClientEndpoint, rtcpServerEndpoint, rtcpSendInterval);
		}

		/// <summary>
		/// The receiver owns the supplied participant: Dispose unhooks it and disposes it.
		/// </summary>
		public RtpReceiver(IPEndPoint rtpServerEndpoint, IPEndPoint rtcpServerEndpoint, RtpParticipant participant)
		{
			rtpServer = rtpServerEndpoint;
			rtcpServer = rtcpServerEndpoint;
			rtpParticipant = participant;
		}

		/// <summary>
		/// Handlers must be attached before Start: the data callbacks are chosen only here, so a
		/// stream with no subscribers at this point gets a null callback and is never parsed.
		/// </summary>
		public void Start()
		{
			rtpParticipant.RTCPTimerHandlers += RTPReceiver_RTCPTimerHandlers;
			if(newRTPPacketHandlers != null || rawRtpPacketReceived != null)
				rawRTPDataReceiver = RTPParticipantReceivedData;
			if (newRTCPPacketHandlers != null || rawRtcpPacketReceived != null)
				rawRTCPDataReceiver = RTCPParticipantReceivedData;
			rtpParticipant.StartReceive(rawRTPDataReceiver, rawRTCPDataReceiver, true);
		}

		/// <summary>
		/// UDP participants send the bytes as they are; TCP participants frame them on interleaved
		/// channel 3 for audio or 1 otherwise, which are the channels the TCP worker treats as
		/// RTCP. Any other participant type sends nothing.
		/// </summary>
		public void SendRtcpPacket(byte[] buffer, int offset, int length, bool isAudio)
		{
			RtpUdpParticipant udpParticipant = rtpParticipant as RtpUdpParticipant;
			if (udpParticipant != null)
				 udpParticipant.SendRtcpPacket(buffer, offset, length);

			RtpTcpParticipant tcpParticipant = rtpParticipant as RtpTcpParticipant;
			if (tcpParticipant != null)
				tcpParticipant.SendRtcpPacket(buffer, offset, length, isAudio ? 3 : 1);
		}

		#region RTP

		protected RawDataReceiveDelegate rawRTPDataReceiver;

		private NewRTPPacketHandler newRTPPacketHandlers;
		public event NewRTPPacketHandler NewRTPPacketHandlers
		{
			// Removing before adding keeps at most one copy of a delegate, so a repeated
			// subscription does not cause double delivery; Synchronized locks on this instance.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				newRTPPacketHandlers -= value;
				newRTPPacketHandlers += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				newRTPPacketHandlers -= value;
			}
		}

		private EventHandler<RawDataReceivedEventArgs> rawRtpPacketReceived;

		public event EventHandler<RawDataReceivedEventArgs> RawRtpPacketReceived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				rawRtpPacketReceived -= value;
				rawRtpPacketReceived += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				rawRtpPacketReceived -= value;
			}
		}

		/// <summary>
		/// The returned SSRC lets the TCP participant map the SSRC to its interleaved channel; 0
		/// means the packet could not be parsed.
		/// </summary>
		uint RTPParticipantReceivedData(byte[] rawBuffer, int start, int length)
		{
			// Raw handlers run before parsing, so they also see data that RTPPacket rejects.
			var rawReceivers = rawRtpPacketReceived;
			if(rawReceivers != null)
			{
				try
				{
					rawReceivers(this, new RawDataReceivedEventArgs(rawBuffer, start, length));
				}
				catch (System.Threading.ThreadAbortException)
				{
				}
				catch (Exception e)
				{
					try
					{
						ExceptionManager.Publish(new NewRTPPacketSubscriberProcessingException(rtpServer, e));
					}
					catch
					{ }
				}
			}

			try
			{

				RTPPacket packet = new RTPPacket(rawBuffer, start, length);
				if (log.IsDebugEnabled)
				{
					try
					{
						log.Debug(LogMessages.Log_NewRtpPacket + " SSRC " + packet.SSRC +
											", sequencenumber " + packet.SequenceNumber +
											", timestamp " + packet.Timestamp +
											", datasize " + packet.DataSize +
											(packet.Marker ? " marker" : ""));
					}
					catch { }
				}

				lock (senderSsrcs)
				{
					if (!senderSsrcs.Contains(packet.SSRC))
						senderSsrcs.Add(packet.SSRC);
				}

				
				// Example: last number 10, new number 14 gives incr 4, a gap of three packets
				// 11-13; last 65535, new 1 gives incr 2 because the ushort subtraction wraps, so
				// only packet 0 is missing.
				if (lastSequenceNumbers.ContainsKey(packet.SSRC))
				{
					var lastNumber = lastSequenceNumbers[packet.SSRC];
					var number = (ushort)packet.SequenceNumber;
					var incr = (ushort)(number - lastNumber);
					if (incr != 1)
					{
						// An incr of 0 is a duplicate. An incr above 32767 means the number lies
						// behind the last one (last 10, new 8 gives 65534), so the packet is
						// reported as out of order. Any other value is a gap.
						if (incr == 0)
						{
							log.WarnFormat(LogMessages.Log_SequenceNumberDuplicated, rtpServer, number);
						}
						else if (incr > ushort.MaxValue / 2)
						{
							log.WarnFormat(LogMessages.Log_SequenceNumberInWrongOrder, rtpServer, number);
						}
						else
						{
							// Builds either a single number or a range: incr 2 yields "11", incr 4
							// yields "11-13".
							var lost = ((ushort)(lastNumber + 1)).ToString();
							if (incr > 2)
								lost += "-" + ((ushort)(number - 1)).ToString();

							RtpUdpParticipant udpParticipant = rtpParticipant as RtpUdpParticipant;
							if (udpParticipant != null)
							{
								// The extended warning also reports how full the UDP socket buffer
								// is in percent, for example 32768 bytes available of 65536 gives
								// 50; a buffer size of 0 falls back to the plain message to avoid
								// dividing by zero.
								var available = udpParticipant?.RtpSocket?.Available ?? 0;
								var receiveBufferSize = udpParticipant?.RtpSocket?.ReceiveBufferSize ?? 0;
								try
								{
									if (receiveBufferSize != 0)
										log.WarnFormat(LogMessages.Log_SequenceNumberMissingEx, rtpServer,
											packet.SSRC, lost, incr - 1, available * 100 / receiveBufferSize);
									else
										log.WarnFormat(LogMessages.Log_SequenceNumberMissing, rtpServer,
											packet.SSRC, lost);
								}
								catch { }
							}
							else
							{
								try
								{
									log.WarnFormat(LogMessages.Log_SequenceNumberMissing, rtpServer,
										packet.SSRC, lost);
								}
								catch { }
							}
							
						}
					}
				}
				// The stored number advances only for new or forward packets. A reordered packet
				// (incr above 32767) leaves the last number unchanged, so the next in-order packet
				// does not show a false gap.
				if (!lastSequenceNumbers.TryGetValue(packet.SSRC, out var previousNumber) ||
					(ushort)((ushort)packet.SequenceNumber - previousNumber) <= ushort.MaxValue / 2)
					lastSequenceNumbers[packet.SSRC] = (ushort)packet.SequenceNumber;

				var listeners = newRTPPacketHandlers;
				if (listeners != null)
				{
					try
					{
						listeners(packet);
					}
					catch (System.Threading.ThreadAbortException)
					{
						throw;
					}
					catch (Exception e)
					{
						try
						{
							ExceptionManager.Publish(new NewRTPPacketSubscriberProcessingException(rtpServer, e));
						}
						catch
						{ }
					}
				}

				// Returned only after a successful parse; the failure paths below fall through to
				// 0.
				return packet.SSRC;
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception e)
			{
				try
				{
					ExceptionManager.Publish(new NewRTPPacketProcessException(rtpServer, e));
				}
				catch
				{ }
			}
			return 0;
		}

		#endregion
		#region RTCP

		protected RawDataReceiveDelegate rawRTCPDataReceiver;

		NewRTCPPacketHandler newRTCPPacketHandlers;
		public event NewRTCPPacketHandler NewRTCPPacketHandlers
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				newRTCPPacketHandlers -= value;
				newRTCPPacketHandlers += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				newRTCPPacketHandlers -= value;
			}
		}

		private EventHandler<RawDataReceivedEventArgs> rawRtcpPacketReceived;

		public event EventHandler<RawDataReceivedEventArgs> RawRtcpPacketReceived
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				rawRtcpPacketReceived -= value;
				rawRtcpPacketReceived += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				rawRtcpPacketReceived -= value;
			}
		}

		/// <summary>
		/// Parses the data as one compound packet; it always returns 0, so RTCP data never updates
		/// the TCP participant's SSRC-to-channel map.
		/// </summary>
		uint RTCPParticipantReceivedData(byte[] rawBuffer, int start, int length)
		{
			var rawReceivers = rawRtcpPacketReceived;
			if (rawReceivers != null)
			{
				try
				{
					rawReceivers(this, new RawDataReceivedEventArgs(rawBuffer, start, length));
				}
				catch (System.Threading.ThreadAbortException) 
				{
				}
				catch (Exception e)
				{
					try
					{
						ExceptionManager.Publish(new NewRTCPPacketSubscriberProcessException(rtcpServer, e));
					}
					catch
					{ }
				}
			}

			// ParseData reads from offset onward within the given length.
			var packet = new RTCPCompoundPacket();
			uint offset = (uint)start;
			packet.ParseData(rawBuffer, ref offset, length);
			var listeners = newRTCPPacketHandlers;
			if (listeners != null)
			{
				try
				{
					listeners(packet);
				}
				catch (System.Threading.ThreadAbortException) 
				{ }
				catch (Exception e)
				{
					try
					{
						ExceptionManager.Publish(new NewRTCPPacketSubscriberProcessException(rtcpServer, e));
					}
					catch
					{ }
				}
			}
			return 0;
		}

		RTCPPacketsFormer rtcpPacketsFormers;
		public event RTCPPacketsFormer RTCPPacketsFormers
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				rtcpPacketsFormers -= value;
				rtcpPacketsFormers += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				rtcpPacketsFormers -= value;
			}
		}

		/// <summary>
		/// Called by the participant's RTCP timer. It returns null when nobody forms packets; with
		/// several formers, a multicast delegate yields only the last subscriber's list.
		/// </summary>
		private List<RTCPCompoundPacket> RTPReceiver_RTCPTimerHandlers(RtpParticipant participant)
		{
			var handlers = rtcpPacketsFormers;
			if (handlers == null)
				return null;
			return handlers(this);
		}

		#endregion

		/// <summary>
		/// The participant is unhooked before disposal, and the reference is cleared in finally
		/// even if Dispose throws, so SSRC then reads 0.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (rtpParticipant != null)
			{
				try
				{
					rtpParticipant.RTCPTimerHandlers -= RTPReceiver_RTCPTimerHandlers;
					rtpParticipant.Dispose();
				}
				catch
				{ }
				finally
				{
					rtpParticipant = null;
				}
			}
			rawRTPDataReceiver = null;
			rawRTCPDataReceiver = null;
        }
	}

	/// <summary>
	/// Holds a reference to the caller's array, not a copy. In the TCP path that array is the
	/// worker's read buffer, which is shifted and reused after the handler returns, so handlers
	/// that keep the data must copy it.
	/// </summary>
	public class RawDataReceivedEventArgs : EventArgs
	{
		public byte[] Buffer { get; private set; }
		public int Offset { get; private set; }
		public int Length { get; private set; }

		public RawDataReceivedEventArgs(byte[] buffer, int offset, int length)
		{
			Buffer = buffer ?? throw new ArgumentNullException("buffer");
			Offset = offset;
			Length = length;
		}
	}
}
