/*
 * Rebuilds an H.265 frame from the RTP packets queued by the base RTPFrame, writing each NAL unit
 * behind a 00 00 00 01 start code. GetFrameContent reads the two-byte payload header of each
 * packet in sequence order. Fragmentation units go to ParseFragmentationUnits, which rebuilds the
 * NAL header on the start fragment and appends the fragment bodies. Types 48 and 50 are only
 * logged, and other types are copied as single NAL units. Start and end fragment counts are shared
 * across the whole frame through ref arguments and must match at the end. Per-packet failures go
 * into frameError, and any recorded error makes the call return 0.
 */
using log4net;
using System;
using System.Threading;

namespace Peldatro.RTSP
{
    /// <summary>
    /// Фрейм потока видео кодированного H.265 стандартом
    /// </summary>
    public class RTPFrame_H265 : RTPFrame
    {
        /// <summary>
        /// Used only to warn about payload types that are not reassembled.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(RTPFrame_H265));
        /// <summary>
        /// When above zero, every payload (only the first fragment of a fragmented unit) carries
        /// two extra DON bytes, which are skipped and not copied.
        /// </summary>
        private int sprop_max_don_diff;

        /// <summary>
        /// Инициализация экземпляра фрейма потока видео
        /// </summary>
        /// <param name="connParams">Параметры подключения</param>
        /// <param name="sprop_max_don_diff">Скрытое значение SPS</param>
        public RTPFrame_H265(VideoSource.ConString connParams, int sprop_max_don_diff = 0) : base(connParams)
        {
            this.sprop_max_don_diff = sprop_max_don_diff;
        }

