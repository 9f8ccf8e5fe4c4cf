namespace Peldatro.FFmpegWrapper
{
    /// <summary>
    ///  Список общих форматов кадров.
    /// </summary>
    public enum CommonPixelFormat
    {
        /// <summary>
        /// -1 means no format is set; the other values count up from 0 in the order listed, so
        /// adding or moving entries changes their numbers and the conversions that depend on them.
        /// </summary>
        PIX_FMT_NONE = -1,

        /// <summary>
        ///  Planar YUV 4:2:0, 12bpp, (1 Cr & Cb sample per 2x2 Y samples).
        /// </summary>
        PIX_FMT_YUV420P,

        /// <summary>
        ///  packed RGB 8:8:8, 24bpp, RGBRGB...
        /// </summary>
        PIX_FMT_RGB24, ///< packed RGB 8:8:8, 24bpp, RGBRGB...

        /// <summary>
        ///  packed RGB 8:8:8, 24bpp, BGRBGR...
        /// </summary>
        PIX_FMT_BGR24, ///< packed RGB 8:8:8, 24bpp, BGRBGR...

        /// <summary>
        ///  packed ARGB 8:8:8:8, 32bpp, ARGBARGB...
        /// </summary>
        PIX_FMT_ARGB, ///< packed ARGB 8:8:8:8, 32bpp, ARGBARGB...

        /// <summary>
        ///  packed RGBA 8:8:8:8, 32bpp, RGBARGBA...
        /// </summary>
        PIX_FMT_RGBA, ///< packed RGBA 8:8:8:8, 32bpp, RGBARGBA...

        /// <summary>
        ///  packed ABGR 8:8:8:8, 32bpp, ABGRABGR...
        /// </summary>
        PIX_FMT_ABGR, ///< packed ABGR 8:8:8:8, 32bpp, ABGRABGR...

        /// <summary>
        ///  packed BGRA 8:8:8:8, 32bpp, BGRABGRA...
        /// </summary>
        PIX_FMT_BGRA,  ///< packed BGRA 8:8:8:8, 32bpp, BGRABGRA...
    }
}
