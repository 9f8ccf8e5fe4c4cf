namespace Peldatro.Camera
{
    /// <summary>
    /// Статус соединения слушателя тревог с устройством
    /// </summary>
    public enum ConnectionStatus
    {
        Unknown,
        Waiting,
        Connecting,
        Connected,
        Disconnecting,
        Disconnected
    }
}
