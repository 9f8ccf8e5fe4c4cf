/*
 * Holds MPEG-4 video stream parameters decoded from a Video Object Layer (VOL) header and a Video
 * Object Plane (VOP) header, and derives the stream's resolution and frame rate from them.
 * MPEG4VideoObjectLayer.Parse walks the VOL fields in header order through ByteController.ReadBits
 * calls that share one bit position, and works out how many bits a VOP time increment takes.
 * MPEG4VideoObjectPlane.Parse needs that bit count, so it must get an MPEG4StreamParameter whose
 * videoObjectLayer has already been parsed; otherwise it stops after the modulo time base.
 * Resolution and Fps on MPEG4StreamParameter read the layer's width, height, time increment
 * resolution and fixed increment.
 */
using System;

namespace Peldatro.AudioVideoFormats.MPEG4
{
    /// <summary>
    /// Основная структура, описывающая потоковые параметры MPEG4 потока
    /// </summary>
    public class MPEG4StreamParameter
    {
        /// <summary>
        /// Содержит параметры, присутствующие в VOL заголовках (<makerStart>0x00, 0x00, 0x01, 0x20</makerStart> - <makerEnd>0x00, 0x00, 0x01, 0x2F</makerEnd>)
        /// </summary>
        public MPEG4VideoObjectLayer videoObjectLayer;
        /// <summary>
        /// Содержит изменяющиеся от кадра к кадру параметры, присутствующие в VOP заголовках (<makerStart>0x00, 0x00, 0x01, 0xB6</makerStart>)
        /// </summary>
        public MPEG4VideoObjectPlane videoObjectPlane;
        /// <summary>
        /// Cache behind Resolution: filled on the first read that finds a layer and then returned
        /// as is, so a later change to videoObjectLayer or to its size does not alter it.
        /// </summary>
        private VideoResolution resolution;
        /// <summary>
        /// Вычисляемое поле - разрешение потока
        /// </summary>
        public VideoResolution Resolution
        {
            get
            {
                // Stays null while no layer is set; width and height are 0 when the layer shape
                // was not rectangular, since Parse reads them only for that shape.
                if (resolution == null && videoObjectLayer != null)
                {
                    resolution = new VideoResolution(videoObjectLayer.video_object_layer_width, videoObjectLayer.video_object_layer_height);
                }
                return resolution;
            }
        }
        /// <summary>
        /// Вычисляемое поле - частота кадров потока
        /// </summary>
        public float Fps
        {
            get
            {
                // The ushort casts read the 16-bit fields as unsigned, so a resolution of 60000,
                // stored in the short as -5536, counts as 60000. Example: resolution 30000 and
                // fixed increment 1001 give about 29.97. Returns 0 without a layer or while the
                // fixed increment is 0, as it is on a fresh layer whose fixed_vop_rate was 0.
                return videoObjectLayer == null || videoObjectLayer.fixed_vop_time_increment == 0 ? 0 : (float)(ushort)videoObjectLayer.vop_time_increment_resolution / (float)(ushort)videoObjectLayer.fixed_vop_time_increment;
            }
        }
    }

