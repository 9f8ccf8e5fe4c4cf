using System.Collections;
using log4net;

namespace Peldatro.AudioVideoFormats.H264
{
    /// <summary>
    ///     Представляет основные параметры видеопотока Н264.
    /// </summary>
    /// <remarks>
    ///     Занимается анализом сетевого слоя видеопотока (абстрактный уровень доступа к сети) экономичного кодека H264.
    ///     Pick-up (начальное) значения: Variables and functions relevant to IETF RFC 3984
    ///     https://tools.ietf.org/rfc/index.
    /// </remarks>
    public class H264SeqParameter
    {
        private const int NUM_REF_FRAMES_IN_PIC_ORDER_CNT_CYCLE_MIN_VALUE = 0;
        private const int NUM_REF_FRAMES_IN_PIC_ORDER_CNT_CYCLE_MAX_VALUE = 255;

        /// <summary>
        ///     Gets the name of the profile by idc.
        /// </summary>
        public string profile_name
        {
            get
            {
                switch (profile_idc)
                {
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
                    default:
                        return " (unknown) ";
                }
            }
        }

        /// <summary>
        ///     Gets the name of the aspect ratio by idc.
        /// </summary>
        public string aspect_ratio_idc_name
        {
            get
            {
                int idc = vui_parameters != null ? vui_parameters.aspect_ratio_idc : 0;

                switch (idc)
                {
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
                        if (vui_parameters.aspect_ratio_idc > 16 && vui_parameters.aspect_ratio_idc < 255)
                        {
                            return string.Format("reserved ({0})", vui_parameters.aspect_ratio_idc);
                        }

                        return vui_parameters.aspect_ratio_idc.ToString();
                }
            }
        }

        public VideoResolution Resolution
        {
            get
            {
                if (pic_width_in_mbs_minus1 == 0 || pic_height_in_map_units_minus1 == 0)
                {
                    return new VideoResolution();
                }

                int subWidthC = chroma_format_idc == 3 ? 1 : 2;
                int subHeightC = chroma_format_idc == 1 ? 2 : 1;

                int cropUnitX;
                int cropUnitY;

                if (chroma_format_idc == 0)
                {
                    cropUnitX = 1;
                    cropUnitY = 2 - frame_mbs_only_flag;
                }
                else
                {
                    cropUnitX = subWidthC;
                    cropUnitY = subHeightC * (2 - frame_mbs_only_flag);
                }

                return new VideoResolution(((int)pic_width_in_mbs_minus1 + 1) * 16 - cropUnitX * (int)(frame_crop_left_offset + frame_crop_right_offset),
                    ((int)pic_height_in_map_units_minus1 + 1) * 16 * (2 - frame_mbs_only_flag) - cropUnitY * (int)(frame_crop_top_offset + frame_crop_bottom_offset));
            }
        }

        /// <summary>
        ///     Gets or sets the "profile" to which an H.264 bitstream conforms.
        /// </summary>
        /// <remarks>
        ///     Unless otherwise specified by future extensions of H.264, the following profiles are distinguished in an H& 264
        ///     multiplex:
        ///     • 44 = FRext
        ///     • 66 = baseline
        ///     • 77 = main
        ///     • 83 = SVCBaseline
        ///     • 86 = SVCHigh
        ///     • 88 = extended
        ///     • 100 = FRext High (FRext includes, in addition to High, High10 and High4:2:2
        ///     • 110 = High10
        ///     • 118 = MVCHigh
        ///     • 122 = High4:2:2
        ///     • 128 = StereoHigh
        ///     • 138 = MVCDHigh
        ///     • 244 = High4:4:4 (High4:4:4 in the H.264 spec; FRext101 in the JSVM spec)
        ///     • 10 = CAVLC4:4:4
        /// </remarks>
        public int profile_idc;

        /// <summary>
        ///     constraint_set0_flag equal to 1 indicates that the coded-video sequence shall obey the following constraints
        /// </summary>
        /// <remarks>All constraints that are specified for constraint_set0_flag equal to 1.</remarks>
        public byte constraint_set0_flag;

