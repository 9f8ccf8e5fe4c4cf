using System;

namespace Peldatro.RecordFileStreamBase
{
    /// <summary>
    /// Статистика работы потоков.
    /// </summary>
    public class FrameStreamOperationStatistic
    {
        /// <summary>
        /// Продолжительность открытия сквозного потока кадров.
        /// </summary>
        public TimeSpan OpenStreamDuration { get; set; }
        /// <summary>
        /// Продолжительность проверки параметров сквозного потока кадров.
        /// </summary>
        public TimeSpan CheckStreamParametersDuration { get; set; }
        /// <summary>
        /// Продолжительность анализа мета-данных.
        /// </summary>
        public TimeSpan AnalizeMetadataDuration { get; set; }
        /// <summary>
        /// Продолжительность послекадрового анализа.
        /// </summary>
        public TimeSpan CreateFrameStatisticDuration { get; set; }
        /// <summary>
        /// Продолжительность обработки данных послекадрового анализа.
        /// </summary>
        public TimeSpan ProcessingFrameStatisticDuration { get; set; }
        /// <summary>
        /// Продолжительность блокировок при выполнении удаленных запросов.
        /// </summary>
        public TimeSpan LockDuration { get; set; }

        /// <summary>
        /// Конструктор без параметров.
        /// </summary>
        public FrameStreamOperationStatistic()
        {
            Clear();
        }

        /// <summary>
        /// Очищает текущую статистику.
        /// </summary>
        public void Clear()
        {
            OpenStreamDuration = default(TimeSpan);
            CheckStreamParametersDuration = default(TimeSpan);
            AnalizeMetadataDuration = default(TimeSpan);
            CreateFrameStatisticDuration = default(TimeSpan);
            ProcessingFrameStatisticDuration = default(TimeSpan);
            LockDuration = default(TimeSpan);
        }
    }
}
