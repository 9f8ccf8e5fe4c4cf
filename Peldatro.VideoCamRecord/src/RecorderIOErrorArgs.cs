using System;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Ошибка ввода-вывода записчика: вид ошибки, каталог архива и признак, что ошибка возникла
    /// (true) или прошла (false).
    /// </summary>
    public class RecorderIOErrorArgs : EventArgs
    {
        public RecorderTypeIOError TypeIOError { get; private set; }
        public string Directory { get; private set; }
        public bool State { get; private set; }

        public RecorderIOErrorArgs(RecorderTypeIOError typeIOError, string directory, bool state)
        {
            TypeIOError = typeIOError;
            Directory = directory;
            State = state;
        }
    }
}
