/*
 * Reads and writes a decoder configuration descriptor (tag 0x04). Its body is a profile and level
 * byte, then a byte packing the stream type, upstream flag and specific-info flag. A 3-byte buffer
 * size and two 4-byte bitrates follow, with an optional nested decoder-specific info descriptor.
 * length counts the body including the nested descriptor's full size, and both SpecificInfo and
 * ToByteArray rely on that.
 */
using System;
using System.IO;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class MPEG4DecoderConfigDescriptor : MPEG4Descriptor
    {
        protected Int32 profileAndLevelIndication; //8
        protected Int32 streamType = 0;                     //6
        protected bool upStream = false;                    //1
        protected uint bufferSizeDB = 0x00000000;           //24

        protected uint maxBitrate = 0x00000000;             //32
        protected uint avgBitrate = 0x00000000;             //32

        protected bool specificInfoFlag = false;
        protected MPEG4DecoderSpecificInfo decoderSpecificInfo;

        /// <summary>
        /// Bitrate reads and writes the maximum bitrate only; the average bitrate is left
        /// unchanged.
        /// </summary>
        public uint Bitrate
        {
            get { return maxBitrate; }
            set
            {
                maxBitrate = value;
            }
        }

        public byte[] SpecificInfo
        {
            get
            {
                if (decoderSpecificInfo == null)
                {
                    return null;
                }

                return decoderSpecificInfo.Info;
            }
            set
            {
                if (decoderSpecificInfo != null)
                {
                    // Subtracting the old nested size and adding the new one keeps length in step
                    // with the info; with no nested descriptor the value is dropped.
                    length -= decoderSpecificInfo.Size;
                    decoderSpecificInfo.Info = value;
                    length += decoderSpecificInfo.Size;
                }
            }
        }

        public MPEG4DecoderConfigDescriptor(byte[] buffer, ref int offset)
            : base(buffer, ref offset)
        {
            profileAndLevelIndication = buffer[offset++];
            // For example, 0x15 gives stream type 5, upstream false and the specific-info flag
            // true.
            streamType = (buffer[offset] & 0xFC) >> 2;
            upStream = ((buffer[offset] & 0x02) >> 1) == 1;
            specificInfoFlag = (buffer[offset++] & 0x01) != 0;
            bufferSizeDB = (uint)ByteController.ReadBytes(buffer, ref offset, 3);
            maxBitrate = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            avgBitrate = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            // The nested descriptor is read only when its 0x05 tag comes next; the flag bit is not
            // checked.
            if (offset < buffer.Length && buffer[offset] == 0x05)
            {
                decoderSpecificInfo = new MPEG4DecoderSpecificInfo(buffer, ref offset);
            }
        }

        public MPEG4DecoderConfigDescriptor()
            : base(0x04)
        {
            // The defaults give a 13-byte body plus 2 for an empty nested descriptor, so length
            // ends at 15.
            profileAndLevelIndication = 0x40;
            length++;
            streamType = 0x05;
            length++;
            bufferSizeDB = 0x00000000;
            length += 3;
            maxBitrate = 0x00000000;
            length += 4;
            avgBitrate = 0x00000000;
            length += 4;
            decoderSpecificInfo = new MPEG4DecoderSpecificInfo();
            length += decoderSpecificInfo.Size;
        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            // The fixed body is length minus the nested descriptor's size: 15 - 2 = 13 bytes for
            // the defaults.
            byte[] bufferDescriptor = new byte[length - (decoderSpecificInfo != null ? decoderSpecificInfo.Size : 0)];
            int offset = 0;
            bufferDescriptor[offset++] = (byte)profileAndLevelIndication;
            // Stream type goes in the top six bits and upstream in bit 1.
            bufferDescriptor[offset++] = (byte)((streamType << 2) | (upStream ? 0x02 : 0) | (specificInfoFlag ? 0x01 : 0));
            ByteController.WriteBytes(bufferSizeDB, bufferDescriptor, ref offset, 3);
            ByteController.WriteBytes(maxBitrate, bufferDescriptor, ref offset, 4);
            ByteController.WriteBytes(avgBitrate, bufferDescriptor, ref offset, 4);

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(buffer, 0, buffer.Length);
                ms.Write(bufferDescriptor, 0, bufferDescriptor.Length);
                if (decoderSpecificInfo != null)
                {
                    // The nested descriptor writes its own tag and length header.
                    bufferDescriptor = decoderSpecificInfo.ToByteArray();
                    ms.Write(bufferDescriptor, 0, bufferDescriptor.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
