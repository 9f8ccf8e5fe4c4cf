using Peldatro.CameraStream;

namespace Peldatro.VideoCamRecord.FrameBuffer
{
    /// <summary>
    /// Буфер кадров
    /// </summary>
    public interface IFrameBuffer : IDestinationFrameBuffer, ISourceFrameBuffer
    {

        /// <summary>
        /// Событие добавления нового кадра в очередь
        /// </summary>
        event FrameMoveEventHandler FrameAdded;

        /// <summary>
        /// Событие извлечения старого кадра из очереди
        /// </summary>
        event FrameMoveEventHandler FrameRemoved;
    }
}
