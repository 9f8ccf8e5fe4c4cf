/*
 * Numbers video encoder kinds from 0 for none through 5 for H.265.
 */
namespace Peldatro.BSeries.CamSettings
{
    public enum HH_VIDEO_ENCODER_E
    {
        HH_VENC_NONE = 0,
        HH_VENC_H264 = 1, 
        HH_VENC_MPEG4 = 2, 
        HH_VENC_MJPEG = 3, 
        HH_VENC_JPEG = 4, 
        HH_VENC_H265 = 5
    }
}
