namespace Peldatro.BSeries.CamSettings
{
    /// <summary> 
    /// Структура: UPNP_CONFIG
    /// Описание: UPnP Настройки 
    /// </summary>
    public struct UPNP_CONFIG
    {
        /// <summary>
        /// Ports are signed 16-bit, so values above 32767 read as negative.
        /// </summary>
        public short upnpOpen;
        public byte upnpEthNo;
        public byte upnpMode;
        public short upnpPortWeb;	//web 端口
        public short upnpPortData;	//数据端口
        public uint upnpHost;
        public short upnpStatusWeb;
        public short upnpStatusData;
    }
}
