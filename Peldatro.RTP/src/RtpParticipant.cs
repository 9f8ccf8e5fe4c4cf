/*
 * Models one side of an RTP session that builds and sends RTCP packets periodically on a timer.
 * The constructor picks a random SSRC and, for a positive interval, creates a one-shot timer;
 * StartReceive stores the callbacks, enables sending and starts that timer. Each tick asks the
 * subscribed RTCPTimerHandlers for compound packets, passes their bytes to SendRtcpPacket while
 * receiving is enabled, then restarts the timer unless the object has been disposed. Dispose tears
 * the timer down and turns receiving off.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Net.Sockets;
using System.Timers;
using Peldatro.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Timer = System.Timers.Timer;

namespace Peldatro.RTP
{
    public class RtpParticipant : CheckDisposable
    {
        /// <summary>
        /// Gates sending as well as receiving: ticks still run after StopReceive, but each packet
        /// is skipped while this is false.
        /// </summary>
        protected bool receiveEnabled = false;
        protected List<uint> senderSsrcs = new List<uint>();

        protected short sequenceNumber;
        protected uint ssrc;    //Синхронизирующий источник (SSRC)

        protected Timer rtcpTimer;
        /// <summary>
        /// Stays 2500 when the constructor gets a non-positive interval, but then no timer is
        /// created.
        /// </summary>
        protected int rtcpSendInterval = 2500;

        public IPEndPoint RemoteRtpEndPoint { get; }
        public IPEndPoint RemoteRtcpEndPoint { get; }

        protected readonly ILogger logger;

        public string ID { get; set; }

        public virtual short SequenceNumber
        {
            get { return sequenceNumber; }
            set { sequenceNumber = value; }
        }

        public virtual uint SSRC
        {
            get
            {
                return ssrc;
            }
            set
            {
                ssrc = value;
                
            }
        }

        /// <summary>
        /// A positive value creates the timer or updates its interval without starting it; zero or
        /// less unsubscribes, stops and drops the timer.
        /// </summary>
        public virtual int RTCPSendInterval
        {
            get { return rtcpSendInterval; }
            set
            {
                rtcpSendInterval = value;
                if (rtcpSendInterval > 0)
                {
                    RtcpSendTimerEnabled();
                }
                else
                {
                    RtcpSendTimerDisabled();
                }
            }
        }
        public List<uint> SenderSSRCs { get { return senderSsrcs; } }
        //-----------------------------
        protected RawDataReceiveDelegate rawDataRTPReceiveCallback;
        protected RawDataReceiveDelegate rawDataRTCPReceiveCallback;

        /// <summary>
        /// Shared by every instance and incremented per running tick, so it counts ticks currently
        /// in progress across all participants.
        /// </summary>
        public static int RtcpTimerElapsedCount = 0;

        public RtpParticipant(IPEndPoint rtpServer, IPEndPoint rtcpServer, int rtcpSendInterval, ILogger logger)
        {
            var rand = new Random();
            // Random.Next returns a non-negative int, so the SSRC always lies in 0 to 2147483646.
            ssrc = (uint)rand.Next();

            RemoteRtpEndPoint = rtpServer;
            RemoteRtcpEndPoint = rtcpServer;
            this.logger = logger ?? NullLogger.Instance;

            if (rtcpSendInterval > 0)
            {
                RTCPSendInterval = rtcpSendInterval;
            }

            // The RTP endpoint must be non-null, since its address becomes the ID.
            ID = rtpServer.Address.ToString();
        }

        public virtual void StartReceive(RawDataReceiveDelegate rawDataRTPReceiveCallback, RawDataReceiveDelegate rawDataRTCPReceiveCallback, bool isClient = true)
        {
            
            this.rawDataRTPReceiveCallback = rawDataRTPReceiveCallback;
            this.rawDataRTCPReceiveCallback = rawDataRTCPReceiveCallback;
            
            if (!receiveEnabled)
            {
                receiveEnabled = true;
            }
            // The timer exists only if a positive interval was set; otherwise no RTCP is ever
            // sent.
            if (rtcpTimer != null)
            {
                rtcpTimer.Start();
            }
        }
        public virtual void StopReceive()
        {
            receiveEnabled = false;
        }

        private void RtcpSendTimerEnabled()
        {
            if (rtcpTimer == null)
            {
                // AutoReset is false, so each start yields one tick; the handler restarts it
                // itself, so a slow tick never overlaps the next.
                rtcpTimer = new Timer()
                {
                    Interval = rtcpSendInterval,
                    AutoReset = false
                };
                rtcpTimer.Elapsed += rtcpTimer_Elapsed;
            }
            else
            {
                rtcpTimer.Interval = rtcpSendInterval;
            }
        }

        private void RtcpSendTimerDisabled()
        {

            if (rtcpTimer != null)
            {
                // Any failure while unsubscribing or stopping is swallowed, and the field is
                // always cleared.
                try
                {
                    rtcpTimer.Elapsed -= rtcpTimer_Elapsed;
                    rtcpTimer.Stop();
                }
                catch { }
                finally
                {
                    rtcpTimer = null;
                }
            }
        }


        
        /// <summary>
        /// Starts signaled, so the first wait on it passes without blocking.
        /// </summary>
        protected AutoResetEvent rtcpChannelBusy = new AutoResetEvent(true);

        
        private RTCPTimerHandler rtcpTimerHandlers;
        protected virtual void rtcpTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!IsDisposed)
            {
                Interlocked.Increment(ref RtcpTimerElapsedCount);

                try
                {
                    if (rtcpTimerHandlers != null && RemoteRtcpEndPoint != null)
                    {
                        // Elapsed runs on a pool thread, so the application culture is applied
                        // anew on each tick.
                        Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

                        // With several subscribers, only the last handler's return value reaches
                        // this list.
                        var packets = rtcpTimerHandlers.Invoke(this);

                        if (packets != null && packets.Count > 0)
                        {

                            foreach (
                                RTCPCompoundPacket rtcpPacket in packets)
                            {
                                byte[] buff = rtcpPacket.ToByteArray();
                                
                                if (buff != null && receiveEnabled)
                                {
                                    try
                                    {
                                        // Uses the SSRC of the first report block when the
                                        // compound starts with a receiver report that has at least
                                        // one block; otherwise 0.
                                        var senderSSRC = rtcpPacket.Packets[0] is RTCPPacketRR && ((RTCPPacketRR)(rtcpPacket.Packets[0])).ReportBlocks != null && ((RTCPPacketRR)(rtcpPacket.Packets[0])).ReportBlocks.Count > 0 ? ((RTCPPacketRR)(rtcpPacket.Packets[0])).ReportBlocks[0].SSRC : 0;
                                        SendRtcpPacket(buff, senderSSRC);
                                    }
                                    catch(ThreadAbortException)
                                    {
                                        // An aborted thread ends the loop; the remaining packets
                                        // of this tick are not sent.
                                        break;
                                    }
                                    catch (Exception exc)
                                    {
                                        // A send failure for one packet is published and the loop
                                        // goes on with the next packet.
                                        ExceptionManager.Publish(new RTCPPacketSendException(RemoteRtcpEndPoint, exc));
                                    }
                                }
                            }
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new RTCPPacketFormingException(exc));
                }
                finally
                {
                    // Holding the dispose lock keeps Dispose from completing between the check and
                    // the restart.
                    lock (DisposeLockObject)
                    {
                        if (!IsDisposed)
                        {
                            //запускаем таймер
                            var tm = sender as Timer;
                            if (tm != null) tm.Start();
                        }
                    }
                    Interlocked.Decrement(ref RtcpTimerElapsedCount);
                }
            }
        }

        /// <summary>
        /// The base implementation discards the packet; a derived class supplies the transport.
        /// </summary>
        protected virtual void SendRtcpPacket(byte[] packet, uint senderSSRC)
        {
        }
        public event RTCPTimerHandler RTCPTimerHandlers
        {
            // Synchronized locks on the instance, so concurrent subscribe and unsubscribe calls
            // are serialized.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding keeps a handler subscribed once, however often it is
                // added.
                rtcpTimerHandlers -= value;
                rtcpTimerHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { rtcpTimerHandlers -= value; }
        }




        /// <summary>
        /// CheckDisposable sets IsDisposed under DisposeLockObject before this runs, so a running
        /// tick sees the flag before it tries to restart the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            RtcpSendTimerDisabled();
            StopReceive();
		}
    }
}
