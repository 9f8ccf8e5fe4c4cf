/*
 * Holds the public, mutable state for a presenting thread: requested and current times with their
 * bounds, the seek mode, and stop and reset flags. No locking is shown.
 */
using System;

namespace Peldatro.FilePlayerEx
{
    public class AutoPresentControl
    {
        public System.Threading.Thread autoPresentThread=null;
        /// <summary>
        /// Starts unsignaled, so any thread waiting on it blocks until Set is called.
        /// </summary>
        public System.Threading.ManualResetEvent autoPresentRun=new System.Threading.ManualResetEvent(false);
        public DateTime demandPresentTime = DateTime.MinValue;
        public DateTime presentTime = DateTime.MinValue;
        public VideoSource.TimeSpanBound presentBounds = new VideoSource.TimeSpanBound(DateTime.MinValue, DateTime.MaxValue);
        public VideoSource.TimeSpanBound demandPresentBounds;
        public bool stop = false;
        public VideoSource.PositionSeekType seekType = VideoSource.PositionSeekType.KeyFrame;
        public bool demandPresenterReset = false;
    }
}
