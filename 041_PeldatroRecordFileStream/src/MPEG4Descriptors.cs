using System;
using System.IO;

namespace Peldatro.RecordFileStream
{
    public class MPEG4Descriptor
    {
        protected int tag;

        protected int length;

        private byte[] extendedDescriptorTypeTagString;

        public int Size { get { return length + 2; } }

        public MPEG4Descriptor(byte[] buffer, ref int offset)
        {
            tag = buffer[offset++];
            short extDescrTypeTagString = buffer[offset];

            switch (extDescrTypeTagString)
            {
                case 0x80:
                case 0x81:
                case 0xFE:
                    extendedDescriptorTypeTagString = new byte[3];
                    Buffer.BlockCopy(buffer, offset, extendedDescriptorTypeTagString, 0, 3);
                    offset += extendedDescriptorTypeTagString.Length;
                    break;
            }

            length = buffer[offset++];
        }

        public MPEG4Descriptor(int tag)
        {
            this.tag = tag;
        }

        public virtual byte[] ToByteArray()
        {
            byte[] buffer = new byte[2];
            int offset = 0;
            buffer[offset++] = (byte)tag;
            buffer[offset++] = (byte)length;

            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                return output.ToArray();
            }
        }

    }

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
            ObjectDescriptionID += (short)((buffer[offset] & 0xC0) >> 6);
            URL_Flag = ((buffer[offset] & 0x20) >> 5) == 1;
            reserved = (byte)(buffer[offset] & 0x1F);
            offset ++;

            if (URL_Flag)
            {
                URLlength = (short)ByteController.ReadBytes(buffer, ref offset, 1);
                if (URLlength > 0)
                {
                    URLstring = new byte[URLlength];
                    Buffer.BlockCopy(buffer, offset, URLstring, 0, URLlength);
                    offset += URLlength;
                }
            }
            else
            {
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

    public class InitialObjectDescriptor : MPEG4Descriptor
    {
        private short ObjectDescriptionID;

        private bool URL_Flag;

        private bool includenInlineProfileLevelFlag;

        private byte reserved;

        private short URLlength;

        private byte[] URLstring;

        private byte ODProfileLevelIndication;

        private byte sceneProfileLevelIndication;

        private byte audioProfileLevelIndication;

        private byte visualProfileLevelIndication;

        private byte graphicsProfileLevelIndication;

        System.Collections.Generic.List<MPEG4ESDescriptor> esDescr;

        System.Collections.Generic.List<ES_ID_Inc> es_id_Incs = new System.Collections.Generic.List<ES_ID_Inc>();

        public InitialObjectDescriptor(byte[] buffer, ref int offset)
            : base(buffer, ref offset)
        {
            ObjectDescriptionID = (short)(ByteController.ReadBytes(buffer, ref offset, 1) * 100);
            ObjectDescriptionID += (short)((buffer[offset] & 0xC0) >> 6);
            URL_Flag = ((buffer[offset] & 0x20) >> 5) == 1;
            includenInlineProfileLevelFlag = ((buffer[offset] & 0x10) >> 4) == 1;
            reserved = (byte)(buffer[offset] & 0x0F);
            offset ++;

            if (URL_Flag)
            {
                URLlength = (short)ByteController.ReadBytes(buffer, ref offset, 1);
                if (URLlength > 0)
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
                        case 0x0E:
                            var es_id_Inc = new ES_ID_Inc(buffer, ref offset);
                            if (es_id_Inc != null)
                            {
                                if (es_id_Incs == null)
                                    es_id_Incs = new System.Collections.Generic.List<ES_ID_Inc>();
                                es_id_Incs.Add(es_id_Inc);
                            }
                            break;
                        default:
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

    public class ES_ID_Inc : MPEG4Descriptor
    {
        private int Track_ID;

        public ES_ID_Inc(byte[] buffer, ref int offset) : base(buffer, ref offset)
        {
            Track_ID = (int)ByteController.ReadBytes(buffer, ref offset, 4);
        }

        public override byte[] ToByteArray()
        {
            return null;
        }
    }
}
