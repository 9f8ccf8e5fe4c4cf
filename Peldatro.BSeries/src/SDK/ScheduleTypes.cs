/*
 * Schedule kinds: recording, timer video and timer snapshot.
 */
namespace Peldatro.BSeries.SDK
{
    internal enum ScheduleTypes
    {
        RecordSchedule,
        TimerVideoSchedule,
        TimerSnapSchedule
    }
}
