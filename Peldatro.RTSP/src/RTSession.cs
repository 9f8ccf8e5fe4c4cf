namespace Peldatro.RTSP {
	using Microsoft.ApplicationBlocks.ExceptionManagement;
	using System;
	using System.Collections.Generic;
	using System.Threading;
	using System.Reflection;
	using System.Runtime.CompilerServices;
	using log4net;

	/// <summary>
	/// Объявление делегата нового SSRC
	/// </summary>
	/// <param name="ssrc">SSRC, от которого получен RTP пакет</param>
	public delegate void NewSSRCHandler(uint ssrc);

	/// <summary>
	/// Per-source counters kept by RTPSession and read when receiver reports are built.
	/// </summary>
	internal class SSRCStatistic {
		public uint SSRC { get; private set; }
		public uint packetsReceived;
		public uint highestReceivedPacketSequenceNumber;
		public uint lastSRTimestamp;
		public double interarrivalJitter;
		public uint packetTimestamp;
		/// <summary>
		/// Relative transit of the last timed packet, in RTP clock units, used for the next jitter
		/// step.
		/// </summary>
		public int packetTransit;

		public SSRCStatistic(uint ssrc) {
			this.SSRC = ssrc;
		}
	}

	/// <summary>
	/// Объявление RTP сессии
	/// </summary>
	public class RTPSession : IDisposable {
		/// <summary>
		/// Текущий класс
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Ссылки на получателей
		/// </summary>
		private List<RtpReceiver> receivers = new List<RtpReceiver>();

		/// <summary>
		/// Обработчики новых пакетов
		/// </summary>
		NewRTPPacketHandler newRTPPacketHandlers;

		NewRTCPPacketHandler newRTCPPacketHandlers;

		/// <summary>
		/// Обработчики новых SSRC
		/// </summary>
		NewSSRCHandler newSSRCHandlers;

		/// <summary>
		/// SSRC statistics
		/// </summary>
		private SortedDictionary<uint, SSRCStatistic> ssrcs = new SortedDictionary<uint, SSRCStatistic>();

		/// <summary>
		/// Время начала сессии
		/// </summary>
		private DateTime sessionStartTime = DateTime.MinValue;

		/// <summary>
		/// Словарь, содержащий clock rates для payload типов
		/// </summary>
		private Dictionary<int, int> clockRates;

		/// <summary>
		/// Конструктор RTP сессии
		/// </summary>
		/// <param name="clockRates"></param>
		public RTPSession(Dictionary<int, int> clockRates) {
			// Maps payload type to RTP clock rate in Hz; a null map, or a type missing from it,
			// turns off jitter tracking for that type.
			this.clockRates = clockRates;
		}

		/// <summary>
		/// Метод добавляет RTP получателя
		/// </summary>
		/// <param name="receiver">RTP receiver</param>
		public void AddReceiver(RtpReceiver receiver) {
			// Forwarding is hooked only when the session already has subscribers; the event
			// accessors hook receivers added earlier.
			if (newRTPPacketHandlers != null)
				receiver.NewRTPPacketHandlers += new NewRTPPacketHandler(receiver_NewRTPPacketHandlers);

			if (newRTCPPacketHandlers != null)
				receiver.NewRTCPPacketHandlers += new NewRTCPPacketHandler(receiver_NewRTCPPacketHandlers);

			receiver.RTCPPacketsFormers += new RTCPPacketsFormer(receiver_RTCPPacketsFormers);

			receivers.Add(receiver);
		}

		/// <summary>
		/// Метод запускает RTP сессию
		/// </summary>
		public void Start() {
			// Jitter uses elapsed time since this moment as the local arrival clock, so packets
			// handled before Start are measured from DateTime.MinValue.
			sessionStartTime = DateTime.Now;

			foreach (var receiver in receivers)
				try {
					receiver.Start();
				}
				catch(ThreadAbortException){
					// Receivers after the one being aborted are not started.
					return;
				}
				catch (Exception generalException) {
					ExceptionManager.Publish(generalException);
				}
		}

		/// <summary>
		/// The method removes the receiver from the RTP-session
		/// </summary>
		/// <param name="receiver">The RTP receiver</param>
		public void RemoveReceiver(RtpReceiver receiver) {
			receivers.Remove(receiver);
			receiver.NewRTPPacketHandlers -= new NewRTPPacketHandler(receiver_NewRTPPacketHandlers);
			receiver.NewRTCPPacketHandlers -= new NewRTCPPacketHandler(receiver_NewRTCPPacketHandlers);
			receiver.RTCPPacketsFormers -= new RTCPPacketsFormer(receiver_RTCPPacketsFormers);
			// The receiver is disposed even when it was not in this session's list.
			receiver.Dispose();
		}

		/// <summary>
		/// Описывает события нового RTP пакета
		/// </summary>
		public event NewRTPPacketHandler NewRTPPacketHandlers {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				//Remove first and then add so it doesn't allow another event hook up.
				this.newRTPPacketHandlers -= value;
				// Removing before adding keeps the same delegate from being subscribed twice.
				this.newRTPPacketHandlers += value;

				foreach (var receiver in receivers) {
					receiver.NewRTPPacketHandlers -= new NewRTPPacketHandler(receiver_NewRTPPacketHandlers);
					// Re-hooking every receiver keeps exactly one forwarding delegate on each,
					// however many times subscribers are added.
					receiver.NewRTPPacketHandlers += new NewRTPPacketHandler(receiver_NewRTPPacketHandlers);
				}
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.newRTPPacketHandlers -= value;

				// Forwarding is unhooked only when the last subscriber goes.
				if (this.newRTPPacketHandlers == null)
					foreach (var receiver in receivers)
						receiver.NewRTPPacketHandlers -= new NewRTPPacketHandler(receiver_NewRTPPacketHandlers);
			}

		}

		/// <summary>
		/// Описывает события нового RTCP пакета
		/// </summary>
		public event NewRTCPPacketHandler NewRTCPPacketHandlers {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				//Remove first and then add so it doesn't allow another event hook up.
				this.newRTCPPacketHandlers -= value;
				this.newRTCPPacketHandlers += value;

				foreach (var receiver in receivers) {
					receiver.NewRTCPPacketHandlers -= new NewRTCPPacketHandler(receiver_NewRTCPPacketHandlers);
					receiver.NewRTCPPacketHandlers += new NewRTCPPacketHandler(receiver_NewRTCPPacketHandlers);
				}
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.newRTCPPacketHandlers -= value;

				if (this.newRTCPPacketHandlers == null)
					foreach (var receiver in receivers)
						receiver.NewRTCPPacketHandlers -= new NewRTCPPacketHandler(receiver_NewRTCPPacketHandlers);
			}
		}

		/// <summary>
		/// Описывает события нового SSRC
		/// </summary>
		public event NewSSRCHandler NewSSRCHandlers {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				//Remove first and then add so it doesn't allow another event hook up.
				this.newSSRCHandlers -= value;
				this.newSSRCHandlers += value;
			}

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				this.newSSRCHandlers -= value;
			}
		}

		/// <summary>
		/// Передача RTP пакета от получателя его подписчику
		/// </summary>
		/// <param name="packet"></param>
		bool receiver_NewRTPPacketHandlers(RTPPacket packet) {
			// Creates the statistics entry before the indexer reads below, so they cannot throw
			// KeyNotFoundException.
			CheckSsrc(packet.SSRC);

			lock (ssrcs) {
			ssrcs[packet.SSRC].packetsReceived++;
			// Compares raw 16-bit values with no cycle count, so after the sequence wraps from
			// 65535 to 0 the stored value stays at the old maximum.
			ssrcs[packet.SSRC].highestReceivedPacketSequenceNumber = System.Math.Max(ssrcs[packet.SSRC].highestReceivedPacketSequenceNumber, (uint)packet.SequenceNumber);

			// Packets sharing the last timestamp, such as fragments of one frame, are left out of
			// the jitter calculation.
			if (ssrcs[packet.SSRC].packetTimestamp != packet.Timestamp && clockRates != null &&	clockRates.ContainsKey(packet.PayloadType) && clockRates[packet.PayloadType] > 0) {
				// Clock ticks per millisecond: 90 at a rate of 90000, 44.1 at 44100.
				double clockNowInSecs = (DateTime.Now - sessionStartTime).TotalMilliseconds * (clockRates[packet.PayloadType] / 1000.0);
				// Transit is arrival time minus RTP timestamp in clock units, stored as a signed
				// int.
				int packetTransit = (int)((uint)clockNowInSecs - packet.Timestamp);

				// A zero stored timestamp means there is no earlier sample yet, so the first
				// packet only seeds the transit.
				if (ssrcs[packet.SSRC].packetTimestamp != 0)
					//This is: D(i, j) = (Rj - Ri) - (Sj - Si) = (Rj - Sj) - (Ri - Si) where this is last.packetTransit - this.packetTransit
					ssrcs[packet.SSRC].interarrivalJitter += 0.0625 * (System.Math.Abs(packetTransit - ssrcs[packet.SSRC].packetTransit) - ssrcs[packet.SSRC].interarrivalJitter);

				// Saving the latest sample only after the jitter step keeps the difference against
				// the previous packet.
				ssrcs[packet.SSRC].packetTimestamp = packet.Timestamp;
				ssrcs[packet.SSRC].packetTransit = packetTransit;
			}
			}

			if(this.newRTPPacketHandlers != null)
				newRTPPacketHandlers(packet);

			return true;
		}

		/// <summary>
		/// Передача RTCP пакета от получателя его подписчику
		/// </summary>
		/// <param name="compoundPacket"></param>
		bool receiver_NewRTCPPacketHandlers(RTCPCompoundPacket compoundPacket) {
			foreach(var packet in compoundPacket.Packets) {
				switch (packet.PacketType) {
					case RTCPPacket.RTCP_PACKET_TYPE.RTCP_SR:
					RTCPPacketSR senderReport = (RTCPPacketSR)packet;
					CheckSsrc(senderReport.SSRC);
					// Only sender reports update statistics; other RTCP packet types are passed on
					// unchanged.
					lock (ssrcs)
						ssrcs[senderReport.SSRC].lastSRTimestamp = senderReport.RTPTimestamp;
					break;
				}
			}

			if (this.newRTCPPacketHandlers != null)
				this.newRTCPPacketHandlers(compoundPacket);

			return true;
		}

		/// <summary>
		/// Formes a compound packet, which is to be sent
		/// </summary>
		/// <returns>Compound packet for being sent now</returns>
		List<RTCPCompoundPacket> receiver_RTCPPacketsFormers(RtpReceiver receiver) {
			// With no known senders it returns null, not an empty list.
			if (receiver.SenderSSRCs.Count > 0) {
				List<RTCPCompoundPacket> crps = new List<RTCPCompoundPacket>();

				uint[] senderSsrcs;
				lock (receiver.SenderSSRCs)
					senderSsrcs = receiver.SenderSSRCs.ToArray();

				foreach(uint senderSsrc in senderSsrcs) {
					var compoundPacket = new RTCPCompoundPacket(senderSsrc);

					try {
						// According to RFC3550, the compound packet must start with a report packet 
						// (sender report SR or receiver report RR)
						RTCPPacketRR rr = new RTCPPacketRR();

						rr.SSRC = receiver.SSRC;

						RTCPReportBlock reportBlock = new RTCPReportBlock();
						// Throws KeyNotFoundException, wrapped below, when no packet or sender
						// report has come from this SSRC yet.
						lock (ssrcs) {
						reportBlock.SSRC = ssrcs[senderSsrc].SSRC;
						reportBlock.ExtendedHighestSequenceNumberReceived = ssrcs[senderSsrc].highestReceivedPacketSequenceNumber;
						reportBlock.LastSRTimestamp = ssrcs[senderSsrc].lastSRTimestamp;
						// Fractional jitter is truncated to whole clock units.
						reportBlock.InterArrivalJitter = (uint)ssrcs[senderSsrc].interarrivalJitter;
						}

						rr.AddReportBlock(reportBlock);
						compoundPacket.AddPacket(rr);
					}
					catch (Exception generalException) {
						throw new RRPacketFormingException(generalException);
					}

					try {
						RTCPPacketSDES sdes = new RTCPPacketSDES();
						var sdesChunk = new RTCPSDESChunk();
						sdesChunk.SSRC = receiver.SSRC;

						// The compound packet always carries a report block followed by an SDES
						// chunk carrying this receiver's SSRC.
						sdes.AddChunk(sdesChunk);
						compoundPacket.AddPacket(sdes);
					}
					catch (Exception generalException) {
						throw new SDESPacketFormingException(generalException);
					}

					crps.Add(compoundPacket);
				}
				return crps;
			}

			return null;
		}

		/// <summary>
		/// Проверяет, новый ли SSRC
		/// </summary>
		/// <param name="ssrc"></param>
		private void CheckSsrc(uint ssrc) {
			bool newSsrc = false;

			lock(ssrcs)
				if(!ssrcs.ContainsKey(ssrc)) {
					ssrcs.Add(ssrc, new SSRCStatistic(ssrc));
					newSsrc = true;
				}

			// The handler is called outside the lock, so a subscriber cannot deadlock against
			// another thread checking SSRCs.
			if(newSsrc && newSSRCHandlers != null)
				newSSRCHandlers(ssrc);
		}

		#region IDisposable Members

		/// <summary>
		/// Метод освобождает ресурсы, занятые текущем обьектом
		/// </summary>
		public void Dispose() {
			// RemoveReceiver shrinks the list, so index 0 is always the next receiver to remove.
			while (receivers.Count > 0)
				RemoveReceiver(receivers[0]);
		}

		#endregion
	}
}
