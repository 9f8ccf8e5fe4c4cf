/*
 * Contract that creates a BaseFrame instance for a given runtime frame Type.
 */
using System;
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.VideoCamRecord.ReusableFramePool
{
    public interface IFrameFactory
    {
        BaseFrame CreateFrame(Type frameType);
    }
}
