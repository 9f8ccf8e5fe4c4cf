/*
 * Reads and writes the fixed part of an RTCP sender report: header, SSRC, the NTP timestamp as
 * integer and fraction words, the RTP timestamp, and the packet and octet counts. Reading jumps to
 * the end given by the length field, and writing produces only the 28-byte fixed part.
 */
namespace Peldatro.RTP
{
    /// <summary>
    /// Sender report (RFC 3550, 6.4.1): header, sender SSRC, NTP and RTP timestamps, sender's
    /// packet and octet counts, then report blocks.
    /// </summary>
    public class RTCPPacketSR : RTCPPacket
    {
        public uint NtpTimestampIntegerPart { get; set; }
        public uint NtpTimestampFractionPart { get; set; }
        public uint RTPTimestamp { get; set; }

        /// <summary>
        /// Filled by ParseData and written back unchanged by ToByteArray; no other member here sets
        /// them.
        /// </summary>
        private uint packetCount;
        private uint octetCount;

        public RTCPPacketSR()
        {
            type = RTCPType.SR;
        }

        public override void ParseData(byte[] buffer, ref uint offset, int length)
        {
            uint begin = offset;
            version = (uint)(buffer[offset] >> 6);
            // The low five bits of the first octet, the report-block count, are not read.
            isPadding = ((buffer[offset] >> 5) & 1) == 1;
            type = (RTCPType)buffer[++offset];
            uint words = (uint)(buffer[++offset] << 8 | buffer[++offset]);
            offset++;
            ssrc = FromByteArrayToUInt(buffer, ref offset);
            NtpTimestampIntegerPart = FromByteArrayToUInt(buffer, ref offset);
            NtpTimestampFractionPart = FromByteArrayToUInt(buffer, ref offset);
            RTPTimestamp = FromByteArrayToUInt(buffer, ref offset);
            packetCount = FromByteArrayToUInt(buffer, ref offset);
            octetCount = FromByteArrayToUInt(buffer, ref offset);
            // Report blocks and profile extensions are not kept: the packet ends where its length
            // field (32-bit words minus one) says.
            offset = begin + (words + 1) * 4;
        }

        public override void ToByteArray(byte[] buffer, ref uint offset)
        {
            // The low five bits stay zero, declaring no report blocks.
            buffer[offset] = (byte)(version << 6 | (isPadding ? 1 : 0) << 5);
            buffer[++offset] = (byte)type;
            buffer[++offset] = 0;
            // Length 6 means (6 + 1) * 4 = 28 bytes: the 4-byte header plus six 4-byte fields.
            buffer[++offset] = 6;
            offset++;
            ToByteArrayFromUInt(buffer, ref offset, ssrc);
            ToByteArrayFromUInt(buffer, ref offset, NtpTimestampIntegerPart);
            ToByteArrayFromUInt(buffer, ref offset, NtpTimestampFractionPart);
            ToByteArrayFromUInt(buffer, ref offset, RTPTimestamp);
            ToByteArrayFromUInt(buffer, ref offset, packetCount);
            ToByteArrayFromUInt(buffer, ref offset, octetCount);
        }
    }
}
