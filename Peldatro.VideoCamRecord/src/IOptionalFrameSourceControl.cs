/*
 * Controls a frame source: start it with AudioVideoStreamParameters, stop it, and push individual
 * BaseFrame objects through SendFrame.
 */
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Управление источником кадров
    /// </summary>
    public interface IOptionalFrameSourceControl
    {
        void StartFrameSourse(AudioVideoStreamParameters parameters);
        void StopFrameSourse();

        void SendFrame(BaseFrame frame);
    }
}