        /// <summary>
        ///     constraint_set1_flag equal to 1 indicates that the coded video sequence shall obey the following constraints:
        /// </summary>
        /// <remarks>All constraints that are specified for constraint_set1_flag equal to 1.</remarks>
        public byte constraint_set1_flag;

        /// <summary>
        ///     constraint_set2_flag equal to 1 indicates that the coded video sequence shall obey the following constraints:
        /// </summary>
        /// <remarks>All constraints that are specified for constraint_set2_flag equal to 1.</remarks>
        public byte constraint_set2_flag;

        /// <summary>
        ///     constraint_set3_flag is reserved for future use.
        /// </summary>
        /// <remarks>
        ///     If profile_idc is equal to 66, 77, or 88 (without regard to the value of constraint_set3_flag), level_idc
        ///     may be equal to 9 to indicate that the level is level 1b rather than level 1.
        ///     Otherwise (profile_idc is not equal to 66, 77, or 88; or constraint_set1_flag is equal to 0), the value of
        ///     level_idc equal to 9 is reserved.
        /// </remarks>
        public byte constraint_set3_flag;

        /// <summary>
        ///     constraint_set4_flag equal to 1 indicates that the coded video sequence shall obey the following constraints:
        /// </summary>
        /// <remarks>All constraints that are specified for constraint_set4_flag equal to 1.</remarks>
        public byte constraint_set4_flag;

        /// <summary>
        ///     constraint_set5_flag equal to 1 indicates that the coded video sequence shall obey the following constraints:
        /// </summary>
        /// <remarks>All constraints that are specified for constraint_set5_flag equal to 1.</remarks>
        public byte constraint_set5_flag;

        /// <summary>
        ///     Gets or sets the reserved zero bits.
        /// </summary>
        public int reserved_zero_2bits;

        /// <summary>
        ///     indicates the level to which the CVS conforms, as specified in Annex. Unless otherwise specified by future
        ///     extensions of H.264, an H.264 multiplex level is defined by
        ///     1) the lesser of profile value distinguished in the H264 multiplex (44, 66, 77, 83, 86, 88, 100, 110, 118, 122,
        ///     128, 138, 244, and 10)
        ///     2) the maximum level allowed for the profile in H.264 (although decoders that are capable of a higher level
        ///     within the same profile are permitted)
        /// </summary>
        public byte level_idc;

        /// <summary>
        ///     identifies the current SPS for reference by other syntax elements.
        /// </summary>
        public double seq_parameter_set_id;

        /// <summary>
        ///     equal to 1 specifies that the colour components of the 4:4:4 chroma format are coded separately.
        /// </summary>
        /// <remarks>separate_colour_plane_flag equal to 0 specifies that the colour components are not coded separately.</remarks>
        public byte separate_colour_plane_flag;

        /// <summary>
        ///     specifies the value of the chroma format.
        /// </summary>
        public double chroma_format_idc = 1;

        /// <summary>
        ///     specifies the bit depth of the samples of the luma array BitDepthY and the value of the luma quantization
        ///     parameter range offset QpBdOffsetY.
        /// </summary>
        public double bit_depth_luma_minus8;

        /// <summary>
        ///     specifies the bit depth of the samples of the chroma arrays, the value of the chroma quantization paramerter range
        ///     offset QpBdOffsetC
        /// </summary>
        public double bit_depth_chroma_minus8;

        /// <summary>
        ///     equal to 1 specifies that the transform coefficient decoding and picture construction processes prior to deblocking
        ///     filter process
        /// </summary>
        public byte qpprime_y_zero_transform_bypass_flag;

