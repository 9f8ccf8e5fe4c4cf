/*
 * Parses an H.265 sequence parameter set far enough to get the chroma format, coded and cropped
 * picture size and coding block sizes. The constructor strips the header and emulation prevention
 * bytes, then reads every syntax element in stream order with one bit cursor shared through Bits
 * and Ue. Elements it does not keep are still read or skipped, so that later fields land at the
 * right bit. The properties derive display size and coding tree block count from the stored
 * fields.
 */
using System;

namespace Peldatro.AudioVideoFormats.H265
{
    /// <summary>
    /// The H.265 sequence parameter set up to the coding block sizes (Rec. ITU-T H.265, 7.3.2.2).
    /// </summary>
    public class H265SeqParameterSet
    {
        public int sps_max_sub_layers_minus1;
        public int chroma_format_idc;
        public int separate_colour_plane_flag;
        public int pic_width_in_luma_samples;
        public int pic_height_in_luma_samples;
        public int conf_win_left_offset;
        public int conf_win_right_offset;
        public int conf_win_top_offset;
        public int conf_win_bottom_offset;
        public int log2_min_luma_coding_block_size_minus3;
        public int log2_diff_max_min_luma_coding_block_size;

        /// <param name="nalUnit">The SPS NAL unit, header first, without a start code.</param>
        public H265SeqParameterSet(byte[] nalUnit) : this(nalUnit, 0, 0, nalUnit.Length)
        {
        }

        /// <param name="offset">Start of the NAL unit (its header) in data.</param>
        /// <param name="position">Bytes of the NAL unit already read before the header.</param>
        public H265SeqParameterSet(byte[] data, int offset, int position, int length)
        {
            // The RBSP starts after the two-byte NAL header, so bit 0 below is the first SPS
            // payload bit.
            byte[] rbsp = H265NalUnitHeader.GetRbsp(data, offset + position, length - position);
            // Starting at 4 skips the 4-bit sps_video_parameter_set_id.
            int bit = 4; // sps_video_parameter_set_id
            sps_max_sub_layers_minus1 = Bits(rbsp, ref bit, 3);
            bit++; // sps_temporal_id_nesting_flag
            // profile_tier_level has a variable length that depends on sps_max_sub_layers_minus1,
            // so it must be walked to reach the next field.
            SkipProfileTierLevel(rbsp, ref bit, sps_max_sub_layers_minus1);
            Ue(rbsp, ref bit); // sps_seq_parameter_set_id
            chroma_format_idc = Ue(rbsp, ref bit);
            // separate_colour_plane_flag is present only for 4:4:4 (3); otherwise it stays 0.
            if (chroma_format_idc == 3)
            {
                separate_colour_plane_flag = Bits(rbsp, ref bit, 1);
            }
            pic_width_in_luma_samples = Ue(rbsp, ref bit);
            pic_height_in_luma_samples = Ue(rbsp, ref bit);
            // When the flag is 0 the offsets stay 0 and PicWidth and PicHeight equal the coded
            // size.
            if (Bits(rbsp, ref bit, 1) == 1) // conformance_window_flag
            {
                conf_win_left_offset = Ue(rbsp, ref bit);
                conf_win_right_offset = Ue(rbsp, ref bit);
                conf_win_top_offset = Ue(rbsp, ref bit);
                conf_win_bottom_offset = Ue(rbsp, ref bit);
            }
            Ue(rbsp, ref bit); // bit_depth_luma_minus8
            Ue(rbsp, ref bit); // bit_depth_chroma_minus8
            Ue(rbsp, ref bit); // log2_max_pic_order_cnt_lsb_minus4
            bool subLayerOrderingInfo = Bits(rbsp, ref bit, 1) == 1;
            // With the flag 0 only the highest sub-layer is coded: sps_max_sub_layers_minus1 = 2
            // gives one round (i = 2) instead of three.
            for (int i = subLayerOrderingInfo ? 0 : sps_max_sub_layers_minus1; i <= sps_max_sub_layers_minus1; i++)
            {
                Ue(rbsp, ref bit); // sps_max_dec_pic_buffering_minus1
                Ue(rbsp, ref bit); // sps_max_num_reorder_pics
                Ue(rbsp, ref bit); // sps_max_latency_increase_plus1
            }
            log2_min_luma_coding_block_size_minus3 = Ue(rbsp, ref bit);
            log2_diff_max_min_luma_coding_block_size = Ue(rbsp, ref bit);
        }

