namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Где искать записи камеры
    /// </summary>
    public enum StorageType
    {
        Empty,
        /// <summary>Папки записей программы (хранилище файлового воспроизведения)</summary>
        Archive,
        /// <summary>Видеозаписи на карте памяти устройства</summary>
        SDCard,
        /// <summary>Снимки на карте памяти устройства</summary>
        StorageOnDeviceSnapShot
    }
}
