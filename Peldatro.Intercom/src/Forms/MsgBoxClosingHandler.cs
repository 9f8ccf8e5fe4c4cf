/*
 * Defines a callback that receives the DialogResult of a closing message box.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
    public delegate void MsgBoxClosingHandler(DialogResult result);
}
