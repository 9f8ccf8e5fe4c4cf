namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Имя структуры: VIDEOLOSE_CONFIG
    /// Описание: Отсутствие видеосигнала
    /// </summary>
    public struct VIDEOLOSE_CONFIG
    {
        /// <summary>
        /// Three bytes and then a short, so one padding byte comes before AutoClearTime.
        /// </summary>
        public byte DetectOpen;
        public byte Output;
        public byte Record;
        public short AutoClearTime;
    }
}
