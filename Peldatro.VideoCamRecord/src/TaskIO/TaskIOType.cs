namespace Peldatro.VideoCamRecord.TaskIO
{
    /// <summary>
    /// Представляет активность по выполнению задачи
    /// </summary>
    public enum TaskIOStatus
    {
        /// <summary>
        /// Задача создана но ще не отправлена на планирование.
        /// </summary>
        Created = 0,

        /// <summary>
        /// Задача ожидает очереди на выполнение в планировщике.
        /// </summary>
        WaitingToRun = 2,

        /// <summary>
        /// Задача была запущена, но еще не завершена.
        /// </summary>
        Running = 3,


        /// <summary>
        /// Задача успешно выполнилась.
        /// </summary>
        RanToCompletion = 5,

        /// <summary>
        /// Отмена задачи была подтверждена, однако выполнение убрали из очереди
        /// в стадии завершения.
        /// </summary>
        Canceled = 6,

        /// <summary>
        /// Задача завершилась ошибкой, будучи однократно запущенной.
        /// </summary>
        Faulted = 7
    }

    /// <summary>
    /// Тип выполняемой задачи
    /// </summary>
    public enum TaskIOType
    {
        /// <summary>
        /// Неизвестное единичное транзактное событие
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Открытия файла на запись
        /// </summary>
        Opening = 1,

        /// <summary>
        /// Пакетная запись данных в файл
        /// </summary>
        Writing = 2,

        /// <summary>
        /// Закрытия файла записи
        /// </summary>
        Closing = 3
    }
}
