/*
 * Rebuilds one H.265 frame from the queued RTP packets into start-code-separated NAL units,
 * following the same queue, lock, error and clearing path as the H.264 frame. Each packet starts
 * with a two-byte H.265 payload header: packets with a set F bit or a nonzero LayerId are
 * rejected. Type 48 aggregation packets and type 49 fragmentation units get their own parsers,
 * type 50 is logged and skipped, and any other type is treated as a single NAL unit. When
 * sprop_max_don_diff is positive, the decoding-order fields that precede units are skipped
 * throughout.
 */
using System;
using System.Net;
using System.Threading;
using Peldatro.AudioVideoFormats;
using log4net;
using VideoSource;

namespace Peldatro.RTP
{
    public class RTPFrame_H265 : RTPFrame
    {
        /// <summary>
        /// A value greater than zero means that packets carry a 2-byte DONL before the first unit
        /// (and a 1-byte DOND before later aggregated units), which are stepped over. The default
        /// of 0 means these fields are absent.
        /// </summary>
        private readonly int sprop_max_don_diff;

        public RTPFrame_H265(ConString connParams, int sprop_max_don_diff = 0) : base(connParams)
        {
            this.sprop_max_don_diff = sprop_max_don_diff;
        }

        public override int GetFrameContent(ref byte[] content)
        {
            int len = 0;

            try
            {
                lock (packetQueue)
                {
                    if (!Check())
                    {
                        return 0;
                    }

                    int type = 0;
                    int startBits = 0;
                    int stopBits = 0;

                    // This uses the same sizing as the H.264 frame: twice the queued payload bytes
                    // plus 4 for each packet, reusing the caller's array when it is large enough.
                    if (content == null || content.Length < pushedBytes * 2 + packetQueue.Count * 4)
                        content = new byte[pushedBytes * 2 + packetQueue.Count * 4];

                    foreach (var packet in packetQueue.Values)
                    {
                        try
                        {
                            // Any rejection thrown in this block is caught below, recorded against
                            // this packet, and discards the frame.
                            if ((packet.Data[0] >> 7) != 0)
                                throw new Exception("Бит F должен быть равен 0.");

                            // The type is bits 1-6 of the first byte. For example, header bytes
                            // 0x40 0x01 give type 32, LayerId 0 and TID 1.
                            type = (packet.Data[0] & 0x7E) >> 1;
                            /*
                             * LayerId должен быть равен нулю, и мы не можем получить другие маски из первого байта, так что объединим их.
                             */
                            int layerId = ((packet.Data[0] & 0x01) << 5) | ((packet.Data[1] & 0xF8) >> 3);
                            // LayerId spans the last bit of byte 0 and the top five bits of byte
                            // 1. With 0x40 0x01 this gives (0 << 5) | (0x00 >> 3) = 0, which
                            // passes.
                            if (layerId != 0)
                                throw new Exception("LayerId должен быть равен 0.");

                            int tempIdPlus1 = (packet.Data[1] & 0x07); // Значения TemporalId: 0 ... MaxTid (открытая спецификация)

                            // Формат RTP payload для H.265
                            switch (type)
                            {
                                case 48: // Пакеты агрегации
                                    ParseAggregationPackets(packet.Data, (int)packet.DataSize, content, ref len);
                                    break;

                                case 49: //Единицы фрагментации
                                    ParseFragmentationUnits(packet.Data, (int)packet.DataSize, content, ref len, ref startBits, ref stopBits);
                                    break;

                                case 50: //Сигнализация DON (Decode Order Number)
                                    // An exception thrown by logging is swallowed, so this packet
                                    // adds neither an error nor any bytes to the frame.
                                    try
                                    {
                                        log.Warn(string.Format(" ---- разбор пакетов фрейма H.265 типа {0} не реализован.", type));
                                    }
                                    catch
                                    {
                                        // ignored
                                    }
                                    break;
                                default: // single packet
                                    // For a single NAL unit the output is a start code, the two
                                    // header bytes, and then the payload with any DONL removed.
                                    // For example, a 100-byte packet with DONL becomes 4 + 2 + 96
                                    // = 102 bytes.
                                    content[len++] = 0x00;
                                    content[len++] = 0x00;
                                    content[len++] = 0x00;
                                    content[len++] = 0x01;

                                    int dataIndex = 0;
                                    content[len++] = packet.Data[dataIndex++];
                                    content[len++] = packet.Data[dataIndex++];
                                    if (sprop_max_don_diff > 0)
                                        dataIndex += 2;
                                    Buffer.BlockCopy(packet.Data, dataIndex, content, len, (int)packet.DataSize - dataIndex);
                                    len += (int)packet.DataSize - dataIndex;

                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            frameError.Add(new H264RTPPacketParsingException(connParams, packet.SequenceNumber, packet.Timestamp, type, e));
                        }
                        finally
                        {
                            pushedBytes -= packet.DataSize;
                            packet.Data = null; //освобождаем память
                        }
                    }

                    if (startBits != stopBits)
                        frameError.Add(new StartStopBitsNotCorrespondingException(connParams, startBits, stopBits, timestamp, SSRC));
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                frameError.Add(new RTP.FrameDepacketizationException(connParams, StreamFormat.H264, timestamp, e));
            }
            finally
            {
                lock (packetQueue) packetQueue.Clear();
            }


            if (frameError.Count > 0)
            {
                //В случае ошибок - поврежденный кадр отбрасываем.
                isLost = true;
                len = 0;
            }

            return len;
        }

        private void ParseAggregationPackets(byte[] data, int dataLength, byte[] destinationArray, ref int destinationIndex)
        {
            // Only the first unit carries the DONL. Each later unit is preceded by a one-byte
            // DOND, which is skipped at the top of the loop.
            int byteIndex = 2; // Пропустить PayloadHdr

            if (sprop_max_don_diff > 0)
            {
                byteIndex += 2; //DONL
            }

            bool firstUnit = true;
            // The loop runs until every byte has been consumed. A leftover byte that cannot form a
            // 2-byte size field throws, and the packet is recorded as an error.
            while (byteIndex < dataLength)
            {
                if (sprop_max_don_diff > 0 && !firstUnit)
                    byteIndex += 1; //DOND
                firstUnit = false;

                if (byteIndex + 2 > dataLength || byteIndex + 2 > data.Length)
                    throw new Exception("Неверный размер NAL юнита в пакете агрегации.");

                // The size is read as a big-endian 16-bit value. The ushort cast keeps large sizes
                // positive: for example, 0x80 0x00 gives 32768 rather than a negative number.
                int naluSize = (ushort)IPAddress.NetworkToHostOrder(BitConverter.ToInt16(data, byteIndex));
                byteIndex += 2;

                // The size must cover at least the two-byte NAL header and must fit within the
                // bytes that remain in the packet.
                if (naluSize < 2 || naluSize > dataLength - byteIndex || naluSize > data.Length - byteIndex)
                    throw new Exception("Неверный размер NAL юнита в пакете агрегации.");

                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x01;

                // For example, a unit of size 10 writes 4 + 2 + 8 = 14 output bytes and moves
                // byteIndex forward by 2 + 10.
                destinationArray[destinationIndex++] = data[byteIndex++];
                destinationArray[destinationIndex++] = data[byteIndex++];

                Buffer.BlockCopy(data, byteIndex, destinationArray, destinationIndex, naluSize - 2);
                destinationIndex += naluSize - 2;
                byteIndex += naluSize - 2;
            }
        }

        private void ParseFragmentationUnits(byte[] data, int dataLength, byte[] destinationArray, ref int destinationIndex, ref int startBitsCount, ref int stopBitsCount)
        {
            /*
             *  FU payload
             *  
             *    0 1 2 3 4 5 6 7
             *    +-+-+-+-+-+-+-+-+
             *    |S|E|  FuType   |
             *    +---------------+
             */
            byte
                Header = data[2];
            // FuType occupies the low six bits of the third byte. The first two bytes are the
            // payload header of the packet.
            byte NalType = (byte)(data[2] & 0x3F);

            bool isStart = ((byte)(Header & 0x80) == 0x80); //'b 10000000'
            bool isStop = ((byte)(Header & 0x40) == 0x40);  //'b 01000000'

            if (isStart)
                startBitsCount++;
            if (isStop)
                stopBitsCount++;

            // The StartBitNotFoundException check works the same way as for H.264 FU-A: one error
            // is recorded for each run of fragments seen before any start fragment.
            if ((startBitsCount == 0))
            {
                if (frameError.Count == 0 || !(frameError[frameError.Count - 1] is StartBitNotFoundException))
                {
                    var packetString = "";
                    ByteToString(data, ref packetString, 0, 2);
                    frameError.Add(new StartBitNotFoundException(connParams, timestamp, SSRC, packetString));
                }
            }

            if (isStart) // Если пакет с начальным битом, мы добавляем его.
            {
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x01;

                // The NAL header is rebuilt by keeping the F bit and the top LayerId bit (mask
                // 0x81) of byte 0 and putting FuType in bits 1-6, while byte 1 (the rest of
                // LayerId and TID) is copied unchanged. For example, 0x62 0x01 with FU header 0x93
                // (S set, type 19) gives 0x26 0x01.
                destinationArray[destinationIndex++] = (byte)((data[0] & 0x81) | (NalType << 1));
                destinationArray[destinationIndex++] = data[1];
            }

            // Payload starts after the payload header and the FU header. Only the start fragment
            // carries a DONL, so the 2 extra bytes are skipped only in that case.
            int offsetData = 3;
            if (sprop_max_don_diff > 0 && isStart)
                offsetData += 2;
            Buffer.BlockCopy(data, offsetData, destinationArray, destinationIndex, dataLength - offsetData);
            destinationIndex += (dataLength - offsetData);
        }

        /// <summary>
        /// Writes each byte in range as eight 0/1 characters with the most significant bit first,
        /// followed by a comma. It is used only to describe the first two bytes in a
        /// StartBitNotFoundException.
        /// </summary>
        private void ByteToString(byte[] byteArray, ref string byteString, int start, int len)
        {
            for (int i = start; i < byteArray.Length && i < (start + len); i++)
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
        /// <summary>
        /// This is a single logger shared by all instances and named after the declaring type. It
        /// is used only for the skipped type 50 packets.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