        /// <summary>
        /// Width of the conformance (displayed) window.
        /// </summary>
        public int PicWidth
        {
            // Offsets are in chroma units, e.g. height 1088 in 4:2:0 with bottom offset 4 gives
            // 1088 - 2 * 4 = 1080.
            get { return pic_width_in_luma_samples - SubWidthC * (conf_win_left_offset + conf_win_right_offset); }
        }

        /// <summary>
        /// Height of the conformance (displayed) window.
        /// </summary>
        public int PicHeight
        {
            get { return pic_height_in_luma_samples - SubHeightC * (conf_win_top_offset + conf_win_bottom_offset); }
        }

        /// <summary>
        /// Number of coding tree blocks in a picture.
        /// </summary>
        public int PicSizeInCtbsY
        {
            get
            {
                // E.g. minus3 = 0 and diff = 3 give a 64-sample CTB; 1920x1080 then rounds up to
                // 30 * 17 = 510 CTBs, using the coded, not cropped, size.
                int ctbSize = 1 << (log2_min_luma_coding_block_size_minus3 + 3 + log2_diff_max_min_luma_coding_block_size);
                return ((pic_width_in_luma_samples + ctbSize - 1) / ctbSize) * ((pic_height_in_luma_samples + ctbSize - 1) / ctbSize);
            }
        }

        private int SubWidthC
        {
            // 2 for 4:2:0 and 4:2:2, 1 for monochrome, 4:4:4 or separate colour planes.
            get { return separate_colour_plane_flag == 0 && (chroma_format_idc == 1 || chroma_format_idc == 2) ? 2 : 1; }
        }

        private int SubHeightC
        {
            get { return separate_colour_plane_flag == 0 && chroma_format_idc == 1 ? 2 : 1; }
        }

        private static void SkipProfileTierLevel(byte[] rbsp, ref int bit, int maxSubLayersMinus1)
        {
            // 2+1+5 profile bits, 32 compatibility flags, 48 constraint bits and 8 level bits.
            bit += 96; // general profile, tier and level
            // Both arrays are empty for a single sub-layer, so the loops below do nothing.
            var profilePresent = new bool[maxSubLayersMinus1];
            var levelPresent = new bool[maxSubLayersMinus1];
            for (int i = 0; i < maxSubLayersMinus1; i++)
            {
                profilePresent[i] = Bits(rbsp, ref bit, 1) == 1;
                levelPresent[i] = Bits(rbsp, ref bit, 1) == 1;
            }
            if (maxSubLayersMinus1 > 0)
            {
                // Pads the per-sub-layer flags to 16 bits with two reserved bits for each missing
                // sub-layer up to 8.
                bit += 2 * (8 - maxSubLayersMinus1);
            }
            for (int i = 0; i < maxSubLayersMinus1; i++)
            {
                // A present sub-layer profile takes 88 bits and a present sub-layer level 8 bits.
                bit += (profilePresent[i] ? 88 : 0) + (levelPresent[i] ? 8 : 0);
            }
        }

        /// <summary>
        /// Both helpers read from the RBSP start and move the shared bit cursor.
        /// </summary>
        internal static int Bits(byte[] rbsp, ref int bit, int count)
        {
            return (int)ByteController.ReadBits(rbsp, 0, ref bit, count);
        }

        internal static int Ue(byte[] rbsp, ref int bit)
        {
            return (int)ByteController.Exp_Golomb_Coded_Value(rbsp, 0, ref bit);
        }
    }
}
