/*
 * Plays a camera stream through a DirectShow graph that is owned by a single worker thread. The
 * public methods, such as Start, Pause, Stop, Resume, Visible and SetPlayWnd, only record the
 * requested state and signal commandEvent. The worker loop then compares the requested state with
 * the graph's actual state and applies the difference. PlayFrame tags each incoming stream frame
 * with a one-letter type, places it in a pooled Frame object (the pool holds at most four), and
 * queues it. The worker sends up to two queued frames to the graph per iteration. Dispose signals
 * the worker, which then leaves its loop, clears the queue and pool, and disposes the graph.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using DirectShowLib;
using System.Threading;
using System.Windows.Forms;
using VideoSource;

using Microsoft.Win32;

using Peldatro.CameraStream;
using Peldatro.DirectShow;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Runtime.InteropServices.ComTypes;

using Peldatro.DirectShowFilterInterfaces;

namespace Peldatro.Player
{
    /// <summary>
    /// Implementation of IAMPlayer based on DirectShow technology.
    /// </summary>
    public class DirectShowPlayer : BasePlayer
    {
        /// <summary>
        /// Used only to build the exceptions that are reported when graph creation or frame playing
        /// fails.
        /// </summary>
        private ConString connectionParameters = null;

        /// <summary>
        /// Set by Dispose and polled with a zero timeout in the worker loop's condition, so the
        /// loop ends at the start of the next iteration.
        /// </summary>
        private ManualResetEvent disposeEvent = new ManualResetEvent(false);
        private Thread GraphWorkerThread = null;
        private int GraphWorkerThreadId;
        /// <summary>
        /// Auto-reset wakeup for the worker. Every state setter and every queued frame signals it.
        /// </summary>
        private AutoResetEvent commandEvent = new AutoResetEvent(false);

        private StreamInfo streamInfo = null;
        private IAMVideoOptions videoOptions = null;

        /// <summary>
        /// Filled by PlayFrame on the caller's thread and drained by the worker. Enqueue, dequeue
        /// and clear are done under a lock on the queue itself.
        /// </summary>
        private Queue<Object> frameQueue = new Queue<object>();

        private VideoGraph videoGraph = null;

        /// <summary>
        /// Once non-null, the worker loop stops and the exception is passed to OnCriticalError.
        /// </summary>
        private Exception criticalException = null;
        /// <summary>
        /// State last applied to the graph window. The worker compares it with visible, which is
        /// the requested state.
        /// </summary>
        private bool graphVisible = true;
        /// <summary>
        /// False from a SetPlayWnd call until the worker has passed the new handle to the graph.
        /// While false, visibility changes and graph starts are deferred.
        /// </summary>
        private bool graphWindowConnected = true;
        private bool visible = true;

        /// <summary>
        /// Setter and getter for the property defining video graph visibility.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                // Wakes the worker so the change is applied without waiting for its 500 ms
                // timeout.
                commandEvent.Set();
            }
        }

        /// <summary>
        /// X coordinate of the beginning of visible picture.
        /// </summary>
        public override UInt32 PictureOffsetX
        {
            get
            {
                // Reads the field once into a local, so a concurrent reset of videoGraph by the
                // worker cannot null it between the check and the use.
                VideoGraph graph = videoGraph;
                if (graph != null)
                    return graph.pictureOffsetX;
                return 0;
            }
        }

        /// <summary>
        /// Y coordinate of the beginning of visible picture.
        /// </summary>
        public override UInt32 PictureOffsetY
        {
            get
            {
                VideoGraph graph = videoGraph;
                if (graph != null)
                    return graph.pictureOffsetY;
                return 0;
            }
        }

        /// <summary>
        /// Current graph status
        /// </summary>
        public PlayerStatus GraphStatus
        {
            get
            {
                if (videoGraph == null)
                    return PlayerStatus.Stop;

                // Any state other than Running or Stopped, which means Paused, falls through to
                // PlayerStatus.Pause.
                switch (videoGraph.CurGraphState)
                {
                    case FilterState.Running:
                        return PlayerStatus.Play;
                    case FilterState.Stopped:
                        return PlayerStatus.Stop;
                }
                return PlayerStatus.Pause;
            }
        }

        private bool isIFrameReceived = false;

        /// <summary>
        /// Reusable frames. A frame marked isFree may be handed out again by GetFreeFrame.
        /// </summary>
        private List<Frame> framePool = new List<Frame>();
        private int framePoolMaxSize = 4;

        private AudioVideoStreamParameters audioVideoParameters = new AudioVideoStreamParameters();

        /// <summary>
        /// GraphVisible setter handler.
        /// </summary>
        /// <param name="parent">Parent control</param>
        delegate void SetDisplayControlHandler(Control parent);

        private IntPtr graphWindowHandle = IntPtr.Zero;

        /// <summary>
        /// Setter and getter for the parent window handle.
        /// </summary>
        public override IntPtr ParentWindowHandle
        {
            get
            {
                // Returns zero while a handle from SetPlayWnd is still waiting to be applied by
                // the worker.
                if (graphWindowConnected)
                    return graphWindowHandle;

                else
                    return IntPtr.Zero;
            }
        }
        /// <summary>
        /// Count of displayed frames from current player start.
        /// </summary>
        public override Int64 DisplayedFramesCount
        {
            get
            {
                if (videoGraph == null)
                    return 0;

                return videoGraph.GrabbedFramesCount;
            }
        }


        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="connectionParameters">Current camera connection parameters</param>
        /// <param name="streamInfo">Current video stream info</param>
        /// <param name="videoOptions">Current video options</param>
        public DirectShowPlayer(ConString connectionParameters, StreamInfo streamInfo,
            IAMVideoOptions videoOptions)
        {
            this.connectionParameters = connectionParameters;
            this.streamInfo = streamInfo;
            this.videoOptions = videoOptions;

            // Read once and kept, so the same parameters can be reused when the graph is rebuilt
            // after a GraphParaliticIleusException.
            audioVideoParameters = streamInfo.GetStreamParameters();

            // The graph is created on this thread, not in the constructor. Until that happens
            // videoGraph is null and PlayFrame discards frames.
            GraphWorkerThread = new Thread(GraphActionThread);
            GraphWorkerThread.Name = "DirectShow graph action thread " + GraphWorkerThread.ManagedThreadId;
            GraphWorkerThreadId = GraphWorkerThread.ManagedThreadId;
            GraphWorkerThread.Start();
        }

        /// <summary>
        /// Graph action thread method.
        /// </summary>
        private void GraphActionThread()
        {
            try
            {
                #region Graph create

                try
                {
                    videoGraph = new VideoGraph();
                    videoGraph.CreateFrameGraph(
                        videoOptions,
                        streamInfo,
                        audioVideoParameters);
                }
                catch (Exception ex)
                {
                    // Storing the failure makes the while condition false straight away. The loop
                    // body is skipped, OnCriticalError is raised, and the finally block still
                    // cleans up.
                    criticalException = new VideoPlayerInitException(connectionParameters, ex);
                }
                #endregion

                while (!(disposeEvent.WaitOne(0, true) || (criticalException != null)))
                {
                    try
                    {
                        // Returns either on a signal or after 500 ms, and the result is ignored.
                        // Every step below therefore runs at least twice a second, which also
                        // drains frames left over from a previous pass.
                        commandEvent.WaitOne(500, true);

                        if (visible != graphVisible)
                        {
                            // While the window is disconnected, graphVisible keeps its old value,
                            // so the change is retried on a later iteration.
                            if (graphWindowConnected)
                            {
                                if (visible)
                                {
                                    #region Video graph controls
                                    if (videoGraph != null)
                                        videoGraph.ShowWindow();
                                    #endregion

                                    graphVisible = true;
                                }
                                else
                                {
                                    #region Video graph controls
                                    if (videoGraph != null)
                                        videoGraph.HideWindow();
                                    #endregion

                                    graphVisible = false;
                                }
                            }
                        }

                        #region Get new window handle
                        if (!graphWindowConnected)
                        {

                            try
                            {
                                IntPtr handle = graphWindowHandle;

                                // For a zero handle, graphWindowConnected stays false. This branch
                                // then repeats on every iteration until a non-zero handle is set.
                                if (handle == IntPtr.Zero)
                                {
                                    //If currently main video graph is active.
                                    if (GraphStatus != PlayerStatus.Stop)
                                        videoGraph.Stop();

                                    graphWindowConnected = false;
                                    videoGraph.SetDisplayControl(IntPtr.Zero);
                                }
                                else
                                {
                                    videoGraph.SetDisplayControl(handle);
                                    graphWindowConnected = true;
                                }
                            }
                            catch (ThreadAbortException e)
                            {
                                // Rethrown so the outer handler ends the loop instead of
                                // publishing the abort as a settings error.
                                throw e;
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new VideoPlayerParamsSettingException("PlayWnd",ex));
                            }
                        }
                        #endregion

                        #region Status changes handle
                        // _status holds the requested state and GraphStatus the actual one.
                        // Nothing happens while they agree.
                        if (_status != GraphStatus)
                        {
                            switch (_status)
                            {
                                case PlayerStatus.Play:
                                    #region Start
                                    try
                                    {
                                        // The start waits until a window is connected. Because
                                        // GraphStatus stays Stop until then, the start is retried
                                        // on each later iteration. ClearBuffer runs before Start
                                        // so stale data in the graph is discarded.
                                        if (graphWindowConnected)
                                        {
                                            videoGraph.ClearBuffer();
                                            videoGraph.Start();
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        criticalException = new VideoPlayerStartException(ex);
                                    }
                                    #endregion
                                    break;
                                case PlayerStatus.Pause:
                                    #region Pause
                                    // Pause is applied only to a running graph, so a stopped graph
                                    // is not moved to paused.
                                    if (GraphStatus == PlayerStatus.Play)
                                        videoGraph.Pause();
                                    #endregion
                                    break;
                                case PlayerStatus.Stop:
                                    #region Stop
                                    videoGraph.Stop();
                                    #endregion
                                    break;
                            }
                        }
                        #endregion

                        // A failed start ends the loop here, before any frame is sent.
                        if (criticalException != null) break;

                        #region Frame handle
                        int frameHandledCounter = 0;
                        Frame frame = null;
                        // At most two frames are handled per pass, so pending commands are checked
                        // again soon. For example, with three frames queued, two are sent and the
                        // third waits for the next wakeup or the 500 ms timeout.
                        while ((frameQueue.Count > 0) && (frameHandledCounter < 2) && (_status == PlayerStatus.Play))
                        {
                            try
                            {
                                #region Get frame
                                lock (frameQueue)
                                {
                                    frame = (Frame)frameQueue.Dequeue();
                                }
                                #endregion

                                #region Sending input frame to the graph
                                // Only the first character of the type is sent. A frame with an
                                // empty type, which PlayFrame produces for unrecognised frame
                                // types, is released without being sent.
                                if (_status == PlayerStatus.Play && videoGraph != null && !string.IsNullOrEmpty(frame.frameType))
                                    videoGraph.SendFrame(frame.Content, frame.frameType[0], frame.Length);
                                #endregion

                                frame.isFree = true;
                                frameHandledCounter++;
                            }
                            catch (ThreadAbortException ex)
                            {
                                throw ex;
                            }
                            catch (GraphParaliticIleusException)
                            {
                                // The stalled graph is torn down and rebuilt with the same
                                // parameters, and Start requests Play again. Setting
                                // graphWindowConnected to false makes the next iteration reattach
                                // the stored window handle, and only then is the new graph
                                // started.
                                videoGraph.Stop();
                                _status = PlayerStatus.Stop;
                                videoGraph.Dispose(); videoGraph = null;
                                graphWindowConnected = false;

                                videoGraph = new VideoGraph();
                                videoGraph.CreateFrameGraph(
                                    videoOptions,
                                    streamInfo,
                                    audioVideoParameters);

                                Start();
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new FramePlayException(connectionParameters, ex));
                            }
                            finally
                            {
                                // Returns the frame to the pool even when sending threw, so a pool
                                // slot is not lost.
                                if (frame != null)
                                {
                                    frame.isFree = true;
                                    frame = null;
                                }
                            }
                        }
                        #endregion
                    }
                    catch (ThreadAbortException)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new VideoPlayerManagementException(ex));
                    }
                } // while (!(disposeEvent.WaitOne(0, true) || (criticalException != null)))

                if (criticalException != null)
                    OnCriticalError(this, criticalException);
            }
            finally
            {
                // Runs on every exit from the worker, whether by dispose, critical error or abort.
                lock (frameQueue)
                {
                    frameQueue.Clear();
                }

                lock (framePool)
                {
                    framePool.Clear();
                }

                // Graph disposal happens here on the worker thread, after the loop has ended.
                DisposePlayer();
            }
        }


        /// <summary>
        /// Public method for sending frame.
        /// </summary>
        /// <param name="frameData">The data of new one frame.</param>
        public override void PlayFrame(Object frameData)
        {
            // Frames that arrive before the graph exists, or while playback is not in the Play
            // state, are discarded.
            if ((videoGraph == null) || (_status != PlayerStatus.Play))
                return;

            StreamFrame frame = (StreamFrame)frameData;
            string frameType = "";

            // Maps the frame to a one-letter type. Audio takes precedence over the video type, and
            // unmatched types stay empty.
            if (frame.IsAudio)
                frameType = "A";
            else
                if (frame.Type == FrameType.VideoI)
                    frameType = "I";
                else
                    if (frame.Type == FrameType.VideoP)
                        frameType = "P";
                    else
                        if (frame.Type == FrameType.VideoB)
                            frameType = "B";
                        else
                            if (frame.Type == FrameType.VideoS)
                                frameType = "S";

            #region Put frame into the queue
            if (frame.Type == FrameType.VideoI)
                isIFrameReceived = true;
            if (!isIFrameReceived)
                return;

            // A null result means all four pooled frames are queued or in use, so the queue is
            // trimmed before another attempt.
            Frame newFrame = GetFreeFrame();
            if (newFrame == null)
            {
                ClearFrameQueue();

                // Example: the queue holds I P P P and a P frame arrives. The clearing drops all
                // four frames and resets isIFrameReceived, so this P frame is dropped too. With
                // the queue P I P P instead, only the leading P is dropped and the new frame takes
                // its slot.
                if (!isIFrameReceived && frame.Type != FrameType.VideoI)
                    return;

                isIFrameReceived = true;

                newFrame = GetFreeFrame();
            }

            // Marked busy before it is queued, so GetFreeFrame cannot hand it out again while it
            // is waiting.
            newFrame.SetFrameContent(frame.Content, frame.Length, frameType);
            newFrame.isFree = false;

            lock (frameQueue)
            {
                frameQueue.Enqueue(newFrame);
            }

            // Wakes the worker so the frame is sent without waiting for the timeout.
            commandEvent.Set();
            #endregion
        }

        private void ClearFrameQueue()
        {
            //If input frame buffer is full
            Frame cf;
            try
            {
                lock (frameQueue)
                {
                    if (frameQueue.Count == 0)
                        return;

                    cf = (Frame)frameQueue.Dequeue();
                    cf.isFree = true;

                    while (frameQueue.Count > 0)
                    {
                        cf = (Frame)frameQueue.Peek();
                        if ((cf.frameType == "I"))
                            break;

                        frameQueue.Dequeue();
                        cf.isFree = true;
                    }

                    if (frameQueue.Count == 0)
                        isIFrameReceived = false;
                }
            }
            catch (Exception ex)
            {
                throw new InputQueueClearException(ex);
            }
        }

        /// <summary>
        /// Returns the first free pooled frame. If none is free, it creates a new one while the
        /// pool is below framePoolMaxSize, and otherwise returns null.
        /// </summary>
        private Frame GetFreeFrame()
        {
            foreach (Frame frame in framePool)
            {
                if (frame.isFree)
                    return frame;
            }

            if (framePool.Count < framePoolMaxSize)
            {
                Frame frame = new Frame();
                lock (framePool)
                {
                    framePool.Add(frame);
                }
                return frame;
            }
            else
                return null;
        }

        /// <summary>
        /// Graph window set handle.
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public override HHERR_CODE SetPlayWnd(IntPtr handle)
        {
            // The handle is applied later by the worker. Until then ParentWindowHandle reports
            // zero.
            graphWindowHandle = handle;
            graphWindowConnected = false;

            commandEvent.Set();
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Pause video stream playing.
        /// </summary>
        public override void Pause()
        {
            // Only records the request. The worker pauses the graph, and only if it is currently
            // running.
            _status = PlayerStatus.Pause;
            commandEvent.Set();
        }

        /// <summary>
        /// Resume video stream playing.
        /// </summary>
        public override void Resume()
        {
            // Same effect as Start. The worker clears the graph buffer and starts it once a window
            // is connected.
            _status = PlayerStatus.Play;
            commandEvent.Set();
        }

        /// <summary>
        /// Stop video stream playing.
        /// </summary>
        public override void Stop()
        {
            // Only records the request. The worker stops the graph on its next pass.
            _status = PlayerStatus.Stop;
            commandEvent.Set();
        }

        /// <summary>
        /// Start video stream playing.
        /// </summary>
        public override void Start()
        {
            // Sets Play again. This is also used by the worker itself after it rebuilds a stalled
            // graph.
            _status = PlayerStatus.Play;
            commandEvent.Set();
        }

        /// <summary>
        /// Get a snapshot from current graph.
        /// </summary>
        /// <returns>Snapshot bitmap</returns>
        public override Bitmap GetPicture()
        {
            // Local copy, so a concurrent reset of the field cannot null the graph between the
            // check and the use.
            VideoGraph graph = videoGraph;
            if (graph != null)
                return graph.NewestCapturedPictureWithoutTitle;
            else
                return null;
        }

        /// <summary>
        /// Dispose object and all relevant objects.
        /// </summary>
        public override void Dispose()
        {
            if (videoGraph != null)
                videoGraph.IsNotUsed = true;

            // Dispose returns immediately. The worker handles the stop request in its current pass
            // and then sees disposeEvent at the top of the next one.
            if(_status != PlayerStatus.Stop)
                Stop();

            disposeEvent.Set();
            commandEvent.Set();
        }

        /// <summary>
        /// Dispose internal objects (must be invoked only from the main graph thread).
        /// </summary>
        private void DisposePlayer()
        {
            try
            {
                #region Dispose video graph
                // Skips graphs that are already disposing or disposed, so the graph is not
                // disposed twice.
                if (videoGraph != null && !videoGraph.Disposing && !videoGraph.IsDisposed)
                {
                    videoGraph.Dispose(); videoGraph = null;
                }
                #endregion

                streamInfo = null;
            }
            finally
            {
                // Runs even if disposing the graph throws.
                base.Dispose();
            }
        }


    }

    /// <summary>
    /// Pooled frame. isFree is true while the frame is available to GetFreeFrame and false while it
    /// is queued or being sent.
    /// </summary>
    class Frame : BaseFrame
    {
        public bool isFree = true;
        

        public Frame(byte[] content, string type)
            : base(content,type)
        {
        }

        public Frame()
        {
        }
    }

    /// <summary>
    /// Carries a VideoResolution for notifications about a changed overlay resolution.
    /// </summary>
    public class OverlayResolutionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Overlay resolution setter and getter.
        /// </summary>
        public VideoResolution OverlayResolution { get; set; }

    }
}
