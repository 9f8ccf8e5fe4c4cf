namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: MEDIA_SERVER
    /// Описание: Порты стриминга
    /// </summary>
    public struct MEDIA_SERVER
    {
        /// <summary>
        /// Byte-sized enable flags, then 16-bit ports for RTSP and MMS.
        /// </summary>
        public byte bRtspOpen;
        public byte bMmsOpen;
        public ushort rtspPort;
        public ushort mmsPort;
        public short res;
    }
}
