/*
 * Holds local and global reachability timeouts and declares a lookup that returns a timeout for an
 * IP address string.
 */
using System;

namespace VideoSource
{
    public interface IHostAccessibleTimeout : ICloneable
    {
        int LocalHostAccessibleTimeout { get; set; }
        int GlobalHostAccessibleTimeout { get; set; }

        int GetHostAccessibleTimeoutByIP(string ipAddress);
    }
}
