/*
 * Maps integers linearly between a source range and a target range in either direction, clamping
 * inputs outside the range to its ends and rounding each result to the nearest integer.
 */
using System;

namespace Peldatro.MotionDetection
{
    public class ScaleValue
    {
        private double maxValue;
        private double minValue;
        private double newMinValue;
        /// <summary>
        /// With the two-argument constructor the target range is 0 to 100, since newMinValue keeps
        /// its default of zero.
        /// </summary>
        private double newMaxValue = 100;


        public ScaleValue(int min, int max)
        {
            this.minValue = min;
            this.maxValue = max;
        }
        public ScaleValue(int min, int max, int newMin, int newMax)
        {
            this.minValue = min;
            this.maxValue = max;
            this.newMinValue = newMin;
            this.newMaxValue = newMax;
        }

        /// <summary>
        /// Преоброзовывает значение из заданного диапазоне в новый диапазон
        /// </summary>
        /// <param name="value">Значение для преоброзования</param>
        /// <returns>Новое значение</returns>
        public int Scale(int value)
        {
            // Clamping happens before the formula, so inputs outside the source range never
            // extrapolate past the target ends.
            if (value > maxValue)
                return (int)Math.Round(newMaxValue);
            if (value < minValue)
                return (int)Math.Round(newMinValue);

            // Example: source 0..200, target 0..100, value 50 gives 50 / 200 * 100 + 0 = 25.
            double newVal = (value - minValue) / (maxValue - minValue) * (newMaxValue - newMinValue) + newMinValue;

            return (int)Math.Round(newVal);
        }
        /// <summary>
        /// Преоброзовывает значение из нового диапазоне в заданный диапазон
        /// </summary>
        /// <param name="value">Значение для преоброзования</param>
        /// <returns>Новое значение</returns>
        public int ReverseScale(int value)
        {
            if (value > newMaxValue)
                return (int)Math.Round(maxValue);
            if (value < newMinValue)
                return (int)Math.Round(minValue);

            // Inverse of Scale: with the same ranges, value 25 gives 25 * 200 / 100 + 0 = 50;
            // Math.Round rounds midpoints to even.
            double newVal = ( value-newMinValue) * (maxValue - minValue) / ( newMaxValue-newMinValue) +minValue;

            return (int)Math.Round(newVal);
        }
    }

}
