namespace VideoSource
{
    /// <summary>
    /// Stored by number; NET_PROTOCOL_UNSUPPORTED is 3, not 0, so a zeroed value means TCP.
    /// </summary>
    public enum NET_PROTOCOL_TYPE
    {
        //только TCP
        [Name("Refl_NET_PROTOCOL_TCP")]
        TCP = 0,
        //только UDP
        [Name("Refl_NET_PROTOCOL_UDP")]
        UDP = 1,
        //Multicast UDP
        [Name("Refl_NET_PROTOCOL_MULTI")]
        MULTICAST = 2,
        //Не подключаться
        [Name("Refl_NET_PROTOCOL_NONE")]
        NET_PROTOCOL_UNSUPPORTED = 3,
        //Autodetect UDP > TCP
        [Name("Refl_NET_PROTOCOL_AUTO")]
        RTSP_AUTO = 4
    }
}
