/*
 * Contract for deriving stream parameters from a frame and its packets, enumerated in ascending
 * key order.
 */
namespace Peldatro.BSeries.SDK.MediaStream
{
    interface IFillFrameStrategy
    {
        AbstractStreamParams FillFrame(Peldatro.CameraStream.StreamFrame frame, System.Collections.Generic.SortedDictionary<int, Peldatro.Net.DeviceRequests.SDKMediaPacket>.ValueCollection framePackets);
    }
}
