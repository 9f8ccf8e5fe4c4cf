using System;
using VideoSource;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Кадр, полученный для записи, и поток, которому он принадлежит. Кадр запоминает свою
    /// принадлежность (<see cref="FrameAssignmentExtensions.GetFrameAssignment"/>), чтобы она
    /// сохранилась, пока кадр проходит через фрейм буфер.
    /// </summary>
    public class BaseFrameEventArgs : EventArgs
    {
        public BaseFrame Frame { get; private set; }
        public FrameAssignment FrameAssignment { get; private set; }

        public BaseFrameEventArgs(BaseFrame frame, FrameAssignment frameAssignment)
        {
            Frame = frame;
            FrameAssignment = frameAssignment;
            if (frame != null)
                frame.SetFrameAssignment(frameAssignment);
        }
    }
}
