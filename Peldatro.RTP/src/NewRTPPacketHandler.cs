/*
 * A callback that receives an RTPPacket and answers with a bool.
 */
namespace Peldatro.RTP
{
    public delegate bool NewRTPPacketHandler(RTPPacket packet);
}
