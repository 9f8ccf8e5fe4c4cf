/*
 * Holds a camera's IP, MAC address bytes, channel name and channel number. The constructor sets
 * all four together, and each stays writable afterwards through its public setter.
 */
namespace Peldatro.Camera
{
    public class CamInfoForEvent
    {
        public string Ip { get; set; }
        public byte[] MacAddress { get; set; }
        public string ChannelName { get; set; }
        public uint Channel { get; set; }

        public CamInfoForEvent(string ip, byte[] macAddress, string channelName, uint channel)
        {
            Ip = ip;
            MacAddress = macAddress;
            ChannelName = channelName;
            Channel = channel;
        }
    }
}
