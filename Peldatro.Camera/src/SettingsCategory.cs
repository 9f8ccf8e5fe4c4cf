namespace Peldatro.Camera
{
    /// <summary>
    /// Категория настроек
    /// </summary>
    public enum SettingsCategory
    {
        /// <summary>
        /// Работа с изображением
        /// </summary>
        ImageOptions,
        /// <summary>
        /// Работа с видеопотоком
        /// </summary>
        VideoOptions,
        /// <summary>
        /// Работа с сетью
        /// </summary>
        NetworkOptions,
        /// <summary>
        /// Работа с аудио
        /// </summary>
        AudioOptions,
        /// <summary>
        /// Работа с настройками даты и времени
        /// </summary>
        DateTimeOptions
    }
}
