/*
 * Builds a frame provider from stream parameters, a preferred frame length and a
 * bufferNotifyPositions count.
 */
using Peldatro.CameraStream;

namespace Peldatro.Camera.TalkHandler
{
    public interface IFrameProviderFactory
    {
        IFrameProvider CreateFrameProvider(AudioVideoStreamParameters streamParams,
            int preferredFrameLength, int bufferNotifyPositions);
    }
}
