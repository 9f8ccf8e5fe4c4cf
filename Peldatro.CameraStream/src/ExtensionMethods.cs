/*
 * Maps each StreamFormat value to an integer FOURCC code built from a four-character codec tag.
 */
namespace Peldatro.CameraStream
{
    using Peldatro.AudioVideoFormats;
    using VideoSource;

    public static class ExtensionMethods
    {
        public static int ToFOURCC(this StreamFormat format)
        {
            switch (format)
            {
                case StreamFormat.H263: return AudioVideoFormats.FourCC.MmioStringToFOURCC("H263", 0);
                case StreamFormat.H264: return AudioVideoFormats.FourCC.MmioStringToFOURCC("H264", 0);
                // The tag can differ from the enum name: MJPEG is tagged JPEG, and MPEG4 is tagged
                // XVID.
                case StreamFormat.MJPEG: return AudioVideoFormats.FourCC.MmioStringToFOURCC("JPEG", 0);
                case StreamFormat.MPEG4: return AudioVideoFormats.FourCC.MmioStringToFOURCC("XVID", 0);
                case StreamFormat.WMV1: return AudioVideoFormats.FourCC.MmioStringToFOURCC("WMV1", 0);
                case StreamFormat.WVC1: return AudioVideoFormats.FourCC.MmioStringToFOURCC("WVC1", 0);
                // Formats without a case give -1 rather than throwing, so callers must check for
                // it.
                default: return -1;
            }
        }
    }
}
