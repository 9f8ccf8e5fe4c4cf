/*
 * Declares a drop callback that passes the dragged panel, the target panel and a
 * SpaceRequestDirection place.
 */
namespace Peldatro.Intercom.Controls
{
	public delegate void PanelDroppedHandler(IntercomPanel dragged, IntercomPanel droppedOn, SpaceRequestDirection place);
}
