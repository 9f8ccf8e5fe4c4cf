/*
 * Holds H.264 VUI parameters and reads them from a bit stream in syntax order. Parse reads each
 * presence flag and, when it is 1, the group of fields behind it. HRD blocks are delegated to
 * H264HrdParameters, which receives the same byteOffset and bitOffset by ref. Groups whose flag is
 * 0 are skipped, so their fields keep whatever values they already held. The sample aspect ratio
 * is exposed through sar_width and sar_height, which combine a fixed table with explicitly coded
 * values.
 */
using log4net;

namespace Peldatro.AudioVideoFormats.H264
{
    public class H264VuiParameters
    {
		public byte aspect_ratio_info_present_flag;
		public byte aspect_ratio_idc;
        
		/// <summary>
		/// For aspect_ratio_idc 1 to 16 the width comes from a fixed table, paired with sar_height.
		/// For example, idc 2 yields 12 and 11, and idc 5 yields 40 and 33. Any other idc,
		/// including 0 and 255, returns the stored value. The setter always stores, but for idc 1
		/// to 16 the stored value is ignored.
		/// </summary>
		public short sar_width
		{
			get
			{
				if (this.aspect_ratio_idc == 1)
					return 1;
					
				if (this.aspect_ratio_idc == 2)
					return 12;
					
				if (this.aspect_ratio_idc == 3)
					return 10;
					
				if (this.aspect_ratio_idc == 4)
					return 16;
					
				if (this.aspect_ratio_idc == 5)
					return 40;
					
				if (this.aspect_ratio_idc == 6)
					return 24;
					
				if (this.aspect_ratio_idc == 7)
					return 20;
					
				if (this.aspect_ratio_idc == 8)
					return 32;
					
				if (this.aspect_ratio_idc == 9)
					return 80;
					
				if (this.aspect_ratio_idc == 10)
					return 18;
					
				if (this.aspect_ratio_idc == 11)
					return 15;
					
				if (this.aspect_ratio_idc == 12)
					return 64;
					
				if (this.aspect_ratio_idc == 13)
					return 160;
					
				if (this.aspect_ratio_idc == 14)
					return 4;
					
				if (this.aspect_ratio_idc == 15)
					return 3;

				if (this.aspect_ratio_idc == 16)
					return 2;

				return this.sar_width_value;
			}
			set
			{
				this.sar_width_value = value;
			}
		}

		/// <summary>
		/// Mirrors sar_width with the matching heights; for example, idc 14 returns 3 against a
		/// width of 4.
		/// </summary>
		public short sar_height
		{
			get
			{
				switch (this.aspect_ratio_idc)
				{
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
				}
				return this.sar_height_value;
			}
			set
			{
				this.sar_height_value = value;
			}
		}

		/// <summary>
		/// Backing values for the two aspect properties. Parse writes them only when
		/// aspect_ratio_idc is 255.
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
		/// <summary>
		/// Stays null unless nal_hrd_parameters_present_flag is 1; hrd_parameters_vcl follows the
		/// same rule with its own flag.
		/// </summary>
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
        
		public H264VuiParameters() { }
		
		/// <summary>
		/// Builds an empty instance and parses immediately, with the same offset and logging
		/// behaviour as Parse.
		/// </summary>
		public H264VuiParameters(byte[] buffer, int dataLength, ref int byteOffset, ref int bitOffset, ILog log = null) : this() { this.Parse(buffer, dataLength, ref byteOffset, ref bitOffset, log); }

		/// <summary>
		/// bitOffset advances with each read. byteOffset is passed by value to the bit reads here,
		/// so only the nested H264HrdParameters constructors can move it. log is used only by those
		/// constructors.
		/// </summary>
		public void Parse(byte[] buffer, int dataLength, ref int byteOffset, ref int bitOffset, ILog log = null)
		{
            this.aspect_ratio_info_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            if (this.aspect_ratio_info_present_flag == 1)
			{
                this.aspect_ratio_idc = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);

                // Value 255 signals an explicit aspect ratio, so a 16-bit width and a 16-bit
                // height follow. For any other idc nothing more is read and the table in the
                // getters applies.
                if (this.aspect_ratio_idc == 255)
                {
                    this.sar_width = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 16);
                    this.sar_height = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 16);
                }
			}
            
            this.overscan_info_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            if (this.overscan_info_present_flag == 1) this.overscan_appropriate_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            this.video_signal_type_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            
            if (this.video_signal_type_present_flag == 1)
			{
                this.video_format = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3);
                this.video_full_range_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                this.colour_description_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
					
				if (this.colour_description_present_flag == 1)
				{
					this.colour_primaries = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
					this.transfer_characteristics = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
					this.matrix_coefficients = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
				}
			}
            
            this.chroma_loc_info_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            if (this.chroma_loc_info_present_flag == 1)
			{
                this.chroma_sample_loc_type_top_field = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                this.chroma_sample_loc_type_bottom_field = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
			}

            this.timing_info_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            if (this.timing_info_present_flag == 1)
			{
                // Each timing value is a full 32-bit read, followed by fixed_frame_rate_flag only
                // inside this group.
                this.num_units_in_tick = (int)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 32);
                this.time_scale = (int)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 32);
                this.fixed_frame_rate_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
			}

            this.nal_hrd_parameters_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            
            if (this.nal_hrd_parameters_present_flag == 1) this.hrd_parameters_nal = new H264HrdParameters(buffer, dataLength, ref byteOffset, ref bitOffset, log);

            this.vcl_hrd_parameters_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            
            if (this.vcl_hrd_parameters_present_flag == 1) this.hrd_parameters_vcl = new H264HrdParameters(buffer, dataLength, ref byteOffset, ref bitOffset, log);
            // low_delay_hrd_flag exists only if at least one of the NAL or VCL HRD blocks was
            // present.
            if (this.nal_hrd_parameters_present_flag == 1 || this.vcl_hrd_parameters_present_flag == 1) this.low_delay_hrd_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);

            this.pic_struct_present_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            this.bitstream_restriction_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            
            // The restriction group is one flag followed by six Exp-Golomb values, read in this
            // order.
            if (this.bitstream_restriction_flag == 1)
			{
                this.motion_vectors_over_pic_boundaries_flag = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                this.max_bytes_per_pic_denom = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                this.max_bits_per_mb_denom = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                this.log2_max_mv_length_horizontal = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                this.log2_max_mv_length_vertical = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                this.num_reorder_frames = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                this.max_dec_frame_buffering = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
			}
		}
	}
}
