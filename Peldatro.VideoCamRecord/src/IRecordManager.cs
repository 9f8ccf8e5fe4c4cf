/*
 * Exposes the StartWork and StopWork controls and the StartRecord and StopRecord events, plus a
 * ScheduleTask list and whether a schedule interval is currently active.
 */
using System;
using System.Collections.Generic;
using Schedule;

namespace Peldatro.VideoCamRecord
{
    public interface IRecordManager
    {
        event EventHandler StartRecord;
        event StopRecordEventHandler StopRecord;

        void StartWork();
        void StopWork();

        bool IsScheduleIntervalActive { get; }
        IList<ScheduleTask> Schedule { get; }
    }
}
