using System;

namespace Peldatro.RecordFileStreamBase.TimeStampStatistic
{
    /// <summary>
    /// Статистика TimeStamp для определения количества кадров
    /// </summary>
    public interface ITimeStampStatistic
    {
        // фиксированная частота кадров
        uint FixedFrameRate { get; }

        // частота кадров
        uint FrameRate { get; }

        // получить количество кадров на основе разницы во времени кадров
        uint GetCountFrames(DateTime frameTime);

        // получить количество кадров по метке времени
        uint GetCountFrames(uint timeStamp, float? ratio);
    }
}
