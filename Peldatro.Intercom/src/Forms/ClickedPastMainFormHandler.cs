/*
 * Defines a callback that takes no arguments and returns nothing.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
    public delegate void ClickedPastMainFormHandler();
}
