/*
 * Declares the 5.1 structs as explicit-offset views over memory the libraries allocate, to be used
 * through pointers, and exposes the entry points directly with pointer signatures. Where 5.1 took
 * data out of a public struct, an accessor reaches it another way. AVStream reads FFStream fields
 * at fixed offsets past its public part or asks the index functions, and SwrContext reads its
 * settings as AVOptions. The AVFrame array properties copy between the fixed buffers and managed
 * arrays.
 */
using System;
using System.Runtime.InteropServices;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Binding of the FFmpeg API that the FFmpeg57 callers use, over the FFmpeg that is loaded
    /// (5.1: libavcodec 59, libavformat 59, libavutil 57, libswresample 4; FFmpeg57.dll.config maps
    /// the names). Structs declare only the fields the callers touch, at their 5.1 offsets (LP64).
    /// </summary>
    public static unsafe partial class FFmpeg57
    {
        const string avcodec = "avcodec", avformat = "avformat", avutil = "avutil", swresample = "swresample";

        /// <summary>
        /// These are bits of AVCodecContext.flags: 1 &lt;&lt; 22 is 0x400000 and 1 &lt;&lt; 1 is 2.
        /// </summary>
        public const int AV_CODEC_FLAG_GLOBAL_HEADER = 1 << 22;
        public const int AV_CODEC_FLAG_QSCALE = 1 << 1;
        /// <summary>
        /// This bit of AVPacket.flags marks a key frame.
        /// </summary>
        public const int AV_PKT_FLAG_KEY = 1;
        /// <summary>
        /// Pass this flag to avio_open when the output file is written.
        /// </summary>
        public const int AVIO_FLAG_WRITE = 2;

        /// <summary>
        /// Ids go unchanged to the find calls and come back in AVCodecParameters.codec_id, so they
        /// must keep 5.1's numbering. Values not listed here can still be read.
        /// </summary>
        public enum AVCodecID
        {
            AV_CODEC_ID_NONE = 0, AV_CODEC_ID_MPEG1VIDEO = 1, AV_CODEC_ID_MPEG2VIDEO = 2, AV_CODEC_ID_H263 = 4,
            AV_CODEC_ID_MJPEG = 7, AV_CODEC_ID_MPEG4 = 12, AV_CODEC_ID_WMV1 = 17, AV_CODEC_ID_WMV2 = 18, AV_CODEC_ID_FLV1 = 21,
            AV_CODEC_ID_H264 = 27, AV_CODEC_ID_THEORA = 30, AV_CODEC_ID_VC1 = 70, AV_CODEC_ID_VP6 = 91,
            AV_CODEC_ID_VP6F = 92, AV_CODEC_ID_HEVC = 173,
            /// <summary>
            /// AV_CODEC_ID_FIRST_AUDIO has 0x10000, the value FFmpeg52 names CODEC_ID_PCM_S16LE.
            /// </summary>
            AV_CODEC_ID_FIRST_AUDIO = 0x10000, AV_CODEC_ID_PCM_S16BE = 0x10001, AV_CODEC_ID_PCM_MULAW = 0x10006,
            AV_CODEC_ID_PCM_ALAW = 0x10007, AV_CODEC_ID_ADPCM_G726 = 0x1100b, AV_CODEC_ID_ADPCM_G722 = 0x1101c,
            AV_CODEC_ID_ADPCM_G726LE = 0x11023, AV_CODEC_ID_AMR_NB = 0x12000, AV_CODEC_ID_MP2 = 0x15000,
            AV_CODEC_ID_MP3 = 0x15001, AV_CODEC_ID_AAC = 0x15002, AV_CODEC_ID_WMAV1 = 0x15007, AV_CODEC_ID_WMAV2 = 0x15008,
        }

        public enum AVPixelFormat
        {
            AV_PIX_FMT_NONE = -1, AV_PIX_FMT_YUV420P = 0, AV_PIX_FMT_RGB24 = 2, AV_PIX_FMT_BGR24 = 3,
            /// <summary>
            /// The J formats are the full-range YUV variants.
            /// </summary>
            AV_PIX_FMT_YUVJ420P = 12, AV_PIX_FMT_YUVJ422P = 13, AV_PIX_FMT_ARGB = 25, AV_PIX_FMT_RGBA = 26, AV_PIX_FMT_BGRA = 28,
        }

        public enum AVSampleFormat
        {
            /// <summary>
            /// Counting from NONE = -1 gives U8 = 0 up to S64P = 11, with the planar P variants
            /// after the packed ones.
            /// </summary>
            AV_SAMPLE_FMT_NONE = -1, AV_SAMPLE_FMT_U8, AV_SAMPLE_FMT_S16, AV_SAMPLE_FMT_S32, AV_SAMPLE_FMT_FLT, AV_SAMPLE_FMT_DBL,
            AV_SAMPLE_FMT_U8P, AV_SAMPLE_FMT_S16P, AV_SAMPLE_FMT_S32P, AV_SAMPLE_FMT_FLTP, AV_SAMPLE_FMT_DBLP,
            AV_SAMPLE_FMT_S64, AV_SAMPLE_FMT_S64P,
        }

        public enum AVMediaType { AVMEDIA_TYPE_VIDEO = 0, AVMEDIA_TYPE_AUDIO = 1 }

        /// <summary>
        /// Only the value for discarding everything is declared, for use in skip_loop_filter.
        /// </summary>
        public enum AVDiscard { AVDISCARD_ALL = 48 }

        /// <summary>
        /// These are bits of AVOutputFormat.flags. NOFILE marks a muxer that does its own I/O, so
        /// pb is not opened for it. GLOBALHEADER asks for codec extradata, which is set through
        /// AV_CODEC_FLAG_GLOBAL_HEADER.
        /// </summary>
        [Flags] public enum AVFmtFlags { AVFMT_NOFILE = 0x1, AVFMT_GLOBALHEADER = 0x40 }

        /// <summary>
        /// BACKWARD seeks to the key frame at or before the target; ANY also allows non-key frames.
        /// </summary>
        [Flags] public enum AVSeekFlags { AVSEEK_FLAG_BACKWARD = 1, AVSEEK_FLAG_ANY = 4 }

        /// <summary>The AV_CH_LAYOUT_* masks (int64 in the C API).</summary>
        public enum AV_CH_LAYOUT : ulong { _NONE = 0, _MONO = 0x4, _STEREO = 0x3 }

        public struct AVRational { public int num; public int den; }

        /// <summary>Fraction counter kept in managed code (val + num/den).</summary>
        public struct AVFrac { public long val; public long num; public long den; }

        /// <summary>
        /// Opaque: declared empty and used only as AVCodec*.
        /// </summary>
        public struct AVCodec { }

        /// <summary>
        /// The offsets this struct shares with FFmpeg52.AVCodecContext, from codec_type at 12 to
        /// bits_per_coded_sample at 624, are the same.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 944)]
        public struct AVCodecContext
        {
            [FieldOffset(12)] public AVMediaType codec_type;
            [FieldOffset(24)] public AVCodecID codec_id;
            [FieldOffset(28)] public uint codec_tag;
            [FieldOffset(32)] public IntPtr priv_data;
            [FieldOffset(56)] public long bit_rate;
            [FieldOffset(68)] public int global_quality;
            [FieldOffset(76)] public int flags;
            [FieldOffset(88)] public byte* extradata;
            [FieldOffset(96)] public int extradata_size;
            [FieldOffset(100)] public AVRational time_base;
            [FieldOffset(116)] public int width;
            [FieldOffset(120)] public int height;
            [FieldOffset(124)] public int coded_width;
            [FieldOffset(128)] public int coded_height;
            [FieldOffset(132)] public int gop_size;
            [FieldOffset(136)] public AVPixelFormat pix_fmt;
            [FieldOffset(160)] public int max_b_frames;
            [FieldOffset(216)] public AVRational sample_aspect_ratio;
            [FieldOffset(260)] public int me_range;
            [FieldOffset(268)] public int mb_decision;
            [FieldOffset(352)] public int sample_rate;
            [FieldOffset(356)] public int channels;
            [FieldOffset(360)] public AVSampleFormat sample_fmt;
            [FieldOffset(364)] public int frame_size;
            [FieldOffset(372)] public int block_align;
            /// <summary>
            /// This is a mask with the AV_CH_LAYOUT values, for example 0x3 for stereo.
            /// </summary>
            [FieldOffset(384)] public ulong channel_layout;
            [FieldOffset(416)] public float qcompress;
            [FieldOffset(424)] public int qmin;
            [FieldOffset(428)] public int qmax;
            [FieldOffset(432)] public int max_qdiff;
            [FieldOffset(436)] public int rc_buffer_size;
            [FieldOffset(456)] public long rc_max_rate;
            [FieldOffset(508)] public int strict_std_compliance;
            [FieldOffset(624)] public int bits_per_coded_sample;
            [FieldOffset(636)] public int thread_count;
            [FieldOffset(676)] public int profile;
            [FieldOffset(684)] public AVDiscard skip_loop_filter;
            [FieldOffset(712)] public AVRational framerate;
        }

        [StructLayout(LayoutKind.Explicit, Size = 472)]
        public struct AVFrame
        {
            /// <summary>
            /// C# fixed buffers cannot hold pointers, so each 8-byte plane pointer is kept as a
            /// long.
            /// </summary>
            [FieldOffset(0)] public fixed long data[8];
            [FieldOffset(64)] public fixed int linesize[8];
            [FieldOffset(104)] public int width;
            [FieldOffset(108)] public int height;
            [FieldOffset(112)] public int nb_samples;
            [FieldOffset(116)] public int format;
            [FieldOffset(136)] public long pts;
            [FieldOffset(208)] public int sample_rate;
            [FieldOffset(380)] public int channels;

            /// <summary>The plane pointers data[0..7]; setting writes the given planes.</summary>
            public byte*[] DataAsArray
            {
                // The getters return copies: changing an element of the array does not change the
                // frame; only assigning the property does.
                get { var a = new byte*[8]; for (int i = 0; i < 8; i++) a[i] = (byte*)data[i]; return a; }
                // The setter writes at most 8 entries and leaves the rest; for example, a
                // 3-element array replaces data[0] to data[2].
                set { for (int i = 0; i < value.Length && i < 8; i++) data[i] = (long)value[i]; }
            }

            public IntPtr[] DataAsIntPtrArray
            {
                get { var a = new IntPtr[8]; for (int i = 0; i < 8; i++) a[i] = (IntPtr)data[i]; return a; }
                set { for (int i = 0; i < value.Length && i < 8; i++) data[i] = (long)value[i]; }
            }

            /// <summary>
            /// The same rules as for the data arrays apply: copies on get, and at most 8 entries
            /// written on set.
            /// </summary>
            public int[] LinesizeAsArray
            {
                get { var a = new int[8]; for (int i = 0; i < 8; i++) a[i] = linesize[i]; return a; }
                set { for (int i = 0; i < value.Length && i < 8; i++) linesize[i] = value[i]; }
            }
        }

        /// <summary>
        /// The timestamps pts and dts, and duration, are in the stream's time_base.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 104)]
        public struct AVPacket
        {
            [FieldOffset(8)] public long pts;
            [FieldOffset(16)] public long dts;
            [FieldOffset(24)] public byte* data;
            [FieldOffset(32)] public int size;
            [FieldOffset(36)] public int stream_index;
            [FieldOffset(40)] public int flags;
            [FieldOffset(64)] public long duration;
            [FieldOffset(72)] public long pos;
        }

        /// <summary>
        /// Read through the pointer that avformat_index_get_entry returns.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 24)]
        public struct AVIndexEntry
        {
            [FieldOffset(0)] public long pos;
            [FieldOffset(8)] public long timestamp;
            /// <summary>The C bit-fields flags:2 and size:30.</summary>
            [FieldOffset(16)] public int flags_size;
            [FieldOffset(20)] public int min_distance;
        }

        /// <summary>
        /// Only the head is declared; streams expose it as codecpar.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 168)]
        public struct AVCodecParameters
        {
            [FieldOffset(0)] public AVMediaType codec_type;
            [FieldOffset(4)] public AVCodecID codec_id;
        }

        /// <summary>
        /// No Size is set. The struct is read through pointers such as av_guess_format's result or
        /// AVFormatContext.oformat, and managed code sees it only up to flags.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct AVOutputFormat
        {
            [FieldOffset(32)] public AVCodecID audio_codec;
            [FieldOffset(36)] public AVCodecID video_codec;
            [FieldOffset(44)] public AVFmtFlags flags;
        }

        [StructLayout(LayoutKind.Explicit, Size = 472)]
        public struct AVFormatContext
        {
            [FieldOffset(16)] public AVOutputFormat* oformat;
            /// <summary>
            /// pb is the AVIOContext* that avio_open fills for output.
            /// </summary>
            [FieldOffset(24)] public IntPtr priv_data;
            [FieldOffset(32)] public IntPtr pb;
            [FieldOffset(44)] public uint nb_streams;
            /// <summary>
            /// streams points to nb_streams AVStream pointers.
            /// </summary>
            [FieldOffset(48)] public AVStream** streams;
            /// <summary>
            /// Duration is in AV_TIME_BASE units, that is, microseconds.
            /// </summary>
            [FieldOffset(72)] public long duration;
        }

        /// <summary>
        /// Public AVStream; the members that 5.1 moved into libavformat's FFStream (internal.h,
        /// which starts with the AVStream) are read through the library or at their FFStream offsets.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 224)]
        public struct AVStream
        {
            /// <summary>
            /// Size 224 covers only the public part. codec, first_dts and cur_dts read past it from
            /// this struct's own address, so an AVStream must be used in place through an AVStream*
            /// from libavformat and never as a copy.
            /// </summary>
            [FieldOffset(0)] public int index;
            [FieldOffset(4)] public int id;
            /// <summary>
            /// time_base is the unit of duration and of this stream's packet timestamps.
            /// </summary>
            [FieldOffset(16)] public AVRational time_base;
            [FieldOffset(32)] public long duration;
            [FieldOffset(56)] public AVRational sample_aspect_ratio;
            [FieldOffset(72)] public AVRational avg_frame_rate;
            [FieldOffset(200)] public AVRational r_frame_rate;
            [FieldOffset(208)] public AVCodecParameters* codecpar;

            /// <summary>FFStream.avctx: the stream's own codec context (the former AVStream.codec).</summary>
            public AVCodecContext* codec { get { fixed (AVStream* s = &this) return *(AVCodecContext**)((byte*)s + 248); } }
            /// <summary>
            /// Returns entry 0 as given by libavformat, or null when the stream has no entries.
            /// </summary>
            public AVIndexEntry* index_entries { get { fixed (AVStream* s = &this) return avformat_index_get_entry(s, 0); } }
            public int nb_index_entries { get { fixed (AVStream* s = &this) return avformat_index_get_entries_count(s); } }
            /// <summary>FFStream.first_dts (AV_NOPTS_VALUE until known).</summary>
            public long first_dts { get { fixed (AVStream* s = &this) return *(long*)((byte*)s + 808); } }
            /// <summary>FFStream.cur_dts: the dts of the next packet.</summary>
            public long cur_dts { get { fixed (AVStream* s = &this) return *(long*)((byte*)s + 816); } }
        }

        /// <summary>libswresample's private context; its settings are read through AVOptions.</summary>
        public struct SwrContext
        {
            /// <summary>
            /// Reads one integer option by name from the context. For example, a context set up for
            /// 8000 to 44100 Hz gives in_sample_rate 8000 and out_sample_rate 44100.
            /// </summary>
            long Option(string name) { fixed (SwrContext* s = &this) { av_opt_get_int(s, name, 0, out long v); return v; } }
            public int in_sample_rate => (int)Option("in_sample_rate");
            public int out_sample_rate => (int)Option("out_sample_rate");
            /// <summary>
            /// Sample formats are read as integers and cast back to the enum.
            /// </summary>
            public AVSampleFormat in_sample_fmt => (AVSampleFormat)Option("in_sample_fmt");
            public AVSampleFormat out_sample_fmt => (AVSampleFormat)Option("out_sample_fmt");
        }

        /// <summary>
        /// Returns null when no codec for the id is built in.
        /// </summary>
        public static AVCodec* GetEncoder(AVCodecID id) => avcodec_find_encoder(id);
        public static AVCodec* GetDecoder(AVCodecID id) => avcodec_find_decoder(id);

        [DllImport(avcodec)] public static extern AVCodec* avcodec_find_encoder(AVCodecID id);
        [DllImport(avcodec)] public static extern AVCodec* avcodec_find_decoder(AVCodecID id);
        [DllImport(avcodec)] public static extern AVCodecContext* avcodec_alloc_context3(AVCodec* codec);
        /// <summary>
        /// Takes the address of the pointer, frees the context and sets the pointer to null.
        /// </summary>
        [DllImport(avcodec)] public static extern void avcodec_free_context(AVCodecContext** avctx);
        [DllImport(avcodec)] public static extern int avcodec_open2(AVCodecContext* avctx, AVCodec* codec, void* options);
        [DllImport(avcodec)] public static extern int avcodec_send_packet(AVCodecContext* avctx, AVPacket* avpkt);
        [DllImport(avcodec)] public static extern int avcodec_receive_frame(AVCodecContext* avctx, AVFrame* frame);
        [DllImport(avcodec)] public static extern int avcodec_send_frame(AVCodecContext* avctx, AVFrame* frame);
        [DllImport(avcodec)] public static extern int avcodec_receive_packet(AVCodecContext* avctx, AVPacket* avpkt);
        [DllImport(avcodec)] public static extern void avcodec_flush_buffers(AVCodecContext* avctx);
        [DllImport(avcodec)] public static extern int avcodec_parameters_from_context(AVCodecParameters* par, AVCodecContext* codec);
        [DllImport(avcodec)] public static extern AVPacket* av_packet_alloc();
        /// <summary>
        /// Like avcodec_free_context, av_packet_free, av_frame_free and swr_free take the pointer's
        /// address and null it after freeing.
        /// </summary>
        [DllImport(avcodec)] public static extern void av_packet_free(AVPacket** pkt);
        [DllImport(avcodec)] public static extern void av_packet_unref(AVPacket* pkt);
        [DllImport(avcodec)] public static extern void av_init_packet(AVPacket* pkt);

        [DllImport(avformat)] public static extern AVOutputFormat* av_guess_format(string short_name, string filename, string mime_type);
        [DllImport(avformat)] public static extern AVFormatContext* avformat_alloc_context();
        [DllImport(avformat)] public static extern AVStream* avformat_new_stream(AVFormatContext* s, AVCodec* c);
        /// <summary>
        /// ps may point to null, in which case a context is allocated; on failure the context is
        /// freed and *ps is set to null.
        /// </summary>
        [DllImport(avformat)] public static extern int avformat_open_input(AVFormatContext** ps, string url, IntPtr fmt, void* options);
        [DllImport(avformat)] public static extern int avformat_find_stream_info(AVFormatContext* ic, void* options);
        [DllImport(avformat)] public static extern void avformat_close_input(AVFormatContext** s);
        [DllImport(avformat)] public static extern int avformat_write_header(AVFormatContext* s, void* options);
        [DllImport(avformat)] public static extern int av_read_frame(AVFormatContext* s, AVPacket* pkt);
        [DllImport(avformat)] public static extern int av_write_frame(AVFormatContext* s, AVPacket* pkt);
        [DllImport(avformat)] public static extern int av_write_trailer(AVFormatContext* s);
        [DllImport(avformat)] public static extern int av_seek_frame(AVFormatContext* s, int stream_index, long timestamp, AVSeekFlags flags);
        /// <summary>
        /// Writes the opened AVIOContext into *s, for example the address of AVFormatContext.pb.
        /// </summary>
        [DllImport(avformat)] public static extern int avio_open(IntPtr* s, string url, int flags);
        [DllImport(avformat)] public static extern int avio_close(IntPtr s);
        /// <summary>
        /// Private; these two are used by the AVStream index accessors.
        /// </summary>
        [DllImport(avformat)] static extern AVIndexEntry* avformat_index_get_entry(AVStream* st, int idx);
        [DllImport(avformat)] static extern int avformat_index_get_entries_count(AVStream* st);

        [DllImport(avutil)] public static extern AVFrame* av_frame_alloc();
        [DllImport(avutil)] public static extern void av_frame_free(AVFrame** frame);
        [DllImport(avutil)] public static extern int av_frame_get_buffer(AVFrame* frame, int align);
        [DllImport(avutil)] public static extern int av_frame_make_writable(AVFrame* frame);
        [DllImport(avutil)] public static extern int av_frame_is_writable(AVFrame* frame);
        [DllImport(avutil)] public static extern int av_opt_set(void* obj, string name, string val, int search_flags);
        [DllImport(avutil)] static extern int av_opt_get_int(void* obj, string name, int search_flags, out long out_val);
        /// <summary>
        /// Rescales a from one time base to another with rounding; for example, 90000 in 1/90000
        /// becomes 1000 in 1/1000.
        /// </summary>
        [DllImport(avutil)] public static extern long av_rescale_q(long a, AVRational bq, AVRational cq);
        /// <summary>
        /// Allocates the pointer array and the sample buffer in a single call; audio_data receives
        /// the array.
        /// </summary>
        [DllImport(avutil)] public static extern int av_samples_alloc_array_and_samples(byte*** audio_data, int* linesize, int nb_channels, int nb_samples, AVSampleFormat sample_fmt, int align);
        [DllImport(avutil)] public static extern int av_get_bytes_per_sample(AVSampleFormat sample_fmt);
        [DllImport(avutil)] public static extern void av_freep(IntPtr ptr);
        /// <summary>
        /// Zero-filled allocation, released with av_freep.
        /// </summary>
        [DllImport(avutil)] public static extern IntPtr av_mallocz(UIntPtr size);

        /// <summary>
        /// AV_CH_LAYOUT is a ulong enum, so it marshals as the 64-bit C mask.
        /// </summary>
        [DllImport(swresample)] public static extern SwrContext* swr_alloc_set_opts(SwrContext* s, AV_CH_LAYOUT out_ch_layout, AVSampleFormat out_sample_fmt, int out_sample_rate,
            AV_CH_LAYOUT in_ch_layout, AVSampleFormat in_sample_fmt, int in_sample_rate, int log_offset, IntPtr log_ctx);
        [DllImport(swresample)] public static extern int swr_init(SwrContext* s);
        [DllImport(swresample)] public static extern int swr_convert(SwrContext* s, byte** @out, int out_count, byte** @in, int in_count);
        [DllImport(swresample)] public static extern void swr_free(SwrContext** s);
    }
}
