using System;
using VideoSource;

namespace Peldatro.VideoCamRecord.ReusableFramePool
{
    /// <summary>
    /// Makes an empty frame of the given frame class through its parameterless constructor; the pool
    /// fills it by copying the target frame into it.
    /// </summary>
    public class FrameFactory : IFrameFactory
    {
        public BaseFrame CreateFrame(Type frameType)
        {
            if (frameType == null)
                throw new ArgumentNullException("frameType");
            if (!typeof(BaseFrame).IsAssignableFrom(frameType) || frameType.IsAbstract)
                throw new ArgumentException(frameType.FullName, "frameType");

            return (BaseFrame)Activator.CreateInstance(frameType, true);
        }
    }
}
