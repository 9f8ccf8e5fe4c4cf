/*
 * Turns a camera alarm event into start-record and stop-record calls made on a dedicated
 * background thread. Subclasses choose the alarm through SubscribeToAlarm and
 * UnsubscribeFromAlarm. CameraAlarmHandler only queues each alarm change under
 * eventQueueSyncObject and signals hasPendingEvent. WorkMethod drains that queue and raises
 * OnStartRecord or OnStopRecord only when the recording state actually flips. StartWork and
 * StopWork are serialized by startStopSyncObject, and the worker's finally block raises a sudden
 * stop when it exits. A static counter tracks the live worker threads of all instances.
 */
using Peldatro.Camera;
using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Threading;

namespace Peldatro.VideoCamRecord
{
    public abstract class RecordManagerForCameraEvents : BaseRecordManager
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read and written only under startStopSyncObject; it makes a second StartWork throw and
        /// makes StopWork on an idle manager a no-op.
        /// </summary>
        private bool isRunning;
        private readonly object startStopSyncObject;
        private Queue<AlarmStatusChangedArgs> eventQueue;
        private readonly object eventQueueSyncObject;
        /// <summary>
        /// Manual-reset signal that stays set while the queue holds items, so the worker keeps
        /// looping until it has taken the last one.
        /// </summary>
        private ManualResetEvent hasPendingEvent;
        private Thread workThread;
        private CancellationTokenSource cts;
        /// <summary>
        /// Shared by every instance, so it counts the worker threads of all camera-event managers
        /// together.
        /// </summary>
        private static Int32 workThreadCount;
        protected abstract void SubscribeToAlarm(AlarmStatusChangedHandler alarmHandler);
        protected abstract void UnsubscribeFromAlarm(AlarmStatusChangedHandler alarmHandler);
        protected IAMCamera Camera { get; private set; }

        /// <summary>
        /// CompareExchange with 0 and 0 is an atomic read: it writes 0 only when the value is
        /// already 0, so the count never changes here.
        /// </summary>
        public static int WorkThreadCount { get { return Interlocked.CompareExchange(ref workThreadCount, 0, 0); } }

        public override void StartWork()
        {
            lock (startStopSyncObject)
            {
                if (isRunning) throw new ObjectAlreadyRunningException(this);
                isRunning = true;

                lock (eventQueueSyncObject) // Возможен сбой сразу после остановки работы - 
                {                           // приятельский поток ещё работает.
                    // Discards alarm changes queued during an earlier run, so the new worker does
                    // not start or stop recording on stale states.
                    eventQueue.Clear();
                    hasPendingEvent.Reset();
                }

                // The subscription comes before the thread starts; alarms that arrive in between
                // simply wait in the queue.
                SubscribeToAlarm(CameraAlarmHandler);

                String s = String.Format("Рабочий поток {0} ({1}:{2}).", GetType().Name, Camera.conString.ip, Camera.conString.port);
                cts = new CancellationTokenSource();
                // The token is captured in a local, so this worker keeps watching its own run's
                // token even after a later start replaces cts.
                var token = cts.Token;
                workThread = new Thread(() => WorkMethod(token)) {
                    Name = s,
                    IsBackground = true
                };
                workThread.Start();
            }
        }

        public override void StopWork()
        {
            lock (startStopSyncObject)
            {
                if (!isRunning) return;
                isRunning = false;

                // Unsubscribing first stops new events from being queued; Cancel then wakes the
                // worker through token.WaitHandle.
                UnsubscribeFromAlarm(CameraAlarmHandler);
                cts.Cancel();


                try
                {
                    // The worker gets 500 ms to exit on its own, then it is aborted and given up
                    // to another 500 ms; any exception here is swallowed, and isRunning is already
                    // false.
                    if (!workThread.Join(500))
                    {
                        workThread.Abort();
                        workThread.Join(500);
                    }
                    workThread = null;
                    cts.Dispose();
                }
                catch { }
            }
        }