    /// <summary>
    /// Содержит параметры, присутствующие в VOL заголовках (<makerStart>0x00, 0x00, 0x01, 0x20</makerStart> - <makerEnd>0x00, 0x00, 0x01, 0x2F</makerEnd>)
    /// </summary>
    public class MPEG4VideoObjectLayer
    {
        public short short_video_header;
        public short random_accessible_vol;
        public short video_object_type_indication;
        public short is_object_layer_identifier;
        public short video_object_layer_verid;
        public short video_object_layer_priority;
        public short aspect_ratio_info;
        public short par_width;
        public short par_height;
        public short vol_control_parameters;
        public short chroma_format;
        public short low_delay;
        public short vbv_parameters;
        public short first_half_bit_rate;
        public short latter_half_bit_rate;
        public short first_half_vbv_buffer_size;
        public short latter_half_vbv_buffer_size;
        public short first_half_vbv_occupancy;
        public short latter_half_vbv_occupancy;
        public MPEG4VideoObjectLayerShapeType video_object_layer_shape;
        public short video_object_layer_shape_extension;
        /// <summary>
        /// Holds a 16-bit unsigned header value in a signed short, so values above 32767 appear
        /// negative here; Fps and the bit-count step in Parse still treat them as the unsigned
        /// value.
        /// </summary>
        public short vop_time_increment_resolution;
        /// <summary>
        /// это поле содержит значение 1 в случае, когда все видео-объектные плоскости (VOP) интервал времени между отображениями (VOP1 и VOP2) будет одним и тем же. Если поле имеет значение 0 для того, чтобы указать, какой это интервал времени.
        /// </summary>
        public short fixed_vop_rate;
        /// <summary>
        /// т.к.  vop_time_increment_resolution содержит значение 60 000, а fixed_vop_time_increment содержит значение 2000, тогда получается: 60 000 / 2000 = 30, частота кадров = 30 FPS
        /// </summary>
        public short fixed_vop_time_increment;
        public short video_object_layer_width;
        public short video_object_layer_height;
        public short interlaced;
        public short obmc_disable;
        public MPEG4SpriteEnableCodewords sprite_enable;
        public short sprite_width;
        public short sprite_height;
        public short sprite_left_coordinate;
        public short sprite_top_coordinate;
        public short no_of_sprite_warping_points;
        public short sprite_warping_accuracy;
        public short sprite_brightness_change;
        public short low_latency_sprite_enable;
        public short sadct_disable;
        public short not_8_bit;
        public short quant_precision;
        public short bits_per_pixel;
        public short no_gray_quant_update;
        public short composition_method;
        public short linear_composition;
        public short quant_type;
        public short load_intra_quant_mat;
        /// <summary>
        /// Parse replaces these arrays only when the matching load flag is set; otherwise they keep
        /// their previous contents, 64 zero bytes on a new object.
        /// </summary>
        public byte[] intra_quant_mat = new byte[64];
        public short load_nonintra_quant_mat;
        public byte[] nonintra_quant_mat = new byte[64];
        public short load_intra_quant_mat_grayscale;
        /// <summary>
        /// Set by Parse to the width of vop_time_increment and fixed_vop_time_increment, at least
        /// 1; it is 0 until Parse has run, which MPEG4VideoObjectPlane.Parse treats as no usable
        /// layer.
        /// </summary>
        public short vop_time_increment_resolution_bit_count;

