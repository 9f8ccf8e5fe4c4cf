/*
 * Carries the settings an audio resampler needs: channel count, sample rate and sample format for
 * both the source and the destination side. Each convenience constructor reads only channels and
 * rate from some stream descriptor and hands them to the six-argument constructor, which stores
 * every value unchanged. Sample formats are never taken from the descriptors; they default to S16
 * on both sides unless the caller passes others. CodecFactory.CreateAudioResampler reads these six
 * properties to build the resampler.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using System;


namespace Peldatro.FFmpegWrapper
{
    public class AudioResamplerParams
    {
        public Int32 SrcChannels { get; set; }
        public Int32 DstChannels { get; set; }
        public Int32 SrcSamplesPerSec { get; set; }
        public Int32 DstSamplesPerSec { get; set; }
        public CommonSampleFormat SrcSampleFormat { get; set; }
        public CommonSampleFormat DstSampleFormat { get; set; }

        /// <summary>
        /// Every other constructor ends up here, directly or through another constructor, so this
        /// is the single place where the fields get assigned.
        /// </summary>
        public AudioResamplerParams(Int32 srcChannels, Int32 dstChannels, Int32 srcSamplesPerSec, Int32 dstSamplesPerSec, CommonSampleFormat srcSampleFormat, CommonSampleFormat dstSampleFormat)
        {
            SrcChannels = srcChannels;
            DstChannels = dstChannels;
            SrcSamplesPerSec = srcSamplesPerSec;
            DstSamplesPerSec = dstSamplesPerSec;
            SrcSampleFormat = srcSampleFormat;
            DstSampleFormat = dstSampleFormat;
        }

        /// <summary>
        /// Reads the lower-case audioChannels and audioSamplesPerSec members of each parameter
        /// object, with src feeding the Src* properties and dst feeding the Dst* properties.
        /// </summary>
        public AudioResamplerParams(AudioVideoStreamParameters srcAvsParams, AudioVideoStreamParameters dstAvsParams,
                                        CommonSampleFormat srcSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16,
                                        CommonSampleFormat dstSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16) :
                                        this(srcAvsParams.audioChannels, dstAvsParams.audioChannels, srcAvsParams.audioSamplesPerSec, dstAvsParams.audioSamplesPerSec, srcSampleFormat, dstSampleFormat)
        {

        }
        public AudioResamplerParams(StreamInfo srcStreamInfo, StreamInfo dstStreamInfo,
                                        CommonSampleFormat srcSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16,
                                        CommonSampleFormat dstSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16) :
                                        this(srcStreamInfo.AudioChannels, dstStreamInfo.AudioChannels, srcStreamInfo.AudioSamplesPerSec, dstStreamInfo.AudioSamplesPerSec, srcSampleFormat, dstSampleFormat)
        {

        }
        /// <summary>
        /// Only nChannels and nSamplesPerSec are read from each wave format, so a non-S16 layout
        /// must be passed explicitly as a sample format argument.
        /// </summary>
        public AudioResamplerParams(WaveFormatEx srcWaveFormat, WaveFormatEx dstWaveFormat,
                                        CommonSampleFormat srcSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16,
                                        CommonSampleFormat dstSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16) :
                                        this(srcWaveFormat.nChannels, dstWaveFormat.nChannels, srcWaveFormat.nSamplesPerSec, dstWaveFormat.nSamplesPerSec, srcSampleFormat, dstSampleFormat)
        {

        }
        /// <summary>
        /// Chains through the StreamInfo constructor, using inStreamInfo as the source and
        /// outStreamInfo as the destination.
        /// </summary>
        public AudioResamplerParams(PrepareAudioPipeParameters pipeParams,
                                        CommonSampleFormat srcSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16,
                                        CommonSampleFormat dstSampleFormat = CommonSampleFormat.AV_SAMPLE_FMT_S16) :
                                        this(pipeParams.inStreamInfo, pipeParams.outStreamInfo, srcSampleFormat, dstSampleFormat)
        {

        }
    }
}
