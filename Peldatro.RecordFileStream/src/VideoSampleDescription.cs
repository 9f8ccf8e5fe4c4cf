/*
 * Describes a video sample entry: temporal and spatial quality, width, height, 16.16 resolutions,
 * data size, frame count, a 32-byte compressor name, depth and color table id, followed by an
 * optional extension. The parsing constructor reads these 62 bytes after the base header and
 * parses any remaining bytes as an extension. The other constructor sets default values, counts
 * the same 62 bytes into size and attaches an esds extension for MPEG4 or an avcC extension for
 * H264. ToByteArray writes the header, the fixed fields and then the extension's own bytes, in the
 * same order the parser reads them.
 */
using System;
using System.Linq;
using System.IO;

using VideoSource;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.MPEG4;

namespace Peldatro.RecordFileStream
{
    public class VideoSampleDescription : MediaSampleDescription
    {
        private int temporal_quality;
        private int spatial_quality;
        private Int16 width;
        private Int16 height;
        private Int32 horizontal_resolution;
        private Int32 vertical_resolution;
        private Int32 data_size;
        private Int16 frame_count;
        /// <summary>
        /// A fixed 32-byte field; it stays all zero in built descriptions, and parsing fills it
        /// from the buffer.
        /// </summary>
        private byte[] compressor_name = new byte[32];
        private Int16 depth;
        private Int16 color_table_id;

        /// <summary>
        /// The setter truncates to Int16, so values above 32767 wrap; for example, 40000 becomes
        /// -25536.
        /// </summary>
        public Int32 Width 
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = (Int16)value;
            }
        }
        public Int32 Height 
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = (Int16)value;
            }
        }

        /// <summary>
        /// The field order here must match ToByteArray so that written entries parse back.
        /// </summary>
        public VideoSampleDescription(Byte[] buffer, ref Int32 offset) : base(buffer, ref offset)
        {
                this.temporal_quality = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.spatial_quality = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.width = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
                this.height = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
                this.horizontal_resolution = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.vertical_resolution = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.data_size = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.frame_count = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
                // Reads exactly 32 bytes, the length of compressor_name.
                ByteController.ReadBlock(buffer, ref offset, compressor_name);
                this.depth = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
                this.color_table_id = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);

            if (offset < buffer.Length)
            {
                this.mediaSampleDescriptionExtension = MediaSampleDescriptionExtension.Parse(buffer, ref offset);
            }
        }

        public VideoSampleDescription(StreamFormat format)
            : base()
        {
            this.temporal_quality = 0;
            this.size += 4;
            this.spatial_quality = 0;
            this.size += 4;
            this.width = 0;
            this.size += 2;
            this.height = 0;
            this.size += 2;
            this.horizontal_resolution = 0;
            this.size += 4;
            this.vertical_resolution = 0;
            this.size += 4;
            // 72<<16 is 72 in 16.16 fixed point (4718592), overwriting the zeros just counted;
            // size is unaffected.
            this.horizontal_resolution = this.vertical_resolution = (72 << 16);
            this.data_size = 0;
            this.size += 4;
            this.frame_count = 1;
            this.size += 2;
            // The compressor name adds 32 bytes, giving 4+4+2+2+4+4+4+2+32+2+2 = 62 in all.
            this.size += this.compressor_name.Length;
            this.depth = 24;
            this.size += 2;
            // -1 is written as 0xFFFF in its two bytes.
            this.color_table_id = (Int16)(-1);
            this.size += 2;

            // Only MPEG4 and H264 get an extension; any other format leaves it null.
            switch (format)
            {
                case StreamFormat.MPEG4:
                    this.mediaSampleDescriptionExtension = new SampleDescriptionEsds();
                    break;
                case StreamFormat.H264:
                    // The avcC extension starts without an SPS or PPS; they are added later
                    // through its DecoderSpecificInfo setter.
                    this.mediaSampleDescriptionExtension = new VideoSampleDescriptionAvcC();
                    break;
            }
            if(this.mediaSampleDescriptionExtension != null)
            {
                this.size += this.mediaSampleDescriptionExtension.Size;
            }
        }

        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();
            // The extension's Size is excluded because the extension serializes itself after the
            // fixed fields.
            Byte[] data = new Byte[this.size - header.LongLength - (this.mediaSampleDescriptionExtension != null ? this.mediaSampleDescriptionExtension.Size : 0)];

            Int32 offset = 0;
            ByteController.WriteBytes(this.temporal_quality, data, ref offset, 4);
            ByteController.WriteBytes(this.spatial_quality, data, ref offset, 4);
            ByteController.WriteBytes(this.width, data, ref offset, 2);
            ByteController.WriteBytes(this.height, data, ref offset, 2);
            ByteController.WriteBytes(this.horizontal_resolution, data, ref offset, 4);
            ByteController.WriteBytes(this.vertical_resolution, data, ref offset, 4);
            ByteController.WriteBytes(this.data_size, data, ref offset, 4);
            ByteController.WriteBytes(this.frame_count, data, ref offset, 2);
            Buffer.BlockCopy(this.compressor_name, 0, data, offset, this.compressor_name.Length);
            offset += this.compressor_name.Length;
            ByteController.WriteBytes(this.depth, data, ref offset, 2);
            ByteController.WriteBytes(this.color_table_id, data, ref offset, 2);

            using (MemoryStream mstream = new MemoryStream())
            {
                mstream.Write(header, 0, header.Length);
                mstream.Write(data, 0, data.Length);
                if (mediaSampleDescriptionExtension != null)
                {
                    data = mediaSampleDescriptionExtension.ToByteArray();
                    mstream.Write(data, 0, data.Length);
                }
                return mstream.ToArray();
            }
        }
    }
}
