/*
 * Parses and writes an RTCP APP packet whose first octet packs the version, padding flag and a
 * five-bit subtype. After the type, the 16-bit length and the SSRC, the bytes up to the packet end
 * are kept unparsed in nameAndData.
 */
using System;

namespace Peldatro.RTP
{
    /// <summary>
    /// Application-defined packet (RFC 3550, 6.7): header with the subtype, SSRC, a four-character
    /// name and application data.
    /// </summary>
    public class RTCPPacketAPP : RTCPPacket
    {
        private int subtype;
        private byte[] nameAndData = new byte[4];

        public RTCPPacketAPP()
        {
            type = RTCPType.APP;
        }

        public override void ParseData(byte[] buffer, ref uint offset, int length)
        {
            uint begin = offset;
            version = (uint)(buffer[offset] >> 6);
            isPadding = ((buffer[offset] >> 5) & 1) == 1;
            subtype = buffer[offset] & 0x1f;
            type = (RTCPType)buffer[++offset];
            uint words = (uint)(buffer[++offset] << 8 | buffer[++offset]);
            offset++;
            ssrc = FromByteArrayToUInt(buffer, ref offset);
            // The length field counts 32-bit words minus one, so words = 2 gives end = begin + 12,
            // leaving 12 - 8 = 4 bytes after the header and SSRC.
            uint end = begin + (words + 1) * 4;
            nameAndData = new byte[end - offset];
            Buffer.BlockCopy(buffer, (int)offset, nameAndData, 0, nameAndData.Length);
            offset = end;
        }

        public override void ToByteArray(byte[] buffer, ref uint offset)
        {
            // One word for the SSRC plus nameAndData rounded up to whole words: 6 bytes give 1 + 9
            // / 4 = 3, and the final step moves offset from begin + 8 by 3 * 4 - 4 = 8 to begin +
            // 16.
            uint words = (uint)(1 + (nameAndData.Length + 3) / 4);
            buffer[offset] = (byte)(version << 6 | (isPadding ? 1 : 0) << 5 | subtype);
            buffer[++offset] = (byte)type;
            buffer[++offset] = (byte)(words >> 8);
            buffer[++offset] = (byte)words;
            offset++;
            ToByteArrayFromUInt(buffer, ref offset, ssrc);
            Buffer.BlockCopy(nameAndData, 0, buffer, (int)offset, nameAndData.Length);
            offset += words * 4 - 4;
        }
    }
}
