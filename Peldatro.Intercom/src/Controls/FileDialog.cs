/*
 * Declares a browse callback whose by-reference flag lets a handler set cancel.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
    public delegate void BrowseClickHandler(ref bool cancel);
}
