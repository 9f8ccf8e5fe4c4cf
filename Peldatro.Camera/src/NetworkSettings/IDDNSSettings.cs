/*
 * Dynamic DNS configuration contract: enable flag, provider, domain, server address, credentials
 * and optional ports, cloneable as a whole.
 */
using System;

namespace Peldatro.Camera.NetworkSettings
{
    public interface IDDNSSettings : ICloneable
    {
        bool Enabled { get; set; }
        string Provider { get; set; }
        string DomainName { get; set; }
        string ServerURL { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        /// <summary>
        /// Null leaves a port unset.
        /// </summary>
        ushort? ServerPort { get; set; }
        ushort? MapDataPort { get; set; }
        ushort? MapWebPort { get; set; }

    }
}
