/*
 * A callback that receives an RTCPCompoundPacket and answers with a bool.
 */
namespace Peldatro.RTP
{
    public delegate bool NewRTCPPacketHandler(RTCPCompoundPacket packet);
}
