/*
 * Reads and writes the audio part of a sample description. The base class handles the version,
 * revision and vendor header. This class adds the channel count, sample size, compression ID,
 * packet size and a 16.16 fixed-point sample rate, and an optional extension box such as esds may
 * follow. The WaveFormat property converts between these fields and a WaveFormatEx. The running
 * size field must match the serialized length, because ToByteArray works out the audio block's
 * length from it.
 */
using System;
using System.IO;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    public class AudioSampleDescription : MediaSampleDescription
    {
        /// <summary>
        /// A new object is built on every get, so changes made to the returned object do not flow
        /// back here; assign the property to apply them.
        /// </summary>
        public WaveFormatEx WaveFormat
        {
            get {
                WaveFormatEx waveFormatEx = new WaveFormatEx();
                waveFormatEx.wBitsPerSample = sample_size;
                waveFormatEx.nChannels = number_of_channels;
                // The rate is stored as 16.16 fixed point, so the shift keeps the integer part:
                // 44100 Hz stored as 0xAC440000 gives 44100.
                waveFormatEx.nSamplesPerSec = (int)(sample_rate >> 16);
                // Block align is whole bytes per sample times channels: 16-bit stereo gives 2 * 2
                // = 4, and 12-bit mono rounds 1.5 up to 2.
                waveFormatEx.nBlockAlign = (short)((Math.Ceiling((double)waveFormatEx.wBitsPerSample / 8)) * waveFormatEx.nChannels);
                return waveFormatEx;
            }
            set
            {
                // A null format sets the fields to zero rather than failing.
                if (value == null)
                {
                    sample_size = number_of_channels = 0;
                    sample_rate = 0;
                }
                else
                {
                    sample_size = value.wBitsPerSample;
                    number_of_channels = value.nChannels;
                    // The shift is done on an int before the cast, so only rates up to 65535 keep
                    // all their bits.
                    sample_rate = (uint)(value.nSamplesPerSec << 16);
                }
            }
        }

        private Int16 number_of_channels;
        private Int16 sample_size;
        private Int16 compression_ID;
        private Int16 packet_size;
        private UInt32 sample_rate;

        // not used if sample desc ver=0
        private Int32 samples_per_packet;
        private Int32 bytes_per_packet;
        private Int32 bytes_per_frame;
        private Int32 bytes_per_sample;

        public AudioSampleDescription(byte[] buffer, ref int offset)
            : base(buffer, ref offset)
        {
            number_of_channels = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            sample_size = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            compression_ID = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            packet_size = (Int16)ByteController.ReadBytes(buffer, ref offset, 2);
            sample_rate = (UInt32)ByteController.ReadBytes(buffer, ref offset, 4);
            // Version 1 descriptions carry four extra 32-bit fields; version 0 stops after the
            // sample rate.
            if (version == 1)
            {
                samples_per_packet = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                bytes_per_packet = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                bytes_per_frame = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
                bytes_per_sample = (Int32)ByteController.ReadBytes(buffer, ref offset, 4);
            }

            // Any bytes left in the buffer are read as one extension box; Parse returns null for
            // types it does not recognise.
            if (offset < buffer.Length)
            {
                mediaSampleDescriptionExtension = MediaSampleDescriptionExtension.Parse(buffer, ref offset);
            }
        }

        /// <summary>
        /// Starts from the base 8-byte header and adds the 12 bytes of the version 0 audio fields,
        /// so size is 20 before any extension; only AAC gets an esds extension.
        /// </summary>
        public AudioSampleDescription(StreamFormat format, WaveFormatEx waveFormatEx)
        {
            //0-2 ver=0
            number_of_channels = 0;
            size += 2;
            sample_size = 0;
            size += 2;
            compression_ID = 0;
            size += 2;
            packet_size = 0;
            size += 2;
            sample_rate = 0;
            size += 4;
            // Applying the format after the zero defaults overwrites channels, sample size and
            // rate; size does not change.
            WaveFormat = waveFormatEx;

            if (format == StreamFormat.AAC)
            {
                //SampleDescriptionEsds
                mediaSampleDescriptionExtension = new SampleDescriptionEsds();
            }

            if (mediaSampleDescriptionExtension != null)
            {
                size += mediaSampleDescriptionExtension.Size;
            }
        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            // The audio block length is size minus the base header and the extension, which is 20
            // - 8 = 12 bytes for a description built by the second constructor.
            byte[] bufferAudio = new byte[size - buffer.Length - (mediaSampleDescriptionExtension != null ? mediaSampleDescriptionExtension.Size : 0)];
            int offset = 0;
            ByteController.WriteBytes(number_of_channels, bufferAudio, ref offset, 2);
            ByteController.WriteBytes(sample_size, bufferAudio, ref offset, 2);
            ByteController.WriteBytes(compression_ID, bufferAudio, ref offset, 2);
            ByteController.WriteBytes(packet_size, bufferAudio, ref offset, 2);
            ByteController.WriteBytes(sample_rate, bufferAudio, ref offset, 4);
            if (version == 1)
            {
                ByteController.WriteBytes(samples_per_packet, bufferAudio, ref offset, 4);
                ByteController.WriteBytes(bytes_per_packet, bufferAudio, ref offset, 4);
                ByteController.WriteBytes(bytes_per_frame, bufferAudio, ref offset, 4);
                ByteController.WriteBytes(bytes_per_sample, bufferAudio, ref offset, 4);
            }

            using (MemoryStream ms = new MemoryStream())
            {
                ms.Write(buffer, 0, buffer.Length);
                ms.Write(bufferAudio, 0, bufferAudio.Length);
                if (mediaSampleDescriptionExtension != null)
                {
                    bufferAudio = mediaSampleDescriptionExtension.ToByteArray();
                    ms.Write(bufferAudio, 0, bufferAudio.Length);
                }
                return ms.ToArray();
            }
        }
    }
}
