/*
 * Takes the assembled G.726 frame from the base class and rearranges the bits inside it in a
 * layout chosen by the bit rate. Rates of 16, 24, 32 and 40 kbit/s carry 2-, 3-, 4- and 5-bit
 * codes; any other rate leaves the bytes as they are. For the four known rates, content is
 * replaced with a new array of the same length. Errors are stored in frameError instead of being
 * thrown.
 */
using System;
using System.Threading;
using VideoSource;
using Peldatro.SDP;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;

namespace Peldatro.RTSP
{
    /// <summary>
    /// Формат - G726ХХ
    /// Источник данных - Rtp
    /// Сборка фрейма - по SSRC и временной метке
    /// </summary>
    public class RTPFrame_G726 : RTPFrame
    {
        /// <summary>
        /// bitrate goes into the inherited Bitrate property, in bits per second (e.g. 32000), and
        /// selects the repacking in GetFrameContent.
        /// </summary>
        public RTPFrame_G726(ConString connParams, int bitrate)
            : base(connParams)
        {
            Bitrate = bitrate;
        }

        public override int GetFrameContent(ref byte[] content)
        {
            int result = 0;

            try
            {
                // The base class fills content and returns its byte count. That count is returned
                // unchanged, and outp is allocated at that length.
                result = base.GetFrameContent(ref content);

                int i = result;
                int j = 0;

                byte[] outp = new byte[i];

                switch (this.Bitrate)
                {
                    case 16000:
                        // Reverses the order of the four 2-bit fields in each byte; 0x1B (00 01 10
                        // 11) becomes 0xE4 (11 10 01 00).
                        while (i > 0)
                        {
                            outp[j] = (byte)(((content[j] & 0x03) << 6) |
                                             ((content[j] & 0x0C) << 2) |
                                             ((content[j] & 0x30) >> 2) |
                                             ((content[j] & 0xC0) >> 6));
                            j++; i--;
                        }
                        break;

                    case 24000:
                        // Only whole 3-byte groups (24 bits, eight 3-bit codes) are converted. A
                        // 10-byte frame converts groups at 0, 3 and 6, and the last byte of outp
                        // stays zero.
                        while (i > 2)
                        {
                            byte b1 = content[j];
                            byte b2 = content[j + 1];
                            byte b3 = content[j + 2];

                            // Each of the 24 input bits lands in exactly one output bit; e.g. the
                            // low three bits of b1 become the top three bits of the first output
                            // byte.
                            outp[j] = (byte)(((b1 & 0x07) << 5) |
                                             ((b1 & 0x38) >> 1) |
                                             ((b2 & 0x01) << 1) |
                                             ((b1 & 0x80) >> 7));

                            outp[j + 1] = (byte)(((b1 & 0x40) << 1) |
                                                 ((b2 & 0x0E) << 3) |
                                                 ((b2 & 0x70) >> 3) |
                                                 ((b3 & 0x02) >> 1));

                            outp[j + 2] = (byte)(((b3 & 0x01) << 7) |
                                                 ((b2 & 0x80) >> 1) |
                                                 ((b3 & 0x1C) << 1) |
                                                 ((b3 & 0xE0) >> 5));

                            j += 3;
                            i -= 3;
                        }
                        break;

                    case 32000:
                        while (i > 0)
                        {
                            // Swaps the two nibbles of each byte; 0x12 becomes 0x21.
                            outp[j] = (byte)(((content[j] & 0x0F) << 4) |
                                             ((content[j] & 0xF0) >> 4));
                            j++; i--;
                        }
                        break;

                    case 40000:
                        // Only whole 5-byte groups (40 bits, eight 5-bit codes) are converted. A
                        // 12-byte frame converts groups at 0 and 5 and leaves the last 2 bytes of
                        // outp zero.
                        while (i > 4)
                        {
                            byte b1 = content[j];
                            byte b2 = content[j + 1];
                            byte b3 = content[j + 2];
                            byte b4 = content[j + 3];
                            byte b5 = content[j + 4];

                            // Each of the 40 input bits lands in exactly one output bit across the
                            // five output bytes.
                            outp[j] = (byte)(((b1 & 0x1F) << 3) |
                                             ((b2 & 0x03) << 1) |
                                             ((b1 & 0x80) >> 7));

                            outp[j + 1] = (byte)(((b1 & 0x60) << 1) |
                                                 ((b2 & 0x7C) >> 1) |
                                                 ((b3 & 0x08) >> 3));

                            outp[j + 2] = (byte)(((b3 & 0x07) << 5) |
                                                 ((b2 & 0x80) >> 3) |
                                                 ((b4 & 0x01) << 3) |
                                                 ((b3 & 0xE0) >> 5));

                            outp[j + 3] = (byte)(((b3 & 0x10) << 3) |
                                                 ((b4 & 0x3E) << 1) |
                                                 ((b5 & 0x06) >> 1));

                            outp[j + 4] = (byte)(((b5 & 0x01) << 7) |
                                                 ((b4 & 0xC0) >> 1) |
                                                 ((b5 & 0xF8) >> 3));

                            j += 5;
                            i -= 5;
                        }
                        break;
                    default:
                        // Unknown rates pass the base output through untouched.
                        outp = content;
                        break;
                }

                // From here on, content refers to the new array. If an exception was caught
                // earlier, content and result keep what the base call set.
                content = outp;
            }
            catch (ThreadAbortException) { }
            catch (Exception exp)
            {
                this.frameError.Add(new FrameDepacketizationException(this.connParams, StreamFormat.G726, timestamp, exp));
            }

            return result;
        }
    }
}
