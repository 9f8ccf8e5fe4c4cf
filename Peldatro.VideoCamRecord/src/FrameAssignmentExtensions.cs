using System.Runtime.CompilerServices;
using VideoSource;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Принадлежность кадра потоку записи. Кадр, которому её задали (источник кадров через
    /// <see cref="BaseFrameEventArgs"/> или фрейм буфер при копировании), возвращает заданную;
    /// остальные кадры: видео - видеопоток, звук - первый аудиопоток, прочие - никакой.
    /// </summary>
    public static class FrameAssignmentExtensions
    {
        private class AssignmentHolder
        {
            public FrameAssignment Value;
        }

        private static readonly ConditionalWeakTable<BaseFrame, AssignmentHolder> assignments =
            new ConditionalWeakTable<BaseFrame, AssignmentHolder>();

        public static FrameAssignment GetFrameAssignment(this BaseFrame frame)
        {
            AssignmentHolder holder;
            if (assignments.TryGetValue(frame, out holder))
                return holder.Value;
            if (frame.IsVideo)
                return FrameAssignment.VideoStream;
            if (frame.IsAudio)
                return FrameAssignment.FirstAudioStream;
            return FrameAssignment.None;
        }

        internal static void SetFrameAssignment(this BaseFrame frame, FrameAssignment frameAssignment)
        {
            assignments.GetValue(frame, key => new AssignmentHolder()).Value = frameAssignment;
        }
    }
}
