using System;
using Peldatro.RTP;

namespace Peldatro.RTSP
{
    /// <summary>
    /// RTCP Feedback Message Packet
    /// rfc4585
    /// rfc5104
    /// </summary>
    public class RTCPPacketFM : RTCPPacket
    {
        /// <summary>
        /// Формат передачи
        /// </summary>
        private int fmt;
        /// <summary>
        /// Тип полезной нагрузки, будь то RTPFB (205) или PSFB (206)
        /// </summary>
        private int pt;

        /// <summary>
        /// Декапсулировать данные из массива байт
        /// </summary>
        /// <param name="buffer">Буфер из которого будет производиться чтение</param>
        /// <param name="offset">Смещение от начала буфера</param>
        /// <param name="length">Длина буфера</param>
        public override void ParseData(byte[] buffer, ref uint offset, int length)
        {
            // When offset is already at or past length the packet is left unchanged and no
            // exception is raised.
            if (offset < length)
            {
                try
                {

                    // First byte layout: version in the top 2 bits, padding in bit 5, FMT in the
                    // low 5 bits; e.g. 0x81 gives version 2, no padding, FMT 1.
                    this.version = (uint)(buffer[offset] >> 6);
                    this.isPadding = ((buffer[offset] >> 5) & 0x01) == 1;
                    this.fmt = buffer[offset++] & 0x1F;
                    // Only the first two header bytes are consumed; offset ends two bytes further
                    // on and the rest of the feedback packet is not read.
                    this.pt = buffer[offset++];
                }
                catch (Exception ex)
                {
                    // Any index or other failure is rethrown wrapped, so callers see one exception
                    // type for a bad feedback packet.
                    throw new FMPacketParseException(ex);
                }
            }
        }

        /// <summary>
        /// Преобразование в массив байт
        /// </summary>
        /// <param name="buffer">Буфер в который будет записан результат</param>
        /// <param name="offset">Смещение от начала буфера</param>
        public override void ToByteArray(byte[] buffer, ref uint offset)
        {
        }
    }
}
