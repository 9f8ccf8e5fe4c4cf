/*
 * Records on the camera's input alarm and can keep recording while an optional second audio stream
 * is running. An alarm-on starts recording and arms a one-shot two-minute timer. When the timer
 * fires, recording stops unless that stream is running. When the stream reports Stopped, recording
 * ends at once. Each change to the recording state happens under stateChangeLockObject. StopWork
 * unsubscribes from all three sources, drops the timer and raises a sudden stop.
 */
using Peldatro.Camera;
using log4net;
using System;
using System.Threading;
using Peldatro.CameraStream;

namespace Peldatro.VideoCamRecord
{
    public class RecordManagerForIntercomDoor : Peldatro.VideoCamRecord.BaseRecordManager
    {
        /// <summary>
        /// 2 × 60 × 1000 = 120000 ms, used as the due time of a timer that fires only once.
        /// </summary>
        const UInt32 timeout = 2 * 60 * 1000; // 2 minutes

        private readonly IAMCamera camera;
        private readonly IOptionalFrameSource optionalFrameSource;
        private readonly IDoor door;
        
        private Timer timeoutTimer;
        
        private Boolean isRecordStarted;
        /// <summary>
        /// True while the optional stream reports Started; TimeoutHandler reads it to decide
        /// whether recording may outlast the timeout.
        /// </summary>
        private Boolean isDoubleAudioStarted;
        private readonly Object stateChangeLockObject = new Object();
        
        public RecordManagerForIntercomDoor(IAMCamera camera, IOptionalFrameSource optionalFrameSource, IDoor door)
        {
            if (camera == null) throw new ArgumentNullException("camera");
            if (optionalFrameSource == null) throw new ArgumentNullException("optionalFrameSource");
            if (door == null) throw new ArgumentNullException("door");

            this.camera = camera;
            this.optionalFrameSource = optionalFrameSource;
            this.door = door;
        }

        public override void StartWork()
        {
            lock (stateChangeLockObject)
            {
                camera.InputAlarm += camera_CamInputAlarm;
                optionalFrameSource.FrameSourceStateChanged += optionalFrameSource_FrameSourceStateChanged;
                door.DoorOpened += door_DoorOpened;
            }
        }

        public override void StopWork()
        {
            lock (stateChangeLockObject)
            {
                camera.InputAlarm -= camera_CamInputAlarm;
                optionalFrameSource.FrameSourceStateChanged -= optionalFrameSource_FrameSourceStateChanged;
                door.DoorOpened -= door_DoorOpened;

                DeleteTimer();

                // A sudden stop is raised even when no recording is in progress.
                Stop(StopRecordType.SuddenStop);
            }
        }

        private void DeleteTimer()
        {
            if (timeoutTimer != null) timeoutTimer.Dispose();
            timeoutTimer = null;
        }
        
        private void camera_CamInputAlarm(Object sender, AlarmStatusChangedArgs args)
        {
            // Alarm-off is ignored here; only the timeout, the stream stopping or StopWork ends a
            // recording.
            if (args.IsAlarmOn)
            {
                lock (stateChangeLockObject)
                { 
                    // A repeated alarm-on during a recording neither restarts the timer nor raises
                    // another start.
                    if (!isRecordStarted)
                    {
                        isRecordStarted = true;
                        DeleteTimer();
                        // A period of Timeout.Infinite makes the callback run once, timeout
                        // milliseconds after arming.
                        timeoutTimer = new Timer(TimeoutHandler, null, timeout, Timeout.Infinite);
                        OnStartRecord(this, new EventArgs());
                    }
                }
            }
        }

        private void door_DoorOpened(Object sender, EventArgs e)
        {
            lock (stateChangeLockObject)
            {
            }
        }

        private void optionalFrameSource_FrameSourceStateChanged(Object sender, FrameSourceStateEventArgs e)
        {
            switch (e.State)
            {
                case StreamState.Started:
                    isDoubleAudioStarted = true;
                    break;
                case StreamState.Stopped:
                    isDoubleAudioStarted = false;
                    lock (stateChangeLockObject)
                    {
                        // Example: while recording, the stream stops; this gives a normal stop and
                        // deletes the pending timer.
                        if (isRecordStarted) Stop(StopRecordType.NormalStop);
                    }
                    break;
                default:
                    // Any other stream state throws back into whoever raised the state-change
                    // event.
                    throw new EnumValueIsUnexpectedException<StreamState>(e.State);
            }
        }

        private void TimeoutHandler(Object state)
        {
            lock (stateChangeLockObject)
            {
                // Example: alarm at 0 s, stream started at 30 s and still running at 120 s;
                // nothing stops and the timer is not re-armed, so recording lasts until the stream
                // stops or StopWork runs.
                if (isRecordStarted && !isDoubleAudioStarted) Stop(StopRecordType.NormalStop);
            }
        }

        private void Stop(StopRecordType stopRecordType)
        {
            // Every caller holds stateChangeLockObject; the flag and timer are cleared before the
            // stop handlers are notified.
            isRecordStarted = false;
            DeleteTimer();
            OnStopRecord(this, new StopRecordEventArgs(stopRecordType));
        }
    }
}
