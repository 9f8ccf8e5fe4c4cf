using System;
using Peldatro.AudioVideoFormats.H264;
using Peldatro.AudioVideoFormats.H265;
using Peldatro.AudioVideoFormats.MPEG4;

namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// Frame-level facts of a coded video frame, picked by its stream format.
    /// </summary>
    public abstract class Video
    {
        /// <summary>
        /// Unknown for formats not handled. An H.265 frame without an IRAP picture gives Video,
        /// as telling P from B needs the parameter sets.
        /// </summary>
        public static FrameType GetFrameType(StreamFormat format, byte[] content, int length)
        {
            switch (format)
            {
                case StreamFormat.H264:
                    return H264Core.GetFrameType(content, length);
                case StreamFormat.H265:
                    return GetH265FrameType(content, length);
                case StreamFormat.MPEG4:
                    return MPEG4Core.GetFrameType(content, length);
                case StreamFormat.MJPEG:
                    return FrameType.VideoI;
                default:
                    return FrameType.Unknown;
            }
        }

        /// <summary>
        /// Picture size from a JPEG frame or from the sequence header of an H.264, H.265 or
        /// MPEG-4 frame; null when it is not found.
        /// </summary>
        public static VideoResolution GetResolution(StreamFormat format, byte[] data)
        {
            switch (format)
            {
                case StreamFormat.MJPEG:
                    return GetJpegResolution(data);
                case StreamFormat.H264:
                    return H264Core.GetH264SeqParameter(data)?.Resolution;
                case StreamFormat.H265:
                    H265SeqParameterSet sps = H265Core.GetH265SeqParameter(data);
                    return sps == null ? null : new VideoResolution(sps.PicWidth, sps.PicHeight);
                case StreamFormat.MPEG4:
                    return MPEG4Core.GetMPEG4StreamParameters(data).Resolution;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Fills the space after a frame: for MPEG-4 with zero stuffing bytes, which decoders skip
        /// up to the next start code. Returns the index of the last byte filled, -1 when none is.
        /// </summary>
        public static int FillEmptyFrame(StreamFormat format, byte[] buffer, int length)
        {
            if (format != StreamFormat.MPEG4) return -1;
            length = Math.Min(length, buffer.Length);
            Array.Clear(buffer, 0, length);
            return length - 1;
        }

        private static FrameType GetH265FrameType(byte[] content, int length)
        {
            FrameType result = FrameType.Unknown;
            int index = content.Find(H264Core.NextNalStartCode, 0, length);
            while (index > -1)
            {
                int start = index + H264Core.NextNalStartCode.Length;
                if (H265NalUnitHeader.TryGetNalUnitType(content, start, out H265_Unit_Types type))
                {
                    if (type >= H265_Unit_Types.BLA_W_LP && (int)type <= 23)
                    {
                        return FrameType.VideoI;
                    }
                    result = (int)type < 32 ? FrameType.Video : result == FrameType.Unknown ? FrameType.VideoHead : result;
                }
                index = start < length ? content.Find(H264Core.NextNalStartCode, start, length - start) : -1;
            }
            return result;
        }

        /// <summary>
        /// Reads the size from the first start-of-frame marker (SOF0..SOF15 without DHT, JPG, DAC).
        /// </summary>
        private static VideoResolution GetJpegResolution(byte[] data)
        {
            int i = 2;
            while (data != null && i + 8 < data.Length && data[i] == 0xFF)
            {
                byte marker = data[i + 1];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    return new VideoResolution((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                }
                i += 2 + ((data[i + 2] << 8) | data[i + 3]);
            }
            return null;
        }
    }
}
