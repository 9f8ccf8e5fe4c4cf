using static System.Math;

namespace Peldatro {
    public class ScaleValue {
        private readonly int fromA, fromB;
        private readonly int toA, toB;

        public ScaleValue(int a, int b, int c = 0, int d = 100) {
            if (a >= b) {
                throw new Peldatro.RangeInvalidException(a, b);
            }

            if (c >= d) {
                throw new Peldatro.RangeInvalidException(c, d);
            }

            fromA = a;
            fromB = b;
            toA = c;
            toB = d;
        }

        public int Scale(int value) {
            return Scale(value, fromA, fromB, toA, toB);
        }

        public int ReverseScale(int value) {
            return Scale(value, toA, toB, fromA, fromB);
        }

        public static int Scale(int value, int a, int b, int c = 0, int d = 100) {
            if (a >= b) {
                throw new RangeInvalidException(a, b);
            }

            if (c > d) {
                throw new RangeInvalidException(c, d);
            }

            if (value < a) {
                return c;
            }

            if (value > b) {
                return d;
            }

            return (int)Round(((double)value - a) / (b - a) * (d - c) + c);
        }
    }
}
