/*
 * Models two MPEG-4 descriptors: a decoder configuration descriptor and a decoder-specific-info
 * descriptor nested inside it. The configuration descriptor reads a profile/level byte, a packed
 * stream-type byte, a 24-bit buffer size and two 32-bit bitrates, then parses the nested
 * descriptor when the next byte is 0x05, the same value that the info class passes to its base.
 * Both classes keep their payload size in the inherited length, and the configuration descriptor's
 * length includes the nested Size. The SpecificInfo setter keeps these two in step. ToByteArray
 * writes the base header, then the payload, with the nested descriptor appended.
 */
using System;
using System.Linq;
using System.IO;

namespace Peldatro.RecordFileStream
{
    public class MPEG4DecoderConfigDescriptor : MPEG4Descriptor
    {
        protected Int32 profileAndLevelIndication;
        protected Int32 streamType;
        protected Boolean upStream;
        protected UInt32 bufferSizeDB;
        protected UInt32 maxBitrate;
        protected UInt32 avgBitrate;
        protected Boolean specificInfoFlag;

        protected MPEG4DecoderSpecificInfo decoderSpecificInfo;

        /// <summary>
        /// Only maxBitrate is read and written here; avgBitrate is unaffected.
        /// </summary>
        public UInt32 Bitrate
        {
            get
            {
                return this.maxBitrate;
            }
            set
            {
                this.maxBitrate = value;
            }
        }
        /// <summary>
        /// Returns null when there is no nested descriptor. Setting a value with no nested
        /// descriptor does nothing; otherwise length changes by exactly the change in the nested
        /// Size.
        /// </summary>
        public Byte[] SpecificInfo
        {
            get
            {
                return decoderSpecificInfo == null ? null : decoderSpecificInfo.Info;
            }
            set
            {
                if (decoderSpecificInfo != null)
                {
                    length -= decoderSpecificInfo.Size;
                    decoderSpecificInfo.Info = value;
                    length += decoderSpecificInfo.Size;
                }
            }
        }

        public MPEG4DecoderConfigDescriptor(Byte[] buffer, ref Int32 offset)
            : base(buffer, ref offset)
        {
            profileAndLevelIndication = (Byte)(buffer[offset++]);
            // The same byte holds three fields, so offset advances only on the third read.
            // Example: 0x15 gives stream type 5, upStream false and specificInfoFlag true.
            streamType = (Byte)(buffer[offset] & 0xfc) >> 2;
            upStream = ((buffer[offset] & 0x02) >> 1) == 1;
            specificInfoFlag = (buffer[offset++] & 0x01) == 0x01;
            // Buffer size is a 24-bit field.
            bufferSizeDB = (UInt32)(ByteController.ReadBytes(buffer, ref offset, 3));
            maxBitrate = (UInt32)(ByteController.ReadBytes(buffer, ref offset, 4));
            avgBitrate = (UInt32)(ByteController.ReadBytes(buffer, ref offset, 4));

            // Only a following 0x05 byte is parsed as nested info; any other byte is left unread
            // and decoderSpecificInfo stays null.
            if (offset < buffer.Length)
            {
                Int32 type = (Byte)buffer[offset];
                switch (type)
                {
                    case 0x05:
                        decoderSpecificInfo = new MPEG4DecoderSpecificInfo(buffer, ref offset);
                        break;
                }
            }
        }
        /// <summary>
        /// Counts 1+1+3+4+4 = 13 payload bytes plus the nested Size; the second byte holds the
        /// stream type, and upStream and specificInfoFlag default to false.
        /// </summary>
        public MPEG4DecoderConfigDescriptor()
            : base(4)
        {

            profileAndLevelIndication = 0x40;
            length += 1;

            streamType = 0x05;
            length += 1;

            bufferSizeDB = 0;
            length += 3;

            maxBitrate = 0;
            length += 4;

            avgBitrate = 0;
            length += 4;

            decoderSpecificInfo = new MPEG4DecoderSpecificInfo();
            length += decoderSpecificInfo.Size;
        }

        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();
            // The nested Size is excluded here because the nested descriptor writes its own bytes
            // after this payload.
            Byte[] data = new Byte[length - (decoderSpecificInfo != null ? decoderSpecificInfo.Size : 0)];
            Int32 offset = 0;
            data[offset++] = (Byte)profileAndLevelIndication;
            // Stream type is shifted into the upper 6 bits with the up-stream flag in bit 1. For
            // example, type 5 gives 0x14, or 0x16 with up-stream. Bit 0 is specificInfoFlag.
            data[offset++] = (Byte)((streamType << 2) | (upStream ? 0x02 : 0x00) | (specificInfoFlag ? 0x01 : 0x00));
            ByteController.WriteBytes(bufferSizeDB, data, ref offset, 3);
            ByteController.WriteBytes(maxBitrate, data, ref offset, 4);
            ByteController.WriteBytes(avgBitrate, data, ref offset, 4);

            using (MemoryStream mstream = new MemoryStream())
            {
                mstream.Write(header, 0, header.Length);
                mstream.Write(data, 0, data.Length);
                if (decoderSpecificInfo != null)
                {
                    data = decoderSpecificInfo.ToByteArray();
                    mstream.Write(data, 0, data.Length);
                }
                return mstream.ToArray();
            }
        }
    }

    /// <summary>
    /// Holds opaque decoder bytes whose count is kept in length.
    /// </summary>
    public class MPEG4DecoderSpecificInfo : MPEG4Descriptor
    {
        protected Byte[] info;
        public Byte[] Info
        {
            get
            {
                return info;
            }
            set
            {
                info = value;
                // A null value sets length to 0.
                length = info != null ? info.Length : 0;
            }
        }

        public MPEG4DecoderSpecificInfo(Byte[] buffer, ref Int32 offset)
            : base(buffer, ref offset)
        {
            // The payload is copied only when length is positive and fits in the buffer; otherwise
            // info stays null.
            if (length > 0 && (offset + length) <= buffer.Length)
            {
                info = new byte[length];
                MP4Atom.ReadBlock(buffer, ref offset, info);
            }
        }
        /// <summary>
        /// Starts with no payload; info is null until it is set.
        /// </summary>
        public MPEG4DecoderSpecificInfo():base(5)
        {
        }

        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();

            using (MemoryStream mstream = new MemoryStream())
            {
                mstream.Write(header, 0, header.Length);
                if (info != null)
                {
                    mstream.Write(info, 0, info.Length);
                }
                return mstream.ToArray();
            }
        }
    }

}
