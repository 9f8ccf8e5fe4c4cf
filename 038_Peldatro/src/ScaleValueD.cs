using System;
using static System.Math;

namespace Peldatro
{
    public class ScaleValueD
    {
        private readonly double fromA, fromB;
        private readonly double toA, toB;

        public ScaleValueD(double a, double b, double c = 0, double d = 100)
        {
            if (a >= b)
            {
                throw new RangeInvalidException(a, b);
            }

            if (c >= d)
            {
                throw new RangeInvalidException(c, d);
            }

            fromA = a;
            fromB = b;
            toA = c;
            toB = d;
        }

        public double Scale(double value)
        {
            return Scale(value, fromA, fromB, toA, toB);
        }

        public double ReverseScale(double value)
        {
            return Scale(value, toA, toB, fromA, fromB);
        }

        public static double Scale(double value, double a, double b, double c = 0, double d = 100)
        {
            if (a >= b)
            {
                throw new RangeInvalidException(a, b);
            }

            if (c > d)
            {
                throw new RangeInvalidException(c, d);
            }

            if (value < a)
            {
                return c;
            }

            if (value > b)
            {
                return d;
            }

            return (value - a) / (b - a) * (d - c) + c;
        }
    }
}
