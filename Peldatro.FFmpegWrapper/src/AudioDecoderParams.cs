/*
 * Holds the settings used to build an audio decoder: format, sample rate, bits per sample,
 * channels, bitrate and codec extra data. The values can come from explicit arguments,
 * AudioVideoStreamParameters, StreamInfo, a WaveFormatEx, or the input side of a pipe's
 * parameters.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;

namespace Peldatro.FFmpegWrapper
{
    public class AudioDecoderParams
    {
        public StreamFormat Format { get; set; }
        public int SampleRate { get; set; }
        public int BitsPerSample { get; set; }
        public int Channels { get; set; }
        public int Bitrate { get; set; }
        public byte[] Extradata { get; set; }


        /// <summary>
        /// The argument order puts bitrate before channels, unlike the property order.
        /// </summary>
        public AudioDecoderParams(StreamFormat format, int sampleRate, int bitsPerSample, int bitrate, int channels, byte[] extradata = null)
        {
            this.Format = format;
            this.SampleRate = sampleRate;
            this.BitsPerSample = bitsPerSample;
            this.Bitrate = bitrate;
            this.Channels = channels;
            this.Extradata = extradata;
        }
        public AudioDecoderParams(AudioVideoStreamParameters avsParams)
        {
            this.Format = avsParams.audioFormat;
            this.SampleRate = avsParams.audioSamplesPerSec;
            this.BitsPerSample = avsParams.audioBitsPerSample;
            this.Bitrate = avsParams.audioBitrate;
            this.Channels = avsParams.audioChannels;
            this.Extradata = avsParams.audioCodecExtraData;
        }
        public AudioDecoderParams(StreamInfo streamInfo)
        {
            this.Format = streamInfo.AudioFormat;
            this.SampleRate = streamInfo.AudioSamplesPerSec;
            this.BitsPerSample = streamInfo.AudioBitsPerSample;
            this.Bitrate = (int)streamInfo.AudioBitrate;
            this.Channels = streamInfo.AudioChannels;
            this.Extradata = streamInfo.AudioCodecExtraData;
        }
        /// <summary>
        /// Bitrate is derived as rate × bits × channels; for example, 8000 × 16 × 1 gives 128000.
        /// Extradata stays null.
        /// </summary>
        public AudioDecoderParams(StreamFormat streamFormat, WaveFormatEx waveFormat)
        {
            this.Format = streamFormat;
            this.SampleRate = waveFormat.nSamplesPerSec;
            this.BitsPerSample = waveFormat.wBitsPerSample;
            this.Bitrate = waveFormat.nSamplesPerSec * waveFormat.wBitsPerSample * waveFormat.nChannels;
            this.Channels = waveFormat.nChannels;
        }
        /// <summary>
        /// This uses the pipe's inStreamInfo, the side being decoded.
        /// </summary>
        public AudioDecoderParams(PrepareAudioPipeParameters pipeParams) : this(pipeParams.inStreamInfo) { }
    }
}
