/*
 * Smooths a stream of frame-interval values by keeping the last few in a circular buffer and
 * returning the currently accepted one. UpdateRatioTimeStamp fills the whole buffer with the first
 * value, then writes each changed value to the next slot. A value farther than the allowed
 * deviation from every stored entry is kept, but it is not returned yet, so a new interval is
 * accepted only after it arrives twice. CorrectRatioTimeStamp reads the accepted value without
 * updating anything.
 */
using System;

namespace VideoSource
{
    [Serializable]
    public class RatioTimeStampStatistic
    {
        private readonly int ratioTimeStampListSize;        //максимальное число значений списка
        private bool isChangeRatioTimeStamp;                //нужно обновить описание интервала кадров при приходе нового кадра
        private int ratioTimeStampIndex;                    //индекс текущего значения списка
        private float[] ratioTimeStampList;                 //список значений интервалов
        private float previousRatioTimeStamp;               //предыдущее значение интервала
        private float maxDeviationRatioTimeStamp;           //максимально допустимое отклонение текущего значения интервала от прошлых

        public float CorrectRatioTimeStamp
        {
            get
            {
                // Before the first update the index is -1, and float.MinValue signals that no
                // interval is known yet.
                return ratioTimeStampIndex != -1 ? ratioTimeStampList[ratioTimeStampIndex] : float.MinValue;
            }
        }

        public float MaxDeviationRatioTimeStamp
        {
            get { return maxDeviationRatioTimeStamp; }
            set { maxDeviationRatioTimeStamp = value; }
        }

        /// <summary>
        /// Returns true only when the value is farther than maxDeviationRatioTimeStamp from every
        /// stored entry. A single close entry, even an earlier rejected outlier, is enough to
        /// accept it.
        /// </summary>
        private bool isDeviationRatioTimeStamp(float value)
        {
            if (previousRatioTimeStamp == float.MinValue) return false;
            for (int i = 0; i < ratioTimeStampList.Length; i++)
            {
                if (Math.Abs(ratioTimeStampList[i] - value) <= maxDeviationRatioTimeStamp) return false;
            }
            return true;
        }

        public float UpdateRatioTimeStamp(float value)
        {
            // An input equal to the previous one is not stored again once it is the returned value,
            // so a repeated outlier is stored once more and then accepted.
            if (previousRatioTimeStamp != value || CorrectRatioTimeStamp != value)
            {
                isChangeRatioTimeStamp = true;
                previousRatioTimeStamp = value;
            }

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
                isChangeRatioTimeStamp = false;

                bool isDeviation = isDeviationRatioTimeStamp(value);

                // Example with size 3 and tolerance 0.0001: after 0.04 fills the buffer, 0.05 is
                // written to slot 1, but the index steps back to 0 and 0.04 is returned. A second
                // 0.05 matches slot 1, so the index moves there and 0.05 is returned.
                ratioTimeStampIndex = ratioTimeStampIndex == ratioTimeStampList.Length - 1 ? 0 : ratioTimeStampIndex + 1;
                ratioTimeStampList[ratioTimeStampIndex] = value;
                
                // Stepping back leaves the outlier stored, where it can confirm the next value,
                // but the last accepted value is still returned.
                if (isDeviation) ratioTimeStampIndex = ratioTimeStampIndex == 0 ? ratioTimeStampList.Length - 1 : ratioTimeStampIndex - 1;
            }

            return ratioTimeStampList[ratioTimeStampIndex];
        }

        /// <summary>
        /// The defaults give a tolerance of 0.0001 and three stored intervals.
        /// isChangeRatioTimeStamp starts true, so the second update is recorded even if it equals
        /// the first.
        /// </summary>
        public RatioTimeStampStatistic(float maxDeviationRatioTimeStamp = 0.0001f, int ratioTimeStampListSize = 3)
        {
            ratioTimeStampIndex = -1;

            this.ratioTimeStampListSize = ratioTimeStampListSize;
            ratioTimeStampList = new float[this.ratioTimeStampListSize];
            for (int i = 0; i < ratioTimeStampList.Length; i++)
            {
                ratioTimeStampList[i] = float.MinValue;
            }

            previousRatioTimeStamp = float.MinValue;

            isChangeRatioTimeStamp = true;
            this.maxDeviationRatioTimeStamp = maxDeviationRatioTimeStamp;
        }
    }
}
