/*
 * Builds, parses and serializes an "avcC" sample description extension holding an H.264 decoder
 * configuration: a small header (version, profile, compatibility, level, NAL length size) plus at
 * most one SPS and one PPS. The default constructor fills fixed header values and counts their
 * bytes into the inherited size, while the parsing constructor reads them from a buffer. The
 * DecoderSpecificInfo setter splits an Annex B start-code stream, keeps the SPS (type 7) and PPS
 * (type 8) units and adjusts size. The getter rebuilds that stream from the stored sets.
 * ToByteArray allocates its payload from size, so size must track the stored parameter sets.
 */
using System;
using System.Linq;
using System.IO;

using Peldatro.AudioVideoFormats.H264;


namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class VideoSampleDescriptionAvcC : MediaSampleDescriptionExtension
    {
        private int configurationVersion = 1;
        private int avcProfileIndication;
        private int profile_compatibility;
        private int avcLevelIndication;
        private int lengthSizeMinusOne;

        private Byte[] sps_nal_unit_content;
        private Byte[] pps_nal_unit_content;

        /// <summary>
        /// Four-byte prefix used both to split the setter's input and to prefix each unit the
        /// getter emits.
        /// </summary>
        private byte[] start_code = new byte[] { 0x00, 0x00, 0x00, 0x01 };
        /// <summary>
        /// Cached getter result; the setter clears it so the next read rebuilds it from the stored
        /// SPS and PPS.
        /// </summary>
        private byte[] nal_unit_head;
        public override byte[] DecoderSpecificInfo 
        {
            get
            {
                // Rebuilt only when the cache is empty; if neither set is stored, length is 0 and
                // null is returned. Example: a 10-byte SPS and 4-byte PPS give (10+4)+(4+4)=22
                // bytes laid out as start code, SPS, start code, PPS.
                if (nal_unit_head == null)
                {
                    int length = (sps_nal_unit_content != null ? sps_nal_unit_content.Length + 4 : 0) + (pps_nal_unit_content != null ? pps_nal_unit_content.Length + 4 : 0);
                    if (length > 0)
                    {
                        nal_unit_head = new byte[length];
                        int offset = 0;
                        if (sps_nal_unit_content != null)
                        {
                            Buffer.BlockCopy(start_code, 0, nal_unit_head, offset, start_code.Length);
                            offset += start_code.Length;
                            Buffer.BlockCopy(sps_nal_unit_content, 0, nal_unit_head, offset, sps_nal_unit_content.Length);
                            offset += sps_nal_unit_content.Length;
                        }
                        if (pps_nal_unit_content != null)
                        {
                            Buffer.BlockCopy(start_code, 0, nal_unit_head, offset, start_code.Length);
                            offset += start_code.Length;
                            Buffer.BlockCopy(pps_nal_unit_content, 0, nal_unit_head, offset, pps_nal_unit_content.Length);
                            offset += pps_nal_unit_content.Length;
                        }
                    }
                }
                return nal_unit_head;
            }
            set
            {
                // A null value is ignored and the stored parameter sets are kept.
                if (value != null)
                {

                    nal_unit_head = null;
                    // start holds the index of the next start code, or -1 once none remains, which
                    // ends the loop.
                    int start = value.Find(start_code, 0, value.Length);
                    int nal_unit_type = 0;
                    int offset = 0;
                    while (start != -1)
                    {
                        offset = start + start_code.Length;
                        // A start code at the very end of the input has no NAL payload after it,
                        // so scanning stops.
                        if (offset >= value.Length)
                        {
                            break;
                        }
                        // The following start code is located before copying, so it marks where
                        // the current unit ends.
                        start = value.Find(start_code, offset, value.Length - offset);
                        // The low five bits of the first NAL byte give nal_unit_type; units other
                        // than 7 and 8 are skipped.
                        nal_unit_type = value[offset] & 0x1f;
                        // Example: start codes at 0 and 14 in a 20-byte input give offset 4 and
                        // count 10 for the first unit; the last unit runs to the end of the input.
                        int count = (start > -1 ? start : value.Length) - offset;
                        switch (nal_unit_type)
                        {
                            case 7:
                                // A repeated SPS replaces the stored one, so its old length and
                                // 2-byte length field are removed from size before the new one is
                                // added.
                                if (sps_nal_unit_content != null)
                                {
                                    size -= (UInt32)(sps_nal_unit_content.Length * sizeof(Byte) + 2);
                                }
                                sps_nal_unit_content = new byte[count];
                                Buffer.BlockCopy(value, offset, sps_nal_unit_content, 0, count);
                                size += (UInt32)(sps_nal_unit_content.Length * sizeof(Byte) + 2);
                                // Starting at 1 skips the NAL header byte; profile and level are
                                // copied from the parsed SPS into the header fields that
                                // ToByteArray writes.
                                int sps_offset = 1;
                                H264SeqParameter parameter = new H264SeqParameter(sps_nal_unit_content, sps_nal_unit_content.Length - 1, ref sps_offset);
                                if(parameter != null)
                                {
                                    avcProfileIndication = parameter.profile_idc;
                                    avcLevelIndication = parameter.level_idc;
                                }
                                break;
                            case 8:
                                // Same size bookkeeping as the SPS case, but the PPS is stored
                                // without being parsed.
                                if (pps_nal_unit_content != null)
                                {
                                    size -= (UInt32)(pps_nal_unit_content.Length * sizeof(Byte) + 2);
                                }
                                pps_nal_unit_content = new byte[count];
                                Buffer.BlockCopy(value, offset, pps_nal_unit_content, 0, count);
                                size += (UInt32)(pps_nal_unit_content.Length * sizeof(Byte) + 2);
                                break;
                        }
                    }
                }
            }

        }

        public Int32 NalSizeFieldLength
        {
            get
            {
                // A stored value of 3 reports 4; a stored value of 0 or less reports 0.
                return lengthSizeMinusOne <= 0 ? 0 : lengthSizeMinusOne + 1;
            }
        }

        /// <summary>
        /// Each header field and the two count bytes add one byte to size; the SPS and PPS fields
        /// are still null here, so the two length checks add nothing.
        /// </summary>
        public VideoSampleDescriptionAvcC()
            : base("avcC")
        {
            this.configurationVersion = 1;
            this.size += 1;

            this.avcProfileIndication = 0x42;
            this.size += 1; ;

            this.profile_compatibility = 0xc0;
            this.size += 1;

            this.avcLevelIndication = 0x16;
            this.size += 1;

            this.lengthSizeMinusOne = 3;
            this.size += 1;

            this.size += 1;

            if (this.sps_nal_unit_content != null)
            {
                this.size += (UInt32)(2 + this.sps_nal_unit_content.Length);
            }

            this.size += 1;
            if (this.pps_nal_unit_content != null)
            {
                this.size += (UInt32)(2 + this.pps_nal_unit_content.Length);
            }
        }

        /// <summary>
        /// Reads the payload starting at offset and advances it; when offset is already past the
        /// buffer, the defaults of 0 and null are kept.
        /// </summary>
        public VideoSampleDescriptionAvcC(UInt32 size, Byte[] type, Byte[] buffer, ref Int32 offset) : base(size, type)
        {
            if (offset < buffer.Length)
            {
                this.configurationVersion = (int)buffer[offset++];
                this.avcProfileIndication = (int)buffer[offset++];
                this.profile_compatibility = (int)buffer[offset++];
                this.avcLevelIndication = (int)buffer[offset++];
                int temp = buffer[offset];
                // Only the low two bits hold the length-size value.
                this.lengthSizeMinusOne = buffer[offset++] & 0x03;
                temp = buffer[offset++];
                // The low five bits of this byte give the SPS count.
                Int32 parameter_sets = temp & 0x1f;
                Int32 string_length = 0;
                // Each SPS read overwrites the previous one, so only the last is kept.
                for (var i = 0; i < parameter_sets; i++)
                {
                    string_length = (Int32)ByteController.ReadBytes(buffer, ref offset, 2);
                    // A length that would run past the buffer ends parsing and leaves any later
                    // fields unset.
                    if (string_length < 0 || offset + string_length > buffer.Length)
                    {
                        return;
                    }
                    sps_nal_unit_content = new byte[string_length];
                    ByteController.ReadBlock(buffer, ref offset, sps_nal_unit_content);
                }
                // Without a PPS count byte, the PPS stays null.
                if (offset >= buffer.Length)
                {
                    return;
                }
                // Unlike the SPS count, the whole byte is used as the PPS count.
                Int32 PPS_count = (Int32)(buffer[offset++]);
                for (var i = 0; i < PPS_count; i++)
                {
                    string_length = (Int32)ByteController.ReadBytes(buffer, ref offset, 2);
                    if (string_length < 0 || offset + string_length > buffer.Length)
                    {
                        return;
                    }
                    pps_nal_unit_content = new byte[string_length];
                    ByteController.ReadBlock(buffer, ref offset, pps_nal_unit_content);
                }
            }
        }
        /// <summary>
        /// The payload is sized as size minus the header length, so it fits only when size matches
        /// the stored parameter sets.
        /// </summary>
        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();
            Byte[] data = new Byte[this.size - header.LongLength];

            Int32 offset = 0;
            data[offset++] = (Byte)this.configurationVersion;
            data[offset++] = (Byte)this.avcProfileIndication;
            data[offset++] = (Byte)this.profile_compatibility;
            data[offset++] = (Byte)this.avcLevelIndication;
            // The upper six bits of this byte are written as zero.
            data[offset++] = (Byte)(this.lengthSizeMinusOne & 0x03);
            
            // At most one SPS and one PPS are written, so each count is 0 or 1. Each count byte
            // is followed by its parameter set when one is stored.
            if (this.sps_nal_unit_content == null)
            {
                data[offset++] = (Byte)0;
            }else
            {
                data[offset++] = (Byte)(0x01);
                // Each parameter set is preceded by a 2-byte length.
                ByteController.WriteBytes(this.sps_nal_unit_content.Length, data, ref offset, 2);
                Buffer.BlockCopy(this.sps_nal_unit_content, 0, data, offset, this.sps_nal_unit_content.Length);
                offset += this.sps_nal_unit_content.Length;
            }

            if (this.pps_nal_unit_content == null)
            {
                data[offset++] = (Byte)0;
            }else
            {
                data[offset++] = (Byte)(0x01);
                ByteController.WriteBytes(this.pps_nal_unit_content.Length, data, ref offset, 2);
                Buffer.BlockCopy(this.pps_nal_unit_content, 0, data, offset, this.pps_nal_unit_content.Length);
                offset += this.pps_nal_unit_content.Length;
            }

            // The header and payload are concatenated into a single array.
            using (MemoryStream mstream = new MemoryStream())
            {
                mstream.Write(header, 0, header.Length);
                mstream.Write(data, 0, data.Length);
                return mstream.ToArray();
            }
        }

    }
}
