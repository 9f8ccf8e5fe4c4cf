/*
 * Combines several RtpReceiver objects into one session: it relays their RTP and RTCP events to
 * the session's own subscribers and keeps per-SSRC receive statistics. Incoming RTP packets update
 * the packet count, highest sequence number and interarrival jitter, and incoming sender reports
 * record their RTP timestamp. When a receiver asks for outgoing RTCP through RTCPPacketsFormers,
 * the session builds receiver-report plus SDES compound packets from those statistics. Add
 * receivers and subscribe, then call Start; Start sets the clock origin that jitter is measured
 * from. The ssrcs map is shared across receiver callbacks and is only touched under lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Peldatro.RTP
{
    public class RTPSession:IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Maps RTP payload type to clock rate in Hz; payload types missing here, or mapped to zero
        /// or less, get no jitter tracking.
        /// </summary>
        private Dictionary<int, int> clockRates;
        public RTPSession(Dictionary<int, int> clockRates)
        {
            this.clockRates = clockRates;
        }

        /// <summary>
        /// Receivers owned by the session; RemoveReceiver and Dispose dispose them.
        /// </summary>
        private List<RtpReceiver> receivers=new List<RtpReceiver>();

        public void AddReceiver(RtpReceiver receiver)
        {
            // The RTP relay is always attached because it also feeds the statistics. The RTCP and
            // raw relays are attached only if the session already has subscribers; a later
            // subscription attaches them to every receiver through the event add accessors.
            receiver.NewRTPPacketHandlers += Receiver_NewRTPPacketHandlers;
            if (newRTCPPacketHandlers != null)
                receiver.NewRTCPPacketHandlers += Receiver_NewRTCPPacketHandlers;
            if (rawRtpPacketReceived != null)
                receiver.RawRtpPacketReceived += Receiver_RawRtpPacketReceived;
            if (rawRtcpPacketReceived != null)
                receiver.RawRtcpPacketReceived += Receiver_RawRtcpPacketReceived;
            receiver.RTCPPacketsFormers += Receiver_RTCPPacketsFormers;
            receivers.Add(receiver);
        }

        public void Start()
        {
            // Arrival times for jitter are measured from this instant, so Start must come before
            // packets are counted.
            sessionStartTime = DateTime.Now;
            foreach (var item in receivers)
            {
                try
                {
                    item.Start();
                }
                catch (ThreadAbortException)
                {
                    return;
                }
                catch (Exception e)
                {
                    // Other failures are published and the loop goes on, so one bad receiver does
                    // not block the rest.
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(e);
                }
            }
        }

        public void RemoveReceiver(RtpReceiver receiver)
        {
            receivers.Remove(receiver);

            // Removing a handler that was never attached does nothing, so this is fine even for
            // the relays AddReceiver skipped.
            receiver.NewRTPPacketHandlers -= Receiver_NewRTPPacketHandlers;
            receiver.NewRTCPPacketHandlers -= Receiver_NewRTCPPacketHandlers;
            receiver.RawRtpPacketReceived -= Receiver_RawRtpPacketReceived;
            receiver.RawRtcpPacketReceived -= Receiver_RawRtcpPacketReceived;
            receiver.RTCPPacketsFormers -= Receiver_RTCPPacketsFormers;
            receiver.Dispose();
        }

        public void SendRtcpPacket(byte[] buffer, int offset, int length, bool isAudio)
        {
            // Outgoing RTCP always goes through the first receiver; with no receivers the call
            // does nothing.
            var receiver = receivers.FirstOrDefault();
            receiver?.SendRtcpPacket(buffer, offset, length, isAudio);
        }

        #region Пользовательская обработка входящих/исходящих RTP-пакетов

        private NewRTPPacketHandler newRTPPacketHandlers;
        public event NewRTPPacketHandler NewRTPPacketHandlers
        {
            // Synchronized locks on the session instance, so concurrent subscriptions do not
            // interleave.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding keeps each delegate at most once, so repeated
                // subscriptions do not cause duplicate calls.
                newRTPPacketHandlers -= value;
                newRTPPacketHandlers += value;
                foreach (var receiver in receivers)
                {
                    receiver.NewRTPPacketHandlers -= Receiver_NewRTPPacketHandlers;
                    // The same remove-then-add pattern makes sure each receiver calls the relay
                    // exactly once.
                    receiver.NewRTPPacketHandlers += Receiver_NewRTPPacketHandlers;
                }
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                newRTPPacketHandlers -= value;
                // When the last subscriber leaves, the relay is detached from every receiver.
                if (newRTPPacketHandlers == null)
                {
                    foreach (var receiver in receivers)
                    {
                        receiver.NewRTPPacketHandlers -= Receiver_NewRTPPacketHandlers;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true after updating statistics and forwarding the packet to subscribers.
        /// </summary>
        private bool Receiver_NewRTPPacketHandlers(RTPPacket packet)
        {
            CheckSsrc(packet.SSRC);

            lock (ssrcs)
            {
            ssrcs[packet.SSRC].packetsReceived++;
            ssrcs[packet.SSRC].highestReceivedPacketSequenceNumber = Math.Max(ssrcs[packet.SSRC].highestReceivedPacketSequenceNumber, packet.SequenceNumber);
            // Packets with the same timestamp as the previous one from this SSRC are skipped, so
            // only the first packet of each timestamp is used for jitter.
            if (ssrcs[packet.SSRC].packetTimestamp != packet.Timestamp && clockRates != null && clockRates.ContainsKey(packet.PayloadType) && clockRates[packet.PayloadType] > 0)
            {
                // Transit is arrival time converted to RTP clock units minus the packet timestamp.
                // With 8000 Hz and 1000 ms elapsed, arrival is 8000; timestamp 7840 gives transit
                // 160. The uint/int casts let the difference wrap.
                int transit = (int) ((uint) ((DateTime.Now - sessionStartTime).TotalMilliseconds * (clockRates[packet.PayloadType] / 1000.0))
                               - packet.Timestamp);
                // A zero stored timestamp means no earlier sample, so the first packet only sets
                // the baseline.
                if (ssrcs[packet.SSRC].packetTimestamp != 0)
                {
                    // Jitter moves 1/16 of the way toward the new transit difference. If transit
                    // goes from 160 to 192 with jitter 0, the difference is 32 and jitter becomes
                    // 2.
                    ssrcs[packet.SSRC].interarrivalJitter += 0.0625 * (Math.Abs(transit - ssrcs[packet.SSRC].packetTransit) -
                                                                       ssrcs[packet.SSRC].interarrivalJitter);
                }

                ssrcs[packet.SSRC].packetTimestamp = packet.Timestamp;
                ssrcs[packet.SSRC].packetTransit = transit;
            }
            }

            // Subscribers see the packet only after the statistics are updated.
            newRTPPacketHandlers?.Invoke(packet);
            return true;
        }

        private EventHandler<RawDataReceivedEventArgs> rawRtpPacketReceived;
        public event EventHandler<RawDataReceivedEventArgs> RawRtpPacketReceived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                rawRtpPacketReceived -= value;
                rawRtpPacketReceived += value;
                foreach (var receiver in receivers)
                {
                    receiver.RawRtpPacketReceived -= Receiver_RawRtpPacketReceived;
                    receiver.RawRtpPacketReceived += Receiver_RawRtpPacketReceived;
                }
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                rawRtpPacketReceived -= value;
                if (rawRtpPacketReceived == null)
                {
                    foreach (var receiver in receivers)
                    {
                        receiver.RawRtpPacketReceived -= Receiver_RawRtpPacketReceived;
                    }
                }
            }
        }


        #endregion

        #region Пользовательская обработка входящих/исходящих RTCP-пакетов

        private NewRTCPPacketHandler newRTCPPacketHandlers;
        public event NewRTCPPacketHandler NewRTCPPacketHandlers
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                newRTCPPacketHandlers -= value;
                newRTCPPacketHandlers += value;
                foreach (var receiver in receivers)
                {
                    receiver.NewRTCPPacketHandlers -= Receiver_NewRTCPPacketHandlers;
                    receiver.NewRTCPPacketHandlers += Receiver_NewRTCPPacketHandlers;
                }
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                newRTCPPacketHandlers -= value;
                if (newRTCPPacketHandlers == null)
                {
                    foreach (var receiver in receivers)
                    {
                        receiver.NewRTCPPacketHandlers -= Receiver_NewRTCPPacketHandlers;
                    }
                }
            }
        }

        private bool Receiver_NewRTCPPacketHandlers(RTCPCompoundPacket compoundPacket)
        {
            foreach (var packet in compoundPacket.Packets)
            {
                // Only sender reports are read; their RTP timestamp becomes the LastSRTimestamp in
                // later report blocks.
                if (packet.PacketType == RTCPType.SR)
                {
                    var sr = (RTCPPacketSR) packet;
                    CheckSsrc(sr.SSRC);
                    lock (ssrcs)
                        ssrcs[sr.SSRC].lastSRTimestamp = sr.RTPTimestamp;
                }
            }
            // The whole compound packet is forwarded, including the parts not examined here.
            newRTCPPacketHandlers?.Invoke(compoundPacket);
            return true;
        }

        private EventHandler<RawDataReceivedEventArgs> rawRtcpPacketReceived;

        public event EventHandler<RawDataReceivedEventArgs> RawRtcpPacketReceived
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                rawRtcpPacketReceived -= value;
                rawRtcpPacketReceived += value;
                foreach (var receiver in receivers)
                {
                    receiver.RawRtcpPacketReceived -= Receiver_RawRtcpPacketReceived;
                    receiver.RawRtcpPacketReceived += Receiver_RawRtcpPacketReceived;
                }
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                rawRtcpPacketReceived -= value;
                if (rawRtcpPacketReceived == null)
                {
                    foreach (var receiver in receivers)
                    {
                        receiver.RawRtcpPacketReceived -= Receiver_RawRtcpPacketReceived;
                    }
                }
            }
        }

        #endregion

        private void Receiver_RawRtpPacketReceived(object sender, RawDataReceivedEventArgs e)
        {
            rawRtpPacketReceived?.Invoke(sender, e);
        }

        private void Receiver_RawRtcpPacketReceived(object sender, RawDataReceivedEventArgs e)
        {
            rawRtcpPacketReceived?.Invoke(sender, e);
        }

        /// <summary>
        /// Builds one compound packet per sender SSRC the receiver knows, each with a receiver
        /// report of one block plus an SDES chunk for the receiver's own SSRC. Returns null when
        /// there are no senders.
        /// </summary>
        private List<RTCPCompoundPacket> Receiver_RTCPPacketsFormers(RtpReceiver receiver)
        {
            if (receiver.SenderSSRCs.Count>0)
            {
                List<RTCPCompoundPacket> res = new List<RTCPCompoundPacket>();
                uint[] senderSSRCs;
                // A copy is taken under the receiver's lock so the loop is not affected by
                // concurrent changes to the list.
                lock (receiver.SenderSSRCs)
                    senderSSRCs = receiver.SenderSSRCs.ToArray();
                foreach (var senderSSRC in senderSSRCs)
                {
                    var rtcpPacket = new RTCPCompoundPacket(senderSSRC);
                    try
                    {
                        var rr = new RTCPPacketRR();
                        rr.SSRC = receiver.SSRC;
                        var rb = new RTCPReportBlock();
                        lock (ssrcs)
                        {
                        // Throws KeyNotFoundException if this SSRC has no statistics yet; the
                        // catch below wraps that in RRPacketFormingException, which ends the whole
                        // call.
                        rb.SSRC = ssrcs[senderSSRC].SSRC;
                        rb.ExtendedHighestSequenceNumberReceived =
                            ssrcs[senderSSRC].highestReceivedPacketSequenceNumber;
                        rb.LastSRTimestamp = ssrcs[senderSSRC].lastSRTimestamp;
                        // The fractional jitter is truncated toward zero for the report.
                        rb.InterArrivalJitter = (uint) ssrcs[senderSSRC].interarrivalJitter;
                        }
                        rr.AddReportBlock(rb);
                        rtcpPacket.AddPacket(rr);
                    }
                    catch (Exception e)
                    {
                        throw new RRPacketFormingException(e);
                    }

                    try
                    {
                        var sdes = new RTCPPacketSDES();
                        var chunk = new RTCPSDESChunk();
                        chunk.SSRC = receiver.SSRC;
                        sdes.AddChunk(chunk);
                        rtcpPacket.AddPacket(sdes);
                    }
                    catch (Exception e)
                    {
                        // Failure here also ends the whole call, discarding packets built for
                        // earlier senders.
                        throw new SDESPacketFormingException(e);
                    }

                    res.Add(rtcpPacket);
                }

                return res;
            }

            return null;
        }

        #region Статистика по входящим потокам

        /// <summary>
        /// Статистика по входящим SSRCs
        /// </summary>
        SortedDictionary<uint, SSRCStatistic> ssrcs = new SortedDictionary<uint, SSRCStatistic>();
        /// <summary>
        /// MinValue until Start is called.
        /// </summary>
        private DateTime sessionStartTime = DateTime.MinValue;

        /// <summary>
        /// Uses the same remove-then-add pattern as the other events, so each handler is held at
        /// most once.
        /// </summary>
        public event NewSSRCHandler NewSSRCHandlers
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                newSSRCHandlers -= value;
                newSSRCHandlers += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { newSSRCHandlers -= value; }
        }

        /// <summary>
        /// Событие о регистрации нового источника
        /// </summary>
        private NewSSRCHandler newSSRCHandlers;

        /// <summary>
        /// Makes sure statistics exist for the SSRC and raises the new-source event only on its
        /// first appearance.
        /// </summary>
        private void CheckSsrc(uint ssrc)
        {
            bool added = false;
            lock (ssrcs)
            {
                if (!ssrcs.ContainsKey(ssrc))
                {
                    ssrcs.Add(ssrc, new SSRCStatistic(ssrc));
                    added = true;
                }
            }

            // The event is raised outside the lock, so handlers can call back into the session
            // without holding ssrcs.
            if (added && newSSRCHandlers != null)
            {
                newSSRCHandlers(ssrc);
            }
        }
        #endregion

        public void Dispose()
        {
            // RemoveReceiver shrinks the list on every pass, so the loop always takes index 0
            // until the list is empty.
            while (receivers.Count>0)
            {
                RemoveReceiver(receivers[0]);   
            }
        }
    }

    /// <summary>
    /// Статистика по SSRC
    /// </summary>
    internal class SSRCStatistic
    {
        public SSRCStatistic(uint ssrc)
        {
            this.SSRC = ssrc;
        }

        public uint SSRC { get; private set; }
        /// <summary>
        /// Counted for every RTP packet, including the ones skipped for jitter.
        /// </summary>
        public uint packetsReceived;
        /// <summary>
        /// Largest sequence number seen, reported as the extended highest sequence number.
        /// </summary>
        public uint highestReceivedPacketSequenceNumber;
        public uint lastSRTimestamp;
        public double interarrivalJitter;
        
        /// <summary>
        /// Timestamp of the last packet used for jitter; zero means no sample yet.
        /// </summary>
        public uint packetTimestamp;
        /// <summary>
        /// Transit of that packet in RTP clock units, compared with the next one.
        /// </summary>
        public int packetTransit;
    }
}
