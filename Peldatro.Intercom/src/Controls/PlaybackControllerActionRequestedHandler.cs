/*
 * Declares a callback that passes one requested PlaybackControllerAction value.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
    public delegate void PlaybackControllerActionRequestedHandler(PlaybackControllerAction action);
}
