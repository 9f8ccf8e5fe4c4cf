using System;
using System.IO;
using System.Text;
using DirectShowLib;
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.RecordFileStream
{
    #region sabmle description

    public class SampleDescription
    {
        #region public prop

        public long Size { get { return size; } }

        public StreamFormat Format
        {
            get
            {
                string str = Encoding.Default.GetString(data_format);
                return GetStreamFormatByFormat(str);
            }
            set
            {
                string str = GetFormatByStreamFormat(value);
                if (str.Length > 0)
                    data_format = Encoding.Default.GetBytes(str);
            }
        }

        public WaveFormatEx WaveFormat
        {
            get
            {
                WaveFormatEx waveFormatEx = null;
                if (mediaSampleDescription != null && mediaSampleDescription is AudioSampleDescription)
                {
                    waveFormatEx = (mediaSampleDescription as AudioSampleDescription).WaveFormat;
                    if (waveFormatEx != null)
                    {
                        switch (Format)
                        {
                            case StreamFormat.G711a:
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_ALAW_FORMATTAG;
                                break;
                            case StreamFormat.G711u:
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_ULAW_FORMATTAG;
                                break;
                            case StreamFormat.G726:
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_G726_FORMATTAG;
                                break;
                            case StreamFormat.MP3:
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_MP3_FORMATTAG;
                                break;
                            case StreamFormat.AAC:
                                waveFormatEx.wFormatTag = (short)DirectShowConstants.AUDIO_AAC_FORMATTAG;
                                break;
                        }
                    }
                }
                return waveFormatEx;
            }
        }

        public byte[] DecoderSpecificInfo
        {
            get
            {
                if (mediaSampleDescription == null)
                    return null;
                return mediaSampleDescription.DecoderSpecificInfo;
            }
            set
            {
                if (mediaSampleDescription != null)
                {
                    size -= mediaSampleDescription.Size;
                    mediaSampleDescription.DecoderSpecificInfo = value;
                    size += mediaSampleDescription.Size;
                }
            }
        }

        public int NalSizeFieldLength
        {
            get
            {
                if (mediaSampleDescription == null)
                    return 0;
                return mediaSampleDescription.NalSizeFieldLength;
            }
        }

        public uint Bitrate
        {
            get
            {
                if (mediaSampleDescription == null)
                    return 0;
                return mediaSampleDescription.Bitrate;
            }
            set
            {
                if (mediaSampleDescription != null)
                {
                    mediaSampleDescription.Bitrate = value;
                }
            }
        }

        #endregion

        #region private prop

        private bool IsVideo
        {
            get
            {
                switch (Format)
                {
                    case StreamFormat.MPEG4:
                    case StreamFormat.MJPEG:
                    case StreamFormat.H264:
                    case StreamFormat.H263:
                    case StreamFormat.H265:
                        return true;
                    default:
                        break;
                }
                return false;
            }
        }

        private bool IsAudio
        {
            get
            {
                switch (Format)
                {
                    case StreamFormat.G711a:
                    case StreamFormat.G711u:
                    case StreamFormat.AAC:
                    case StreamFormat.MP3:
                        return true;
                    default:
                        break;
                }
                return false;
            }
        }

        public VideoResolution Resolution
        {
            get
            {
                if (IsVideo)
                {
                    if (mediaSampleDescription != null)
                    {
                        if (mediaSampleDescription is VideoSampleDescription)
                        {
                            VideoSampleDescription videoDescr = mediaSampleDescription as VideoSampleDescription;
                            return new VideoResolution(videoDescr.Width, videoDescr.Height);
                        }
                    }
                }
                return null;
            }
            set
            {
                if (IsVideo)
                {
                    if (mediaSampleDescription != null)
                    {
                        if (mediaSampleDescription is VideoSampleDescription)
                        {
                            VideoSampleDescription videoDescr = mediaSampleDescription as VideoSampleDescription;
                            videoDescr.Width = value != null ? value.Width : 0;
                            videoDescr.Height = value != null ? value.Height : 0;
                        }
                    }
                }
            }
        }

        #endregion

        #region internal

        private long size;

        private short data_reference_index;

        private MediaSampleDescription mediaSampleDescription;

        private byte[] data_format = new byte[4];

        private byte[] reserved = new byte[6];

        #endregion

        #region construct

        public SampleDescription(byte[] buffer, ref int offset)
        {
            size = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            MP4Atom.ReadBlock(buffer, ref offset, data_format);
            MP4Atom.ReadBlock(buffer, ref offset, reserved);
            data_reference_index = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            if (IsVideo)
            {
                mediaSampleDescription = new VideoSampleDescription(buffer, ref offset);
            }
            if (IsAudio)
            {
                mediaSampleDescription = new AudioSampleDescription(buffer, ref offset);
            }
        }

        public SampleDescription(StreamFormat format)
            : this(format, null)
        {
        }
        
        public SampleDescription(StreamFormat format, WaveFormatEx waveFormatEx)
        {
            size = 4;
            Format = format;
            size += data_format.Length;
            size += reserved.Length;
            data_reference_index = 0;
            size += 2;

            if (IsVideo)
            {
                mediaSampleDescription = new VideoSampleDescription(format);
            }
            if (IsAudio)
            {
                mediaSampleDescription = new AudioSampleDescription(format, waveFormatEx);
            }
            if (mediaSampleDescription != null)
            {
                data_reference_index = 1;
                size += mediaSampleDescription.Size;
            }
        }

        #endregion

        #region public methods

        public byte[] ToByteArray()
        {
            byte[] buffer = new byte[size - (mediaSampleDescription != null ? mediaSampleDescription.Size : 0)];
            int offset = 0;
            ByteController.WriteBytes(size, buffer, ref offset, 4);
            Buffer.BlockCopy(data_format, 0, buffer, offset, data_format.Length);
            offset += data_format.Length;
            Buffer.BlockCopy(reserved, 0, buffer, offset, reserved.Length);
            offset += reserved.Length;
            ByteController.WriteBytes(data_reference_index, buffer, ref offset, 2);

            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                if (mediaSampleDescription != null)
                {
                    buffer = mediaSampleDescription.ToByteArray();
                    output.Write(buffer, 0, buffer.Length);
                }
                return output.ToArray();
            }
        }

        #endregion

        #region static methods

        public static StreamFormat GetStreamFormatByFormat(string format)
        {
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
                    return StreamFormat.G711a;
                case "ulaw":
                    return StreamFormat.G711u;
                case ".mp3":
                    return StreamFormat.MP3;
                case "mp4a":
                    return StreamFormat.AAC;
            }
            return StreamFormat.Unknown;
        }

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
                case StreamFormat.G711a:
                    return "alaw";
                case StreamFormat.G711u:
                    return "ulaw";
                case StreamFormat.MP3:
                    return ".mp3";
                case StreamFormat.AAC:
                    return "mp4a";
            }
            return "";
        }

        #endregion
    }

    public class MediaSampleDescription
    {
        protected int size;

        public virtual int Size { get { return size; } }

        protected short version;

        protected short revision_version;

        protected byte[] vendor = new byte[4];

        protected MediaSampleDescriptionExtension mediaSampleDescriptionExtension;

        public byte[] DecoderSpecificInfo
        {
            get
            {
                if (mediaSampleDescriptionExtension == null)
                    return null;
                return mediaSampleDescriptionExtension.DecoderSpecificInfo;
            }
            set
            {
                if (mediaSampleDescriptionExtension != null)
                {
                    size -= mediaSampleDescriptionExtension.Size;
                    mediaSampleDescriptionExtension.DecoderSpecificInfo = value;
                    size += mediaSampleDescriptionExtension.Size;
                }
            }
        }

        public int NalSizeFieldLength
        {
            get
            {
                if (mediaSampleDescriptionExtension == null)
                    return 0;
                if (mediaSampleDescriptionExtension is VideoSampleDescriptionAvcC)
                {
                    return (mediaSampleDescriptionExtension as VideoSampleDescriptionAvcC).NalSizeFieldLength;
                }
                return 0;
            }
        }

        public uint Bitrate
        {
            get
            {
                if (mediaSampleDescriptionExtension == null)
                    return 0;
                return mediaSampleDescriptionExtension.Bitrate;
            }
            set
            {
                if (mediaSampleDescriptionExtension != null)
                {
                    mediaSampleDescriptionExtension.Bitrate = value;
                }
            }
        }

        public MediaSampleDescription(byte[] buffer, ref int offset)
        {
            version = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            revision_version = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            MP4Atom.ReadBlock(buffer, ref offset, vendor);
        }

        public MediaSampleDescription()
        {
            version = 0;
            size = 2;
            revision_version = 0;
            size += 2;
            size += vendor.Length;
        }

        public virtual byte[] ToByteArray()
        {
            byte[] buffer = new byte[vendor.Length + 4];
            int offset = 0;
            ByteController.WriteBytes(version, buffer, ref offset, 2);
            ByteController.WriteBytes(revision_version, buffer, ref offset, 2);
            Buffer.BlockCopy(vendor, 0, buffer, offset, vendor.Length);
            offset += vendor.Length;

            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                return output.ToArray();
            }
        }
    }

    public class MediaSampleDescriptionExtension
    {
        protected uint size;

        public int Size { get { return (int)size; } }

        protected byte[] type = new byte[4];

        public string ExtensionType { get { return Encoding.Default.GetString(type); } }

        public virtual byte[] DecoderSpecificInfo { get { return null; } set { } }

        public virtual uint Bitrate { get { return 0; } set { } }

        public MediaSampleDescriptionExtension(uint size, byte[] type)
        {
            this.size = size;
            Buffer.BlockCopy(type, 0, this.type, 0, this.type.Length);
        }

        public MediaSampleDescriptionExtension(string type)
        {
            size += 4;
            this.type = Encoding.Default.GetBytes(type);
            size += (uint)type.Length;
        }

        #region static methods

        public static MediaSampleDescriptionExtension Parse(byte[] buffer, ref int offset)
        {
            MediaSampleDescriptionExtension sampleDescr = null;

            uint size = (uint)ByteController.ReadBytes(buffer, ref offset, 4);
            byte[] type = new byte[4];
            MP4Atom.ReadBlock(buffer, ref offset, type);

            switch (Encoding.Default.GetString(type))
            {
                case "esds":
                    sampleDescr = new SampleDescriptionEsds(size, type, buffer, ref offset);
                    break;
                case "avcC":
                case "avc1":
                    sampleDescr = new VideoSampleDescriptionAvcC(size, type, buffer, ref offset);
                    break;
                case "wave":
                    sampleDescr = new SampleDescriptionWave(size, type, buffer, ref offset);
                    break;
                case "frma":
                    sampleDescr = new SampleDescriptionFrma(size, type, buffer, ref offset);
                    break;
                case "mp4a":
                    sampleDescr = new SampleDescriptionMp4a(size, type, buffer, ref offset);
                    break;
                case "d263":
                    sampleDescr = new SampleDescriptionH263SpecificBox(size, type, buffer, ref offset);
                    break;
                case "\0\0\0\0":
                    sampleDescr = new SampleDescription0000(size, type, buffer, ref offset);
                    break;
            }

            return sampleDescr;
        }

        #endregion

        public virtual byte[] ToByteArray()
        {
            byte[] buffer = new byte[type.Length + 4];
            int offset = 0;
            ByteController.WriteBytes(size, buffer, ref offset, 4);
            Buffer.BlockCopy(type, 0, buffer, offset, type.Length);
            offset += type.Length;

            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                return output.ToArray();
            }
        }
    }

    public class SampleDescriptionEsds : MediaSampleDescriptionExtension
    {
        private byte version;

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
                if (esDescriptor != null)
                {
                    esDescriptor.Bitrate = value;
                }
            }
        }

        public SampleDescriptionEsds(uint size, byte[] type, byte[] buffer, ref int offset)
            :base(size, type)
        {
            version = buffer[offset++];
            MP4Atom.ReadBlock(buffer, ref offset, flags);

            if (offset < buffer.Length)
                esDescriptor = new MPEG4ESDescriptor(buffer, ref offset);
        }

        public SampleDescriptionEsds()
            :base("esds")
        {
            version = 0;
            size ++;
            flags = new byte[3];
            size += (uint)flags.Length;
            esDescriptor = new MPEG4ESDescriptor();
            size += (uint)esDescriptor.Size;
        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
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
            long end = Math.Min((long)buffer.Length, position + size - type.Length - 4);
            while (offset < end)
            {
                int start = offset;
                MediaSampleDescriptionExtension atom = Parse(buffer, ref offset);
                if (atom == null)
                {
                    int sizeOffset = start;
                    long childSize = (uint)ByteController.ReadBytes(buffer, ref sizeOffset, 4);
                    if (childSize < 8 || start + childSize > end)
                        break;
                    offset = (int)(start + childSize);
                    continue;
                }
                if (offset <= start)
                    break;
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
                    case "0000":
                        terminatorAtom = atom as SampleDescription0000;
                        break;
                }
            }
        }

        public SampleDescriptionWave()
            : base("wave")
        {
            esdsAtom = new SampleDescriptionEsds();
            size += (uint)esdsAtom.Size;
        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
            byte[] wave = new byte[size - buffer.Length - esdsAtom.Size];
            using (MemoryStream output = new MemoryStream())
            {
                output.Write(buffer, 0, buffer.Length);
                output.Write(wave, 0, wave.Length);
                if (esdsAtom != null)
                {
                    wave = esdsAtom.ToByteArray();
                    output.Write(wave, 0, wave.Length);
                }
                return output.ToArray();
            }
        }
    }

    public class SampleDescriptionFrma : MediaSampleDescriptionExtension
    {
        private byte[] data_format = new byte[4];

        public VideoSource.StreamFormat Format
        {
            get
            {
                string str = Encoding.Default.GetString(data_format);
                return SampleDescription.GetStreamFormatByFormat(str);
            }
            set
            {
                string str = SampleDescription.GetFormatByStreamFormat(value);
                if (str.Length > 0)
                    data_format = Encoding.Default.GetBytes(str);
            }
        }

        public SampleDescriptionFrma(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type)
        {
            MP4Atom.ReadBlock(buffer, ref offset, data_format);
        }

        public SampleDescriptionFrma(VideoSource.StreamFormat format)
            : base("frma")
        {
            Format = format;
            size += (uint)data_format.Length;

        }

        public override byte[] ToByteArray()
        {
            byte[] buffer = base.ToByteArray();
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

    public class SampleDescriptionMp4a : MediaSampleDescriptionExtension
    {
        private byte[] data = new byte[4];

        public SampleDescriptionMp4a(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type)
        {
            MP4Atom.ReadBlock(buffer, ref offset, data);
        }

        public SampleDescriptionMp4a()
            : base("mp4a")
        {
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

    public class SampleDescription0000 : MediaSampleDescriptionExtension
    {
        public SampleDescription0000(uint size, byte[] type, byte[] buffer, ref int offset)
            : base(size, type) { }

        public SampleDescription0000()
            : base("0000") { }
    }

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
            MP4Atom.ReadBlock(buffer, ref offset, vendor);
            decoder_version = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
            H263_Level = (byte)ByteController.ReadBytes(buffer, ref offset, 1);
            H263_Profile = (byte)ByteController.ReadBytes(buffer, ref offset, 1);

            if (offset + 4 < buffer.Length)
            {
                byte[] nextAtomType = new byte[4];
                MP4Atom.ReadBlock(buffer, ref offset, nextAtomType);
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

    #endregion
}
