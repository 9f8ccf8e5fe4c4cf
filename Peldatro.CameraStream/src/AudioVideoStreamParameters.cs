/*
 * Holds one stream's video and audio settings as a serializable struct, builds a WAVEFORMATEX
 * audio header from them, and carries them in event arguments.
 */
using System;
using Peldatro.AudioVideoFormats;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Параметры видео- и аудиопотока для кодеков и файлов записи.
    /// </summary>
    [Serializable]
    public struct AudioVideoStreamParameters
    {
        public StreamFormat videoFormat;
        public int videoCompression;
        public int videoWidth;
        public int videoHeight;
        public int videoFrameRate;

        public StreamFormat audioFormat;
        public AudioFormatTag audioFormatTag;
        public int audioChannels;
        public int audioSamplesPerSec;
        public int audioBitsPerSample;
        public int audioBitrate;
        public byte[] audioCodecExtraData;

        /// <summary>
        /// Заголовок WAVEFORMATEX аудиопотока. Байт в секунду - по битрейту, а если он не задан, то по выборкам.
        /// </summary>
        public WaveFormatEx WaveFormat
        {
            get
            {
                // Block alignment rounds bits per sample up to whole bytes, then multiplies by
                // channels: 12-bit stereo gives (12+7)/8*2 = 4.
                var result = new WaveFormatEx
                {
                    wFormatTag = audioFormatTag,
                    nChannels = (short)audioChannels,
                    nSamplesPerSec = audioSamplesPerSec,
                    wBitsPerSample = (short)audioBitsPerSample,
                    nBlockAlign = (short)((audioBitsPerSample + 7) / 8 * audioChannels),
                };
                // A positive bitrate counts bits per second, so 64000 gives 8000 bytes; otherwise
                // 8000 samples per second at block align 2 gives 16000.
                result.nAvgBytesPerSec = 0 < audioBitrate ? audioBitrate / 8 : audioSamplesPerSec * result.nBlockAlign;
                return result;
            }
        }
    }

    public class AudioVideoStreamParametersEventArgs : EventArgs
    {
        /// <summary>
        /// Holds a copy of the struct, but the audioCodecExtraData array is still shared by
        /// reference.
        /// </summary>
        public AudioVideoStreamParameters Parameters { get; private set; }

        public AudioVideoStreamParametersEventArgs(AudioVideoStreamParameters parameters)
        {
            Parameters = parameters;
        }
    }
}
