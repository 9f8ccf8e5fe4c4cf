using System;

namespace Peldatro.AudioVideoFormats.H264
{
    /// <summary>
    ///     Представляет основные параметры потока кадров H.264 в рамках одного фрейма.
    /// </summary>
    /// <remarks>Пока слабовато распарсивает pick-up-шный поток Annex.B кодека.</remarks>
    public class H264PicParameter
    {
        /// <summary>
        ///     Gets or sets the identifier of the picture parameter set that is referred to in the slice header.
        /// </summary>
        public double pic_parameter_set_id;

        /// <summary>
        ///     Gets or sets the identifier for the sequence parameter set that is referred to by pic_parameter_set_id .
        /// </summary>
        public double seq_parameter_set_id;

        /// <summary>
        ///     Gets or sets the flag to indicate the used entropy coding method.
        /// </summary>
        public byte entropy_coding_mode_flag;

        /// <summary>
        ///     Gets or sets the flag that indicates the presence of bottom_field_pic_order_cnt_delta in the slice headers of the
        ///     pictures referring to the picture parameter set.
        /// </summary>
        public byte bottom_field_pic_order_in_frame_present_flag;

        /// <summary>
        ///     Gets or sets the number of slice groups for a picture decoded with pic_parameter_set_id.
        /// </summary>
        /// <remarks>
        ///     A slice group is a set of macroblocks in a picture. When
        ///     num_slice_groups_minus1 is greater than 0 , the macroblock to slice group map specifies which slice group each
        ///     macroblock in a picture belongs to.
        /// </remarks>
        public int num_slice_groups_minus1;

        /// <summary>
        ///     Gets or sets the map units to slice group map.
        /// </summary>
        public double slice_group_map_type;

        /// <summary>
        ///     Gets the array values that contains run length from 0 to num_slice_groups_minus1 with map units to slice group map.
        /// </summary>
        public double[] run_length_minus1;

        /// <summary>
        ///     Gets the array values that contains top left slice group map for each group from 0 to num_slice_groups_minus1.
        /// </summary>
        public double[] top_left;

        /// <summary>
        ///     Gets the array values that contains bottom right slice group map for each group from 0 to
        ///     num_slice_groups_minus1.
        /// </summary>
        public double[] bottom_right;        

        /// <summary>
        ///     Gets or sets the flag that specifies the direction of a change in slice group map.
        /// </summary>
        /// <remarks>
        ///     slice_group_change_direction_flag equal to 0 indicates a box-out slice group map type.
        ///     slice_group_change_direction_flag equal to 1 indicates a raster scan or wipe slice group map type.
        /// </remarks>
        public byte slice_group_change_direction_flag;

        /// <summary>
        ///     Gets or sets the rate at which the size of the slice groups change. It is used in the mathematical equation to
        ///     calculate the macroblock to slice group map when slice_group_map_type is 3, 4, or 5.
        /// </summary>
        public int slice_group_change_rate_minus1;

        /// <summary>
        ///     Gets or sets the number of macroblocks in a picture.
        /// </summary>
        public int pic_size_in_map_units_minus1;

        /// <summary>
        ///     Gets the slice group identifiers.
        /// </summary>
        public double[] slice_group_id;

        /// <summary>
        ///     Gets or sets the default number of active reference pictures for reference picture list 0 in the slice headers that
        ///     refer to the picture parameter set.
        /// </summary>
        public int num_ref_idx_l0_default_active_minus1;

        /// <summary>
        ///     Gets or sets the default number of active reference pictures for reference picture list 1 in the slice headers that
        ///     refer to the picture parameter set.
        /// </summary>
        /// <remarks>When the value of the parameter equal to 0, this indicates the reference picture list count is 1.</remarks>
        public int num_ref_idx_l1_default_active_minus1;

        /// <summary>
        ///     Gets or sets the value that indicates weighted prediction with explicit weights for P and SP slices is applied.
        /// </summary>
        /// <remarks>
        ///     0 indicates weighted prediction shall not be applied to P and SP slices.
        ///     1 indicates explicit weighted prediction shall be applied to P and SP slices.
        /// </remarks>
        public byte weighted_pred_flag;

        /// <summary>
        ///     Gets or sets the value that indicates the weighted bipredictive prediction type to be applied to B slices.
        /// </summary>
        /// <remarks>
        ///     0 Default weighted biprediction shall be applied to B slices.
        ///     1 explicit weighted biprediction shall be applied to B slices.
        ///     2 implicit weighted prediction shall be applied to B slices.
        ///     3 Reserved
        /// </remarks>
        public byte weighted_bipred_idc;

        /// <summary>
        ///     Gets or sets the initial value minus 26 of SliceQP for each slice in the range of –(26 + QpBdOffsetY) to 25,
        ///     inclusive.
        /// </summary>
        /// <remarks>SliceQP = 26 + pic_init_qp_minus26 + slice_qp_delta.</remarks>
        public double pic_init_qp_minus26;

        /// <summary>
        ///     Gets or sets the initial value minus 26 of SliceQPY for each SP or SI slice in the range of –QpBdOffsetY to 25,
        ///     inclusive.
        /// </summary>
        /// <remarks>SliceQS = 26 + pic_init_qs_minus26 + slice_qs_delta.</remarks>
        public double pic_init_qs_minus26;

        /// <summary>
        ///     Gets or sets the offset to be added to the luma quantization parameters to get the chroma quantization
        ///     parameters.
        /// </summary>
        public double chroma_qp_index_offset;

