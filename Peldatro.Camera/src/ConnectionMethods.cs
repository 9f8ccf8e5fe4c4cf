namespace Peldatro.Camera
{
    /// <summary>
    /// Способ, которым подключено устройство
    /// </summary>
    public enum ConnectionMethods
    {
        Unknown,
        LAN,
        WiFi,
        Mobile,
        VPN,
        /// <summary>
        /// По адресу, которого нет ни на одном интерфейсе устройства
        /// </summary>
        Other,
        Direct,
        Registration,
        Hostname,
        WebSite,
        WWW,
        /// <summary>
        /// По проводной сети и по Wi-Fi (адреса есть на обоих интерфейсах)
        /// </summary>
        Both
    }
}
