/*
 * Defines the two vertical orderings for intercom panels: top-down or bottom-up.
 */
namespace Peldatro.Intercom.Forms
{
    public enum IntercomPanelsOrder{TopToBottom, BottomToTop}
}
