/*
 * Converts codec, pixel-format and sample-format enums in both directions between the FFmpeg57
 * binding and this library's format enums, as extension methods. Each method is a single switch
 * expression with no state, so calls can happen in any order. The codec and pixel methods map any
 * value outside their table to a "none" or UNKNOWN value. The sample-format methods throw instead.
 * The FFmpeg52 overloads at the end cast their argument to or from the FFmpeg57 enum and reuse the
 * FFmpeg57 tables, so each mapping is defined in only one place.
 */
using Peldatro.AudioVideoFormats;
using static Peldatro.FFmpegWrapper.FFmpeg57;

namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    /// Static holder for the conversion extensions; it keeps no state, so every method depends only
    /// on its argument.
    /// </summary>
    public static class ExtenderClass
    {
        /// <summary>
        /// Both AV_PIX_FMT_YUV420P and AV_PIX_FMT_YUVJ420P become YUV420P, so the two cannot be
        /// told apart afterwards. Only the YUVJ variant of 4:2:2 is listed, so AV_PIX_FMT_YUV422P
        /// falls to UNKNOWN. Any other format also returns UNKNOWN rather than throwing.
        /// </summary>
        public static CommonPixelFormat ToCommonPixelFormat(this AVPixelFormat format) =>
            format switch
            {
                AVPixelFormat.AV_PIX_FMT_YUV420P  => CommonPixelFormat.YUV420P,
                AVPixelFormat.AV_PIX_FMT_YUVJ420P => CommonPixelFormat.YUV420P,
                AVPixelFormat.AV_PIX_FMT_YUVJ422P => CommonPixelFormat.YUV422P,

                AVPixelFormat.AV_PIX_FMT_BGR24 => CommonPixelFormat.BGR24,
                AVPixelFormat.AV_PIX_FMT_RGB24 => CommonPixelFormat.RGB24,
                AVPixelFormat.AV_PIX_FMT_RGBA  => CommonPixelFormat.RGBA32,
                AVPixelFormat.AV_PIX_FMT_BGRA  => CommonPixelFormat.BGRA32,
                AVPixelFormat.AV_PIX_FMT_ARGB  => CommonPixelFormat.ARGB32,
                
                _ => CommonPixelFormat.UNKNOWN
            };
        
        /// <summary>
        /// Reverse of ToCommonPixelFormat, but not a full inverse. YUV420P returns
        /// AV_PIX_FMT_YUV420P, so AV_PIX_FMT_YUVJ420P → YUV420P → AV_PIX_FMT_YUV420P. YUV422P
        /// returns AV_PIX_FMT_YUVJ422P, which does round-trip. UNKNOWN and any unlisted value give
        /// AV_PIX_FMT_NONE.
        /// </summary>
        public static AVPixelFormat ToFFmpeg57PixelFormat(this CommonPixelFormat format) =>
            format switch
            {
                CommonPixelFormat.YUV420P => AVPixelFormat.AV_PIX_FMT_YUV420P,
                CommonPixelFormat.YUV422P => AVPixelFormat.AV_PIX_FMT_YUVJ422P,
                
                CommonPixelFormat.BGR24  => AVPixelFormat.AV_PIX_FMT_BGR24,
                CommonPixelFormat.RGB24  => AVPixelFormat.AV_PIX_FMT_RGB24,
                CommonPixelFormat.RGBA32  => AVPixelFormat.AV_PIX_FMT_RGBA,
                CommonPixelFormat.BGRA32  => AVPixelFormat.AV_PIX_FMT_BGRA,
                CommonPixelFormat.ARGB32 => AVPixelFormat.AV_PIX_FMT_ARGB,

                _ => AVPixelFormat.AV_PIX_FMT_NONE
            };

        /// <summary>
        /// Covers 24 stream formats, and ToStreamFormat holds exactly the same 24 pairs reversed,
        /// so each listed format survives a round trip. PCM is paired with AV_CODEC_ID_FIRST_AUDIO
        /// and AMR with AV_CODEC_ID_AMR_NB. Anything else yields AV_CODEC_ID_NONE. Keep this table
        /// and ToStreamFormat in step when adding an entry.
        /// </summary>
        public static AVCodecID ToFFmpeg57CodecID(this StreamFormat format) =>
            format switch
            {
                StreamFormat.AAC        => AVCodecID.AV_CODEC_ID_AAC,
                StreamFormat.AMR        => AVCodecID.AV_CODEC_ID_AMR_NB,
                StreamFormat.FLV1       => AVCodecID.AV_CODEC_ID_FLV1,
                StreamFormat.G726        => AVCodecID.AV_CODEC_ID_ADPCM_G726,
                StreamFormat.G726LITTLE => AVCodecID.AV_CODEC_ID_ADPCM_G726LE,
                StreamFormat.H263       => AVCodecID.AV_CODEC_ID_H263,
                StreamFormat.H264       => AVCodecID.AV_CODEC_ID_H264,
                StreamFormat.H265       => AVCodecID.AV_CODEC_ID_HEVC,
                StreamFormat.MJPEG      => AVCodecID.AV_CODEC_ID_MJPEG,
                StreamFormat.MP3        => AVCodecID.AV_CODEC_ID_MP3,
                StreamFormat.MPEG2      => AVCodecID.AV_CODEC_ID_MPEG2VIDEO,
                StreamFormat.MPEG4      => AVCodecID.AV_CODEC_ID_MPEG4,
                StreamFormat.PCMA   => AVCodecID.AV_CODEC_ID_PCM_ALAW,
                StreamFormat.PCMU  => AVCodecID.AV_CODEC_ID_PCM_MULAW,
                StreamFormat.PCM_S16BE  => AVCodecID.AV_CODEC_ID_PCM_S16BE,
                StreamFormat.PCM  => AVCodecID.AV_CODEC_ID_FIRST_AUDIO,
                StreamFormat.VP6        => AVCodecID.AV_CODEC_ID_VP6,
                StreamFormat.VP6F       => AVCodecID.AV_CODEC_ID_VP6F,
                StreamFormat.WMAV1      => AVCodecID.AV_CODEC_ID_WMAV1,
                StreamFormat.WMAV2      => AVCodecID.AV_CODEC_ID_WMAV2,
                StreamFormat.WMV1       => AVCodecID.AV_CODEC_ID_WMV1,
                StreamFormat.WMV2       => AVCodecID.AV_CODEC_ID_WMV2,
                StreamFormat.WVC1       => AVCodecID.AV_CODEC_ID_VC1,
                StreamFormat.G722       => AVCodecID.AV_CODEC_ID_ADPCM_G722,
                _                       => AVCodecID.AV_CODEC_ID_NONE,
            };
        
        /// <summary>
        /// Inverse of ToFFmpeg57CodecID over the same 24 pairs. AV_CODEC_ID_FIRST_AUDIO is read as
        /// PCM. AV_CODEC_ID_AMR_NB is the only AMR identifier recognised. Every other codec id,
        /// including ones FFmpeg can decode, returns StreamFormat.NONE, so callers should check for
        /// NONE.
        /// </summary>
        public static StreamFormat ToStreamFormat(this AVCodecID codecId) =>
            codecId switch
            {
                AVCodecID.AV_CODEC_ID_AAC        => StreamFormat.AAC,
                AVCodecID.AV_CODEC_ID_FLV1       => StreamFormat.FLV1,
                AVCodecID.AV_CODEC_ID_ADPCM_G726  => StreamFormat.G726,
                AVCodecID.AV_CODEC_ID_ADPCM_G726LE=> StreamFormat.G726LITTLE,
                AVCodecID.AV_CODEC_ID_H263       => StreamFormat.H263,
                AVCodecID.AV_CODEC_ID_H264       => StreamFormat.H264,
                AVCodecID.AV_CODEC_ID_HEVC       => StreamFormat.H265,
                AVCodecID.AV_CODEC_ID_MJPEG      => StreamFormat.MJPEG,
                AVCodecID.AV_CODEC_ID_MP3        => StreamFormat.MP3,
                AVCodecID.AV_CODEC_ID_MPEG2VIDEO => StreamFormat.MPEG2,
                AVCodecID.AV_CODEC_ID_MPEG4      => StreamFormat.MPEG4,
                AVCodecID.AV_CODEC_ID_PCM_ALAW   => StreamFormat.PCMA ,
                AVCodecID.AV_CODEC_ID_PCM_MULAW  => StreamFormat.PCMU ,
                AVCodecID.AV_CODEC_ID_VP6        => StreamFormat.VP6,
                AVCodecID.AV_CODEC_ID_VP6F       => StreamFormat.VP6F ,
                AVCodecID.AV_CODEC_ID_PCM_S16BE  => StreamFormat.PCM_S16BE,
                AVCodecID.AV_CODEC_ID_FIRST_AUDIO => StreamFormat.PCM,
                AVCodecID.AV_CODEC_ID_AMR_NB     => StreamFormat.AMR,
                AVCodecID.AV_CODEC_ID_WMAV1      => StreamFormat.WMAV1,
                AVCodecID.AV_CODEC_ID_WMAV2      => StreamFormat.WMAV2,
                AVCodecID.AV_CODEC_ID_WMV1       => StreamFormat.WMV1,
                AVCodecID.AV_CODEC_ID_WMV2       => StreamFormat.WMV2,
                AVCodecID.AV_CODEC_ID_VC1        => StreamFormat.WVC1,
                AVCodecID.AV_CODEC_ID_ADPCM_G722 => StreamFormat.G722,
                _                                => StreamFormat.NONE,
            };
        
        /// <summary>
        /// Maps each of the 13 listed sample formats one to one, with UNKNOWN going to
        /// AV_SAMPLE_FMT_NONE. Unlike the pixel and codec methods, a value outside the list throws
        /// EnumValueIsUnexpectedException instead of returning a "none" value. Adding a member to
        /// CommonSampleFormat therefore needs an arm here, or converting that member throws.
        /// </summary>
        public static AVSampleFormat ToFFmpeg57AVSampleFormat(this CommonSampleFormat format) =>
            format switch
            {
             
                CommonSampleFormat.U8       =>   AVSampleFormat.AV_SAMPLE_FMT_U8 , 
                CommonSampleFormat.AV_SAMPLE_FMT_S16      =>   AVSampleFormat.AV_SAMPLE_FMT_S16, 
                CommonSampleFormat.S32      =>   AVSampleFormat.AV_SAMPLE_FMT_S32, 
                CommonSampleFormat.S64      =>   AVSampleFormat.AV_SAMPLE_FMT_S64, 
                CommonSampleFormat.FLT      =>   AVSampleFormat.AV_SAMPLE_FMT_FLT, 
                CommonSampleFormat.DBL      =>   AVSampleFormat.AV_SAMPLE_FMT_DBL, 
                CommonSampleFormat.U8P      =>   AVSampleFormat.AV_SAMPLE_FMT_U8P, 
                CommonSampleFormat.S16P     =>   AVSampleFormat.AV_SAMPLE_FMT_S16P,
                CommonSampleFormat.S32P     =>   AVSampleFormat.AV_SAMPLE_FMT_S32P,
                CommonSampleFormat.S64P     =>   AVSampleFormat.AV_SAMPLE_FMT_S64P,
                CommonSampleFormat.FLTP     =>   AVSampleFormat.AV_SAMPLE_FMT_FLTP,
                CommonSampleFormat.DBLP     =>   AVSampleFormat.AV_SAMPLE_FMT_DBLP,
                CommonSampleFormat.UNKNOWN  =>   AVSampleFormat.AV_SAMPLE_FMT_NONE,
                _                           =>   throw new EnumValueIsUnexpectedException<CommonSampleFormat>(format)
            };
        /// <summary>
        /// Exact inverse of ToFFmpeg57AVSampleFormat over the same 13 pairs, so converting there
        /// and back returns the starting value. AV_SAMPLE_FMT_NONE becomes UNKNOWN. Any other
        /// sample format reported by FFmpeg throws
        /// EnumValueIsUnexpectedException&lt;AVSampleFormat&gt;.
        /// </summary>
        public static CommonSampleFormat ToCommonSampleFormat(this AVSampleFormat format) =>
            format switch
            {
                AVSampleFormat.AV_SAMPLE_FMT_U8      =>     CommonSampleFormat.U8     , 

                AVSampleFormat.AV_SAMPLE_FMT_S16     =>     CommonSampleFormat.AV_SAMPLE_FMT_S16    , 

                AVSampleFormat.AV_SAMPLE_FMT_S32     =>     CommonSampleFormat.S32    , 

                AVSampleFormat.AV_SAMPLE_FMT_S64     =>     CommonSampleFormat.S64    , 

                AVSampleFormat.AV_SAMPLE_FMT_FLT     =>     CommonSampleFormat.FLT    , 

                AVSampleFormat.AV_SAMPLE_FMT_DBL     =>     CommonSampleFormat.DBL    , 

                AVSampleFormat.AV_SAMPLE_FMT_U8P     =>     CommonSampleFormat.U8P    , 

                AVSampleFormat.AV_SAMPLE_FMT_S16P    =>     CommonSampleFormat.S16P   ,

                AVSampleFormat.AV_SAMPLE_FMT_S32P    =>     CommonSampleFormat.S32P   ,

                AVSampleFormat.AV_SAMPLE_FMT_S64P    =>     CommonSampleFormat.S64P   ,

                AVSampleFormat.AV_SAMPLE_FMT_FLTP    =>     CommonSampleFormat.FLTP   ,

                AVSampleFormat.AV_SAMPLE_FMT_DBLP    =>     CommonSampleFormat.DBLP   ,

                AVSampleFormat.AV_SAMPLE_FMT_NONE    =>     CommonSampleFormat.UNKNOWN,

                _                                    =>    throw new EnumValueIsUnexpectedException<AVSampleFormat>(format)
            };

        // FFmpeg52 carries the same values as FFmpeg57 (those of the loaded FFmpeg).
        public static StreamFormat ToStreamFormat(this FFmpeg52.CodecID codecId) => ((AVCodecID)codecId).ToStreamFormat();
        /// <summary>
        /// Converts through the FFmpeg57 table and then casts the result. A format with no entry
        /// therefore becomes AV_CODEC_ID_NONE reinterpreted as an FFmpeg52.CodecID.
        /// </summary>
        public static FFmpeg52.CodecID ToFFmpeg52CodecID(this StreamFormat format) => (FFmpeg52.CodecID)format.ToFFmpeg57CodecID();
        /// <summary>
        /// Casts to AVPixelFormat and reuses the FFmpeg57 table. The same collapsing applies: the
        /// YUVJ 4:2:0 value reads as YUV420P, and unlisted values read as UNKNOWN.
        /// </summary>
        public static CommonPixelFormat ToCommonPixelFormat(this FFmpeg52.PixelFormat format) => ((AVPixelFormat)format).ToCommonPixelFormat();
        /// <summary>
        /// Goes through ToFFmpeg57PixelFormat and casts the result. YUV422P therefore yields the
        /// YUVJ 4:2:2 value, and unknown formats yield AV_PIX_FMT_NONE's value as an
        /// FFmpeg52.PixelFormat.
        /// </summary>
        public static FFmpeg52.PixelFormat ToFFmpeg52PixelFormat(this CommonPixelFormat format) => (FFmpeg52.PixelFormat)format.ToFFmpeg57PixelFormat();
    }
}
