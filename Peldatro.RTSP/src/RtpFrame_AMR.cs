/*
 * Turns one queued RTP packet of octet-aligned AMR audio into a run of speech frames, each led by
 * a one-byte header. The constructor keeps the format parameters. Check rejects setups the parser
 * cannot handle before GetFrameContent reads the first queued packet. Parsing errors are stored in
 * frameError rather than thrown.
 */
using System;
using System.Linq;
using System.Threading;
using VideoSource;
using Peldatro.SDP;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;

namespace Peldatro.RTSP
{
    /// <summary>
    /// Формат - AMR
    /// Техническое описание - RFC4867
    /// Источник данных - Rtp 
    /// Сборка фрейма - по SSRC и временной метке
    /// </summary>
    public class RTPFrame_AMR : RTPFrame
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RTPFrame_AMR));

        /// <summary>
        /// Set through an as-cast of the constructor argument; Check reads OctetAlign and Crc from
        /// it.
        /// </summary>
        private AmrSpecificParameters amrSpecificParameters;

        public RTPFrame_AMR(ConString connParams, object specificParameters)
            : base(connParams)
        {
            // A missing parameter object throws before any field is set.
            if (specificParameters == null)
            {
                throw new FormatSpecificParametersMissingException(connParams, StreamFormat.AMR);
            }

            this.amrSpecificParameters = specificParameters as AmrSpecificParameters;
        }

        /// <summary>
        /// Returns the number of bytes written to content. It returns 0 when Check fails, when no
        /// speech frame is found, or when an exception is caught before the first frame is written.
        /// </summary>
        public override int GetFrameContent(ref byte[] content)
        {
            int result = 0;

            try
            {
                if (Check())
                {
                    // Check rejects more than one queued packet, so the frame is the first
                    // packet's payload. Its byte 0 is the CMR byte and the ToC list starts at byte
                    // 1.
                    byte[] payload = packetQueue.First().Value.Data;

                    // The scan stops at the first ToC byte whose top bit is clear, or at the
                    // payload end, so j ends as the count of ToC entries in payload[1..j].
                    // Example: 0xBC, 0x3C after the CMR byte gives j = 2.
                    int j = 1;

                    while (j < payload.Length && (payload[j] & 0x80) != 0) j++;

                    int frameLength;
                    int f = 1;

                    int cmr, q;
                    // k starts at the first speech byte, just past the ToC list; with j = 2 that
                    // is payload[3].
                    int k = f + j;

                    for (int p = 0; p < j; p++)
                    {
                        frameLength = 0;
                        q = payload[f + p];
                        // cmr takes bits 6..3 of the ToC byte, which select the frame size.
                        // Example: 0xBC >> 3 = 0x17, and 0x17 & 0x0F = 7, giving 31 bytes.
                        cmr = (q >> 3) & 0x0F;

                        switch (cmr)
                        {
                            case 0: //4.75
                                frameLength = 12;
                                break;
                            case 1: //5.15
                                frameLength = 13;
                                break;
                            case 2: //5.9
                                frameLength = 15;
                                break;
                            case 3: //6.7
                                frameLength = 17;
                                break;
                            case 4: //7.4
                                frameLength = 19;
                                break;
                            case 5: //7.95
                                frameLength = 20;
                                break;
                            case 6: //10.2
                                frameLength = 26;
                                break;
                            case 7: //12.2
                                frameLength = 31;
                                break;
                            case 8: //SID, its 5 data bytes are skipped
                                k += 5;
                                break;
                            // No-data and reserved types are logged and skipped without
                            // moving k.
                            default:
                                log.Error(string.Format("Неожиданное значение FT-битов ({0}) для формата AMR аудио от устройства {1}", cmr, this.connParams.ip)); 
                                break;
                        }

                        if (frameLength > 0)
                        {
                            // Sized once for the whole payload minus the CMR byte. This is enough
                            // because each frame's header byte stands in for its ToC byte.
                            if (content == null || content.Length < (payload.Length - 1))
                                content = new byte[payload.Length - 1];

                            // The mask 0x7C keeps only the FT and Q bits, so 0xBC becomes 0x3C.
                            // Each frame then takes frameLength + 1 bytes; the two 12.2 frames
                            // above give result = 64.
                            content[result] = (byte)(q & 0x7C);
                            Buffer.BlockCopy(payload, k, content, ++result, frameLength);
                            result += frameLength;
                            k += frameLength;
                        }
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception exp)
            {
                // The exception is wrapped with the frame timestamp, and the byte count written so
                // far is still returned.
                this.frameError.Add(new FrameDepacketizationException(this.connParams, StreamFormat.AMR, timestamp, exp));
            }

            return result;
        }

        protected override bool Check()
        {
            // Tested in order: the base checks, octet_align equal to 1, crc equal to 0, then a
            // single queued packet. The first failure logs and returns false.
            bool result = base.Check();

            if (result)
            {
                if (this.amrSpecificParameters.OctetAlign != 1)
                {
                    log.Error(string.Format("Неожиданное значение octet_align ({0}) для формата AMR аудио от устройства {1}", amrSpecificParameters.OctetAlign, this.connParams.ip));
                    result = false;
                }
                else if (this.amrSpecificParameters.Crc != 0)
                {
                    log.Error(string.Format("Неожиданное значение crc ({0}) для формата AMR аудио от устройства {1}", amrSpecificParameters.Crc, this.connParams.ip));
                    result = false;
                }
                else if (packetQueue.Count > 1)
                {
                    log.Error(string.Format("Неожиданное количество пакетов ({0}) для формата AMR аудио от устройства {1}", packetQueue.Count, this.connParams.ip));
                    result = false;
                }
            }

            return result;
        }


    }
}
