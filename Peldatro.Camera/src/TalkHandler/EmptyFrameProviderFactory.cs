/*
 * Factory that returns a new EmptyFrameProvider on every call and ignores the stream parameters,
 * frame length and notify positions.
 */
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;

namespace Peldatro.Camera.TalkHandler
{
    public class EmptyFrameProviderFactory : IFrameProviderFactory
    {
        public IFrameProvider CreateFrameProvider(AudioVideoStreamParameters streamParams, int preferredFrameLength, int bufferNotifyPositions)
        {
            return new EmptyFrameProvider();
        }
    }
}
