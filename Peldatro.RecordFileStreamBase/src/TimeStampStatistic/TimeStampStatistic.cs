/*
 * Converts the gap between consecutive frames into a count of frame slots at a fixed output rate,
 * which is FrameRate plus AdditionalFrameCount. The timestamp overload first passes each value
 * through updateTimeStamp. That method keeps a histogram of intervals to find the most common one
 * and a ratio of frame duration to interval. A ratio passed by the caller goes into a small ring
 * of recent distinct ratios instead. Both GetCountFrames overloads read and write the same
 * accumulatedDiscrepancy, the rounding remainder carried into the next call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.RecordFileStreamBase.TimeStampStatistic
{
    /// <summary>
    /// Извлекает статистику по TimeStamp для определения частоты кадров (Frame Rate, FPS)
    /// </summary>
    [Serializable]
    public class TimeStampStatistic : ITimeStampStatistic
    {
        // размер списка TimeStamp для статистики вычисления частоты
        readonly int ratioTimeStampListSize = 3;
        // размер словаря для вычисления наиболее часто встречающегося интервала
        readonly int intervalTimeStampSize = 10;

        /// <summary>
        /// 1000 / frameRate milliseconds; used as the numerator of every ratio built in
        /// updateTimeStamp.
        /// </summary>
        private uint frameRate;
        private float frameDuration;

        // фиксированная частота кадров
        private uint fixedFrameRate;
        /// <summary>
        /// Length of one output slot; GetCountFrames divides elapsed milliseconds by it. For
        /// frameRate 25 and 5 additional frames, fixedFrameRate is 30 and this is about 33.33 ms.
        /// </summary>
        private float fixedFrameDuration;

        private uint maxNumberMissedSeconds;
        private uint currentTimeStamp;
        private uint previousTimeStamp;
        /// <summary>
        /// Most frequent interval between consecutive timestamps. It stays uint.MaxValue until
        /// updateTimeStamp sees two timestamps with a nonzero previous one.
        /// </summary>
        private uint intervalTimeStamp;

        /// <summary>
        /// Interval value mapped to how many times it has been seen.
        /// </summary>
        private Dictionary<uint, uint> intervalTimeStampDict;

        /// <summary>
        /// Milliseconds covered by a call minus the slots it returned. It is carried into the next
        /// call of either overload and can be negative.
        /// </summary>
        private float accumulatedDiscrepancy;

        /// <summary>
        /// Set when a ratio differs from the previous one; only then does updateRatioTimeStamp
        /// advance the ring.
        /// </summary>
        private bool isChangeRatioTimeStamp;
        private int ratioTimeStampIndex;
        /// <summary>
        /// Recent distinct caller ratios, 3 slots with statistics on and 1 slot otherwise;
        /// ratioTimeStampIndex points at the one in use.
        /// </summary>
        private float[] ratioTimeStampList;
        private float previousRatioTimeStamp;
        private float maxDeviationRatioTimeStamp;

        private float calculatedRatioTimeStamp;

        // размер дополнительных кадров при расчёте фиксированной частоты
        private uint additionalFrameCount;

        // дополнительное кол-во кадров
        public uint AdditionalFrameCount
        {
            get { return additionalFrameCount; }
            // The setter does not recompute fixedFrameRate, so a new value only takes effect the
            // next time FrameRate is set. This is why the constructor assigns it first.
            set { additionalFrameCount = value;}
        }
        // частота кадров
        public uint FrameRate
        {
            get { return frameRate; }
            set {
                // A rate of 0 becomes 1, so both durations below stay finite.
                frameRate = (value == 0) ? 1 : value;
                frameDuration = 1000 / (float)frameRate;

                fixedFrameRate = frameRate + additionalFrameCount;
                fixedFrameDuration = 1000 / (float)fixedFrameRate;
            }
        }

        // фиксированная частота кадров
        public uint FixedFrameRate => fixedFrameRate;

        // длительность кадра в миллисекундах
        public float FrameDuration => frameDuration;

        // фиксированная длительность кадра в миллисекундах
        public float FixedFrameDuration => fixedFrameDuration;

        // максимальное количество пропуска секунд. Значение не может быть меньше 1.
        public uint MaxNumberMissedSeconds
        {
            get { return maxNumberMissedSeconds; }
            set { maxNumberMissedSeconds = (value == 0) ? 1 : value; }
        }

        public uint CurrentTimeStamp  => currentTimeStamp;

        public uint PreviousTimeStamp => previousTimeStamp;

        public float CurrentRatioTimeStamp
        {
            get {
                // Index -1 means no caller ratio has been stored yet, and float.MinValue then
                // stands for none.
                if (ratioTimeStampIndex != -1)
                {
                    return ratioTimeStampList[ratioTimeStampIndex];
                }
                return float.MinValue;
            }
        }

        public float CalculatedRatioTimeStamp => calculatedRatioTimeStamp;

        public uint IntervalTimeStamp
        {
            get { return intervalTimeStamp; }
        }

        public uint MaxIntervalTimeStamp
        {
            // Largest gap still treated as normal: typical interval times frames per second times
            // allowed seconds, in uint arithmetic. For example, 40 × 25 × 1 = 1000.
            get { return intervalTimeStamp * frameRate * maxNumberMissedSeconds; }
        }

        public float MaxDeviationRatioTimeStamp
        {
            get { return maxDeviationRatioTimeStamp; }
            set { maxDeviationRatioTimeStamp = value; }
        }

        /// <summary>
        /// Конструктор для статистики TimeStamp
        /// </summary>
        /// <param name="frameRate">Частота кадров</param>
        /// <param name="maxNumberMissedSeconds">Максимальное кол-во пропускаемых секунд. По умолчанию 1 секунда.</param>
        /// <param name="useStatisticsRatioTimeStamp">Использовать статистические алгоритмы вычисления частоты. По умолчанию выключен.</param>
        /// <param name="additionalFrameCount">Кол-во дополнительных кадров для фиксированной частоты кадров (FixedFrameRate)</param>
        public TimeStampStatistic(uint frameRate, uint maxNumberMissedSeconds = 1, bool useStatisticsRatioTimeStamp = false, uint additionalFrameCount = 5)
        {
            AdditionalFrameCount = additionalFrameCount;
            FrameRate = frameRate;
            
            this.maxNumberMissedSeconds = maxNumberMissedSeconds;


            if (!useStatisticsRatioTimeStamp)
            {
                // With one slot, each new distinct ratio replaces the previous one. The readonly
                // field can only be changed here in the constructor.
                ratioTimeStampListSize = 1;
            }
            ratioTimeStampIndex = -1;
            ratioTimeStampList = new float[ratioTimeStampListSize];
            for (int i = 0; i < ratioTimeStampList.Length; i++)
            {
                ratioTimeStampList[i] = float.MinValue;
            }
            previousRatioTimeStamp = float.MinValue;
            isChangeRatioTimeStamp = true;
            // Two ratios closer than this are treated as the same in isDeviationRatioTimeStamp.
            maxDeviationRatioTimeStamp = 0.0001f;

            // uint.MaxValue marks that no interval is known yet.
            intervalTimeStamp = uint.MaxValue;
            intervalTimeStampDict = new Dictionary<uint, uint>();

            previousFrameTime = DateTime.MinValue;
        }

        /// <summary>
        /// Проверка TimeStamp на отклонение
        /// </summary>
        /// <returns>Является ли кадр отклоняющимся</returns>
        private bool isDeviationTimeStamp()
        {
            return isDeviationTimeStamp(currentTimeStamp);
        }

        /// <summary>
        /// Проверка TimeStamp на отклонение
        /// </summary>
        /// <param name="value">TimeStamp для проверки.</param>
        /// <returns>Является ли значение отклоняющимся</returns>
        private bool isDeviationTimeStamp(uint value)
        {
            // Without a previous timestamp there is nothing to compare against.
            if (previousTimeStamp == 0)
            {
                return false;
            }
            return (uint)Math.Abs((long)(value - previousTimeStamp)) > MaxIntervalTimeStamp;
        }

        /// <summary>
        /// Проверка отклонения TimeStamp
        /// </summary>
        /// <param name="value">Значение TimeStamp</param>
        /// <returns>Отклонение</returns>
        private bool isDeviationRatioTimeStamp(float value)
        {
            // Before any ratio has been seen, nothing counts as deviating.
            if (previousRatioTimeStamp == float.MinValue)
            {
                return false;
            }
            for (int i = 0; i < ratioTimeStampList.Length; i++)
            {
                // A value within tolerance of any stored slot is normal; only a value far from all
                // of them deviates.
                if (Math.Abs(ratioTimeStampList[i] - value) <= maxDeviationRatioTimeStamp)
                {
                    return false;
                }
            }
            return true;
        }

        private void updateTimeStamp(uint value)
        {
            previousTimeStamp = currentTimeStamp;
            currentTimeStamp = value;

            // The first timestamp, or one that follows a zero timestamp, yields no interval.
            if (previousTimeStamp == 0)
            {
                return;
            }

            // Once more than 10 distinct intervals are held, those seen only once are dropped, so
            // the histogram keeps repeating intervals. ToArray copies the matches so the removals
            // do not disturb the enumeration.
            if (intervalTimeStampDict.Count > intervalTimeStampSize)
            {
                foreach (var item in intervalTimeStampDict.Where(calc => calc.Value == 1).ToArray())
                {
                    intervalTimeStampDict.Remove(item.Key);
                }
            }

            uint interval = (uint)Math.Abs((long)(currentTimeStamp - previousTimeStamp));
            if (!intervalTimeStampDict.ContainsKey(interval))
            {
                intervalTimeStampDict.Add(interval, 1);
            } else
            {
                intervalTimeStampDict[interval]++;
            }

            // The mode of the histogram becomes intervalTimeStamp; on a tie, the first such pair
            // the dictionary enumerates wins.
            var maxNumber = intervalTimeStampDict.Max(calc => calc.Value);
            var maxKeyValuePair = intervalTimeStampDict.Where(calc => calc.Value == maxNumber).First();
            if (intervalTimeStamp != maxKeyValuePair.Key)
            {
                intervalTimeStamp = maxKeyValuePair.Key;
            }


            // вычисление статистической погрешности интервала
            float sumRatioTimeStamp = 0;
            uint numbers = 0;
            uint maxIntervalTimeStamp = MaxIntervalTimeStamp;

            foreach (var item in intervalTimeStampDict)
            {
                // Zero intervals (repeated timestamps) and gaps above MaxIntervalTimeStamp are
                // left out of the weighted mean.
                if (item.Key != 0 && item.Key <= maxIntervalTimeStamp)
                {
                    numbers += item.Value;
                    sumRatioTimeStamp += (frameDuration / item.Key) * item.Value;
                }
            }
            // умножение интервала на 0.5 даёт среднее число
            if (numbers != 0)
            {
                // The weighted mean ratio is averaged with the mode's ratio. With frameDuration 40
                // and intervals {40:3, 80:1}: the sum is 3 + 0.5 = 3.5, the mean is 0.875, and
                // (0.875 + 1) × 0.5 = 0.9375.
                calculatedRatioTimeStamp = (sumRatioTimeStamp / numbers + (frameDuration / intervalTimeStamp)) * 0.5f;
            }
        }

        /// <summary>
        /// Добавляет в список новый ratioTimeStamp
        /// </summary>
        /// <param name="value">Новое значение</param>
        private void updateRatioTimeStamp(float value)
        {
            if (previousRatioTimeStamp != value)
            {
                isChangeRatioTimeStamp = true;
                previousRatioTimeStamp = value;
            }

            // The first ratio fills every slot, so the deviation check has a full ring to compare
            // against.
            if (ratioTimeStampIndex == -1)
            {
                for (int i = 0; i < ratioTimeStampList.Length; i++)
                {
                    ratioTimeStampList[i] = value;
                }
                ratioTimeStampIndex = 0;
            }
            else if (isChangeRatioTimeStamp)
            {
                // A repeated value leaves the index where it is; only a changed value advances it,
                // wrapping to 0 after the last slot.
                isChangeRatioTimeStamp = false;
                ratioTimeStampIndex = ratioTimeStampIndex == ratioTimeStampList.Length - 1 ? 0 : ratioTimeStampIndex + 1;
                ratioTimeStampList[ratioTimeStampIndex] = value;
            }
        }

        /// <summary>
        /// Получить количество кадров
        /// </summary>
        /// <param name="timeStamp">Метка времени</param>
        /// <param name="ratio">Соотношение. Если значения не указано будет использоваться расчётное.</param>
        /// <returns>Количество кадров (кадр, дубликат)</returns>
        public uint GetCountFrames(uint timeStamp, float? ratio)
        {
            uint countFrame = 1;

            // Runs first, so previousTimeStamp and intervalTimeStamp below already include this
            // timestamp.
            updateTimeStamp(timeStamp);

            if (previousTimeStamp != 0)
            {
                // A jump larger than MaxIntervalTimeStamp is replaced by the typical interval, so
                // a single gap cannot produce a burst of frames.
                float diff = !isDeviationTimeStamp() ? currentTimeStamp - previousTimeStamp : intervalTimeStamp;

                float correctTimestamp = 0f;
                if (ratio.HasValue)
                {
                    // Checked before updateRatioTimeStamp changes the ring and
                    // previousRatioTimeStamp; checking afterwards would compare the value with
                    // itself.
                    bool isDeviationRatio = isDeviationRatioTimeStamp(ratio.Value);

                    updateRatioTimeStamp(ratio.Value);

                    if (isDeviationRatio)
                    {
                        // An outlier is stored, but the index steps back so this call keeps the
                        // previous ratio. With one slot, 0 steps back to 0, so the outlier is
                        // used.
                        ratioTimeStampIndex = ratioTimeStampIndex == 0 ? ratioTimeStampList.Length - 1 : ratioTimeStampIndex -1;
                    }

                    correctTimestamp = diff * CurrentRatioTimeStamp + accumulatedDiscrepancy;
                }
                else
                {
                    // Until updateTimeStamp has calculated a ratio it is 0, and only the carried
                    // remainder counts.
                    correctTimestamp = diff * calculatedRatioTimeStamp + accumulatedDiscrepancy;
                }

                // Rounded slots, clamped to 1..fixedFrameRate. With 33.33 ms slots, 80 ms gives
                // round(2.4) = 2, leaving 13.33 ms to carry. A 10 ms gap still gives 1 and carries
                // −23.33 ms.
                countFrame = (uint)Math.Min(Math.Max(1, Math.Round(correctTimestamp / fixedFrameDuration)), fixedFrameRate);
                // Остаток времени, оставшийся после расчётов для компенсации.
                accumulatedDiscrepancy = correctTimestamp - (fixedFrameDuration * countFrame);
            }

            return countFrame;
        }


        private DateTime previousFrameTime;

        /// <summary>
        /// Получить количество кадров зная разницу во времени кадров
        /// </summary>
        /// <param name="frameTime">Время кадра</param>
        /// <returns>Количество кадров (кадр, дубликат)</returns>
        public uint GetCountFrames(DateTime frameTime)
        {
            uint countFrame = 1;

            // The first call only records the time and returns 1.
            if (previousFrameTime != DateTime.MinValue)
            {
                float diff = (float)(frameTime - previousFrameTime).TotalMilliseconds + accumulatedDiscrepancy;

                // With 33.33 ms slots and no carry, a 100 ms gap gives 3 slots and a remainder of
                // about 0.
                countFrame = (uint)Math.Min(Math.Max(1, Math.Round(diff / fixedFrameDuration, 0)), fixedFrameRate);

                // Остаток времени, оставшийся после расчётов для компенсации.
                accumulatedDiscrepancy = diff - (fixedFrameDuration * countFrame);
            }
            previousFrameTime = frameTime;

            return countFrame;
        }
    }
}
