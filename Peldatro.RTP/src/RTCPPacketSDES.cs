/*
 * Parses an RTCP SDES packet by reading as many chunks as its five-bit count gives, and takes the
 * packet SSRC from the first chunk. Writing emits the stored chunks after a header whose length is
 * filled in last, once the chunks' total size is known.
 */
using System.Collections.Generic;

namespace Peldatro.RTP
{
    /// <summary>
    /// Source description packet (RFC 3550, 6.5): header with the chunk count, then the chunks.
    /// </summary>
    public class RTCPPacketSDES : RTCPPacket
    {
        private readonly List<RTCPSDESChunk> chunks = new List<RTCPSDESChunk>();

        public RTCPPacketSDES()
        {
            type = RTCPType.SDES;
        }

        public void AddChunk(RTCPSDESChunk chunk)
        {
            chunks.Add(chunk);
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
            // Any failure while reading a chunk, including running past the buffer, is rethrown as
            // SDESPacketParseException wrapping the original exception.
            try
            {
                for (int i = 0; i < count; i++)
                {
                    var chunk = new RTCPSDESChunk();
                    chunk.ParseData(buffer, ref offset);
                    chunks.Add(chunk);
                }
            }
            catch (System.Exception e)
            {
                throw new SDESPacketParseException(e);
            }
            if (chunks.Count > 0)
                ssrc = chunks[0].SSRC;
            // The end comes from the length field, not from where the last chunk stopped, so any
            // trailing bytes are stepped over.
            offset = begin + (words + 1) * 4;
        }

        public override void ToByteArray(byte[] buffer, ref uint offset)
        {
            uint begin = offset;
            // The count is masked to five bits, so 32 chunks would write a count of 0.
            buffer[offset] = (byte)(version << 6 | (isPadding ? 1 : 0) << 5 | (chunks.Count & 0x1f));
            buffer[++offset] = (byte)type;
            // Leaves the two length octets blank; they are written once the chunks' size is known.
            offset += 3;
            foreach (var chunk in chunks)
                chunk.ToByteArray(buffer, ref offset);
            // Example: one 8-byte chunk leaves offset at begin + 12, giving 12 / 4 - 1 = 2.
            uint words = (offset - begin) / 4 - 1;
            buffer[begin + 2] = (byte)(words >> 8);
            buffer[begin + 3] = (byte)words;
        }
    }
}
