/*
 * Builds mDNS response packets byte by byte, parses them with Request.Parse, and checks the
 * records it produces. It also checks how a query is encoded and that a cut-off packet throws. The
 * helpers write uncompressed names, big-endian 16-bit values, fixed-TTL resource records and a
 * 12-byte header. The compression pointers the tests write depend on the offsets these helpers
 * produce.
 */
using System.Collections.Generic;
using System.Net;
using System.Text;
using Peldatro.mDNS;
using Xunit;

namespace Peldatro.Tests.Mdns
{
    public class MdnsRecordTests
    {
        // Answer packets as a camera's mDNS responder sends them (RFC 6762/1035 wire format).
        private static void Name(List<byte> p, params string[] labels)
        {
            // Each label is written as a length byte followed by its ASCII text, and a zero byte
            // ends the name.
            foreach (string l in labels) { p.Add((byte)l.Length); p.AddRange(Encoding.ASCII.GetBytes(l)); }
            p.Add(0);
        }

        /// <summary>
        /// Writes network byte order: 8080 becomes 0x1F, 0x90.
        /// </summary>
        private static void U16(List<byte> p, int v) { p.Add((byte)(v >> 8)); p.Add((byte)v); }

        private static void Record(List<byte> p, int type, int cls, byte[] rdata)
        {
            // Record layout is type, class, a TTL of 120 as four bytes, then rdata length and
            // rdata, which is 10 bytes before the rdata.
            U16(p, type); U16(p, cls); p.AddRange(new byte[] { 0, 0, 0, 120 }); U16(p, rdata.Length); p.AddRange(rdata);
        }

        private static byte[] Header(int answers, int additionals)
        {
            var p = new List<byte>();
            // ID 0, flags 0x8400 (response with the authoritative bit), no questions, then the
            // answer and additional counts.
            U16(p, 0); U16(p, 0x8400); U16(p, 0); U16(p, answers); U16(p, 0); U16(p, additionals);
            return p.ToArray();
        }

        /// <summary>PTR answer "_http._tcp.local -> CAM-00:11:22:33:AA:BB._http._tcp.local" plus its A record.</summary>
        private static byte[] PtrAnswerWithAddress()
        {
            var p = new List<byte>(Header(1, 1));
            Name(p, "_http", "_tcp", "local");                       // at offset 12
            string instance = "CAM-00:11:22:33:AA:BB";
            var rdata = new List<byte> { (byte)instance.Length };
            rdata.AddRange(Encoding.ASCII.GetBytes(instance)); rdata.Add(0xC0); rdata.Add(12);
            // The PTR record's name is a 2-byte pointer and 10 bytes of fixed fields follow it, so
            // its rdata begins at 30 + 2 + 10 = 42; this records 40, the offset of the record's
            // own type field.
            int rdataOffset = p.Count + 10;
            Record(p, 12, 0x0001, rdata.ToArray());
            // A one-byte pointer reaches only offsets below 256; 40 fits.
            p.Add(0xC0); p.Add((byte)rdataOffset);                  // additional: name points into the PTR rdata
            Record(p, 1, 0x8001, new byte[] { 192, 0, 2, 10 });
            return p.ToArray();
        }

        [Fact]
        public void PtrAnswerGivesCameraNameAndAddress()
        {
            var response = new Request();
            response.Parse(PtrAnswerWithAddress());

            Assert.Single(response.Answers);
            Assert.Equal(mDnsType.PTR, response.Answers[0].RecordType);
            Assert.Equal("CAM-00:11:22:33:AA:BB", response.Answers[0].DomainName);
            Assert.Equal(mDnsType.A, response.Additions[0].RecordType);
            Assert.Equal(IPAddress.Parse("192.0.2.10"), response.Additions[0].Address);

            var camera = new mDnsCameraInfo(response.Additions[0].Address.ToString(), response.Answers[0].DomainName);
            Assert.Equal("00112233AABB", camera.SerialNumber);
        }

