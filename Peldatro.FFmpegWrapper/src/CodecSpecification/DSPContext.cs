/*
 * Mirrors a native context as a value type made only of address-sized fields and fixed-length
 * inline arrays, for passing through interop marshaling. There are no methods. Every member is a
 * public field whose position decides its native offset, so the declaration order is the layout
 * contract. A caller fills or receives the struct as a whole. The inline array counts come from
 * the MarshalAs attributes, not from the managed array objects.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.FFmpegWrapper.CodecSpecification
{
	/// <summary>
	/// Without a StructLayout attribute a C# struct defaults to sequential layout, so inserting,
	/// removing or reordering any field shifts the offsets of every field after it.
	/// </summary>
	public struct DSPContext
	{
		/// <summary>
		/// Each plain IntPtr field is one pointer-sized slot holding an address: four bytes in a
		/// 32-bit process and eight in a 64-bit one, so the struct's native size depends on the
		/// process bitness.
		/// </summary>
		public IntPtr get_pixels;
		public IntPtr diff_pixels;
		public IntPtr put_pixels_clamped;
		public IntPtr put_signed_pixels_clamped;
		public IntPtr put_pixels_nonclamped;
		public IntPtr add_pixels_clamped;
		public IntPtr add_pixels8;
		public IntPtr add_pixels4;
		public IntPtr sum_abs_dctelem;
		public IntPtr gmc1;
		public IntPtr gmc;
		public IntPtr clear_block;
		public IntPtr clear_blocks;
		public IntPtr pix_sum;
		public IntPtr pix_norm1;
		/// <summary>
		/// ByValArray with SizeConst 6 tells the marshaler to embed six IntPtr slots inline here
		/// rather than a pointer to a separate array; the managed field itself is null in a default
		/// instance.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] sad;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] sse;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] hadamard8_diff;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] dct_sad;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] quant_psnr;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] bit;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] rd;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] vsad;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] vsse;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] nsse;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] w53;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] w97;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] dct_max;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] dct264_sad;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] me_pre_cmp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] me_cmp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] me_sub_cmp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] mb_cmp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] ildct_cmp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
		public IntPtr[] frame_skip_cmp;
		public IntPtr ssd_int8_vs_int16;
		/// <summary>
		/// The SizeConst on each two-dimensional table states a single total slot count, 16 here,
		/// not the length of each dimension.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public IntPtr[,] put_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public IntPtr[,] avg_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public IntPtr[,] put_no_rnd_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public IntPtr[,] avg_no_rnd_pixels_tab;
		public IntPtr put_no_rnd_pixels_l2;
		/// <summary>
		/// Both tpel tables declare eleven inline slots; changing that count moves every later
		/// field.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		public IntPtr[] put_tpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
		public IntPtr[] avg_tpel_pixels_tab;
		/// <summary>
		/// The qpel tables declare 32 slots each, twice the 16 of the pixel tables above.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public IntPtr[,] put_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public IntPtr[,] avg_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public IntPtr[,] put_no_rnd_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
		public IntPtr[,] avg_no_rnd_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public IntPtr[] put_mspel_pixels_tab;
		/// <summary>
		/// The h264, vc1 and rv40 chroma tables each declare three slots.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public IntPtr[] put_h264_chroma_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public IntPtr[] avg_h264_chroma_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public IntPtr[] put_no_rnd_vc1_chroma_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public IntPtr[] avg_no_rnd_vc1_chroma_pixels_tab;
		/// <summary>
		/// These 64-slot tables are the largest pointer tables in the struct; the four of them add
		/// 256 pointer slots, 2048 bytes in a 64-bit process.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] put_h264_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] avg_h264_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] put_2tap_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] avg_2tap_qpel_pixels_tab;
		/// <summary>
		/// pix_abs declares 8 slots in total.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
		public IntPtr[,] pix_abs;
		public IntPtr add_bytes;
		public IntPtr add_bytes_l2;
		public IntPtr diff_bytes;
		public IntPtr sub_hfyu_median_prediction;
		public IntPtr add_hfyu_median_prediction;
		public IntPtr add_hfyu_left_prediction;
		public IntPtr add_hfyu_left_prediction_bgr32;
		public IntPtr add_png_paeth_prediction;
		public IntPtr bswap_buf;
		public IntPtr h263_v_loop_filter;
		public IntPtr h263_h_loop_filter;
		public IntPtr h261_loop_filter;
		public IntPtr x8_v_loop_filter;
		public IntPtr x8_h_loop_filter;
		public IntPtr vp3_idct_dc_add;
		public IntPtr vp3_v_loop_filter;
		public IntPtr vp3_h_loop_filter;
		public IntPtr vorbis_inverse_coupling;
		public IntPtr ac3_downmix;
		public IntPtr lpc_compute_autocorr;
		public IntPtr vector_fmul;
		public IntPtr vector_fmul_reverse;
		public IntPtr vector_fmul_add;
		public IntPtr vector_fmul_window;
		public IntPtr int32_to_float_fmul_scalar;
		public IntPtr vector_clipf;
		public IntPtr vector_fmul_scalar;
		public IntPtr vector_fmul_sv_scalar;
		public IntPtr sv_fmul_scalar;
		public IntPtr scalarproduct_float;
		public IntPtr butterflies_float;
		public IntPtr float_to_int16;
		public IntPtr float_to_int16_interleave;
		public IntPtr fdct;
		public IntPtr fdct248;
		public IntPtr idct;
		public IntPtr idct_put;
		public IntPtr idct_add;
		/// <summary>
		/// Unlike the other arrays, idct_permutation embeds 64 single bytes rather than pointers,
		/// so it takes 64 bytes whatever the process bitness.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public Byte[] idct_permutation;
		public int idct_permutation_type;
		public IntPtr try_8x8basis;
		public IntPtr add_8x8basis;
		public IntPtr draw_edges;
		public IntPtr prefetch;
		public IntPtr shrink;
		public IntPtr mlp_filter_channel;
		public IntPtr vc1_inv_trans_8x8;
		public IntPtr vc1_inv_trans_8x4;
		public IntPtr vc1_inv_trans_4x8;
		public IntPtr vc1_inv_trans_4x4;
		public IntPtr vc1_inv_trans_8x8_dc;
		public IntPtr vc1_inv_trans_8x4_dc;
		public IntPtr vc1_inv_trans_4x8_dc;
		public IntPtr vc1_inv_trans_4x4_dc;
		public IntPtr vc1_v_overlap;
		public IntPtr vc1_h_overlap;
		public IntPtr vc1_v_loop_filter4;
		public IntPtr vc1_h_loop_filter4;
		public IntPtr vc1_v_loop_filter8;
		public IntPtr vc1_h_loop_filter8;
		public IntPtr vc1_v_loop_filter16;
		public IntPtr vc1_h_loop_filter16;
		/// <summary>
		/// The vc1 mspel tables are one-dimensional with 16 slots, unlike the two-dimensional
		/// 16-slot pixel tables earlier.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public IntPtr[] put_vc1_mspel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
		public IntPtr[] avg_vc1_mspel_pixels_tab;
		public IntPtr x8_spatial_compensation;
		public IntPtr x8_setup_spatial_compensation;
		public IntPtr scalarproduct_int16;
		public IntPtr scalarproduct_and_madd_int16;
		/// <summary>
		/// The rv30 and rv40 tables repeat the 64-slot two-dimensional form of the h264 qpel
		/// tables.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] put_rv30_tpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] avg_rv30_tpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] put_rv40_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
		public IntPtr[,] avg_rv40_qpel_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public IntPtr[] put_rv40_chroma_pixels_tab;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
		public IntPtr[] avg_rv40_chroma_pixels_tab;
		/// <summary>
		/// fill_block_tab holds two slots, the smallest inline array in the struct.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
		public IntPtr[] fill_block_tab;
		/// <summary>
		/// scale_block is the final field, so the native size ends with its slot; any field added
		/// after it grows that size.
		/// </summary>
		public IntPtr scale_block;
	}
}
