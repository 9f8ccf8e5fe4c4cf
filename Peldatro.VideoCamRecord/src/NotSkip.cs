using VideoSource;

namespace Peldatro.VideoCamRecord
{
    /// <summary>
    /// Алгоритм пропуска кадров, который не пропускает ни одного кадра (по умолчанию).
    /// </summary>
    public class NotSkip : IFrameSkiper
    {
        public void Start()
        {
        }

        public bool NeedSkipFrame(BaseFrame frame)
        {
            return false;
        }
    }
}
