/*
 * Depacketizes an AAC audio frame: the packets queued by the base RTPFrame are read in sequence
 * order, each packet's AU-header section is walked to learn access-unit sizes, and the access-unit
 * bytes that follow the headers are joined into the caller's buffer. Only the mode "aac-hbr"
 * (case-insensitive) is decoded. An empty mode fails Check, and any other mode records an error.
 * Every packet is drained and the queue is cleared whatever happens, and the call returns 0
 * whenever frameError holds any entry.
 */
using System;
using System.Threading;

namespace Peldatro.RTSP
{
    public class RTPFrame_AAC: RTPFrame
    {
        /// <summary>
        /// Payload mode name, compared lower-cased; only "aac-hbr" is decoded, and a null or empty
        /// value makes Check fail before ToLower is reached.
        /// </summary>
        private string mode = "";

        public RTPFrame_AAC(VideoSource.ConString connParams, string mode): base(connParams)
        {
            this.mode = mode;
        }

        public override int GetFrameContent(ref byte[] content)
        {
            int len = 0;
            int frameSize;
            int end;
            int auSize;
            // Size in bytes of one AU header; the mode switch sets it to 2 for aac-hbr, and other
            // modes keep 8.
            int fH = 8;

            try
            {
                lock (packetQueue)
                {
                    if (Check())
                    {
                        // Allocates on the assumption that each packet loses at least 4 header
                        // bytes; a null content buffer is allocated here as well.
                        if (content == null || content.Length < pushedBytes - packetQueue.Count * 4)
                            content = new byte[pushedBytes - packetQueue.Count * 4];

                        fH = 8;

                        switch (this.mode.ToLower())
                        {
                            case "aac-hbr":
                                fH = 2;
                                break;
                            default:
                                frameError.Add(new UnknownAudioModeException(connParams, mode));
                                // Leaves the switch; the packets below are still drained so
                                // pushedBytes drops, and the recorded error marks the frame lost.
                                break;
                        }

                        foreach (RTPPacket item in packetQueue.Values)
                        {
                            int i = 0;
                            end = 0;

                            try
                            {
                                // The first two bytes give the AU-headers length in bits,
                                // big-endian, and dividing by 8 gives bytes; e.g. 0x00 0x10 is 16
                                // bits, so 2 bytes, and end = 2 + 2 = 4 is where access-unit data
                                // starts.
                                frameSize = (item.Data[i++] << 8 | item.Data[i++]) / 8;
                                end = i + frameSize;
                                // With 2-byte headers, a 2-byte header section holds one access
                                // unit; each pass reads one header and moves i to the next one.
                                for (int f = 0; f < frameSize / fH; f++)
                                {
                                    // ReadBits works on bit positions, so the byte index is
                                    // converted to bits.
                                    int index = i * 8;
                                    switch (mode.ToLower())
                                    {
                                        case "aac-hbr":
                                            {
                                                // The top 13 bits of the header are the access-unit
                                                // size, and the remaining 3 bits are read and
                                                // discarded.
                                                auSize = (int)ByteController.ReadBits(item.Data, ref index, 13);
                                                ByteController.ReadBits(item.Data, ref index, 3);
                                                i += fH;
                                                // A unit that would run past the packet data is not
                                                // copied, but end still moves past it so later units
                                                // stay aligned; e.g. end 4 and auSize 100 copy bytes
                                                // 4 to 103 only when Data holds at least 104 bytes.
                                                if (end + auSize <= item.Data.Length)
                                                {
                                                    Buffer.BlockCopy(item.Data, end, content, len, (int)auSize);
                                                    len += auSize;
                                                }
                                                end += auSize;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure in one packet is recorded and the loop goes on to the
                                // next; the finally still subtracts the packet's size and drops
                                // its data.
                                frameError.Add(new AACRTPPacketParsingException(connParams, item.SequenceNumber, item.Timestamp, ex));
                            }
                            finally
                            {
                                pushedBytes -= item.DataSize;
                                item.Data = null;
                            }
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                frameError.Add(new FrameDepacketizationException(connParams, Peldatro.AudioVideoFormats.StreamFormat.AAC, timestamp, ex));
            }
            finally
            {
                lock (packetQueue)
                {
                    packetQueue.Clear();
                }
            }

            // Any recorded error counts here, including those from Check or from earlier calls not
            // yet cleared by ClearPacketQueue, so the bytes already written are reported as 0.
            if (frameError.Count > 0)
            {
                isLost = true;
                len = 0;
            }

            return len;
        }

        protected override bool Check()
        {
            // The mode is checked before the base sequence check, so an empty mode fails without
            // gap errors being recorded.
            if (string.IsNullOrEmpty(mode))
            {
                frameError.Add(new UnknownAudioModeException(connParams, ""));
                return false;
            }
            return base.Check();
        }
    }
}
