/*
 * Defines settings groups, with All alongside the connection, network and authentication groups.
 */
namespace Peldatro.Intercom.Settings
{
    public enum IntercomSettingsGroup
    {All, Connection, Network, Authentication}
}
