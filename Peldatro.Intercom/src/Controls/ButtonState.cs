/*
 * Lists the three states a button can be in: Normal, Over, Pressed.
 */
using System.Windows.Forms;
using Peldatro.Intercom.Components;

namespace Peldatro.Intercom.Controls
{
    enum ButtonState
    {
        Normal, Over, Pressed
    }
}
