/*
 * Holds a decoder-specific info descriptor (tag 0x05) whose body is an opaque byte block. Info
 * keeps length equal to the block's size, so enclosing descriptors can track their own lengths.
 */
using System.IO;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class MPEG4DecoderSpecificInfo : MPEG4Descriptor
    {
        protected byte[] info;

        public byte[] Info
        {
            get { return info; }
            set
            {
                info = value;
                length = info != null ? info.Length : 0;
            }
        }

        public MPEG4DecoderSpecificInfo(byte[] buffer, ref int offset)
            : base(buffer, ref offset)
        {
            // The block is read only when it fits in the buffer; otherwise info stays null and the
            // offset stays just after the header.
            if (length > 0 && offset + length <= buffer.Length)
            {
                info = new byte[length];
                ByteController.ReadBlock(buffer, ref offset, info);
            }
        }

        public MPEG4DecoderSpecificInfo()
            : base(0x05)
        {
        }

        /// <summary>
        /// The output is the header followed by the block, if there is one.
        /// </summary>
        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(buffer, 0, buffer.Length);
                if (info != null)
                {
                    ms.Write(info, 0, info.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
