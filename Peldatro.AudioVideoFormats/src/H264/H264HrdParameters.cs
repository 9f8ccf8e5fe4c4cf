using System;
using log4net;

namespace Peldatro.AudioVideoFormats.H264
{
    /// <summary>
    ///     Hypothetical Reference Decoder module
    ///     Declares the section of HRD parameters that is structured in the H.264 protocol.
    /// </summary>
    /// <remarks>
    ///     The HRD is a hypothetical decoder model that specifies constraints on the variability of conforming NAL unit
    ///     streams or conforming byte streams that an encoding process may produce.
    ///     Two types of bitstream or HRD conformance are specified: Type I and Type II.
    ///     NOTE: An encoding process is not required to use any of these coded properties, but must produce
    ///     bitstreams that are constrained as specified by these coded properties
    ///     [Annex C of Rec. ITU-T H.264 (10/2016)]
    /// </remarks>
    public class H264HrdParameters
    {
        private const int CPB_CNT_MINUS1_MIN_VALUE = 0;
        private const int CPB_CNT_MINUS1_MAX_VALUE = 31;

        /// <summary>
        ///     Initializes a new instance of the <see cref="H264HrdParameters" /> class with
        ///     default values for all fields.
        /// </summary>
        public H264HrdParameters()
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="H264HrdParameters" /> class.
        /// </summary>
        /// <param name="buffer">An array of bytes in which data is stored to characterize the HDR module.</param>
        /// <param name="dataLength">Length of the <paramref name="buffer" /> array, that contains data.</param>
        /// <param name="byteOffset">The offset, in bytes, indicating the beginning of the HDR Module data in the <paramref name="buffer" /> array.</param>
        /// <param name="bitOffset">The offset, in bits, relative to the definition of HDR module data.</param>
        /// <param name="log">Log object to write log info.</param>
        public H264HrdParameters(byte[] buffer, int dataLength, ref int byteOffset, ref int bitOffset, ILog log = null) : this()
        {
            Parse(buffer, dataLength, ref byteOffset, ref bitOffset, log);
        }

        /// <summary>
        ///     Производит разбор модуля HDR данных (5 параметров).
        /// </summary>
        /// <param name="buffer">Массив байтов, в котором хранятся данные, характеризующие модуль HDR.</param>
        /// <param name="dataLength">Длина валидных данных</param>
        /// <param name="byteOffset">Смещение в байтах, указывающие начало данных модуля HDR в массиве <paramref name="buffer" />.</param>
        /// <param name="bitOffset">Смещение в битах, относительно определения данных модуля HDR.</param>
        /// <param name="log">Log object to write log info.</param>
        public void Parse(byte[] buffer, int dataLength, ref int byteOffset, ref int bitOffset, ILog log = null)
        {
            cpb_cnt_minus1 = (int)ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
            if (cpb_cnt_minus1 < CPB_CNT_MINUS1_MIN_VALUE || CPB_CNT_MINUS1_MAX_VALUE < cpb_cnt_minus1)
            {
                if (log != null)
                    log.WarnFormat(LogMessages.Log_ParameterNotCorrespondToConstraints, "H264HrdParameters.cpb_cnt_minus1",
                        cpb_cnt_minus1, CPB_CNT_MINUS1_MIN_VALUE, CPB_CNT_MINUS1_MAX_VALUE);
                return;
            }
                

            bit_rate_scale = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            
            cpb_size_scale = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);

            bit_rate_value_minus1 = new double[cpb_cnt_minus1 + 1];
            cpb_size_value_minus1 = new double[cpb_cnt_minus1 + 1];
            cbr_flag = new double[cpb_cnt_minus1 + 1];
            for (int i = 0; i <= cpb_cnt_minus1; i++)
            {
                bit_rate_value_minus1[i] = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                cpb_size_value_minus1[i] = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                cbr_flag[i] = ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                if (byteOffset + bitOffset / 8 > dataLength - 1)
                {
                    return;
                }
            }

            initial_cpb_removal_delay_length_minus1 = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 5);

            if (byteOffset + bitOffset / 8 > dataLength - 1)
            {
                return;
            }