        [Fact]
        public void SrvAnswerGivesWebPort()
        {
            var p = new List<byte>(Header(1, 0));
            Name(p, "CAM-1", "_http", "_tcp", "local");
            var rdata = new List<byte> { 0, 0, 0, 0, 0x1F, 0x90 };   // priority 0, weight 0, port 8080
            // Target "cam-1" ends in a pointer to 12 + 6 = 18, past the 6-byte "CAM-1" label, so
            // it resolves to "_http._tcp.local".
            rdata.Add(5); rdata.AddRange(Encoding.ASCII.GetBytes("cam-1")); rdata.Add(0xC0); rdata.Add(12 + 6);
            Record(p, 33, 0x8001, rdata.ToArray());

            var response = new Request();
            response.Parse(p.ToArray());

            Assert.Equal(mDnsType.SRV, response.Answers[0].RecordType);
            Assert.Equal(8080, response.Answers[0].Port);
        }

        [Fact]
        public void QueryIsEncodedAsOneQuestionForHttpServices()
        {
            var request = new Request();
            // With QU the top bit of the question class is set, giving the class bytes 0x80, 1 in
            // the expected packet.
            request.AddQuery(mDnsType.PTR, QueryStatus.QU);

            byte[] expected = { 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0,
                5, (byte)'_', (byte)'h', (byte)'t', (byte)'t', (byte)'p', 4, (byte)'_', (byte)'t', (byte)'c', (byte)'p',
                5, (byte)'l', (byte)'o', (byte)'c', (byte)'a', (byte)'l', 0, 0, 12, 0x80, 1 };
            Assert.Equal(expected, request.ToByteArray());

            // Switching to QM clears that bit, so the class's high byte becomes 0x00.
            request.Status = QueryStatus.QM;
            byte[] qm = request.ToByteArray();
            Assert.Equal(0x00, qm[qm.Length - 2]);
            Assert.Equal(QueryStatus.QM, request.Status);
        }

        // A reply longer than 256 bytes: the additional record's name points past offset 255.
        [Fact]
        public void NamePointerBeyondOffset255IsFollowed()
        {
            var p = new List<byte>(Header(2, 1));
            Name(p, "_http", "_tcp", "local");
            // A 255-byte TXT string (256 rdata bytes) pushes the later records past offset 255.
            var txt = new List<byte> { 255 };
            txt.AddRange(new byte[255]);
            Record(p, 16, 0x8001, txt.ToArray());
            p.Add(0xC0); p.Add(12);
            string instance = "CAM-00:11:22:33:AA:BB";
            var rdata = new List<byte> { (byte)instance.Length };
            rdata.AddRange(Encoding.ASCII.GetBytes(instance)); rdata.Add(0xC0); rdata.Add(12);
            // 12 + 18 + 266 (TXT record) + 2 (pointer) = 298, plus 10 gives 308.
            int rdataOffset = p.Count + 10;
            Record(p, 12, 0x0001, rdata.ToArray());
            // A pointer keeps its high 6 bits in the first byte beside 0xC0: 308 becomes 0xC1,
            // 0x34, and the cast keeps the low byte 0x34.
            p.Add((byte)(0xC0 | rdataOffset >> 8)); p.Add((byte)rdataOffset);
            Record(p, 1, 0x8001, new byte[] { 192, 0, 2, 10 });

            var response = new Request();
            response.Parse(p.ToArray());

            Assert.Equal(instance, response.Answers[1].DomainName);
            Assert.Equal(IPAddress.Parse("192.0.2.10"), response.Additions[0].Address);
        }

        [Fact]
        public void TruncatedPacketThrowsDataParseException()
        {
            byte[] packet = PtrAnswerWithAddress();
            // Dropping the last 3 bytes cuts into the A record's 4-byte rdata, so its length field
            // claims more than is left.
            byte[] truncated = new byte[packet.Length - 3];
            System.Array.Copy(packet, truncated, truncated.Length);

            Assert.Throws<DataParseException>(() => new Request().Parse(truncated));
        }
    }
}
