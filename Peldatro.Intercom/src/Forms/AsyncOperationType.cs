/*
 * Lists three internal operation kinds: starting or resuming playback, and showing one frame.
 */
using System.Windows.Forms;
using Peldatro.Intercom;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Recording;

namespace Peldatro.Intercom.Forms
{
    internal enum AsyncOperationType
    {
        StartPlaying,
        ResumePlaying,
        ShowOneFrame
    }
}
