/*
 * Parses an MPEG-4 object descriptor out of a byte buffer, moving a shared offset forward as it
 * reads. After the base descriptor, it reads an ID and flag byte, then either an inline URL or a
 * run of ES descriptors that continues to the end of the buffer.
 */
using System;
using System.IO;
using Peldatro.AudioVideoFormats.MPEG4;

namespace Peldatro.RecordFileStream
{
    public class ObjectDescriptor : MPEG4Descriptor
    {
        private short ObjectDescriptionID;

        private bool URL_Flag;

        private byte reserved;

        private short URLlength;

        private byte[] URLstring;

        System.Collections.Generic.List<MPEG4ESDescriptor> esDescr;

        public ObjectDescriptor(byte[] buffer, ref int offset)
            : base(buffer, ref offset)
        {
            ObjectDescriptionID = (short)(ByteController.ReadBytes(buffer, ref offset, 1) * 100);
            // The second byte's top two bits are added to the ID; for example, 0xA5 adds 2, sets
            // the URL flag (0x20) and leaves 5 as reserved.
            ObjectDescriptionID += (short)((buffer[offset] & 0xC0) >> 6);
            URL_Flag = ((buffer[offset] & 0x20) >> 5) == 1;
            reserved = (byte)(buffer[offset] & 0x1F);
            offset ++;

            if (URL_Flag)
            {
                URLlength = (short)ByteController.ReadBytes(buffer, ref offset, 1);
                // A zero length leaves URLstring null, with offset just past the length byte.
                if (URLlength > 0)
                {
                    URLstring = new byte[URLlength];
                    Buffer.BlockCopy(buffer, offset, URLstring, 0, URLlength);
                    offset += URLlength;
                }
            }
            else
            {
                // Every remaining byte must belong to tag-0x03 ES descriptors, since any other tag
                // throws; the loop ends only because each ES descriptor advances offset through
                // the ref argument.
                while (offset < buffer.Length)
                {
                    int type = buffer[offset];
                    switch (type)
                    {
                        case 0x03:
                            var esDescriptor = new MPEG4ESDescriptor(buffer, ref offset);
                            if (esDescriptor != null)
                            {
                                if (esDescr == null)
                                    esDescr = new System.Collections.Generic.List<MPEG4ESDescriptor>();
                                esDescr.Add(esDescriptor);
                            }
                            break;
                        default:
                            throw new UnexpectedESDescriptorException(type);
                    }
                }
            }
        }

        public override byte[] ToByteArray()
        {
            return null;
        }
    }
}
