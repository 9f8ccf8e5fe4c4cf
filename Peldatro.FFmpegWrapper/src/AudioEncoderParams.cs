/*
 * Holds the settings used to build an audio encoder: format, sample rate, bitrate, channels and
 * extra data. Unlike the decoder settings, there is no bits-per-sample value. The values come from
 * explicit arguments, AudioVideoStreamParameters, StreamInfo, a WaveFormatEx, or the output side
 * of a pipe's parameters.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;

namespace Peldatro.FFmpegWrapper
{
    public class AudioEncoderParams
    {
        public StreamFormat Format { get; set; }
        public int SampleRate { get; set; }
        public int Bitrate { get; set; }
        public int Channels { get; set; }
        public byte[] Extradata { get; set; }


        public AudioEncoderParams(StreamFormat format, int sampleRate, int bitrate, int channels, byte[] extradata = null)
        {
            this.Format = format;
            this.SampleRate = sampleRate;
            this.Bitrate = bitrate;
            this.Channels = channels;
            this.Extradata = extradata;
        }
        public AudioEncoderParams(AudioVideoStreamParameters avsParams)
        {
            this.Format = avsParams.audioFormat;
            this.SampleRate = avsParams.audioSamplesPerSec;
            this.Bitrate = avsParams.audioBitrate;
            this.Channels = avsParams.audioChannels;
            this.Extradata = avsParams.audioCodecExtraData;
        }
        public AudioEncoderParams(StreamInfo streamInfo)
        {
            this.Format = streamInfo.AudioFormat;
            this.SampleRate = streamInfo.AudioSamplesPerSec;
            this.Bitrate = (int)streamInfo.AudioBitrate;
            this.Channels = streamInfo.AudioChannels;
            this.Extradata = streamInfo.AudioCodecExtraData;
        }
        /// <summary>
        /// Bitrate is rate × bits × channels; for example, 16000 × 16 × 2 gives 512000. Extradata
        /// stays null.
        /// </summary>
        public AudioEncoderParams(StreamFormat streamFormat, WaveFormatEx waveFormat)
        {
            this.Format = streamFormat;
            this.SampleRate = waveFormat.nSamplesPerSec;
            this.Bitrate = waveFormat.nSamplesPerSec * waveFormat.wBitsPerSample * waveFormat.nChannels;
            this.Channels = waveFormat.nChannels;
        }
        /// <summary>
        /// This uses the pipe's outStreamInfo, the side being encoded.
        /// </summary>
        public AudioEncoderParams(PrepareAudioPipeParameters pipeParams) : this(pipeParams.outStreamInfo) { }
    }
}
