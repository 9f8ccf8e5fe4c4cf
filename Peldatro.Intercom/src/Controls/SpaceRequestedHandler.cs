/*
 * Defines an above/below direction and a callback that passes it along with the requesting panel.
 */
namespace Peldatro.Intercom.Controls
{
    public enum SpaceRequestDirection{Above, Below}

    public delegate void SpaceRequestedHandler(IntercomPanel sender, SpaceRequestDirection place);
}
