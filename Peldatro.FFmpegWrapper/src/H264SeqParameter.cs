/*
 * Holds H.264 sequence-level fields that other code fills in, and derives three values from them.
 * profile_name and aspect_ratio_idc_name turn numeric codes into display text, the second reading
 * the nested VUI object. Resolution combines macroblock counts, chroma format, the frame-only flag
 * and crop offsets into pixel dimensions.
 */
using Peldatro.VideoSource;

namespace Peldatro.FFmpegWrapper
{
	public class H264SeqParameter
	{
		public int profile_idc;
		public byte constraint_set0_flag;
		public byte constraint_set1_flag;
		public byte constraint_set2_flag;
		public byte constraint_set3_flag;
		public byte constraint_set4_flag;
		public byte constraint_set5_flag;
		public int reserved_zero_2bits;
		public byte level_idc;
		public double seq_parameter_set_id;
		/// <summary>
		/// Defaults to 1, so when nothing sets it Resolution uses SubWidthC 2 and SubHeightC 2.
		/// </summary>
		public double chroma_format_idc = 1;
		public byte residual_colour_transform_flag;
		public double bit_depth_luma_minus8;
		public double bit_depth_chroma_minus8;
		public byte qpprime_y_zero_transform_bypass_flag;
		public byte seq_scaling_matrix_present_flag;
		public byte[] seq_scaling_list_present_flag;
		public double log2_max_frame_num_minus4;
		public double pic_order_cnt_type;
		public double log2_max_pic_order_cnt_lsb_minus4;
		public byte delta_pic_order_always_zero_flag;
		public double offset_for_non_ref_pic;
		public double offset_for_top_to_bottom_field;
		public double num_ref_frames_in_pic_order_cnt_cycle;
		public double[] offset_for_ref_frame;
		public double num_ref_frames;
		public byte gaps_in_frame_num_value_allowed_flag;
		public double pic_width_in_mbs_minus1;
		public double pic_height_in_map_units_minus1;
		public byte frame_mbs_only_flag;
		public byte mb_adaptive_frame_field_flag;
		public byte direct_8x8_inference_flag;
		public byte frame_cropping_flag;
		public double frame_crop_left_offset;
		public double frame_crop_right_offset;
		public double frame_crop_top_offset;
		public double frame_crop_bottom_offset;
		public byte vui_parameters_present_flag;
		/// <summary>
		/// May be null; aspect_ratio_idc_name treats null as code 0.
		/// </summary>
		public H264VuiParameters vui_parameters;

		/// <summary>
		/// Имя профиля
		/// </summary>
		public string profile_name {
			get {
				// Known codes map to names wrapped in spaces and parentheses; 100 gives " (high) "
				// and an unlisted code such as 44 gives " (unknown) ".
				switch (profile_idc) {
					case 66:
						return " (baseline) ";
					case 77:
						return " (main) ";
					case 88:
						return " (extended) ";
					case 100:
						return " (high) ";
					case 110:
						return " (high 10) ";
					case 122:
						return " (high 4:2:2) ";
					case 244:
						return " (high 4:4:4 predictive) ";
				}
				return " (unknown) ";
			}
		}

		/// <summary>
		/// Имя режима соотношения сторон
		/// </summary>
		public string aspect_ratio_idc_name {
			get {
				// A null vui_parameters becomes 0 and returns unspecified, so the default branch
				// below only runs with a non-null object and can read it directly.
				int aspect_ratio_idc = vui_parameters != null ? vui_parameters.aspect_ratio_idc : 0;
				switch (aspect_ratio_idc) {
					case 0:
						return "unspecified";
					case 1:
						return "1:1 (square)";
					case 2:
						return "12:11";
					case 3:
						return "10:11";
					case 4:
						return "16:11";
					case 5:
						return "40:33";
					case 6:
						return "24:11";
					case 7:
						return "20:11";
					case 8:
						return "32:11";
					case 9:
						return "80:33";
					case 10:
						return "18:11";
					case 11:
						return "15:11";
					case 12:
						return "64:33";
					case 13:
						return "160:99";
					case 14:
						return "4:3";
					case 15:
						return "3:2";
					case 16:
						return "2:1";
					case 255:
						return "Extended_SAR";
					default:
						// Codes 17 to 254 give text such as reserved (200).
						if (vui_parameters.aspect_ratio_idc > 16 && vui_parameters.aspect_ratio_idc < 255)
							return string.Format("reserved ({0})", (vui_parameters.aspect_ratio_idc));
						else
							return vui_parameters.aspect_ratio_idc.ToString();
				}
			}
		}
		
		/// <summary>
		/// Разрешение видео потока
		/// </summary>
		public VideoResolution Resolution {
			// The double fields are truncated to int. With frame_mbs_only_flag 0, each height map
			// unit counts as two macroblock rows, so 34 units give 34 * 16 * 2 = 1088.
			get {
				// Either size field still at zero is taken as missing sequence data and yields a
				// default VideoResolution.
				if (pic_width_in_mbs_minus1 == 0 || pic_height_in_map_units_minus1 == 0)
					// в потоке отсутствуют параметры последовательности
					return new VideoResolution();

				// Subsampling factors follow chroma_format_idc (4:2:0, 4:2:2 or 4:4:4).
				int SubWidthC = chroma_format_idc == 3 ? 1 : 2;
				int SubHeightC = chroma_format_idc == 1 ? 2 : 1;
				int CropUnitX;
				int CropUnitY;
				
				// Monochrome crops in single pixels horizontally; vertically it crops 1 row per
				// unit, or 2 when frame_mbs_only_flag is 0.
				if (chroma_format_idc == 0) {
					CropUnitX = 1;
					CropUnitY = 2 - frame_mbs_only_flag;
				} else {
					CropUnitX = SubWidthC;
					// With 4:2:0 and frame_mbs_only_flag 0, CropUnitY is 2 * 2 = 4, so a bottom
					// offset of 2 removes 8 rows.
					CropUnitY = SubHeightC * (2 - frame_mbs_only_flag);
				}

				// Example: 120 by 68 macroblocks, frame-only, bottom offset 4 gives 1920 by
				// 1088 - 2*4 = 1920 by 1080.
				return new VideoResolution(
					(int)(pic_width_in_mbs_minus1 + 1) * 16 - CropUnitX * (int)(frame_crop_left_offset + frame_crop_right_offset)
					,(int)(pic_height_in_map_units_minus1 + 1) * 16 * (2 - frame_mbs_only_flag) - CropUnitY * (int)(frame_crop_top_offset + frame_crop_bottom_offset)
				);
			}
		}
	}
}
