/*
 * Describes a video and audio stream pair as a serializable value type. It can be filled from a
 * StreamInfo, from explicit values, or from a resolution plus a WaveFormatEx. WaveFormat rebuilds
 * a WaveFormatEx from the audio fields. The == operator, Equals and GetHashCode all use the same
 * eleven fields. The format tag, samples per frame and both extra data arrays play no part in
 * equality.
 */
using System;
using Peldatro.CameraStream;
using Peldatro.AudioVideoFormats;

namespace Peldatro.FFmpegWrapper
{
    [Serializable]
    public struct AudioVideoParameters
    {
        public StreamFormat videoFormat;
        public int videoHeight;
        public int videoWidth;
        public int videoBitCount;
        public int videoFrameRate;
        public int videoBitrate;

        public StreamFormat audioFormat;
        public AudioFormatTag audioFormatTag;
        public int audioChannels;
        public int audioSamplesPerSec;
        public int audioBitsPerSample;
        public int audioBitrate;
        public int audioSamplesPerFrame;

        /// <summary>
        /// The extra data arrays sit behind properties. They are excluded from comparison and
        /// hashing, so two values that differ only in extra data count as equal.
        /// </summary>
        private byte[] videoCodecExtraData;
        private byte[] audioCodecExtraData;


        public WaveFormatEx WaveFormat
        {
            get
            {
                WaveFormatEx result = new WaveFormatEx();
                result.wFormatTag = this.audioFormatTag;
                result.nSamplesPerSec = this.audioSamplesPerSec;
                result.wBitsPerSample = (short)this.audioBitsPerSample;
                result.nChannels = (short)this.audioChannels;
                // Block alignment is bytes per sample, rounded up, times channels. For example, 12
                // bits and 2 channels give Ceiling(1.5) × 2 = 4. Zero bits give 0.
                result.nBlockAlign = (short)(Math.Ceiling(result.wBitsPerSample / 8.0) * result.nChannels);

                return result;
            }
        }

        public byte[] VideoCodecExtraData
        {
            get
            {
                return this.videoCodecExtraData;
            }
            set
            {
                this.videoCodecExtraData = value;
            }
        }
        public byte[] AudioCodecExtraData
        {
            get
            {
                return this.audioCodecExtraData;
            }
            set
            {
                this.audioCodecExtraData = value;
            }
        }


        /// <summary>
        /// The audio channel count, rate, bits and tag are taken from GetWaveFormat rather than
        /// directly from StreamInfo. Fps is rounded, so 29.97 becomes 30. Both extra data arrays
        /// start as null.
        /// </summary>
        public AudioVideoParameters(StreamInfo streamInfo)
        {
            this.videoFormat = streamInfo.VideoFormat;
            this.videoHeight = streamInfo.Resolution.Height;
            this.videoWidth = streamInfo.Resolution.Width;
            this.videoBitCount = 0; // do not needed
            this.videoFrameRate = (int)Math.Round(streamInfo.Fps);
            this.videoBitrate = (int)streamInfo.VideoBitrate;
            this.videoCodecExtraData = null;

            this.audioFormat = streamInfo.AudioFormat;
            this.audioBitrate = (int)streamInfo.AudioBitrate;
            this.audioCodecExtraData = null;
            this.audioSamplesPerFrame = 0;
   
            WaveFormatEx wf = streamInfo.GetWaveFormat();
            this.audioFormatTag = wf.wFormatTag;
            this.audioChannels =  wf.nChannels;
            this.audioSamplesPerSec = wf.nSamplesPerSec;
            this.audioBitsPerSample = wf.wBitsPerSample;
        }

        /// <summary>
        /// The frame rate and bit count are zero here. The audio format tag is unknown and bits per
        /// sample is 0, so WaveFormat yields a block align of 0.
        /// </summary>
        public AudioVideoParameters(StreamFormat videoFormat, int videoWidth, int videoHeight, StreamFormat audioFormat, int audioChannels, int audioSamplesPerSec, int audioBitrate, int videoBitrate = 0)
        {
            this.videoFormat = videoFormat;
            this.videoWidth = videoWidth;
            this.videoHeight = videoHeight;
            this.videoBitCount = this.videoFrameRate = 0;
            this.videoBitrate = videoBitrate;
            this.videoCodecExtraData = null;

            this.audioFormat = audioFormat;
            this.audioChannels = audioChannels;
            this.audioSamplesPerSec = audioSamplesPerSec;
            this.audioBitrate = audioBitrate;
            this.audioFormatTag = AudioFormatTag.WAVE_FORMAT_UNKNOWN;
            this.audioBitsPerSample = 0;
            this.audioCodecExtraData = null;
            this.audioSamplesPerFrame = 0;
        }

