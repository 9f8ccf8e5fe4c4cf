/*
 * Base for MPEG-4 descriptors: reads and writes a tag byte and a one-byte body length (with the
 * three 0x80-style bytes some writers put before it), which subclasses read past and add to.
 */
using System.IO;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class MPEG4Descriptor
    {
        protected int tag = 0;
        protected int length = 0;

        private byte[] extendedDescriptorTypeTagString;

        public int Size
        {
            get
            {
                // The header is the tag and the length, plus the three bytes read before the
                // length when there were any.
                return length + 2 + (extendedDescriptorTypeTagString != null ? extendedDescriptorTypeTagString.Length : 0);
            }
        }

        public MPEG4Descriptor(byte[] buffer, ref int offset)
        {
            tag = buffer[offset++];
            // check for 0xFE to eleminate decriptor profile bug
            var descrtag = buffer[offset];
            // When the byte after the tag is 0x80, 0x81 or 0xFE and three bytes remain, those
            // three bytes are stored and skipped, and the length byte follows them.
            if ((descrtag == 0x80 || descrtag == 0x81 || descrtag == 0xFE) && offset + 3 <= buffer.Length)
            {
                extendedDescriptorTypeTagString = new byte[3];
                System.Buffer.BlockCopy(buffer, offset, extendedDescriptorTypeTagString, 0, 3);
                offset += extendedDescriptorTypeTagString.Length;
            }
            length = buffer[offset++];
        }

        public MPEG4Descriptor(int tag)
        {
            this.tag = tag;
        }

        public virtual byte[] ToByteArray()
        {
            byte[] buffer = new byte[Size - length];
            int offset = 0;
            buffer[offset++] = (byte)tag;
            // The three bytes read before the length are written back in their place.
            if (extendedDescriptorTypeTagString != null)
            {
                System.Buffer.BlockCopy(extendedDescriptorTypeTagString, 0, buffer, offset, extendedDescriptorTypeTagString.Length);
                offset += extendedDescriptorTypeTagString.Length;
            }
            // Tag and length are each written as a single byte, so only lengths from 0 to 255 keep
            // their value.
            buffer[offset++] = (byte)length;

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(buffer, 0, buffer.Length);
                return ms.ToArray();
            }
        }
    }
}
