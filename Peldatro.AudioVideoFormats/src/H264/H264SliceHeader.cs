/*
 * Decodes the leading syntax elements of an H.264 slice header from a bit stream into public
 * fields named after those elements. The parsing constructor first records the NAL unit type and
 * the sequence and picture parameter sets, then calls Parse, which depends on all three. If either
 * parameter set is null, only the first three elements are read. Otherwise Parse walks the
 * elements in syntax order and reads optional ones only when the parameter sets or earlier fields
 * call for them. It then hands off to one of two reference-list-modification readers, chosen by
 * whether the NAL unit is a slice extension.
 */
namespace Peldatro.AudioVideoFormats.H264
{
    public class H264SliceHeader
    {
		public double first_mb_in_slice;
		public byte slice_type;
		public double pic_parameter_set_id;
		public byte colour_plane_id;
		public int frame_num;
		public byte field_pic_flag;
		public byte bottom_field_flag;
		public double idr_pic_id;
		public int pic_order_cnt_lsb;
		public double delta_pic_order_cnt_bottom;
		/// <summary>
		/// Both entries are filled only when pic_order_cnt_type is 1 and
		/// delta_pic_order_always_zero_flag is 0. Entry 1 additionally needs a frame picture with
		/// the bottom-field flag set in the picture parameter set.
		/// </summary>
		public double[] delta_pic_order_cnt = new double[2];
		public double redundant_pic_cnt;
		public byte direct_spatial_mv_pred_flag;
		public byte num_ref_idx_active_override_flag;
		public int num_ref_idx_l0_active_minus1;
		public int num_ref_idx_l1_active_minus1;
		public byte ref_pic_list_modification_flag_l0;
		/// <summary>
		/// This field and the three after it hold only the values of the last modification entry
		/// read, because each loop pass overwrites them.
		/// </summary>
		public int modification_of_pic_nums_idc;
		public int abs_diff_pic_num_minus1;
		public int long_term_pic_num;
		public byte ref_pic_list_modification_flag_l1;
		public int abs_diff_view_idx_minus1;

        /// <summary>
        /// Set only by the parsing constructor. The parameterless constructor leaves it at the
        /// enum's default, so IdrPicFlag and the extension branch in Parse see that default.
        /// </summary>
        public NalUnitTypes NalUnitType { get; private set; }

        public bool IdrPicFlag { get { return NalUnitType == NalUnitTypes.SliceLayerIDR; } }

        public H264SeqParameter SeqParameter { get; set; }
        public H264PicParameter PicParameter { get; set; }

        /// <summary>
        /// Recomputed from slice_type on every access, so Parse can only rely on it after
        /// slice_type has been read.
        /// </summary>
        public FrameType FrameType => ExtensionMethods.H264SliceTypeToFrameType(slice_type);

		public H264SliceHeader() { }
		
        /// <summary>
        /// The three assignments must come before Parse, which reads NalUnitType, SeqParameter and
        /// PicParameter to decide which optional elements are present.
        /// </summary>
        public H264SliceHeader(int nal_unit_type, H264SeqParameter seqParameter, H264PicParameter picParameter, byte[] data, int dataLength, ref int byteOffset)
        {
            this.NalUnitType = (NalUnitTypes)nal_unit_type;

            SeqParameter = seqParameter;
            PicParameter = picParameter;

            Parse(data, dataLength, ref byteOffset);
        }

        public void Parse(byte[] data, int dataLength, ref int byteOffset)
        {
            // Every read is positioned by bitOffset counted from byteOffset. byteOffset is passed
            // by value to each ByteController call and is never changed here or in the two private
            // readers, so the caller's byteOffset does not advance.
            int bitOffset = 0;
            
            this.first_mb_in_slice = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            this.slice_type = (byte)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            this.pic_parameter_set_id = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);

            // Without both parameter sets the widths and presence conditions of the remaining
            // elements are unknown, so parsing stops after slice_type and pic_parameter_set_id.
            if (SeqParameter == null || PicParameter == null)
                return;

            if (SeqParameter.separate_colour_plane_flag == 1) this.colour_plane_id = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 2);
            // frame_num is a fixed-width field of log2_max_frame_num_minus4 + 4 bits; for example,
            // a value of 0 gives a 4-bit read.
            this.frame_num = (int)ByteController.ReadBits(data, byteOffset, ref bitOffset, (int)(SeqParameter.log2_max_frame_num_minus4 + 4));

            // The field flags exist only when the sequence may contain field pictures, and
            // bottom_field_flag is read only for a field picture.
            if (SeqParameter.frame_mbs_only_flag == 0)
            {
                this.field_pic_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
                if (this.field_pic_flag == 1) this.bottom_field_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            }

            // idr_pic_id is present only in IDR slices, which is decided by NalUnitType through
            // IdrPicFlag.
            if (IdrPicFlag == true) this.idr_pic_id = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            if (SeqParameter.pic_order_cnt_type == 0)
            {
                // The width comes from the sequence set: log2_max_pic_order_cnt_lsb_minus4 of 2
                // means a 6-bit read.
                this.pic_order_cnt_lsb = (int)ByteController.ReadBits(data, byteOffset, ref bitOffset, (int)SeqParameter.log2_max_pic_order_cnt_lsb_minus4 + 4);
                if (PicParameter.bottom_field_pic_order_in_frame_present_flag == 1 && this.field_pic_flag == 0)
                    this.delta_pic_order_cnt_bottom = ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
            }

            if (SeqParameter.pic_order_cnt_type == 1 && SeqParameter.delta_pic_order_always_zero_flag == 0)
            {
                this.delta_pic_order_cnt[0] =  ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
                if (PicParameter.bottom_field_pic_order_in_frame_present_flag == 1 && this.field_pic_flag == 0)
                    this.delta_pic_order_cnt[1] =  ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
            }

