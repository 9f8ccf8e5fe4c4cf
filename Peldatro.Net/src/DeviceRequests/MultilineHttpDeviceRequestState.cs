/*
 * Per-run state holding the lines MultilineHttpDeviceRequest collects for the current block;
 * disposing clears them.
 */
using System.Collections.Generic;

namespace Peldatro.Net.DeviceRequests
{

public class MultilineHttpDeviceRequestState : DeviceRequestState
{
    public List<string> Lines { get; } = new List<string>();

    public MultilineHttpDeviceRequestState(int requestID) : base(requestID)
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            Lines.Clear();
    }
}

}
