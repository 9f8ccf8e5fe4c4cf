/*
 * Runs a subclass's WorkerThread on a background thread, watches idle time with a one-second ping
 * timer, counts frames into the shared StreamInfo and raises NewFrame and CameraStreamStateChanged
 * to subscribers. Start resets the stop event, cancellation token, note and error, reports
 * Started, then launches RunWorker. Stop marks the stop as requested, signals, and waits up to
 * five seconds for the worker. When WorkerThread returns, RunWorker reports Stopped if Stop was
 * called and Error otherwise, with the note that PingTimer_Elapsed or a caught exception left.
 * Subclasses call StartPingTimer and OnNewFrame from the worker and must watch stopEvent or
 * cancellationToken to end.
 */
using System;
using System.Threading;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using VideoSource;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;

namespace Peldatro.WebSourceView
{
    /// <summary>
    /// Base of the network stream sources: runs the worker thread of the subclass, watches for lost
    /// video with a ping timer and passes frames and state changes to its subscribers.
    /// </summary>
    public class WebSource : IDisposable
    {
        #region Public
        public event CameraEventHandler NewFrame;
        public event CameraStreamStateChangedHandler CameraStreamStateChanged;

        public virtual int VideoFrameRate { get { return 0; } }
        public virtual int AudioBitrate { get { return 0; } }
        public virtual int VideoFrameQueueLength { get { return 0; } }
        public virtual int AudioFrameQueueLength { get { return 0; } }
        public virtual VideoResolution Resolution { get { return streamInfo?.Resolution; } }

        public StreamInfo StreamInfo { get { return streamInfo; } }

        /// <summary>
        /// The error that ended the worker thread, or null.
        /// </summary>
        public Exception FatalError { get; protected set; }

        public bool IsDisposed { get; private set; }

        /// <summary>
        /// Taken from one static counter through Interlocked, so every instance gets a distinct
        /// number even when built on several threads; the first is 1.
        /// </summary>
        public int ID { get; } = Interlocked.Increment(ref lastID);

        /// <summary>
        /// Milliseconds without data after which the stream counts as lost; 0 or less turns the check off.
        /// </summary>
        public int VideoLostTimeout
        {
            get { return videoLostTimeout; }
            set { videoLostTimeout = value; }
        }

        public WebSource()
        {
        }

        public WebSource(string source, ConString connectingParams, StreamInfo streamInfo)
        {
            this.source = source;
            this.connectingParams = connectingParams;
            this.streamInfo = streamInfo;
        }

