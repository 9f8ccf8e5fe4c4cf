namespace Peldatro.IntelIPP
{
    /// <summary>
    /// Resize filter of IntelIPPImageResizer. Auto lets IntelIPPImageResizerAndConverter pick Cubic
    /// for enlarging and Linear otherwise.
    /// </summary>
    public enum IntelIPPImageResizerInterpolation
    {
        Auto,
        Nearest,
        Linear,
        Cubic,
        Lanczos,
        Super,
        LinearWithAntialiasing,
        CubicWithAntialiasing,
        LanczosWithAntialiasing
    }

    /// <summary>
    /// Convert returns the source itself for equal formats and writes into the converter's own
    /// buffer; ConvertToBuffer always writes into the caller's buffer.
    /// </summary>
    public enum IntelIPPPixelFormatConversionMethod
    {
        Convert,
        ConvertToBuffer
    }
}
