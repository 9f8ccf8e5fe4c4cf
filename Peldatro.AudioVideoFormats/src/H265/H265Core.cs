/*
 * Splits an H.265 Annex B byte stream at NAL start codes and reads each unit's type from its
 * header to classify a frame, cut off the leading parameter sets as codec extra data, or parse the
 * first sequence parameter set. Each method walks the start codes with the Find extension and
 * stops at the first unit that meets its rule. GetFrameType needs the picture and sequence
 * parameter sets already parsed, for example through GetH265SeqParameter.
 */
using log4net;
using System;


namespace Peldatro.AudioVideoFormats.H265
{
    public abstract class H265Core
    {
        static readonly ILog log = LogManager.GetLogger(typeof(H265Core));

        /// <summary>
        /// Four-byte start code; GetCodecExtraData recognises only this long form.
        /// </summary>
        static byte[] NAL_START_CODE = { 0x00, 0x00, 0x00, 0x01 };

        public static FrameType GetFrameType(H265PicParameterSet picParameterSet, H265SeqParameterSet seqParameterSet, byte[] frame, int length)
        {
            int startOffset = 0;
            int position = 0;
            int nalUnitIndex = frame.Find(H264.H264Core.NextNalStartCode, startOffset, length);
            while (nalUnitIndex > -1)
            {
                startOffset = nalUnitIndex + H264.H264Core.NextNalStartCode.Length;
                nalUnitIndex = frame.Find(H264.H264Core.NextNalStartCode, startOffset, length - startOffset);
                // A unit runs up to the next start code, or to length when none follows; a unit at
                // 4 with the next code at 60 is 56 bytes.
                int nalUnitSize = (nalUnitIndex > 0 ? nalUnitIndex : length) - startOffset;
                position = 0;
                H265NalUnitHeader nalUnitHeader = new H265NalUnitHeader(frame, startOffset, ref position, nalUnitSize);
                H265_Unit_Types naluType = nalUnitHeader.NalUnitType;
                // Only VCL units are classified, so parameter sets and other non-VCL units are
                // skipped.
                if (naluType <= H265_Unit_Types.RSV_VCL9 || (naluType >= H265_Unit_Types.BLA_W_LP && naluType <= H265_Unit_Types.CRA_NUT))
                {
                    if (nalUnitHeader.IsIRAPPicture)
                    {
                        return FrameType.VideoI;
                    }
                    var sliceHeader = new H265SliceSegmentHeader(picParameterSet, seqParameterSet, frame, startOffset, nalUnitSize);
                    // A zero slice type moves on to the next unit.
                    if (sliceHeader != null && sliceHeader.SliceType != 0)
                    {
                        return sliceHeader.SliceType;
                    }
                }
            }

            return FrameType.Unknown;
        }

        public static byte[] GetCodecExtraData(byte[] data)
        {
            int nalUnitIndex = data.Find(NAL_START_CODE, 0, data.Length);
            while (nalUnitIndex > -1)
            {
                nalUnitIndex += NAL_START_CODE.Length;
                H265_Unit_Types type;
                if (H265NalUnitHeader.TryGetNalUnitType(data, nalUnitIndex, out type))
                {
                    // The first unit that is not a VPS, SPS or PPS ends the prefix.
                    if (type != H265_Unit_Types.SPS_NUT &&
                        type != H265_Unit_Types.PPS_NUT &&
                        type != H265_Unit_Types.VPS_NUT)
                    {
                        // The copy holds everything before that unit's start code, so a payload at
                        // 50 gives 46 bytes.
                        byte[] extraData = new byte[nalUnitIndex - NAL_START_CODE.Length];
                        Buffer.BlockCopy(data, 0, extraData, 0, nalUnitIndex - NAL_START_CODE.Length);
                        return extraData;
                    }

                }

                nalUnitIndex = data.Find(NAL_START_CODE, nalUnitIndex, data.Length - nalUnitIndex);
            }

            // Reached when no start code is found or every unit is a parameter set.
            return null;
        }

        public static H265SeqParameterSet GetH265SeqParameter(byte[] data)
        {
            int nalUnitIndex = data.Find(H264.H264Core.NextNalStartCode, 0, data.Length);

            while (nalUnitIndex > -1)
            {
                nalUnitIndex += H264.H264Core.NextNalStartCode.Length;
                H265_Unit_Types type;
                if (H265NalUnitHeader.TryGetNalUnitType(data, nalUnitIndex, out type) && type == H265_Unit_Types.SPS_NUT)
                {
                    // The parse range runs to the end of the buffer, past the SPS itself.
                    return new H265SeqParameterSet(data, nalUnitIndex, 0, (data.Length - nalUnitIndex));
                }

                nalUnitIndex = data.Find(H264.H264Core.NextNalStartCode, nalUnitIndex, data.Length - nalUnitIndex);
            }

            return null;
        }
    }
}
