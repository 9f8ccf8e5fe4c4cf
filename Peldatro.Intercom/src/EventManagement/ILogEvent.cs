/*
 * Declares a contract whose single method builds a log string for the event.
 */
namespace Peldatro.Intercom.EventManagement
{
    public interface ILogEvent
    {
        string CreateLogString();
    }
}
