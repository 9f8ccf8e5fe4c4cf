/*
 * Rebuilds an H.264 Annex B byte stream from the RTP packets queued for one frame, with each NAL
 * unit preceded by a 00 00 00 01 start code. GetFrameContent walks the queue under its lock and
 * reads each payload's NAL type. Depending on that type, it copies a single NAL unit, splits an
 * aggregation packet through DePacketizationSTAP_A, or appends a fragment through
 * DePacketizationFU_A. Both helpers advance the caller's write index by ref, and the fragment
 * helper counts start and end flags so that unmatched fragments can be detected. Any error in
 * frameError marks the frame lost and makes its length zero.
 */
using System;

using VideoSource;


namespace Peldatro.RTSP
{
	public class RTPFrame_H264 : RTPFrame
	{
		private byte[] pic_parameter_set_nal_unit;
		private byte[] seq_parameter_set_nal_unit;

		public RTPFrame_H264(ConString connParams, byte [] seq_parameter_set_nal_unit, byte [] pic_parameter_set_nal_unit):
			base(connParams) 
		{
			this.seq_parameter_set_nal_unit = seq_parameter_set_nal_unit;
			this.pic_parameter_set_nal_unit = pic_parameter_set_nal_unit;
		}

		/// <summary>
		/// Возвращает данные фрейма в формате H.264 с начальными кодами. Сначала выполняются все проверки на корректность фрейма.
		/// </summary>
		/// <param name="content"></param>
		/// <returns>Размер данных фрейма в байтах</returns>
		public override int GetFrameContent(ref byte[] content)
		{
			// Stays 0 when Check fails or anything goes wrong, so a caller gets 0 for an unusable
			// frame.
			int retLength = 0;
			try
			{
				// The lock is held for the whole pass, so code that also locks packetQueue is kept
				// out while payloads are copied and pushedBytes falls.
				lock (packetQueue)
				{
					if (Check())
					{
						int type;
						int startBitsCount;
						int stopBitsCount;

						// The fragment counters span all packets of the frame, so a start flag in
						// one packet is matched against an end flag in a later one.
						startBitsCount = stopBitsCount = type = 0;
						// Each NAL unit gains a 4-byte start code; an aggregated unit may at most
						// double its bytes, so twice the payload plus 4 per packet is reserved.
						if (content == null || content.Length < pushedBytes*2 + packetQueue.Count*4)
							content = new byte[pushedBytes*2 + packetQueue.Count*4];
						foreach (RTPPacket packet in packetQueue.Values)
						{
							try
							{
								// The NAL type is the low five bits of the first payload byte; for
								// example, a first byte of 0x7C gives 28.
								type = (packet.Data[0] & 0x1F);
								switch (type)
								{
									// A whole NAL unit is written as a start code followed by the
									// payload, NAL header byte included.
									case (int)H264NALUnitType.Coded_slice_of_a_non_IDR_picture:
										content[retLength++] = 0x00;
										content[retLength++] = 0x00;
										content[retLength++] = 0x00;
										content[retLength++] = 0x01;
										System.Buffer.BlockCopy(packet.Data, 0, content, retLength, (int)packet.DataSize);
										retLength += (int)packet.DataSize;
										break;
									case (int)H264NALUnitType.STAP_A:
										DePacketizationSTAP_A(packet.Data, (int)packet.DataSize, ref content, ref retLength);
										break;
									case (int)H264NALUnitType.FU_A:
										DePacketizationFU_A(packet.Data, (int)packet.DataSize, ref content, ref retLength, ref startBitsCount, ref stopBitsCount);
										break;
									default:
										content[retLength++] = 0x00;
										content[retLength++] = 0x00;
										content[retLength++] = 0x00;
										content[retLength++] = 0x01;
										System.Buffer.BlockCopy(packet.Data, 0, content, retLength, (int)packet.DataSize);

										retLength += (int)packet.DataSize;
										break;
								}
							}
							catch (Exception ex)
							{
								// A failing packet is recorded and skipped, and later packets are
								// still copied, but the recorded error zeroes the final result.
								frameError.Add(new H264RTPPacketParsingException(connParams, packet.SequenceNumber, packet.Timestamp, type, ex));
							}
							finally
							{
								// Runs for every packet, parsed or not, so pushedBytes drops by
								// exactly the payload sizes drained.
								pushedBytes -= packet.DataSize;
								packet.Data = null;
							}
						}
						// Unequal counts mean a fragmented unit was opened without being closed,
						// or the reverse; for example, two start flags and one end flag.
						if (startBitsCount != stopBitsCount)
						{
							frameError.Add(new StartStopBitsNotCorrespondingException(connParams, startBitsCount, stopBitsCount, timestamp));
						}
					}
				} //lock
			}
			catch (System.Threading.ThreadAbortException)
			{ }
			catch (Exception ex)
			{
				// Failures outside the per-packet handler, such as in Check or the buffer
				// allocation, are charged to the whole frame.
				frameError.Add(new FrameDepacketizationException(connParams, StreamFormat.H264, timestamp, ex));
			}
			finally
			{
				lock (packetQueue)
				{
					// The queue is emptied on every exit path, so the next frame starts with no
					// packets.
					packetQueue.Clear();
				}
			}

			// frameError is not cleared here, so errors from the fragment helper, or any present
			// before this call, also mark the frame lost.
			if(frameError.Count>0)
			{
				isLost = true;
				retLength = 0;
			}

			return retLength;
		}

