using System;

namespace Peldatro.CameraStream
{
    /// <summary>
    /// Аргументы смены состояния источника кадров.
    /// </summary>
    public class FrameSourceStateEventArgs : EventArgs
    {
        public StreamState State { get; private set; }

        public FrameSourceStateEventArgs(StreamState state)
        {
            State = state;
        }
    }
}
