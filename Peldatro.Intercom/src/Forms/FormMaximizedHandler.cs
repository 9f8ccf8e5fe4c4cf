/*
 * Defines a callback that receives the IntercomForm that was maximized.
 */
namespace Peldatro.Intercom.Forms
{
    public delegate void FormMaximizedHandler(IntercomForm form);
}
