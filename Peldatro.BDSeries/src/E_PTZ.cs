/*
 * Emulates a pan/tilt/zoom device in software, turning movement calls into events instead of
 * device requests. Direction and zoom calls store a command and a repeat interval under a shared
 * lock and signal a ManualResetEvent. A background worker started by the constructor waits on that
 * event, reads the pair, raises DirectionChanged or ZoomChanged, then either sleeps and repeats or
 * resets the event so the command fires once. Every Stop* movement method runs one shared lambda
 * that clears the command and resets the event. GoToPreset raises HomePosition whatever the id,
 * the iris, focus, brush, lamp and preset-storing calls do nothing, and Dispose ends the worker.
 */
using System;
using System.Threading;

namespace Peldatro.BDSeries
{
    class E_PTZ : IBDPTZ
    {
        /// <summary>
        /// Handlers receive a signed step of 2 and the axis it applies to: Up gives -2 on Tilt,
        /// Down +2, Left +2 on Pan and Right -2.
        /// </summary>
        public delegate void DirectionChangedHandler(int rotation, EPTZFunction ePTZFunction);
        public event DirectionChangedHandler DirectionChanged;

        /// <summary>
        /// Handlers run on the worker thread, not on the thread that called Up, Left or the other
        /// movement methods.
        /// </summary>
        protected virtual void OnDirectionChanged(int rotation, EPTZFunction ePTZFunction)
        {
            if (DirectionChanged != null)
                DirectionChanged(rotation, ePTZFunction);
        }

        public delegate void ZoomChangedHandler(float zoom);
        public event ZoomChangedHandler ZoomChanged;

        /// <summary>
        /// Raised from the worker with a step of +0.1 for ZoomPlus and -0.1 for ZoomMinus.
        /// </summary>
        protected virtual void OnZoomChanged(float zoom)
        {
            if (ZoomChanged != null)
                ZoomChanged(zoom);
        }

        public delegate void HomePositionHandler();
        public event HomePositionHandler HomePosition;

        /// <summary>
        /// Unlike the other two events, this one is raised on the caller's thread, from GoToPreset.
        /// </summary>
        protected virtual void OnHomePosition()
        {
            if (HomePosition != null)
                HomePosition();
        }

        /// <summary>
        /// currentCommand and sleepTime are written together under sync and read together by the
        /// worker, so the worker never pairs one command with another command's interval.
        /// </summary>
        private EPTZCommandType currentCommand = EPTZCommandType.None;
        private Thread ptzCommandThread;
        /// <summary>
        /// Volatile so the worker loop sees the flag that Dispose sets without taking the lock.
        /// </summary>
        private volatile bool isGeneralStop = false;
        // If 0 then Stop
        int sleepTime;
        /// <summary>
        /// Signalled while a command is pending. For repeating moves it stays set, so WaitOne
        /// returns at once on every pass and only the sleep paces the loop.
        /// </summary>
        System.Threading.ManualResetEvent re = new System.Threading.ManualResetEvent(false);
        private readonly object sync = new object();

        protected bool _isPanSupported = true;

        public bool IsPanSupported
        {
            get { return this._isPanSupported; }
        }

        protected bool _isTiltSupported = true;

        public bool IsTiltSupported
        {
            get { return this._isTiltSupported; }
        }

        protected bool _isZoomSupported = true;

        public bool IsZoomSupported
        {
            get { return this._isZoomSupported; }
        }

        public bool IsFocusSupported
        {
            get { return false; }
        }

        /// <summary>
        /// Built once in the constructor and shared by StopUp, StopDown, StopLeft, StopRight and
        /// both zoom stops, so any of them halts whatever command is current.
        /// </summary>
        private System.Action stop;

        public E_PTZ()
        {
            stop = new System.Action(() =>
                {
                    lock (sync)
                    {
                        // Resetting under the same lock as the worker's read means the worker sees
                        // either the old command before the stop or None after it, never a
                        // half-updated pair.
                        re.Reset();
                        sleepTime = 0;
                        currentCommand = EPTZCommandType.None;
                    }
                });

            // Marked as a background thread so an undisposed instance does not keep the process
            // alive.
            ptzCommandThread = new Thread(ExecutePTZCommand);
            ptzCommandThread.IsBackground = true;
            ptzCommandThread.Start();
        }