            if (PicParameter.redundant_pic_cnt_present_flag == 1) this.redundant_pic_cnt =  ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);

            // The list-size override applies to P, S and B slices, while the extra list 1 count
            // and direct_spatial_mv_pred_flag are read only for B slices.
            if (this.FrameType == FrameType.VideoB) this.direct_spatial_mv_pred_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            if (this.FrameType == FrameType.VideoP || this.FrameType == FrameType.VideoS || this.FrameType == FrameType.VideoB)
            {
                this.num_ref_idx_active_override_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
                if (this.num_ref_idx_active_override_flag == 1)
                {
                    this.num_ref_idx_l0_active_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                    if (this.FrameType == FrameType.VideoB) this.num_ref_idx_l1_active_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                }
            }

            // Slice extension NAL units use the variant that also accepts view-index
            // modifications. All other slices use the plain list reader.
            if (this.NalUnitType == NalUnitTypes.SliceLayerExtension)
            {
                this.ref_pic_list_mvc_modification(data, ref byteOffset, ref bitOffset);
                return;
            }

            this.ref_pic_list_modification(data, ref byteOffset, ref bitOffset);

	    }

		/// <summary>
		/// True while the byte holding the current bit lies inside data. For byteOffset 10 and
		/// bitOffset 17 that byte is 12, so data.Length must exceed 12. The long cast keeps the sum
		/// from overflowing.
		/// </summary>
		private static bool HasMoreData(byte[] data, int byteOffset, int bitOffset)
		{
			return data != null && byteOffset >= 0 && bitOffset >= 0 && (long)byteOffset + (bitOffset >> 3) < data.Length;
		}

		/// <summary>
		/// Same as ref_pic_list_modification, but idc values 4 and 5 also read
		/// abs_diff_view_idx_minus1; other unknown idc values read nothing further.
		/// </summary>
		private void ref_pic_list_mvc_modification(byte[] data, ref int byteOffset, ref int bitOffset)
		{
			// slice_type 5 to 9 repeat 0 to 4, so % 5 folds them together. Remainders 2 (I) and 4
			// (SI) have no list 0 to modify; for example, slice_type 7 gives 2 and skips this
			// block.
			if (this.slice_type % 5 != 2 && this.slice_type % 5 != 4)
			{
				this.ref_pic_list_modification_flag_l0 = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
				if (this.ref_pic_list_modification_flag_l0 == 1)
				{
					// Entries are read until idc 3 ends the list or the data runs out, so
					// truncated input cannot make the loop read past the buffer end.
					do
					{
						this.modification_of_pic_nums_idc = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						if (this.modification_of_pic_nums_idc == 0 || this.modification_of_pic_nums_idc == 1) this.abs_diff_pic_num_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						else if (this.modification_of_pic_nums_idc == 2) this.long_term_pic_num = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						else if (this.modification_of_pic_nums_idc == 4 || this.modification_of_pic_nums_idc == 5) this.abs_diff_view_idx_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                    }
					while (this.modification_of_pic_nums_idc != 3 && HasMoreData(data, byteOffset, bitOffset));
				}
			}
			// Only B slices (remainder 1) carry a list 1 modification.
			if (this.slice_type % 5 == 1)
			{
				this.ref_pic_list_modification_flag_l1 = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
				if (this.ref_pic_list_modification_flag_l1 == 1)
				{
					do
					{
						this.modification_of_pic_nums_idc = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						if (this.modification_of_pic_nums_idc == 0 || this.modification_of_pic_nums_idc == 1) this.abs_diff_pic_num_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						else if (this.modification_of_pic_nums_idc == 2) this.long_term_pic_num = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						else if (this.modification_of_pic_nums_idc == 4 || this.modification_of_pic_nums_idc == 5) this.abs_diff_view_idx_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                    }
					while (this.modification_of_pic_nums_idc != 3 && HasMoreData(data, byteOffset, bitOffset));
				}
			}
		}

		/// <summary>
		/// Reads the list 0 and list 1 modification entries. Each entry reads one more Exp-Golomb
		/// value for idc 0, 1 or 2, and nothing more for any other value.
		/// </summary>
		private void ref_pic_list_modification(byte[] data, ref int byteOffset, ref int bitOffset)
		{
			if (this.slice_type % 5 != 2 && this.slice_type % 5 != 4)
			{
				this.ref_pic_list_modification_flag_l0 = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
				if (this.ref_pic_list_modification_flag_l0 == 1)
				{
					do
					{
						this.modification_of_pic_nums_idc = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						if (this.modification_of_pic_nums_idc == 0 || this.modification_of_pic_nums_idc == 1) this.abs_diff_pic_num_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						else if (this.modification_of_pic_nums_idc == 2) this.long_term_pic_num = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                    }
					while (this.modification_of_pic_nums_idc != 3 && HasMoreData(data, byteOffset, bitOffset));
				}
			}
			if (this.slice_type % 5 == 1)
			{
				this.ref_pic_list_modification_flag_l1 = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
				if (this.ref_pic_list_modification_flag_l1 == 1)
				{
					do
					{
						this.modification_of_pic_nums_idc = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						if (this.modification_of_pic_nums_idc == 0 || this.modification_of_pic_nums_idc == 1) this.abs_diff_pic_num_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
						else if (this.modification_of_pic_nums_idc == 2) this.long_term_pic_num = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                    }
					while (this.modification_of_pic_nums_idc != 3 && HasMoreData(data, byteOffset, bitOffset));
				}
			}
		}
	}
}
