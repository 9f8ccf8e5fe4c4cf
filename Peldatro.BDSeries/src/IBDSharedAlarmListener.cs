using Peldatro.MotionDetection;
using Schedule;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Interaction logic for alarm listeners that support shared alarms.
    /// </summary>
    public interface IBDSharedAlarmListener : IAlarmListener
    {
        /// <summary>
        /// Port used to receive events (shared port).
        /// </summary>
        ushort Port { get; }
    }
}
