namespace Peldatro.AudioVideoFormats.H265
{
    /// <summary>
    /// The start of the H.265 picture parameter set that slice headers depend on
    /// (Rec. ITU-T H.265, 7.3.2.3).
    /// </summary>
    public class H265PicParameterSet
    {
        public int pps_pic_parameter_set_id;
        public int pps_seq_parameter_set_id;
        public int dependent_slice_segments_enabled_flag;
        public int output_flag_present_flag;
        public int num_extra_slice_header_bits;

        /// <param name="nalUnit">The PPS NAL unit, header first, without a start code.</param>
        public H265PicParameterSet(byte[] nalUnit)
        {
            byte[] rbsp = H265NalUnitHeader.GetRbsp(nalUnit, 0, nalUnit.Length);
            int bit = 0;
            pps_pic_parameter_set_id = H265SeqParameterSet.Ue(rbsp, ref bit);
            pps_seq_parameter_set_id = H265SeqParameterSet.Ue(rbsp, ref bit);
            dependent_slice_segments_enabled_flag = H265SeqParameterSet.Bits(rbsp, ref bit, 1);
            output_flag_present_flag = H265SeqParameterSet.Bits(rbsp, ref bit, 1);
            num_extra_slice_header_bits = H265SeqParameterSet.Bits(rbsp, ref bit, 3);
        }
    }
}
