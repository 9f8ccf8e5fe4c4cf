/*
 * Identifies a processing pin by its contact and controller indexes, so equality and hashing
 * ignore the triggered duration it also carries.
 */
using System;

namespace Peldatro.BSeries
{
    public class ProcessingPin : IEquatable<ProcessingPin>
    {
        int contactIndex;
        int controllerIndex;
        public int TriggeredDurationOnDeviceMs { get; }

        public ProcessingPin(int contactIndex, int controllerIndex, int triggeredDurationOnDeviceMs)
        {
            this.contactIndex = contactIndex;
            this.controllerIndex = controllerIndex;
            this.TriggeredDurationOnDeviceMs = triggeredDurationOnDeviceMs;
        }

        public bool Equals(ProcessingPin other)
        {
            if (object.Equals(other, null))
            {
                return false;
            }

            return this.contactIndex == other.contactIndex && this.controllerIndex == other.controllerIndex;
        }

        public override int GetHashCode()
        {
            // Shifting the controller index into the upper 16 bits keeps the two apart while
            // contact indexes stay below 65536, e.g. controller 2, contact 5 gives 131072 ^ 5 =
            // 131077.
            return (this.controllerIndex << 16) ^ this.contactIndex;
        }
    }
}
