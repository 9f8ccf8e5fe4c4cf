using System;
using System.Linq;
using System.IO;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// ES descriptor (tag 3) holding a decoder config descriptor (tag 4) and an SL config
    /// descriptor (tag 6). The inherited length counts this descriptor's own fields plus the full
    /// size of both children, so any change to a child has to be mirrored here.
    /// </summary>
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
                // Only an existing child is changed; with no decoder config the value is dropped.
                // The old size is taken out before the change and the new one added after, so
                // length stays equal to own fields plus children.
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
                return decoderConfigDescriptor == null ? 0 : decoderConfigDescriptor.Bitrate;
            }
            // Sets only the maximum bitrate; the average stays as it was. The field is fixed
            // width, so length does not change.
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
            ES_ID = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            // Flags byte: bit 7 is stream dependence, bit 6 is URL, bit 5 is OCR stream, and the
            // low 5 bits are stream priority. Only the last read advances the offset.
            streamDependenceFlag = ((buffer[offset] & 0x80) >> 7) == 1;
            URL_Flag = ((buffer[offset] & 0x40) >> 6)==1;
            OCRstreamFlag = ((buffer[offset] & 0x20) >> 5) == 1;
            streamPriority = (Int32)(buffer[offset++] & 0x1f);
            if (streamDependenceFlag)
            {
                // The depended-on stream id is read only to move past it and is then discarded.
                ByteController.ReadBytes(buffer, ref offset, 2);
            }
            if (URL_Flag)
            {
                URLlength = (Int16)ByteController.ReadBytes(buffer, ref offset, 1);
                // The URL is copied only when it fits in the buffer. Otherwise the offset is not
                // moved past it.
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
            // Children are read until the buffer ends, not until this descriptor's length runs
            // out. An SL config ends parsing, so it has to come last. Any tag other than 4 or 6
            // throws.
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
                        throw new UnexpectedESDescriptorException(value);
                }
            }
        }
        /// <summary>
        /// Default: ES_ID 0, all flags clear, priority 0, with a default decoder config and SL
        /// config. Length = 2 (ES_ID) + 1 (flags byte) + both child sizes.
        /// </summary>
        public MPEG4ESDescriptor()
            : base(3)
        {
            ES_ID = 0;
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
            // Holds own fields only: length minus the children, which are serialized separately
            // below. For the default descriptor this is 3 bytes.
            Byte[] data = new Byte[length - (decoderConfigDescriptor != null ? decoderConfigDescriptor.Size : 0) - (slConfigDescriptor != null ? slConfigDescriptor.Size : 0)];

            Int32 offset = 0;
            ByteController.WriteBytes(ES_ID, data, ref offset, 2);
            data[offset] = (Byte)(0);

            // The flag bits are always written as zero; only the 5-bit priority goes into this
            // byte.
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

    /// <summary>
    /// Decoder config descriptor (tag 4). Length counts 13 bytes of fixed fields plus the size of
    /// the optional decoder specific info child.
    /// </summary>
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
        /// Maps to the maximum bitrate only; the average bitrate is never changed through this
        /// property.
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
        public Byte[] SpecificInfo
        {
            get
            {
                return decoderSpecificInfo == null ? null : decoderSpecificInfo.Info;
            }
            set
            {
                // Ignored when no specific info child exists. The child's size is taken out and
                // added back around the change, so length keeps matching it.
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
            // Second byte: stream type in the upper 6 bits, up-stream flag in bit 1, bit 0 kept in
            // specificInfoFlag.
            streamType = (Byte)(buffer[offset] & 0xfc) >> 2;
            upStream = ((buffer[offset] & 0x02) >> 1) == 1;
            specificInfoFlag = (buffer[offset++] & 0x01) == 0x01;
            // Buffer size is 24 bits; both bitrates are 32 bits.
            bufferSizeDB = (UInt32)(ByteController.ReadBytes(buffer, ref offset, 3));
            maxBitrate = (UInt32)(ByteController.ReadBytes(buffer, ref offset, 4));
            avgBitrate = (UInt32)(ByteController.ReadBytes(buffer, ref offset, 4));

            // Only a tag 5 child is consumed here. Any other byte is left in place for the caller
            // to read.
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
        public MPEG4DecoderConfigDescriptor()
            : base(4)
        {

            // Defaults give length 1 + 1 + 3 + 4 + 4 = 13 bytes plus the empty specific info
            // child.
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
            // Own fields only; the child follows them in the stream.
            Byte[] data = new Byte[length - (decoderSpecificInfo != null ? decoderSpecificInfo.Size : 0)];
            Int32 offset = 0;
            data[offset++] = (Byte)profileAndLevelIndication;
            // Stream type is shifted into the upper 6 bits with the up-stream flag in bit 1. For
            // example, type 5 gives 0x14, or 0x16 with up-stream. Bit 0 is always written as zero.
            data[offset++] = (Byte)((streamType << 2) | (upStream ? 0x02 : 0x00));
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
    /// Decoder specific info (tag 5). The payload is a byte block whose length is exactly the
    /// descriptor length.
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
                // Setting null empties the payload and sets length to 0.
                info = value;
                length = info != null ? info.Length : 0;
            }
        }

        public MPEG4DecoderSpecificInfo(Byte[] buffer, ref Int32 offset)
            : base(buffer, ref offset)
        {
            // Copied only when the declared length fits in the buffer. Otherwise info stays null
            // and the offset stays just after the header.
            if (length > 0 && (offset + length) <= buffer.Length)
            {
                info = new byte[length];
                MP4Atom.ReadBlock(buffer, ref offset, info);
            }
        }
        /// <summary>
        /// Starts with no payload; a value is supplied later through Info.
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

    /// <summary>
    /// SL config descriptor (tag 6).
    /// </summary>
    public class MPEG4SLConfigDescriptor : MPEG4Descriptor
    {
        protected Byte predefined;
        protected Boolean useAccessUnitStartFlag;
        protected Boolean useAccessUnitEndFlag;
        protected Boolean useRandomAccessPointFlag;
        protected Boolean usePaddingFlag;
        protected Boolean useTimeStampsFlag;
        protected Boolean useWallClockTimeStampFlag;
        protected Boolean useIdleFlag;
        protected Boolean durationFlag;
        protected Int32 timeStampResolution;
        protected Int32 OCRResolution;
        protected Byte timeStampLength;
        protected Byte OCRLength;
        protected Byte AU_Length;
        protected Byte instantBitrateLength;
        protected Byte degradationPriorityLength;
        protected Byte seqNumLength;
        protected Int32 timeScale;
        protected Int16 accessUnitDuration;
        protected Int16 compositionUnitDuration;
        protected Double wallClockTimeStamp;
        protected Int32 startDecodingTimeStamp;
        protected Int32 startCompositionTimeStamp;

        protected Boolean OCRstreamFlag;
        protected Byte reserved;
        protected Int16 OCR_ES_Id;
        public MPEG4SLConfigDescriptor(Byte[] buffer, ref Int32 offset)
            : base(buffer, ref offset)
        {
            predefined = buffer[offset++];
            // Only predefined value 0 carries the detailed fields below. Any other value ends
            // parsing right after this byte.
            if (predefined == 0)
            {
                useAccessUnitStartFlag = ((buffer[offset] & 0x80) >> 7) == 1;
                useAccessUnitEndFlag = ((buffer[offset] & 0x40) >> 6) == 1;
                useRandomAccessPointFlag = ((buffer[offset] & 0x20) >> 5) == 1;
                usePaddingFlag = ((buffer[offset] & 0x10) >> 4) == 1;
                useTimeStampsFlag = ((buffer[offset] & 0x08) >> 3) == 1;
                useWallClockTimeStampFlag = ((buffer[offset] & 0x04) >> 2) == 1;
                useIdleFlag = ((buffer[offset] & 0x02) >> 1) == 1;
                durationFlag = (buffer[offset] & 0x01) == 1;
                timeStampResolution = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                OCRResolution = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                timeStampLength = buffer[offset++];
                OCRLength = buffer[offset++];
                AU_Length = buffer[offset++];
                instantBitrateLength = buffer[offset++];
                degradationPriorityLength = (Byte)(buffer[offset] & 0xf0);
                seqNumLength = (Byte)(buffer[offset++] & 0x0f);
                if (durationFlag)
                {
                    timeScale = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                    accessUnitDuration = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
                    compositionUnitDuration = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
                }
                if (useTimeStampsFlag)
                {
                    if (useWallClockTimeStampFlag)
                    {
                        wallClockTimeStamp = ByteController.ReadBytes(buffer, ref offset, 8);
                    }
                    Int32 shift = 0;
                    startDecodingTimeStamp = (Int32)ByteController.ReadBits(buffer, offset, ref shift, timeStampLength);
                    startCompositionTimeStamp = (Int32)ByteController.ReadBits(buffer, offset, ref shift, timeStampLength);
                    // The two timestamps are packed back to back at bit level, and the offset
                    // moves by whole bytes, rounding up. For example, two 33-bit stamps use 66
                    // bits, which is 9 bytes.
                    offset += (Int32)Math.Ceiling((Double)shift / 8);
                }
            }else
            {
                return;
            }

            // The OCR stream flag byte is read only on the predefined 0 path.
            OCRstreamFlag = ((buffer[offset] & 0x80) >> 7) == 1;
            reserved = (byte)(buffer[offset++] & 0x7f);
            if (OCRstreamFlag)
            {
                OCR_ES_Id = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            }
        }

        /// <summary>
        /// Default uses predefined value 2, so the payload is that single byte.
        /// </summary>
        public MPEG4SLConfigDescriptor()
            : base(6)
        {
            predefined = 0x02;
            length = 1;
        }

        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();
            Byte[] data = new Byte[length];

            Int32 offset = 0;
            // Only the predefined byte is written.
            data[offset++] = (Byte)predefined;

            using (MemoryStream mstream = new MemoryStream())
            {
                mstream.Write(header, 0, header.Length);
                mstream.Write(data, 0, data.Length);
                return mstream.ToArray();
            }
        }
    }
}
