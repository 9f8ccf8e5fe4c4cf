namespace Peldatro.RTP
{
    /// <summary>
    /// Goodbye packet (RFC 3550, 6.6): header with the source count, the leaving SSRCs and an
    /// optional reason. SSRC holds the first source; the rest is skipped.
    /// </summary>
    public class RTCPPacketBYE : RTCPPacket
    {
        public RTCPPacketBYE()
        {
            type = RTCPType.BYE;
        }

        public override void ParseData(byte[] buffer, ref uint offset, int length)
        {
            uint begin = offset;
            version = (uint)(buffer[offset] >> 6);
            isPadding = ((buffer[offset] >> 5) & 1) == 1;
            int count = buffer[offset] & 0x1f;
            type = (RTCPType)buffer[++offset];
            uint words = (uint)(buffer[++offset] << 8 | buffer[++offset]);
            offset++;
            if (count > 0)
                ssrc = FromByteArrayToUInt(buffer, ref offset);
            offset = begin + (words + 1) * 4;
        }

        public override void ToByteArray(byte[] buffer, ref uint offset)
        {
            buffer[offset] = (byte)(version << 6 | (isPadding ? 1 : 0) << 5 | 1);
            buffer[++offset] = (byte)type;
            buffer[++offset] = 0;
            buffer[++offset] = 1;
            offset++;
            ToByteArrayFromUInt(buffer, ref offset, ssrc);
        }
    }
}
