/*
 * Depacketizes G.726 audio through the base class and, for little-endian streams, repacks the code
 * words into big-endian order. The two static converters handle 16, 24, 32 and 40 kbps by moving
 * bits within each byte or group of bytes; any other bitrate returns the input array itself.
 */
using System;
using System.Threading;
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.RTP
{
    public class RTPFrame_G726 : RTPFrame
    {
        private readonly bool isLittleEndian;

        /// <summary>
        /// bitrate is in bits per second, matching the converters' 16000 to 40000 cases, and is
        /// kept in Bitrate.
        /// </summary>
        public RTPFrame_G726(ConString connParams, int bitrate, bool isLittleEndian) : base(connParams)
        {
            Bitrate = bitrate;
            this.isLittleEndian = isLittleEndian;
        }

        public override int GetFrameContent(ref byte[] content)
        {
            int len = 0;
            try
            {
                // The base call does all the depacketizing; on any recorded error it returns 0 and
                // marks the frame lost.
                len = base.GetFrameContent(ref content);
                // For the known bitrates content is replaced by a new array exactly len bytes
                // long, so afterwards content.Length equals len.
                if (isLittleEndian)
                    content = ConvertLEToBE(content, len, Bitrate);
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                frameError.Add(new RTP.FrameDepacketizationException(connParams, StreamFormat.G726 ,timestamp, e));
            }
            return len;
        }

        /// <summary>
        /// Walks content in whole code-word groups and writes into a fresh array of contentLength
        /// bytes; any bytes past the last full group stay zero.
        /// </summary>
        public static byte[] ConvertLEToBE(byte[] content, int contentLength, int bitrate)
        {
            int len = contentLength;
            int di = 0;
            byte[] dest = new byte[len];
            switch (bitrate)
            {
                case 16000: //16 kbps, 4 samples in block
                    while (len > 0) 
                    {
                        // Two-bit codes, four per byte, are reversed in order: 0xE4 (fields 11 10
                        // 01 00) becomes 0x1B (00 01 10 11).
                        dest[di] = (byte)(((content[di] & 0x03) << 6) | ((content[di] & 0x0C) << 2) | ((content[di] & 0x30) >> 2) | ((content[di] & 0xC0) >> 6));
                        di++;
                        len--;
                    }
                    break;
                case 24000:     //24 kbps, 8 samples in block
                    // Eight 3-bit codes fill 24 bits, so bytes go in groups of three; a trailing
                    // one or two bytes stay zero in dest.
                    while (len > 2)
                    {
                        byte v1 = content[di];
                        byte v2 = content[di + 1];
                        byte v3 = content[di + 2];
                        dest[di] = (byte)((((v1 & 0x07) << 5) | ((v1 & 0x38) >> 1) | ((v2 & 0x01) << 1) | ((v1 & 0x80) >> 7)));
                        dest[di + 1] = (byte)((((v1 & 0x40) << 1) | ((v2 & 0x0E) << 3) | ((v2 & 0x70) >> 3) | ((v3 & 0x02) >> 1)));
                        dest[di + 2] = (byte)((((v3 & 0x01) << 7) | ((v2 & 0x80) >> 1) | ((v3 & 0x1C) << 1) | ((v3 & 0xE0) >> 5)));
                        di += 3;
                        len -= 3;
                    }
                    break;
                case 32000:     //32 kbps, 2 samples in block
                    while (len > 0)
                    {
                        // Swaps the two 4-bit codes in each byte: 0x4A becomes 0xA4.
                        dest[di] = (byte)((((content[di] & 0x0F) << 4) | ((content[di] & 0xF0) >> 4)));
                        di++;
                        len--;
                    }
                    break;
                case 40000:     //40 kbps, 8 samples in block
                    // Eight 5-bit codes fill 40 bits, so bytes go in groups of five; up to four
                    // trailing bytes stay zero.
                    while (len > 4)
                    {
                        byte v1 = content[di];
                        byte v2 = content[di + 1];
                        byte v3 = content[di + 2];
                        byte v4 = content[di + 3];
                        byte v5 = content[di + 4];
                        dest[di] = (byte)((((v1 & 0x1F) << 3) | ((v2 & 0x03) << 1) | ((v1 & 0x80) >> 7)));
                        dest[di + 1] = (byte)((((v1 & 0x60) << 1) | ((v2 & 0x7C) >> 1) | ((v3 & 0x08) >> 3)));
                        dest[di + 2] = (byte)((((v3 & 0x07) << 5) | ((v2 & 0x80) >> 3) | ((v4 & 0x01) << 3) | ((v3 & 0xE0) >> 5)));
                        dest[di + 3] = (byte)(((v3 & 0x10) << 3) | ((v4 & 0x3E) << 1) | ((v5 & 0x06) >> 1));
                        dest[di + 4] = (byte)(((v5 & 0x01) << 7) | (v4 & 0xC0) >> 1 | ((v5 & 0xF8) >> 3));
                        di += 5;
                        len -= 5;
                    }
                    break;
                default:
                    // Unknown rates return the very same array unconverted, and contentLength is
                    // not applied.
                    dest = content;
                    break;
            }
            return dest;
        }

        /// <summary>
        /// Uses the same grouping in the opposite direction. The 16 and 32 kbps mappings equal
        /// those of ConvertLEToBE because reversing 2-bit fields or swapping nibbles undoes itself;
        /// the 24 and 40 kbps groups have their own bit mapping.
        /// </summary>
        public static byte[] ConvertBEToLE(byte[] content, int contentLength, int bitrate)
        {
            int len = contentLength;
            int di = 0;
            byte[] dest = new byte[len];
            switch (bitrate)
            {
                case 16000: //16 kbps, 4 samples in block
                    while (len > 0)
                    {
                        dest[di] = (byte)(((content[di] & 0x03) << 6) | ((content[di] & 0x0C) << 2) | ((content[di] & 0x30) >> 2) | ((content[di] & 0xC0) >> 6));
                        di++;
                        len--;
                    }
                    break;
                case 24000:     //24 kbps, 8 samples in block
                    while (len > 2)
                    {
                        byte v1 = content[di];
                        byte v2 = content[di + 1];
                        byte v3 = content[di + 2];
                        dest[di] = (byte)(((v1 & 0x01) << 7) | ((v2 & 0x80) >> 1) | ((v1 & 0x1C) << 1) | ((v1 & 0xE0) >> 5));
                        dest[di + 1] = (byte)(((v3 & 0x40) << 1) | ((v2 & 0x0E) << 3) | ((v2 & 0x70) >> 3) | ((v1 & 0x02) >> 1));
                        dest[di + 2] = (byte)(((v3 & 0x07) << 5) | ((v3 & 0x38) >> 1) | ((v2 & 0x01) << 1) | ((v3 & 0x80) >> 7));
                        di += 3;
                        len -= 3;
                    }
                    break;
                case 32000:         //32 kbps, 2 samples in block
                    while (len > 0)
                    {
                        dest[di] = (byte)((((content[di] & 0x0F) << 4) | ((content[di] & 0xF0) >> 4)));
                        di++;
                        len--;
                    }
                    break;
                case 40000:         //40 kbps, 8 samples in block
                    while (len > 4)
                    {
                        byte v1 = content[di];
                        byte v2 = content[di + 1];
                        byte v3 = content[di + 2];
                        byte v4 = content[di + 3];
                        byte v5 = content[di + 4];
                        dest[di] = (byte)(((v1 & 0x01) << 7) | ((v2 & 0xC0) >> 1) | ((v1 & 0xF8) >> 3));
                        dest[di + 1] = (byte)(((v3 & 0x10) << 3) | ((v2 & 0x3E) << 1) | ((v1 & 0x06) >> 1));
                        dest[di + 2] = (byte)(((v3 & 0x07) << 5) | ((v4 & 0x80) >> 3) | ((v2 & 0x01) << 3) | ((v3 & 0xE0) >> 5));
                        dest[di + 3] = (byte)(((v5 & 0x60) << 1) | ((v4 & 0x7C) >> 1) | ((v3 & 0x08) >> 3));
                        dest[di + 4] = (byte)(((v5 & 0x1F) << 3) | ((v4 & 0x03) << 1) | ((v5 & 0x80) >> 7));
                        di += 5;
                        len -= 5;
                    }
                    break;
                default:
                    dest = content;
                    break;
            }
            return dest;
        }
    }
}
