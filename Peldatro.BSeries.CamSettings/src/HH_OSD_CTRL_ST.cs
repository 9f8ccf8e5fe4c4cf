namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_OSD_CTRL_ST 
    /// Описание: OSD управление
    /// </summary>
    public struct HH_OSD_CTRL_ST
    {
        /// <summary>
        /// Nonzero shows the overlay; X and Y give its position as 16-bit values.
        /// </summary>
        public int Show;
        public short X;
        public short Y;
    }
}
