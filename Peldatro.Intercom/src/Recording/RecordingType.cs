/*
 * Lists the recording kinds: none, snapshot series, video, or the same as in the call log
 * settings.
 */
using Peldatro.Intercom.Settings;

namespace Peldatro.Intercom.Recording
{
    public enum RecordingType
    {
        None,
        SameAsInCallLogSettings,
        SnapshotSeries,
        Video
    }
}
