/*
 * Defines a cancel-request callback that carries whether the work is still busy.
 */
namespace Peldatro.Intercom.Forms
{
    public delegate void PogressCancelRequestDelegate(bool isBusy);
}
