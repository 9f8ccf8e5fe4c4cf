/*
 * Recording limit kinds, with zero meaning none, plus a start/stop recording state.
 */
namespace Peldatro.DeviceStreamReceptionInterface
{
    public enum RecordLimitType : int
    {
        None = 0,
        Duration,
        Size
    }

    public enum RecordOnlineState : int
    {
        Start,
        Stop,
    }
}
