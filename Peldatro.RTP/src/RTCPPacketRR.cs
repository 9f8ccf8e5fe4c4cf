/*
 * Reads and writes an RTCP receiver report: a 4-byte header, the sender SSRC, then report blocks.
 * ParseData fills the inherited header fields and appends the blocks it parses to the shared list,
 * so parsing twice into one instance accumulates blocks. ToByteArray writes the header with a
 * placeholder length, writes the blocks, pads to a 32-bit boundary, and then goes back to fill in
 * the length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Peldatro.RTP
{
    public class RTCPPacketRR : RTCPPacket
    {
        public List<RTCPReportBlock> ReportBlocks
        {
            get { return reportBlocks; }
        }

        private List<RTCPReportBlock> reportBlocks = new List<RTCPReportBlock>();

        private uint length;

        public RTCPPacketRR()
        {
            type = RTCPType.RR;
        }

        public void AddReportBlock(RTCPReportBlock reportblock)
        {
            reportBlocks.Add(reportblock);
        }

        public bool RemoveReportBlock(RTCPReportBlock reportblock)
        {
            return reportBlocks.Remove(reportblock);
        }

        public override void ParseData(byte[] buffer, ref uint offset)
        {
            ParseData(buffer, ref offset, buffer.Length);
        }

        public override void ParseData(byte[] buffer, ref uint offset, int bufferLength)
        {
            // Bounds checks use the smaller of the caller's length and the real array size.
            // Widening to long in the check keeps offset + 8 from wrapping.
            int available = Math.Min(bufferLength, buffer.Length);
            //Header (4 bytes) plus sender SSRC (4 bytes)
            if (offset + 8L > available)
            {
                return;
            }
            version = (uint)(buffer[offset] >> 6);
            isPadding = ((buffer[offset] >> 5) & 1) == 1;
            // The low five bits hold the report count (0 to 31). Each pre-increment moves offset
            // to the next header byte.
            uint reportcount = (uint)(buffer[offset] & 0x1f);
            type = (RTCPType)buffer[++offset];
            length = (uint)(buffer[++offset] << 8 | buffer[++offset]);
            // Steps past the two big-endian length bytes so offset points at the SSRC.
            offset++;
            ssrc = FromByteArrayToUInt(buffer, ref offset);

            //Packets
            for (uint i = 0; i < reportcount; i++)
            {
                //Each report block occupies 24 bytes
                if (offset + 24L > available)
                {
                    // The loop stops when no full block remains, so fewer blocks than the header
                    // count may be kept.
                    break;
                }
                var reportblock = new RTCPReportBlock();
                reportblock.ParseData(buffer, ref offset, bufferLength);
                reportBlocks.Add(reportblock);
            }
            if (log.IsDebugEnabled)
            {
                log.Debug(ToString());
            }
        }

        public override void ToByteArray(byte[] buffer, ref uint offset)
        {
            uint packetPointer = offset;
            // Only five bits hold the block count, so the header can express at most 31 blocks.
            buffer[offset] = (byte)(version << 6 | ((isPadding ? 1 : 0) << 5) | (reportBlocks.Count & 0x1f));
            buffer[++offset] = Convert.ToByte(type);
            // The length can't be known until the blocks are written, so its position is saved and
            // filled at the end.
            int lengthPointerOffset = (int)++offset;
            offset += 2;
            ToByteArrayFromUInt(buffer, ref offset, ssrc);

            foreach (var reportBlock in reportBlocks)
            {
                reportBlock.ToByteArray(buffer, ref offset);
            }
            //Align 32 bit boundary
            while (Math.IEEERemainder(offset - packetPointer, 4) != 0)
                offset++;

            // Length is the packet size in 32-bit words minus one: one block gives 8 + 24 = 32
            // bytes, so the length is 7.
            uint length = ((offset - packetPointer) / 4) - 1;

            buffer[lengthPointerOffset] = (byte)(length >> 8);
            buffer[++lengthPointerOffset] = (byte)(length);
        }

        public override string ToString()
        {
            return ToStringWithOffset();
        }

        public override string ToStringWithOffset(int offset = 0)
        {
            // Builds a prefix of offset spaces, and nested parts are indented two more.
            string prefix = "";
            for (var i = 0; i < offset; i++)
            {
                prefix += " ";
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("{0}##Begin {1}: ", prefix, this.GetType()));
            sb.AppendLine(base.ToStringWithOffset(offset + 2));
            sb.AppendLine(string.Format("{0}  SSRC: {1}", prefix, ssrc));
            sb.AppendLine(string.Format("{0}  Report count: {1}", prefix, reportBlocks.Count));
            foreach (var rb in reportBlocks)
            {
                sb.Append(rb.ToStringWithOffset(offset + 2));
            }
            sb.AppendLine(string.Format("{0}##End {1}: ", prefix, this.GetType()));
            return sb.ToString();
        }

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
