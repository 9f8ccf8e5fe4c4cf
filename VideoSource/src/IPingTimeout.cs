/*
 * Declares cloneable ping settings: an enable flag and a timeout value.
 */
using System;

namespace VideoSource
{
    public interface IPingTimeout : ICloneable
    {
        bool PingEnabled { get; set; }
        int PingTimeout { get; set; }
    }
}
