/*
 * One-bit event flags that can be OR-combined: VideoMotionAlarm is 1 and each later member
 * doubles, up to OutputContactStateChanged at 1024.
 */
using System;

namespace Peldatro.DeviceStreamReceptionInterface
{
    [Flags]
    public enum DeviceEventType : int
    {
        None = 0,
        VideoMotionAlarm = 0b1,
        PirMotionAlarm = 0b10,
        VideoLoss = 0b100,
        IncomingCall = 0b1000,
        DoorOpen = 0b10000,
        LockOpen = 0b100000,
        DoorLongOpen = 0b1000000,
        DoorTamper = 0b10000000,
        DeviceTamper = 0b100000000,
        InputAlarm = 0b1000000000,
        OutputContactStateChanged = 0b10000000000
    }
}
