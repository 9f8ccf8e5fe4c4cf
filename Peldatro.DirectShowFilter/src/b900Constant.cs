class b900Constant
{
    /// <summary>
    /// Frame type codes, compared against a frame header's stream flag.
    /// </summary>
    public const int FRAME_FLAG_VP = 0x0B;
    public const int FRAME_FLAG_VI = 0x0E;
    public const int FRAME_FLAG_A = 0x0D;

    public const int HH5KDECODER_YUV_422 = 1;
    public const int HH5KDECODER_YUV_420 = 2;
    public const int HH5KDECODER_RGB_024 = 3;
    /// <summary>
    /// Markers that open and close an extended frame header; CheckExtFlag checks both.
    /// </summary>
    public const int HH_EXT_HEAD_FLAG = 0x06070809;
    public const int HH_EXT_TAIL_FLAG = 0x0A0B0C0D;
}
