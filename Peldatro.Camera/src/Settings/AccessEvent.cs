/*
 * Holds one recorded access event: its id, alarm type, time stamp, and the person-pass and
 * lock-open event arguments attached to it.
 */
using System;

namespace Peldatro.Camera.Settings
{
    public class AccessEvent
    {
        public long ID { get; set; }
        public AlarmType EventType { get; set; }
        public DateTime TimeStamp { get; set; }
        public PersonPassEventArgs PersonEvent { get; set; }
        public LockOpenEventArgs LockOpenEvent { get; set; }
    }
}
