using System.Collections.Generic;
using Peldatro.CameraStream;
using Peldatro.VideoCamRecord.FrameBuffer;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Фабрика для создания записчиков (реализация паттерна "абстрактная фабрика")
    /// </summary>
    public interface IRecordersFactory
    {

        /// <summary>
        /// Создает записчики данных разных типов
        /// </summary>
        /// <returns>Возращает наборы записчиков данных разных типов как регистраторы разной продолжительности времени записи
        /// </returns>
        ICollection<TaskRecorder> GetTaskRecorder(ISourceFrameBuffer frameBuffer);
    }
}
