namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Тип остановки записи
    /// </summary>
    public enum StopRecordType
    {
        /// <summary>
        /// Экстренный останов записи
        /// </summary>
        SuddenStop,
        /// <summary>
        /// Нормальный останов записи
        /// </summary>
        NormalStop
    }
}
