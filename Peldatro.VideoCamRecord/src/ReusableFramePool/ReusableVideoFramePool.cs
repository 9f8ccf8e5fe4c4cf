using System;
using VideoSource;

namespace Peldatro.VideoCamRecord.ReusableFramePool
{
    /// <summary>
    /// Pool of video frames. Key and inter frames differ much in size, so of the fitting spare
    /// frames the one with the smallest buffer that still holds the target is handed out; when none
    /// is large enough, the largest, so that as little as possible is reallocated.
    /// </summary>
    public class ReusableVideoFramePool : ReusableFramePool
    {
        public ReusableVideoFramePool(IFrameFactory factory, UInt16 capacity)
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
            lock (vacantContainers)
            {
                FrameContainer bestFit = null, largest = null;
                foreach (FrameContainer container in vacantContainers)
                {
                    BaseFrame cFrame = container.Frame;
                    if (cFrame.GetType() != frameType || cFrame.Type != frame.Type || cFrame.IsPtrContent != isPtrContent)
                        continue;
                    int contentLength = container.ContentLength;
                    if (contentLength >= length)
                    {
                        if (bestFit == null || contentLength < bestFit.ContentLength)
                            bestFit = container;
                    }
                    else if (largest == null || contentLength > largest.ContentLength)
                        largest = container;
                }

                FrameContainer res = bestFit ?? largest;
                if (res != null)
                    vacantContainers.Remove(res);
                return res;
            }
        }
    }
}
