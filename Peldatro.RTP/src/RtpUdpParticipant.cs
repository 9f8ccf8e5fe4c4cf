/*
 * Carries an RTP participant over UDP. Init runs from the constructor. For a multicast address it
 * joins the group on each suitable interface; otherwise it binds and connects the RTP socket. When
 * a local RTCP end point is given, it also binds and connects an RTCP socket. StartReceive starts
 * one asynchronous receive loop per channel. Each callback passes the datagram to the external
 * delegate held in a ReceiveState and then re-arms with the same buffer. RTCP sends and RTCP
 * receive re-arming are coordinated through the inherited rtcpChannelBusy handle. Dispose closes
 * both sockets and drops the loop state.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Peldatro.Log4net.Extensions;
using Peldatro.Net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Extensions.Logging;
using VideoSource;

namespace  Peldatro.RTP
{
    public class RtpUdpParticipant : RtpParticipant
    {
        /// <summary>
        /// The local RTP address; whether it is multicast decides how Init sets up the socket. The
        /// constructor makes sure it is never null.
        /// </summary>
        protected readonly IPEndPoint localRtpEndPoint;
        /// <summary>
        /// Null means RTCP is off; IsRtcpActive and LocalRtcpEndPoint both read this field.
        /// </summary>
        protected readonly IPEndPoint localRtcpEndPoint;

        /// <summary>
        /// Cached so that each re-arm of a receive loop passes the same delegate instance; Dispose
        /// clears them.
        /// </summary>
        private AsyncCallback rtpReceiveCallback;
        private AsyncCallback rtcpReceiveCallback;

        /// <summary>
        /// Set once in Init from the local RTP address. StartReceive reads it to skip the RTP dummy
        /// send, and RTPReceiveCallback reads it to keep re-arming an unconnected socket.
        /// </summary>
        private bool isMulticast;

        /// <summary>
        /// Both sockets are null after a failed Init or after Dispose; the public setters only
        /// assign the field.
        /// </summary>
        protected Socket rtcp_socket;
        protected Socket rtp_socket;

        /// <summary>
        /// Получить или установить сокет RTCP
        /// </summary>
        public Socket RtcpSocket
        {
            get => rtcp_socket;
            set => rtcp_socket = value;
        }

        /// <summary>
        /// Получить или установить сокет RTP
        /// </summary>
        public Socket RtpSocket
        {
            get => rtp_socket;
            set => rtp_socket = value;
        }

        /// <summary>
        /// Получить значение, указывающее, активен ли протокол RTCP
        /// </summary>
        public bool IsRtcpActive => localRtcpEndPoint != null;

        /// <summary>
        /// Возвращает локальный конечный адрес протокола RTCP
        /// </summary>
        public EndPoint LocalRtcpEndPoint => IsRtcpActive ? localRtcpEndPoint : null;

        /// <summary>
        /// Возвращает локальный конечный адрес протокола RTP
        /// </summary>
        public EndPoint LocalRtpEndPoint => localRtpEndPoint;

        /// <summary>
        /// A null local RTP end point becomes any address with port 0, so the OS chooses the port;
        /// a null local RTCP end point leaves RTCP off. Init is a virtual call here, so an override
        /// runs before a derived constructor's body.
        /// </summary>
        public RtpUdpParticipant(IPEndPoint localRtpEndPoint, IPEndPoint remoteRtpEndPoint, IPEndPoint localRtcpEndPoint, IPEndPoint remoteRtcpEndPoint,
            int rtcpSendInterval = 0,
            ILogger logger = null) : base(remoteRtpEndPoint, remoteRtcpEndPoint, rtcpSendInterval, logger)
        {
            this.localRtpEndPoint = localRtpEndPoint ?? new IPEndPoint(IPAddress.Any, 0);
            this.localRtcpEndPoint = localRtcpEndPoint;
            Init();
        }


        /// <summary>
        /// If any step fails, both sockets are closed and set to null before the exception is
        /// rethrown, so a throwing constructor leaves no open socket behind.
        /// </summary>
        protected virtual void Init()
        {
            try
            {
            // RTP
            rtp_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp)
            {
                ReceiveBufferSize = 1024 * 512,
                SendBufferSize = 1024 * 512
            };
            
            isMulticast = localRtpEndPoint.Address.IsMulticast();
            if (isMulticast)
            {
                // ReuseAddress lets other sockets share the port. Binding to any address with the
                // group's port is what lets datagrams sent to the group reach this socket.
                rtp_socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                rtp_socket.Bind(new IPEndPoint(IPAddress.Any, localRtpEndPoint.Port));

                // Joins the group on each interface that is up and supports both IPv4 and
                // multicast, so the stream arrives whichever interface carries it.
                foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
                {
                    if (!networkInterface.Supports(NetworkInterfaceComponent.IPv4) || !networkInterface.SupportsMulticast
                                                                                   || networkInterface.OperationalStatus != OperationalStatus.Up)
                    {
                        continue;
                    }
                    // An interface with no IPv4 properties gives index 0 and is skipped by the
                    // check below.
                    var IPindex = networkInterface.GetIPProperties().GetIPv4Properties()?.Index ?? 0;
                    if (0 < IPindex)
                    {
                        rtp_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership
                                                , new MulticastOption(localRtpEndPoint.Address, IPindex));
                    }
                }
            }
            else
            {
                // For unicast, Connect fixes the peer: plain Send needs no address, and the socket
                // only takes datagrams from RemoteRtpEndPoint.
                rtp_socket.Bind(localRtpEndPoint);
                rtp_socket.Connect(RemoteRtpEndPoint);
            }

            // RTCP
            if (IsRtcpActive)
            {
                // RTCP always binds and connects, even when RTP is multicast.
                rtcp_socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                rtcp_socket.Bind(localRtcpEndPoint);
                rtcp_socket.Connect(RemoteRtcpEndPoint);
            }
            }
            catch
            {
                rtp_socket?.Close();
                rtcp_socket?.Close();
                rtp_socket = null;
                rtcp_socket = null;
                throw;
            }
        }

        /// <summary>
        /// Receiver for incoming RTP and RTCP packets
        /// </summary>
        public override void StartReceive(RawDataReceiveDelegate extRTPReceiveCallback, RawDataReceiveDelegate extRTCPReceiveCallback, bool isClient = true)
        {
            // A call made while receiving is already enabled does nothing.
            if (! receiveEnabled)
            {
                try
                {
                    base.StartReceive(extRTPReceiveCallback, extRTCPReceiveCallback, true);

                    // RTP
                    if (extRTPReceiveCallback != null)
                    {
                        // A unicast client first sends the four fixed bytes of dummyBuffer to the
                        // peer. A multicast socket skips this because it is not connected.
                        if (isClient && !isMulticast)
                        {
                            rtp_socket.Send(dummyBuffer);
                        }

                        // The state holds the one buffer this loop reuses. The external callback
                        // gets (buffer, 0, read) and must be done with the bytes before it
                        // returns, because the next receive overwrites them.
                        rtpReceiveCallback = RTPReceiveCallback;
                        rtpReceiveState = new ReceiveState()
                        {
                            buffer = new byte[receiveBufferSize],
                            socket = rtp_socket,
                            callback = extRTPReceiveCallback
                        };
                        // Only this first receive is started here; RTPReceiveCallback starts each
                        // later one.
                        this.rtp_socket.BeginReceive(rtpReceiveState.buffer, 0, rtpReceiveState.buffer.Length, SocketFlags.None, rtpReceiveCallback, rtpReceiveState);
                    }

                    // RTCP
                    if (IsRtcpActive && extRTCPReceiveCallback != null)
                    {
                        try
                        {
                            // The RTCP dummy send depends only on isClient, since the RTCP socket
                            // is always connected.
                            if (isClient)
                            {
                                rtcp_socket.Send(dummyBuffer);
                            }

                            rtcpReceiveCallback = RTCPReceiveCallback;
                            rtcpReceiveState = new ReceiveState()
                            {
                                buffer = new byte[receiveBufferSize],
                                socket = rtcp_socket,
                                callback = extRTCPReceiveCallback
                            };
                            rtcpReceiveState.socket.BeginReceive(rtcpReceiveState.buffer, 0, rtcpReceiveState.buffer.Length, SocketFlags.None, rtcpReceiveCallback, rtcpReceiveState);
                        }
                        catch (Exception exception)
                        {
                            // The outer handler catches this and wraps it again, so callers see it
                            // as the inner exception of a BeginReceiveRTPPacketException.
                            throw new BeginReceiveRTCPPacketException(RemoteRtcpEndPoint.Address, exception);
                        }
                    }
                }
                catch (Exception exception)
                {
                    throw new BeginReceiveRTPPacketException(this.RemoteRtpEndPoint.Address, exception);
                }
            }
        }

        /// <summary>
        /// Completes one RTP receive and starts the next. Errors from EndReceive are dropped
        /// silently. Errors from the external callback are published and do not stop the loop. A
        /// zero-byte read skips the callback but still re-arms.
        /// </summary>
        private void RTPReceiveCallback(IAsyncResult result)
        {
            if (receiveEnabled)
            {
                int read = 0;
                ReceiveState state = null;

                try
                {
                    state = (ReceiveState)result.AsyncState;
                    if (state != null)
                    {
                        read = state.socket.EndReceive(result);
                        if (read > 0)
                        {
                            if (state.callback != null)
                            {
                                try
                                {
                                    RawDataReceiveDelegate handleRTP = state.callback;
                                    // The delegate's uint result is discarded.
                                    _ = handleRTP?.Invoke(state.buffer, 0, read);
                                }
                                catch (ThreadAbortException)
                                {
                                    // nothing
                                }
                                catch (Exception ex)
                                {
                                    ExceptionManager.Publish(new NewRTPPacketProcessException(this.RemoteRtpEndPoint, ex));
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // nothing
                }
                catch (Exception)
                {
                }

                try
                {
                    // Ends the loop once the participant is disposed or receiving is disabled;
                    // otherwise the same state, buffer and callback are reused.
                    if (! this.IsDisposed && state?.socket != null && receiveEnabled)
                    {
                        // An unconnected multicast socket gets through by way of isMulticast or
                        // IsBound.
                        if (state.socket.Connected || isMulticast || state.socket.IsBound)
                        {
                            state.socket.BeginReceive(state.buffer, 0, state.buffer.Length, SocketFlags.None, this.rtpReceiveCallback, state);
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    // nothing
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new BeginReceiveRTPPacketException(RemoteRtpEndPoint.Address, ex));
                }
            }
        }

        /// <summary>
        /// Runs the same loop as RTPReceiveCallback but on the RTCP socket. A SocketException from
        /// EndReceive is ignored and other errors are published. Before re-arming, it waits on
        /// rtcpChannelBusy.
        /// </summary>
        protected void RTCPReceiveCallback(IAsyncResult result)
        {
            // Signals the handle that SendRtcpPacket waits on, and that this method waits on again
            // before re-arming.
            rtcpChannelBusy.Set();

            if (receiveEnabled)
            {
                int read = 0;
                var state = (ReceiveState)result.AsyncState;
                if (state?.socket != null)
                {
                    try
                    {
                        read = state.socket.EndReceive(result);

                        if (0 < read)
                        {
                            if (state.callback != null)
                            {
                                try
                                {
                                    RawDataReceiveDelegate handleRTCP = state.callback;
                                    _ = handleRTCP?.Invoke(state.buffer, 0, read);
                                }
                                catch (ThreadAbortException)
                                {
                                    // nothing
                                }
                                catch (Exception ex)
                                {
                                    ExceptionManager.Publish(new NewRTCPPacketProcessException(RemoteRtcpEndPoint, ex));
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        // nothing
                    }
                    catch (SocketException)
                    {
                        // nothing
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new EndReceiveRTCPPacketException(this.RemoteRtcpEndPoint, ex));
                    }
                }

                if (! this.IsDisposed)
                {
                    // Blocks this callback thread until rtcpChannelBusy is signalled, which ties
                    // the next RTCP receive to the send path. Disposal is checked again afterwards
                    // because it may have happened during the wait.
                    this.rtcpChannelBusy.WaitOne();
                    if (! this.IsDisposed && receiveEnabled)
                    {
                        if (state?.socket != null)
                        {
                            try
                            {
                                state.socket.BeginReceive(state.buffer, 0, state.buffer.Length, SocketFlags.None, this.rtcpReceiveCallback, state);
                            }
                            catch (ThreadAbortException)
                            {
                                // nothing
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new BeginReceiveRTCPPacketException(this.RemoteRtcpEndPoint.Address, ex));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base class's send hook; it forwards the whole buffer to the public overload.
        /// </summary>
        protected override void SendRtcpPacket(byte[] buffer, uint senderSSRC)
        {
            SendRtcpPacket(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Four fixed bytes that StartReceive sends once per channel when acting as a client.
        /// </summary>
        private static readonly byte[] dummyBuffer = new byte[] { 0xCE, 0xFA, 0xED, 0xFE };

        /// <summary>
        /// 8192 bytes per channel; each receive reads at most this much of a datagram.
        /// </summary>
        private readonly int receiveBufferSize = 1024*8;

        /// <summary>
        /// Kept so each loop's buffer, socket and callback live as long as the participant; Dispose
        /// clears them.
        /// </summary>
        private ReceiveState rtpReceiveState;
        private ReceiveState rtcpReceiveState;

        /// <summary>
        /// Sending RTCP packet
        /// </summary>
        public void SendRtcpPacket(byte[] buffer, int offset, int length)
        {
            // Checked before the wait and again under DisposeLockObject, since disposal may happen
            // during the wait. If either check fails, the packet is dropped without an error.
            if (! IsDisposed && rtcp_socket != null)
            {
                // Waits for the handle that RTCPSendCallback and RTCPReceiveCallback signal, so a
                // new send starts only after such a signal.
                rtcpChannelBusy.WaitOne();
                lock (DisposeLockObject)
                {
                    if (!IsDisposed && rtcp_socket != null)
                    {
                        if (this.rtcpSendCallback == null)
                        {
                            this.rtcpSendCallback = RTCPSendCallback;
                        }

                        // The send is asynchronous and returns before it finishes; the caller's
                        // buffer must stay unchanged until RTCPSendCallback runs.
                        rtcp_socket?.BeginSend(buffer, offset, length, SocketFlags.None, this.rtcpSendCallback, null);
                    }
                }
            }

        }


        /// <summary>
        /// Created on the first send and then reused; Dispose clears it.
        /// </summary>
        private AsyncCallback rtcpSendCallback;

        /// <summary>
        /// Send errors are swallowed. rtcpChannelBusy is signalled in every case, so a waiting
        /// sender or RTCP receive callback is released.
        /// </summary>
        private void RTCPSendCallback(IAsyncResult result)
        {
            try
            {
                rtcp_socket?.EndSend(result);
            }
            catch
            {
                // nothing
            }

            rtcpChannelBusy?.Set();
        }

        /// <summary>
        /// Disposes the base first. It then shuts down and disposes each socket, ignoring errors
        /// and setting the field to null in every case.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            // nothing unmanaged

            base.Dispose(disposing);

            if (rtp_socket != null)
            {
                try
                {
                    rtp_socket.Shutdown(SocketShutdown.Both);
                    rtp_socket.Dispose();
                }
                catch
                {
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
                    rtcp_socket.Shutdown(SocketShutdown.Both);
                    rtcp_socket.Dispose();
                }
                catch
                {
                }
                finally
                {
                    rtcp_socket = null;
                }
            }

            // Releases any thread blocked in SendRtcpPacket or RTCPReceiveCallback, which then
            // sees IsDisposed and stops.
            rtcpChannelBusy?.Set();

            // Dropping the receive states and cached delegates releases the loop buffers; a
            // callback still pending stops because IsDisposed now holds.
            this.rtpReceiveState = null;
            this.rtcpReceiveState = null;

            this.rtpReceiveCallback = null;
            this.rtcpReceiveCallback = null;
            this.rtcpSendCallback = null;
        }

    }
}
