/*
 * Receives RTP and RTCP traffic for one session and hands parsed packets to event subscribers.
 * RtpReceiver owns a participant: TCP-based when built from an RTSP socket, UDP-based when built
 * from endpoints. Start passes the participant receive delegates only for packet kinds that
 * already have subscribers, so handlers must be added before Start. The RTP delegate records each
 * sender's SSRC, logs gaps in its sequence numbers and raises the event. RtpUdpParticipant binds
 * and connects one UDP socket per channel and keeps one asynchronous receive posted per socket,
 * re-arming it after each completion; RTCP sends and RTCP re-arming take turns on the base's
 * rtcpChannelBusy event.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;



using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Net;
using VideoSource;

namespace Peldatro.RTSP
{
	public class RtpReceiver:IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region fields
		protected IPEndPoint rtpServer;
		protected IPEndPoint rtcpServer;
		protected RtpParticipant rtpParticipant;

		protected RawDataReceiveDelegate rawRTPDataReceiver;
		protected RawDataReceiveDelegate rawRTCPDataReceiver;

		private NewRTPPacketHandler newRTPPacketHandlers;
		private NewRTCPPacketHandler newRTCPPacketHandlers;
		private RTCPPacketsFormer rtcpPacketsFormers;
		#endregion fields


		#region properties
		/// <summary>
		/// Returns 0 after Dispose has released the participant.
		/// </summary>
		public virtual UInt32 SSRC
		{
			get
			{
				if (rtpParticipant == null)
					return 0;
				return rtpParticipant.SSRC;
			}
		}

		/// <summary>
		/// SSRCs of incoming RTP in first-seen order; the list itself is the lock used when it
		/// grows.
		/// </summary>
		protected List<uint> senderSsrcs = new List<uint>();
		public List<uint> SenderSSRCs
		{
			get { return senderSsrcs; }
		}
		
		/// <summary>
		/// Last accepted sequence number per SSRC, where 0 means none seen yet, so a sender whose
		/// last number was 0 is treated as fresh.
		/// </summary>
		protected Dictionary<uint, uint> lastSequenceNumbers = new Dictionary<uint, uint>();
		#endregion properties


		#region constructors
		/// <summary>
		/// Both server endpoints are the RTSP connection's remote end, and the participant is built
		/// on that same socket.
		/// </summary>
		public RtpReceiver(Socket rtspTcp, int rtcpSendInterval)
		{
			rtpServer = (IPEndPoint)rtspTcp.RemoteEndPoint;
			rtcpServer = (IPEndPoint)rtspTcp.RemoteEndPoint;

			rtpParticipant = new RtpTcpParticipant(rtspTcp, rtcpSendInterval);
		}

		public RtpReceiver(IPEndPoint rtpClientEndpoint, IPEndPoint rtpServerEndpoint, IPEndPoint rtcpClientEndpoint, IPEndPoint rtcpServerEndpoint, int rtcpSendInterval)
		{
			rtpServer = rtpServerEndpoint;
			rtcpServer = rtcpServerEndpoint;
			rtpParticipant = new RtpUdpParticipant( rtpClientEndpoint, rtpServerEndpoint, rtcpClientEndpoint, rtcpServerEndpoint, rtcpSendInterval);
		}
		#endregion constructors


		#region public voids
		public void Start()
		{
			// The participant's RTCP timer is routed to RTPReceiver_RTCPTimerHandlers, which asks
			// RTCPPacketsFormers for the packets to return.
			rtpParticipant.RTCPTimerHandlers += new RTCPTimerHandler(RTPReceiver_RTCPTimerHandlers);

			// A delegate is created only if its event has a subscriber at this moment; otherwise
			// null is passed, and handlers added after Start are not wired in by this method.
			if (newRTPPacketHandlers != null)
				rawRTPDataReceiver = new RawDataReceiveDelegate(RTPParticipantReceivedData);
			if (newRTCPPacketHandlers != null)
				rawRTCPDataReceiver = new RawDataReceiveDelegate(RTCPParticipantReceivedData);

			rtpParticipant.StartReceive(rawRTPDataReceiver, rawRTCPDataReceiver);
		}
		#endregion public voids


		#region events
		public event NewRTPPacketHandler NewRTPPacketHandlers
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				// Removing before adding keeps a handler from being registered twice; Synchronized
				// makes the accessors lock the instance.
				newRTPPacketHandlers -= value;
				newRTPPacketHandlers += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				newRTPPacketHandlers -= value;
			}
		}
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
		#endregion events


		#region eventProcessers
		private UInt32 RTCPParticipantReceivedData(byte[] rawBuffer, int start, int length)
		{
			if (newRTCPPacketHandlers != null)
			{
				RTCPCompoundPacket packet = new RTCPCompoundPacket();
				UInt32 index = (uint)start;
				// Parsing sits outside the try, so a malformed packet's exception propagates to
				// whoever invoked this delegate, while subscriber failures are wrapped with the
				// RTCP endpoint.
				packet.ParseData(rawBuffer, ref index, length);
				try
				{
					newRTCPPacketHandlers(packet);
				}
				catch (System.Threading.ThreadAbortException)
				{ }
				catch (Exception ex)
				{
					throw new NewRTCPPacketSubscriberProcessException(rtcpServer, ex);
				}
			}
			// Always 0, unlike the RTP handler, which returns the sender's SSRC.
			return 0;
		}

		private UInt32 RTPParticipantReceivedData(byte[] rawBuffer, int start, int length)
		{
			UInt32 retVal;
			try
			{
				RTPPacket packet = new RTPPacket(rawBuffer, start, length);

				if (log.IsDebugEnabled)
				{
					log.Debug(LogMessages.Log_NewRtpPacket +
						" SSRC " + packet.SSRC.ToString() +
						", sequencenumber " + packet.SequenceNumber.ToString() +
						", timestamp " + packet.Timestamp.ToString() +
						", datasize " + packet.DataSize.ToString() +
						(packet.Marker ? " marker" : ""));
				}

				// A new SSRC starts with a last sequence number of 0, which the checks below read
				// as none seen yet.
				lock (senderSsrcs)
				{
					if (!senderSsrcs.Contains(packet.SSRC))
					{
						senderSsrcs.Add(packet.SSRC);
						lastSequenceNumbers.Add(packet.SSRC, 0);
					}
				}
				
				// обнаруживаем потерянные  пакеты
				uint delta = ((uint)packet.SequenceNumber - lastSequenceNumbers[packet.SSRC]) & 0xFFFF;
				// delta is the 16-bit forward distance from the last accepted number; for example,
				// last 65534 and new 1 give 3. A delta of 0 or from 0x8000 up counts as a
				// duplicate or late packet and is neither logged nor accepted.
				if (lastSequenceNumbers[packet.SSRC] > 0 &&
					delta > 0 && delta < 0x8000)
				{
					if (delta > 1)
					{
						string lostPackets;
						// A delta of 2 means one packet is missing; larger gaps are logged as a
						// range, so last 65534 and new 1 log "65535-0".
						if (delta == 2)
						{
							lostPackets = (((int)lastSequenceNumbers[packet.SSRC] + 1) & 0xFFFF).ToString();
						}
						else
						{
							lostPackets = (((int)lastSequenceNumbers[packet.SSRC] + 1) & 0xFFFF).ToString() +
								"-" + (((int)packet.SequenceNumber - 1) & 0xFFFF).ToString();
						}
						log.WarnFormat(LogMessages.Log_SequenceNumberMissing, rtpServer, lostPackets);
					}
				}
				// Only forward steps or a sender's first packet move the marker, so a reordered
				// older packet does not make the next one look like a gap.
				if (lastSequenceNumbers[packet.SSRC] == 0 || (delta > 0 && delta < 0x8000))
				{
					lastSequenceNumbers[packet.SSRC] = packet.SequenceNumber;
				}

				// The local copy stops the delegate from turning null between the check and the
				// call if the last handler is removed.
				NewRTPPacketHandler handler = newRTPPacketHandlers;
				if (handler != null)
				{
					try
					{
						handler(packet);
					}
					catch (System.Threading.ThreadAbortException)
					{
						throw;
					}
					catch (Exception ex)
					{
						// A subscriber failure is published rather than thrown, and the packet's
						// SSRC is still returned.
						ExceptionManager.Publish(new NewRTPPacketSubscriberProcessingException(rtpServer, ex));
					}
				}
				retVal = packet.SSRC;
			}
			catch (System.Threading.ThreadAbortException)
			{
				retVal = 0;
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(new NewRTPPacketProcessException(rtpServer, ex));
				retVal = 0;
			}
			return retVal;
		}

		private List<RTCPCompoundPacket> RTPReceiver_RTCPTimerHandlers(RtpParticipant participant)
		{
			// With several formers attached, a multicast delegate returns only the last one's
			// list.
			RTCPPacketsFormer tmp = rtcpPacketsFormers;
			if (tmp != null)
				return tmp(this);
			return null;
		}
		#endregion eventProcessers

		public void Dispose()
		{
			if (rtpParticipant != null)
			{
				try
				{
					try
					{
						// A new delegate over the same method and target compares equal, so this
						// removes the one added in Start.
						rtpParticipant.RTCPTimerHandlers -= new RTCPTimerHandler(RTPReceiver_RTCPTimerHandlers);
						rtpParticipant.Dispose();
					}
					catch
					{ }
				}
				finally
				{
					// Cleared even if disposal throws, so SSRC then reads 0 and a second Dispose
					// skips the participant.
					rtpParticipant = null;
				}
			}
			rawRTPDataReceiver = null;
			rawRTCPDataReceiver = null;
		}
	}


	public class RtpUdpParticipant : RtpParticipant
	{
		#region fields
		protected IPEndPoint rtpClient;
		protected IPEndPoint rtcpClient;

		protected AsyncCallback rtpReceiveCallback;
		protected AsyncCallback rtcpReceiveCallback;

		protected bool isRTCPUsed;
		protected Socket rtcp_socket;
		protected Socket rtp_socket;

		protected AsyncCallback rtcpSendCallback;
		/// <summary>
		/// Fixed four-byte datagram sent on each channel before the first receive when acting as
		/// client.
		/// </summary>
		protected static byte[] dummyBuffer = new byte[] { 0xCE, 0xFA, 0xED, 0xFE };
		#endregion fields

		private ReceiveState rtpReceiveState;
		private ReceiveState rtcpReceiveState;


		#region properties
		public bool IsRTCPActive { get { return isRTCPUsed; } }
		public EndPoint LocalRTCPEndpoint
		{
			get
			{
				if (isRTCPUsed)
					return rtcp_socket.LocalEndPoint;
				return null;
			}
		}
		public EndPoint LocalRTPEndpoint {get{return rtp_socket.LocalEndPoint;}}
		public EndPoint RemoteRTCPEndpoint
		{
			get
			{
				if (IsRTCPActive)
					return rtcp_socket.RemoteEndPoint;
				return null;
			}
		}
		public EndPoint RemoteRTPEndpoint { get { return rtp_socket.RemoteEndPoint; } }
		#endregion properties


		/// <summary>
		/// Each posted receive reads into a buffer of this many bytes.
		/// </summary>
		protected int receiveBufferSize = 8192;

		#region constructors
		public RtpUdpParticipant(IPEndPoint rtpClientEndpoint, IPEndPoint rtpServerEndpoint, IPEndPoint rtcpClientEndpoint, IPEndPoint rtcpServerEndpoint, int rtcpSendInterval)
			: base(rtpServerEndpoint, rtcpServerEndpoint, rtcpSendInterval)
		{
			// RTCP is enabled only by a local RTCP endpoint; a missing server endpoint alone does
			// not disable it.
			isRTCPUsed = (rtcpClientEndpoint != null);

			rtpServer = rtpServerEndpoint == null ? new IPEndPoint(IPAddress.Any, 0) : rtpServerEndpoint;
			// A null local endpoint binds to any address on a port chosen by the system.
			rtpClient = rtpClientEndpoint == null ? new IPEndPoint(IPAddress.Any, 0) : rtpClientEndpoint;

			rtcpServer = rtcpServerEndpoint == null ? new IPEndPoint(IPAddress.Any, 0) : rtcpServerEndpoint;
			rtcpClient = rtcpClientEndpoint == null ? new IPEndPoint(IPAddress.Any, 0) : rtcpClientEndpoint;
			Init(); 
		}
		#endregion constructors

		protected virtual void Init()
		{
			try
			{
			rtp_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// Only the RTP socket gets 524288-byte buffers; the RTCP socket keeps the system
			// defaults.
			rtp_socket.ReceiveBufferSize = 524288;
			rtp_socket.SendBufferSize = 524288;

			rtp_socket.Bind(rtpClient);
			// Connecting fixes the default peer, so Send and BeginReceive need no address.
			rtp_socket.Connect(rtpServer);


			if (isRTCPUsed)
			{
				rtcp_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				rtcp_socket.Bind(rtcpClient);
				rtcp_socket.Connect(rtcpServer); 
			}
			}
			catch
			{
				// On failure, whatever was opened is closed and both fields are cleared before the
				// exception is rethrown from the constructor.
				if (rtp_socket != null)
					rtp_socket.Close();
				if (rtcp_socket != null)
					rtcp_socket.Close();
				rtp_socket = null;
				rtcp_socket = null;
				throw;
			}

		}


		#region public voids
		public override void StartReceive(RawDataReceiveDelegate extRTPReceiveCallback, RawDataReceiveDelegate extRTCPReceiveCallback, bool isClient = true)
		{
			// Repeated calls while receiveEnabled is set return without effect.
			if (!receiveEnabled)
			{
				try
				{
					base.StartReceive(extRTPReceiveCallback, extRTCPReceiveCallback);

					if (extRTPReceiveCallback != null)
					{
						if (isClient)
						{
							// As client, a datagram goes out from the bound port toward the server
							// before the first receive is posted.
							rtp_socket.Send(RtpUdpParticipant.dummyBuffer);
						}

						rtpReceiveCallback = new AsyncCallback(RTPReceiveCallback);
						rtpReceiveState = new ReceiveState();
						rtpReceiveState.buffer = new byte[receiveBufferSize];
						rtpReceiveState.socket = rtp_socket;
						rtpReceiveState.callback = extRTPReceiveCallback;
						rtp_socket.BeginReceive(rtpReceiveState.buffer, 0, rtpReceiveState.buffer.Length, SocketFlags.None, rtpReceiveCallback, rtpReceiveState);
					}

					if (isRTCPUsed)
					{
						try
						{
							if (extRTCPReceiveCallback != null)
							{
								if (isClient)
								{
									rtcp_socket.Send(dummyBuffer);
								}

								rtcpReceiveCallback = new AsyncCallback(RTCPReceiveCallback);
								rtcpReceiveState = new ReceiveState();
								rtcpReceiveState.buffer = new byte[receiveBufferSize];
								rtcpReceiveState.socket = rtcp_socket;
								rtcpReceiveState.callback = extRTCPReceiveCallback;
								rtcpReceiveState.socket.BeginReceive(rtcpReceiveState.buffer, 0, rtcpReceiveState.buffer.Length, SocketFlags.None, rtcpReceiveCallback, rtcpReceiveState);
							}
						}
						catch (Exception ex) 
						{
							// This wrapper is itself caught by the outer handler and wrapped again
							// as an RTP receive exception.
							throw new BeginReceiveRTCPPacketException(rtcpServer.Address, ex);
						}
					}
				}
				catch (Exception ex)
				{
					throw new BeginReceiveRTPPacketException(rtpServer.Address, ex);
				}
			}
		}
		#endregion public voids

		private void RTPReceiveCallback(IAsyncResult result)
		{
			// Once receiveEnabled is false, the callback neither handles nor re-arms, which ends
			// the receive loop.
			if (receiveEnabled)
			{
				ReceiveState rtp_state = null;
				int receivedDataLength = 0;
				try
				{
					rtp_state = (ReceiveState)result.AsyncState;
					if (rtp_state != null)
					{
						receivedDataLength = rtp_state.socket.EndReceive(result);
						if (receivedDataLength > 0)
						{
							if (rtp_state.callback != null)
							{
								try
								{
									// The same buffer is posted again once this returns, so its
									// bytes must be consumed or copied before returning.
									rtp_state.callback(rtp_state.buffer, 0, receivedDataLength);
								}
								catch (System.Threading.ThreadAbortException)
								{ }
								catch (Exception ex)
								{
									ExceptionManager.Publish(new NewRTPPacketProcessException(rtpServer, ex));
								}
							}
						}
					}
				}
				catch (System.Threading.ThreadAbortException)
				{}
				catch (Exception ex)
				{
					ExceptionManager.Publish(new NewRTPPacketProcessException(rtpServer, ex));
				}

				try
				{
					// Reception is re-armed after every datagram, empty or not, and after a receive
					// error (which can mark the socket as no longer connected) while enabled.
					if (receiveEnabled && rtp_state != null && (rtp_state.socket.Connected || rtp_state.socket.IsBound))
						// Иногда возникает разрыв соединения.
						// Исключение Socket has not been connected
						rtp_state.socket.BeginReceive(rtp_state.buffer, 0, rtp_state.buffer.Length, SocketFlags.None, rtpReceiveCallback, rtp_state);
				}
				catch (System.Threading.ThreadAbortException){ }
				catch (Exception ex)
				{
					ExceptionManager.Publish(new BeginReceiveRTPPacketException(rtpServer.Address, ex));
				}
			}
		}

		

		private void RTCPReceiveCallback(IAsyncResult result)
		{
			// Setting here and waiting before the re-arm brackets the next BeginReceive with the
			// event that SendRtcpPacket waits on before each send.
			rtcpChannelBusy.Set();
			if (receiveEnabled)
			{
				int receivedDataLength = 0;
				ReceiveState rtcp_state = (ReceiveState)result.AsyncState;
				if (rtcp_state != null && rtcp_state.socket != null)
				{
					try
					{
						receivedDataLength = rtcp_state.socket.EndReceive(result);
						if (receivedDataLength > 0)
						{
							if (rtcp_state.callback != null)
							{
								try
								{
									rtcp_state.callback(rtcp_state.buffer, 0, receivedDataLength);
								}
								catch (System.Threading.ThreadAbortException)
								{ }
								catch (Exception ex)
								{
									ExceptionManager.Publish(new NewRTCPPacketProcessException(rtcpServer, ex));
								}
							}
						}
					}
					catch (System.Threading.ThreadAbortException)
					{ }
					catch (SocketException)
					{
						// исключение может появиться, когда осуществляется разрыв соединения и код пытается прочитать поток
					}
					catch (Exception ex)
					{
						ExceptionManager.Publish(new EndReceiveRTCPPacketException(rtcpServer, ex));
					}
				}

				// The RTCP channel is re-armed after a socket error or an empty read too.
				if (rtcp_state != null)
				{
					rtcpChannelBusy.WaitOne();
					if (receiveEnabled && rtcp_state.socket != null)
					{
						try
						{
							rtcp_state.socket.BeginReceive(rtcp_state.buffer, 0, rtcp_state.buffer.Length, SocketFlags.None, rtcpReceiveCallback, rtcp_state);
						}
						catch (System.Threading.ThreadAbortException)
						{ }
						catch (Exception ex)
						{
							ExceptionManager.Publish(new BeginReceiveRTCPPacketException(rtcpServer.Address, ex));
						}
					}
				}
			}
		}



		protected override void SendRtcpPacket(byte[] buffer, UInt32 senderSSRC)
		{
			if ((!IsDisposed) && rtcp_socket != null)
			{
				// Waits for the previous send or re-arm to finish. The disposal state is checked
				// again under the dispose lock because the wait may outlast a concurrent Dispose.
				rtcpChannelBusy.WaitOne();
				lock (base.DisposeLockObject)
				{
					if ((!IsDisposed) && rtcp_socket != null)
					{
						if (rtcpSendCallback == null)
						{
							rtcpSendCallback = new AsyncCallback(RTCPSendCallback);
						}

						// The callback is created once and reused; no state object is needed
						// because the callback only signals the event.
						rtcp_socket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, rtcpSendCallback, null);
					}
				}
			}
		}

		/// <summary>
		/// Completes the send handshake by releasing rtcpChannelBusy for the next sender or re-arm.
		/// </summary>
		private void RTCPSendCallback(IAsyncResult result)
		{
			rtcpChannelBusy.Set();
		}

		public override void Dispose()
		{
			if (IsDisposed)
				return;
			base.Dispose();

			if (rtp_socket != null)
			{
				try
				{
					try
					{
						// Shutdown errors are swallowed, so the field is still cleared and the
						// RTCP socket is still closed.
						rtp_socket.Shutdown(SocketShutdown.Both);
						rtp_socket.Dispose();
					}
					catch
					{ }
				}
				finally
				{
					rtp_socket = null;
				}
			}
			if (rtcp_socket != null)
			{
				try
				{
					try
					{
						rtcp_socket.Shutdown(SocketShutdown.Both);
						rtcp_socket.Dispose();
					}
					catch
					{ }
				}
				finally
				{
					rtcp_socket = null;
				}
			}

			// Set after the sockets close, so a thread waiting in SendRtcpPacket or the RTCP
			// re-arm is released; SendRtcpPacket then finds rtcp_socket null and skips sending.
			rtcpChannelBusy.Set();

			rtpReceiveState = null;
			rtcpReceiveState = null;
			rtpReceiveCallback = null;
			rtcpReceiveCallback = null;
			rtcpSendCallback = null;
		}
	}
}
