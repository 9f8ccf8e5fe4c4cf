/*
 * Holds one DateTime position, set only through the constructor and read-only afterwards because
 * its setter is private.
 */
using System;

namespace Peldatro.FilePlayerEx
{
    public class AllPlayersInPositionArgs
    {
        public DateTime CurrentTimePosition { get; private set; }

        public AllPlayersInPositionArgs(DateTime timePosition)
        {
            CurrentTimePosition = timePosition;
        }
    }
}