        /// <summary>
        /// A null waveFormat leaves every audio wave field at zero and marks the tag as unknown.
        /// </summary>
        public AudioVideoParameters(StreamFormat videoFormat, VideoResolution videoResolution, int videoBitCount, int videoFrameRate,
            StreamFormat audioFormat, WaveFormatEx waveFormat, int audioBitrate, int videoBitrate = 0)
        {
            this.videoFormat = videoFormat;
            this.videoHeight = videoResolution.Height;
            this.videoWidth = videoResolution.Width;
            this.videoBitCount = videoBitCount;
            this.videoFrameRate = videoFrameRate;
            this.videoBitrate = videoBitrate;
            this.videoCodecExtraData = null;

            this.audioFormat = audioFormat;
            if (waveFormat != null)
            {
                this.audioFormatTag = waveFormat.wFormatTag;
                this.audioChannels = waveFormat.nChannels;
                this.audioSamplesPerSec = waveFormat.nSamplesPerSec;
                this.audioBitsPerSample = waveFormat.wBitsPerSample;
            }
            else
            {
                this.audioFormatTag = AudioFormatTag.WAVE_FORMAT_UNKNOWN;
                this.audioChannels = this.audioSamplesPerSec = this.audioBitsPerSample = 0;
            }
            this.audioBitrate = audioBitrate;
            this.audioCodecExtraData = null;
            this.audioSamplesPerFrame = 0;
        }


        /// <summary>
        /// The comparison covers eleven fields: five video layout fields, both bitrates, the audio
        /// format, channels, rate and bits. audioFormatTag, audioSamplesPerFrame and the extra data
        /// are not compared.
        /// </summary>
        public static bool operator == (AudioVideoParameters left, AudioVideoParameters right)
        {
            if (object.Equals(left, null) || object.Equals(right, null))
            {
                return object.Equals(left, right);
            }

            return 
                left.videoFormat == right.videoFormat && 
                left.videoHeight == right.videoHeight && 
                left.videoWidth == right.videoWidth && 
                left.videoBitCount == right.videoBitCount && 
                left.videoFrameRate == right.videoFrameRate && 

                left.audioFormat == right.audioFormat && 
                left.audioChannels == right.audioChannels && 
                left.audioSamplesPerSec == right.audioSamplesPerSec && 
                left.audioBitsPerSample == right.audioBitsPerSample && 
                left.audioBitrate == right.audioBitrate && 
                left.videoBitrate == right.videoBitrate;
        }
        
        public static bool operator != (AudioVideoParameters left, AudioVideoParameters right)
        {
            return !(left == right);
        }


        /// <summary>
        /// The hash XORs the same eleven fields that == compares, so equal values hash alike. XOR
        /// ignores order, so 640×480 and 480×640 hash the same but are not equal.
        /// </summary>
        public override int GetHashCode()
        {
            return 
                this.videoFormat.GetHashCode() ^ 
                this.videoHeight.GetHashCode() ^ 
                this.videoWidth.GetHashCode() ^ 
                this.videoBitCount.GetHashCode() ^ 
                this.videoFrameRate.GetHashCode() ^ 
                this.videoBitrate.GetHashCode() ^ 
                this.audioFormat.GetHashCode() ^ 
                this.audioChannels.GetHashCode() ^ 
                this.audioSamplesPerSec.GetHashCode() ^ 
                this.audioBitsPerSample.GetHashCode() ^ 
                this.audioBitrate.GetHashCode();
        }
        /// <summary>
        /// Any object that is not an AudioVideoParameters falls through to ValueType.Equals, which
        /// returns false for a null or a different type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is AudioVideoParameters)
            {
                return this == (AudioVideoParameters)obj;
            }
            else
            {
                return base.Equals(obj);
            }
        }
    }
}
