/*
 * Depacketizes AAC sent in AAC-hbr mode, where each packet starts with a 16-bit AU-headers length
 * in bits, then two-byte AU headers with a 13-bit unit size and 3-bit index, then the access units
 * back to back. GetFrameContent copies only the access-unit bytes into one buffer, and Check first
 * requires a mode string. CreateAUHeaderSectionForSingleFrame builds the four-byte header section
 * for one unit.
 */
using System;
using Peldatro.SDP;
using VideoSource;
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using log4net;



namespace Peldatro.RTP
{
    public class RTPFrame_AAC : RTPFrame
    {
        private string mode = "";

        public RTPFrame_AAC(ConString connParams, string mode) : base(connParams)
        {
            this.mode = mode;
        }

        public override int GetFrameContent(ref byte[] content)
        {
            int returnDataLength = 0;

            try
            {
                lock (packetQueue)
                {
                    if (Check())
                    {
                        // Reserves the payload total less four bytes per packet, the length field
                        // plus one AU header: packets of 500 and 300 bytes give 800 - 8 = 792.
                        if (content == null || content.Length < pushedBytes - (packetQueue.Count * 4))
                        {
                            content = new byte[pushedBytes - (packetQueue.Count * 4)];
                        }

                        int pos;
                        int auDataStartPos;
                        int bitPos;
                        int headerLen;
                        int auDataSectionLen;
                        int aduHeaderLen = 0;
                        // Any other mode is recorded as an error and returns 0 at once; the
                        // finally block still clears the queue.
                        if (mode.ToLower() == "aac-hbr")
                        {
                            aduHeaderLen = 2;
                        }
                        else
                        {
                            frameError.Add(new UnknownAudioModeException(connParams, mode));
                            pushedBytes = 0;
                            isLost = true;
                            return 0;
                        }

                        foreach (RTPPacket p in packetQueue.Values)
                        {
                            pos = auDataStartPos = 0;
                            try
                            {
                                // The length is in bits: 0x00 0x10 means 16 bits, so headerLen =
                                // 2, one AU header, and units start at byte 4.
                                headerLen = (p.Data[pos++] << 8 | p.Data[pos++]) / 8;
                                
                                auDataStartPos = pos + headerLen;

                                // headerLen / 2 headers are read, so an odd leftover byte is
                                // dropped by the integer division.
                                for (int i = 0; i < headerLen / aduHeaderLen; i++)
                                {
                                    bitPos = pos * 8;
                                    if (mode.ToLower() == "aac-hbr")
                                    {
                                        auDataSectionLen = (int)ByteController.ReadBits(p.Data, ref bitPos, 13);
                                        ByteController.ReadBits(p.Data, ref bitPos, 3); // auIndex
                                        pos += aduHeaderLen;

                                        // A unit running past the packet end is not copied, yet
                                        // auDataStartPos still moves past it, so later units keep
                                        // their positions.
                                        if (auDataStartPos + auDataSectionLen <= p.Data.Length)
                                        {
                                            Buffer.BlockCopy(p.Data, auDataStartPos, content, returnDataLength, auDataSectionLen);
                                            returnDataLength += auDataSectionLen;
                                        }

                                        auDataStartPos += auDataSectionLen;
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A failure is recorded for this packet and the loop goes on; the
                                // frame still ends up lost with length 0.
                                frameError.Add(new AACRTPPacketParsingException(connParams, p.SequenceNumber, p.Timestamp, ex));
                            }
                            finally
                            {
                                // Runs on success and failure alike, so each packet's bytes are
                                // counted off and its data released.
                                pushedBytes -= p.DataSize;
                                p.Data = null;
                            }
                        }
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                frameError.Add(new FrameDepacketizationException(connParams, StreamFormat.AAC, timestamp, ex));
            }
            finally
            {
                lock (packetQueue)
                {
                    packetQueue.Clear();
                }
            }

            if (frameError.Count > 0)
            {
                isLost = true;
                returnDataLength = 0;
            }

            return returnDataLength;
        }

        protected override bool Check()
        {
            if (string.IsNullOrEmpty(mode))
            {
                frameError.Add(new UnknownAudioModeException(connParams, ""));
                return false;
            }

            return base.Check();
        }

        /// <summary>
        /// Declares 16 bits of headers and one AU header with index 0: frameLength 371 gives 0x0B
        /// and (19 &lt;&lt; 3) = 0x98, and reading 13 bits from 0x0B98 gives 371 back. Only lengths
        /// up to 8191 fit.
        /// </summary>
        public static byte[] CreateAUHeaderSectionForSingleFrame(int frameLength)
        {
            return new byte[]
            {
                0x00,
                0x10,
                (byte)(frameLength >> 5),
                (byte)((frameLength & 0x1F) << 3)
            };
        }
    }
}
