namespace Peldatro.Camera
{
    /// <summary>
    /// Протокол поиска устройств в сети
    /// </summary>
    public enum DeviceSearchProtocol
    {
        Unknown,
        Broadcast,
        Multicast,
        NetPELDATRO
    }
}
