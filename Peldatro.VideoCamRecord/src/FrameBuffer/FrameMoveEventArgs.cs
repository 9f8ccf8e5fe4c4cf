using System;
using VideoSource;

namespace Peldatro.VideoCamRecord.FrameBuffer
{
    /// <summary>
    /// Кадр, перемещенный в очередь фрейм буфера (Frame) или извлеченный из неё (OldFrame).
    /// </summary>
    public class FrameMoveEventArgs : EventArgs
    {
        public BaseFrame Frame { get; private set; }
        public BaseFrame OldFrame { get; private set; }

        public FrameMoveEventArgs(BaseFrame frame, BaseFrame oldFrame)
        {
            Frame = frame;
            OldFrame = oldFrame;
        }
    }
}
