/*
 * Binds a native H.265 decoder library through P/Invoke. Enums and sequentially laid-out types
 * mirror the native structures, and static callbacks give the decoder managed allocation and
 * logging. A caller fills InitParams with limits and callback delegates and passes it to Create to
 * obtain an opaque handle. It then calls DecodeFrame or DecodeAU with an InArgs describing a
 * stream buffer, reads the results from OutArgs, and releases the handle with Delete. The log
 * callback expands the native printf-style message with the C runtime's _scprintf and sprintf and
 * forwards it to a log4net logger at the matching level.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace b900Decoder.VideoCodecs
{
    public static class H265DecoderWrapper
    {
        #region enums
        
        public enum DecodeMode
        {
            DECODE                                      = 0,           //纯视频解码
            DECODE_END                                  = 1,           //码流结束
        };

        /// <summary>
        /// Read back from OutArgs.eDecodeStatus after a decode call; the integer values must stay
        /// as the native library defines them.
        /// </summary>
        public enum DecodeStatus
        {
            GETDISPLAY                                  = 0,           //可显示帧
            NEED_MORE_BITS                              = 1,           //需要更多码流
            NO_PICTURE                                  = 2,           //码流结束
            ERR_HANDLE                                  = 3,           //出错
        };

        public enum FrameType
        {
            FRAME_I =                                   0,
            FRAME_P =                                   1,
            FRAME_B =                                   2,
            FRAME_UNKNOWN =                             3,
        };

        public enum LogLevel
        {
            ERROR                                       = 0,
            WARNING                                     = 1,
            INFO                                        = 2,
            DEBUG                                       = 3,
        };

        public enum OutputOrder
        {
            DECODE_ORDER                                = 0,           //解码输出顺序
            DISPLAY_ORDER                               = 1,           //显示输出顺序（默认）
        };

        /// <summary>
        /// Positive members are single bits from 0x1 to 0x80, but the enum has no Flags attribute,
        /// so a native result combining several bits prints as a bare number. The negative members
        /// include FRAME_DECODE_WARN as well as the failures, so a sign test alone does not
        /// separate errors from warnings.
        /// </summary>
        public enum ReturnCode
        {
            OK                                          = 0x00000000,  //成功
            NEED_MORE_BITS                              = 0x00000001,  //码流欠载
            FIND_NEW_PIC                                = 0x00000002,  //新图像
            NAL_HEADER_WARNING                          = 0x00000004,  //NAL Header解析异常
            VPS_WARNING                                 = 0x00000008,  //VPS解析异常
            SPS_WARNING                                 = 0x00000010,  //SPS解析异常
            PPS_WARNING                                 = 0x00000020,  //PPS解析异常
            SLICEHEADER_WARNING                         = 0x00000040,  //Header头解析异常
            SLICEDATA_WARNING                           = 0x00000080,  //SliceData解析异常
            INVALID_ARGUMENT                            = -264237056,  //错误的函数调用参数
            DECODER_NOT_CREATE                          = -264237055,  //解码器未创建
            MALLOC_FAIL                                 = -264232960,  //检查pMallocFxn是否匹配
            INVALID_MAX_WIDTH                           = -264232959,  //无效的最大解码宽度
            INVALID_MAX_HEIGHT                          = -264232958,  //无效的最大解码高度
            INVALID_MAX_REF_PIC                         = -264232957,  //无效的参考帧数量
            INVALID_THREAD_CONTROL                      = -264232956,  //无效的解码线程控制参数
            INVALID_MALLOC_FXN                          = -264232955,  //无效的Malloc回调接口
            INVALID_FREE_FXN                            = -264232954,  //无效的Free回调接口
            INVALID_LOG_FXN                             = -264232953,  //无效的Log回调接口
            STREAMBUF_NULL                              = -264232952,  //码流Buffer为空
            INVALID_STREAMBUF_LENGTH                    = -264232951,  //无效的码流长度
            YUVBUF_NULL                                 = -264232950,  //输出YUV Buffer为空
            YUVBUF_ADDR_NOT_ALIGN_16                    = -264232949,  //输出YUV Buffer地址不对齐16
            POSTPROCESS_ERR                             = -264232948,  //后处理失败
            ERRCONCEAL_ERR                              = -264232947,  //错误隐藏失败
            NAL_HEADER_ERR                              = -264224767,  //NAL Header解析错误
            VPS_ERR                                     = -264224766,  //VPS解析错误
            SPS_ERR                                     = -264224765,  //SPS解析错误
            PPS_ERR                                     = -264224764,  //PPS解析错误
            SLICEHEADER_ERR                             = -264224763,  //SliceHeader解析错误
            SLICEDATA_ERR                               = -264224762,  //SliceData 解析错误
            FRAME_DECODE_WARN                           = -532660217,  //帧解码警告
            THREAD_ERROR                                = -532660216,  //线程错误
        };

        /// <summary>
        /// Has no explicit values, so SINGLE_THREAD marshals as 0 and MULTI_THREAD as 1, and
        /// reordering the members changes what the native side receives.
        /// </summary>
        public enum ThreadType
        {
            SINGLE_THREAD,                                             //单线程解码
            MULTI_THREAD,                                              //多线程解码
        }

        #endregion
        
        /// <summary>
        /// The native side fills the Version struct, whose two strings are copied out of fixed-size
        /// inline character arrays.
        /// </summary>
        [DllImport("HW_H265Decoder.dll", EntryPoint = "IHW265D_GetVersion", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode GetVersion(out Version pstVersion);

        /// <summary>
        /// InitParams is a class, so it is passed as a pointer to its sequential layout, and the
        /// new decoder handle comes back through the out parameter for use with every later call.
        /// </summary>
        [DllImport("HW_H265Decoder.dll", EntryPoint = "IHW265D_Create", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode Create(out IntPtr phDecoder, InitParams pstInitParam);

        /// <summary>
        /// Takes the handle from Create; the handle should not be used after this call.
        /// </summary>
        [DllImport("HW_H265Decoder.dll", EntryPoint = "IHW265D_Delete", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode Delete(IntPtr hDecoder);

        /// <summary>
        /// InArgs, being a class, is passed by pointer, and OutArgs is a struct copied back through
        /// out, including its embedded arrays and nested structs.
        /// </summary>
        [DllImport("HW_H265Decoder.dll", EntryPoint = "IHW265D_DecodeFrame", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecodeFrame(IntPtr hDecoder, InArgs pstInArgs, out OutArgs pstOutArgs);

        /// <summary>
        /// Same signature and marshalling as DecodeFrame.
        /// </summary>
        [DllImport("HW_H265Decoder.dll", EntryPoint = "IHW265D_DecodeAU", CallingConvention = CallingConvention.Cdecl)]
        public static extern ReturnCode DecodeAU(IntPtr hDecoder, InArgs pstInArgs, out OutArgs pstOutArgs);

        /// <summary>
        /// Accepts exactly six pointer-sized arguments, so it can only expand messages with at most
        /// six such arguments, and the StringBuilder must already have room for the result plus its
        /// terminator.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int sprintf(StringBuilder buffer, string format, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);
 
        /// <summary>
        /// Returns the length the formatted text would have, excluding the terminating null, which
        /// GeneralLogCallback uses to size the buffer for sprintf.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int _scprintf(string format, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);

        /// <summary>
        /// Field order must match the native structure. The three delegates are marshalled as
        /// function pointers, so the delegate objects must stay referenced for as long as the
        /// decoder can call them, or the garbage collector may reclaim them.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class InitParams
        {
	        public uint uiChannelID;                                        // 解码器ID
	        public Int32 iMaxWidth;                                         // 最大的解码宽度
	        public Int32 iMaxHeight;                                        // 最大的解码高度
	        public Int32 iMaxRefNum;                                        // 最大的参考帧数量
	        public ThreadType eThreadType;                                  // 线程控制：多线程 还是 单线程
            public OutputOrder eOutputOrder;                                // 输出eOutputOrder
            public IntPtr pstUserData;                                      // 传递userData数据时使用
	        public MallocCallback MallocFxn;                                // 申请内存
	        public FreeCallback FreeFxn;                                    // 释放内存
	        public LogCallback LogFxn;                                      // 日志输出

	        public InitParams()
	        {
	        }
        };

        /// <summary>
        /// Embedded by value in OutArgs; each field counts coding units of one mode and block size
        /// in the frame.
        /// </summary>
        public struct CU_OUTPUT_INFO
        {
		    public uint uiCuNumIntra4;
		    public uint uiCuNumIntra8;
		    public uint uiCuNumIntra16;
		    public uint uiCuNumIntra32;
		    public uint uiCuNumIntra64;
		    public uint uiCuNumPcm4;
		    public uint uiCuNumPcm8;
		    public uint uiCuNumPcm16;
		    public uint uiCuNumPcm32;
		    public uint uiCuNumPcm64;
		    public uint uiCuNumInter8;
		    public uint uiCuNumInter16;
		    public uint uiCuNumInter32;
		    public uint uiCuNumInter64;
		    public uint uiCuNumSkip8;
		    public uint uiCuNumSkip16;
		    public uint uiCuNumSkip32;
		    public uint uiCuNumSkip64;
        }

        /// <summary>
        /// pStream must point to unmanaged or pinned memory that stays valid for the whole decode
        /// call, and uiStreamLen is its length in bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class InArgs
        {
	        public IntPtr pStream;                                         // 码流Buffer地址
	        public uint uiStreamLen;                                       // 码流Buffer长度
	        public UInt64 uiTimeStamp;                                     // 当前buffer对应的时间戳
            public DecodeMode eDecodeMode;                                 // 解码模式
        };

	    /// <summary>
	    /// C# structs default to sequential layout, so this still matches the native order without
	    /// a StructLayout attribute.
	    /// </summary>
	    public struct OutArgs
        {
		    public uint uiChannelID;                                         // 解码器ID
		    public uint uiBytesConsumed;                                     // 本次解码消耗的字节数
		    public UInt64 uiTimeStamp;                                       // 当前buffer对应的时间戳
		    public FrameType eFrameType;                                     // YUV对应的帧类型
		    public DecodeStatus eDecodeStatus;                               // 当前显示帧的解码状态
		    public uint uiDecWidth;                                          // 当前YUV对应的宽度 
		    public uint uiDecHeight;                                         // 当前YUV对应的高度
		    public uint uiYStride;                                           // 原始YUV中Y分量的行对齐字节数
		    public uint uiUVStride;                                          // 原始YUV中uv分量的行对齐字节数
            /// <summary>
            /// Marshalled inline as three pointers into decoder-owned planes; each row is uiYStride
            /// or uiUVStride bytes apart, which can exceed uiDecWidth.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst=3)]
		    public IntPtr[] pucOutYUV;                                       // [3]YUV地址
		    public uint uiCodingBytesOfCurFrm;                               // 当前帧编码消耗的字节数
			public UserData stUserData;                                      // 传递的用户userData数据信息                                  
			public uint uiAspectRatioIdc;                              
			public uint uiSarWidth;                                          // SAR宽度信息
            public uint uiSarHeight;                                         // SAR高度信息
            public uint uiVpsNumUnitsInTick;                                 // VPS中的num_units_in_tick信息
            public uint uiVpsTimeScale;                                      // VPS中的time_scale信息
			public CU_OUTPUT_INFO stCuOutInfo;                               // CU级别的统计（每一帧的每个CU大小以及MODE的统计信息）
		    /// <summary>
		    /// A Boolean field marshals by default as a four-byte Win32 BOOL, where any nonzero
		    /// value reads as true.
		    /// </summary>
		    public Boolean bIsError;                         
        }

        /// <summary>
        /// Embedded by value in OutArgs; pucData and pNext are raw native pointers left for the
        /// caller to read.
        /// </summary>
        public struct UserData
        {
            public uint uiUserDataType;
            public uint uiUserDataSize;
            public IntPtr pucData;
            public IntPtr pNext;
        }

        /// <summary>
        /// Serves as the MallocFxn callback, allocating from the unmanaged global heap.
        /// </summary>
        public static IntPtr GeneralMallocCallback(uint uiChannelID, uint uiSize)
        {
            try
            {
                // The cast is unchecked, so a size of 0x80000000 or more wraps to a negative int,
                // for example 0x80000000 becomes int.MinValue. AllocHGlobal then throws, and the
                // catch returns IntPtr.Zero instead of letting an exception cross into native
                // code.
                return Marshal.AllocHGlobal((int)uiSize);
            }
            catch
            {
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Serves as the FreeFxn callback and must only receive pointers from
        /// GeneralMallocCallback, since it frees with the matching global-heap call; any exception
        /// is swallowed so none reaches native code.
        /// </summary>
        public static void GeneralFreeCallback(uint uiChannelID, IntPtr pMem)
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
        /// Serves as the LogFxn callback: it measures the formatted length, formats into a buffer
        /// of that size, and routes the text to the logger by level.
        /// </summary>
        public static void GeneralLogCallback(uint uiChannelID, LogLevel eLevel, string pszMsg, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5)
        {
            try
            {
                // Adds one for the terminating null; for example, "%d frames\n" with 12 measures
                // 10 characters, so capacity is 11.
                int strlen = _scprintf(pszMsg, arg0, arg1, arg2, arg3, arg4, arg5) + 1;
                StringBuilder msg = new StringBuilder(strlen);
                sprintf(msg, pszMsg, arg0, arg1, arg2, arg3, arg4, arg5);
                // Drops a single trailing newline from the formatted text. If formatting produced
                // an empty string, the index of -1 throws and the catch discards the message.
                if (msg[msg.Length - 1] == '\n')
                {
                    msg.Length--;
                }
                // Levels outside the four defined values match no case and are dropped without
                // logging.
                switch (eLevel)
                {
                    case LogLevel.ERROR:
                        log.Error(msg);
                        break;
                    case LogLevel.WARNING:
                        log.Warn(msg);
                        break;
                    case LogLevel.INFO:
                        log.Info(msg);
                        break;
                    case LogLevel.DEBUG:
                        log.Debug(msg);
                        break;
                }
            }
            catch
            { 
            }
        }

        /// <summary>
        /// Has the LogCallback signature and discards every message, for use as LogFxn when no
        /// native logging is wanted.
        /// </summary>
        public static void EmptyLogCallback(uint uiChannelID, LogLevel eLevel, string pszMsg, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5)
        {
        }

        /// <summary>
        /// LPStr marshals the native char pointer as an ANSI string; the six IntPtr arguments carry
        /// the raw format arguments for sprintf.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void LogCallback(uint uiChannelID, LogLevel eLevel, [MarshalAs(UnmanagedType.LPStr)]string pszMsg, IntPtr arg0, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, IntPtr arg5);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void FreeCallback(uint uiChannelID, IntPtr pMem);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr MallocCallback(uint uiChannelID, uint uiSize);

        /// <summary>
        /// These sizes set the inline character array lengths in Version and must equal the native
        /// array sizes, or the uiCompileVersion field that follows shifts.
        /// </summary>
        private const int VERSION_LENGTH = 48;
        private const int TIME_LENGTH = 28;

        public struct Version
        {
            /// <summary>
            /// ByValTStr copies the inline characters up to the first null or SizeConst, whichever
            /// comes first.
            /// </summary>
            [MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = VERSION_LENGTH)]
            public string cVersionChar;
            [MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = TIME_LENGTH)]
            public string cReleaseTime;
            public uint uiCompileVersion;
        }

        /// <summary>
        /// Named after the declaring type, H265DecoderWrapper, and written to only by
        /// GeneralLogCallback.
        /// </summary>
        static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
