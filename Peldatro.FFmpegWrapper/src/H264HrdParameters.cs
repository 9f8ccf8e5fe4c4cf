/*
 * Holds HRD values as public fields with no logic; the three double arrays stay null until
 * assigned, and nothing ties their lengths to cpb_cnt_minus1.
 */
namespace Peldatro.FFmpegWrapper
{
	public class H264HrdParameters
	{
		public int cpb_cnt_minus1;
		public byte bit_rate_scale;
		public byte cpb_size_scale;
		public double[] bit_rate_value_minus1;
		public double[] cpb_size_value_minus1;
		public double[] cbr_flag;
		public byte initial_cpb_removal_delay_length_minus1;
		public byte cpb_removal_delay_length_minus1;
		public byte dpb_output_delay_length_minus1;
		public byte time_offset_length;
	}
}
