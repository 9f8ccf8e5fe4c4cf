/*
 * Declares a delegate type taking a sender and an untyped signal.
 */
using Peldatro.Core;

namespace Peldatro.BSSeries
{
    /// <summary>
    /// Handlers receive the signal as object and must cast it themselves.
    /// </summary>
    public delegate void MotionDetectorSignalGetHandler(object sender, object signal);
}
