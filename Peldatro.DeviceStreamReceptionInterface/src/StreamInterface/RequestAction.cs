namespace Peldatro.StreamInterface
{
    /// <summary>
    /// Действие, запрашиваемое у службы приёма потоков. Передаётся в запросе числом (Int32).
    /// </summary>
    public enum RequestAction : int
    {
        /// <summary>
        /// Нет действия: пустой (нулевой) буфер не является запросом.
        /// </summary>
        None = 0,
        Play,
        Stop,
        Start,
        Screenshot,
    }
}
