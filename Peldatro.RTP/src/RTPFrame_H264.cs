/*
 * Rebuilds one H.264 frame from the RTP packets queued in the base class and writes it as a byte
 * stream in which every NAL unit is preceded by a 00 00 00 01 start code. GetFrameContent holds
 * the packetQueue lock while it walks the packets in queue order and picks a handler from the NAL
 * type in the low five bits of the first payload byte. Single units are copied whole, STAP-A
 * packets are split into their units, and FU-A fragments are joined back together. Faults are
 * collected in frameError rather than thrown. The queue is cleared on every exit, so each call
 * uses up the frame.
 */
using Peldatro.AudioVideoFormats;
using System;
using System.Threading;
using VideoSource;

namespace Peldatro.RTP
{
    public class RTPFrame_H264 : RTPFrame
    {
        public RTPFrame_H264(ConString connParams) : base(connParams) { }

        public override int GetFrameContent(ref byte[] content)
        {
            int len = 0;

            try
            {
                lock (packetQueue)
                {
                    if (!Check()) return 0;

                    int type = 0;
                    int startBits = 0;
                    int stopBits = 0;

                    // The buffer is reused when it is large enough and is otherwise replaced. The
                    // size leaves room beyond the raw payload for the inserted start codes: for
                    // example, three packets of 1000 bytes give 3000 * 2 + 3 * 4 = 6012 bytes.
                    if (content == null || content.Length < pushedBytes * 2 + packetQueue.Count * 4)
                        content = new byte[pushedBytes * 2 + packetQueue.Count * 4];

                    foreach (var packet in packetQueue.Values)
                    {
                        try
                        {
                            // This is nal_unit_type from the one-byte H.264 NAL header. The F and
                            // NRI bits above it are ignored here.
                            type = packet.Data[0] & 0x1F;
                            switch (type)
                            {
                                case 1: //Coded slice of a non-IDR picture
                                    content[len++] = 0x00;
                                    content[len++] = 0x00;
                                    content[len++] = 0x00;
                                    content[len++] = 0x01;
                                    // The NAL header byte is copied together with the payload
                                    // because the packet itself is the NAL unit.
                                    Buffer.BlockCopy(packet.Data, 0, content, len, (int)packet.DataSize);
                                    len += (int)packet.DataSize;
                                    break;

                                case 24: //STAP-A - Single-time aggregation packets
                                    DePacketizationSTAP_A(packet.Data, (int)packet.DataSize, ref content, ref len);
                                    break;

                                case 28: //FU-A - Fragmentation Unit
                                    DePacketizationFU_A(packet.Data, (int)packet.DataSize, ref content, ref len, ref startBits, ref stopBits);
                                    break;

                                default: //other packets
                                    content[len++] = 0x00;
                                    content[len++] = 0x00;
                                    content[len++] = 0x00;
                                    content[len++] = 0x01;
                                    Buffer.BlockCopy(packet.Data, 0, content, len, (int)packet.DataSize);
                                    len += (int)packet.DataSize;
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            // An error in one packet is recorded and the loop moves on to the next
                            // packet. Because the frame is discarded further down, the rest of the
                            // frame is still unpacked only to release its buffers and to record
                            // any further errors.
                            frameError.Add(new H264RTPPacketParsingException(connParams, packet.SequenceNumber, packet.Timestamp, type, e));
                        }
                        finally
                        {
                            // This runs even when the packet failed, so pushedBytes keeps counting
                            // only the bytes still held by packets in the queue.
                            pushedBytes -= packet.DataSize;
                            packet.Data = null; //освобождаем память
                        }
                    }

                    // Every FU-A fragment series needs one start fragment and one end fragment. A
                    // series whose end packet was lost gives counts of 1 and 0, which records an
                    // error here.
                    if (startBits != stopBits)
                        frameError.Add(new StartStopBitsNotCorrespondingException(connParams, startBits, stopBits, timestamp, SSRC));
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                frameError.Add(new FrameDepacketizationException(connParams, StreamFormat.H264 ,timestamp, e));
            }
            finally
            {
                lock (packetQueue) packetQueue.Clear(); //памяти уже освобождена
            }

            // Any entry in frameError discards the whole frame, including entries that were
            // already in the list before this call.
            if (frameError.Count > 0)
            {
                isLost = true;
                len = 0;
            }

            return len;
        }

        private void DePacketizationSTAP_A(byte[] data, int dataLength, ref byte[] destinationArray, ref int destinationIndex)
        {
            // Index 1 skips the one-byte STAP-A header. After it come repeated pairs of a 2-byte
            // big-endian size and a NAL unit.
            int byteIndex = 1;

            // For example, data [hdr, 0x00, 0x05, five bytes] has length 8. The size is 5, the
            // index moves from 3 to 8, 3 + 5 is not greater than 8 so the unit is copied, and the
            // loop ends. A size that overruns the packet stops the loop without recording an
            // error.
            while (byteIndex + 2 < dataLength)
            {
                int naluSize = (data[byteIndex++] << 8) + data[byteIndex++]; //размер NAL юнита
                if (byteIndex + naluSize > dataLength) //ошибка размера NAL юнита
                    break;

                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x01;

                Buffer.BlockCopy(data, byteIndex, destinationArray, destinationIndex, naluSize);
                destinationIndex += naluSize;
                byteIndex += naluSize;
            }
        }

        private void DePacketizationFU_A(byte[] data, int dataLength, ref byte[] destinationArray, ref int destinationIndex, ref int startBitsCount, ref int stopBitsCount)
        {
            // data[0] is the FU indicator and data[1] is the FU header: S (0x80) marks the first
            // fragment, E (0x40) marks the last, and the low five bits give the original NAL type.
            byte NalType = (byte)(data[1] & 0x1F);

            bool isStart = ((byte)(data[1] & 0x80) == 0x80);
            bool isStop = ((byte)(data[1] & 0x40) == 0x40);

            if (isStart) startBitsCount++;
            if (isStop) stopBitsCount++;

            // A fragment that arrives before any start fragment in this frame records
            // StartBitNotFoundException only once for each run. The check against the last error
            // stops repeats.
            if ((startBitsCount == 0))
            {
                if ((frameError.Count == 0) || (!(frameError[frameError.Count - 1] is StartBitNotFoundException)))
                {
                    string packetString = "";
                    ByteToString(data, ref packetString, 0, 2);

                    frameError.Add(new StartBitNotFoundException(connParams,timestamp, SSRC, packetString));
                }
            }

            /*
             * 0x1F - 0001 1111 
             * 0xE0 - 1110 0000
             */

            if (isStart)
            {
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x00;
                destinationArray[destinationIndex++] = 0x01;

                byte headerByte = data[0];
                // The original NAL header is rebuilt from the F and NRI bits of the indicator plus
                // the type from the FU header. For example, indicator 0x7C and header 0x85 give
                // 0x60 | 0x05 = 0x65.
                destinationArray[destinationIndex++] = unchecked((byte)((headerByte & 0xE0) | NalType));
            }

            // Every fragment adds its payload after the two FU bytes. Fragments after the start
            // get no start code, so they join directly onto the unit that the start fragment
            // opened.
            Buffer.BlockCopy(data, 2, destinationArray, destinationIndex, dataLength - 2);
            destinationIndex += (dataLength - 2);
        }

        private void ByteToString(byte[] byteArray, ref string byteString, int start, int len)
        {
            // Writes each byte in [start, start + len), stopping at the array's end, as eight 0/1
            // characters with the most significant bit first, followed by a comma. For example,
            // 0x85 becomes "10000101,".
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
    }
}