        /// <summary>
        /// byteOffset must point at the first bit of random_accessible_vol; bitOffset counts bits
        /// from there and is passed by ref so each read and each single-bit skip continue where the
        /// last ended. Optional groups are read only when their flag, shape or verid marks them
        /// present, so moving or dropping any step shifts every later field. Fields in groups that
        /// are not read keep whatever value they had before.
        /// </summary>
        public void Parse(byte[] buffer, int byteOffset, MPEG4StreamParameter streamParameter)
        {
            int bitOffset = 0;
            random_accessible_vol = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            video_object_type_indication = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
            is_object_layer_identifier = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            if (is_object_layer_identifier > 0)
            {
                video_object_layer_verid = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
                video_object_layer_priority = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3);
            }
            else
            {
                // Without a layer identifier verid is taken as 1, which later selects the 1-bit
                // sprite_enable and skips the shape extension and sadct_disable.
                video_object_layer_verid = 1;
            }
            aspect_ratio_info = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            // Aspect ratio code 15 means an extended ratio given as an 8-bit width and an 8-bit
            // height.
            if (aspect_ratio_info == 15)
            {
                par_width = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
                par_height = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
            }
            vol_control_parameters = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            if (vol_control_parameters > 0)
            {
                chroma_format = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2);
                low_delay = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                vbv_parameters = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                if (vbv_parameters > 0)
                {
                    // Each increment of bitOffset in this block steps over a marker bit after a
                    // 15-bit half; the buffer size ends in a 3-bit part that is followed directly
                    // by the 11-bit occupancy half, with no marker between.
                    first_half_bit_rate = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 15);
                    bitOffset++;
                    latter_half_bit_rate = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 15);
                    bitOffset++;
                    first_half_vbv_buffer_size = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 15);
                    bitOffset++;
                    latter_half_vbv_buffer_size = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 3);
                    first_half_vbv_occupancy = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 11);
                    bitOffset++;
                    latter_half_vbv_occupancy = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 15);
                    bitOffset++;
                }
            }
            // Enum.Parse gets the 2-bit value as a numeric string, so the result is the enum value
            // with that number, 0 to 3.
            video_object_layer_shape = (MPEG4VideoObjectLayerShapeType)Enum.Parse(typeof(MPEG4VideoObjectLayerShapeType), ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2).ToString());
            // A verid of 1 is assumed when is_object_layer_identifier was not set, so this branch
            // then does not run.
            if (video_object_layer_shape == MPEG4VideoObjectLayerShapeType.Grayscale && video_object_layer_verid != 1)
            {
                video_object_layer_shape_extension = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
            }
            // Skips the marker bit before vop_time_increment_resolution; the skip after the read
            // handles the one that follows it.
            bitOffset++;
            vop_time_increment_resolution = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 16);
            bitOffset++;
            fixed_vop_rate = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
            // Number of bits in vop_time_increment and fixed_vop_time_increment is the bit length of
            // vop_time_increment_resolution - 1, at least 1. Low byte goes first, so BitArray index 0 is the
            // least significant bit and the scan from the top stops at the highest set bit.
            // For 30000 (29999) that is index 14, so 15 bits are read; for 25 (24 is binary 11000) it is
            // index 4, so 5 bits. A resolution of 1 leaves highestBit at -1 and one bit is used.
            var buf = new byte[] { (byte)(vop_time_increment_resolution - 1), (byte)((vop_time_increment_resolution - 1) >> 8) };
            var bits = new System.Collections.BitArray(buf);
            int highestBit;
            for (highestBit = bits.Length - 1; highestBit > -1; highestBit--)
            {
                if (bits[highestBit])
                {
                    break;
                }
            }
            vop_time_increment_resolution_bit_count = (short)Math.Max(highestBit + 1, 1);
            if (fixed_vop_rate > 0)
            {
                // The bit width comes from vop_time_increment_resolution_bit_count, so this read is
                // correct only if vop_time_increment_resolution was read first and kept its value.
                fixed_vop_time_increment = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, vop_time_increment_resolution_bit_count);
            }

            // Everything after this point is read only for shapes other than BinaryOnly; for
            // BinaryOnly Parse ends here.
            if (video_object_layer_shape != MPEG4VideoObjectLayerShapeType.BinaryOnly)
            {
                if ((short)video_object_layer_shape == (short)MPEG4VideoObjectLayerShapeType.Rectangular)
                {
                    // Width and height are 13 bits each, with marker bits before, between and
                    // after them.
                    bitOffset++;
                    video_object_layer_width = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 13);
                    bitOffset++;
                    video_object_layer_height = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 13);
                    bitOffset++;
                }
                interlaced = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                obmc_disable = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                // sprite_enable is 1 bit wide for verid 1 and 2 bits otherwise, mapped to the enum
                // by its number.
                sprite_enable = (MPEG4SpriteEnableCodewords)Enum.Parse(typeof(MPEG4SpriteEnableCodewords), ByteController.ReadBits(buffer, byteOffset, ref bitOffset, video_object_layer_verid == 1 ? 1 : 2).ToString());
                if (sprite_enable == MPEG4SpriteEnableCodewords.Static || sprite_enable == MPEG4SpriteEnableCodewords.GMC)
                {
                    // Static sprites carry size and position as four 13-bit values, each followed
                    // by a marker bit; GMC skips these and low_latency_sprite_enable, but both
                    // read the warping point count, accuracy and brightness flag.
                    if (sprite_enable != MPEG4SpriteEnableCodewords.GMC)
                    {
                        sprite_width = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 13);
                        bitOffset++;
                        sprite_height = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 13);
                        bitOffset++;
                        sprite_left_coordinate = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 13);
                        bitOffset++;
                        sprite_top_coordinate = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 13);
                        bitOffset++;
                    }
                    no_of_sprite_warping_points = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 6);
                    sprite_warping_accuracy = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2);
                    sprite_brightness_change = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                    if (sprite_enable != MPEG4SpriteEnableCodewords.GMC)
                    {
                        low_latency_sprite_enable = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                    }
                }
                // sadct_disable is present only when verid is not 1 and the shape is not
                // rectangular.
                if (video_object_layer_verid != 1 && (short)video_object_layer_shape != (short)MPEG4VideoObjectLayerShapeType.Rectangular)
                {
                    sadct_disable = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                }
                not_8_bit = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                // The 4-bit quantizer precision and bits per pixel follow only when not_8_bit is
                // set.
                if (not_8_bit > 0)
                {
                    quant_precision = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
                    bits_per_pixel = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 4);
                }
                if (video_object_layer_shape == MPEG4VideoObjectLayerShapeType.Grayscale)
                {
                    no_gray_quant_update = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                    composition_method = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                    linear_composition = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                }
                quant_type = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                if (quant_type > 0)
                {
                    load_intra_quant_mat = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
                    if (load_intra_quant_mat > 0)
                    {
                        intra_quant_mat = new byte[64];
                        int count = 0;
                        short CurrentByte;
                        // Reads up to 64 bytes and stops early at the first zero byte. The count
                        // is kept in a local counter.
                        while (count < intra_quant_mat.Length)
                        {
                            CurrentByte = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
                            if (CurrentByte == 0)
                            {
                                break;
                            }
                            intra_quant_mat[count] = (byte)CurrentByte;
                            count++;
                        }
                        // Example: bytes 8, 16, 19 then 0 leave count at 3, consume all four bytes
                        // including the zero, and shrink the array to 3 entries. If the first byte
                        // is 0, count stays 0 and the 64-byte array of zeros is kept; if no zero
                        // comes, all 64 bytes are kept.
                        if (count > 0)
                        {
                            Array.Resize(ref intra_quant_mat, count);
                        }
                    }
                }
                // The non-intra flag is read only when quant_type is set; otherwise it is forced
                // to 0 and no matrix is read.
                load_nonintra_quant_mat = quant_type > 0 ? (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) : (short)0;
                if (load_nonintra_quant_mat > 0)
                {
                    nonintra_quant_mat = new byte[64];
                    int i;
                    short CurrentByte;
                    // Same zero-terminated read as for the intra matrix, up to 64 bytes.
                    for (i = 0; i < nonintra_quant_mat.Length; i++)
                    {
                        CurrentByte = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 8);
                        if (CurrentByte == 0)
                        {
                            break;
                        }
                        nonintra_quant_mat[i] = (byte)CurrentByte;
                    }
                    // i ends at the number of nonzero bytes stored, or at 64 when no zero byte
                    // came; at 0 the zeroed 64-byte array is kept, as for the intra matrix.
                    if (i > 0)
                    {
                        Array.Resize(ref nonintra_quant_mat, i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds per-frame VOP header fields; Parse fills vop_coding_type, vop_time_increment and
    /// vop_coded.
    /// </summary>
    public class MPEG4VideoObjectPlane
    {
        public short vop_coding_type;
        public short vop_time_increment;
        public short vop_coded;
        public short vop_id;
        public short vop_id_for_prediction_indication;
        public short vop_id_for_prediction;
        public short vop_rounding_type;
        public short vop_reduced_resolution;
        public short vop_width;
        public short vop_height;
        public short vop_horizontal_mc_spatial_ref;
        public short vop_vertical_mc_spatial_ref;
        public short background_composition;
        public short change_conv_ratio_disable;
        public short vop_constant_alpha;
        public short vop_constant_alpha_value;
        public short intra_dc_vlc_thr;
        public short top_field_first;
        public short alternate_vertical_scan_flag;
        public short vop_quant;

        /// <summary>
        /// byteOffset must point at the first bit of vop_coding_type. streamParameter is
        /// dereferenced, so it must not be null, and its videoObjectLayer must already have been
        /// parsed to give the width of vop_time_increment.
        /// </summary>
        public void Parse(byte[] buffer, int byteOffset, MPEG4StreamParameter streamParameter)
        {
            int bitOffset = 0;
            vop_coding_type = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 2);
            // Consumes the modulo time base, a run of 1 bits ended by a 0 bit; the last ReadBits
            // call in the loop consumes that 0 too. Example: bits 1, 1, 0 leave i at 3.
            int i = 1;
            while (ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1) > 0)
                i++;
            // Without a layer, or with one whose bit count is still 0 because it was never parsed,
            // the method returns here and vop_time_increment and vop_coded keep their old values.
            if (streamParameter.videoObjectLayer == null || streamParameter.videoObjectLayer.vop_time_increment_resolution_bit_count < 1)
                return;

            bitOffset++;
            // Example: with a resolution of 30000 the count is 15, so the increment takes 15 bits
            // between the two skipped marker bits.
            vop_time_increment = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, streamParameter.videoObjectLayer.vop_time_increment_resolution_bit_count);

            bitOffset++;
            vop_coded = (short)ByteController.ReadBits(buffer, byteOffset, ref bitOffset, 1);
        }
    }
}
