/*
 * Declares the shared contracts and fixed binary layouts for a recording file that holds several
 * media streams. IFrameStreamFormat exposes the video and audio formats and the resolution of a
 * source. IPreloaded describes loading that can run in the background, with a timed wait and a
 * completion event. The structs give the on-disk records: a file head split into a begin part and
 * an end part, one stream header per stream and a header per frame. The enums name the stream
 * kinds and the MPEG-4 descriptor tags.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using IOFile = System.IO.File;
using DirectShowLib;
using VideoSource;
using Log = log4net.ILog;
using System.Runtime.InteropServices;
using Peldatro.CameraStream;
using Peldatro.SharpAviExtension;
using Peldatro.BSeries.CamSettings;

namespace Peldatro.RecordFileStream
{
    public interface IFrameStreamFormat
    {
        StreamFormat VideoFormat { get; }
        VideoResolution Resolution { get; }
        StreamFormat AudioFormat { get; }
    }
    /// <summary>
    /// Load state is exposed as IsLoaded and IsLoading flags, and an implementation can report
    /// whether parallel loading is supported.
    /// </summary>
    public interface IPreloaded
    {
        bool IsParallelLoadSupported { get; }
        bool IsLoaded { get; }
        bool IsLoading { get; }
        string TmpFileName { get; }
        void BeginLoad();
        /// <summary>
        /// The bool result and the timeout let a caller wait a bounded time; the unit of the
        /// timeout is left to implementations.
        /// </summary>
        bool EndLoad(int timeout);
        event LoadCompleteDelegate LoadComplete;
    }
    public delegate void LoadCompleteDelegate(object sender, LoadCompleteEventArgs args);

    /// <summary>
    /// No StructLayout is given, so C# uses sequential layout with natural alignment. When
    /// marshaled, each ByValArray field must hold exactly SizeConst elements, for example 4 bytes
    /// for ip and 50 for device_name.
    /// </summary>
    public struct DRAVINIA_FILE_HEAD_STORE_BEG
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] ip;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public byte[] device_name;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)] //两个视频，两个音频，一个OSD， 一个Meta
        public DRAVINIA_STREAM_HEAD_STORE[] streams;
        public Byte channel; //通道号
        public Byte VersionMajor; //主版本号
        public Byte VersionMinor; //副版本号
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 47)]  //保留位
        public byte[] reserve;
    }

    /// <summary>
    /// Carries the totals and the location of the frame index, so a reader can find the index
    /// without scanning every frame.
    /// </summary>
    public struct DRAVINIA_FILE_HEAD_STORE_END
    {
        public long last_video_frame_timestamp; // ( 最后一个视频帧时间戳)
        public long last_audio_frame_timestamp; // ( 最后一个音频帧时间戳)
        /// <summary>
        /// The position is a 64-bit offset while the index length is only 32 bits.
        /// </summary>
        public long frame_index_position; // ( 帧索引表起始位置
        public int frame_index_length; // ( 帧索引表总长度
        public int videoFramesTotalCount;//文件中视频帧总数
        public int intraFramesTotalCount;//I帧总数
        public int audioFramesTotalCount;//音频载频总数
        public int gopGroupSize; // ( GOP分段文件视频总数，
    }

    /// <summary>
    /// The reserve array must hold exactly 25 bytes when the record is marshaled.
    /// </summary>
    public struct DRAVINIA_FRAME_HEAD_STORE
    {
        public long timestamp;          // ( 帧平滑时间戳（-1 时间戳无效下面两个字段自动计算 ）90Ktime）
        public short stream_num;        // ( 视, 音频流序/１,２,３,4,5,6)
        public short frame_type;        // ( 视频/音频帧类
        public int content_legth;       // ( content 长度
        public int title_data_length;   // 
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 25)]   //保留位
        public byte[] reserve;
    }

    public struct DRAVINIA_STREAM_HEAD_STORE
    {
        public short stream_number;//视频流顺序
        /// <summary>
        /// By default the marshaler writes bool as a 4-byte Win32 BOOL, not as 1 byte, and this
        /// changes the record size and its padding.
        /// </summary>
        public bool is_video;//为true标识为视频流
        public double fps;//视频帧速, 只有为视频流时才有效
        public int video_width;//视频宽, 只有为视频流时才有效
        public int video_height;//视频高, 只有为视频流时才有效
        public int audio_bits_per_sample;//采样精度
        public int audio_channels;//音频采样声道数
        public int audio_samples_per_sec;//音频采样率
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
        public byte[] format;
    }
    /// <summary>
    /// The values are zero-based and follow the four-character stream codes.
    /// </summary>
    public enum StreamType
    {
        vids = 0,
        auds = 1,
        txts = 2
    }
    /// <summary>
    /// The values follow the descriptor tag table of ISO/IEC 14496-1. The gaps match the reserved
    /// ranges, and every tag fits in one byte.
    /// </summary>
    public enum ISO_IEC_14496_1_Descriptor_Tags
    {
        ObjectDescrTag = 0x1,
        InitialObjectDescrTag = 0x2,
        ES_DescrTag = 0x3,
        DecoderConfigDescrTag = 0x4,
        DecSpecificInfoTag = 0x5,
        SLConfigDescrTag = 0x6,
        ContentIdentDescrTag = 0x7,
        SupplContentIdentDescrTag = 0x8,
        IPI_DescrPointerTag = 0x9,
        IPMP_DescrPointerTag = 0xA,
        IPMP_DescrTag = 0xB,
        QoS_DescrTag = 0xC,
        RegistrationDescrTag = 0xD,
        ES_ID_IncTag = 0xE,
        ES_ID_RefTag = 0xF,
        MP4_IOD_Tag = 0x10,
        MP4_OD_Tag = 0x11,
        IPL_DescrPointerRefTag = 0x12,
        ExtensionProfileLevelDescrTag = 0x13,
        profileLevelIndicationIndexDescrTag = 0x14,
        //0x15-0x3F reserved for ISO use
        ContentClassificationDescrTag = 0x40,
        KeyWordDescrTag = 0x41,
        RatingDescrTag = 0x42,
        LanguageDescrTag = 0x43,
        ShortTextualDescrTag = 0x44,
        ExpandedTextualDescrTag = 0x45,
        ContentCreatorNameDescrTag = 0x46,
        ContentCreationDateDescrTag = 0x47,
        OCICreatorNameDescrTag = 0x48,
        OCICreationDateDescrTag = 0x49,
        SmpteCameraPositionDescrTag = 0x4A,
        SegmentDescrTag = 0x4B,
        MediaTimeDescrTag = 0x4C,
        //0x4D - 0x5F reserved for ISO use
        IPMP_ToolsListDescrTag = 0x60,
        IPMP_ToolTag = 0x61,
        M4MuxTimingDescrTag = 0x62,
        M4MuxCodeTableDescrTag0x63 = 0x63,
        ExtSLConfigDescrTag = 0x64,
        M4MuxBufferSizeDescrTag = 0x65,
        M4MuxIdentDescrTag = 0x66,
        DependencyPointerTag = 0x67,
        DependencyMarkerTag = 0x68,
        M4MuxChannelDescrTag = 0x69,
        //0x6A-0xBF reserved for ISO use
        //0xC0–0xFE user private
        //0xFF forbidden
    }
}
