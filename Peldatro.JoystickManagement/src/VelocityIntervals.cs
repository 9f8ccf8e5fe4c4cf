/*
 * Converts an axis offset into a velocity in five steps. The range from 0 to the maximum offset is
 * cut into five equal intervals. The offset is rounded up to the end of its interval, and that
 * boundary is scaled so the maximum offset maps to the maximum velocity. Each axis caches one
 * interval list for the last maximum seen, shared by every caller and rebuilt whenever a different
 * maximum arrives.
 */
using System.Collections.Generic;

namespace Peldatro.JoystickManagement
{
    public class VelocityIntervals
    {
        private static uint xMaxOffsetUsed;
        private static uint yMaxOffsetUsed;
        
        private static List<int> xIntervals;
        private static List<int> yIntervals;

        public static int GetCurVelocityX(uint xOffset, uint xMaxOffset, uint xMaxVelocity)
        {
            if (xOffset == 0)
            {
                return 0;
            }
            if (xMaxOffset != xMaxOffsetUsed)
            {
                xIntervals = CreateVelocityIntervals(xMaxOffset);
                xMaxOffsetUsed = xMaxOffset;
            }

            // Offsets beyond the maximum fall through the loop to the last boundary, which equals
            // the maximum offset, so the result is capped at the maximum velocity. Example:
            // maxOffset 1000, maxVelocity 50, offset 450 rounds up to 600 and gives 30.
            int velocity = xIntervals[xIntervals.Count - 1];

            foreach (int interval in xIntervals)
            {
                if(xOffset <= interval)
                {
                    velocity = interval;
                    break;
                }
            }
            return (int)(velocity * (float)xMaxVelocity / (float)xMaxOffset);
        }
        public static int GetCurVelocityY(uint yOffset, uint yMaxOffset, uint yMaxVelocity)
        {
            if (yOffset == 0)
            {
                return 0;
            }
            if (yMaxOffset != yMaxOffsetUsed)
            {
                yIntervals = CreateVelocityIntervals(yMaxOffset);
                yMaxOffsetUsed = yMaxOffset;
            }
            int velocity = yIntervals[yIntervals.Count - 1];

            foreach (int interval in yIntervals)
            {
                if (yOffset <= interval)
                {
                    velocity = interval;
                    break;
                }
            }
            return (int)(velocity * (float)yMaxVelocity / (float)yMaxOffset);
        }

        /// <summary>
        /// по заданному диапазону смещений формирует n интервалов скоростей
        /// </summary>
        /// <param name="maxOffset"></param>
        /// <returns></returns>
        private static List<int> CreateVelocityIntervals(uint maxOffset)
        {
            int intervalsCount = 5;
            
            int step = (int)(maxOffset / intervalsCount);

            List<int> list = new List<int>(intervalsCount);
            for (int i = 0; i < intervalsCount; ++i)
            {
                list.Add(step * (i + 1));
            }
            // The last boundary is set to maxOffset itself to absorb the remainder of the integer
            // division: 1003 gives 200, 400, 600, 800, 1003.
            list[intervalsCount - 1] = (int)maxOffset;
            return list;
        }
    }
}
