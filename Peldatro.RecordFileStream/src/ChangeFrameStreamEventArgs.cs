using System;

namespace Peldatro.RecordFileStream
{
    /// <summary>
    /// Делегат события смены потока
    /// </summary>
    public delegate void ChangeFrameStreamEventHandler (object sender, ChangeFrameStreamEventArgs args);

    /// <summary>
    /// Аргументы события смены потока
    /// </summary>
    public class ChangeFrameStreamEventArgs : EventArgs
    {
        /// <summary>
        /// Имя предыдущего потока
        /// </summary>
        public string PreviousFileName { get; private set; }
        /// <summary>
        /// Имя следующего потока
        /// </summary>
        public string NextFileName { get; private set; }
        
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="previousFileName">Имя предыдущего потока</param>
        /// <param name="nextFileName">Имя следующего потока</param>
        public ChangeFrameStreamEventArgs(string previousFileName, string nextFileName)
        {
            // Both names are stored as given, with no null or empty check; either may be null.
            PreviousFileName = previousFileName;
            // Set only in the constructor, so the pair stays fixed for the life of the event args.
            NextFileName = nextFileName;
        }
    }
}
