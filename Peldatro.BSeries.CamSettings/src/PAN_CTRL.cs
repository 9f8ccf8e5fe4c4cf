namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: PAN_CTRL
    /// Описание: Управление панорамированием
    /// </summary>
    public struct PAN_CTRL
    {
        /// <summary>
        /// Six single bytes, so the structure has no padding.
        /// </summary>
        public byte ChannelNo;
        public byte COMMNo;
        public byte PanType;
        public byte PanCmd;
        public byte Data1;
        public byte Data2;
    }
}
