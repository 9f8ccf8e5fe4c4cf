/*
 * ZenroRel schedule values with explicit numbers; 3 is skipped, so RecordPirSend is 4.
 */
namespace Peldatro.BSeries.ZenroRel
{
    public enum ScheduleTypesZenroRel
    {
        RecordPermanentSend = 0,
        RecordMotionSend = 1,
        RecordInputSend = 2,
        RecordPirSend = 4
    }
}
