/*
 * Defines record states: none, deleted, write started and write finished.
 */
namespace Peldatro.Intercom.Recording
{
    public enum RecordStatus
    {
        None,
        Deleted,
        WriteStarted,
        WriteFinished
    }
}
