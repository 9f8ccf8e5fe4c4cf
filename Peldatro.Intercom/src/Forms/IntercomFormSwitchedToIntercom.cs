/*
 * Defines a callback that passes the form and the Intercom component it switched to.
 */
using Peldatro.Intercom.Components;

namespace Peldatro.Intercom.Forms
{
    public delegate void IntercomFormSwitchedToIntercom(IntercomForm sender, Peldatro.Intercom.Components.Intercom inter);
}
