/*
 * Lists the playback controller actions: none, play/pause, previous frame, next frame.
 */
namespace Peldatro.Intercom.Controls
{
    public enum PlaybackControllerAction
    {
        None, PlayPause, PrevFrame, NextFrame
    }
}