        /// <summary>
        /// Получить содержимое фрейма
        /// </summary>
        /// <param name="content">Буфер содержимого</param>
        /// <returns>Размер содержимого в буфере</returns>
        public override int GetFrameContent(ref byte[] content)
        {
            int length = 0;

            try
            {
                lock (packetQueue)
                {
                    if (Check())
                    {
                        int level = 0;
                        int type = 0;
                        int startBitsCount = 0;
                        int stopBitsCount = 0;
                        int i = 0;

                        // Each packet adds at most 4 bytes: a single NAL unit is copied whole
                        // after its start code, and a start fragment writes 6 header bytes in
                        // place of the 3 it strips.
                        if (content.Length < pushedBytes + packetQueue.Count * 4)
                            content = new byte[pushedBytes + packetQueue.Count * 4];

                        foreach (var item in packetQueue.Values)
                        {
                            try
                            {

                                // The top bit of the payload header is the forbidden bit and must
                                // be 0.
                                if ((item.Data[0] >> 7) != 0x00)
                                    throw new Exception("Бит F должен быть равен 0.");

                                // The six bits after it are the NAL type, and the next six bits,
                                // split across both bytes, are the layer id; e.g. header bytes
                                // 0x62 0x01 give type 49 and layer 0, a fragmentation unit.
                                type = ((item.Data[0] & 0x7E) >> 1);
                                level = ((item.Data[0] & 0x01) << 5) | ((item.Data[1] & 0xF8) >> 3);

                                if (level != 0x00)
                                    throw new Exception("LayerId должен быть равен 0.");

                                int TID = item.Data[1] & 0x07;

                                switch ((byte)type)
                                {
                                    // Nothing from these packets is written to content, but their
                                    // size is still subtracted in the finally.
                                    case 48: // NAL type 48 (Type for Aggregation Packets)
                                        log.Warn($" ---- разбор пакетов фрейма H.265 типа {type} не реализован.");
                                        break;
                                    case 49: // NAL type 49 (Type for Fragmentation Units)
                                        ParseFragmentationUnits(item.Data, (int)item.DataSize, content, ref length, ref startBitsCount, ref stopBitsCount);
                                        break;
                                    case 50: // NAL type 50 (Type for Payload Content Information)
                                        log.Warn($" ---- разбор пакетов фрейма H.265 типа {type} не реализован.");
                                        break;
                                    default:
                                        // Single NAL unit: start code, the two header bytes, then
                                        // the rest of the payload; e.g. a 100-byte packet with
                                        // sprop_max_don_diff 0 adds 4 + 100 = 104 bytes.
                                        content[length++] = 0x00;
                                        content[length++] = 0x00;
                                        content[length++] = 0x00;
                                        content[length++] = 0x01;

                                        i = 0;

                                        content[length++] = item.Data[i++];
                                        content[length++] = item.Data[i++];
                                        if (sprop_max_don_diff > 0)
                                            i += 2;

                                        Buffer.BlockCopy(item.Data, i, content, length, (int)item.DataSize - i);
                                        length += (int)item.DataSize - i;
                                        break;
                                }
                            }
                            catch (Exception ex)
                            {
                                // The exception carries the type parsed for this packet, or the
                                // previous packet's type when the forbidden-bit test fails before
                                // type is set.
                                frameError.Add(new H264RTPPacketParsingException(connParams, item.SequenceNumber, item.Timestamp, type, ex));
                            }
                            finally
                            {
                                pushedBytes -= item.DataSize;
                                item.Data = null;
                            }
                        }

                        // The counts cover the whole frame, so every start fragment needs a
                        // matching end fragment; a frame cut off after its first fragment fails
                        // here.
                        if (startBitsCount != stopBitsCount)
                        {
                            frameError.Add(new StartStopBitsNotCorrespondingException(connParams, startBitsCount, stopBitsCount, timestamp));
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                frameError.Add(new FrameDepacketizationException(connParams, Peldatro.AudioVideoFormats.StreamFormat.H265, timestamp, ex));
            }
            finally
            {
                // The queue is emptied even on failure, so a frame's packets can be read only
                // once.
                lock (packetQueue)
                {
                    packetQueue.Clear();
                }
            }

            // Errors from Check or from any packet discard everything written, and the frame is
            // marked lost.
            if (frameError.Count > 0)
            {
                isLost = true;
                length = 0;
            }

            return length;
        }

        /// <summary>
        /// Handles one fragmentation-unit packet: byte 2 is the FU header, with the start bit 0x80,
        /// the end bit 0x40 and the NAL type of the fragmented unit in its low six bits.
        /// </summary>
        private void ParseFragmentationUnits(byte[] data, int dataLength, byte[] destinationArray, ref int destinationIndex, ref int startBitsCount, ref int stopBitsCount)
        {
            byte header = data[2];
            byte fuType = (byte)(data[2] & 0x3F);
            bool fuStart = (byte)(header & 0x80) == 128;
            bool fuEnd = (byte)(header & 0x40) == 64;

            if (fuStart)
                startBitsCount++;

            if (fuEnd)
                stopBitsCount++;

            // While no start fragment has been seen in this frame, a run of such fragments adds
            // one StartBitNotFoundException, since a new one is added only when the last error is
            // not already of that type; the fragment body is still copied below.
            if (startBitsCount == 0)
            {
                if (frameError.Count == 0 || !(frameError[frameError.Count - 1] is StartBitNotFoundException))
                {
                    var currCombo = "";
                    // The two payload header bytes are recorded as bit strings in the error.
                    ByteToString(data, ref currCombo, 0, 2);
                    frameError.Add(new StartBitNotFoundException(connParams, timestamp, currCombo));
                }
            }
            if (fuStart)
            {
                destinationArray[destinationIndex++] = 0;
                destinationArray[destinationIndex++] = 0;
                destinationArray[destinationIndex++] = 0;
                destinationArray[destinationIndex++] = 1;
                // Rebuilds the NAL header: mask 0x81 keeps the forbidden bit and the top layer-id
                // bit, and the FU type fills the type bits; e.g. 0x62 with FU type 19 gives 0x26,
                // while the second byte is copied unchanged.
                destinationArray[destinationIndex++] = (byte)((data[0] & 0x81) | (fuType << 1));
                destinationArray[destinationIndex++] = data[1];
            }

            // Skips the 2-byte payload header and the 1-byte FU header, plus 2 DON bytes in the
            // start fragment when sprop_max_don_diff is above 0.
            int p = 3;
            if (sprop_max_don_diff > 0 && fuStart)
                p += 2;

            // Example: a 1000-byte start fragment with no DON bytes writes 6 header bytes plus 997
            // payload bytes.
            Buffer.BlockCopy(data, p, destinationArray, destinationIndex, dataLength - p);
            destinationIndex += dataLength - p;
        }

        /// <summary>
        /// Appends each byte from start up to start + len as eight binary digits, high bit first,
        /// then a comma, stopping at the end of the array; e.g. 0x62 becomes "01100010,".
        /// </summary>
        private void ByteToString(byte[] byteArray, ref string byteString, int start, int len)
        {
            for (int i = start; i < byteArray.Length && i < start + len; i++)
            {
                byteString += ((byte)(byteArray[i] & 0x80) == 0x80 ? "1" : "0");
                byteString += ((byte)(byteArray[i] & 0x40) == 0x40 ? "1" : "0");
                byteString += ((byte)(byteArray[i] & 0x20) == 0x20 ? "1" : "0");
                byteString += ((byte)(byteArray[i] & 0x10) == 0x10 ? "1" : "0");
                byteString += ((byte)(byteArray[i] & 0x08) == 0x08 ? "1" : "0");
                byteString += ((byte)(byteArray[i] & 0x04) == 0x04 ? "1" : "0");
                byteString += ((byte)(byteArray[i] & 0x02) == 0x02 ? "1" : "0");
                byteString += ((byte)(byteArray[i] & 0x01) == 0x01 ? "1" : "0");
                byteString += ",";
            }
        }
    }
}
