/*
 * Reads and writes an MPEG-4 ES descriptor. Parsing reads its fixed fields and optional fields,
 * then the nested decoder-config and SL-config descriptors it owns. Writing joins the base header,
 * the descriptor's own field block and the children's bytes. The inherited length field tracks the
 * body size, so the default constructor and the DecoderSpecificInfo setter add or subtract child
 * sizes, and ToByteArray sizes its own field block from it.
 */
using System;
using System.IO;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class MPEG4ESDescriptor : MPEG4Descriptor
    {
        protected Int16 ES_ID;
        protected Boolean streamDependenceFlag;
        protected Boolean URL_Flag;
        protected Boolean OCRstreamFlag;
        protected Int32 streamPriority;
        protected Int16 URLlength;
        protected Byte[] URLstring;
        protected Int16 OCR_ES_id;

        /// <summary>
        /// Child descriptors; null when the parsed data carried none.
        /// </summary>
        protected MPEG4DecoderConfigDescriptor decoderConfigDescriptor;
        protected MPEG4SLConfigDescriptor slConfigDescriptor;

        public Byte[] DecoderSpecificInfo
        {
            get
            {
                return decoderConfigDescriptor == null ? null : decoderConfigDescriptor.SpecificInfo;
            }
            set
            {
                // Swaps the specific info and keeps length in step: a config descriptor that grows
                // from 20 to 25 bytes adds 5 to length. With no config descriptor the value is
                // dropped.
                if (decoderConfigDescriptor != null)
                {
                    length -= decoderConfigDescriptor.Size;
                    decoderConfigDescriptor.SpecificInfo = value;
                    length += decoderConfigDescriptor.Size;
                }
            }
        }
        public UInt32 Bitrate
        {
            get
            {
                // 0 when there is no decoder config descriptor; the setter does nothing then.
                return decoderConfigDescriptor == null ? 0 : decoderConfigDescriptor.Bitrate;
            }
            set
            {
                if (decoderConfigDescriptor != null)
                {
                    decoderConfigDescriptor.Bitrate = value;
                }
            }
        }

        public MPEG4ESDescriptor(Byte[] buffer, ref Int32 offset):base(buffer, ref offset)
        {
            // Reading continues from the offset the base constructor left. ES_ID takes two bytes,
            // then one byte holds three flags in its top bits and the 5-bit priority.
            ES_ID = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            streamDependenceFlag = ((buffer[offset] & 0x80) >> 7) == 1;
            URL_Flag = ((buffer[offset] & 0x40) >> 6)==1;
            OCRstreamFlag = ((buffer[offset] & 0x20) >> 5) == 1;
            streamPriority = buffer[offset++] & 0x1f;
            if (streamDependenceFlag)
            {
                // dependsOn_ES_ID is skipped, not kept.
                ByteController.ReadBytes(buffer, ref offset, 2);
            }
            if (URL_Flag)
            {
                URLlength = (Int16)ByteController.ReadBytes(buffer, ref offset, 1);
                // A URL that would run past the buffer is not copied, and offset stays before it.
                if (URLlength > 0 && offset + URLlength <= buffer.Length)
                {
                    URLstring = new byte[URLlength];
                    Buffer.BlockCopy(buffer, offset, URLstring, 0, URLlength);
                    offset += URLlength;
                }
            }
            if (OCRstreamFlag)
            {
                OCR_ES_id = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            }
            // Children are read until the buffer ends. Tag 4 (decoder config) may repeat, each one
            // replacing the last; tag 6 (SL config) ends parsing; any other tag throws.
            while (offset < buffer.Length)
            {
                Int32 value = buffer[offset];
                switch (value)
                {
                    case 4:
                        decoderConfigDescriptor = new MPEG4DecoderConfigDescriptor(buffer, ref offset);
                        break;
                    case 6:
                        slConfigDescriptor = new MPEG4SLConfigDescriptor(buffer, ref offset);
                        return;
                    default:
                        throw new InvalidDataException(string.Format("Unexpected descriptor tag {0} in an ES descriptor.", value));
                }
            }
        }
        public MPEG4ESDescriptor()
            : base(3)
        {
            ES_ID = 0;
            // Two bytes for ES_ID and one for the flags and priority byte. The flags stay clear,
            // so no optional fields follow.
            length += 2;
            streamDependenceFlag = URL_Flag = false;
            streamPriority = 0;
            length += 1;
            decoderConfigDescriptor = new MPEG4DecoderConfigDescriptor();
            length += decoderConfigDescriptor.Size;
            slConfigDescriptor = new MPEG4SLConfigDescriptor();
            length += slConfigDescriptor.Size;
        }

        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();
            // The own field block is length minus the children's sizes; the children are appended
            // afterwards from their own ToByteArray.
            Byte[] data = new Byte[length - (decoderConfigDescriptor != null ? decoderConfigDescriptor.Size : 0) - (slConfigDescriptor != null ? slConfigDescriptor.Size : 0)];

            Int32 offset = 0;
            ByteController.WriteBytes(ES_ID, data, ref offset, 2);
            data[offset] = (Byte)(0);

            // Writes the priority with all flag bits zero into the byte after ES_ID.
            data[offset++] = (Byte)(streamPriority & 0x1f);
            using (MemoryStream mstream = new MemoryStream())
            {
                mstream.Write(header, 0, header.Length);
                mstream.Write(data, 0, data.Length);
                if (decoderConfigDescriptor != null)
                {
                    data = decoderConfigDescriptor.ToByteArray();
                    mstream.Write(data, 0, data.Length);
                }
                if (slConfigDescriptor != null)
                {
                    data = slConfigDescriptor.ToByteArray();
                    mstream.Write(data, 0, data.Length);
                }
                return mstream.ToArray();
            }
        }
    }
}
