/*
 * Disposable pool contract: GetVacantFrame obtains a frame based on a target frame, and
 * SetVacantFrame hands one back for reuse.
 */
using System;
using Peldatro.CameraStream;
using VideoSource;

namespace Peldatro.VideoCamRecord.ReusableFramePool
{
    public interface IReusableFramePool : IDisposable
    {
        BaseFrame GetVacantFrame(BaseFrame target);

        void SetVacantFrame(BaseFrame reuse);
    }
}
