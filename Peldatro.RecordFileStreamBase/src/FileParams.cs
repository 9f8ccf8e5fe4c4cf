using Peldatro.RecordFileStreamBase.TimeStampStatistic;

namespace Peldatro.RecordFileStreamBase
{
    /// <summary>
    /// Класс дополнительных параметров видеопотока.
    /// </summary>
    public class FileParams
    {
        public bool IntraFrameProcessed { get; set; } = false; // Был ли I-кадр обработан
        public bool IsNewAlignmentMethodFrameRate { get; set; } = false; // Использование нового метода выравнивания видео с частотой кадров
        public bool IsVideoFixedFramerateCompensationEnabled { get; set; } = false; // Использование компенсации сбоя времени видеокадров
        public ITimeStampStatistic TimestampStatistic { get; set; } = null; // Статистика видеопотока
    }
}
