/*
 * Lays out AAC encoder state as structs whose field order matches a block of unmanaged memory, so
 * it can be marshaled in or out. AACEncContext holds FFTContext and FFPsyContext by value and
 * reaches the other blocks only through IntPtr addresses. Structs default to sequential layout, so
 * every field's offset follows from the fields before it.
 */
namespace Peldatro.FFmpegWrapper.CodecSpecification
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Four pointer-sized slots, so its size is four times IntPtr.Size: 16 bytes in a 32-bit
    /// process, 32 in a 64-bit one.
    /// </summary>
    public unsafe struct AACCoefficientsEncoder
    {
        public IntPtr search_for_quantizers;

        public IntPtr encode_window_bands_info;

        public IntPtr quantize_and_encode_band;

        public IntPtr search_for_ms;
    }

    public unsafe struct AACEncContext
    {
        public PutBitContext pb;

        public FFTContext mdct1024;

        public FFTContext mdct128;

        public DSPContext dsp;

        /// <summary>
        /// The marshaler copies 2048 four-byte floats (8192 bytes) inline into the struct rather
        /// than storing a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2048, ArraySubType = UnmanagedType.R4)]
        public Single[] output;

        public IntPtr samples;

        public Int32 samplerate_index;

        public IntPtr cpe;

        public FFPsyContext psy;

        public IntPtr psypp;

        public IntPtr coder;

        public Int32 cur_channel;

        public Int32 last_frame;

        public Single lambda;

        /// <summary>
        /// Inline block of 96 Int32 values, 384 bytes, sitting directly after lambda.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 96, ArraySubType = UnmanagedType.I4)]
        public Int32[] qcoefs;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024, ArraySubType = UnmanagedType.R4)]
        public Single[] scoefs;
    }

    public struct FFPsyContext
    {
        public IntPtr avctx;

        public IntPtr model;

        public IntPtr psy_band;

        public IntPtr bands;

        /// <summary>
        /// This is an address, while num_lens below is a count stored inline.
        /// </summary>
        public IntPtr num_bands;

        public Int32 num_lens;

        public IntPtr model_priv_data;
    }

    public unsafe struct FFTContext
    {
        public Int32 nbits;

        public Int32 inverse;

        public IntPtr revtab;

        public IntPtr tmp_buf;

        public Int32 mdct_size;

        public Int32 mdct_bits;

        public IntPtr tcos;

        public IntPtr tsin;

        public IntPtr fft_permute;

        public IntPtr fft_calc;

        public IntPtr imdct_calc;

        public IntPtr imdct_half;

        public IntPtr mdct_calc;

        public Int32 permutation;
    }
}
