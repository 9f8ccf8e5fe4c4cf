/*
 * Parses an initial object descriptor. After the shared tag and length header, it reads an object
 * descriptor ID and flag bits. It then reads either an inline URL or five profile and level bytes
 * followed by nested descriptors. Nested ES descriptors (tag 0x03) and ES_ID_Inc descriptors (tag
 * 0x0E) go into lists. Each nested constructor moves the shared offset past its own bytes, and
 * that is what moves the loop forward.
 */
using System;
using System.Collections.Generic;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class InitialObjectDescriptor : MPEG4Descriptor
    {
        private Int16 ObjectDescriptionID;
        private bool URL_Flag;
        private bool includenInlineProfileLevelFlag;
        private byte reserved;
        private Int16 URLlength;
        private byte[] URLstring;
        private byte ODProfileLevelIndication;
        private byte sceneProfileLevelIndication;
        private byte audioProfileLevelIndication;
        private byte visualProfileLevelIndication;
        private byte graphicsProfileLevelIndication;
        private List<MPEG4ESDescriptor> esDescr = null;
        private List<ES_ID_Inc> es_id_Incs = new List<ES_ID_Inc>();

        public InitialObjectDescriptor(byte[] buffer, ref int offset)
            : base(buffer, ref offset)
        {
            // The ID is the first byte times 100 plus the top two bits of the next byte: bytes
            // 0x01 and 0x4F give 100 + 1 = 101.
            ObjectDescriptionID = (Int16)(ByteController.ReadBytes(buffer, ref offset, 1) * 100);
            ObjectDescriptionID += (short)((buffer[offset] & 0xC0) >> 6);
            // The same byte also holds the URL flag (0x20), the inline profile flag (0x10) and
            // four reserved bits; for 0x4F both flags are false and reserved is 0xF. The offset
            // moves on only after all four are read.
            URL_Flag = ((buffer[offset] & 0x20) >> 5) == 1;
            includenInlineProfileLevelFlag = ((buffer[offset] & 0x10) >> 4) == 1;
            reserved = (byte)(buffer[offset] & 0x0F);
            ++offset;

            if (URL_Flag)
            {
                URLlength = (short)ByteController.ReadBytes(buffer, ref offset, 1);
                // The URL is copied only when its length is non-zero and it fits in the buffer;
                // otherwise URLstring stays null and the offset does not move past it.
                if (URLlength > 0 && offset + URLlength <= buffer.Length)
                {
                    URLstring = new byte[URLlength];
                    Buffer.BlockCopy(buffer, offset, URLstring, 0, URLlength);
                    offset += URLlength;
                }
            }
            else
            {
                ODProfileLevelIndication = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
                sceneProfileLevelIndication = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
                audioProfileLevelIndication = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
                visualProfileLevelIndication = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
                graphicsProfileLevelIndication = (byte)ByteController.ReadBytes(buffer, ref offset, 1);

                // Nested descriptors are read up to the end of the buffer, not up to this
                // descriptor's own length.
                while (offset < buffer.Length)
                {
                    // The tag is read without moving the offset, because each descriptor
                    // constructor reads its own tag.
                    int descriptionTag = buffer[offset];
                    switch (descriptionTag)
                    {
                        case 0x03:
                            MPEG4ESDescriptor mpeg4ESDescriptor = new MPEG4ESDescriptor(buffer, ref offset);
                            if (mpeg4ESDescriptor != null)
                            {
                                // esDescr stays null until the first ES descriptor is found, while
                                // es_id_Incs starts as an empty list.
                                if (esDescr == null)
                                {
                                    esDescr = new List<MPEG4ESDescriptor>();
                                }
                                esDescr.Add(mpeg4ESDescriptor);
                            }
                            break;

                        case 0x0E:
                            ES_ID_Inc es_id_Inc = new ES_ID_Inc(buffer, ref offset);
                            if (es_id_Inc != null)
                            {
                                if (es_id_Incs == null)
                                {
                                    es_id_Incs = new List<ES_ID_Inc>();
                                }
                                es_id_Incs.Add(es_id_Inc);
                            }
                            break;

                        default:
                            // Any other tag ends parsing by jumping to the end of the buffer, so
                            // no later descriptors are read.
                            offset = buffer.Length;
                            break;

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
