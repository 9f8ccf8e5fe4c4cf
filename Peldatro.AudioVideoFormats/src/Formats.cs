/*
 * Gathers codec identifiers in one place: audio format tags as fixed numbers, and video FourCC
 * codes computed from four-character names when the class is first used.
 */
namespace Peldatro.AudioVideoFormats
{
   /// <summary>
   /// Declared abstract so it is never instantiated; every member is read through the class name.
   /// </summary>
   public abstract class Formats
   {
      public const int AUDIO_G726_FORMATTAG = 0x45;
      public const int AUDIO_ULAW_FORMATTAG = 0x07;
      public const int AUDIO_ALAW_FORMATTAG = 0x06;
      public const int AUDIO_MP3_FORMATTAG  = 0x55;
      public const int AUDIO_AAC_FORMATTAG  = 0xFF;

      /// <summary>
      /// These are static fields, not const, because their values come from a method call at type
      /// initialization.
      /// </summary>
      public static int FOURCC_XVID = FourCC.MmioStringToFOURCC("XVID", 0);
      public static int FOURCC_H264 = FourCC.MmioStringToFOURCC("H264", 0);
      public static int FOURCC_H265 = FourCC.MmioStringToFOURCC("HEVC", 0);
      public static int FOURCC_FMP4 = FourCC.MmioStringToFOURCC("FMP4", 0);
      public static int FOURCC_MJPG = FourCC.MmioStringToFOURCC("MJPG", 0);
      public static int FOURCC_JPEG = FourCC.MmioStringToFOURCC("JPEG", 0);
      public static int FOURCC_WMV1 = FourCC.MmioStringToFOURCC("WMV1", 0);
      public static int FOURCC_WVC1 = FourCC.MmioStringToFOURCC("WVC1", 0);
      public static int FOURCC_H263 = FourCC.MmioStringToFOURCC("H263", 0);
   }
}
