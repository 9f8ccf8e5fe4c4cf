using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.VideoCamRecord.FrameBuffer
{
    /// <summary>
    /// Интерфейс получателя кадра для фрейм буфера
    /// </summary>
    public interface IDestinationFrameBuffer
    {
        /// <summary>
        /// Receiving side of the buffer: frames come in here, and RemoveAllFrames clears the queue.
        /// </summary>
        void AddFrame(BaseFrame frame);

        void RemoveAllFrames();
    }
}
