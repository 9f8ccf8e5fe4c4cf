/*
 * VPN settings: enable flag, server URL, IP address string and account credentials, all
 * read-write.
 */
using System;


namespace Peldatro.Camera.NetworkSettings
{

    public interface IVPNSettings : ICloneable
    {
        bool Enabled { get; set; }
        string ServerURL { get; set; }
        string IPAddress { get; set; }
        string UserName { get; set; }
        string Password { get; set; }

    }
}
