/*
 * Maps a value linearly from one range to another and clamps inputs outside the source range to
 * the target bounds. Instances hold fixed ranges for forward and reverse mapping.
 */
using System;
using static System.Math;

namespace Peldatro
{
    public class ScaleValueD
    {
        private readonly double fromLow, fromHigh;
        private readonly double toLow, toHigh;

        /// <summary>
        /// Both ranges must be strictly increasing, so ReverseScale, which uses the target range as
        /// its source, never divides by zero.
        /// </summary>
        public ScaleValueD(double fromLow, double fromHigh, double toLow = 0, double toHigh = 100)
        {
            if (fromLow >= fromHigh)
            {
                throw new RangeInvalidException(fromLow, fromHigh);
            }

            if (toLow >= toHigh)
            {
                throw new RangeInvalidException(toLow, toHigh);
            }

            this.fromLow = fromLow;
            this.fromHigh = fromHigh;
            this.toLow = toLow;
            this.toHigh = toHigh;
        }

        public double Scale(double value)
        {
            return Scale(value, fromLow, fromHigh, toLow, toHigh);
        }

        public double ReverseScale(double value)
        {
            return Scale(value, toLow, toHigh, fromLow, fromHigh);
        }

        public static double Scale(double value, double fromLow, double fromHigh, double toLow = 0, double toHigh = 100)
        {
            if (fromLow >= fromHigh)
            {
                throw new RangeInvalidException(fromLow, fromHigh);
            }

            // Unlike the source range, an empty target range passes this check, and every value
            // then maps to toLow.
            if (toLow > toHigh)
            {
                throw new RangeInvalidException(toLow, toHigh);
            }

            if (value < fromLow)
            {
                return toLow;
            }

            if (value > fromHigh)
            {
                return toHigh;
            }

            // With range 0 to 10 mapped onto the default 0 to 100, the value 2.5 gives 2.5 / 10 *
            // 100 + 0 = 25.
            return (value - fromLow) / (fromHigh - fromLow) * (toHigh - toLow) + toLow;
        }
    }
}
