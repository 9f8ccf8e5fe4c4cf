namespace Peldatro.VideoCamRecord.TaskIO
{
    /// <summary>
    /// Обработчик сообщений завершения выполнения транзактных событий
    /// сервиса ввода-вывода на диск
    /// </summary>
    /// <param name="sender">Категория, отправившая собыйтие</param>
    /// <param name="e">Информация об собыйтии</param>
    public delegate void TaskIOEventHandler(object sender, TaskIOEventArgs e);
}
