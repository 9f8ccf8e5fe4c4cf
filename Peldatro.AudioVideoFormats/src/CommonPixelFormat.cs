namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// Pixel layouts passed between decoders, converters and displays. Packed 32-bit names give
    /// the byte order in memory.
    /// </summary>
    public enum CommonPixelFormat
    {
        UNKNOWN = 0,
        /// <summary>
        /// Planar Y, U, V at 4:2:0 (I420).
        /// </summary>
        YUV420P,
        /// <summary>
        /// Planar Y, U, V at 4:2:2.
        /// </summary>
        YUV422P,
        /// <summary>
        /// Planar Y, V, U at 4:2:0.
        /// </summary>
        YV12_YU12,
        /// <summary>
        /// Y plane and one interleaved U/V plane at 4:2:0.
        /// </summary>
        Nv12,
        RGB8,
        RGB24,
        BGR24,
        RGBA32,
        BGRA32,
        ARGB32,
        ABGR32,
        RGBX32,
        XRGB32,
    }
}
