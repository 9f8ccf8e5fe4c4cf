/*
 * Creates an audio decoder for a stream format. The StreamInfo overload unpacks the stream's
 * format, rate, bits, channels, bitrate and extra data. Every format except WebM gets an
 * AudioDecoder57. WebM returns null. A creation exception is published through ExceptionManager
 * and also yields null, while a ThreadAbortException is rethrown.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.FFmpegWrapper
{
    public static class AudioDecoderFactory
    {
        public static IAudioDecoder CreateAudioDecoder(StreamInfo streamInfo, AudioVideoStreamParameters avParameters)
        {
            // The bitrate is cast from StreamInfo to int.
            return CreateAudioDecoder(streamInfo.AudioFormat, streamInfo.AudioSamplesPerSec, streamInfo.AudioBitsPerSample, streamInfo.AudioChannels, (int)streamInfo.AudioBitrate, streamInfo.AudioCodecExtraData);
        }

        public static IAudioDecoder CreateAudioDecoder(StreamFormat format, int samplesPerSec, int bitsPerSample, int channels, int bitrate = 0, byte[] extradata = null)
        {
            try
            {
                switch (format)
                {
                    // WebM leaves the switch and falls through to return null.
                    case StreamFormat.WebM:
                        break;

                    default:
                        return new AudioDecoder57(format, samplesPerSec, bitsPerSample, channels, bitrate, extradata);
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                throw;
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(e);
            }

            return null;
        }
    }
}
