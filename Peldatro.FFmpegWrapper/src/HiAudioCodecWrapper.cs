/*
 * Declares cdecl P/Invoke bindings to a native voice codec library: frame encoding and decoding
 * for G.711, G.726 and ADPCM variants, plus a transcoder. Codec state lives in small
 * sequential-layout classes holding fixed-size int arrays. A Reset call fills a state object, and
 * that same object is passed to each frame call, which marshals it in and back out so native
 * updates persist between frames. Each entry point is bound once per state class, so the overload
 * chosen follows the codec family, and every call reports its outcome as a ReturnCode rather than
 * an exception.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

namespace Peldatro.FFmpegWrapper
{
    public static class HiAudioCodecWrapper
    {
        const string LibraryName = "lib_VoiceEngine.dll";
        /// <summary>
        /// Length, in characters, of the fixed inline buffer that Version is marshaled from.
        /// </summary>
        const int VERSION_LENGTH = 64;
        public const int MAX_FRAME_SIZE = 481;

        /// <summary>
        /// Backed by short to match the native parameter. Members without a value count up from the
        /// previous one: G711_U = 2, G726_40KBPS = 7, G711_ORG_U = 0x42 and MEDIA_G726_40KBPS =
        /// 0x27.
        /// </summary>
        public enum CodecType : short
        {
            G711_A = 1,
            G711_U,
            ADPCM_DVI4,
            G726_16KBPS,
            G726_24KBPS,
            G726_32KBPS,
            G726_40KBPS,

            G711_ORG_A=0x41,
            G711_ORG_U,
            ADPCM_ORG_DVI4,
            G726_ORG_16KBPS,

            ADPCM_IMA = 0x23,
            MEDIA_G726_16KBPS,
            MEDIA_G726_24KBPS,
            MEDIA_G726_32KBPS,
            MEDIA_G726_40KBPS,
        };

        /// <summary>
        /// Starts at 0x61 and counts up, so ORG_G726_16KBPS_TRANSF2_G726_16KBPS is 0x64.
        /// </summary>
        public enum TransCoderType : short
        {
            ORG_G711A_TRANSF2_G711A = 0x61,
            ORG_G711U_TRANSF2_G711U,
            ORG_ADPCM_DVI4_TRANSF2_ADPCM_DVI4,
            ORG_G726_16KBPS_TRANSF2_G726_16KBPS,
        };

        /// <summary>
        /// UInt32, so values with the high bit set fit; all error values share the upper bits of
        /// ERR_VOICE_PREFIX, and only SUCCESS is zero.
        /// </summary>
        public enum ReturnCode : UInt32
        {
            SUCCESS = 0,
            ERR_VOICE_PREFIX = 0xA1200000,

            ERR_VOICE_ENC_TYPE = 0xA1200001,
            ERR_VOICE_ENC_FRAMESIZE = 0xA1200002,

            ERR_VOICE_DEC_TYPE = 0xA1200011,
            ERR_VOICE_DEC_FRAMESIZE = 0xA1200012,
            ERR_VOICE_DEC_FRAMETYPE = 0xA1200013,

            ERR_VOICE_INVALID_DEVICE = 0xA1200101,
            ERR_VOICE_INVALID_INBUF = 0xA1200102,
            ERR_VOICE_INVALID_OUTBUF = 0xA1200103,

            ERR_VOICE_TRANS_DEVICE = 0xA1201001,     //4097
            ERR_VOICE_TRANS_TYPE = 0xA1201002,       //4098
        };

        /// <summary>
        /// Marshaled as a fixed inline character block of VERSION_LENGTH characters, which is
        /// turned into a string on return.
        /// </summary>
        public struct Version
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = VERSION_LENGTH)]
            public string aVersion;
        };

        /// <summary>
        /// As a class with sequential layout, it is passed by pointer to a marshaled copy;
        /// ByValArray embeds the two ints inline instead of as a separate pointer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class G711State
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public int[] G711StateBuf;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class G726State
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public int[] G726StateBuf;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class AdpcmState
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public int[] AdpcmStateBuf;
        }

        /// <summary>
        /// The largest state, 1024 inline ints, used only by the transcoder calls.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class TransState
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public int[] TransStateBuf;
        }

        /// <summary>
        /// Returns the version through an out struct; check the ReturnCode before reading it.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_GetVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode GetVersion(out Version pVersion);

        #region EncReset

        /// <summary>
        /// [Out] copies whatever the native side writes back into the state object after the call;
        /// the CodecType picks the variant within that state's family.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_EncReset", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode EncReset([Out]G711State pEncState, CodecType nCoder);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_EncReset", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode EncReset([Out]G726State pEncState, CodecType nCoder);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_EncReset", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode EncReset([Out]AdpcmState pEncState, CodecType nCoder);
        #endregion

        #region EncodeFrame
        /// <summary>
        /// [In, Out] sends the current state in and copies the updated state back, which is what
        /// carries codec history from frame to frame. len is a short, so input lengths above 32,767
        /// cannot be expressed.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_EncodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode EncodeFrame([In, Out]G711State pEncState, IntPtr pInputBuf, IntPtr pOutputBuf, short len);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_EncodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode EncodeFrame([In, Out]G726State pEncState, IntPtr pInputBuf, IntPtr pOutputBuf, short len);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_EncodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode EncodeFrame([In, Out]AdpcmState pEncState, IntPtr pInputBuf, IntPtr pOutputBuf, short len);
        #endregion

        #region DecReset
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_DecReset", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecReset([Out]G711State pDecState, CodecType nCoder);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_DecReset", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecReset([Out]G726State pDecState, CodecType nCoder);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_DecReset", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecReset([Out]AdpcmState pDecState, CodecType nCoder);
        #endregion

        #region DecodeFrame
        /// <summary>
        /// Unlike encoding, the output length comes back through pLen instead of being passed in.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_DecodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecodeFrame([In, Out]G711State pDecState, IntPtr pInputBuf, IntPtr pOutputBuf, out short pLen);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_DecodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecodeFrame([In, Out]G726State pDecState, IntPtr pInputBuf, IntPtr pOutputBuf, out short pLen);
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_DecodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecodeFrame([In, Out]AdpcmState pDecState, IntPtr pInputBuf, IntPtr pOutputBuf, out short pLen);
        #endregion

        [DllImport(LibraryName, EntryPoint = "HI_VOICE_TransCodeReset", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode TransCodeReset([Out]TransState pTransState, TransCoderType nCoder);
        /// <summary>
        /// Takes only the state and an input buffer; no output buffer or length is passed.
        /// </summary>
        [DllImport(LibraryName, EntryPoint = "HI_VOICE_TransCodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode TransCodeFrame([In, Out]TransState pTransState, IntPtr pInputBuf);
    }
}
