using System;
using System.ComponentModel;

namespace Peldatro.MotionDetection
{
    /// <summary>
    /// Raises when alarm with given message occurs.
    /// </summary>
    /// <param name="sender">Object which send message. </param>
    /// <param name="message">String message.</param>
    public delegate void AlarmEventHandler(object sender, object message);

    /// <summary>
    /// None is distinct from Inactive and is the last value, not the default.
    /// </summary>
    public enum AlarmState { Inactive, Active, None }

    /// <summary>
    /// Listeners are started and stopped explicitly and must be disposed when no longer needed.
    /// </summary>
    public interface IAlarmListener : IDisposable
    {
        void Start();
        void Stop();
    }

    /// <summary>
    /// Dispose is a command alongside Start and Stop, matching the listener's IDisposable.
    /// </summary>
    public enum CommandStatus { Start, Stop, Dispose }

    /// <summary>
    /// Raises when alarm command given.
    /// </summary>
    /// <param name="sender">Object which give command.</param>
    /// <param name="status">Given command.</param>
    /// <param name="e">Event arguments.</param>
    public delegate void CommandListenerCausedHandler(object sender, CommandStatus status, CancelEventArgs e);
}
