/*
 * Delegate type for record search results, which receives a client id and a raw native record
 * pointer.
 */
using System;

namespace Peldatro.BSeries.CamSettings
{
    public delegate void SearchRecFileCallbackEx(UInt32 dwClientID, IntPtr pRecFile);
}