        /// <summary>
        ///     equal to 1 specifies that the seq_scaling_list_present_flag[ i ] syntax elements for all values of i in the range of
        ///     0..7 or ..11 are
        ///     present and the scaling lists 1 for transform coefficients are specified by scaling_list.
        /// </summary>
        /// <remarks>
        ///     seq_scaling_matrix_present_flag equal to 0 indicates that these syntax elements are not present and the sequence
        ///     level scaling lists specified by scaling_list and the picture level scaling lists specified by pic_scaling_list_present_flag[ i ]
        ///     are specified by Table 7-2.
        /// </remarks>
        public bool seq_scaling_matrix_present_flag;

        /// <summary>
        ///     equal to 1 specifies that the scaling list for list i (i = 0..7) for 4:4:4 chroma format is specified by
        ///     scaling_list( ScalingList8x8[ i - 6 ], 64, UseDefaultScalingMatrix8x8Flag[ i - 6 ] ).
        /// </summary>
        /// <remarks>
        ///     equal to 0 specifies that the scaling list is inferred from the semantics of pic_scaling_list_present_flag[
        ///     i ] and scaling_list( ScalingList4x4[ i ], 16, UseDefaultScalingMatrix4x4Flag[ i ] ).
        /// </remarks>
        public bool[] seq_scaling_list_present_flag;

        /// <summary>
        ///     [E] specifies the value of the variable MaxFrameNum that is used in frame_num related derivations. The value of
        ///     log2_max_frame_num_minus4 shall be in the range of
        ///     0 to 12, inclusive.
        /// </summary>
        public double log2_max_frame_num_minus4;

        /// <summary>
        ///     [E] specifies the method to decode picture order count
        /// </summary>
        public double pic_order_cnt_type;

        /// <summary>
        ///     [E] specifies the value of the variable MaxPicOrderCntLsb that is used in the decoding process for picture order count. The value of
        ///     log2_max_pic_order_cnt_lsb_minus4 shall be in the range of 0 to 12, inclusive
        /// </summary>
        public double log2_max_pic_order_cnt_lsb_minus4;

        /// <summary>
        ///     [E] equal to 1 specifies that the delta_pic_order_cnt[ 0 ] and delta_pic_order_cnt[ 1 ] syntax elements are not
        ///     present in
        ///     the slice headers of the coded video sequence and should be inferred.
        /// </summary>
        /// <remarks>When delta_pic_order_always_zero_flag is equal to 0, delta_pic_order_cnt[ 0 ] specifies the first syntax element.</remarks>
        public byte delta_pic_order_always_zero_flag;

        /// <summary>
        ///     offset_for_non_ref_pic[E] is used to calculate the picture order count of a non-reference picture.
        ///     The value of offset_for_non_ref_pic shall be in the range of –231 to 231 – 1, inclusive.
        /// </summary>
        /// <remarks>When delta_pic_order_always_zero_flag is equal to 0, delta_pic_order_cnt[ 1 ] specifies</remarks>
        public double offset_for_non_ref_pic;

        /// <summary>
        ///     [E] is used to calculate the picture order count of the bottom field of a coded frame. The value of
        ///     offset_for_top_to_bottom_field shall be in the range of –231 to 231 – 1, inclusive.
        /// </summary>
        /// <remarks>the second syntax element.</remarks>
        public double offset_for_top_to_bottom_field;

        /// <summary>
        ///     are used in the decoding process for picture order count.
        ///     num_ref_frames_in_pic_order_cnt_cycle shall be in the range of 0 to 255, inclusive.
        /// </summary>
        /// <remarks>When pic_order_cnt_type is equal to 1,</remarks>
        public double num_ref_frames_in_pic_order_cnt_cycle;

        /// <summary>
        ///     list that are used in the decoding process for picture order count.
        /// </summary>
        public double[] offset_for_ref_frame;

        /// <summary>
        ///     [E] specifies the maximum number of short-term and long-term reference frames, complementary reference field pairs,
        ///     and non-paired reference fields that may be used by the decoding process for inter prediction of any picture in the sequence.
        ///     The value of num_ref_frames shall be in the range of 0 to MaxDpbFrames ( as specified in clause A.3.1.h  or A.3.2.f)
        /// </summary>
        /// <remarks>
        ///     When gaps_in_frame_num_value_allowed_flag is equal to 0, the requirements for bitstream conformance specified in
        ///     Annex A also apply.
        /// </remarks>
        public double num_ref_frames;

