/*
 * Defines sample description extension boxes: esds, wave, frma, mp4a, a four-zero terminator and
 * d263. Each can be parsed from a buffer at an offset, after its size and type have been read, or
 * built with defaults. Each type keeps the inherited size equal to the serialized length. Default
 * constructors add each field's byte count to size, and ToByteArray sizes its own payload as size
 * minus the base header and any nested child. Wave holds frma, mp4a, esds and terminator children
 * and forwards DecoderSpecificInfo and Bitrate to its esds child, which forwards them to its ES
 * descriptor. A size change in a nested child is mirrored at each level.
 */
using System;
using System.IO;
using System.Text;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    /// <summary>
    /// An esds box holds one version byte and three flag bytes, followed by an ES descriptor whose
    /// full size is part of this box's size.
    /// </summary>
    public class SampleDescriptionEsds : MediaSampleDescriptionExtension
    {
        private byte version;

        /// <summary>
        /// The three flag bytes are kept raw and written back unchanged.
        /// </summary>
        private byte[] flags = new byte[3];

        private MPEG4ESDescriptor esDescriptor;

        public int Version { get { return version; } }

        public override byte[] DecoderSpecificInfo
        {
            get
            {
                if (esDescriptor == null)
                    return null;
                return esDescriptor.DecoderSpecificInfo;
            }
            set
            {
                // The old ES descriptor size is taken out before the change and the new one added
                // after, so size follows the new decoder specific info length. Without an ES
                // descriptor the value is dropped.
                if (esDescriptor != null)
                {
                    size -= (uint)esDescriptor.Size;
                    esDescriptor.DecoderSpecificInfo = value;
                    size += (uint)esDescriptor.Size;
                }
            }
        }

        public override uint Bitrate
        {
            get
            {
                if (esDescriptor == null)
                    return 0;
                return esDescriptor.Bitrate;
            }
            set
            {
                // The bitrate field has a fixed width, so size is left as it is.
                if (esDescriptor != null)
                {
                    esDescriptor.Bitrate = value;
                }
            }
        }

        public SampleDescriptionEsds(uint size, byte[] type, byte[] buffer, ref int offset)
            :base(size, type)
        {
            // Size and type have already been read by the caller. Here the version is one byte,
            // and ReadBlock fills the three flag bytes and advances offset.
            version = buffer[offset++];
            ByteController.ReadBlock(buffer, ref offset, flags);

            // The ES descriptor is read only when bytes remain. It then reads its own children
            // until the end of the buffer, not the end of this box.
            if (offset < buffer.Length)
                esDescriptor = new MPEG4ESDescriptor(buffer, ref offset);
        }

        public SampleDescriptionEsds()
            :base("esds")
        {
            version = 0;
            // Each field's byte count is added to the size set up by the base constructor: 1 for
            // version, 3 for flags, then the full default ES descriptor.
            size ++;
            flags = new byte[3];
            size += (uint)flags.Length;
            esDescriptor = new MPEG4ESDescriptor();
            size += (uint)esDescriptor.Size;
        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            // Size minus the header and the ES descriptor leaves room for the version byte and the
            // three flag bytes; the ES descriptor is appended separately below.
            byte[] esds = new byte[size - buffer.Length - esDescriptor.Size];
            int offset = 0;
            esds[offset++] = version;
            Buffer.BlockCopy(flags, 0, esds, offset, flags.Length);
            offset += flags.Length;
            
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                output.Write(esds, 0, esds.Length);
                if (esDescriptor != null)
                {
                    esds = esDescriptor.ToByteArray();
                    output.Write(esds, 0, esds.Length);
                }
                return output.ToArray();
            }
        }
    }

    /// <summary>
    /// A wave box holds child boxes. Only frma, mp4a, esds and the four-zero terminator are kept,
    /// one of each, and a later child of the same type replaces an earlier one.
    /// </summary>
    public class SampleDescriptionWave : MediaSampleDescriptionExtension
    {
        private SampleDescriptionFrma frmaAtom;

        private SampleDescriptionMp4a mp4aAtom;

        private SampleDescriptionEsds esdsAtom;

        private SampleDescription0000 terminatorAtom;

        public override byte[] DecoderSpecificInfo
        {
            get
            {
                if (esdsAtom == null)
                    return null;
                return esdsAtom.DecoderSpecificInfo;
            }
            set
            {
                if (esdsAtom != null)
                {
                    size -= (uint)esdsAtom.Size;
                    esdsAtom.DecoderSpecificInfo = value;
                    size += (uint)esdsAtom.Size;
                }
            }
        }

        public override uint Bitrate
        {
            get
            {
                if (esdsAtom == null)
                    return 0;
                return esdsAtom.Bitrate;
            }
            set
            {
                if (esdsAtom != null)
                {
                    esdsAtom.Bitrate = value;
                }
            }
        }

        public SampleDescriptionWave(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type)
        {
            int position = offset;
            // size includes the header, so the type length and the 4 size bytes are taken off. For
            // example, size 88 with a 4-byte type gives end = offset + 80, capped at the buffer
            // length.
            long end = Math.Min((long)buffer.Length, position + size - type.Length - 4);
            while (offset < end)
            {
                int start = offset;
                MediaSampleDescriptionExtension atom = Parse(buffer, ref offset);
                // Parse returns null for an unknown type. In that case the child's 32-bit size is
                // read again from its start so the whole child can be skipped.
                if (atom == null)
                {
                    int sizeOffset = start;
                    long childSize = (uint)ByteController.ReadBytes(buffer, ref sizeOffset, 4);
                    // A size under 8 cannot cover a box header, and a child that runs past end
                    // cannot be skipped safely, so either one stops the loop.
                    if (childSize < 8 || start + childSize > end)
                        break;
                    offset = (int)(start + childSize);
                    continue;
                }
                // A child that did not move the offset stops the loop, since otherwise it would be
                // parsed again and again.
                if (offset <= start)
                    break;
                // Children of any other recognised type are parsed and then dropped.
                switch (atom.ExtensionType)
                {
                    case "frma":
                        frmaAtom = atom as SampleDescriptionFrma;
                        break;
                    case "mp4a":
                        mp4aAtom = atom as SampleDescriptionMp4a;
                        break;
                    case "esds":
                        esdsAtom = atom as SampleDescriptionEsds;
                        break;
                    case "\0\0\0\0":
                        terminatorAtom = atom as SampleDescription0000;
                        break;
                }
            }
        }

        public SampleDescriptionWave()
            : base("wave")
        {
            // The default wave holds only an esds child, whose full size is added to this box's
            // size.
            esdsAtom = new SampleDescriptionEsds();
            size += (uint)esdsAtom.Size;
        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            byte[] wave;
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                // Children are written in this fixed order whatever order they were read in, and
                // missing ones are skipped.
                foreach (MediaSampleDescriptionExtension atom in new MediaSampleDescriptionExtension[] { frmaAtom, mp4aAtom, esdsAtom, terminatorAtom })
                {
                    if (atom != null)
                    {
                        wave = atom.ToByteArray();
                        output.Write(wave, 0, wave.Length);
                    }
                }
                // Children of unknown types are not kept; zeros stand in for them, so the length
                // still matches size.
                wave = new byte[size - output.Length];
                output.Write(wave, 0, wave.Length);
                return output.ToArray();
            }
        }
    }

    /// <summary>
    /// An frma box names a data format with a four-character code.
    /// </summary>
    public class SampleDescriptionFrma : MediaSampleDescriptionExtension
    {
        #region static methods

        public static StreamFormat GetStreamFormatByFormat(string format)
        {
            // Matching ignores case, so "AVC1" and "avc1" both give H264; any code not listed
            // gives NONE.
            switch (format.ToLower())
            {
                case "s263":
                case "h263":
                    return StreamFormat.H263;
                case "avc1":
                    return StreamFormat.H264;
                case "mp4v":
                    return StreamFormat.MPEG4;
                case "mjpa":
                case "mjpb":
                    return StreamFormat.MJPEG;
                case "raw":
                    return StreamFormat.RawStream;
                case "alaw":
                    return StreamFormat.PCMA;
                case "ulaw":
                    return StreamFormat.PCMU;
                case ".mp3":
                    return StreamFormat.MP3;
                case "mp4a":
                    return StreamFormat.AAC;
            }
            return StreamFormat.NONE;
        }

        /// <summary>
        /// This is not an exact inverse of the lookup above. MJPEG and RawStream give an empty
        /// string, and H263 always maps to "h263", never "s263".
        /// </summary>
        public static string GetFormatByStreamFormat(StreamFormat format)
        {
            switch (format)
            {
                case StreamFormat.H263:
                    return "h263";
                case StreamFormat.H264:
                    return "avc1";
                case StreamFormat.MPEG4:
                    return "mp4v";
                case StreamFormat.PCMA:
                    return "alaw";
                case StreamFormat.PCMU:
                    return "ulaw";
                case StreamFormat.MP3:
                    return ".mp3";
                case StreamFormat.AAC:
                    return "mp4a";
            }
            return "";
        }

        #endregion

        private byte[] data_format = new byte[4];

        public StreamFormat Format
        {
            get
            {
                // The four stored bytes are decoded with the platform default encoding before the
                // lookup.
                string str = Encoding.Default.GetString(data_format);
                return GetStreamFormatByFormat(str);
            }
            set
            {
                string str = GetFormatByStreamFormat(value);
                // A format with no code leaves data_format unchanged, so a new box keeps its four
                // zero bytes.
                if (str.Length > 0)
                    data_format = Encoding.Default.GetBytes(str);
            }
        }

        public SampleDescriptionFrma(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type)
        {
            ByteController.ReadBlock(buffer, ref offset, data_format);
        }

        public SampleDescriptionFrma(StreamFormat format)
            : base("frma")
        {
            Format = format;
            // Adds 4 bytes for the code; every code GetFormatByStreamFormat returns is four ASCII
            // characters.
            size += (uint)data_format.Length;

        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            // The payload is sized from size, so any bytes after the four-byte code are written as
            // zeros.
            byte[] frma = new byte[size - buffer.Length];
            Buffer.BlockCopy(data_format, 0, frma, 0, data_format.Length);
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                output.Write(frma, 0, frma.Length);
                return output.ToArray();
            }
        }
    }

    /// <summary>
    /// An mp4a child inside wave carries four raw bytes that are kept and written back unchanged.
    /// </summary>
    public class SampleDescriptionMp4a : MediaSampleDescriptionExtension
    {
        private byte[] data = new byte[4];

        public SampleDescriptionMp4a(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type)
        {
            ByteController.ReadBlock(buffer, ref offset, data);
        }

        public SampleDescriptionMp4a()
            : base("mp4a")
        {
            // Adds the 4 payload bytes to the size set by the base constructor.
            size += (uint)data.Length;
        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            byte[] mp4a = new byte[size - buffer.Length];
            Buffer.BlockCopy(data, 0, mp4a, 0, data.Length);
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                output.Write(mp4a, 0, mp4a.Length);
                return output.ToArray();
            }
        }
    }

    /// <summary>
    /// A terminator box has no payload of its own; only the base header is read or written.
    /// </summary>
    public class SampleDescription0000 : MediaSampleDescriptionExtension
    {
        public SampleDescription0000(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type) { }

        public SampleDescription0000()
            : base("0000") { }
    }

    /// <summary>
    /// A d263 box holds a 4-byte vendor, then one byte each for decoder version, H.263 level and
    /// profile, and then optional bitrate values.
    /// </summary>
    public class SampleDescriptionH263SpecificBox : MediaSampleDescriptionExtension
    {
        private byte[] vendor;

        private byte decoder_version;

        private byte H263_Level;

        private byte H263_Profile;

        private int Avg_Bitrate;

        private int Max_Bitrate;

        public SampleDescriptionH263SpecificBox(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type)
        {
            vendor = new byte[4];
            ByteController.ReadBlock(buffer, ref offset, vendor);
            decoder_version = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
            H263_Level = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
            H263_Profile = (byte)ByteController.ReadBytes(buffer, ref offset, 1);

            // When more than 4 bytes remain, the next 4 are read as a box type. The bitrate values
            // are read only when this box's own type decodes as "bitr", and 4 more bytes are
            // skipped first.
            if (offset + 4 < buffer.Length)
            {
                byte[] nextAtomType = new byte[4];
                ByteController.ReadBlock(buffer, ref offset, nextAtomType);
                if (Encoding.Default.GetString(type) == "bitr")
                {
                    offset += nextAtomType.Length;
                    Avg_Bitrate = (int)ByteController.ReadBytes(buffer, ref offset, 4);
                    Max_Bitrate = (int)ByteController.ReadBytes(buffer, ref offset, 4);
                }
            }
        }

        public SampleDescriptionH263SpecificBox()
            : base("d263")
        {

        }


        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            // Only vendor, version, level and profile are written, 7 bytes in all. The bitrate
            // values are not written, and any bytes after them up to size stay zero.
            byte[] d263 = new byte[size - buffer.Length];
            int offset = 0;
            Buffer.BlockCopy(vendor, 0, d263, offset, vendor.Length);
            offset += vendor.Length;
            ByteController.WriteBytes(decoder_version, d263, ref offset, 1);
            ByteController.WriteBytes(H263_Level, d263, ref offset, 1);
            ByteController.WriteBytes(H263_Profile, d263, ref offset, 1);

            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                output.Write(d263, 0, d263.Length);
                return output.ToArray();
            }
        }
    }
}
