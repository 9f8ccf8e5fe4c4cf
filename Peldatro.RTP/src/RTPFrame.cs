/*
 * Collects the RTP packets of one media frame and joins their payloads into a single buffer.
 * AddPacket stores each packet in a sorted map under a sequence index and tracks the lowest and
 * highest numbers, the payload byte total and a packet time kept unique across all frames.
 * GetFrameContent checks for gaps through Check, copies the payloads out in order and empties the
 * queue; errors collected in FrameError mark the frame lost until ClearPacketQueue resets it.
 * Subclasses override both methods for formats that need their own parsing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VideoSource;
using Peldatro.AudioVideoFormats;

namespace Peldatro.RTP
{
	public class RTPFrame
	{
		protected VideoSource.ConString connParams;

		protected DateTime creationTime = DateTime.Now;

		/// <summary>
		/// Keys are sequence indexes (the number, plus 65536 after a wrap), so iteration yields
		/// ascending order; the map is also the lock for the queue and the header-extension cache.
		/// </summary>
		protected readonly SortedDictionary<uint, RTPPacket> packetQueue = new SortedDictionary<uint, RTPPacket>();

		public uint SSRC
		{
			get
			{
				return packetQueue.Values.FirstOrDefault()?.SSRC ?? 0;
			}
		}

		protected DateTime fillTime = DateTime.MinValue;

		public DateTime FillTime
		{
			get
			{
				return fillTime;
			}
			set
			{
				fillTime = value;
			}
		}

		public uint BiggestSequenceNumber
		{
			get;
			protected set;
		}

		public uint LowestSequenceNumber
		{
			get;
			protected set;
		}

		public virtual bool IsComplete
		{
			get;
			set;
		}

		public virtual uint PacketCount
		{
			get
			{
				return (uint)packetQueue.Count;
			}
		}

		/// <summary>
		/// Sum of DataSize over the queued packets; GetFrameContent counts it down as payloads are
		/// copied.
		/// </summary>
		protected uint pushedBytes;

		protected uint timestamp;

		public virtual uint Timestamp
		{
			get
			{
				return timestamp;
			}
		}

		public float? RatioTimestamp
		{
			get;
			set;
		} = null;

		public virtual uint TotalPayloadSize
		{
			get
			{
				return pushedBytes;
			}
		}

		protected bool isLost;

		public bool IsLost
		{
			get
			{
				return isLost;
			}
		}

		protected List<Exception> frameError = new List<Exception>();

		public List<Exception> FrameError
		{
			get
			{
				return frameError;
			}
		}

		protected DateTime lastPacketTime = DateTime.MinValue;

		public DateTime LastPacketTime
		{
			get
			{
				return lastPacketTime;
			}
		}

		private byte[] headerExtension = null;

		private int headerExtensionLength = -1;

		public int HeaderExtensionLength
		{
			get
			{
				// Returns the cached total, which stays -1 after AddPacket or ClearPacketQueue
				// until HeaderExtension is read.
				if (headerExtensionLength != -1 || HeaderExtension == null)
				{
					return headerExtensionLength;
				}

				return headerExtensionLength;
			}
		}

		public byte[] HeaderExtension
		{
			get
			{
				lock (packetQueue)
				{
					// Rebuilt only after invalidation: the extensions of the queued packets are
					// appended in sequence order, growing the buffer as needed, and a total of 0
					// yields null.
					if (headerExtensionLength == -1)
					{
						headerExtensionLength = 0;
						headerExtension = null;
						foreach (RTPPacket p in packetQueue.Values)
						{
							if (p.HeaderExtensionLength > 0)
							{
								if (headerExtension == null)
								{
									headerExtension = new byte[headerExtensionLength + p.HeaderExtension.Length];
								}
								else if (headerExtension.Length < headerExtensionLength + p.HeaderExtension.Length)
								{
									Array.Resize(ref headerExtension, headerExtensionLength + p.HeaderExtension.Length);
								}

								Array.Copy(p.HeaderExtension, 0, headerExtension, headerExtensionLength, p.HeaderExtensionLength);

								headerExtensionLength += p.HeaderExtension.Length;
							}
						}
					}
					if (headerExtensionLength == 0)
						headerExtension = null;
				}

				return headerExtension;
			}
		}

		public int Bitrate
		{
			get;
			protected set;
		}

		protected static object timeLock = new object();

		protected static DateTime lastSetPacketTime = DateTime.MinValue;

		public DateTime FrameTime { get; set; }

		public RTPFrame(ConString connParams)
		{
			if (connParams != null) this.connParams = connParams;
			else this.connParams = new ConString();

			BiggestSequenceNumber = 0;
			// uint.MaxValue acts as a sentinel so the first added packet becomes the lowest.
			LowestSequenceNumber = uint.MaxValue;
			
			FrameTime = DateTime.MinValue;
		}

		public virtual void AddPacket(RTPPacket packet)
		{
			lock (packetQueue)
			{
				if (packetQueue.Count == 0)
				{
					fillTime = DateTime.Now;
				}

				AddPacketToQueue(packet);
			}

			// Follows the marker bit of the most recently added packet, whatever its sequence
			// number.
			IsComplete = packet.Marker;

			// lastSetPacketTime is static and shared by every frame: if the clock reads at or
			// before the last stamp, the new stamp is that stamp plus one tick, keeping stamps
			// strictly increasing across instances.
			lock (timeLock)
			{
				lastPacketTime = DateTime.Now;
				if (lastSetPacketTime >= lastPacketTime)
				{
					lastSetPacketTime = lastSetPacketTime.AddTicks(1);
					lastPacketTime = lastSetPacketTime;
				}
				else
				{
					lastSetPacketTime = lastPacketTime;
				}
			}

			headerExtensionLength = -1;
		}

		public virtual void ClearPacketQueue()
		{
			lock (packetQueue)
			{
				packetQueue.Clear();
				pushedBytes = 0;
			}

			// timestamp and fillTime are left as they are; both are set again when the next first
			// packet arrives.
			lastPacketTime = DateTime.MinValue;
			isLost = false;
			frameError.Clear();
			headerExtensionLength = -1;

			IsComplete = false;
			BiggestSequenceNumber = 0;
			LowestSequenceNumber = uint.MaxValue;
			FrameTime = DateTime.MinValue;
		}

		protected void AddPacketToQueue(RTPPacket packet)
		{
			if (packetQueue.Count == 0)
			{
				timestamp = packet.Timestamp;
			}

			if (LowestSequenceNumber > packet.SequenceNumber)
			{
				LowestSequenceNumber = packet.SequenceNumber;
			}

			if (BiggestSequenceNumber < packet.SequenceNumber)
			{
				BiggestSequenceNumber = packet.SequenceNumber;
			}

			uint index = packet.SequenceNumber;
			// A number more than 1024 below the highest seen counts as wrapped past 65535: with
			// 65530 highest, packet 3 gets index 65539, which becomes the new highest.
			if (packet.SequenceNumber < BiggestSequenceNumber && BiggestSequenceNumber - packet.SequenceNumber > 1024)
			{
				index = packet.SequenceNumber + 65536u;
				if (index > BiggestSequenceNumber)
					BiggestSequenceNumber = index;
			}

			// A repeated index replaces the earlier packet, whose bytes are subtracted first so
			// pushedBytes matches the queued payloads.
			if (packetQueue.TryGetValue(index, out RTPPacket previous))
				pushedBytes -= previous.DataSize;
			packetQueue[index] = packet;

			pushedBytes += packet.DataSize;
		}

		public virtual int GetFrameContent(ref byte[] content)
		{
			int returnDataLength = 0;

			try
			{
				lock (packetQueue)
				{
					if (Check())
					{
						if (content == null || content.Length < pushedBytes)
						{
							content = new byte[(int)pushedBytes];
						}

						foreach (RTPPacket p in packetQueue.Values)
						{
							Buffer.BlockCopy(p.Data, 0, content, returnDataLength, (int)p.DataSize);
							returnDataLength += (int)p.DataSize;
							pushedBytes -= p.DataSize;
							p.Data = null;
						}
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				frameError.Add(new DepacketizationException(connParams, timestamp, ex));
			}
			finally
			{
				lock (packetQueue)
				{
					packetQueue.Clear();
				}
			}

			// frameError also holds errors from Check and from earlier calls since the last
			// ClearPacketQueue, so any of them forces the result to 0.
			if (frameError.Count > 0)
			{
				isLost = true;
				returnDataLength = 0;
			}

			return returnDataLength;
		}

		protected virtual bool Check()
		{
			if (packetQueue.Count == 0 || pushedBytes == 0)
			{
				frameError.Add(new RTPFrameContentMissingException(connParams, timestamp));
				return false;
			}

			bool returnVal = true;

			uint previousPacketSN = uint.MaxValue;
			uint packetDistance;

			foreach (RTPPacket p in packetQueue.Values)
			{
				if (previousPacketSN != uint.MaxValue && p.SequenceNumber > 0)
				{
					// uint subtraction on raw sequence numbers: previous 10 and current 13 give
					// distance 3 and the missing range "11-12"; a packet numbered 0 is not
					// compared.
					packetDistance = p.SequenceNumber - previousPacketSN;
					if (packetDistance > 1)
					{
						returnVal = false;
						string missingPacketSNRange = "";
						if (packetDistance == 2)
						{
							missingPacketSNRange = ((int)previousPacketSN + 1).ToString();
						}
						else
						{
							missingPacketSNRange = ((int)previousPacketSN + 1).ToString() + "-" + ((int)p.SequenceNumber - 1).ToString();
						}

						frameError.Add(new LogSequenceNumberMissingException(connParams.ip, SSRC, missingPacketSNRange));
					}
				}

				previousPacketSN = p.SequenceNumber;
			}

			isLost = isLost || !returnVal;

			return returnVal;
		}
	}
}