        private void ExecutePTZCommand()
        {
            isGeneralStop = false;
            try
            {
                while (!isGeneralStop)
                {
                    re.WaitOne();
                    // Dispose sets the event only to wake this wait, so the flag is checked again
                    // before a command runs.
                    if (isGeneralStop)
                        break;

                    EPTZCommandType command;
                    int sleep;
                    lock (sync)
                    {
                        command = currentCommand;
                        sleep = sleepTime;
                        // A zero interval marks a one-shot command, so the event is reset here and
                        // the next pass blocks until another call sets it.
                        if (sleep <= 0)
                            re.Reset();
                    }

                    // None has no case, so a pass that wakes just after a stop raises nothing.
                    switch (command)
                    {
                        case EPTZCommandType.StartUpCommand:
                            OnDirectionChanged(-2, EPTZFunction.Tilt);
                            break;
                        case EPTZCommandType.StartDownCommand:
                            OnDirectionChanged(2, EPTZFunction.Tilt);
                            break;
                        case EPTZCommandType.StartLeftCommand:
                            OnDirectionChanged(2, EPTZFunction.Pan);
                            break;
                        case EPTZCommandType.StartRightCommand:
                            OnDirectionChanged(-2, EPTZFunction.Pan);
                            break;
                        case EPTZCommandType.StartPlusZoomCommand:
                            OnZoomChanged(0.1f);
                            break;
                        case EPTZCommandType.StartMinusZoomCommand:
                            OnZoomChanged(-0.1f);
                            break;
                    }

                    // The interval paces the repeats: speed 10 gives 5000 / 10 = 500 ms, so
                    // DirectionChanged fires about twice a second until a stop.
                    if (sleep > 0)
                    {
                        Thread.Sleep(sleep);
                    }
                }
            }
            catch (ThreadAbortException) { }
        }

        public void Dispose()
        {
            // Set before signalling so the woken worker sees the flag and leaves the loop.
            isGeneralStop = true;
            re.Set();
            try
            {
                // Gives the worker 200 ms to exit, and the event is closed only when it did.
                if (ptzCommandThread != null)
                    if (!ptzCommandThread.Join(200))
                        ptzCommandThread.Abort();
                    else
                        re.Close();
            }
            catch { }
        }

        public void Up(int speed)
        {
            // Speed 0 returns before the division below and leaves any running command unchanged.
            if (speed == 0)
                return;

            lock (sync)
            {
                // Higher speed means a shorter wait between steps: speed 1 gives 5000 ms, and
                // speed 50 gives 100 ms.
                sleepTime = 5000 / speed;
                currentCommand = EPTZCommandType.StartUpCommand;
                re.Set();
            }
        }

        public void Down(int speed)
        {
            if (speed == 0)
                return;

            lock (sync)
            {
                sleepTime = 5000 / speed;
                currentCommand = EPTZCommandType.StartDownCommand;
                re.Set();
            }
        }

        public void Left(int speed)
        {
            if (speed == 0)
                return;

            lock (sync)
            {
                sleepTime = 5000 / speed;
                currentCommand = EPTZCommandType.StartLeftCommand;
                re.Set();
            }
        }

        public void Right(int speed)
        {
            if (speed == 0)
                return;

            lock (sync)
            {
                sleepTime = 5000 / speed;
                currentCommand = EPTZCommandType.StartRightCommand;
                re.Set();
            }
        }

        public void StopUp()
        {
            stop();
        }

        public void StopDown()
        {
            stop();
        }

        public void StopLeft()
        {
            stop();
        }

        public void StopRight()
        {
            stop();
        }

        public void ZoomPlus()
        {
            lock (sync)
            {
                // A zero interval makes each ZoomPlus call raise a single ZoomChanged(0.1).
                sleepTime = 0;
                currentCommand = EPTZCommandType.StartPlusZoomCommand;
                re.Set();
            }
        }

        public void StopZoomPlus()
        {
            stop();
        }

        public void ZoomMinus()
        {
            lock (sync)
            {
                sleepTime = 0;
                currentCommand = EPTZCommandType.StartMinusZoomCommand;
                re.Set();
            }
        }

        public void StopZoomMinus()
        {
            stop();
        }

        /// <summary>
        /// The preset id is ignored, and every call reports a return to the home position.
        /// </summary>
        public void GoToPreset(int id)
        {
            OnHomePosition();
        }

        /// <summary>
        /// Does nothing. Movement stops only through the Stop* methods that call the shared stop
        /// action.
        /// </summary>
        public void Stop()
        {
        }

        public void IrisPlus()
        {
        }

        public void IrisMinus()
        {
        }

        public void FocusPlus()
        {
        }

        public void FocusMinus()
        {
        }

        public void StopIrisPlus()
        {
        }

        public void StopIrisMinus()
        {
        }

        public void StopFocusPlus()
        {
        }

        public void StopFocusMinus()
        {
        }

        public void BrushOn()
        {
        }

        public void BrushOff()
        {
        }

        public void LampOn()
        {
        }

        public void LampOff()
        {
        }

        public void AutoFocus()
        {
        }

        public void FixedPreset(int id)
        {
        }
        public void RemovePreset(int id)
        {
        }
    }
}
