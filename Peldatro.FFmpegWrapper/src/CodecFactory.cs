/*
 * Chooses and builds concrete codec objects from parameter objects. Audio encoding has two
 * implementations: HiG726Encoder for G.726 at exactly 40000 bps, and AudioEncoder57 for everything
 * else. Decoders and resamplers each have one implementation, and their parameters are passed
 * straight through.
 */
using System;
using Peldatro.AudioVideoFormats;


namespace Peldatro.FFmpegWrapper
{
    public static class CodecFactory
    {
        public const Int32 InputBufferPaddingSize = 32;

        public static IAudioEncoder CreateAudioEncoder(AudioEncoderParams encParams)
        {
            // Both conditions must hold; G726 at any other bitrate goes to AudioEncoder57 instead.
            if (encParams.Format == StreamFormat.G726 && encParams.Bitrate == 40000)
            {
                return new HiG726Encoder(encParams.Format, encParams.Bitrate, false);
            }
            else
            {
                // The StreamFormat is turned into a codec id with ToFFmpeg57CodecID before it
                // reaches AudioEncoder57.
                return new AudioEncoder57(encParams.Format.ToFFmpeg57CodecID(), encParams.Bitrate, encParams.SampleRate, encParams.Channels, encParams.Extradata);
            }
        }

        public static IAudioDecoder CreateAudioDecoder(AudioDecoderParams decParams)
        {
            return new AudioDecoder57(decParams.Format, decParams.SampleRate, decParams.BitsPerSample, decParams.Channels, decParams.Bitrate, decParams.Extradata);
        }

        public static IAudioResampler CreateAudioResampler(AudioResamplerParams resParams)
        {
            // The argument order matches the six-argument AudioResamplerParams constructor.
            return new AudioResampler57(resParams.SrcChannels, resParams.DstChannels, resParams.SrcSamplesPerSec, resParams.DstSamplesPerSec, resParams.SrcSampleFormat, resParams.DstSampleFormat);
        }
    }
}
