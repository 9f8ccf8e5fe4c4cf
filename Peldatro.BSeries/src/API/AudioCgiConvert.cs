/*
 * Translates between the camera CGI's audio setting strings and the program's enums and numbers,
 * in both directions, for codec, sample rate, bitrate and input source. Unrecognised input falls
 * back to a neutral value instead of throwing; the one exception is a non-numeric bitrate string.
 */
using Peldatro.AudioVideoFormats;
using VideoSource;

namespace Peldatro.BSeries.API
{
  public static class AudioCgiConvert
  {
    public static StreamFormat StringToStreamFormat(string value)
    {
      // Upper-casing makes the match case-insensitive, so "g.711a" also gives PCMA; any unlisted
      // text gives NONE.
      switch (value.ToUpper())
      {
        case "AAC":
          return StreamFormat.AAC;
        case "G.726":
          return StreamFormat.G726;
        case "G.711A":
          return StreamFormat.PCMA;
        case "G.711U":
          return StreamFormat.PCMU;
      }
      return StreamFormat.NONE;
    }


    public static string StreamFormatToString(StreamFormat streamFormat)
    {
      switch (streamFormat)
      {
        case StreamFormat.AAC:
          return "AAC";
        case StreamFormat.G726:
          return "G.726";
        case StreamFormat.PCMA:
          return "G.711A";
        case StreamFormat.PCMU:
          return "G.711U";
      }
      return string.Empty;
    }


    public static int StringToSampleRate(string value)
    {
      // This match is case-sensitive, so unknown strings, including "8K", fall back to 8000.
      switch (value)
      {
        case "8k":
          return 8000;
        case "16k":
          return 16000;
        case "32k":
          return 32000;
        default:
          return 8000;
      }
    }


    public static string SampleRateToString(int sampleRate)
    {
      switch (sampleRate)
      {
        case 8000:
          return "8k";
        case 16000:
          return "16k";
        case 32000:
          return "32k";
        // Unlisted rates collapse to "8k", so 44100 written out and read back becomes 8000.
        default:
          return "8k";
      }
    }


    public static int StringToBitrate(StreamFormat audioFormat, int sampleRate, string value = null)
    {
      // For G.711 the rate is multiplied by 8 and for G.726 by 2, so 8000 Hz gives 64000 and
      // 16000. Other codecs take the parsed string, or 0 when none is given, and int.Parse throws
      // on non-numeric text.
      if (audioFormat.In(StreamFormat.PCMA, StreamFormat.PCMU))
        return sampleRate * 8;

      if (audioFormat == StreamFormat.G726)
        return sampleRate * 2;

      return value != null ? int.Parse(value) : 0;
    }


    public static string AudioSourceToString(AudioSource audioSource)
    {
      switch(audioSource)
      {
        case AudioSource.Microphone: return "Mic";
        case AudioSource.LineIn: return "Line";
      }

      return string.Empty;
    }


    public static AudioSource StringToAudioSource(string value)
    {
      switch (value)
      {
        case "Mic": return AudioSource.Microphone;
        case "Line": return AudioSource.LineIn;
      }

      return AudioSource.Unknown;
    }
  }
}