        /// <summary>
        ///     equal to 1 specifies that gaps in frame_num value are allowed.
        /// </summary>
        public byte gaps_in_frame_num_value_allowed_flag;

        /// <summary>
        ///     [E] plus 1 specifies the width of each decoded picture in macroblocks.
        /// </summary>
        public double pic_width_in_mbs_minus1;

        /// <summary>
        ///     [E] plus 1 specifies the height in slice group map units of a decoded frame or field.
        /// </summary>
        /// <remarks>
        ///     The value of pic_height_in_map_units_minus1 shall be such that (pic_height_in_map_units_minus1 + 1) is an
        ///     integer multiple of FrameHeightInMbs / ( 2 * ( field_pic_flag ? 1 : 0 ) ).
        ///     The value of pic_height_in_map_units_minus1 shall be in the range of 0 to PicSizeInMapUnits – 1, inclusive.
        /// </remarks>
        public double pic_height_in_map_units_minus1;

        /// <summary>
        ///     equal to 1 indicates that all coded pictures of the coded video sequence are coded as frames.
        /// </summary>
        /// <remarks>equal to 0 indicates that coded pictures of the coded video sequence may or may not be coded as coded fields or coded frames</remarks>
        public byte frame_mbs_only_flag;

        /// <summary>
        ///     [E] equal to 1 indicates the possible use of switching between frame and field macroblocks within frames.
        /// </summary>
        /// <remarks>
        ///     When mb_adaptive_frame_field_flag is equal to 0, no switching between frame and field macroblocks within a picture
        ///     is used.
        ///     When frame_mbs_only_flag is equal to 0, mb_adaptive_frame_field_flag shall be present.
        ///     When frame_mbs_only_flag is equal to 1, mb_adaptive_frame_field_flag shall not be present.
        /// </remarks>
        public byte mb_adaptive_frame_field_flag;

        /// <summary>
        ///     equal to 1 specifies the method for deriving the luma motion vector for B_Skip, B_Direct_16x16 and B_Direct_8x8
        /// </summary>
        public byte direct_8x8_inference_flag;

        /// <summary>
        ///     [E] equal to 1 specifies that the frame cropping rectangle offsets are present in the SPS.
        /// </summary>
        /// <remarks>
        ///     If seq_parameter_set_id identifies the current SPS, frame_cropping_flag shall be equal to 0.
        ///     When frame_cropping_flag is equal to 0, the presence of frame_crop_left_offset, frame_crop_right_offset,
        ///     frame_crop_top_offset, and frame_crop_bottom_offset is inferred to be equal to 0.
        ///     When separate_colour_plane_flag is equal to 1 in the subset sequence parameter set referred to by subset_seq_parameter_set_id,
        ///     frame_cropping_flag and frame_cropping_vui_flag shall both be equal to 0
        /// </remarks>
        public byte frame_cropping_flag;

        /// <summary>
        ///     [E] specify the samples of the pictures in the coded video sequence that are output from the decoding process, in terms
        ///     of a rectangular region
        ///     specified in frame coordinates for output.
        /// </summary>
        public double frame_crop_left_offset;

        /// <summary>
        ///     [E] specify the samples of the pictures in the coded video sequence that are output from the decoding process, in terms
        ///     of a rectangular region
        ///     specified in frame coordinates for output.
        /// </summary>
        public double frame_crop_right_offset;

        /// <summary>
        ///     [E] specify the samples of the pictures in the coded video sequence that are output from the decoding process, in terms
        ///     of a rectangular region
        ///     specified in frame coordinates for output.
        /// </summary>
        public double frame_crop_top_offset;