            cpb_removal_delay_length_minus1 = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 5);

            if (byteOffset + bitOffset / 8 > dataLength - 1)
            {
                return;
            }

            dpb_output_delay_length_minus1 = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 5);

            if (byteOffset + bitOffset / 8 > dataLength - 1)
            {
                return;
            }

            time_offset_length = (byte)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 5);
        }

        /// <summary>
        ///     cpb_cnt_minus1 plus 1 specifies the number of alternative CPB specifications in the bitstream. The value shall be in
        ///     the range of 0 to 31, inclusive.
        /// </summary>
        /// <remarks>
        ///     When low_delay_hrd_flag is equal to 1, cpb_cnt_minus1 shall be equal to 0.
        /// </remarks>
        public int cpb_cnt_minus1;

        /// <summary>
        ///     bit_rate_scale (together with bit_rate_value_minus1[ SchedSelIdx ]) specifies the maximum input bit rate of the
        ///     SchedSelIdx-th CPB.
        /// </summary>
        public byte bit_rate_scale;

        /// <summary>
        ///     cpb_size_scale [E] (together with cpb_size_value_minus1[ SchedSelIdx ] ) specifies the CPB size of the SchedSelIdx-th CPB.
        /// </summary>
        public byte cpb_size_scale;

        /// <summary>
        ///     bit_rate_value_minus1[ SchedSelIdx ] (together with bit_rate_scale) specifies the maximum input bit rate for the
        ///     SchedSelIdx-th CPB,
        ///     where SchedSelIdx is specified by the following codeblock:
        ///     if( SchedSelIdx &lt; 32 )
        /// </summary>
        public double[] bit_rate_value_minus1;

        /// <summary>
        ///     cpb_size_value_minus1[ SchedSelIdx ] is used together with cpb_size_scale to specify the SchedSelIdx-th CPB size,
        ///     where SchedSelIdx is specified by the following codeblock:
        ///     if( SchedSelIdx &lt; 32 )
        /// </summary>
        public double[] cpb_size_value_minus1;

        /// <summary>
        ///     cbr_flag[ SchedSelIdx ] specifies the CPB operation mode for the SchedSelIdx-th CPB,
        ///     where SchedSelIdx is specified by the following codeblock:
        ///     if( SchedSelIdx &lt; 32 )
        /// </summary>
        /// <remarks>
        ///     If cbr_flag[ SchedSelIdx ] is equal to 1, the HSS operates in a constant bit rate (CBR) mode.
        ///     otherwise, the HSS operates in an intermittent bit rate (VBR) mode.
        /// </remarks>
        public double[] cbr_flag;

        /// <summary>
        ///     initial_cpb_removal_delay_length_minus1 [E] specifies the length in bits of the
        ///     initial_cpb_removal_delay [SchedSelIdx] and the initial_cpb_removal_delay_offset [SchedSelIdx] syntax elements of the
        ///     buffering period SEI message.
        /// </summary>
        public byte initial_cpb_removal_delay_length_minus1;

        /// <summary>
        ///     cpb_removal_delay_length_minus1 [E] specifies the length in bits of the cpb_removal_delay syntax element. The length
        ///     of the cpb_removal_delay syntax element in the picture timing SEI message is specified by
        ///     cpb_removal_delay_length_minus1 that is present in the HRD parameters.
        /// </summary>
        public byte cpb_removal_delay_length_minus1;

        /// <summary>
        ///     dpb_output_delay_length_minus1 [E] specifies the length in bits of the dpb_output_delay syntax element. The length
        ///     of the dpb_output_delay syntax element in the picture timing SEI message is specified by
        ///     dpb_output_delay_length_minus1 that is present in the HRD parameters.
        /// </summary>
        public byte dpb_output_delay_length_minus1;

        /// <summary>
        ///     time_offset_length [E] greater than 0 specifies the length in bits of the time_offset syntax element. time_offset_length equal to 0 specifies that
        ///     the time_offset syntax element is not present. HRD specifications may use the variable TimeOffset associated with
        ///     the picture. For all types of pictures other than IDR pictures, the following applies:
        ///         - If time_offset_length is greater than 0, TimeOffset for the current picture is set equal to the value of the time_offset syntax element of the picture timing SEI message.
        ///         - Otherwise (time_offset_length is equal to 0), TimeOffset for the current picture is set equal to 0.
        ///     For IDR pictures, TimeOffset is set equal to 0.
        /// </summary>
        public byte time_offset_length;

        /*
				note - For example, for bitstreams conforming to one of the profiles specified in Annex A, assuming a high-speed interface operating at a constant bit rate, the value of BitRate[ 0 ] is often the maximum bit rate for the profile specified in Table A-1, the value of CpbSize[ 0 ] is often the CPB size for the profile specified in Table A-1, and cbr_flag[ 0 ] is often equal to 1. 
				When bit_rate_scale is not present, and for the first SchedSelIdx value for which bit_rate_value_minus1[ SchedSelIdx ] is not present, the value of BitRate[ SchedSelIdx ] is inferred to be equal to MaxBR for the profile and level specified in Annex A.
				When cpb_size_scale is not present, and for the first SchedSelIdx value for which cpb_size_value_minus1[ SchedSelIdx ] is not present, the value of CpbSize[ SchedSelIdx ] is inferred to be equal to MaxCPB for the profile and level specified in Annex A.

				The bitrate BitRate[ SchedSelIdx ] is given in units of bits per second.
				bit_rate_value_minus1[ SchedSelIdx ] (together with bit_rate_scale ) specifies the maximum input bit rate for the SchedSelIdx-th CPB. The value of bit_rate_value_minus1[ SchedSelIdx ] shall be in the range of 0 to 2^32-2, inclusive. For SchedSelIdx greater than 0, bit_rate_value_minus1[ SchedSelIdx ] shall be greater than bit_rate_value_minus1[ SchedSelIdx- 1 ].The variable BitRate[ SchedSelIdx ] is derived as follows:
				BitRate[ SchedSelIdx ] = ( bit_rate_value_minus1[ SchedSelIdx ] + 1 ) * 2^( 6 + bit_rate_scale )				
				When the HRD parameters are in operation, the value of BitRate[ SchedSelIdx ] is restricted as specified in Annex A. When the HRD parameters that apply to a stream are specified by an NRI assist information message (see Annex D), the value of BitRate[ SchedSelIdx ] is restricted as specified in the NRI assist information semantics.

				The CPB size CpbSize[ SchedSelIdx ] is given in units of bits.
				cpb_size_value_minus1[ SchedSelIdx ] is used together with cpb_size_scale to specify the SchedSelIdx-th CPB size. cpb_size_value_minus1[ SchedSelIdx ] shall be in the range of 0 to 2^32-2, inclusive. For SchedSelIdx greater than 0, cpb_size_value_minus1[ SchedSelIdx ] shall be less than or equal to cpb_size_value_minus1[ SchedSelIdx- 1 ]. 
				The variable CpbSize[ SchedSelIdx ] is derived as follows:
				CpbSize[ SchedSelIdx ] = ( cpb_size_value_minus1[ SchedSelIdx ] + 1 ) * 2^( 4 + cpb_size_scale )					
				When the HRD parameters are in operation, the value of CpbSize[ SchedSelIdx ] is restricted as specified in Annex A. When the HRD parameters that apply to a stream are specified by an NRI assist information message (see Annex D), the value of CpbSize[ SchedSelIdx ] is restricted as specified in the NRI assist information semantics.				
				cbr_flag[ SchedSelIdx ] equal to 0 specifies that to decode this bitstream by the HRD using the SchedSelIdx-th CPB specification, the hypothetical stream scheduler (HSS) operates in an intermittent bit rate mode.cbr_flag[ SchedSelIdx ] equal to 1 specifies that the HSS operates in a constant bit rate (CBR) mode. NOTE 3 - Depending on the values of BitRate[ SchedSelIdx ], CpbSize[ SchedSelIdx ], cbr_flag[ SchedSelIdx], and 
				whether the HRD parameters are indicated by vui_parameters( ) or by nal_hrd_parameters( ) (respectively for the NAL HRD parameters), the bitstream may or may not conform to a specified profile and level. For example, if cbr_flag[ SchedSelIdx ] is equal to 1 for a particular value of SchedSelIdx and the vui_parameters( ) syntax structure specifies that nal_hrd_parameters( ) apply, then this bitstream may not be decodable by a decoder that conforms to Annex A because the delivery schedule may be correct for a bit rate that is larger than the one specified in the profile and level.				
				initial_cpb_removal_delay_length_minus1 [E] This value plus 1 specifies the length in bits of the initial_cpb_removal_delay [ SchedSelIdx ] and the initial_cpb_removal_delay_offset [ SchedSelIdx ] syntax elements of the buffering period SEI message. 				
				cpb_removal_delay_length_minus1 [E] plus 1 specifies the length in bits of the cpb_removal_delay syntax element. The length of the cpb_removal_delay syntax element in the picture timing SEI message is specified by cpb_removal_delay_length_minus1 that is present in the hrd_parameters( ) syntax structure.
				dpb_output_delay_length_minus1 [E] plus 1 specifies the length in bits of the dpb_output_delay syntax element. The length of the dpb_output_delay syntax element in the picture timing SEI message is specified by dpb_output_delay_length_minus1 that is present in the hrd_parameters( ) syntax structure.
				time_offset_length [5] greater than 0 specifies the length in bits of the time_offset syntax element. time_offset_length equal to 0 specifies that the time_offset syntax element is not present. HRD specifications may use the variable TimeOffset associated with the picture. For all types of pictures other than IDR pictures, the following applies:
					If time_offset_length is greater than 0, TimeOffset for the current picture is set equal to the value of the time_offset syntax element of the picture timing SEI message.
					Otherwise (time_offset_length is equal to 0), TimeOffset for the current picture is set equal to 0. 
				For IDR pictures, TimeOffset is set equal to 0.
		*/
    }
}
