/*
 * LTE interface settings: inherited address fields, enable and presence flags, and an access point
 * name with login credentials.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
    public interface IMobileSettings : INetworkInterfaceInfo, ICloneable
    {
        bool Enabled { get; set; }
        bool Exists { get; set; }
        string AccessPointName { get; set; }
        string Login { get; set; }
        string Password { get; set; }
    }
}
