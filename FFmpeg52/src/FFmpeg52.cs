/*
 * Keeps the 0.5 call names and shapes working by rewriting each old call in terms of the 5.1 ones.
 * Decoding wraps the caller's buffer in a temporary packet, sends it with avcodec_send_packet and
 * pulls frames with avcodec_receive_frame. Audio comes out as interleaved signed 16-bit, converted
 * frame by frame through a short-lived swresample context when the decoder yields another format.
 * Encoding points a temporary frame at the caller's samples and copies out at most one packet.
 * Resampling and picture calls map onto swresample contexts and onto imgutils with alignment 1.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// The FFmpeg 0.5-era API that the FFmpeg52 callers use, over the FFmpeg that is loaded (5.1:
    /// libavcodec 59, libavutil 57, libswscale 6, libswresample 4; FFmpeg52.dll.config maps the names).
    /// Structs are the 5.1 layouts (LP64), declaring only the fields the callers touch; functions that
    /// 5.1 no longer has are written here over the 5.1 calls (send/receive, swresample, imgutils).
    /// </summary>
    public static unsafe class FFmpeg52
    {
        const string avcodec = "avcodec", avutil = "avutil", swscale = "swscale", swresample = "swresample";
        /// <summary>
        /// These are results of the send/receive calls: EAGAIN means the other side of the codec
        /// must be called first, and AVERROR_EOF means the codec is drained.
        /// </summary>
        const int EAGAIN = -11, AVERROR_EOF = -0x20464f45;

        /// <summary>Serialises opening and closing of codecs.</summary>
        public static readonly AutoResetEvent CodecLock = new AutoResetEvent(true);
        public static int CodecLockTimeout = 10000;

        public enum CodecID
        {
            /// <summary>
            /// The ids go straight to avcodec_find_decoder and avcodec_find_encoder, so they must
            /// keep 5.1's numbering.
            /// </summary>
            CODEC_ID_NONE = 0, CODEC_ID_FLV1 = 21,
            CODEC_ID_PCM_S16LE = 0x10000, CODEC_ID_PCM_S16BE = 0x10001, CODEC_ID_PCM_MULAW = 0x10006, CODEC_ID_PCM_ALAW = 0x10007,
            CODEC_ID_ADPCM_G726 = 0x1100b, CODEC_ID_MP2 = 0x15000, CODEC_ID_MP3 = 0x15001, CODEC_ID_AAC = 0x15002,
        }

        /// <summary>Pixel formats under their 0.5 names, with the values of 5.1.</summary>
        public enum PixelFormat
        {
            PIX_FMT_NONE = -1, PIX_FMT_YUV420P = 0, PIX_FMT_YUYV422 = 1, PIX_FMT_RGB24 = 2, PIX_FMT_BGR24 = 3,
            /// <summary>
            /// RGB32 shares 28 with BGRA because the native-order RGB32 is BGRA in memory on a
            /// little-endian machine.
            /// </summary>
            PIX_FMT_UYVY422 = 15, PIX_FMT_ABGR = 27, PIX_FMT_BGRA = 28, PIX_FMT_RGB32 = 28,
        }

        public enum AVSampleFormat
        {
            /// <summary>
            /// Counting from NONE = -1 gives U8 = 0 up to S64P = 11, the order libavutil uses.
            /// </summary>
            AV_SAMPLE_FMT_NONE = -1, AV_SAMPLE_FMT_U8, AV_SAMPLE_FMT_S16, AV_SAMPLE_FMT_S32, AV_SAMPLE_FMT_FLT, AV_SAMPLE_FMT_DBL,
            AV_SAMPLE_FMT_U8P, AV_SAMPLE_FMT_S16P, AV_SAMPLE_FMT_S32P, AV_SAMPLE_FMT_FLTP, AV_SAMPLE_FMT_DBLP,
            AV_SAMPLE_FMT_S64, AV_SAMPLE_FMT_S64P,
        }

        public enum AVMediaType { AVMEDIA_TYPE_VIDEO = 0, AVMEDIA_TYPE_AUDIO = 1 }

        public struct AVRational { public int num; public int den; }

        /// <summary>0.5's rtp_callback(avctx, data, size, mb_nb).</summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void RtpCallback(IntPtr avctx, IntPtr data, int size, int mb_nb);

        /// <summary>
        /// Only the declared offsets are read or written through a pointer to the context; the rest
        /// of the 944 bytes belongs to libavcodec.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 944)]
        public struct AVCodecContext
        {
            [FieldOffset(12)] public AVMediaType codec_type;
            [FieldOffset(24)] public CodecID codec_id;
            [FieldOffset(28)] public uint codec_tag;
            /// <summary>
            /// Private; it is reached only through rtp_callback.
            /// </summary>
            [FieldOffset(48)] IntPtr opaque;
            [FieldOffset(56)] public long bit_rate;
            [FieldOffset(88)] public IntPtr extradata;
            [FieldOffset(96)] public int extradata_size;
            [FieldOffset(100)] public AVRational time_base;
            [FieldOffset(116)] public int width;
            [FieldOffset(120)] public int height;
            [FieldOffset(124)] public int coded_width;
            [FieldOffset(128)] public int coded_height;
            [FieldOffset(136)] public PixelFormat pix_fmt;
            [FieldOffset(216)] public AVRational sample_aspect_ratio;
            [FieldOffset(352)] public int sample_rate;
            [FieldOffset(356)] public int channels;
            [FieldOffset(360)] public AVSampleFormat sample_fmt;
            [FieldOffset(364)] public int frame_size;
            [FieldOffset(372)] public int block_align;
            [FieldOffset(624)] public int bits_per_coded_sample;

            /// <summary>5.1 dropped rtp_callback (only 0.5's MPEG video encoders called it); the callback is kept in the user field opaque.</summary>
            public RtpCallback rtp_callback
            {
                get => opaque == IntPtr.Zero ? null : Marshal.GetDelegateForFunctionPointer<RtpCallback>(opaque);
                // The function pointer does not keep the delegate alive, so the caller must hold
                // its own reference for as long as the context holds the pointer.
                set => opaque = value == null ? IntPtr.Zero : Marshal.GetFunctionPointerForDelegate(value);
            }

            /// <summary>5.1 attaches no coded frame to a context.</summary>
            public IntPtr coded_frame => IntPtr.Zero;
        }

        /// <summary>The head of the 5.1 AVFrame: data[8] and linesize[8].</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct AVPicture
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public IntPtr[] data;
            /// <summary>
            /// linesize starts at byte 64, after eight 8-byte pointers, which is the offset
            /// avpicture_fill passes as the linesize array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public int[] linesize;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct AVFrame
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public IntPtr[] data;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)] public int[] linesize;
        }

        /// <summary>
        /// Only data and size are declared; the wrappers set them on packets from av_packet_alloc
        /// or read them from packets that libavcodec filled.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 104)]
        public struct AVPacket
        {
            [FieldOffset(24)] public IntPtr data;
            [FieldOffset(32)] public int size;
        }

        /// <summary>5.1 registers its codecs itself; this loads libavcodec.</summary>
        public static void Init() => avcodec_version();

        /// <summary>
        /// Both find calls return IntPtr.Zero when no codec for the id is built in.
        /// </summary>
        public static IntPtr GetDecoder(CodecID id) => avcodec_find_decoder(id);
        public static IntPtr GetEncoder(CodecID id) => avcodec_find_encoder(id);

        /// <summary>
        /// A null codec gives a context with generic defaults that is not tied to any codec.
        /// </summary>
        public static IntPtr avcodec_alloc_context() => avcodec_alloc_context3(IntPtr.Zero);

        /// <summary>avcodec_alloc_context already applied the defaults (5.1 has no separate call).</summary>
        public static void avcodec_get_context_defaults(IntPtr avctx) { }

        /// <summary>
        /// No options dictionary is passed, so only the fields already set on the context configure
        /// the codec.
        /// </summary>
        public static int avcodec_open(IntPtr avctx, IntPtr codec) => avcodec_open2(avctx, codec, IntPtr.Zero);

        public static IntPtr avcodec_alloc_frame() => av_frame_alloc();

        public static int avcodec_decode_video(IntPtr avctx, IntPtr picture, ref int got_picture_ptr, IntPtr buf, int buf_size)
        {
            // The temporary packet has no buffer reference, so freeing it in finally releases only
            // the packet and leaves buf with the caller.
            IntPtr pkt = av_packet_alloc();
            try
            {
                ((AVPacket*)pkt)->data = buf;
                ((AVPacket*)pkt)->size = buf_size;
                return avcodec_decode_video2(avctx, picture, ref got_picture_ptr, pkt);
            }
            finally { av_packet_free(ref pkt); }
        }

        /// <summary>Decodes one packet; returns the bytes used, got_picture_ptr is 1 when a picture came out.</summary>
        public static int avcodec_decode_video2(IntPtr avctx, IntPtr picture, ref int got_picture_ptr, IntPtr avpkt)
        {
            got_picture_ptr = 0;
            int ret = avcodec_send_packet(avctx, avpkt);
            // EAGAIN from the send is not treated as an error: a decoded frame is waiting, and the
            // receive below takes it.
            if (ret < 0 && ret != EAGAIN) return ret;
            // At most one frame is taken per call.
            ret = avcodec_receive_frame(avctx, picture);
            if (ret == 0) got_picture_ptr = 1;
            else if (ret != EAGAIN && ret != AVERROR_EOF) return ret;
            // The whole packet is reported as used whether or not a picture came out. For example,
            // a 4096-byte packet returns 4096 with got_picture_ptr 0 while the decoder buffers.
            return ((AVPacket*)avpkt)->size;
        }

        /// <summary>Decodes one packet into interleaved signed 16-bit samples; frame_size_ptr holds the buffer size
        /// on entry and the bytes written on return.</summary>
        public static int avcodec_decode_audio3(IntPtr avctx, IntPtr samples, ref int frame_size_ptr, IntPtr avpkt)
        {
            // capacity is the caller's buffer size in bytes; from here on frame_size_ptr counts
            // the bytes written so far.
            int capacity = frame_size_ptr;
            frame_size_ptr = 0;
            int ret = avcodec_send_packet(avctx, avpkt);
            // Here any negative send result, EAGAIN included, is returned at once.
            if (ret < 0) return ret;
            IntPtr frame = av_frame_alloc();
            try
            {
                var ctx = (AVCodecContext*)avctx;
                // Every frame this packet yields is appended after the previous one.
                while (avcodec_receive_frame(avctx, frame) == 0)
                {
                    // Offsets 112 and 116 are where FFmpeg57.AVFrame places nb_samples and format.
                    int n = *(int*)((byte*)frame + 112), format = *(int*)((byte*)frame + 116);
                    // Each sample takes two bytes per channel; for example, 1024 samples in stereo
                    // take 4096 bytes.
                    int bytes = n * ctx->channels * 2;
                    // On overflow -1 is returned, and frame_size_ptr still counts only the frames
                    // copied before it.
                    if (frame_size_ptr + bytes > capacity) return -1;
                    byte* dst = (byte*)samples + frame_size_ptr;
                    // S16 is already interleaved, so data[0], the frame's first pointer, is copied
                    // as is.
                    if (format == (int)AVSampleFormat.AV_SAMPLE_FMT_S16)
                        Buffer.MemoryCopy(*(void**)frame, dst, bytes, bytes);
                    else
                    {
                        // Other formats get a context that keeps the layout and the rate and
                        // changes only the sample format; it is built and freed for each frame.
                        long layout = av_get_default_channel_layout(ctx->channels);
                        IntPtr swr = swr_alloc_set_opts(IntPtr.Zero, layout, AVSampleFormat.AV_SAMPLE_FMT_S16, ctx->sample_rate,
                            layout, (AVSampleFormat)format, ctx->sample_rate, 0, IntPtr.Zero);
                        try
                        {
                            // The input planes come from the pointer array at offset 96. The
                            // output is the single interleaved buffer dst, with room for n samples
                            // because the rates match.
                            if ((ret = swr_init(swr)) < 0 || (ret = swr_convert(swr, &dst, n, *(byte***)((byte*)frame + 96), n)) < 0) return ret;
                        }
                        finally { swr_free(ref swr); }
                    }
                    frame_size_ptr += bytes;
                }
            }
            finally { av_frame_free(ref frame); }
            // As with video, the whole packet is reported as used.
            return ((AVPacket*)avpkt)->size;
        }

        /// <summary>Encodes signed 16-bit samples into buf and returns the bytes written. As in 0.5, a codec with
        /// frame_size takes frame_size samples per channel; the others take buf_size bytes of output worth.</summary>
        public static int avcodec_encode_audio(IntPtr avctx, IntPtr buf, int buf_size, IntPtr samples)
        {
            var ctx = (AVCodecContext*)avctx;
            IntPtr frame = av_frame_alloc(), pkt = av_packet_alloc();
            try
            {
                // The frame fields are written at the FFmpeg57.AVFrame offsets of nb_samples
                // (112), format (116), sample_rate (208) and channels (380), and data[0] points
                // straight at the caller's samples.
                byte* f = (byte*)frame;
                // Max keeps the divisor at least 1 when the codec reports fewer than 8 bits or
                // none. For example, with frame_size 0, PCM_MULAW at 8 bits, mono and buf_size
                // 160, the frame holds 160 samples.
                int bytesPerSample = Math.Max(1, av_get_bits_per_sample(ctx->codec_id) / 8);
                *(int*)(f + 112) = ctx->frame_size > 1 ? ctx->frame_size : buf_size / bytesPerSample / ctx->channels;
                *(int*)(f + 116) = (int)ctx->sample_fmt;
                *(int*)(f + 208) = ctx->sample_rate;
                *(int*)(f + 380) = ctx->channels;
                *(IntPtr*)f = samples;
                int ret = avcodec_send_frame(avctx, frame);
                if (ret < 0) return ret;
                ret = avcodec_receive_packet(avctx, pkt);
                // EAGAIN means the encoder is still buffering input, and it is reported as 0 bytes
                // written.
                if (ret == EAGAIN) return 0;
                if (ret < 0) return ret;
                var p = (AVPacket*)pkt;
                // Only one packet is copied out per call; any further packets stay in the encoder
                // for later calls.
                Buffer.MemoryCopy((void*)p->data, (void*)buf, p->size, p->size);
                return p->size;
            }
            finally { av_frame_free(ref frame); av_packet_free(ref pkt); }
        }

        /// <summary>
        /// Bytes are multiplied by 8, so S16 gives 16.
        /// </summary>
        public static int av_get_bits_per_sample_format(AVSampleFormat sample_fmt) => av_get_bytes_per_sample(sample_fmt) * 8;

        /// <summary>0.5's audio resampler, as a libswresample context.</summary>
        public static IntPtr av_audio_resample_init(int output_channels, int input_channels, int output_rate, int input_rate,
            AVSampleFormat sample_fmt_out, AVSampleFormat sample_fmt_in, int filter_length, int log2_phase_count, int linear, double cutoff)
        {
            // Channel counts become their default layouts, so 2 gives the stereo mask.
            IntPtr swr = swr_alloc_set_opts(IntPtr.Zero, av_get_default_channel_layout(output_channels), sample_fmt_out, output_rate,
                av_get_default_channel_layout(input_channels), sample_fmt_in, input_rate, 0, IntPtr.Zero);
            // The 0.5 arguments are carried over as options: filter_length as filter_size,
            // log2_phase_count as phase_shift, linear as linear_interp and cutoff as cutoff.
            av_opt_set_int(swr, "filter_size", filter_length, 0);
            av_opt_set_int(swr, "phase_shift", log2_phase_count, 0);
            av_opt_set_int(swr, "linear_interp", linear, 0);
            av_opt_set_double(swr, "cutoff", cutoff, 0);
            // On init failure swr_free frees the context and zeroes swr, so IntPtr.Zero is
            // returned.
            if (swr_init(swr) < 0) swr_free(ref swr);
            return swr;
        }

        /// <summary>Resamples nb_samples input samples per channel; returns the output samples per channel.</summary>
        public static int audio_resample(IntPtr s, IntPtr output, IntPtr input, int nb_samples)
        {
            byte* o = (byte*)output, i = (byte*)input;
            // Output room comes from swr_get_out_samples. For example, 160 input samples going
            // from 8000 to 16000 Hz allow about 320 plus anything buffered. Each side passes a
            // single buffer pointer, as packed formats use.
            return swr_convert(s, &o, swr_get_out_samples(s, nb_samples), &i, nb_samples);
        }

        /// <summary>
        /// s is a copy, so the caller's handle is not cleared and must not be used afterwards.
        /// </summary>
        public static void audio_resample_close(IntPtr s) => swr_free(ref s);

        /// <summary>Points the picture's planes into ptr (no line padding); returns the picture size.</summary>
        public static int avpicture_fill(IntPtr picture, IntPtr ptr, int pix_fmt, int width, int height)
            => av_image_fill_arrays((byte**)picture, (int*)((byte*)picture + 64), (byte*)ptr, pix_fmt, width, height, 1);

        /// <summary>
        /// Alignment 1 means no row padding; for example, YUV420P at 640x480 gives 460800 bytes.
        /// </summary>
        public static int avpicture_get_size(int pix_fmt, int width, int height) => av_image_get_buffer_size(pix_fmt, width, height, 1);

        [DllImport(avcodec)] static extern uint avcodec_version();
        [DllImport(avcodec)] static extern IntPtr avcodec_find_decoder(CodecID id);
        [DllImport(avcodec)] static extern IntPtr avcodec_find_encoder(CodecID id);
        [DllImport(avcodec)] static extern IntPtr avcodec_alloc_context3(IntPtr codec);
        [DllImport(avcodec)] static extern int avcodec_open2(IntPtr avctx, IntPtr codec, IntPtr options);
        [DllImport(avcodec)] public static extern int avcodec_close(IntPtr avctx);
        [DllImport(avcodec)] public static extern void avcodec_flush_buffers(IntPtr avctx);
        [DllImport(avcodec)] static extern int avcodec_send_packet(IntPtr avctx, IntPtr avpkt);
        [DllImport(avcodec)] static extern int avcodec_receive_frame(IntPtr avctx, IntPtr frame);
        [DllImport(avcodec)] static extern int avcodec_send_frame(IntPtr avctx, IntPtr frame);
        [DllImport(avcodec)] static extern int avcodec_receive_packet(IntPtr avctx, IntPtr avpkt);
        [DllImport(avcodec)] static extern int av_get_bits_per_sample(CodecID codec_id);
        [DllImport(avcodec)] static extern IntPtr av_packet_alloc();
        [DllImport(avcodec)] static extern void av_packet_free(ref IntPtr pkt);
        [DllImport(avcodec)] public static extern void av_init_packet(IntPtr pkt);

        [DllImport(avutil)] static extern IntPtr av_frame_alloc();
        [DllImport(avutil)] static extern void av_frame_free(ref IntPtr frame);
        [DllImport(avutil)] public static extern void av_free(IntPtr ptr);
        [DllImport(avutil)] public static extern void av_freep(IntPtr ptr);
        [DllImport(avutil)] static extern int av_get_bytes_per_sample(AVSampleFormat sample_fmt);
        [DllImport(avutil)] static extern long av_get_default_channel_layout(int nb_channels);
        [DllImport(avutil)] static extern int av_opt_set_int(IntPtr obj, string name, long val, int search_flags);
        [DllImport(avutil)] static extern int av_opt_set_double(IntPtr obj, string name, double val, int search_flags);
        [DllImport(avutil)] static extern int av_image_fill_arrays(byte** dst_data, int* dst_linesize, byte* src, int pix_fmt, int width, int height, int align);
        [DllImport(avutil)] static extern int av_image_get_buffer_size(int pix_fmt, int width, int height, int align);

        /// <summary>
        /// Channel layouts are 64-bit masks, hence long.
        /// </summary>
        [DllImport(swresample)] static extern IntPtr swr_alloc_set_opts(IntPtr s, long out_ch_layout, AVSampleFormat out_sample_fmt, int out_sample_rate,
            long in_ch_layout, AVSampleFormat in_sample_fmt, int in_sample_rate, int log_offset, IntPtr log_ctx);
        [DllImport(swresample)] static extern int swr_init(IntPtr s);
        [DllImport(swresample)] static extern int swr_convert(IntPtr s, byte** @out, int out_count, byte** @in, int in_count);
        [DllImport(swresample)] static extern int swr_get_out_samples(IntPtr s, int in_samples);
        [DllImport(swresample)] static extern void swr_free(ref IntPtr s);

        /// <summary>
        /// Format arguments are plain ints, so PixelFormat values are cast.
        /// </summary>
        [DllImport(swscale)] public static extern IntPtr sws_getContext(int srcW, int srcH, int srcFormat, int dstW, int dstH, int dstFormat,
            int flags, IntPtr srcFilter, IntPtr dstFilter, IntPtr param);
        /// <summary>
        /// srcSlice and dst are pointers to plane-pointer arrays such as AVPicture.data; the
        /// strides are passed as managed arrays.
        /// </summary>
        [DllImport(swscale)] public static extern int sws_scale(IntPtr c, IntPtr srcSlice, int[] srcStride, int srcSliceY, int srcSliceH, IntPtr dst, int[] dstStride);
        [DllImport(swscale)] public static extern void sws_freeContext(IntPtr swsContext);
    }
}
