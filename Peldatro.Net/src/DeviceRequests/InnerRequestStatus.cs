namespace Peldatro.Net.DeviceRequests
{
    /// <summary>
    /// Статус внутреннего запроса.
    /// </summary>
    public enum InnerRequestStatus
    {
        /// <summary>
        /// Выполнение завершено.
        /// </summary>
        Completed,
        /// <summary>
        /// Ожидание.
        /// </summary>
        Waiting,
        /// <summary>
        /// Инициализация.
        /// </summary>
        Initializing,
        /// <summary>
        /// Выполняется.
        /// </summary>
        Running,
        /// <summary>
        /// Завершение. Устанавливается перед статусом Completed.
        /// </summary>
        Completing
    }
}
