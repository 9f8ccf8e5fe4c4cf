/*
 * Sets up the writer before any frames are written. It allocates the video and audio packets and,
 * for each stream whose file format differs from the source format, opens the file's encoder codec
 * and builds a decoder and encoder so that stream can be transcoded. Audio also gets a 16-bit
 * resampler when rate or channels differ, plus an unmanaged staging block. The output is then
 * opened and its header written, and only after that are isFileOpen and the video time base set.
 */
using System;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    public partial class FFmpegFileWriter
    {
        // 1 s of 16-bit stereo 48 kHz: the most the audio queue hands to the encoder at once
        private const int AUDIO_BUFFER_SIZE = 192000;

        /// <summary>
        /// Prepares the writing: the packets, a decoder and encoder for each stream whose file codec
        /// differs from the source one, then opens the file and writes its header.
        /// </summary>
        private unsafe void Init()
        {
            videoPacket = FFmpeg57.av_packet_alloc();
            audioPacket = FFmpeg57.av_packet_alloc();

            if (formatContext.VideoStream != null && formatContext.VideoFormat != audioVideoParameters.videoFormat)
            {
                formatContext.OpenVideoEncoderCodec();
                videoDecoder = new VideoDecoder57(audioVideoParameters.videoFormat, audioVideoParameters.videoWidth, audioVideoParameters.videoHeight,
                    CommonPixelFormat.YUV420P, audioVideoParameters.VideoCodecExtraData);
                videoEncoder = new VideoEncoder57(formatContext.VideoCodecContext);
            }

            if (formatContext.AudioStream != null && formatContext.AudioFormat != audioVideoParameters.audioFormat)
            {
                formatContext.OpenAudioEncoderCodec();
                audioDecoder = new AudioDecoder57(audioVideoParameters.audioFormat, audioVideoParameters.audioSamplesPerSec,
                    audioVideoParameters.audioBitsPerSample, audioVideoParameters.audioChannels, audioVideoParameters.audioBitrate, audioVideoParameters.AudioCodecExtraData);
                audioEncoder = new AudioEncoder57(formatContext.AudioCodecContext);
                // A resampler is added only when the encoder's rate or channel count differs from
                // the decoder's; both sides stay 16-bit signed, so only rate and channels change.
                if (audioEncoder.SampleRate != audioDecoder.SampleRate || audioEncoder.Channels != audioDecoder.Channels)
                    audioResampler = new AudioResampler57(audioDecoder.Channels, audioEncoder.Channels, audioDecoder.SampleRate, audioEncoder.SampleRate,
                        FFmpeg57.AVSampleFormat.AV_SAMPLE_FMT_S16, FFmpeg57.AVSampleFormat.AV_SAMPLE_FMT_S16);
                encodeBitsPerSample = 16;
                bufferPtr = Marshal.AllocHGlobal(AUDIO_BUFFER_SIZE);
            }

            var context = formatContext.FormatContext;
            // Formats flagged AVFMT_NOFILE manage their own output, so no I/O context is opened
            // for them; an open failure throws before the header is written.
            if (!context->oformat->flags.HasFlag(FFmpeg57.AVFmtFlags.AVFMT_NOFILE) &&
                FFmpeg57.avio_open(&context->pb, fileName, FFmpeg57.AVIO_FLAG_WRITE) < 0)
                throw new TargetFileOpenException(fileName);

            if (FFmpeg57.avformat_write_header(context, null) < 0)
                throw new TargetFileOpenException(fileName);
            isFileOpen = true;

            // Read after avformat_write_header, which may change the time base the muxer uses for
            // the stream.
            if (formatContext.VideoStream != null)
                videoStreamTimeBase = formatContext.VideoStream->time_base;
        }
    }
}
