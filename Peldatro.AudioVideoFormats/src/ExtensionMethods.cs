/*
 * Converts between the program's format enums: H.264 slice types to frame kinds, stream formats to
 * and from WAVE format tags, video FOURCC codes to stream formats, and pixel layouts to plane
 * counts. Each method is a switch or an ordered chain of comparisons with a fallback (Unknown,
 * WAVE_FORMAT_UNKNOWN, NONE or one plane) for anything it does not name. The two audio conversions
 * are not exact inverses, because two tags both map to AAC.
 */
namespace Peldatro.AudioVideoFormats
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// H.264 slice_type (0..9; 5..9 repeat 0..4): P, B, I, SP, SI.
        /// </summary>
        public static FrameType H264SliceTypeToFrameType(this byte sliceType)
        {
            // Values above 9 lie outside the slice_type range, so no frame kind is guessed for
            // them.
            if (sliceType > 9)
            {
                return FrameType.Unknown;
            }
            // The modulo folds 5..9 onto 0..4; for example 7 % 5 = 2 falls to default and gives
            // VideoI. SI (4) also falls to default and gives VideoI, while SP (3) gives VideoS.
            switch (sliceType % 5)
            {
                case 0: return FrameType.VideoP;
                case 1: return FrameType.VideoB;
                case 3: return FrameType.VideoS;
                default: return FrameType.VideoI;
            }
        }

        /// <summary>
        /// Formats without a WAVE tag give WAVE_FORMAT_UNKNOWN.
        /// </summary>
        public static AudioFormatTag ToAudioFormatTag(this StreamFormat format)
        {
            switch (format)
            {
                case StreamFormat.PCM: return AudioFormatTag.WAVE_FORMAT_PCM;
                case StreamFormat.ADPCM: return AudioFormatTag.WAVE_FORMAT_ADPCM;
                case StreamFormat.PCMA: return AudioFormatTag.WAVE_FORMAT_ALAW;
                case StreamFormat.PCMU: return AudioFormatTag.WAVE_FORMAT_MULAW;
                case StreamFormat.G726: return AudioFormatTag.WAVE_FORMAT_G726_ADPCM;
                case StreamFormat.MP3: return AudioFormatTag.WAVE_FORMAT_MPEG3;
                // AAC always gives WAVE_FORMAT_AAC, so a round trip that starts from
                // WAVE_FORMAT_RAW_AAC1 comes back as WAVE_FORMAT_AAC.
                case StreamFormat.AAC: return AudioFormatTag.WAVE_FORMAT_AAC;
                default: return AudioFormatTag.WAVE_FORMAT_UNKNOWN;
            }
        }

        /// <summary>
        /// Tags without a stream format give NONE.
        /// </summary>
        public static StreamFormat ToStreamFormat(this AudioFormatTag tag)
        {
            switch (tag)
            {
                case AudioFormatTag.WAVE_FORMAT_PCM: return StreamFormat.PCM;
                case AudioFormatTag.WAVE_FORMAT_ADPCM: return StreamFormat.ADPCM;
                case AudioFormatTag.WAVE_FORMAT_ALAW: return StreamFormat.PCMA;
                case AudioFormatTag.WAVE_FORMAT_MULAW: return StreamFormat.PCMU;
                case AudioFormatTag.WAVE_FORMAT_G726_ADPCM: return StreamFormat.G726;
                case AudioFormatTag.WAVE_FORMAT_MPEG3: return StreamFormat.MP3;
                // Both AAC tags give AAC.
                case AudioFormatTag.WAVE_FORMAT_AAC:
                case AudioFormatTag.WAVE_FORMAT_RAW_AAC1: return StreamFormat.AAC;
                default: return StreamFormat.NONE;
            }
        }

        /// <summary>
        /// Video codec FOURCC (see Formats) to stream format; other codes give NONE.
        /// </summary>
        public static StreamFormat ToStreamFormat(this int fourCC)
        {
            // The first matching code wins; XVID and FMP4 both give MPEG4, and MJPG and JPEG both
            // give MJPEG.
            if (fourCC == Formats.FOURCC_H264) return StreamFormat.H264;
            if (fourCC == Formats.FOURCC_H265) return StreamFormat.H265;
            if (fourCC == Formats.FOURCC_XVID || fourCC == Formats.FOURCC_FMP4) return StreamFormat.MPEG4;
            if (fourCC == Formats.FOURCC_MJPG || fourCC == Formats.FOURCC_JPEG) return StreamFormat.MJPEG;
            if (fourCC == Formats.FOURCC_H263) return StreamFormat.H263;
            if (fourCC == Formats.FOURCC_WMV1) return StreamFormat.WMV1;
            if (fourCC == Formats.FOURCC_WVC1) return StreamFormat.WVC1;
            return StreamFormat.NONE;
        }

        /// <summary>
        /// Number of separately addressed planes of the layout.
        /// </summary>
        public static uint GetPlaneCount(this CommonPixelFormat format)
        {
            switch (format)
            {
                // UNKNOWN has no planes, so callers looping over planes do nothing for it.
                case CommonPixelFormat.UNKNOWN: return 0;
                case CommonPixelFormat.Nv12: return 2;
                case CommonPixelFormat.YUV420P:
                case CommonPixelFormat.YUV422P:
                case CommonPixelFormat.YV12_YU12: return 3;
                // The default covers every packed RGB layout and RGB8, and also any pixel format
                // added later unless it gets its own case.
                default: return 1;
            }
        }
    }
}
