using System;
using System.Collections.Generic;
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.VideoCamRecord.FrameBuffer
{
    /// <summary>
    /// Источник кадров для фрейм буфера
    /// </summary>
    public interface ISourceFrameBuffer
    {
        /// <summary>
        /// Взять первый кадр в очереди заданного записчика
        /// </summary>
        /// <param name="recorderId">Идентификатор записчика</param>
        /// <returns>Кадр или null, если данных нет</returns>
        BaseFrame GetNextFrameForRecorder(object recorderId);

        /// <summary>
        /// Each recorder has its own queue, keyed by recorderId. Prebuffer sizes are set per
        /// recorder, one at a time or as a dictionary. RecorderIsStoped tells the buffer that this
        /// recorder has stopped.
        /// </summary>
        bool FrameBufferIsEmpty();
        void RecorderIsStoped(object recorderId);
        void AddPredbuferSizes(object recorderId, TimeSpan predBufferSize);
        void AddPredbuferSizes(IDictionary<object, TimeSpan> predbuffSizes);
    }
}
