namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>
    /// Тип запроса устройства
    /// </summary>
    public enum RequestType : int
    {
        /// <summary>
        /// Запрос получения параметров
        /// </summary>
        GET = 0,

        /// <summary>
        ///  Ответ на запрос получения параметров
        /// </summary>
        GET_OK,

        /// <summary>
        /// Ошибка при запросе получения параметров
        /// </summary>
        GET_ERROR,

        /// <summary>
        /// Запрос на установку параметров
        /// </summary>
        SET,

        /// <summary>
        /// Ответ на запрос на установку параметров
        /// </summary>
        SET_OK,

        /// <summary>
        /// Ошибка при запросе на установку параметров
        /// </summary>
        SET_ERROR,

        /// <summary>
        /// Запрос на установку прошивки
        /// </summary>
        SET_FIRMWARE,

        /// <summary>
        /// Ответ на запрос на установку прошивки
        /// </summary>
        SET_FIRMWARE_OK,

        /// <summary>
        /// Запрос установки настроек по умолчанию
        /// </summary>
        SET_DEFAULT,

        /// <summary>
        /// Запрос обновления прошивки
        /// </summary>
        GET_FIRMWARE_UP_STATUS,

        /// <summary>
        /// Ответ на запрос обновления прошивки
        /// </summary>
        GET_FIRMWARE_UP_STATUS_OK,

        /// <summary>
        /// Ошибка запроса обновления прошивки
        /// </summary>
        GET_FIRMWARE_UP_STATUS_ERROR,

        /// <summary>
        /// Запрос на команду
        /// </summary>
        COMMAND,

        /// <summary>
        /// Ответ на запрос команды
        /// </summary>
        COMMAND_OK,

        /// <summary>
        /// Ошибка при запросе на установку команды
        /// </summary>
        COMMAND_ERROR,
    }
}
