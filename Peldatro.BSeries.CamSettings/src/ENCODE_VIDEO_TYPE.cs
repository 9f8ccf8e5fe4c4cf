namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Video coding of a B-series stream as the vendor decoder names it. The numbers double as the
    /// decoder's output modes (b900Decoder.Decoder): NORMAL_CMP_VBR 1 gives RGB, H264_CMP 3 planar YUV.
    /// </summary>
    public enum ENCODE_VIDEO_TYPE
    {
        NORMAL_CMP_CBR = 0,
        NORMAL_CMP_VBR = 1,
        MPEG4_CMP = 2,
        H264_CMP = 3,
        MJPEG_CMP = 4,
        JPEG_CMP = 5,
    }
}