		/// <summary>
		/// After the header byte, each unit is a 16-bit big-endian size followed by that many
		/// bytes, and each gets its own start code; for example, a header byte, then 00 05 and five
		/// bytes, then 00 03 and three bytes yields units of 5 and 3 bytes.
		/// </summary>
		private void DePacketizationSTAP_A(byte[] data, int dataLength, ref byte[] destinationArray, ref int destinationIndex)
		{
			int sourceIndex = 1;
			int nalSize;

			while (sourceIndex + 2 < dataLength)  // +2 чтобы не выйти за границу массива
			{
				nalSize = (data[sourceIndex++] << 8) | data[sourceIndex++];
				// A size that runs past the payload end stops the split without recording an
				// error, and units already copied stay in the output.
				if ((sourceIndex + nalSize) > dataLength)
					return;

				destinationArray[destinationIndex++] = 0x00;
				destinationArray[destinationIndex++] = 0x00;
				destinationArray[destinationIndex++] = 0x00;
				destinationArray[destinationIndex++] = 0x01;
				System.Buffer.BlockCopy(data, sourceIndex, destinationArray, destinationIndex, nalSize);
				destinationIndex += nalSize;
				sourceIndex += nalSize;
			}
		}

		/// <summary>
		/// Byte 1 is the fragment header: 0x80 marks the first fragment, 0x40 marks the last, and
		/// the low five bits carry the original NAL type. Every fragment appends its bytes after
		/// the first two, joined in the order the queue yields them.
		/// </summary>
		private void DePacketizationFU_A(byte[] data, int dataLength, ref byte[] destinationArray, ref int destinationIndex, ref int startBitsCount, ref int stopBitsCount)
		{
			// https://www.opentechinfo.com/h264-nal-unit-packetization-types-stap-mtap-fu-a-network/
			byte fuHeader = data[1];
			bool startBit = (byte)(fuHeader & 0x80) == 0x80;
			bool stopBit = (byte)(fuHeader & 0x40) == 0x40;
			if (startBit) startBitsCount++;
			if (stopBit) stopBitsCount++;
			// If no start flag has been seen yet in this frame, the unit's beginning is missing;
			// the error is added only if the latest error is not already of this kind.
			if (startBitsCount == 0)
			{
				if (frameError.Count == 0 || !(frameError[frameError.Count - 1] is StartBitNotFoundException))
				{
					string dataStr = "";
					ByteToString(data, ref dataStr, 0, 2);
					frameError.Add(new StartBitNotFoundException(connParams, timestamp, dataStr));
				}
			}
			if (startBit)
			{
				destinationArray[destinationIndex++] = 0;
				destinationArray[destinationIndex++] = 0;
				destinationArray[destinationIndex++] = 0;
				destinationArray[destinationIndex++] = 1;

				byte byteSps;
				byteSps = data[0];
				// The rebuilt NAL header keeps the top three bits (forbidden bit and NRI) of byte
				// 0 and takes the type from the fragment header; for example, 0x7C and 0x85 give
				// 0x60 | 0x05 = 0x65.
				destinationArray[destinationIndex++] = (byte)((byte)(byteSps & 224/*0xE0*/) | (byte)(fuHeader & 31/*0x1F*/));

			}
			System.Buffer.BlockCopy(data, 2, destinationArray, destinationIndex, dataLength-2);
			destinationIndex = destinationIndex + (dataLength-2);
		}


		/// <summary>
		/// Appends up to len bytes from start, stopping at the array end, as eight 0/1 characters
		/// per byte, most significant bit first, each followed by a comma; for example, 0x7C, 0x85
		/// gives "01111100,10000101,".
		/// </summary>
		private void ByteToString(byte[] byteArray, ref string byteString, int start, int len)
		{
			for (int i = start; i < byteArray.Length && i < start + len; i++)
			{
				byteString += (byte)(byteArray[i] & 0x80) == 0x80 ? "1" : "0";
				byteString += (byte)(byteArray[i] & 0x40) == 0x40 ? "1" : "0";
				byteString += (byte)(byteArray[i] & 0x20) == 0x20 ? "1" : "0";
				byteString += (byte)(byteArray[i] & 0x10) == 0x10 ? "1" : "0";
				byteString += (byte)(byteArray[i] & 0x08) == 0x08 ? "1" : "0";
				byteString += (byte)(byteArray[i] & 0x04) == 0x04 ? "1" : "0";
				byteString += (byte)(byteArray[i] & 0x02) == 0x02 ? "1" : "0";
				byteString += (byte)(byteArray[i] & 0x01) == 0x01 ? "1" : "0";
				byteString += ",";
			}
		}
	}
}
