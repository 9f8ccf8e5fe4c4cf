/*
 * PPPoE settings: enable flag, IP address string and account credentials, cloneable.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
    public interface IPPPoESettings : ICloneable
    {
        bool Enabled { get; set; }
        string IPAddress { get; set; }
        string UserName { get; set; }
        string Password { get; set; }

    }
}
