/*
 * Short-based flags selecting what an event triggers, such as email, SMS, UDP or HTTP sending.
 */
using System;

namespace Peldatro.DeviceStreamReceptionInterface
{
    [Flags]
    public enum EventActionType : short
    {
        None = 0,
        EmailSending = 0b1,
        SmsSending = 0b10,
        UdpSending = 0b100,
        HttpSending = 0b1000,
        DoAction = 9
    }
}
