/*
 * Parses and serializes an MPEG-4 SL config descriptor (tag 6), which MPEG4ESDescriptor reads as
 * its last child. The parsing constructor reads the predefined byte. Only when that byte is 0 does
 * it go on to read the flag bits, resolutions, field lengths, optional durations, packed start
 * timestamps and the OCR stream fields. The default constructor builds a one-byte payload with
 * predefined value 2. Serialization writes the base header and then a payload of the inherited
 * length whose first byte is predefined, so length alone decides how many bytes are written.
 */
using System;
using System.IO;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    /// <summary>
    /// SL config descriptor (tag 6).
    /// </summary>
    public class MPEG4SLConfigDescriptor : MPEG4Descriptor
    {
        /// <summary>
        /// Selects a set of predefined settings; value 0 means the explicit fields below follow in
        /// the data.
        /// </summary>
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
                // Eight one-bit flags share this byte, highest bit first. None of these reads
                // advance offset, so the next four-byte read begins at this same byte.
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
                // Two lengths share one byte. The high nibble is masked but not shifted, so a
                // nibble of 3 is stored as 0x30. The low nibble goes to seqNumLength, and only
                // that second read advances the offset.
                degradationPriorityLength = (Byte)(buffer[offset] & 0xf0);
                seqNumLength = (Byte)(buffer[offset++] & 0x0f);
                // Duration fields take 8 bytes: 4 for the time scale and 2 each for the access
                // unit and composition unit durations.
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
                    // shift starts at bit 0 of the current byte and is passed by reference to both
                    // reads, so the second timestamp starts where the first one ended.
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
                // For a nonzero predefined value, every field after predefined keeps its default
                // value.
                return;
            }

            // The OCR stream flag byte is read only on the predefined 0 path.
            OCRstreamFlag = ((buffer[offset] & 0x80) >> 7) == 1;
            // The low 7 bits are kept as reserved. The 2-byte OCR ES id follows only when the top
            // bit is set.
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
            // length counts only the payload, so the single predefined byte makes it 1.
            // ToByteArray sizes its data array from this value.
            length = 1;
        }

        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();
            // Because data is sized from length, a parsed predefined-0 descriptor is written with
            // every byte after the first left as zero.
            Byte[] data = new Byte[length];

            Int32 offset = 0;
            // Only the predefined byte is written.
            data[offset++] = predefined;

            using (MemoryStream mstream = new MemoryStream())
            {
                mstream.Write(header, 0, header.Length);
                mstream.Write(data, 0, data.Length);
                return mstream.ToArray();
            }
        }
    }
}
