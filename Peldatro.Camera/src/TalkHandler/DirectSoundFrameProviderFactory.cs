/*
 * Creates a DirectSoundFrameProvider for the given stream parameters, optionally aimed at a
 * preferred capture device chosen at construction.
 */
using Peldatro.CameraStream;
using Peldatro.WaveWrapper;
using log4net;

namespace Peldatro.Camera.TalkHandler
{
    public class DirectSoundFrameProviderFactory : IFrameProviderFactory
    {
        static ILog log = LogManager.GetLogger(typeof(DirectSoundFrameProviderFactory));

        AudioDeviceInfo _preferredDevice;
        public DirectSoundFrameProviderFactory()
        {
        }

        public DirectSoundFrameProviderFactory(AudioDeviceInfo preferredDevice)
        {
            _preferredDevice = preferredDevice;
        }

        public IFrameProvider CreateFrameProvider(AudioVideoStreamParameters streamParams, int preferredFrameLength, int bufferNotifyPositions)
        {
            // The channel count is narrowed to short, and preferredFrameLength is passed on as the
            // capturer's buffer size.
            return new DirectSoundFrameProvider((short)streamParams.audioChannels, streamParams.audioSamplesPerSec,
                preferredFrameLength, bufferNotifyPositions, _preferredDevice);
        }
    }
}
