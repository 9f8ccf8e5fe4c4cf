namespace Peldatro.CameraStream
{
    using VideoSource;

    public static class ExtensionMethods
    {
        /// <summary>
        /// Maps a stream format to the codec FOURCC; unmapped formats give -1.
        /// </summary>
        public static int ToFOURCC(this StreamFormat format)
        {
            switch (format)
            {
                case StreamFormat.MPEG4: return ToolsClass.MmioStringToFOURCC("H263", 0);
                case StreamFormat.H264: return ToolsClass.MmioStringToFOURCC("H264", 0);
                case StreamFormat.MJPEG: return ToolsClass.MmioStringToFOURCC("JPEG", 0);
                case StreamFormat.DIVX: return ToolsClass.MmioStringToFOURCC("XVID", 0);
                case StreamFormat.WMV1: return ToolsClass.MmioStringToFOURCC("WMV1", 0);
                case StreamFormat.MP43: return ToolsClass.MmioStringToFOURCC("WVC1", 0);
                default: return -1;
            }
        }
    }
}
