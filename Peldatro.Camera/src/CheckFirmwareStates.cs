namespace Peldatro.Camera
{
    /// <summary>
    /// Результат проверки файла прошивки. Порядок значений - по возрастанию серьёзности:
    /// BaseCamera.CheckFirmwareFile берёт наибольшее из результатов проверки модели и версии.
    /// </summary>
    public enum CheckFirmwareStates
    {
        /// <summary>
        /// Проверка не выполнялась
        /// </summary>
        Unknown,
        /// <summary>
        /// Файл подходит устройству
        /// </summary>
        OK,
        /// <summary>
        /// Файл прошивки другого исполнения устройства
        /// </summary>
        AnotherFirmwareFile,
        /// <summary>
        /// Файл не подходит устройству
        /// </summary>
        UnknownFileType
    }
}
