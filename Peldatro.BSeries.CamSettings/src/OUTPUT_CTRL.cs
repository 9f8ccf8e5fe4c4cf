namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: OUTPUT_CTRL
    /// Описание: Управление выводом
    /// </summary>
    public struct OUTPUT_CTRL
    {
        /// <summary>
        /// Output channel number and its new state, one byte each.
        /// </summary>
        public byte ChannelNo;
        public byte Status;
    }
}
