namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Тип ошибки ввода-вывода
    /// </summary>
    public enum RecorderTypeIOError
    {
        /// <summary>
        /// Kinds of disk failure reported to RecorderIOErrorHandler.
        /// </summary>
        DirectoryNotFound,
        DiskNotSpace
    }
}
