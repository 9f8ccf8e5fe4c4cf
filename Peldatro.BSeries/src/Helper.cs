/*
 * Rescales a float from one maximum to another, rounding to a byte.
 */
using System;

namespace Peldatro.BSeries
{
    public static class Helper
    {
        public static Byte Scaling(
            float value,
            float initialMaxLim,
            float finalMaxLim)
        {
            // For example, 50 of 100 scaled to 255 gives 127.5, which rounds away from zero to
            // 128.
            return (Byte)Math.Round((value / initialMaxLim) * finalMaxLim, MidpointRounding.AwayFromZero);
        }
    }
}
