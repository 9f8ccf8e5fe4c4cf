using Peldatro.Device.BusinessLogic;

namespace VideoSource
{
    /// <summary>
    /// Stored by number; NONE is 3, not 0, so a zeroed value means TCP.
    /// </summary>
    public enum NET_PROTOCOL_TYPE
    {
        //только TCP
        [Name("Refl_NET_PROTOCOL_TCP")]
        NET_PROTOCOL_TCP = 0,
        //только UDP
        [Name("Refl_NET_PROTOCOL_UDP")]
        NET_PROTOCOL_UDP = 1,
        //Multicast UDP
        [Name("Refl_NET_PROTOCOL_MULTI")]
        NET_PROTOCOL_MULTI = 2,
        //Не подключаться
        [Name("Refl_NET_PROTOCOL_NONE")]
        NET_PROTOCOL_NONE = 3,
        //Autodetect UDP > TCP
        [Name("Refl_NET_PROTOCOL_AUTO")]
        NET_PROTOCOL_AUTO = 4
    }
}
