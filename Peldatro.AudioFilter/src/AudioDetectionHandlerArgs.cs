using System;

namespace Peldatro.AudioFilter
{
    /// <summary>
    /// Arguments of the audio detector's alarm event: the alarm went on or off.
    /// </summary>
    public class AudioDetectionHandlerArgs : EventArgs
    {
        public bool IsAlarmOn { get; private set; }

        public AudioDetectionHandlerArgs(bool isAlarmOn)
        {
            IsAlarmOn = isAlarmOn;
        }
    }
}
