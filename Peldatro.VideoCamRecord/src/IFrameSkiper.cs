/*
 * Contract with Start and a per-frame NeedSkipFrame check that returns whether to skip.
 */
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.VideoCamRecord
{
    public interface IFrameSkiper
    {
        void Start();
        bool NeedSkipFrame(BaseFrame frame);
    }
}
