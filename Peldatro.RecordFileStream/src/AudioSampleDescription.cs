/*
 * Describes an audio sample entry: channel count, sample size, compression ID, packet size and a
 * 16.16 fixed-point sample rate, with four more fields for version 1 and an optional extension.
 * One constructor parses these from a buffer after the base header; the other counts 12 bytes into
 * size, takes its values from a DirectShow WaveFormatEx and attaches an esds extension for AAC.
 * The WaveFormat property converts between the stored fields and WaveFormatEx. ToByteArray writes
 * the base header, then its own fields, then the extension's own bytes.
 */
using System;
using System.Linq;
using System.IO;
using DirectShowLib;

using VideoSource;

namespace Peldatro.RecordFileStream
{
    public class AudioSampleDescription : MediaSampleDescription
    {
        private Int16 number_of_channels;
        private Int16 sample_size;
        private Int16 compression_ID;
        private Int16 packet_size;
        private UInt32 sample_rate;
        private int samples_per_packet;
        private int bytes_per_packet;
        private int bytes_per_frame;
        private int bytes_per_sample;

        public WaveFormatEx WaveFormat
        {
            // Builds a new WaveFormatEx on each read; shifting right by 16 keeps the integer part
            // of the 16.16 rate.
            get
            {
                WaveFormatEx format = new WaveFormatEx();
                format.wBitsPerSample = sample_size;
                format.nChannels = number_of_channels;
                format.nSamplesPerSec = (int)(sample_rate >> 16);
                // Bits are rounded up to whole bytes, then multiplied by the channel count: 16-bit
                // stereo gives 2*2=4, and 12-bit mono gives ceil(1.5)=2.
                format.nBlockAlign = (Int16)(Math.Ceiling((double)format.wBitsPerSample / 8) * format.nChannels);
                return format;
            }
            set
            {
                // A null format zeroes the channel count, sample size and rate.
                if (value == null)
                {
                    this.number_of_channels = this.sample_size = 0;
                    this.sample_rate = 0;
                }else
                {
                    this.sample_size = value.wBitsPerSample;
                    this.number_of_channels = value.nChannels;
                    // The rate is stored as 16.16; for rates of 32768 and up the int shift wraps,
                    // but the cast to UInt32 keeps the same bits, so 44100 stays 44100<<16.
                    this.sample_rate = (UInt32)(value.nSamplesPerSec << 16);
                }
            }
        }

        /// <summary>
        /// The base constructor consumes the common header and sets version, which decides whether
        /// the 16 extra bytes follow.
        /// </summary>
        public AudioSampleDescription(Byte[] buffer, ref Int32 offset) : base(buffer, ref offset)
        {
            this.number_of_channels = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            this.sample_size = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            this.compression_ID = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            this.packet_size = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            this.sample_rate = (UInt32)ByteController.ReadBytes(buffer, ref offset, 4);

            if (this.version == 1)
            {
                this.samples_per_packet = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.bytes_per_packet = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.bytes_per_frame = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                this.bytes_per_sample = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
            }

            // Any bytes left after the fixed fields are parsed as an extension.
            if (offset < buffer.Length)
            {
                this.mediaSampleDescriptionExtension = MediaSampleDescriptionExtension.Parse(buffer, ref offset);
            }
        }
        /// <summary>
        /// Counts 2+2+2+2+4 = 12 bytes for the fixed fields; the version-1 fields are not counted.
        /// </summary>
        public AudioSampleDescription(StreamFormat format, WaveFormatEx waveFormatEx) : base()
        {
            this.number_of_channels = 0;
            this.size += 2;
            this.sample_size = 0;
            this.size += 2;
            this.compression_ID = 0;
            this.size += 2;
            this.packet_size = 0;
            this.size += 2;
            this.sample_rate = 0;
            this.size += 4;
            this.WaveFormat = waveFormatEx;
            // Only AAC gets an extension; any other format leaves it null.
            switch (format)
            {
                case StreamFormat.AAC:
                    this.mediaSampleDescriptionExtension = new SampleDescriptionEsds();
                    break;
            }
            if (this.mediaSampleDescriptionExtension != null)
            {
                this.size += this.mediaSampleDescriptionExtension.Size;
            }
        }

        public override byte[] ToByteArray()
        {
            Byte[] header = base.ToByteArray();
            // The extension's Size is excluded because the extension serializes itself after these
            // fields.
            Byte[] data = new Byte[this.size - header.LongLength - (this.mediaSampleDescriptionExtension != null ? this.mediaSampleDescriptionExtension.Size : 0)];

            Int32 offset = 0;
            ByteController.WriteBytes(this.number_of_channels, data, ref offset, 2);
            ByteController.WriteBytes(this.sample_size, data, ref offset, 2);
            ByteController.WriteBytes(this.compression_ID, data, ref offset, 2);
            ByteController.WriteBytes(this.packet_size, data, ref offset, 2);
            ByteController.WriteBytes(this.sample_rate, data, ref offset, 4);
            // This version check mirrors the one in the parsing constructor, so the written layout
            // reads back the same way.
            if (this.version == 1)
            {
                ByteController.WriteBytes(this.samples_per_packet, data, ref offset, 4);
                ByteController.WriteBytes(this.bytes_per_packet, data, ref offset, 4);
                ByteController.WriteBytes(this.bytes_per_frame, data, ref offset, 4);
                ByteController.WriteBytes(this.bytes_per_sample, data, ref offset, 4);
            }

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