        public virtual void Start()
        {
            // Start on a disposed object throws; a second Start while a worker thread exists
            // returns without doing anything.
            if (IsDisposed) throw new ObjectDisposedException(GetType().Name);
            if (thread != null) return;

            stopEvent = new ManualResetEvent(false);
            cancellationSource = new CancellationTokenSource();
            cancellationToken = cancellationSource.Token;
            isStopRequested = false;
            FatalError = null;
            streamStateChangeNote = "";
            // Resetting the read time keeps the time before this start from counting as idle in
            // the ping check.
            lastSuccessReadTime = DateTime.Now;

            curState = StreamState.Started;
            // Started is raised on the calling thread before the worker exists, so subscribers see
            // it before any frame or end state.
            isStreamStartedMessageSended = true;
            OnCameraStreamStateChanged(curState, "");

            // A background thread does not keep the process alive if Stop is never called.
            thread = new Thread(RunWorker) { Name = "web source " + connectingParams?.ip + " " + source, IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Tells the worker threads to end without waiting for them.
        /// </summary>
        public void SignalToStop()
        {
            stopEvent?.Set();
            // Cancel can throw ObjectDisposedException once Dispose has released the source; that
            // case is ignored.
            try { cancellationSource?.Cancel(); } catch (ObjectDisposedException) { }
            // Setting the receipt events wakes any thread waiting for a frame so it can see the
            // stop; nothing here resets them.
            videoFrameReceiptEvent.Set();
            audioFrameReceiptEvent.Set();
        }

        public virtual void Stop()
        {
            // Set before signalling so that RunWorker, when the worker returns, reports Stopped
            // rather than Error.
            isStopRequested = true;
            SignalToStop();
            Thread t = thread;
            // The join is skipped when Stop runs on the worker itself, such as from a handler of
            // an event the worker raised; the wait is capped at 5000 ms and the thread reference
            // is cleared even if the worker is still running.
            if (t != null && t != Thread.CurrentThread)
                t.Join(5000);
            thread = null;
            pingTimer?.Stop();
        }

        public virtual void Pause()
        {
        }

        public virtual void Resume()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Protected
        protected string source;
        protected ConString connectingParams;
        protected StreamInfo streamInfo;
        protected ManualResetEvent stopEvent;
        protected CancellationToken cancellationToken;
        protected StreamState curState = StreamState.Undefined;
        protected DateTime lastSuccessReadTime = DateTime.Now;
        /// <summary>
        /// Default of 20000 ms, that is 20 seconds without data.
        /// </summary>
        protected int videoLostTimeout = 20000;
        protected System.Timers.Timer pingTimer;
        protected bool isStreamStartedMessageSended;
        protected bool isLostFrameAllowed;
        protected string streamStateChangeNote = "";
        protected int dropVideoFrameCount;
        protected int lostVideoFrameCount;
        protected int dropAudioFrameCount;
        protected readonly ManualResetEventSlim videoFrameReceiptEvent = new ManualResetEventSlim(false);
        protected readonly ManualResetEventSlim audioFrameReceiptEvent = new ManualResetEventSlim(false);

        /// <summary>
        /// Receives the stream until stopEvent is set; each subclass reads its own protocol here.
        /// </summary>
        protected virtual void WorkerThread()
        {
        }

        protected void StartPingTimer()
        {
            lastSuccessReadTime = DateTime.Now;
            if (pingTimer == null)
            {
                // Created once and reused by later starts; it ticks every 1000 ms, so a loss is
                // noted up to about a second after the timeout passes.
                pingTimer = new System.Timers.Timer(1000) { AutoReset = true };
                pingTimer.Elapsed += PingTimer_Elapsed;
            }
            pingTimer.Start();
        }

        /// <summary>
        /// Notes the loss once the video-lost timeout has passed without data; the subclasses stop the
        /// stream.
        /// </summary>
        protected virtual void PingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // With the default 20000 ms, a tick 20.5 s after the last frame sets the note with
            // "20"; the base class only records the note and ends nothing.
            TimeSpan idleTime = e.SignalTime - lastSuccessReadTime;
            if (videoLostTimeout > 0 && idleTime > TimeSpan.FromMilliseconds(videoLostTimeout))
                streamStateChangeNote = string.Format(Messages.VideoLostTimeoutExceed, (videoLostTimeout / 1000.0).ToString());
        }

        protected void OnNewFrame(StreamFrame frame)
        {
            // Any frame, audio or video, counts as data for the lost-video check.
            lastSuccessReadTime = DateTime.Now;
            // Counters are updated before subscribers run; with no StreamInfo the frame is still
            // passed on but not counted.
            if (streamInfo != null)
            {
                if (frame.IsAudio) streamInfo.AudioFrameCount++;
                else streamInfo.VideoFrameCount++;
                streamInfo.ByteCount += frame.Length;
            }
            NewFrame?.Invoke(this, frame);
        }

        protected void OnCameraStreamStateChanged(StreamState state, string note)
        {
            CameraStreamStateChanged?.Invoke(state, note);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose returns at once.
            if (IsDisposed) return;
            IsDisposed = true;
            if (disposing)
            {
                // Stop runs only while a worker thread is still referenced.
                if (thread != null) Stop();
                pingTimer?.Dispose();
                pingTimer = null;
                cancellationSource?.Dispose();
            }
        }
        #endregion

        #region Private
        private static int lastID;
        private Thread thread;
        private CancellationTokenSource cancellationSource;
        private volatile bool isStopRequested;

        /// <summary>
        /// Runs the worker; when it ends without Stop being called (lost video, a broken connection)
        /// the subscribers get StreamState.Error with the note telling why.
        /// </summary>
        private void RunWorker()
        {
            try
            {
                WorkerThread();
            }
            catch (ThreadAbortException) { }
            catch (Exception e)
            {
                // The exception is kept in FatalError, its message becomes the note for the Error
                // state, and it is published.
                FatalError = e;
                streamStateChangeNote = e.Message;
                ExceptionManager.Publish(e);
            }
            pingTimer?.Stop();
            curState = isStopRequested ? StreamState.Stopped : StreamState.Error;
            OnCameraStreamStateChanged(curState, streamStateChangeNote);
        }
        #endregion
    }
}
