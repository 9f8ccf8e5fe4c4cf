namespace EventManager
{
    /// <summary>
    /// Тревожный сигнал камеры, на который настраиваются действия. Хранится в таблицах
    /// CameraSignalAction/CameraSignalAction2 своим именем (колонка CameraSignalType).
    /// </summary>
    public enum CameraSignalType
    {
        /// <summary>
        /// Тревога камеры: детектор движения или тревожный вход
        /// </summary>
        CGF,
        /// <summary>
        /// Детектор звука
        /// </summary>
        AudioDetect
    }
}
