/*
 * Holds the P/Invoke entry points for a native H.265 decoding library, the managed callbacks
 * handed to it, and the enums and structs it exchanges. Create receives an InitParams that carries
 * the allocation, free and log delegates, and the library calls back through them. DecodeFrame and
 * DecodeAU take an InArgs and fill an OutArgs. Field order, types and marshalling attributes in
 * these structs decide the native memory layout, so reordering or retyping a field changes what
 * the library reads and writes.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using log4net;

namespace Peldatro.FFmpegWrapper
{
	public static class HiH265DecoderWrapper
	{
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// The runtime resolves this name through its normal native library search when the first
		/// entry point is called.
		/// </summary>
		private const String LibraryName = "HW_H265dec";

		/// <summary>
		/// These constants set the fixed lengths of the inline character arrays in Version.
		/// </summary>
		private const Int32 VERSION_LENGTH = 48;
		private const Int32 TIME_LENGTH	= 28;

		// IHW265D_GetVersion
		[DllImport(HiH265DecoderWrapper.LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IHW265D_GetVersion")]
		public static extern ReturnCode GetVersion(out Version pstVersion);

		// IHW265D_Create
		[DllImport(HiH265DecoderWrapper.LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IHW265D_Create")]
		public static extern ReturnCode Create(out IntPtr phDecoder, InitParams pstInitParam);

		// IHW265D_Delete
		[DllImport(HiH265DecoderWrapper.LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IHW265D_Delete")]
		public static extern ReturnCode Delete(IntPtr hDecoder);

		// IHW265D_DecodeFrame
		[DllImport(HiH265DecoderWrapper.LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IHW265D_DecodeFrame")]
		public static extern ReturnCode DecodeFrame(IntPtr hDecoder, InArgs pstInArgs, out OutArgs pstOutArgs);
		
		// IHW265D_DecodeAU
		[DllImport(HiH265DecoderWrapper.LibraryName, CallingConvention = CallingConvention.Cdecl, EntryPoint = "IHW265D_DecodeAU")]
		public static extern ReturnCode DecodeAU(IntPtr hDecoder, InArgs pstInArgs, out OutArgs pstOutArgs);

		/// <summary>
		/// The channel ID is ignored. A uiSize above Int32.MaxValue becomes negative after the
		/// cast. Any allocation exception is turned into IntPtr.Zero, so no managed exception
		/// crosses back into the native caller.
		/// </summary>
		public static IntPtr GeneralMallocCallback(UInt32 uiChannelID, UInt32 uiSize)
		{
			try
			{
				return (Marshal.AllocHGlobal((int)uiSize));
			}
			catch
			{
				return (IntPtr.Zero);
			}
		}

		/// <summary>
		/// Frees memory obtained from AllocHGlobal in GeneralMallocCallback. Exceptions are
		/// swallowed so they do not propagate into native code.
		/// </summary>
		public static void GeneralFreeCallback(UInt32 uiChannelID, IntPtr pMem)
		{
			try
			{
				Marshal.FreeHGlobal(pMem);
			}
			catch
			{
			}
		}

		/// <summary>
		/// The native message is a printf-style format with up to six pointer-sized arguments.
		/// _scprintf measures the formatted length, plus one for the terminator, and sprintf writes
		/// into a buffer of that capacity. One trailing newline is trimmed. The text is then routed
		/// by level, and levels outside the four enum values are not logged. An empty formatted
		/// message makes the index -1. That exception is swallowed, like any other here, so nothing
		/// is logged.
		/// </summary>
		public static void GeneralLogCallback(UInt32 uiChannelID, LogLevel eLevel, String pszMsg, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5)
		{
			try
			{
				StringBuilder buffer = new StringBuilder(SystemFunctions._scprintf(pszMsg, arg0, arg1, arg2, arg3, arg4, arg5) + 1);
				SystemFunctions.sprintf(buffer, pszMsg, arg0, arg1, arg2, arg3, arg4, arg5);
				if (buffer[buffer.Length - 1] == '\n')
				{
					buffer.Length--;
				}
				switch (eLevel)
				{
					case LogLevel.ERROR:
						log.Error(buffer);
						break;
					case LogLevel.WARNING:
						log.Warn(buffer);
						break;
					case LogLevel.INFO:
						log.Info(buffer);
						break;
					case LogLevel.DEBUG:
						log.Debug(buffer);
						break;
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Used when native log output should be discarded.
		/// </summary>
		public static void EmptyLogCallback(UInt32 uiChannelID, LogLevel eLevel, String pszMsg, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5)
		{
		}

		#region Type MallocCallback
		/// <summary>
		/// Cdecl must match the calling convention the native library uses when it invokes this
		/// pointer.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate IntPtr MallocCallback(UInt32 uiChannelID, UInt32 uiSize);
		#endregion

		#region Type FreeCallback
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void FreeCallback(UInt32 uiChannelID, IntPtr pMem);
		#endregion

		#region Type LogCallback
		/// <summary>
		/// CharSet.Ansi makes pszMsg marshal from a narrow native string.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
		public delegate void LogCallback(UInt32 uiChannelID, LogLevel eLevel, String pszMsg, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);
		#endregion

		#region Type ReturnCode
		/// <summary>
		/// Zero is success. The positive values are single bits, and the negative values are
		/// errors. HiH265Decoder treats only negative DecodeFrame results as failure.
		/// </summary>
		public enum ReturnCode
		{
			OK = 0,
			NEED_MORE_BITS = 1,
			FIND_NEW_PIC = 2,
			NAL_HEADER_WARNING = 4,
			VPS_WARNING = 8,
			SPS_WARNING = 16,
			PPS_WARNING = 32,
			SLICEHEADER_WARNING = 64,
			SLICEDATA_WARNING = 128,
			INVALID_ARGUMENT = -264237056,
			DECODER_NOT_CREATE = -264237055,
			MALLOC_FAIL = -264232960,
			INVALID_MAX_WIDTH = -264232959,
			INVALID_MAX_HEIGHT = -264232958,
			INVALID_MAX_REF_PIC = -264232957,
			INVALID_MAX_VPS_NUM = -264232956,
			INVALID_MAX_SPS_NUM = -264232955,
			INVALID_MAX_PPS_NUM = -264232954,
			INVALID_THREAD_CONTROL = -264232953,
			INVALID_MALLOC_FXN = -264232952,
			INVALID_FREE_FXN = -264232951,
			INVALID_LOG_FXN = -264232950,
			STREAMBUF_NULL = -264232949,
			INVALID_STREAMBUF_LENGTH = -264232948,
			YUVBUF_NULL = -264232947,
			YUVBUF_ADDR_NOT_ALIGN_16 = -264232946,
			POSTPROCESS_ERR = -264232945,
			ERRCONCEAL_ERR = -264232944,
			NAL_HEADER_ERR = -264224767,
			VPS_ERR = -264224766,
			SPS_ERR = -264224765,
			PPS_ERR = -264224764,
			SLICEHEADER_ERR = -264224763,
			SLICEDATA_ERR = -264224762,
			FRAME_DECODE_WARN = -532660217,
			THREAD_ERROR = -532660216,
			BITDEPTH_ERROR = -532660215,
		}
		#endregion
		#region Type LogLevel
		public enum LogLevel
		{
			ERROR = 0,
			WARNING = 1,
			INFO = 2,
			DEBUG = 3,
		}
		#endregion
		#region Type OutputOrder
		public enum OutputOrder
		{
			DECODE_ORDER = 0,
			DISPLAY_ORDER = 1,
		}
		#endregion
		#region Type ThreadType
		public enum ThreadType
		{
			SINGLE_THREAD = 0,
			MULTI_THREAD = 1,
		}
		#endregion
		#region Type DecodeMode
		public enum DecodeMode
		{
			DECODE = 0,
			DECODE_END = 1,
		}
		#endregion

		#region Type DecodeStatus
		/// <summary>
		/// In HiH265Decoder only GETDISPLAY produces a picture. Every other status makes Decode
		/// return false.
		/// </summary>
		public enum DecodeStatus
		{
			GETDISPLAY = 0,
			NEED_MORE_BITS = 1,
			NO_PICTURE = 2,
			ERR_HANDLE = 3,
		}
		#endregion
		#region Type FrameType
		public enum FrameType
		{
			FRAME_I = 0,
			FRAME_P = 1,
			FRAME_B = 2,
			FRAME_UNKNOWN = 3,
		}
		#endregion

		#region Type Version
		/// <summary>
		/// ByValTStr embeds fixed-size character arrays of VERSION_LENGTH and TIME_LENGTH inside
		/// the struct instead of string pointers.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct Version
		{
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = VERSION_LENGTH)]
			public String cVersionChar;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = TIME_LENGTH)]
			public String cReleaseTime;
			public UInt32 uiCompileVersion;
		};
		#endregion
		#region Type InitParams
		/// <summary>
		/// A class with sequential layout passed by value is marshalled as a pointer to its fields.
		/// The delegate fields become native function pointers, and the Boolean field marshals as a
		/// 4-byte value.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class InitParams
		{
			public UInt32 uiChannelID;
			public Int32 iMaxWidth;
			public Int32 iMaxHeight;
			public Int32 iMaxRefNum;
			public Int32 iMaxVPSNum;
			public Int32 iMaxSPSNum;
			public Int32 iMaxPPSNum;
			public UInt32 uiBitDepth;
			public Boolean uiMvcEnable;
			public ThreadType eThreadType;
			public OutputOrder eOutputOrder;
			public IntPtr pstUserData;
			public MallocCallback MallocFxn;
			public FreeCallback FreeFxn;
			public LogCallback LogFxn;
		};
		#endregion
		#region Type InArgs
		/// <summary>
		/// Like InitParams, this class is passed to native code as a pointer. HiH265Decoder leaves
		/// uiTimeStamp at zero.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class InArgs
		{
			public IntPtr pStream;
			public UInt32 uiStreamLen;
			public UInt64 uiTimeStamp;
			public DecodeMode eDecodeMode;
		}
		#endregion

		#region Type CU_OUTPUT_INFO
		public struct CU_OUTPUT_INFO
		{
			public UInt32 uiCuNumIntra4;
			public UInt32 uiCuNumIntra8;
			public UInt32 uiCuNumIntra16;
			public UInt32 uiCuNumIntra32;
			public UInt32 uiCuNumIntra64;
			public UInt32 uiCuNumPcm4;
			public UInt32 uiCuNumPcm8;
			public UInt32 uiCuNumPcm16;
			public UInt32 uiCuNumPcm32;
			public UInt32 uiCuNumPcm64;
			public UInt32 uiCuNumInter8;
			public UInt32 uiCuNumInter16;
			public UInt32 uiCuNumInter32;
			public UInt32 uiCuNumInter64;
			public UInt32 uiCuNumSkip8;
			public UInt32 uiCuNumSkip16;
			public UInt32 uiCuNumSkip32;
			public UInt32 uiCuNumSkip64;
		}
		#endregion

		#region Type UserData
		public struct UserData
		{
			public UInt32 uiUserDataType;
			public UInt32 uiUserDataSize;
			public IntPtr pucData;
			public IntPtr pNext;
		}
		#endregion

		#region Type OutArgs
		/// <summary>
		/// Filled through an out parameter. Because pucOutYUV is a marshalled fixed array of three
		/// plane pointers, the struct is not blittable and is copied back field by field after each
		/// call.
		/// </summary>
		public struct OutArgs
		{
			public UInt32 uiChannelID;
			public UInt32 uiBytesConsumed;
			public UInt64 uiTimeStamp;
			public FrameType eFrameType;
			public DecodeStatus eDecodeStatus;
			public UInt32 uiDecWidth;
			public UInt32 uiDecHeight;
			public UInt32 uiYStride;
			public UInt32 uiUVStride;
			public UInt32 uiBitDepthY;
			public UInt32 uiBitDepthC;
			public Int32 iDisplayPrimariesX0;
			public Int32 iDisplayPrimariesX1;
			public Int32 iDisplayPrimariesX2;
			public Int32 iDisplayPrimariesY0;
			public Int32 iDisplayPrimariesY1;
			public Int32 iDisplayPrimariesY2;
			public Int32 iWhitePointX;
			public Int32 iWhitePointY;
			public Int32 iMaxDisplayMasteringLuma;
			public Int32 iMinDisplayMasteringLuma;
			public Int32 iMaxContentLightLevel;
			public Int32 iMaxPicAverageLightLevel;
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
			public IntPtr[] pucOutYUV;
			public UInt32 uiCodingBytesOfCurFrm;
			public UserData stUserData;
			public UInt32 uiAspectRatioIdc;
			public UInt32 uiSarWidth;
			public UInt32 uiSarHeight;
			public UInt32 uiVpsNumUnitsInTick;
			public UInt32 uiVpsTimeScale;
			public CU_OUTPUT_INFO stCuOutInfo;
			public Boolean bIsError;
			public UInt32 uiLayerIdx;
			public UInt32 uiPoc;
		}
		#endregion
	}
}
