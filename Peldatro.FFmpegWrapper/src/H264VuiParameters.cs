/*
 * Holds VUI fields as public fields and turns aspect_ratio_idc into a sample aspect ratio through
 * sar_width and sar_height. Codes 1 to 16 come from fixed tables, and any other code falls back to
 * values stored through the setters.
 */
namespace Peldatro.FFmpegWrapper
{
	public class H264VuiParameters
	{
		public byte aspect_ratio_info_present_flag;
		public byte aspect_ratio_idc;
		/// <summary>
		/// These backing values are returned only when aspect_ratio_idc is outside 1 to 16, such as
		/// 0 or 255.
		/// </summary>
		private short sar_width_value;
		private short sar_height_value;
		public byte overscan_info_present_flag;
		public byte overscan_appropriate_flag;
		public byte video_signal_type_present_flag;
		public byte video_format;
		public byte video_full_range_flag;
		public byte colour_description_present_flag;
		public byte colour_primaries;
		public byte transfer_characteristics;
		public byte matrix_coefficients;
		public byte chroma_loc_info_present_flag;
		public double chroma_sample_loc_type_top_field;
		public double chroma_sample_loc_type_bottom_field;
		public byte timing_info_present_flag;
		public int num_units_in_tick;
		public int time_scale;
		public byte fixed_frame_rate_flag;
		public byte nal_hrd_parameters_present_flag;
		public H264HrdParameters hrd_parameters_nal;
		public byte vcl_hrd_parameters_present_flag;
		public H264HrdParameters hrd_parameters_vcl;
		public byte low_delay_hrd_flag;
		public byte pic_struct_present_flag;
		public byte bitstream_restriction_flag;
		public byte motion_vectors_over_pic_boundaries_flag;
		public double max_bytes_per_pic_denom;
		public double max_bits_per_mb_denom;
		public double log2_max_mv_length_horizontal;
		public double log2_max_mv_length_vertical;
		public double num_reorder_frames;
		public double max_dec_frame_buffering;

		/// <summary>
		/// Each code maps to the numerator of the ratio that aspect_ratio_idc_name prints; 14 gives
		/// 4 here and 3 from sar_height, for 4:3.
		/// </summary>
		public short sar_width {
			get {
				switch (aspect_ratio_idc) {
					case 1:
						return 1;
					case 2:
						return 12;
					case 3:
						return 10;
					case 4:
						return 16;
					case 5:
						return 40;
					case 6:
						return 24;
					case 7:
						return 20;
					case 8:
						return 32;
					case 9:
						return 80;
					case 10:
						return 18;
					case 11:
						return 15;
					case 12:
						return 64;
					case 13:
						return 160;
					case 14:
						return 4;
					case 15:
						return 3;
					case 16:
						return 2;
					default:
						return sar_width_value;
				}
			}
			// Storing a value has no visible effect while aspect_ratio_idc is 1 to 16, since the
			// getter returns the table value then.
			set { sar_width_value = value; }
		}
		
		/// <summary>
		/// Denominator table matching sar_width code for code; 5 gives 40 over 33 and 13 gives 160
		/// over 99.
		/// </summary>
		public short sar_height {
			get {
				// The byte is widened to int before the switch, which selects the same cases as
				// switching on the byte itself.
				int idc = aspect_ratio_idc;
				switch (idc) {
					case 1:
						return 1;
					case 2:
						return 11;
					case 3:
						return 11;
					case 4:
						return 11;
					case 5:
						return 33;
					case 6:
						return 11;
					case 7:
						return 11;
					case 8:
						return 11;
					case 9:
						return 33;
					case 10:
						return 11;
					case 11:
						return 11;
					case 12:
						return 33;
					case 13:
						return 99;
					case 14:
						return 3;
					case 15:
						return 2;
					case 16:
						return 1;
					default:
						return sar_height_value;
				}
			}
			set { sar_height_value = value; }
		}
	}
}
