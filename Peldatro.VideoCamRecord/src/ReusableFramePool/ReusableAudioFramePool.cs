using System;
using VideoSource;

namespace Peldatro.VideoCamRecord.ReusableFramePool
{
    /// <summary>
    /// Pool of audio frames. Audio frames of a stream are nearly all of one size, so the first
    /// fitting spare frame whose buffer holds the target is handed out, else any fitting one.
    /// </summary>
    public class ReusableAudioFramePool : ReusableFramePool
    {
        public ReusableAudioFramePool(IFrameFactory factory, UInt16 capacity)
            : base(factory, capacity)
        {
        }

        protected override FrameContainer FindAndRemoveVacantContainer(BaseFrame frame)
        {
            if (vacantContainers.Count == 0)
                return null;

            Type frameType = frame.GetType();
            bool isPtrContent = frame.IsPtrContent;
            int length = frame.Length;
            Predicate<FrameContainer> fits = (container) =>
            {
                BaseFrame cFrame = container.Frame;
                return cFrame.GetType() == frameType &&
                    cFrame.Type == frame.Type &&
                    cFrame.IsPtrContent == isPtrContent;
            };

            return FindAndRemoveContainer(vacantContainers, (container) => fits(container) && container.ContentLength >= length)
                ?? FindAndRemoveContainer(vacantContainers, fits);
        }
    }
}
