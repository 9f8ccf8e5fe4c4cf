/*
 * Application log event of the joystick type that carries EventMessages.MSG_DISCONN and an empty
 * first argument.
 */
using Peldatro.ApplicationLog;

namespace Peldatro.JoystickManagement
{
    public class JoystickAbortedLogEvent : Event
    {
        public JoystickAbortedLogEvent() : base("",
                                                EventType.Joystick,
                                                EventMessages.MSG_DISCONN)
        {
        }
    }
}