        private void WorkMethod(CancellationToken token)
        {
            // The address and port are copied once for the logs and exception reports of this run.
            String ip = Camera.conString.ip;
            UInt16 port = Camera.conString.port;

            Interlocked.Increment(ref workThreadCount);
            if (log.IsDebugEnabled) log.DebugFormat(LogMessages.RMan_WorkThreadStarted, GetType().Name, ip, port, WorkThreadCount);

            try
            {
                // Local to the thread, so every run begins in the not-recording state whatever the
                // previous run ended in.
                Boolean isRecordStarted = false;
                while (!token.IsCancellationRequested)
                {
                    WaitHandle.WaitAny(new WaitHandle[] { hasPendingEvent, token.WaitHandle });
                    // Cancellation wins over pending events; alarms still queued at that point are
                    // dropped.
                    if (token.IsCancellationRequested) break;

                    AlarmStatusChangedArgs alarmEventArgs;
                    lock (eventQueueSyncObject)
                    {
                        // If the signal is set while the queue is empty, reset it and wait again
                        // rather than dequeue from an empty queue.
                        if (eventQueue.Count == 0)
                        {
                            hasPendingEvent.Reset();
                            continue;
                        }

                        alarmEventArgs = eventQueue.Dequeue();
                        // Resetting only after the last item is taken lets WaitAny return at once
                        // while more events remain.
                        if (eventQueue.Count == 0) hasPendingEvent.Reset();
                    }

                    // Example: the alarms on, on, off give one start (the second on is ignored)
                    // and then one stop.
                    if (alarmEventArgs.IsAlarmOn)
                    {
                        if (!isRecordStarted)
                        {
                            // isRecordStarted is set even if the start handler throws, so the next
                            // alarm-off still issues a matching stop.
                            try { OnStartRecord(this, alarmEventArgs); }
                            catch (Exception x) { ExceptionManager.Publish(new StartRecordOnCamEventException(ip, port, GetType().Name, x)); }
                            isRecordStarted = true;
                        }
                    }
                    else // alarm is off
                    {
                        if (isRecordStarted)
                        {
                            try { OnStopRecord(this, new StopRecordEventArgs(StopRecordType.NormalStop)); }
                            catch (Exception x) { ExceptionManager.Publish(new StopRecordOnCamEventException(ip, port, GetType().Name, x)); }
                            isRecordStarted = false;
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Any other failure ends the loop and the thread; the finally block below still
                // runs.
                ExceptionManager.Publish(new CamEventHandlingException(ip, port, GetType().Name, x));
            }
            finally
            {
                // The sudden stop is raised on every exit, whether or not recording was started in
                // this run.
                try { OnStopRecord(this, new StopRecordEventArgs(StopRecordType.SuddenStop)); }
                catch (Exception x) { ExceptionManager.Publish(new StopRecordOnCamEventException(ip, port, GetType().Name, x)); }

                Interlocked.Decrement(ref workThreadCount);
                if (log.IsDebugEnabled) log.DebugFormat(LogMessages.RMan_WorkThreadStopped, GetType().Name, ip, port, WorkThreadCount);
            }
        }

        private void CameraAlarmHandler(Object sender, AlarmStatusChangedArgs args)
        {
            // Runs on the camera's event thread; it only queues the change, so the recording work
            // never runs on that thread.
            if (log.IsDebugEnabled) log.DebugFormat(LogMessages.RMan_AlarmEventReceived, GetType().Name, args.AlarmType, Camera.conString.ip, Camera.conString.port, args.IsAlarmOn);
            lock (eventQueueSyncObject)
            {
                eventQueue.Enqueue(args);
                hasPendingEvent.Set();
            }
        }

        public override String ToString()
        {
            // Gives the full type name with the camera address and channel in quotes, as ip/ch
            // plus the channel number.
            return String.Format("{0}(\"{1}/ch{2}\")", GetType().FullName, Camera.conString.ip, Camera.conString.channel);
        }

        public RecordManagerForCameraEvents(IAMCamera camera)
        {
            if (camera == null) throw new ArgumentNullException(ExtensionMethods.NameOf(() => camera));
            Camera = camera;
            startStopSyncObject = new Object();
            eventQueue = new Queue<AlarmStatusChangedArgs>();
            eventQueueSyncObject = new Object();
            // Starts unsignaled, so the worker blocks until the first alarm is queued or the run
            // is cancelled.
            hasPendingEvent = new ManualResetEvent(false);
        }
    }
}
