/*
 * Defines a callback that passes the IntercomForm together with its previous Screen.
 */
using System.Windows.Forms;

namespace Peldatro.Intercom.Forms
{
    public delegate void IntercomFormScreenChangedHandler(IntercomForm sender, Screen oldScreen);
}
