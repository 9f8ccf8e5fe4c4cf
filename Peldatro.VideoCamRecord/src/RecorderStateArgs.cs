/*
 * Event data carrying a recorder's new state, set once in the constructor and read-only
 * afterwards.
 */
using System;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Новое состояние записчика/регистратора данных.
    /// </summary>
    public class RecorderStateArgs : EventArgs
    {
        public RecorderState State { get; private set; }

        public RecorderStateArgs(RecorderState state)
        {
            State = state;
        }
    }
}
