/*
 * Reads and writes one 24-byte RTCP reception report block in big-endian byte order, and renders
 * it as indented text. ParseData and ToByteArray walk the same field order: 4-byte SSRC, 1-byte
 * fraction lost, 3-byte cumulative loss, then four 4-byte values through the private helpers. Both
 * leave offset just past the block, so several blocks can be chained in one buffer.
 */
namespace Peldatro.RTP {
    public class RTCPReportBlock {
        public uint CumulativePacketLost { get; set; }
        public uint DelayLastSR { get; set; }
        public uint ExtendedHighestSequenceNumberReceived { get; set; }
        public uint FractionLost { get; set; }
        public uint InterArrivalJitter { get; set; }
        public uint LastSRTimestamp { get; set; }
        public uint SSRC { get; set; }

        /// <summary>
        /// Forwards with the whole array's length. The buffer must hold 24 bytes from offset, or
        /// indexing throws IndexOutOfRangeException.
        /// </summary>
        public void ParseData(byte[] buffer, ref uint offset) {
            ParseData(buffer, ref offset, buffer.Length);
        }

        /// <summary>
        /// For example, starting at offset 8, bytes 8 through 31 are read and offset ends at 32.
        /// </summary>
        public void ParseData(byte[] buffer, ref uint offset, int length) {
            SSRC = FromByteArrayToUInt(buffer, ref offset);
            // Offset is not advanced here; the pre-increments on the next line step past this
            // byte.
            this.FractionLost = buffer[offset];
            // The three bytes form a 24-bit count, at most 0xFFFFFF; bytes 0x00 0x01 0x02 give
            // 258.
            CumulativePacketLost = (uint)(((buffer[++offset] << 16) & 0x00FF0000) | ((buffer[++offset] << 8) & 0x0000FF00) | (buffer[++offset] & 0x000000FF));
            ++offset;
            ExtendedHighestSequenceNumberReceived = FromByteArrayToUInt(buffer, ref offset);
            InterArrivalJitter = FromByteArrayToUInt(buffer, ref offset);
            LastSRTimestamp = FromByteArrayToUInt(buffer, ref offset);
            DelayLastSR = FromByteArrayToUInt(buffer, ref offset);
        }

        public void ToByteArray(byte[] buffer, ref uint offset) {
            ToByteArrayFromUInt(buffer, ref offset, SSRC);
            // Only the low 8 bits of FractionLost are kept.
            buffer[offset] = (byte)this.FractionLost;
            // Only the low 24 bits of CumulativePacketLost are written.
            buffer[++offset] = (byte)(CumulativePacketLost >> 16);
            buffer[++offset] = (byte)(CumulativePacketLost >> 8);
            buffer[++offset] = (byte)CumulativePacketLost;
            ++offset;
            ToByteArrayFromUInt(buffer, ref offset, ExtendedHighestSequenceNumberReceived);
            ToByteArrayFromUInt(buffer, ref offset, InterArrivalJitter);
            ToByteArrayFromUInt(buffer, ref offset, LastSRTimestamp);
            ToByteArrayFromUInt(buffer, ref offset, DelayLastSR);
        }

        public override string ToString() {
            return ToStringWithOffset(); ;
        }

        /// <summary>
        /// Every line gets offset spaces and field lines two more, so nested blocks indent under
        /// their parent.
        /// </summary>
        public string ToStringWithOffset(int offset = 0) {
            string offsetStr = "";
            for(int i = 0; i < offset; i++) {
                offsetStr += " ";
            }
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            strBuilder.AppendLine(string.Format("{0}##Begin {1}: ", offsetStr, this.GetType().ToString()));
            strBuilder.AppendLine(string.Format("{0}  SSRC: {1}", offsetStr, this.SSRC));
            strBuilder.AppendLine(string.Format("{0}  fraction lost: {1}", offsetStr, this.FractionLost));
            strBuilder.AppendLine(string.Format("{0}  cumulative packet lost: {1}", offsetStr, this.CumulativePacketLost));
            strBuilder.AppendLine(string.Format("{0}  extended highest sequence number received: {1}", offsetStr, this.ExtendedHighestSequenceNumberReceived));
            strBuilder.AppendLine(string.Format("{0}  inter arrival jitter: {1}", offsetStr, this.InterArrivalJitter));
            strBuilder.AppendLine(string.Format("{0}  last SR timestamp: {1}", offsetStr, this.LastSRTimestamp));
            strBuilder.AppendLine(string.Format("{0}  delay last SR: {1}", offsetStr, this.DelayLastSR));
            strBuilder.AppendLine(string.Format("{0}##End {1}: ", offsetStr, this.GetType().ToString()));
            return strBuilder.ToString();
        }

        /// <summary>
        /// Reads four bytes, most significant first, and advances offset by four; bytes 0x01 0x02
        /// 0x03 0x04 give 0x01020304.
        /// </summary>
        private uint FromByteArrayToUInt(byte[] buffer, ref uint offset) {
            // A first byte of 0x80 or more makes the int negative, but the final cast to uint
            // keeps the same bits.
            int res = (buffer[offset] << 24);
            res |= (buffer[++offset] << 16) & 0x00FF0000;
            res |= (buffer[++offset] << 8) & 0x0000FF00;
            res |= buffer[++offset] & 0x000000FF;
            ++offset;
            return (uint)res;
        }

        /// <summary>
        /// Writes the most significant byte first and leaves offset four bytes further on.
        /// </summary>
        private void ToByteArrayFromUInt(byte[] buffer, ref uint offset, uint value) {
            buffer[offset] = (byte)(value >> 24);
            buffer[++offset] = (byte)(value >> 16);
            buffer[++offset] = (byte)(value >> 8);
            buffer[++offset] = (byte)value;
            ++offset;
        }
    }
}