        /// <summary>
        ///     Gets or sets the flag that indicates the presence of variables, which control characteristics on deblocking filters
        ///     applied to edges, in the slice header.
        /// </summary>
        /// <remarks>Default is 0.</remarks>
        public byte deblocking_filter_control_present_flag;

        /// <summary>
        ///     Gets or sets the flag that specifies the constrained intra prediction mode.
        /// </summary>
        /// <remarks>Default is 0. When the value of the parameter equal to 1, indicates that intra prediction is constrained.</remarks>
        public byte constrained_intra_pred_flag;

        /// <summary>
        ///     Gets or sets the flag that specifies whether redundant_pic_cnt is present in RTP data.
        /// </summary>
        /// <remarks>
        ///     0 indicates the syntax element redundant_pic_cnt is not present for all coded slices and coded
        ///     slice extensions that refer to the picture parameter set.
        ///     1 indicates the syntax element redundant_pic_cnt is present for all coded slices and coded slice extensions that
        ///     refer to the picture parameter set.
        /// </remarks>
        /// <remarks>
        ///     The redundant coded picture feature provides an ability to partially (the beginning) or fully (the whole)
        ///     repeat the encoding of a picture.
        ///     For example, a picture can be encoded at a very high fidelity using a low compression
        ///     rate and also be repeated with a very simple and low-quality progressive refinement slice.
        /// </remarks>
        public byte redundant_pic_cnt_present_flag;

        /// <summary>
        ///     Initializes a new instance of the <see cref="H264PicParameter" /> class with
        ///     default values for all fields.
        /// </summary>
        public H264PicParameter()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="H264PicParameter" /> class.
        /// </summary>
        /// <param name="data">An array of bytes in which data is stored to characterize the picture header of H.264 frame.</param>
        /// <param name="dataLength">Length of the <paramref name="data" /> array, that contains data.</param>
        /// <param name="byteOffset">
        ///     The offset, in bytes, indicating the beginning of the picture header data in the <paramref name="data" /> array.
        /// </param>
        public H264PicParameter(byte[] data, int dataLength, ref int byteOffset)
        {
            Parse(data, dataLength, ref byteOffset);
        }

        /// <summary>
        ///     Производит разбор сетевого слоя видеопотока H264.
        /// </summary>
        /// <param name="data">Массив байтов, в котором хранятся данные видеопотока, для которого установлены атрибуты.</param>
        /// <param name="dataLength">Длина валидных данных</param>
        /// <param name="byteOffset">Смещение в байтах, указывающие начало данных видеопотока в массиве <paramref name="data" />.</param>
        public void Parse(byte[] data, int dataLength, ref int byteOffset)
        {
            int bitOffset = 0;
            pic_parameter_set_id = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            seq_parameter_set_id = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            entropy_coding_mode_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            bottom_field_pic_order_in_frame_present_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            num_slice_groups_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);

            if (num_slice_groups_minus1 > 0)
            {
                slice_group_map_type = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);

                if (slice_group_map_type == 0)
                {
                    if (!IsWithinData(data, dataLength, byteOffset, bitOffset, (long)num_slice_groups_minus1 + 1))
                    {
                        return;
                    }

                    run_length_minus1 = new double[num_slice_groups_minus1 + 1];
                    for (int i = 0; i <= num_slice_groups_minus1; i++)
                    {
                        run_length_minus1[i] = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                    }
                }
                else if (slice_group_map_type == 2)
                {
                    if (!IsWithinData(data, dataLength, byteOffset, bitOffset, (long)num_slice_groups_minus1 * 2))
                    {
                        return;
                    }

                    top_left = new double[num_slice_groups_minus1];
                    bottom_right = new double[num_slice_groups_minus1];

                    for (int i = 0; i < num_slice_groups_minus1; i++)
                    {
                        top_left[i] = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                        bottom_right[i] = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                    }
                }
                else if (slice_group_map_type == 3 || slice_group_map_type == 4 || slice_group_map_type == 5)
                {
                    slice_group_change_direction_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
                    slice_group_change_rate_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                }
                else if (slice_group_map_type == 6)
                {
                    pic_size_in_map_units_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);

                    int sliceGroupIdBits = (int)Math.Ceiling(Math.Log((long)num_slice_groups_minus1 + 1, 2));

                    if (!IsWithinData(data, dataLength, byteOffset, bitOffset,
                            ((long)pic_size_in_map_units_minus1 + 1) * Math.Max(sliceGroupIdBits, 1)))
                    {
                        return;
                    }

                    slice_group_id = new double[pic_size_in_map_units_minus1 + 1];

                    for (int i = 0; i <= pic_size_in_map_units_minus1; i++)
                    {
                        slice_group_id[i] = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, sliceGroupIdBits);
                    }
                }
            }

            num_ref_idx_l0_default_active_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            num_ref_idx_l1_default_active_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            weighted_pred_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            weighted_bipred_idc = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 2);
            pic_init_qp_minus26 = ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
            pic_init_qs_minus26 = ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
            chroma_qp_index_offset = ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
            deblocking_filter_control_present_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            constrained_intra_pred_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            redundant_pic_cnt_present_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            byteOffset += (bitOffset + 7) / 8;
        }

        private static bool IsWithinData(byte[] data, int dataLength, int byteOffset, int bitOffset, long bitsNeeded)
        {
            long availableBits = Math.Min((long)dataLength, (long)data.Length - byteOffset) * 8 - bitOffset;
            return bitsNeeded >= 0 && bitsNeeded <= availableBits;
        }
    }
}
