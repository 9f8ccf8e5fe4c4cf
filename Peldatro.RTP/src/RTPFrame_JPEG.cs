/*
 * Builds a complete JPEG image from the RTP/JPEG packets queued for one frame. GetFrameContent
 * reads the 8-byte main header of each packet. From the packet at fragment offset 0 it takes the
 * in-band quantization tables (Q of 128 or more) or computes them with MakeTables, and then
 * MakeHeaders writes the JPEG headers into Jpeg_Header. The scan bytes of every packet are
 * concatenated, and the output is Jpeg_Header followed by the scan, with FF D9 appended if the
 * scan does not already end with it. Jpeg_Header persists across calls, so a frame with no
 * offset-0 packet or no in-band tables reuses the previous headers. Failures are recorded in
 * frameError and return length 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using log4net;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.RTP
{
    /// <summary>
    /// Frame of an RTP/JPEG stream (RFC 2435). The packets carry only the scan data behind an
    /// 8-byte main header, so the JPEG headers (quantization and Huffman tables, frame and scan
    /// headers) are rebuilt from the main header as in the RFC's appendices A and B.
    /// </summary>
    public class RTPFrame_JPEG : RTPFrame
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(RTPFrame_JPEG));

        /// <summary>
        /// JPEG headers (SOI to SOS) last built; kept for frames that leave their in-band tables
        /// out (Q 128-254 with a zero table length).
        /// </summary>
        public byte[] Jpeg_Header { get; set; }

        /// <summary>
        /// Used where the main header cannot hold the size (width or height 0: above 2040 pixels).
        /// </summary>
        public VideoResolution ExpectedResolution { get; set; }

        public RTPFrame_JPEG(ConString connParams) : base(connParams) { }

        public override int GetFrameContent(ref byte[] content)
        {
            int len = 0;
            try
            {
                lock (packetQueue)
                {
                    if (!Check()) return 0;

                    // The initial capacity is the queued byte count, which is an upper bound on
                    // the scan bytes. The stream grows if it needs to.
                    var scan = new MemoryStream((int)pushedBytes);
                    foreach (var packet in packetQueue.Values)
                    {
                        byte[] data = packet.Data;
                        // Width and height arrive in units of 8 pixels (for example, data[6] = 80
                        // gives 640). The fragment offset is a 24-bit big-endian value.
                        var header = new MainHeader
                        {
                            typeSpecific = data[0],
                            fragmentOffset = data[1] << 16 | data[2] << 8 | data[3],
                            type = data[4],
                            q = data[5],
                            width = data[6] * 8,
                            height = data[7] * 8
                        };
                        int i = 8;
                        int restartInterval = 0;
                        // A type of 64 or above adds a 4-byte restart marker header. Only its
                        // first two bytes, the restart interval, are used, and the rest is
                        // skipped.
                        if (header.type >= 64) // restart marker header
                        {
                            restartInterval = data[8] << 8 | data[9];
                            i += 4;
                        }
                        // Only the first fragment (offset 0) carries the tables and the frame
                        // size. Later fragments add nothing but scan bytes, appended in queue
                        // order.
                        if (header.fragmentOffset == 0)
                        {
                            byte[] tables = null;
                            if (header.q >= 128) // quantization table header
                            {
                                // The quantization table header is MBZ, precision, and a 2-byte
                                // length. For example, a length of 128 holds two 64-byte tables,
                                // and MakeHeaders then writes two DQT segments. A length of 0
                                // leaves tables null, so the stored Jpeg_Header is kept.
                                int tablesLength = data[i + 2] << 8 | data[i + 3];
                                i += 4;
                                if (tablesLength > 0)
                                    tables = data.Skip(i).Take(tablesLength).ToArray();
                                i += tablesLength;
                            }
                            else
                                tables = MakeTables(header.q);

                            // A zero size means that the real dimension did not fit in the 8-bit
                            // field. The resolution must be fixed before MakeHeaders writes the
                            // SOF segment.
                            if (header.width == 0 || header.height == 0)
                                FixResolution(ref header, (int)packet.DataSize);
                            if (tables != null)
                                Jpeg_Header = MakeHeaders(header, tables, restartInterval);
                        }
                        // Every packet adds everything after its headers to the scan, including
                        // the first packet, after its tables have been skipped.
                        scan.Write(data, i, (int)packet.DataSize - i);
                        pushedBytes -= packet.DataSize;
                        packet.Data = null;
                    }

                    // This happens only when no frame since the object was created has supplied
                    // tables through an offset-0 packet.
                    if (Jpeg_Header == null)
                        throw new InvalidDataException("no JPEG header");
                    // GetBuffer returns the underlying buffer, which can be longer than the data,
                    // so the EOI check reads at scan.Length rather than at the end of the array.
                    bool hasEnd = scan.Length >= 2 && scan.GetBuffer()[scan.Length - 2] == 0xFF && scan.GetBuffer()[scan.Length - 1] == 0xD9;
                    // For example, a 600-byte header and a 5000-byte scan without EOI give 5602
                    // bytes. The array may be longer than len, and only len bytes are meaningful.
                    len = Jpeg_Header.Length + (int)scan.Length + (hasEnd ? 0 : 2);
                    if (content == null || content.Length < len)
                        content = new byte[len];
                    Buffer.BlockCopy(Jpeg_Header, 0, content, 0, Jpeg_Header.Length);
                    Buffer.BlockCopy(scan.GetBuffer(), 0, content, Jpeg_Header.Length, (int)scan.Length);
                    if (!hasEnd)
                    {
                        content[len - 2] = 0xFF;
                        content[len - 1] = 0xD9;
                    }
                }
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                frameError.Add(new FrameDepacketizationException(connParams, StreamFormat.MJPEG, timestamp, e));
            }
            finally
            {
                lock (packetQueue) packetQueue.Clear();
            }

            // As in the H.264 and H.265 frames, any recorded error, including one recorded
            // earlier, discards the image.
            if (frameError.Count > 0)
            {
                isLost = true;
                len = 0;
            }
            return len;
        }

        /// <summary>
        /// This logs the problem and then, when ExpectedResolution is set and not empty, replaces
        /// only the zero dimensions. For example, a header of 0 x 1440 with an expected 2560 x 1440
        /// becomes 2560 x 1440. Otherwise the header keeps its zeros and the SOF segment is written
        /// with them.
        /// </summary>
        private void FixResolution(ref MainHeader header, int dataSize)
        {
            log.WarnFormat(LogMessages.Log_JPEG_InvalidResolutionDetected, timestamp, connParams.ip, header.width, header.height,
                ExpectedResolution?.Width ?? 0, ExpectedResolution?.Height ?? 0, dataSize, packetQueue.Count);
            if (ExpectedResolution == null || ExpectedResolution.IsEmpty)
            {
                log.WarnFormat(LogMessages.Log_JPEG_InvalidResolutionFixFailed, ExpectedResolution);
                return;
            }
            log.WarnFormat(LogMessages.Log_JPEG_InvalidResolutionUsingExternal, ExpectedResolution);
            if (header.width == 0) header.width = ExpectedResolution.Width;
            if (header.height == 0) header.height = ExpectedResolution.Height;
        }

        #region JPEG headers (RFC 2435, appendices A and B)

        /// <summary>
        /// Maps each zigzag position to a row-major index in the 8x8 block. MakeTables reads
        /// through it so that the tables come out in the order the DQT segment stores them.
        /// </summary>
        private static readonly byte[] zigzag = {
            0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28,
            35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63 };

        /// <summary>
        /// This is the base luma table in row-major order. MakeTables scales it by the Q factor.
        /// </summary>
        private static readonly byte[] lumaQuantizer = {
            16, 11, 10, 16, 24, 40, 51, 61, 12, 12, 14, 19, 26, 58, 60, 55, 14, 13, 16, 24, 40, 57, 69, 56, 14, 17, 22, 29, 51, 87, 80, 62,
            18, 22, 37, 56, 68, 109, 103, 77, 24, 35, 55, 64, 81, 104, 113, 92, 49, 64, 78, 87, 103, 121, 120, 101, 72, 92, 95, 98, 112, 100, 103, 99 };

        /// <summary>
        /// This is the base chroma table in row-major order, scaled in the same way as the luma
        /// table.
        /// </summary>
        private static readonly byte[] chromaQuantizer = {
            17, 18, 24, 47, 99, 99, 99, 99, 18, 21, 26, 66, 99, 99, 99, 99, 24, 26, 56, 99, 99, 99, 99, 99, 47, 66, 99, 99, 99, 99, 99, 99,
            99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99, 99 };

        /// <summary>
        /// Each codelens array gives the number of Huffman codes of each length from 1 to 16 bits,
        /// so its entries must add up to the length of the symbol list it is written with (12 for
        /// the DC lists).
        /// </summary>
        private static readonly byte[] lumDcCodelens = { 0, 1, 5, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0, 0, 0 };
        private static readonly byte[] chmDcCodelens = { 0, 3, 1, 1, 1, 1, 1, 1, 1, 1, 1, 0, 0, 0, 0, 0 };
        private static readonly byte[] dcSymbols = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
        private static readonly byte[] lumAcCodelens = { 0, 2, 1, 3, 3, 2, 4, 3, 5, 5, 4, 4, 0, 0, 1, 0x7d };
        private static readonly byte[] lumAcSymbols = {
            0x01, 0x02, 0x03, 0x00, 0x04, 0x11, 0x05, 0x12, 0x21, 0x31, 0x41, 0x06, 0x13, 0x51, 0x61, 0x07,
            0x22, 0x71, 0x14, 0x32, 0x81, 0x91, 0xa1, 0x08, 0x23, 0x42, 0xb1, 0xc1, 0x15, 0x52, 0xd1, 0xf0,
            0x24, 0x33, 0x62, 0x72, 0x82, 0x09, 0x0a, 0x16, 0x17, 0x18, 0x19, 0x1a, 0x25, 0x26, 0x27, 0x28,
            0x29, 0x2a, 0x34, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48, 0x49,
            0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68, 0x69,
            0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x83, 0x84, 0x85, 0x86, 0x87, 0x88, 0x89,
            0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5, 0xa6, 0xa7,
            0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3, 0xc4, 0xc5,
            0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda, 0xe1, 0xe2,
            0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf1, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa };
        private static readonly byte[] chmAcCodelens = { 0, 2, 1, 2, 4, 4, 3, 4, 7, 5, 4, 4, 0, 1, 2, 0x77 };
        private static readonly byte[] chmAcSymbols = {
            0x00, 0x01, 0x02, 0x03, 0x11, 0x04, 0x05, 0x21, 0x31, 0x06, 0x12, 0x41, 0x51, 0x07, 0x61, 0x71,
            0x13, 0x22, 0x32, 0x81, 0x08, 0x14, 0x42, 0x91, 0xa1, 0xb1, 0xc1, 0x09, 0x23, 0x33, 0x52, 0xf0,
            0x15, 0x62, 0x72, 0xd1, 0x0a, 0x16, 0x24, 0x34, 0xe1, 0x25, 0xf1, 0x17, 0x18, 0x19, 0x1a, 0x26,
            0x27, 0x28, 0x29, 0x2a, 0x35, 0x36, 0x37, 0x38, 0x39, 0x3a, 0x43, 0x44, 0x45, 0x46, 0x47, 0x48,
            0x49, 0x4a, 0x53, 0x54, 0x55, 0x56, 0x57, 0x58, 0x59, 0x5a, 0x63, 0x64, 0x65, 0x66, 0x67, 0x68,
            0x69, 0x6a, 0x73, 0x74, 0x75, 0x76, 0x77, 0x78, 0x79, 0x7a, 0x82, 0x83, 0x84, 0x85, 0x86, 0x87,
            0x88, 0x89, 0x8a, 0x92, 0x93, 0x94, 0x95, 0x96, 0x97, 0x98, 0x99, 0x9a, 0xa2, 0xa3, 0xa4, 0xa5,
            0xa6, 0xa7, 0xa8, 0xa9, 0xaa, 0xb2, 0xb3, 0xb4, 0xb5, 0xb6, 0xb7, 0xb8, 0xb9, 0xba, 0xc2, 0xc3,
            0xc4, 0xc5, 0xc6, 0xc7, 0xc8, 0xc9, 0xca, 0xd2, 0xd3, 0xd4, 0xd5, 0xd6, 0xd7, 0xd8, 0xd9, 0xda,
            0xe2, 0xe3, 0xe4, 0xe5, 0xe6, 0xe7, 0xe8, 0xe9, 0xea, 0xf2, 0xf3, 0xf4, 0xf5, 0xf6, 0xf7, 0xf8,
            0xf9, 0xfa };

        /// <summary>
        /// Luma and chroma tables (in zigzag order) for a Q factor of 1-99, scaled as libjpeg does.
        /// </summary>
        private static byte[] MakeTables(int q)
        {
            // Q is limited to 1-99, so values from 100 to 127 behave like 99. For example, q = 50
            // gives scale 100, which leaves the base tables unchanged, while q = 10 gives scale
            // 500, which turns 16 into 80.
            int factor = Math.Min(Math.Max(q, 1), 99);
            int scale = factor < 50 ? 5000 / factor : 200 - factor * 2;
            var tables = new byte[128];
            for (int i = 0; i < 64; i++)
            {
                // Rounding to the nearest value and limiting to 1-255 keeps each entry valid for
                // the 8-bit precision that MakeHeaders declares. For example, q = 75 gives scale
                // 50, and 16 becomes (800 + 50) / 100 = 8.
                tables[i] = (byte)Math.Min(Math.Max((lumaQuantizer[zigzag[i]] * scale + 50) / 100, 1), 255);
                tables[64 + i] = (byte)Math.Min(Math.Max((chromaQuantizer[zigzag[i]] * scale + 50) / 100, 1), 255);
            }
            return tables;
        }

        /// <summary>
        /// Segments are written in this order: SOI, one DQT for each 64-byte table, DRI when there
        /// is a restart interval, SOF0 (baseline, 8-bit, 3 components), four DHT segments, and SOS.
        /// The result is everything up to the scan data.
        /// </summary>
        private static byte[] MakeHeaders(MainHeader header, byte[] tables, int restartInterval)
        {
            var s = new MemoryStream();
            Action<byte[]> put = b => s.Write(b, 0, b.Length);
            put(new byte[] { 0xFF, 0xD8 });
            // Each DQT has length 67 (2 length bytes, 1 precision/id byte, 64 entries), with table
            // id t and precision 0.
            int tableCount = tables.Length / 64;
            for (int t = 0; t < tableCount; t++)
            {
                put(new byte[] { 0xFF, 0xDB, 0, 67, (byte)t });
                s.Write(tables, t * 64, 64);
            }
            // DRI has a fixed length of 4 followed by the 16-bit restart interval.
            if (restartInterval != 0)
                put(new byte[] { 0xFF, 0xDD, 0, 4, (byte)(restartInterval >> 8), (byte)restartInterval });
            // Chroma uses table 1 when a second table exists and otherwise shares table 0 with
            // luma. The following SOF0 segment has length 17: 2 length bytes, precision, 2 + 2 for
            // the size, the component count, and 3 bytes for each of the 3 components.
            byte chromaTable = (byte)(tableCount > 1 ? 1 : 0);
            // Type 0 is 4:2:2 (luma sampled 2x1), type 1 is 4:2:0 (2x2).
            put(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(header.height >> 8), (byte)header.height, (byte)(header.width >> 8), (byte)header.width,
                3, 1, (byte)((header.type & 1) == 0 ? 0x21 : 0x22), 0, 2, 0x11, chromaTable, 3, 0x11, chromaTable });
            // In the class/id byte, the high nibble selects DC (0) or AC (1) and the low nibble
            // selects the table id. Luma uses id 0 and chroma id 1, which matches the 0x00 and
            // 0x11 selectors in SOS.
            PutHuffman(s, lumDcCodelens, dcSymbols, 0x00);
            PutHuffman(s, lumAcCodelens, lumAcSymbols, 0x10);
            PutHuffman(s, chmDcCodelens, dcSymbols, 0x01);
            PutHuffman(s, chmAcCodelens, chmAcSymbols, 0x11);
            // SOS has length 12 (2 + 1 + 3 * 2 + 3). Component 1 uses Huffman tables 0/0 and
            // components 2 and 3 use 1/1, with spectral range 0-63 and approximation 0.
            put(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 63, 0 });
            return s.ToArray();
        }

        private static void PutHuffman(MemoryStream s, byte[] codelens, byte[] symbols, byte classAndId)
        {
            // The length covers the 2 length bytes, the class/id byte, the 16 code-length counts
            // and the symbols. For example, 3 + 16 + 12 = 31 for a DC table and 3 + 16 + 162 = 181
            // for the luma AC table.
            int length = 3 + codelens.Length + symbols.Length;
            s.Write(new byte[] { 0xFF, 0xC4, (byte)(length >> 8), (byte)length, classAndId }, 0, 5);
            s.Write(codelens, 0, codelens.Length);
            s.Write(symbols, 0, symbols.Length);
        }

        #endregion
    }
}
