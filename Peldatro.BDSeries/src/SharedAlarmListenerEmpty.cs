using Peldatro.BDSeries;
using Peldatro.MotionDetection;
using Schedule;
using System.Collections.Generic;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Provides dummy functionality for listening to camera's alarms.
    /// </summary>
    public class SharedAlarmListenerEmpty : IBDSharedAlarmListener
    {
        /// <summary>
        /// Port used to receive events (shared port).
        /// </summary>
        public ushort Port { get; private set; }

        public event AlarmEventHandler AlarmOn { add { } remove { } }
        public event AlarmEventHandler AlarmOff { add { } remove { } }
        public event AlarmEventHandler MotionDetectorSignalGet { add { } remove { } }

        /// <summary>
        /// Checks if the start of monitoring of alarms.
        /// </summary>
        public bool IsDetectionRaised { get { return false; } }

        /// <summary>
        /// Checks if the monitoring start input alarm.
        /// </summary>
        public bool IsSensorRaised { get { return false; } }
        public void Start()
        {
        }
        public void Stop()
        {
        }
        public void Dispose()
        {
        }

        public List<ScheduleTask[]> MotionDetectionSchedule { get ; set ; }

        /// <summary>Initialisation SharedAlarmListenerEmpty instance</summary>
        /// <param name="port">Port used to receive events (shared port).</param>
        public SharedAlarmListenerEmpty(ushort port)
        {
            Port = port;
        }
    }
}
