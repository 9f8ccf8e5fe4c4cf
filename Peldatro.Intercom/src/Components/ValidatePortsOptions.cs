/*
 * Bit flags selecting which ports to check; CheckAllPorts combines all three, giving 7.
 */
using System;

namespace Peldatro.Intercom.Components
{
    [Flags]
    public enum ValidatePortsOptions
    {
        None = 0,
        CheckWebPort = 1,
        CheckDataPort = 2,
        CheckRtspPort = 4,
        CheckAllPorts = CheckWebPort | CheckDataPort | CheckRtspPort
    }
}