        /// <summary>
        ///     [E] specify the samples of the pictures in the coded video sequence that are output from the decoding process, in terms
        ///     of a rectangular region
        ///     specified in frame coordinates for output.
        /// </summary>
        public double frame_crop_bottom_offset;

        /// <summary>
        ///     Gets whether the VUI parameters are present.
        /// </summary>
        public byte vui_parameters_present_flag;

        /// <summary>
        ///     Gets the instance of the VUI parameters section structure, defined by the H.264 protocol.
        /// </summary>
        public H264VuiParameters vui_parameters;

        /// <summary>
        ///     Gets or sets the coded sequences scaling matrixes.
        /// </summary>
        private byte[,] scaling_matrix4 = new byte[6, 16];

        /// <summary>
        ///     Gets or sets the coded sequences scaling matrixes.
        /// </summary>
        private byte[,] scaling_matrix8 = new byte[6, 64];

        /// <summary>
        ///     Initializes a new instance of the <see cref="H264SeqParameter" /> class with
        ///     default values for all fields.
        /// </summary>
        public H264SeqParameter()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="H264SeqParameter" /> class.
        /// </summary>
        /// <param name="data">An array of bytes in which data is stored to characterize the SPS section of H.264 frame.</param>
        /// <param name="dataLength">Length of the <paramref name="data" /> array, that contains data.</param>
        /// <param name="byteOffset">The offset, in bytes, indicating the beginning of the SPS section data in the <paramref name="data" /> array.</param>
        /// <param name="log">Log object to write log info.</param>
        public H264SeqParameter(byte[] data, int dataLength, ref int byteOffset, ILog log = null)
        {
            Parse(data, dataLength, ref byteOffset, log);
        }

        /// <summary>
        ///     Производит разбор сетевого слоя видеопотока H264.
        /// </summary>
        /// <param name="data">Массив байтов, в котором хранятся данные видеопотока, для которого установлены атрибуты.</param>
        /// <param name="dataLength">Длина валидных данных</param>
        /// <param name="byteOffset">Смещение в байтах, указывающие начало данных видеопотока в массиве <paramref name="data" />.</param>
        /// <param name="log">Log object to write log info.</param>
        public void Parse(byte[] data, int dataLength, ref int byteOffset, ILog log = null)
        {
            var validOffset = byteOffset + dataLength - 1;

            profile_idc = data[byteOffset++];
            if (byteOffset > validOffset)
                return;

            var bits = new BitArray(new[] { data[byteOffset++] });
            constraint_set0_flag = (byte)(bits[7] ? 1 : 0);
            constraint_set1_flag = (byte)(bits[6] ? 1 : 0);
            constraint_set2_flag = (byte)(bits[5] ? 1 : 0);
            constraint_set3_flag = (byte)(bits[4] ? 1 : 0);
            constraint_set4_flag = (byte)(bits[3] ? 1 : 0);
            constraint_set5_flag = (byte)(bits[2] ? 1 : 0);
            if (byteOffset > validOffset)
                return;

            level_idc = data[byteOffset++];
            if (byteOffset > validOffset)
                return;

            var bitOffset = 0;
            seq_parameter_set_id = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);

            if (profile_idc == 100 || profile_idc == 110 || profile_idc == 122 || profile_idc == 244 || profile_idc == 44 ||
                profile_idc == 83 || profile_idc == 86 || profile_idc == 118 || profile_idc == 128 || profile_idc == 138)
            {
                chroma_format_idc = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                if (chroma_format_idc == 3)
                {
                    separate_colour_plane_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
                }

                bit_depth_luma_minus8 = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                bit_depth_chroma_minus8 = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                qpprime_y_zero_transform_bypass_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
                ParseScalingMatrices(data, byteOffset, ref bitOffset);
            }

            log2_max_frame_num_minus4 = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            pic_order_cnt_type = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            if (pic_order_cnt_type == 0)
            {
                log2_max_pic_order_cnt_lsb_minus4 = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            }
            else if (pic_order_cnt_type == 1)
            {
                delta_pic_order_always_zero_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
                offset_for_non_ref_pic = ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
                offset_for_top_to_bottom_field = ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
                num_ref_frames_in_pic_order_cnt_cycle = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);

