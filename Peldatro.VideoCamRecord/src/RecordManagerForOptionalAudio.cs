/*
 * Makes recording follow the optional frame source: a Started state starts recording and a Stopped
 * state stops it. IsRecordStarted keeps repeated states from raising duplicate start or stop
 * calls. StopWork unsubscribes, then raises a sudden stop whatever the current state.
 */
using Peldatro.Camera;
using System;
using Peldatro.CameraStream;

namespace Peldatro.VideoCamRecord
{
    public class RecordManagerForOptionalAudio : BaseRecordManager
    {
        private Boolean IsRecordStarted;
        private IOptionalFrameSource optionalFrameSource;

        public RecordManagerForOptionalAudio(IOptionalFrameSource optionalFrameSource)
        {
            this.optionalFrameSource = optionalFrameSource;
        }

        public override void StartWork()
        {
            optionalFrameSource.FrameSourceStateChanged += OptionalFrameSource_FrameSourceStateChanged;
        }

        private void OptionalFrameSource_FrameSourceStateChanged(Object sender, FrameSourceStateEventArgs e)
        {
            // States other than Started and Stopped are ignored and leave the recording state
            // unchanged.
            if (e.State == StreamState.Started)
            {
                if (!IsRecordStarted)
                {
                    // The stream's own event args are passed on as the start-record args.
                    OnStartRecord(this, e);
                    IsRecordStarted = true;
                }
            }
            else if (e.State == StreamState.Stopped)
            {
                if (IsRecordStarted)
                {
                    OnStopRecord(this, new StopRecordEventArgs(StopRecordType.NormalStop));
                    IsRecordStarted = false;
                }
            }
        }

        public override void StopWork()
        {
            optionalFrameSource.FrameSourceStateChanged -= OptionalFrameSource_FrameSourceStateChanged;
            // Raised even when no recording is in progress; the flag is cleared so a later start
            // begins cleanly.
            OnStopRecord(this, new StopRecordEventArgs(StopRecordType.SuddenStop));
            IsRecordStarted = false;
        }
    }
}
