/*
 * A callback that is given an SSRC as an unsigned 32-bit value.
 */
using System;

namespace Peldatro.RTP
{
    public delegate void NewSSRCHandler(UInt32 SSRC);
}
