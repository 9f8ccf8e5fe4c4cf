namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Контекст работы с потоком SourceStream
    /// </summary>
    public class SourceStreamContext
    {
        /// <summary>
        /// Позиция потока данных
        /// </summary>
        public long streamPosition = -1;
        /// <summary>
        /// Имя файла, в котором в последний раз выполнялось чтение потока данных
        /// </summary>
        public string fileFullName = "";
        /// <summary>
        /// Конструктор
        /// </summary>
        public SourceStreamContext()
        {
        }
    }
}
