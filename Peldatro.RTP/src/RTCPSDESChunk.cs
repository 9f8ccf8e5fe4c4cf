namespace Peldatro.RTP
{
    /// <summary>
    /// One SDES chunk (RFC 3550, 6.5): the source's SSRC, then its items, ended by a null octet and
    /// padded to a 32-bit boundary. Items read from the wire are skipped.
    /// </summary>
    public class RTCPSDESChunk
    {
        public uint SSRC { get; set; }

        public void ParseData(byte[] buffer, ref uint offset)
        {
            uint begin = offset;
            SSRC = (uint)(buffer[offset] << 24 | buffer[offset + 1] << 16 | buffer[offset + 2] << 8 | buffer[offset + 3]);
            offset += 4;
            // Each item is a type octet, a length octet and the text.
            while (buffer[offset] != 0)
                offset += 2u + buffer[offset + 1];
            offset++;
            while ((offset - begin) % 4 != 0)
                offset++;
        }

        public void ToByteArray(byte[] buffer, ref uint offset)
        {
            buffer[offset++] = (byte)(SSRC >> 24);
            buffer[offset++] = (byte)(SSRC >> 16);
            buffer[offset++] = (byte)(SSRC >> 8);
            buffer[offset++] = (byte)SSRC;
            // No items: the terminating null octet plus padding to the 32-bit boundary.
            for (int i = 0; i < 4; i++)
                buffer[offset++] = 0;
        }
    }
}
