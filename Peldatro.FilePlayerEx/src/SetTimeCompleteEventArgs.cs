/*
 * Carries a set-time request's target and the position actually reached, so handlers can compare
 * them; both are fixed at construction.
 */
using System;

namespace Peldatro.FilePlayerEx
{
    public class SetTimeCompleteEventArgs
    {
        public DateTime SetTimePosition { get; private set; }
        public DateTime ActualTimePosition { get; private set; }
        public SetTimeCompleteEventArgs(DateTime setTime, DateTime actualTime)
        {
            SetTimePosition = setTime;
            ActualTimePosition = actualTime;
        }
    }
}
