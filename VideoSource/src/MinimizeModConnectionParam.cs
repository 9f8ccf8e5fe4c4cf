/*
 * Lists three connection actions: do nothing, close the video stream, or disconnect.
 */
namespace VideoSource
{
    public enum MinimizeModConnectionParam
    {
        Nothing = 0,
        CloseVideoStream = 1,
        Disconnect = 2,
    }
}
