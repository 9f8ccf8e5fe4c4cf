/*
 * Defines a callback that passes the resized IntercomForm as its sender.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
    public delegate void IntercomFormResizedHandler(IntercomForm sender);
}
