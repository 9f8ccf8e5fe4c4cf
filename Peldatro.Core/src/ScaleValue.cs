/*
 * Maps an integer linearly from one range onto another, by default onto 0..100, and clamps values
 * outside the source range to the target bounds. An instance checks both ranges once in its
 * constructor. Scale runs the static mapping forward, and ReverseScale runs it with the two ranges
 * swapped.
 */
using static System.Math;

namespace Peldatro {
    public class ScaleValue {
        private readonly int fromLow, fromHigh;
        private readonly int toLow, toHigh;

        public ScaleValue(int fromLow, int fromHigh, int toLow = 0, int toHigh = 100) {
            if (fromLow >= fromHigh) {
                throw new Peldatro.RangeInvalidException(fromLow, fromHigh);
            }

            if (toLow >= toHigh) {
                throw new Peldatro.RangeInvalidException(toLow, toHigh);
            }

            this.fromLow = fromLow;
            this.fromHigh = fromHigh;
            this.toLow = toLow;
            this.toHigh = toHigh;
        }

        public int Scale(int value) {
            return Scale(value, fromLow, fromHigh, toLow, toHigh);
        }

        public int ReverseScale(int value) {
            return Scale(value, toLow, toHigh, fromLow, fromHigh);
        }

        public static int Scale(int value, int fromLow, int fromHigh, int toLow = 0, int toHigh = 100) {
            if (fromLow >= fromHigh) {
                throw new RangeInvalidException(fromLow, fromHigh);
            }

            if (toLow > toHigh) {
                throw new RangeInvalidException(toLow, toHigh);
            }

            if (value < fromLow) {
                return toLow;
            }

            if (value > fromHigh) {
                return toHigh;
            }

            // Math.Round rounds midpoints to even. For example, 1 in 0..40 mapped onto 0..100
            // gives 2.5, which is returned as 2, and 50 in 0..200 gives 25.
            return (int)Round(((double)value - fromLow) / (fromHigh - fromLow) * (toHigh - toLow) + toLow);
        }
    }
}
