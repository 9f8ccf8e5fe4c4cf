using System;

namespace Peldatro.AudioVideoFormats.H265
{
    /// <summary>
    /// The start of an H.265 slice segment header, up to slice_type (Rec. ITU-T H.265, 7.3.6.1).
    /// </summary>
    public class H265SliceSegmentHeader
    {
        public int first_slice_segment_in_pic_flag;
        public int dependent_slice_segment_flag;
        public int slice_type;

        /// <param name="offset">Start of the slice NAL unit (its header) in data.</param>
        public H265SliceSegmentHeader(H265PicParameterSet picParameterSet, H265SeqParameterSet seqParameterSet, byte[] data, int offset, int length)
        {
            H265NalUnitHeader.TryGetNalUnitType(data, offset, out H265_Unit_Types nalUnitType);
            byte[] rbsp = H265NalUnitHeader.GetRbsp(data, offset, length);
            int bit = 0;
            first_slice_segment_in_pic_flag = H265SeqParameterSet.Bits(rbsp, ref bit, 1);
            if (nalUnitType >= H265_Unit_Types.BLA_W_LP && (int)nalUnitType <= 23)
            {
                bit++; // no_output_of_prior_pics_flag
            }
            H265SeqParameterSet.Ue(rbsp, ref bit); // slice_pic_parameter_set_id
            if (first_slice_segment_in_pic_flag == 0)
            {
                if (picParameterSet.dependent_slice_segments_enabled_flag == 1)
                {
                    dependent_slice_segment_flag = H265SeqParameterSet.Bits(rbsp, ref bit, 1);
                }
                bit += (int)Math.Ceiling(Math.Log(seqParameterSet.PicSizeInCtbsY, 2)); // slice_segment_address
            }
            if (dependent_slice_segment_flag == 0)
            {
                bit += picParameterSet.num_extra_slice_header_bits;
                slice_type = H265SeqParameterSet.Ue(rbsp, ref bit);
                SliceType = slice_type == 0 ? FrameType.VideoB : slice_type == 1 ? FrameType.VideoP : slice_type == 2 ? FrameType.VideoI : FrameType.Unknown;
            }
        }

        /// <summary>
        /// B, P or I slice; Unknown for a dependent slice segment, whose type comes from an earlier one.
        /// </summary>
        public FrameType SliceType { get; private set; }
    }
}