                if (!(num_ref_frames_in_pic_order_cnt_cycle >= NUM_REF_FRAMES_IN_PIC_ORDER_CNT_CYCLE_MIN_VALUE &&
                      num_ref_frames_in_pic_order_cnt_cycle <= NUM_REF_FRAMES_IN_PIC_ORDER_CNT_CYCLE_MAX_VALUE))
                {
                    if (log != null)
                        log.WarnFormat(LogMessages.Log_ParameterNotCorrespondToConstraints,
                            "H264SeqParameter.num_ref_frames_in_pic_order_cnt_cycle",
                            num_ref_frames_in_pic_order_cnt_cycle, NUM_REF_FRAMES_IN_PIC_ORDER_CNT_CYCLE_MIN_VALUE,
                            NUM_REF_FRAMES_IN_PIC_ORDER_CNT_CYCLE_MAX_VALUE);
                    return;
                }

                if (num_ref_frames_in_pic_order_cnt_cycle > 0)
                {
                    offset_for_ref_frame = new double[(int)num_ref_frames_in_pic_order_cnt_cycle];

                    for (int i = 0; i < num_ref_frames_in_pic_order_cnt_cycle; i++)
                    {
                        offset_for_ref_frame[i] = ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
                    }
                }
            }

            num_ref_frames = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            gaps_in_frame_num_value_allowed_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            pic_width_in_mbs_minus1 = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            pic_height_in_map_units_minus1 = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            frame_mbs_only_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            if (frame_mbs_only_flag == 0)
            {
                mb_adaptive_frame_field_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            }

            direct_8x8_inference_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            frame_cropping_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            if (frame_cropping_flag == 1)
            {
                frame_crop_left_offset = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                frame_crop_right_offset = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                frame_crop_top_offset = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
                frame_crop_bottom_offset = ByteController.Exp_Golomb_Coded_Value(data, byteOffset, ref bitOffset);
            }

            vui_parameters_present_flag = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1);
            if (vui_parameters_present_flag == 1)
            {
                vui_parameters = new H264VuiParameters(data, System.Math.Min(validOffset + 1, data.Length), ref byteOffset, ref bitOffset, log);
            }

            byteOffset = byteOffset + bitOffset / 8;
        }

        /// <summary>
        /// scaling matrices and scaling lists are not used in decoder implementation
        /// </summary>
        private void ParseScalingMatrices(byte[] data, int byteOffset, ref int bitOffset)
        {
            seq_scaling_matrix_present_flag =
                (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1) == 1;
            if (seq_scaling_matrix_present_flag)
            {
                seq_scaling_list_present_flag = new bool[chroma_format_idc != 3 ? 8 : 12];

                for (int i = 0; i < seq_scaling_list_present_flag.Length; i++)
                {
                    seq_scaling_list_present_flag[i] = (byte)ByteController.ReadBits(data, byteOffset, ref bitOffset, 1) == 1;

                    if (seq_scaling_list_present_flag[i])
                    {
                        ScalingList(data, byteOffset, ref bitOffset, i < 6 ? 16 : 64);
                    }
                }
            }
        }

        /// <summary>
        /// scaling matrices and scaling lists are not used in decoder implementation
        /// </summary>
        private void ScalingList(byte[] data, int byteOffset, ref int bitOffset, int sizeOfScalingList)
        {
            int lastScale = 8;
            int nextScale = 8;
            for (int j = 0; j < sizeOfScalingList; j++)
            {
                if (nextScale == 0)
                {
                    break;
                }

                int deltaScale = (int)ByteController.Exp_Golomb_Coded_Sign_Value(data, byteOffset, ref bitOffset);
                nextScale = (lastScale + deltaScale + 256) % 256;
                lastScale = nextScale == 0 ? lastScale : nextScale;
            }
        }
    }
}
