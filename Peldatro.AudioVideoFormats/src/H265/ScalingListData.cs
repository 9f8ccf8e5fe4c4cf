/*
 * Reads H.265 scaling list syntax from a byte buffer, moving a bit position passed by reference so
 * the caller can keep reading after it. The constructor runs Parse straight away, and Parse
 * allocates every array anew, so a second call replaces earlier results. For each size and matrix,
 * a one-bit flag chooses between two forms. One form is a single unsigned Exp-Golomb delta. The
 * other is a run of signed Exp-Golomb deltas, summed modulo 256 into coefficient values.
 */
using System;

namespace Peldatro.AudioVideoFormats.H265
{
    public class ScalingListData
    {
        public bool[,] scaling_list_pred_mode_flag;
        public double[,] scaling_list_pred_matrix_id_delta;
        public Int32[,] scaling_list_dc_coef_minus8;
        int scaling_list_delta_coef;
        /// <summary>
        /// Indexed by size, matrix and coefficient position; entries for lists read as a delta
        /// rather than coded stay zero.
        /// </summary>
        public Int32[,,] ScalingList;

        public ScalingListData(Byte[] buffer, Int32 byteOffset, ref Int32 bitOffset, Int32 dataLength)
        {
            Parse(buffer, byteOffset, ref bitOffset, dataLength);
        }

        public void Parse(Byte[] buffer, Int32 byteOffset, ref Int32 bitOffset, Int32 dataLength)
        {
            /*
             * scaling_list_data( ) {
                    for( sizeId = 0; sizeId < 4; sizeId++ )
                    for( matrixId = 0; matrixId < 6; matrixId += ( sizeId = = 3 ) ? 3 : 1 ) {
                        scaling_list_pred_mode_flag[ sizeId ][ matrixId ] u(1)
                        if( !scaling_list_pred_mode_flag[ sizeId ][ matrixId ] )
                            scaling_list_pred_matrix_id_delta[ sizeId ][ matrixId ] ue(v)
                        else {
                            nextCoef = 8
                            coefNum = Min( 64, ( 1 << (4 + ( sizeId << 1 ) ) ) )
                            if( sizeId > 1 ) {
                                scaling_list_dc_coef_minus8[ sizeId ][ matrixId ] se(v)
                                nextCoef = scaling_list_dc_coef_minus8[ sizeId ][ matrixId ] + 8
                            }
                            for( i = 0; i < coefNum; i++ ) {
                                scaling_list_delta_coef se(v)
                                nextCoef = ( nextCoef + scaling_list_delta_coef + 256 ) % 256
                                ScalingList[ sizeId ][ matrixId ][ i ] = nextCoef
                            }
                        }
                     }
                }
            */  

            scaling_list_pred_mode_flag = new bool[4, 6];
            scaling_list_pred_matrix_id_delta = new double[4, 6];
            scaling_list_dc_coef_minus8 = new int[4, 6];
            ScalingList = new int[4, 6, 64];

            for (int sizeId = 0; sizeId < 4; sizeId++)
            {
                // Size 3 visits only matrix indices 0 and 1, while sizes 0 to 2 visit all six.
                for (int matrixId = 0; matrixId < (sizeId == 3 ? 2 : 6); matrixId++)
                {
                    // A set bit means explicit coefficients follow; a clear bit means only one
                    // delta value is read.
                    scaling_list_pred_mode_flag[sizeId, matrixId] = ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1)==1;
                    if (!scaling_list_pred_mode_flag[sizeId, matrixId])
                        scaling_list_pred_matrix_id_delta[sizeId, matrixId] = ByteController.Exp_Golomb_Coded_Value(buffer, byteOffset, ref bitOffset);
                    else
                    {
                        // Without a DC value, accumulation starts from 8.
                        int nextCoef = 8;
                        // Size 0 gives 1 << 4 = 16 coefficients, size 1 gives 1 << 6 = 64, and
                        // larger sizes are capped at 64.
                        int coefNum = Math.Min(64, (1 << (4 + (sizeId << 1))));
                        if (sizeId > 1)
                        {
                            // The DC value is stored at row sizeId minus 2, so sizes 2 and 3 fill
                            // rows 0 and 1; plus 8, it seeds the running coefficient.
                            scaling_list_dc_coef_minus8[sizeId - 2, matrixId] = (int)ByteController.Exp_Golomb_Coded_Sign_Value(buffer, byteOffset, ref bitOffset);
                            nextCoef = scaling_list_dc_coef_minus8[sizeId - 2, matrixId] + 8;
                        }
                        for (int i = 0; i < coefNum; i++)
                        {
                            scaling_list_delta_coef = (int)ByteController.Exp_Golomb_Coded_Sign_Value(buffer, byteOffset, ref bitOffset);
                            // Adding 256 before the modulo keeps small negative steps in range,
                            // e.g. 8 with delta -10 gives (8 - 10 + 256) % 256 = 254.
                            nextCoef = (nextCoef + scaling_list_delta_coef + 256) % 256;
                            if (i < ScalingList.GetLength(2))
                            {
                                this.ScalingList[sizeId, matrixId, i] = (byte)nextCoef;
                            }
                        }
                    }
                }
            }
        }
    }
}
