/*
 * Reads and writes one sample description entry. The entry starts with a 16-byte header: a 4-byte
 * size, a 4-byte format code, 6 reserved bytes and a 2-byte data reference index. After the header
 * comes a nested video or audio description, chosen from the format code. The format code is
 * mapped to and from StreamFormat through SampleDescriptionFrma. IsVideo and IsAudio decide which
 * nested description exists, so Format must be known before one is built. The size field holds the
 * header plus the nested length and is kept in step by the setters that change the nested data.
 */
using System;
using System.IO;
using System.Text;
using Peldatro.AudioVideoFormats;
using Peldatro.AudioVideoFormats.MPEG4;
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
                // The format is decoded from the raw data_format bytes on each call, so it
                // reflects whatever the constructor read or the setter last stored.
                string formatCode = Encoding.Default.GetString(data_format);
                return Peldatro.AudioVideoFormats.MPEG4.SampleDescriptionFrma.GetStreamFormatByFormat(formatCode);
            }
            set
            {
                string formatCode = Peldatro.AudioVideoFormats.MPEG4.SampleDescriptionFrma.GetFormatByStreamFormat(value);
                // An empty code leaves data_format as it was, which for a new instance is four
                // zero bytes.
                if (formatCode.Length > 0)
                    data_format = Encoding.Default.GetBytes(formatCode);
            }
        }

        public WaveFormatEx WaveFormat
        {
            get
            {
                WaveFormatEx waveFormatEx = null;
                // Returns null when there is no nested description or it is a video one; otherwise
                // the format tag is set to match the entry's format code.
                if (mediaSampleDescription != null && mediaSampleDescription is AudioSampleDescription)
                {
                    waveFormatEx = (mediaSampleDescription as AudioSampleDescription).WaveFormat;
                    if (waveFormatEx != null)
                    {
                        switch (Format)
                        {
                            case StreamFormat.PCMA:
                                waveFormatEx.wFormatTag = AudioFormatTag.WAVE_FORMAT_ALAW;
                                break;
                            case StreamFormat.PCMU:
                                waveFormatEx.wFormatTag = AudioFormatTag.WAVE_FORMAT_MULAW;
                                break;
                            case StreamFormat.G726:
                                waveFormatEx.wFormatTag = AudioFormatTag.WAVE_FORMAT_G726_ADPCM;
                                break;
                            case StreamFormat.MP3:
                                waveFormatEx.wFormatTag = AudioFormatTag.WAVE_FORMAT_MPEG3;
                                break;
                            case StreamFormat.AAC:
                                waveFormatEx.wFormatTag = AudioFormatTag.WAVE_FORMAT_AAC;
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
                    // Subtracting before and adding after keeps size equal to header plus nested
                    // length. For example, 16 + 70 = 86; if the new decoder info makes the nested
                    // part 80, size becomes 96.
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
                // A format in neither this list nor IsAudio's gets no nested description, so the
                // nested-dependent properties return null or 0 for it.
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
                    case StreamFormat.PCMA:
                    case StreamFormat.PCMU:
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
                // A value is given only for video formats whose nested description is a
                // VideoSampleDescription.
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
                            // Assigning null writes a 0 by 0 resolution instead of leaving the old
                            // one.
                            videoDescr.Width = value != null ? value.Width : 0;
                            videoDescr.Height = value != null ? value.Height : 0;
                        }
                    }
                }
            }
        }

        #endregion

        #region internal

        /// <summary>
        /// Total entry length in bytes, written as the first header field by ToByteArray.
        /// </summary>
        private long size;

        private short data_reference_index;

        private MediaSampleDescription mediaSampleDescription;

        /// <summary>
        /// Holds the four format code bytes that Format decodes; reserved is the six bytes that
        /// follow.
        /// </summary>
        private byte[] data_format = new byte[4];

        private byte[] reserved = new byte[6];

        #endregion

        #region construct

        public SampleDescription(byte[] buffer, ref int offset)
        {
            // Fields are read in layout order, and each read advances offset for the next one.
            size = (int)ByteController.ReadBytes(buffer, ref offset, 4);
            ByteController.ReadBlock(buffer, ref offset, data_format);
            ByteController.ReadBlock(buffer, ref offset, reserved);
            data_reference_index = (short)ByteController.ReadBytes(buffer, ref offset, 2);
            // data_format has been filled just above, so Format can choose the nested type. The
            // nested constructor reads on from the shared offset.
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
            // The header counts 4 + 4 + 6 + 2 = 16 bytes before any nested description is added.
            size = 4;
            // Format must be assigned before IsVideo and IsAudio are checked, because both decode
            // data_format.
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
                // The reference index becomes 1 only when a nested description exists; otherwise
                // it stays 0 and size stays 16.
                data_reference_index = 1;
                size += mediaSampleDescription.Size;
            }
        }

        #endregion

        #region public methods

        public byte[] ToByteArray()
        {
            // The buffer holds only the header, which is size minus the nested length, so 16
            // bytes. The size written into it still includes the nested part.
            byte[] buffer = new byte[size - (mediaSampleDescription != null ? mediaSampleDescription.Size : 0)];
            int offset = 0;
            ByteController.WriteBytes(size, buffer, ref offset, 4);
            Buffer.BlockCopy(data_format, 0, buffer, offset, data_format.Length);
            offset += data_format.Length;
            Buffer.BlockCopy(reserved, 0, buffer, offset, reserved.Length);
            offset += reserved.Length;
            ByteController.WriteBytes(data_reference_index, buffer, ref offset, 2);

            // Header and nested bytes are joined here. The result matches size only when the
            // nested ToByteArray length equals its Size.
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

    }

    #endregion
}
