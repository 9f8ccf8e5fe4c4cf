using System;

namespace Peldatro.RecordFileStreamBase.TimeStampStatistic
{
    /// <summary>
    /// Заглушка для класса TimeStampStatistic
    /// </summary>
    [Serializable]
    public class TimeStampStatisticEmpty : ITimeStampStatistic
    {
        /// <summary>
        /// Фиксированная частота кадров
        /// </summary>
        public uint FixedFrameRate { get; private set; }

        /// <summary>
        /// Частота кадров
        /// </summary>
        public uint FrameRate { get; private set; }

        /// <summary>
        /// Получить количество кадров на основе разницы во время кадров
        /// </summary>
        /// <param name="frameTime">Время кадра</param>
        /// <returns>Количество кадров</returns>
        public uint GetCountFrames(DateTime frameTime)
        {
            return 1;
        }

        /// <summary>
        /// Получить количество кадров
        /// </summary>
        /// <param name="timeStamp">Метка времени</param>
        /// <param name="ratio">Базовое отношение</param>
        /// <returns>Количество кадров (кадр, дубликат)</returns>
        public uint GetCountFrames(uint timeStamp, float? ratio)
        {
            return 1;
        }

        public TimeStampStatisticEmpty(uint frameRate)
        {
            FrameRate = frameRate;
            FixedFrameRate = frameRate;
        }
    }
}
