/*
 * Orders frame statistic items by frame time, earliest first, with null items before all others.
 * When two items share a time, a frame separator goes after the other item.
 */
using System.Collections.Generic;
using Peldatro.AudioVideoFormats;

namespace Peldatro.CameraStream
{
    public class FrameStatisticItemComparer : IComparer<FrameStatisticItem>
    {
        public int Compare(FrameStatisticItem x, FrameStatisticItem y)
        {
            // Null sorts before any non-null item, and two nulls are equal.
            if (x == null)
            {
                if (y == null)
                    return 0;
                return -1;
            }
            else
            {
                if (y == null)
                    return 1;
                //must be first because seconds have can be equally
                if (x.frameTime == y.frameTime)
                {
                    //x==y
                    if (x.type == FrameType.FrameSeparator && y.type != FrameType.FrameSeparator) //видеокадру надо идти раньше, чтобы в конец списка записать FrameSeparator
                        return 1;
                    else if (x.type != FrameType.FrameSeparator && y.type == FrameType.FrameSeparator)
                        return -1;
                    // Same time with both or neither being a separator counts as equal.
                    return 0;
                }
                // Different times use plain DateTime ordering.
                return System.DateTime.Compare(x.frameTime, y.frameTime);
            }
        }
    }
}
