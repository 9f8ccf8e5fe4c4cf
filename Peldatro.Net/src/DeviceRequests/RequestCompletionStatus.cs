namespace Peldatro.Net.DeviceRequests
{
    /// <summary>
    /// Статус завершения запроса.
    /// </summary>
    public enum RequestCompletionStatus
    {
        /// <summary>
        /// Нормальное завершение.
        /// </summary>
        Success,
        /// <summary>
        /// Завершение с ошибкой.
        /// </summary>
        Error,
        /// <summary>
        /// Завершение с отменой.
        /// </summary>
        Cancel
    }
}
