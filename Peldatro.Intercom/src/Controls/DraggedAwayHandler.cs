/*
 * Declares a callback that receives the IntercomPanel raising it as sender.
 */
using System.Windows.Forms;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Settings;

namespace Peldatro.Intercom.Controls
{
    public delegate void DraggedAwayHandler(IntercomPanel sender);
}
