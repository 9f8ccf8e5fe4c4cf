namespace Peldatro.AudioVideoFormats
{
    /// <summary>
    /// Audio sample layouts; the P forms keep each channel in its own plane.
    /// </summary>
    public enum CommonSampleFormat
    {
        UNKNOWN = 0,
        U8,
        AV_SAMPLE_FMT_S16,
        S32,
        S64,
        FLT,
        DBL,
        U8P,
        S16P,
        S32P,
        S64P,
        FLTP,
        DBLP,
    }
}
