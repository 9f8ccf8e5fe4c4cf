/*
 * Plays recorded video by feeding frames from a SourceStream into a FramePresenter, at the pace
 * set by the play rate. A background auto-present thread runs the loop. It takes any pending seek
 * request that callers left in autoPresentControl, otherwise it reads the next frame. It checks
 * the frame against the current time interval, which either rewinds it for cyclic play or raises
 * the high-bound event, then waits out the frame gap and hands the frame to the presenter. When a
 * pool context is given, a second thread serves a semaphore-counted command queue for frame steps,
 * seeks, repaints and mode-switch notices. The pool's shared currentTime keeps several controllers
 * aligned: a frame too far ahead switches this controller to Waiting, and one too far behind
 * triggers a seek. Dispose raises the flag that most members check, stops both threads and
 * releases the presenter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Threading;
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FilePlayer;
using Peldatro.Player;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.WaveWrapper;
using VideoSource;

namespace Peldatro.FilePlayerEx
{
    // manages assignment frames for specified time
    public class FramePresentController : IDisposable
    {
        #region константы
        /// <summary>
        /// Sleep step of the auto-present loop on each idle pass in Waiting mode with no frame. It
        /// is also what each such pass adds to waitingFramesTimeMs. With the 3000 ms limit below,
        /// the forced reseek happens on the 301st idle pass, because the sum must exceed 3000.
        /// </summary>
        readonly int FRAME_QUERY_TIMEOUT_AT_DATA_END_MILLISECONDS = 10;
        /// <summary>
        /// Upper bound for idle time in Waiting mode with a pool context. Once the accumulated time
        /// is past it, the loop seeks to the pool's shared currentTime instead of waiting further
        /// for data.
        /// </summary>
        readonly int MAX_AVALIABLE_WAITING_TIME_BEFORE_SET_POSITION_MILLISECONDS = 3000;

        /// <summary>
        /// Used by Present(bool): if the frame found by a seek lies more than 2 s from the
        /// requested time, it is discarded and the data-missing text is drawn. For example, a
        /// request for 10:00:00 that lands on a keyframe at 09:59:57 is 3 s off, so it is dropped.
        /// </summary>
        public static readonly int MAX_DISPLAYED_FRAMETIME_DEVIATION_SECOND = 2;
        #endregion

        #region типы данных
        /// <summary>
        /// One queued command. type picks the branch in OperationExecuteMethod, and the casts there
        /// rely on this pairing of detail: a boxed int +1 or -1 for FrameStep, a DateTime for
        /// SetPresentTimeWithPaint, SwitchPlayerModeEventArgs for a mode notice, and null for
        /// PresentCurrent.
        /// </summary>
        private class OperationContext
        {
            public OperationType type;
            public object detail;

            public OperationContext(OperationType type, object detail)
            {
                this.type = type;
                this.detail = detail;
            }
        }

        /// <summary>
        /// Kinds of work the command thread can perform. Each value must have a matching branch in
        /// OperationExecuteMethod, or its queued items are dequeued and silently ignored.
        /// </summary>
        private enum OperationType
        {
            FrameStep,
            SetPresentTimeWithPaint,
            SwitchPlayerModeMessageSend, PresentCurrent
        }
        #endregion

        #region закрытые переменные
        /// <summary>
        /// Set to Backward by PresentPrevious. PresentNext checks it and rebuilds the GOP list
        /// before stepping forward again after backward steps.
        /// </summary>
        private PlaybackDirection playbackDirection; // прямое или обратное воспроизведение 
        //попытки осуществить повторное воспроизведение кадра, перед устанвокой новой позиции
        private int waitingFramesTimeMs = 0;


        /// <summary>
        /// Timing statistics of the GetNearIntraFrame call inside InternalSetPresentTime, in
        /// milliseconds. The average is added to the pool's currentTime when the auto-present loop
        /// reseeks, so the seek target is ahead by about the time the seek itself takes.
        /// </summary>
        private double internalSetPresentTimeOperation_totDuration = 0; //общая длительность операции в миллисекундах
        private double internalSetPresentTimeOperation_avgDuration =
            0; //средняя длительность операции в миллисекундах
        private int internalSetPresentTimeOperation_Count = 0;
        /// <summary>
        /// Min starts at MaxValue and max at MinValue so that the first measured duration replaces
        /// both.
        /// </summary>
        private double internalSetPresentTimeOperation_minDuration = Double.MaxValue;
        private double internalSetPresentTimeOperation_maxDuration = Double.MinValue;
        /// <summary>
        /// Created in Init and set to null in Dispose. Several helpers test it for null because
        /// they can still run after disposal.
        /// </summary>
        private FramePresenter framePresenter; //средство непосредственного рисования данных
        /// <summary>
        /// Frame waiting to be shown. In the auto-present loop it is read and written under
        /// presentFrameLocked. Null means the next frame must be fetched. After a frame is
        /// presented it is cleared, except in Waiting mode, where it is kept so it can be shown
        /// once the shared clock catches up.
        /// </summary>
        private RecordFileStreamBase.RawFrame presentFrame; //presentFrame может переписываться новым кадром,
        // как только считывается новый кадр

        private volatile FramePresentControllerPool.PoolContext poolContext;

        /// <summary>
        /// Exists only when a pool context was given to the constructor. While it is null, the
        /// *Async methods throw AsynchronousOperationSupportingException and mode switches are
        /// reported synchronously.
        /// </summary>
        private Queue<OperationContext> operationsQueue;
        /// <summary>
        /// Counts queued commands; every Enqueue is paired with one Release while the queue lock is
        /// held. With a maximum count of 1000, a Release past that limit throws
        /// SemaphoreFullException.
        /// </summary>
        private Semaphore operationsQueueSemaphore;
        private Thread operationExecuteThread;
        private SourceStream sourceStream;
        /// <summary>
        /// Frames of the current group of pictures, used for stepping backward. PresentPrevious
        /// fills and trims it. PresentNext clears it and refills it when the direction flips back
        /// to forward.
        /// </summary>
        private GopGroup presentGopGroup = new GopGroup();
        private object presentFrameLocked = new object(); // доступ к данным
        /// <summary>
        /// State shared between the caller threads and the auto-present thread. Demand fields are
        /// written and taken out under autoPresentControlLock, and the thread clears them once
        /// copied so each request runs only once.
        /// </summary>
        private AutoPresentControl autoPresentControl = new AutoPresentControl();
        private object autoPresentControlLock = new object(); // доступ к данным
        /// <summary>
        /// Boxed bool that is both the disposed flag and the lock target. "isDisposed as bool? ==
        /// true" unboxes it. Dispose replaces the false box with true.
        /// </summary>
        private object isDisposed = false;
        #endregion

        #region закрытые логические переменные

        private bool isCyclicPresentation; // цикличное проигрывание
        /// <summary>
        /// False means the pacing reference in AutoPresent must be set again from the next paced
        /// frame. Start, every seek, rate changes, stream changes and the high-bound path reset it.
        /// </summary>
        private bool actualInitPresentTime = false;

        #endregion

        #region объекты, обеспечивающие высокоточное ожидане

        private HighResolutionSleeper highResolutionSleeper;

        #endregion
        #region конструкторы
        /// <summary>
        /// Init must run first so that framePresenter exists before it receives the pool context.
        /// The command queue, its semaphore and the command thread are created only for pooled
        /// controllers.
        /// </summary>
        public FramePresentController(IntPtr handle, int monitorNumber, FramePresentControllerPool.PoolContext poolContext)
        {
            Init(handle, monitorNumber);
            this.poolContext = poolContext;
            if (poolContext != null)
            {
                framePresenter.PoolContext = poolContext;
                operationsQueue = new Queue<OperationContext>(100); // начальная емкость очереди
                operationsQueueSemaphore = new Semaphore(0, 1000);// предельная длина очереди 1000
                // The command thread runs OperationExecuteMethod for the lifetime of the
                // controller. It shares the application culture so that messages and formatting
                // match the rest of the program.
                operationExecuteThread = new Thread(OperationExecuteMethod);
                operationExecuteThread.Name = "выполнение внешних команд";
                operationExecuteThread.CurrentCulture = operationExecuteThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                operationExecuteThread.Start();
            }
        }

        /// <summary>
        /// Without a pool context there is no command thread. The *Async methods throw, and
        /// mode-switch events reach subscribers directly on the thread that raised them.
        /// </summary>
        public FramePresentController(IntPtr handle, int monitorNumber)
        {
            Init(handle, monitorNumber);
        }

        /// <param name="handle">хэндл области, куда выводится видео</param>
        public void Init(IntPtr handle, int monitorNumber)
        {
            // The flag is checked once without the lock for a cheap early exit, then again under
            // the lock.
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
            }

            // Mode starts as Unknown, so neither the Waiting-mode branches nor the Start-set
            // Running mode apply until playback begins. Cropping is off on the new presenter until
            // IsImageCropEnabled is set.
            ControllerPlayMode = PlayerMode.Unknown;
            framePresenter = new FramePresenter(handle, monitorNumber, isAudioOn: true)
            {
                IsImageCropEnabled = false
            };
            framePresenter.OverlayResolutionChanged += framePresenter_OverlayResolutionChanged;
            framePresenter.PostprocessImage += OnPostprocessImage;
            highResolutionSleeper = new HighResolutionSleeper();
            //
            // auto present thread
            //
            autoPresentControl.autoPresentThread = new Thread(AutoPresent);
            // The auto-present thread starts at once. Each pass blocks on autoPresentRun, which
            // Start sets and Pause and Stop reset, so frames flow only between those calls.
            autoPresentControl.autoPresentThread.Name = "автоматическое воспроизведение";
            autoPresentControl.autoPresentThread.CurrentCulture =
             autoPresentControl.autoPresentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            autoPresentControl.autoPresentThread.Start();
        }
        #endregion
        #region функции управления воспроизведением
        /// <summary>
        /// Releases the auto-present thread before starting the presenter. It clears
        /// actualInitPresentTime so pacing measures from the first frame after the restart rather
        /// than from the time before the pause.
        /// </summary>
        public void Start()
        {
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
            }

            framePresenter.Visible = true;
            autoPresentControl.autoPresentRun.Set();
            framePresenter.Start();
            actualInitPresentTime = false;
            ControllerPlayMode = PlayerMode.Running;
        }

        /// <summary>
        /// Stops frame delivery and the presenter without a disposed check and without changing
        /// ControllerPlayMode. The next Start switches the mode back to Running.
        /// </summary>
        public void Stop()
        {
            autoPresentControl.autoPresentRun.Reset();
            framePresenter.Stop();
        }

        /// <summary>
        /// Waiting mode makes the auto-present loop stop fetching frames (it only sleeps 1 ms per
        /// pass), and makes Present keep the current frame instead of clearing it.
        /// </summary>
        public void Pause()
        {
            if (isDisposed as bool? == true)
                return;
            autoPresentControl.autoPresentRun.Reset();
            framePresenter.Pause();
            ControllerPlayMode = PlayerMode.Waiting;
        }

        #endregion

        #region методы работающие с параллельным потоком выполнения управляющих команд

        //Параллельный поток обработки команд из очереди
        private void OperationExecuteMethod()
        {
            // Each semaphore unit matches one enqueued command. The seek-collapse branch below
            // dequeues extra items without taking their units, so later wake-ups can find the
            // queue empty. The Count check covers that case.
            while (true)
            {
                lock (isDisposed)
                {
                    if (isDisposed as bool? == true)
                        break;
                }

                // Blocks until a command is queued. The disposed flag is checked again after
                // waking, so no command runs after Dispose has started.
                operationsQueueSemaphore.WaitOne();
                lock (isDisposed)
                {
                    if (isDisposed as bool? == true)
                        break;
                }

                OperationContext operation = null;
                try
                {
                    lock (operationsQueue)
                    {
                        if (operationsQueue.Count > 0)
                        {
                            operation = operationsQueue.Dequeue();
                        }
                    }

                    if (operation != null)
                    {
                        if (operation.type == OperationType.FrameStep)
                        {
                            // A frame step first pauses normal playback, so the auto-present
                            // thread does not present the next frame over the stepped one.
                            if (PlayerStatus == PlayerStatus.Play)
                                Pause();

                            // detail is the boxed step direction, +1 or -1. Any other value does
                            // nothing.
                            if ((int)operation.detail == 1)
                                PresentNext();
                            else if ((int)operation.detail == -1)
                                PresentPrevious();
                        }
                        else if (operation.type == OperationType.SetPresentTimeWithPaint)
                        {
                            // Consecutive seek requests collapse into the newest one so fast
                            // scrubbing does not replay every intermediate position. The peek loop
                            // runs under the queue lock.
                            lock (operationsQueue)
                            {
                                // Example: with three seek requests queued back to back, only the
                                // last one's time reaches SetPresentTimeWithPaint. Any non-seek
                                // command behind them stops the collapse and stays queued.
                                while (operationsQueue.Count > 0 && operationsQueue.Peek().type == OperationType.SetPresentTimeWithPaint)
                                    operation = operationsQueue.Dequeue();
                            }
                            SetPresentTimeWithPaint((DateTime)operation.detail, PositionSeekType.KeyFrame);
                        }
                        else if (operation.type == OperationType.SwitchPlayerModeMessageSend)
                        {
                            // Mode notices are delivered here so that subscriber code runs on the
                            // command thread rather than on the auto-present or caller thread that
                            // detected the switch.
                            if (switchPlayerMode != null)
                            {
                                switchPlayerMode(this, (SwitchPlayerModeEventArgs)operation.detail);
                            }
                        }
                        else if (operation.type == OperationType.PresentCurrent)
                        {
                            PresentCurrent();
                        }
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }
                catch (Exception ex)
                {
                    // The failure is published with the command type, or an empty string when
                    // nothing was dequeued, and the loop goes on serving the queue.
                    ExceptionManager.Publish(new OperationExecuteException(operation?.type.ToString() ?? "", ex));
                }
            }
        }
        #endregion

        public VideoSource.HHERR_CODE SetPlayWnd(IntPtr handle)
        {
            // A zero handle detaches the output, so any overlay text is cleared first while the
            // old window still exists.
            if (handle == IntPtr.Zero)
                DrawText("");
            return framePresenter.SetPlayWnd(handle);
        }
        #region методы изменения времени проигрывания
        public void SetPresentTime(DateTime time, bool reset, PositionSeekType seekType = PositionSeekType.KeyFrame)
        {
            SetPresentTime(time, null, reset, seekType);
        }

        public void SetPresentTime(DateTime time, TimeSpanBound bounds, bool reset)
        {
            SetPresentTime(time, bounds, reset, PositionSeekType.KeyFrame);
        }

        /// <summary>
        /// The request is only stored; the auto-present thread or Present carries it out. When not
        /// playing, SetTimeComplete is raised at once with DateTime.MaxValue as the actual
        /// position, because no frame has been shown yet.
        /// </summary>
        public void SetPresentTime(DateTime time, TimeSpanBound bounds, bool reset, PositionSeekType seekType)
        {
            if (isDisposed as bool? == true)
                return;
            SetDemandPresentTime(time, bounds, reset, seekType);
            if (PlayerStatus != PlayerStatus.Play)
                OnSetTimeComplete(this, new SetTimeCompleteEventArgs(time, DateTime.MaxValue));
        }

        /// <summary>
        /// Stores the seek for later. A newer call overwrites an earlier one that has not been
        /// taken yet. Non-null bounds also replace presentBounds at once, so bound checks use the
        /// new interval even before the seek runs. If the stream supports preloading, it is told
        /// about the target time.
        /// </summary>
        public void SetDemandPresentTime(DateTime time, TimeSpanBound bounds, bool reset, PositionSeekType seekType)
        {
            if (isDisposed as bool? == true)
                return;
            lock (autoPresentControlLock)
            {
                autoPresentControl.demandPresentTime = time;
                autoPresentControl.demandPresentBounds = bounds;
                autoPresentControl.demandPresenterReset = reset;
                autoPresentControl.seekType = seekType;
                if (autoPresentControl.demandPresentBounds != null)
                    autoPresentControl.presentBounds = autoPresentControl.demandPresentBounds;
            }

            if (isSourceStreamPreloadSupported)
                sourceStream.VerifyPreloading(time);
        }

        /// <summary>
        /// Always requests a presenter reset. When paused, only the completion event fires and the
        /// request waits for the next Start or Present. When stopped, Present(true) performs the
        /// seek on this thread and forces the frame to be drawn. When playing, the auto-present
        /// thread picks it up.
        /// </summary>
        public void SetPresentTimeWithPaint(DateTime time, PositionSeekType seekType = PositionSeekType.KeyFrame)
        {
            if (isDisposed as bool? == true)
                return;
            SetDemandPresentTime(time, null, true, seekType);
            switch (PlayerStatus)
            {
                case PlayerStatus.Pause:
                    OnSetTimeComplete(this, new SetTimeCompleteEventArgs(time, DateTime.MaxValue));
                    break;
                case PlayerStatus.Stop:
                    Present(true);
                    break;
            }
        }

        /// <summary>
        /// The time is enqueued and the semaphore released inside one lock, so the command thread
        /// can never see a unit without its item.
        /// </summary>
        public void SetPresentTimeWithPaintAsync(DateTime time)
        {
            if (isDisposed as bool? == true)
                return;
            if (operationsQueue == null)
                throw new AsynchronousOperationSupportingException();
            lock (operationsQueue)
            {
                operationsQueue.Enqueue(new OperationContext(OperationType.SetPresentTimeWithPaint, time));
                operationsQueueSemaphore.Release();
            }
        }
        #endregion

        #region поток автоматического воспроизведения

        private void AutoPresent()
        {
            // These locals hold a request copied out of autoPresentControl, so the seek runs
            // outside autoPresentControlLock. They also carry seeks decided inside the loop
            // itself.
            DateTime demandPresentTime = DateTime.MinValue;
            TimeSpanBound demandPresentBounds = null;
            bool demandPresenterReset = false;
            bool isLowBoundPresentTimeReached = false;
            bool isHighBoundPresentTimeReached = false;
            PositionSeekType seekType = PositionSeekType.KeyFrame;
            // Pacing reference: the frame time and the wall-clock time at which paced playback
            // last started. The drift-corrected wait compares elapsed frame time with elapsed real
            // time from this pair.
            DateTime relativeInitPresentTime = DateTime.MinValue;
            DateTime absoluteInitPresentTime = DateTime.UtcNow;
            int waitTime = 0;
            // Sleeps until presentFrame is due. It uses either the gap to the last video frame
            // received by the presenter or, once a reference exists, the drift-corrected target.
            // The resulting waitTime is kept and reused as the sleep when no frame is available.
            void WaitForVideoFPSCompensations()
            {
                // нет смысла ожидать воспроизведения кадра
                //по времени, если реально нет такого кадра, следующий будет раньше,
                //даже если сейчас будет ожидание, существует не возможность избежать
                //раннего воспроизведения следующего кадра
                if ((presentFrame.FrameTime - framePresenter.LastIncomingVideoFrameTime).TotalSeconds > 1.0 / PlayRate)
                {
                    // Example: at rate 2 the limit is 0.5 s, so a frame 0.8 s after the previous
                    // one gets only a 1 ms sleep instead of an 0.4 s wait.
                    Thread.Sleep(1);
                    return;
                }

                // On first use the reference frame time defaults to the start of the current
                // interval.
                if (relativeInitPresentTime == DateTime.MinValue)
                    relativeInitPresentTime = LowBoundPresentTime;

                if (!actualInitPresentTime
                    || presentFrame.FrameTime == relativeInitPresentTime
                    || absoluteInitPresentTime == DateTime.MinValue)
                {
                    // Plain frame-gap wait, used until a reference is set or when this frame is
                    // the reference frame. Example: a 40 ms gap at rate 2 gives a 20 ms wait.
                    waitTime = (int)Math.Round((presentFrame.FrameTime - framePresenter.LastIncomingVideoFrameTime).TotalMilliseconds / PlayRate);
                }
                else
                {
                    // снижение накопления расхождения между реальным временем и врмеменем кадра
                    waitTime = (int)(((presentFrame.FrameTime - relativeInitPresentTime).TotalMilliseconds / PlayRate) - (DateTime.UtcNow - absoluteInitPresentTime).TotalMilliseconds);
                }

                if (waitTime >= 1)
                {
                    highResolutionSleeper.Sleep(waitTime);
                }

                // The first paced frame after a reset becomes the new reference, taken after its
                // wait so the pair matches the moment it is shown.
                if (!actualInitPresentTime)
                {
                    actualInitPresentTime = true;
                    relativeInitPresentTime = presentFrame.FrameTime;
                    absoluteInitPresentTime = DateTime.UtcNow;
                }
            }


            while (!autoPresentControl.stop)
            {
                lock (isDisposed)
                {
                    if (isDisposed as bool? == true)
                        break;
                }

                // WaitOne(-1) blocks until playback is allowed. Without a source stream the loop
                // only sleeps 1 ms per pass.
                if (autoPresentControl.autoPresentRun.WaitOne(-1, false)
                        && !autoPresentControl.stop && sourceStream != null)
                {
                    try
                    {
                        lock (isDisposed)
                        {
                            if (isDisposed as bool? == true)
                                break;
                        }

                        bool isThereDemandsSetTime = false;
                        lock (autoPresentControlLock)
                        {
                            // A pending request wins and its fields are cleared so it runs once.
                            // Otherwise playback past the high bound, or below the low bound when
                            // files are sorted descending, counts as the end of the interval:
                            // cyclic play rewinds to the low bound, and non-cyclic play goes to
                            // the high-bound handling.
                            if (autoPresentControl.demandPresentTime != DateTime.MinValue)
                            {
                                demandPresentTime = autoPresentControl.demandPresentTime;
                                demandPresentBounds = autoPresentControl.demandPresentBounds;
                                demandPresenterReset = autoPresentControl.demandPresenterReset;
                                seekType = autoPresentControl.seekType;
                                isThereDemandsSetTime = true;
                                autoPresentControl.demandPresentTime = DateTime.MinValue;
                                autoPresentControl.demandPresentBounds = null;
                                autoPresentControl.demandPresenterReset = false;
                                autoPresentControl.seekType = PositionSeekType.KeyFrame;
                            }
                            else if (autoPresentControl.presentTime >= autoPresentControl.presentBounds.highBound
                                     || (autoPresentControl.presentTime < autoPresentControl.presentBounds.lowBound
                                        && sourceStream.Files.IsSortFilesDescending))
                            {
                                if (isCyclicPresentation)
                                {
                                    // автоматическое циклическое воспроизведение:
                                    // при приближении/достижении целевого времени выполняется перемотка в начало текущего временного интервала
                                    isLowBoundPresentTimeReached = true;
                                }
                                else
                                {
                                    isHighBoundPresentTimeReached = true;
                                }
                                isThereDemandsSetTime = true;
                            }
                        }

                        // Frames are fetched and paced only with no seek pending and outside
                        // Waiting mode. Otherwise the pass yields 1 ms and goes on to the seek and
                        // presentation stages.
                        if (!isThereDemandsSetTime && ControllerPlayMode != PlayerMode.Waiting)
                        {
                            lock (presentFrameLocked)
                            {
                                // A new frame is read only after the previous one has been
                                // consumed, so a frame held back in Waiting mode is not lost.
                                if (presentFrame == null)
                                {
                                    if (sourceStream != null)
                                    {
                                        lock (sourceStream) // это необходимо, т.к. в период вызова GetNextFrame может поменяться ссылка
                                                            // на основной фрейм в файле из-за асинхронной операции предзагрузки файла
                                        {
                                            // Frames no larger than MinimumVideoFrameSizeLimit are
                                            // skipped, as are audio frames while audio is off. The
                                            // loop stops at the first usable frame or at the end
                                            // of data.
                                            do presentFrame = sourceStream.GetNextFrame(FrameType.Video);
                                            while (presentFrame != null
                                                && (presentFrame.Frame_Length
                                                    <= StreamStatistic.MinimumVideoFrameSizeLimit
                                                || (presentFrame.IsAudio && !IsAudioOn)));
                                        }
                                    }
                                    // Running out of data is treated like reaching the bound:
                                    // cyclic play rewinds, otherwise the high-bound handling runs
                                    // on this pass.
                                    if (presentFrame == null
                                        || presentFrame.FrameTime >= autoPresentControl.presentBounds.highBound
                                        || (presentFrame.FrameTime < autoPresentControl.presentBounds.lowBound
                                            && sourceStream.Files.IsSortFilesDescending))
                                    {
                                        if (isCyclicPresentation)
                                        {
                                            // автоматическое циклическое воспроизведение:
                                            // при исчерпывании архива фидов или достижении целевого времени выполняется перемотка
                                            // в начало текущего временного интервала
                                            isLowBoundPresentTimeReached = true;
                                        }
                                        else
                                        {
                                            isHighBoundPresentTimeReached = true;

                                        }
                                    }
                                    else
                                    {
                                        // DateTime.MinValue stands for "no shared clock", which
                                        // disables the lag check below.
                                        DateTime currentTime = poolContext != null ? poolContext.currentTime : DateTime.MinValue;

                                        // контроль наличия данных
                                        if (currentTime != DateTime.MinValue
                                            && presentFrame.FrameTime < poolContext.currentTime
                                            && (poolContext.currentTime - presentFrame.FrameTime).TotalSeconds
                                                > FramePresenter.MAX_AVALIABLE_DATAMISSING_TIME * PlayRate)
                                        {
                                            // The frame lags the shared clock by more than
                                            // MAX_AVALIABLE_DATAMISSING_TIME × rate seconds. A
                                            // sole player moves the clock back to the frame.
                                            // Otherwise it seeks ahead: with an average seek of
                                            // 150 ms and a clock at 12:00:05.000, the target is
                                            // 12:00:05.150. The frame is dropped.
                                            if (poolContext.PlayersTotal == 1)
                                            {
                                                lock (poolContext)
                                                {
                                                    poolContext.currentTime = presentFrame.FrameTime;
                                                }
                                            }
                                            else
                                            {
                                                demandPresentTime = currentTime.AddMilliseconds(internalSetPresentTimeOperation_avgDuration);
                                                demandPresentBounds = autoPresentControl.presentBounds;
                                                seekType = PositionSeekType.KeyFrame;
                                                presentFrame = null;
                                            }
                                        }
                                        else
                                        {
                                            // A normal in-sequence frame loses any extraordinary
                                            // mark, so it is paced below.
                                            presentFrame.isExtraordinary = false;
                                        }
                                    }
                                }
                            }
                            // Frames marked extraordinary, which come right after a seek or
                            // rewind, are shown without waiting. Audio frames are not paced here.
                            if (presentFrame != null && presentFrame.IsVideo && !presentFrame.isExtraordinary)
                            {
                                WaitForVideoFPSCompensations();
                            }
                            else if (presentFrame == null)
                            {
                                // No frame: sleep for the last computed wait, or 1 ms, before
                                // trying again.
                                Thread.Sleep(waitTime > 0 ? waitTime : 1);
                            }
                        }
                        else
                        {
                            Thread.Sleep(1);
                        }

                        lock (isDisposed)
                        {
                            if (isDisposed as bool? == true)
                                break;
                        }


                        // Requests and lag-driven seeks are carried out here, and the local copies
                        // are cleared so the same seek is not repeated on the next pass.
                        if (demandPresentTime != DateTime.MinValue)
                        {
                            InternalSetPresentTime(demandPresentTime, demandPresentBounds, demandPresenterReset, seekType);
                            demandPresentTime = DateTime.MinValue;
                            demandPresentBounds = null;
                            demandPresenterReset = false;
                        }
                        else
                        {
                            // The high-bound subscriber may switch to a new interval; if it does,
                            // statistics are reset and the old frame is dropped. If it does not, a
                            // pooled controller with a valid shared clock seeks to that clock with
                            // an open interval ending at DateTime.MaxValue. In all other cases it
                            // rewinds to the low bound.
                            if (isHighBoundPresentTimeReached)
                            {
                                actualInitPresentTime = false;
                                isHighBoundPresentTimeReached = false;
                                if (OnHighBoundAutoPresentReached())
                                {
                                    framePresenter.ResetStatistic();
                                    presentFrame = null;
                                }
                                else
                                {
                                    if (poolContext != null)
                                    {
                                        if (poolContext.currentTime != DateTime.MinValue
                                            && poolContext.currentTime != DateTime.MaxValue)
                                        {
                                            TimeSpanBound bound = new TimeSpanBound(poolContext.currentTime, DateTime.MaxValue);
                                            InternalSetPresentTime(bound.lowBound, bound, true, seekType);
                                        }
                                        else
                                        {
                                            isLowBoundPresentTimeReached = true;
                                        }
                                    }
                                    else
                                    {
                                        isLowBoundPresentTimeReached = true;
                                    }
                                }
                            }

                            // Rewind: the keyframe nearest the interval start becomes the next
                            // frame. It is marked extraordinary so it is shown without pacing, and
                            // the presenter is reset so earlier frames are not decoded into it.
                            if (isLowBoundPresentTimeReached)
                            {
                                //
                                // при цикническом проигрывании автоматический позиционируется в начало заданного временного интервала
                                //
                                isLowBoundPresentTimeReached = false;
                                lock (presentFrameLocked)
                                {
                                    if (sourceStream != null)
                                    {
                                        lock (sourceStream)
                                        {
                                            presentFrame = sourceStream.GetNearIntraFrame(autoPresentControl.presentBounds.lowBound, PositionSeekType.KeyFrame);
                                        }
                                    }
                                }

                                if (presentFrame != null)
                                {
                                    presentFrame.isExtraordinary = true;
                                    framePresenter.Reset();
                                }
                            }
                        }

                        lock (isDisposed)
                        {
                            if (isDisposed as bool? == true)
                                break;
                        }

                        lock (presentFrameLocked)
                        {
                            if (presentFrame != null)
                            {
                                // A non-pooled controller in Waiting that gets a frame again
                                // returns to Running and notifies subscribers. A pooled one leaves
                                // that decision to Present, which compares the frame with the
                                // shared clock.
                                if (ControllerPlayMode == PlayerMode.Waiting && poolContext == null)
                                {
                                    try
                                    {
                                        framePresenter_OnSwitchPlayerMode(this, new SwitchPlayerModeEventArgs(PlayerMode.Running));
                                    }
                                    catch (ThreadAbortException)
                                    {
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionManager.Publish(new OnSwitchPlayerModeException(ex));
                                    }
                                    ControllerPlayMode = PlayerMode.Running;
                                }

                                lock (isDisposed)
                                {
                                    if (isDisposed as bool? == true)
                                        break;
                                }

                                // The frame is drawn only while the presenter plays. It is kept
                                // when the mode is Waiting or the presenter is stopped, so it can
                                // be shown later.
                                if (framePresenter.Status == PlayerStatus.Play)
                                    Present(presentFrame);
                                if (ControllerPlayMode != PlayerMode.Waiting && framePresenter.Status != PlayerStatus.Stop)
                                    presentFrame = null;
                            }
                            else
                            {
                                // No frame: the first such pass switches to Waiting and notifies
                                // subscribers. Later passes count idle time.
                                if (ControllerPlayMode != PlayerMode.Waiting)
                                {
                                    try
                                    {
                                        framePresenter_OnSwitchPlayerMode(this, new SwitchPlayerModeEventArgs(PlayerMode.Waiting));
                                    }
                                    catch (ThreadAbortException)
                                    {
                                    }
                                    catch (Exception ex)
                                    {
                                        ExceptionManager.Publish(new OnSwitchPlayerModeException(ex));
                                    }
                                    ControllerPlayMode = PlayerMode.Waiting;
                                }
                                else
                                {
                                    waitingFramesTimeMs += FRAME_QUERY_TIMEOUT_AT_DATA_END_MILLISECONDS;
                                    // After more than 3000 ms of idle time in pool mode, a seek to
                                    // the shared clock plus the average seek duration is set up.
                                    // continue skips the sleep so the seek runs on the next pass.
                                    if (waitingFramesTimeMs > MAX_AVALIABLE_WAITING_TIME_BEFORE_SET_POSITION_MILLISECONDS
                                        && poolContext != null)
                                    {
                                        demandPresentTime = poolContext.currentTime.AddMilliseconds(internalSetPresentTimeOperation_avgDuration);
                                        demandPresentBounds = autoPresentControl.presentBounds;
                                        waitingFramesTimeMs = 0;
                                        continue;
                                    }
                                    Thread.Sleep(FRAME_QUERY_TIMEOUT_AT_DATA_END_MILLISECONDS);
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        break;
                    }
                    catch (Exception ex)
                    {
                        string fileFullName = "";
                        lock (isDisposed)
                        {
                            // The file name is read only while the object is not disposed and a
                            // stream exists. Otherwise the report carries an empty name.
                            if (isDisposed as bool? != true && sourceStream != null)
                                fileFullName = sourceStream.FileFullName;
                        }
                        ExceptionManager.Publish(new FramePresentException(fileFullName, ex));
                    }
                }
                else
                {
                    Thread.Sleep(1);
                }
            }
        }
        #endregion

        #region функции рисования
        /// <summary>
        /// Consumes any pending request on the caller's thread, always with a presenter reset, so
        /// the auto-present thread cannot carry out the same request again. Then it draws
        /// presentFrame after preparing picture capture. necessarilyDisplay forces drawing even in
        /// Waiting mode.
        /// </summary>
        public void Present(bool necessarilyDisplay = false)
        {
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
            }


            try
            {
                DateTime demandPresentTime = DateTime.MinValue;
                TimeSpanBound demandPresentBounds = null;
                PositionSeekType seekType = PositionSeekType.KeyFrame;
                lock (autoPresentControlLock)
                {
                    if (autoPresentControl.demandPresentTime != DateTime.MinValue)
                    {
                        demandPresentTime = autoPresentControl.demandPresentTime;
                        demandPresentBounds = autoPresentControl.demandPresentBounds;
                        seekType = autoPresentControl.seekType;
                        autoPresentControl.demandPresentTime = DateTime.MinValue;
                        autoPresentControl.demandPresentBounds = null;
                        autoPresentControl.seekType = PositionSeekType.KeyFrame;
                    }
                }

                if (demandPresentTime != DateTime.MinValue)
                {
                    InternalSetPresentTime(demandPresentTime, demandPresentBounds, true, seekType);
                    if (presentFrame != null)
                    {
                        // A frame more than MAX_DISPLAYED_FRAMETIME_DEVIATION_SECOND away from the
                        // requested time is not shown. The screen shows the data-missing message
                        // instead.
                        if (Math.Abs((presentFrame.FrameTime - demandPresentTime).TotalSeconds) > MAX_DISPLAYED_FRAMETIME_DEVIATION_SECOND)
                        {
                            // отсуствует фрейм для вывода
                            presentFrame = null;
                            DrawText(Messages.DataMissing);
                        }
                    }
                }
            }
            catch (ThreadAbortException)
            {
                // поток закрыт
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }

            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
            }

            try
            {
                if (presentFrame != null)
                {
                    // Capture preparation runs under the presenter's lock so it does not overlap
                    // with another thread taking that lock.
                    lock (framePresenter)
                    {
                        framePresenter.PrepareToPictureCapturing();
                    }
                    Present(presentFrame, necessarilyDisplay);
                    // In Waiting mode the frame stays in place so a later pass can show it once
                    // playback resumes.
                    if (ControllerPlayMode != PlayerMode.Waiting)
                        presentFrame = null;
                }
            }
            catch (ThreadAbortException)
            {
                // поток закрыт
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }


        /// <summary>
        /// Records presentTime for video frames. Subscribers can veto the frame. For pooled
        /// controllers it compares the frame with the shared clock to enter or leave Waiting.
        /// Finally it plays the frame unless the controller is waiting and display is not forced.
        /// </summary>
        private void Present(RawFrame frame, bool necessarilyDisplay = false)
        {
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
            }

            if (frame != null)
            {
                if (frame.IsVideo)
                {
                    lock (autoPresentControlLock)
                    {
                        // presentTime is updated before the veto, so it moves forward even for
                        // frames that subscribers cancel.
                        autoPresentControl.presentTime = frame.FrameTime;
                    }
                }

                if (!OnBeforeNextFramePresented(frame))
                    return;

                lock (isDisposed)
                {
                    if (isDisposed as bool? == true)
                        return;
                }

                if (poolContext != null)  //этот код для online видео.
                {
                    var currentTime = poolContext.currentTime;
                    if (ControllerPlayMode != PlayerMode.Waiting
                        && currentTime != DateTime.MinValue
                        && currentTime != DateTime.MaxValue)  // to reset player to forward use SourceView.Active property set for good result, but for simple...
                    {
                        // The frame is ahead of the shared clock by more than 1/rate seconds,
                        // which is only logged. Past MAX_AVALIABLE_DATAMISSING_TIME × rate
                        // seconds, a sole player moves the clock to the frame. Otherwise the
                        // controller switches to Waiting, draws the data-missing text and reports
                        // the gap in ticks together with the frame time.
                        if ((frame.FrameTime - currentTime).TotalSeconds > 1.0 / PlayRate)
                        {
                            try
                            {
                                if (log.IsDebugEnabled)
                                {
                                    try
                                    {
                                        log.DebugFormat(Messages.Log_ControllerModeChange, GetHashCode(), sourceName, PlayerMode.Waiting,
                                            frame.FrameTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), currentTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"));
                                    }
                                    catch { } // unicode characters workaround
                                }
                                if ((frame.FrameTime - currentTime).TotalSeconds > FramePresenter.MAX_AVALIABLE_DATAMISSING_TIME * PlayRate)
                                {
                                    if (poolContext.PlayersTotal == 1)
                                    {
                                        lock (poolContext)
                                        {
                                            poolContext.currentTime = frame.FrameTime;
                                        }
                                    }
                                    else
                                    {
                                        ControllerPlayMode = PlayerMode.Waiting;
                                        DrawText(Messages.DataMissing);
                                        framePresenter_OnSwitchPlayerMode(this, new SwitchPlayerModeEventArgs(PlayerMode.Waiting, (frame.FrameTime - currentTime).Ticks, frame.FrameTime));
                                    }
                                }
                            }
                            catch (ThreadAbortException)
                            {
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new OnSwitchPlayerModeException(ex));
                            }
                        }
                    }
                    // Waiting ends once the frame is less than 0.5/rate seconds ahead of the
                    // clock, or the clock has reached it. At rate 1, a frame 0.3 s ahead resumes
                    // play, while one 0.7 s ahead keeps waiting.
                    if (ControllerPlayMode == PlayerMode.Waiting) //выше могло измениться значение
                    {
                        if ((frame.FrameTime > currentTime && (frame.FrameTime - currentTime).TotalSeconds < 0.5 / PlayRate)
                            || currentTime >= frame.FrameTime)
                        {
                            try
                            {
                                if (log.IsDebugEnabled)
                                {
                                    log.DebugFormat(Messages.Log_ControllerModeChange, GetHashCode(), sourceName, PlayerMode.Running.ToString(),
                                        frame.FrameTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), currentTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"));
                                }
                                framePresenter_OnSwitchPlayerMode(this, new SwitchPlayerModeEventArgs(PlayerMode.Running));
                            }
                            catch (ThreadAbortException)
                            {
                            }
                            catch (Exception ex)
                            {
                                ExceptionManager.Publish(new OnSwitchPlayerModeException(ex));
                            }
                            finally
                            {
                                // Running is set even if the notice fails, so a faulty subscriber
                                // cannot hold the controller in Waiting.
                                ControllerPlayMode = PlayerMode.Running;
                            }
                        }
                    }
                }

                // Frames that arrive while waiting reach the screen only when display is forced.
                if (ControllerPlayMode != PlayerMode.Waiting || necessarilyDisplay)
                    framePresenter.PlayFrame(frame);
            }
        }

        // Показывает следующий кадр.
        public void PresentNext()
        {
            // Steps one video frame forward under the disposed lock. A held frame later than
            // presentTime is shown first. Otherwise frames are read in stream order, audio
            // included, until a video frame, the end of data, or a frame at or past the high
            // bound. Frames not later than presentTime are then skipped.
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;

                // When backward stepping was last used, the GOP list is cleared and refilled from
                // the stream 20 ms before the presenter's time, so the decoder has the reference
                // frames it needs for forward steps.
                if (playbackDirection == PlaybackDirection.Backward)
                {
                    playbackDirection = PlaybackDirection.Forward;
                    presentGopGroup.Clear();
                    var source = sourceStream;
                    if (source == null) return;
                    var pt = framePresenter.PresentationTime;
                    source.GetGopGroup(pt.AddMilliseconds(-20), presentGopGroup.Frames);
                }
                RawFrame presentFrameCopy = new RawFrame();
                if (presentFrame != null && autoPresentControl.presentTime < presentFrame.FrameTime)
                {
                    presentFrameCopy = presentFrame;
                }
                else if (sourceStream != null)
                {
                    //пока мы видим кадры, выводим все кадры. если переходим на новый GOP - пропускаем audio кадры.
                    //на EventDetailsView (c sourceStream=null) показываем кадры последовательно один за другим
                    while (!presentFrameCopy.IsVideo)
                    {
                        presentFrameCopy = sourceStream.GetNextFrame(FrameType.Unknown); //на полный Interleave с упором на видео
                        if (presentFrameCopy == null) break;
                        if (presentFrameCopy?.FrameTime >= HighBoundPresentTime)
                        {
                            break;
                        }
                    }
                    if (presentFrameCopy != null)
                    {
                        // The frame found is not later than the one already shown, so video frames
                        // are skipped until one is later or the stream runs out.
                        if (autoPresentControl.presentTime >= presentFrameCopy?.FrameTime)
                        {
                            while (true)
                            {
                                presentFrameCopy = sourceStream.GetNextVideoFrame();
                                if (!(autoPresentControl.presentTime >= presentFrameCopy?.FrameTime))
                                    break;
                            }
                        }
                    }
                }

                if (presentFrameCopy != null)
                {
                    framePresenter.PrepareToPictureCapturing();
                    // The stepped frame is marked extraordinary and played with forced display, so
                    // it appears even while paused or waiting.
                    presentFrameCopy.isExtraordinary = true;
                    Present(presentFrameCopy, true);
                    presentFrameCopy = null;
                }
            }
        }

        /// <summary>
        /// Queues a one-frame forward step for the command thread. It throws when the controller
        /// was built without a pool context.
        /// </summary>
        public void PresentNextAsync()
        {
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
                if (operationsQueue == null)
                    throw new AsynchronousOperationSupportingException();

                lock (operationsQueue)
                {
                    operationsQueue.Enqueue(new OperationContext(OperationType.FrameStep, 1));
                    operationsQueueSemaphore.Release();
                }
            }
        }

        // Показывает предыдущий кадр.
        public void PresentPrevious()
        {
            // Steps one frame back inside the current GOP list. The list is filled when it lacks
            // the current time, and the current frame is removed. When the list becomes empty, the
            // presenter is reset and the list is refilled from 5 ms earlier, which reaches into
            // the preceding GOP.
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
                if (sourceStream == null) return;
                DateTime ct = framePresenter.PresentationTime;
                if (ct != DateTime.MinValue)
                {
                    if (!presentGopGroup.Contains(ct))
                        presentGopGroup.Fill(sourceStream, ct);

                    // удаляем текущий кадр
                    presentGopGroup.Remove(ct);

                    if (presentGopGroup.Frames.Count == 0) // reverse playback through GOP-groups border representation
                    {
                        framePresenter.Reset();
                        presentGopGroup.Fill(sourceStream, ct.AddMilliseconds(-5));
                    }

                    if (presentGopGroup.Frames.Count > 0) //the current keyframe is cut to the left border
                    {
                        // The last remaining frame becomes the target. Writing it to
                        // demandPresentTime as well makes the next Present or auto-present pass
                        // seek there, so forward play resumes from the stepped-back position.
                        playbackDirection = PlaybackDirection.Backward;
                        lock (autoPresentControlLock)
                        {
                            autoPresentControl.presentTime = presentGopGroup.Frames[presentGopGroup.Frames.Count - 1].FrameTime;
                            autoPresentControl.demandPresentTime = presentGopGroup.Frames[presentGopGroup.Frames.Count - 1].FrameTime;
                        }
                        if (OnBeforeNextFramePresented(presentGopGroup.Frames[presentGopGroup.Frames.Count - 1]))
                        {
                            framePresenter.PrepareToPictureCapturing();
                            // The whole list goes to the presenter because a frame inside a GOP
                            // can only be decoded from its keyframe onward.
                            framePresenter.PlayFrame(presentGopGroup.Frames);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Queues a one-frame backward step. Unlike the forward version, it has no check before
        /// taking the lock.
        /// </summary>
        public void PresentPreviousAsync()
        {
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
                if (operationsQueue == null)
                    throw new AsynchronousOperationSupportingException();

                lock (operationsQueue)
                {
                    operationsQueue.Enqueue(new OperationContext(OperationType.FrameStep, -1));
                    operationsQueueSemaphore.Release();
                }
            }
        }

        /// <summary>
        /// Repaints the frame the presenter last captured, without reading from the stream.
        /// </summary>
        public void PresentCurrent()
        {
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
                framePresenter.PaintCapturedFrame();
            }
        }

        /// <summary>
        /// Queues a repaint for the command thread, with null as its detail.
        /// </summary>
        public void PresentCurrentAsync()
        {
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
                if (operationsQueue == null)
                    throw new AsynchronousOperationSupportingException();

                lock (operationsQueue)
                {
                    operationsQueue.Enqueue(new OperationContext(OperationType.PresentCurrent, null));
                    operationsQueueSemaphore.Release();
                }
            }
        }


        // захват изображения
        public Bitmap GetPicture()
        {
            // Returns null after disposal instead of throwing.
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return null;
                return framePresenter.GetPicture(false);
            }
        }

        public void CapturePicture(string captureFrameFolder, bool isDefaultPrinterUsed)
        {
            // Disposal throws here, unlike the other public members, which return quietly.
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    throw new DisposedObjectOperationException();
                Bitmap capturedPicture = null;
                try
                {
                    string title, sourceName;
                    DateTime timeMark;
                    capturedPicture = framePresenter.GetPicture(out title, out sourceName, out timeMark);
                    if (capturedPicture != null)
                    {
                        using (FrameCaptureForm form = new FrameCaptureForm())
                        {
                            // The form receives a clone because the captured bitmap is disposed in
                            // the finally block as soon as the dialog closes.
                            form.Picture = (Bitmap)capturedPicture.Clone();
                            // Title format: the title, then the source name in parentheses when it
                            // is not empty, then the frame time as day.month.year
                            // hours:minutes:seconds.
                            form.Title = title + (sourceName.Length > 0 ? " (" + sourceName + ")" : "") + ", " + timeMark.ToString("dd.MM.yyyy HH:mm:ss");
                            form.PictureDirectory = captureFrameFolder;
                            form.IsDefaultPrinterUsed = isDefaultPrinterUsed;
                            form.ShowDialog();
                        }
                    }
                }
                finally
                {
                    if (capturedPicture != null)
                        capturedPicture.Dispose();
                }
            }
        }
        #endregion

        #region Export
        public void Export()
        {
            // Exports the current interval from its low bound to its high bound.
            Export(new TimeSpanBound(LowBoundPresentTime, HighBoundPresentTime));
        }

        public void Export(TimeSpanBound timeBound)
        {
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    throw new DisposedObjectOperationException();
                // The status is saved before pausing so the finally block restarts playback only
                // if it was playing when the export began, even when the export fails.
                PlayerStatus playerState = this.PlayerStatus;
                try
                {
                    if (playerState == PlayerStatus.Play)
                        Pause();
                    using (ExportForm form = new ExportForm(sourceStream, timeBound, IsOsdOn))
                    {
                        form.ShowDialog();
                    }
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any failure other than thread abort is wrapped in ExportException for the
                    // caller.
                    throw new ExportException(ex);
                }
                finally
                {
                    if (playerState == PlayerStatus.Play)
                        Start();
                }
            }
        }
        #endregion

        #region методы установки времени проигрывания

        // защищенный синхронный метод смены кадра
        private void InternalSetPresentTime(DateTime demandPresentTime, TimeSpanBound demandPresentBounds, bool demandPresenterReset, PositionSeekType seekType)
        {
            // Synchronous seek used by the auto-present thread and by Present. It loads the
            // keyframe nearest the target, applies new bounds, resets the presenter and raises
            // SetTimeComplete, and it times the lookup for the statistics.
            if (isDisposed as bool? == true)
                return;
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
            }

            // чтобы не откладывать вызов под освобождением ресурсов выносим необходимую информацию по закрытию
            bool isDemandPresenterReset = demandPresenterReset;
            // With no stream there is nothing to seek; the pending frame is just cleared.
            if (sourceStream != null)
            {
                // Only the GetNearIntraFrame call is timed. Presenter resets and events are not
                // included in the statistics.
                DateTime operationStartTime = DateTime.Now;
                double operationDuration = 0;

                // Any seek invalidates the pacing reference, so the next paced frame sets a new
                // one.
                actualInitPresentTime = false;
                try
                {
                    lock (presentFrameLocked)
                    {
                        if (sourceStream != null)
                        {
                            presentFrame
                                = sourceStream.GetNearIntraFrame(demandPresentTime, seekType);
                            operationDuration = (DateTime.Now - operationStartTime).TotalMilliseconds;
                        }
                    }
                    lock (isDisposed)
                    {
                        if (isDisposed as bool? == true)
                            return;
                    }

                    if (demandPresentBounds != null)
                    {
                        lock (autoPresentControlLock)
                        {
                            // Cyclic rewinds and bound checks read presentBounds, so the interval
                            // given with the seek must be stored here.
                            autoPresentControl.presentBounds = demandPresentBounds;  // необходимо для циклического воспроизведения
                        }
                    }

                    if (presentFrame != null)
                    {   // фрейм отображается после сброса рендера
                        // Marked extraordinary so the auto-present loop shows it without pacing.
                        // The presenter's begin time is moved to this frame before the reset.
                        presentFrame.isExtraordinary = true;
                        if (framePresenter != null)
                        {
                            framePresenter.PresentationBegTime = presentFrame.FrameTime;
                            framePresenter.Reset();
                            // The reset is already done, so the optional reset at the end is
                            // skipped and the presenter is not reset twice.
                            isDemandPresenterReset = false;
                        }
                        if (log.IsDebugEnabled)
                            log.Debug(string.Format(Messages.Log_InternalSetPresentTimeSuccess, demandPresentTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), sourceName));
                    }
                    else
                    {   // фрейм не загружен, отображение пустого экрана
                        if (framePresenter != null)
                        {
                            framePresenter.Reset();
                            isDemandPresenterReset = false;
                            DrawText(Messages.DataMissing);
                        }
                        if (log.IsDebugEnabled)
                            log.Debug(string.Format(Messages.Log_InternalSetPresentTimeFailure, demandPresentTime.ToString("HH:mm:ss.fff (yyyy-MM-dd)"), sourceName));
                    }
                    // Reached only when a reset was requested and the presenter was not reset
                    // above, for example when framePresenter is null.
                    if (isDemandPresenterReset)
                    {   // сбрасываем в конце, чтобы отображения не было дважды
                        try
                        {
                            framePresenter.Reset();
                        }
                        catch (ThreadAbortException)
                        {
                            // поток закрыт
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(ex);
                        }
                    }
                    // Subscribers get the requested time and the actual keyframe time, or
                    // DateTime.MaxValue when no frame was found.
                    OnSetTimeComplete(this, new SetTimeCompleteEventArgs(demandPresentTime, presentFrame != null ? presentFrame.FrameTime : DateTime.MaxValue));
                }
                catch (ThreadAbortException)
                {
                    // поток закрыт
                }
                catch (Exception ex)
                {
                    // On failure the screen is reset and shows the playback-error text. Completion
                    // is still reported with DateTime.MaxValue, so waiting callers are not left
                    // hanging.
                    if (framePresenter != null)
                    {
                        framePresenter.Reset();
                        DrawText(Messages.PlaybackError);
                    }
                    OnSetTimeComplete(this, new SetTimeCompleteEventArgs(demandPresentTime, DateTime.MaxValue));
                    ExceptionManager.Publish(ex);
                }
                finally
                {
                    // Example: durations 100, 120 and 300 ms give a total of 520, a min of 100, a
                    // max of 300 and a count of 3. The average becomes (520 − 300 − 100) / 3 = 40.
                    // It is computed only after more than two samples and only when the stream has
                    // no preloading.
                    if (operationDuration > 0)
                    {
                        internalSetPresentTimeOperation_minDuration = Math.Min(operationDuration, internalSetPresentTimeOperation_minDuration);
                        internalSetPresentTimeOperation_maxDuration = Math.Max(operationDuration, internalSetPresentTimeOperation_maxDuration);
                        // If the running total would reach Double.MaxValue, the total and count
                        // start again from zero. The min and max are kept.
                        if (internalSetPresentTimeOperation_totDuration + operationDuration >= Double.MaxValue)
                        {
                            internalSetPresentTimeOperation_totDuration = 0d;
                            internalSetPresentTimeOperation_Count = 0;
                        }
                        else
                        {
                            internalSetPresentTimeOperation_totDuration += operationDuration;
                            internalSetPresentTimeOperation_Count++;
                            if (!isSourceStreamPreloadSupported && internalSetPresentTimeOperation_Count > 2)
                            {
                                internalSetPresentTimeOperation_avgDuration
                                    = (internalSetPresentTimeOperation_totDuration
                                       - internalSetPresentTimeOperation_maxDuration
                                       - internalSetPresentTimeOperation_minDuration)
                                      / internalSetPresentTimeOperation_Count;
                            }
                        }
                    }
                }
            }
            else
            { // отображение пустого экрана
                presentFrame = null;
            }
        }

        #endregion


        #region управление воспроизведением
        // очистка и сброс отображения и статистики
        public void ClearDisplay()
        {
            // Does nothing after disposal, because framePresenter is null by then.
            if (framePresenter != null)
                framePresenter.ClearDisplay();
        }
        #endregion

        #region BeforeNextFramePresented
        public event EventHandler<BeforeNextFramePresentedArgs> BeforeNextFramePresented;

        // возвращает true, если рисование разрешено
        private bool OnBeforeNextFramePresented(RawFrame frame)
        {
            // Each subscriber gets its own args, and any one setting Cancel vetoes the frame. A
            // subscriber that throws is published and does not veto. No subscribers, or all of
            // them failing, means drawing is allowed. After disposal it returns false.
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return false;
            }

            bool result = true;

            var eh = BeforeNextFramePresented;
            if (BeforeNextFramePresented != null)
            {
                foreach (EventHandler<BeforeNextFramePresentedArgs> p in eh.GetInvocationList())
                {
                    try
                    {
                        BeforeNextFramePresentedArgs args = new BeforeNextFramePresentedArgs(frame);
                        p(this, args);
                        result &= !args.Cancel;
                    }
                    catch (ThreadAbortException)
                    {
                        // поток закрыт
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new OnNextFramePresentException(ex));
                    }
                }
            }
            return result;
        }
        #endregion

        #region HighBoundAutoPresentReached
        public delegate bool HighBoundAutoPresentReachedDelegate();
        /// <summary>
        /// A subscriber returns true when it has switched to a new time interval.
        /// </summary>
        public event HighBoundAutoPresentReachedDelegate HighBoundAutoPresentReached;

        // возвращает true, если смена временного интервала выполнена
        private bool OnHighBoundAutoPresentReached()
        {
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return false;
            }
            //
            bool result = false;
            // No subscriber, a thrown exception or disposal all count as "no switch". With several
            // subscribers, the value of the last one invoked is what counts, as for any multicast
            // delegate with a return value.
            if (HighBoundAutoPresentReached != null)
            {
                try
                {
                    result = HighBoundAutoPresentReached();
                }
                catch (ThreadAbortException)
                {
                    // поток закрыт
                    return false;
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new OnHighBoundAutoPresentReachedException(ex));
                }
            }
            return result;
        }
        #endregion

        #region SwitchPlayerMode

        /// <summary>
        /// Removing before adding keeps the same handler from being registered twice. The
        /// Synchronized attribute serialises add and remove on this instance.
        /// </summary>
        public event SwitchPlayerModeDelegate OnSwitchPlayerMode
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                switchPlayerMode -= value;
                switchPlayerMode += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                switchPlayerMode -= value;
            }
        }

        protected SwitchPlayerModeDelegate switchPlayerMode;

        /// <summary>
        /// With a command queue, the notice is queued so that handlers run on the command thread.
        /// Without one, the handler is called right away and its exceptions are discarded.
        /// </summary>
        private void framePresenter_OnSwitchPlayerMode(object sender, SwitchPlayerModeEventArgs args)
        {
            if (switchPlayerMode != null)
            {
                if (operationsQueue != null)
                {
                    lock (operationsQueue)
                    {
                        operationsQueue.Enqueue(new OperationContext(OperationType.SwitchPlayerModeMessageSend, args));
                        operationsQueueSemaphore.Release();
                    }
                }
                else
                {
                    SwitchPlayerModeDelegate handler = switchPlayerMode;
                    if (handler != null)
                    {
                        try
                        {
                            handler(this, args);
                        }
                        catch (ThreadAbortException)
                        {
                            // поток закрыт
                        }
                        catch (Exception)
                        {
                            // исключение, вызванное предоставленным кодом;
                            // ControllerManager не может интерпретировать это исключение
                        }
                    }
                }
            }
        }

        #endregion

        #region SetTimeComplete

        protected SetTimeCompleteHandler setTimeComplete;
        public delegate void SetTimeCompleteHandler(object sender, SetTimeCompleteEventArgs args);
        /// <summary>
        /// Same duplicate-free, synchronised subscription as OnSwitchPlayerMode.
        /// </summary>
        public event SetTimeCompleteHandler SetTimeComplete
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                setTimeComplete -= value;
                setTimeComplete += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                setTimeComplete -= value;
            }
        }

        /// <summary>
        /// Each handler is called separately, so one failing subscriber is published and the
        /// remaining ones are still notified.
        /// </summary>
        private void OnSetTimeComplete(object sender, SetTimeCompleteEventArgs e)
        {
            var eh = setTimeComplete;
            if (setTimeComplete != null)
            {
                foreach (SetTimeCompleteHandler handler in eh.GetInvocationList())
                {
                    try
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(string.Format(Messages.Log_ControllerSetTimeComplete, GetHashCode(), sourceName, e.ActualTimePosition.ToString("HH:mm:ss.fff")));
                        }
                        handler(sender, e);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new SetTimeCompleteSubscriberException(handler.Method.Name, ex));
                    }
                }
            }
        }
        #endregion

        #region свойства

        /// <summary>
        /// Written by Init, Start, Pause and the playback threads. It decides whether frames are
        /// fetched, cleared after drawing and shown.
        /// </summary>
        public PlayerMode ControllerPlayMode
        {
            get;
            private set;
        }

        public bool IsDisposed
        {
            // Unboxes the shared flag without locking.
            get { return isDisposed as bool? == true; }
        }

        #region private
        private bool isSourceStreamPreloadSupported
        {
            // получить информацию о том, поддерживает ли наследуемый класс
            // функциональность предзагрузки
            get { return sourceStream != null && SourceStream.IsPreloadSupported; }
        }
        #endregion

        #region auto present control

        /// <summary>
        /// Time of the last video frame that went through Present or a backward step. It is read
        /// without autoPresentControlLock.
        /// </summary>
        public DateTime PresentTime
        {
            get
            {
                return autoPresentControl.presentTime;
            }
        }

        /// <summary>
        /// presentBounds is read directly, so it must have been given a value before these
        /// properties or the auto-present loop use it.
        /// </summary>
        public DateTime LowBoundPresentTime
        {
            get
            {
                return autoPresentControl.presentBounds.lowBound;
            }
        }

        public DateTime HighBoundPresentTime
        {
            get
            {
                return autoPresentControl.presentBounds.highBound;
            }
        }

        #endregion

        #region FramePresenter 
        public DateTime AbsoluteTime
        {
            get
            {
                return framePresenter.AbsoluteTime;
            }
        }

        public PlayerStatus PlayerStatus
        {
            get
            {
                return framePresenter.Status;
            }
        }

        /// <summary>
        /// Swapped under presentFrameLocked so the auto-present loop never reads from a
        /// half-replaced stream. The handler is removed from the old stream, and removed before
        /// adding on the new one so it is registered only once. The presenter is renamed after the
        /// new source.
        /// </summary>
        public SourceStream SourceStream
        {
            // отображаемый файл
            get
            {
                return sourceStream;
            }
            set
            {
                lock (presentFrameLocked)
                {
                    if (sourceStream != null)
                        sourceStream.ChangeFrameStream -= new ChangeFrameStreamEventHandler(SourceStream_ChangeFrameStream);
                    sourceStream = value;
                    if (sourceStream != null)
                    {
                        sourceStream.ChangeFrameStream -= new ChangeFrameStreamEventHandler(SourceStream_ChangeFrameStream);
                        sourceStream.ChangeFrameStream += new ChangeFrameStreamEventHandler(SourceStream_ChangeFrameStream);
                    }
                    if (framePresenter != null)
                    {
                        framePresenter.Name = sourceName;
                    }
                }
            }
        }

        /// <summary>
        /// When the stream changes underneath, the renderer is reset and pacing restarts from the
        /// next frame.
        /// </summary>
        private void SourceStream_ChangeFrameStream(object sender, ChangeFrameStreamEventArgs args)
        {
            framePresenter.ResetRenderer();
            actualInitPresentTime = false;
        }

        public bool Visible
        {
            // окно отображения
            get
            {
                return framePresenter.Visible;
            }
            set
            {
                framePresenter.Visible = value;
            }
        }

        public bool IsImageCropEnabled
        {
            // показывать рамку StretchedBlt
            get
            {
                return framePresenter.IsImageCropEnabled;
            }
            set
            {
                framePresenter.IsImageCropEnabled = value;
            }
        }

        /// <summary>
        /// Changing the rate invalidates the pacing reference, which was computed at the old rate.
        /// Example: a frame 1000 ms past the reference is due after 1000 ms at rate 1 but after 500
        /// ms at rate 2.
        /// </summary>
        public double PlayRate
        {
            get
            {
                return framePresenter.Rate;
            }
            set
            {
                actualInitPresentTime = false;
                framePresenter.Rate = value;
            }
        }

        // воспроизведение звука
        public bool IsAudioOn
        {
            get
            {
                return framePresenter.IsAudioOn;
            }
            set
            {
                framePresenter.IsAudioOn = value;
            }
        }

        public AudioDeviceInfo AudioRenderDevice
        {
            get
            {
                return framePresenter.AudioRenderDevice;
            }
            set
            {
                framePresenter.AudioRenderDevice = value;
            }
        }

        public bool IsZoomAccessible
        {
            get
            {
                return framePresenter.IsZoomAccessible;
            }
            set
            {
                framePresenter.IsZoomAccessible = value;
            }
        }

        /// <summary>
        /// Read by the auto-present thread at the end of the interval to choose between rewinding
        /// and the high-bound handling.
        /// </summary>
        public bool IsCyclicPresentation
        {
            get
            {
                return isCyclicPresentation;
            }
            set
            {
                isCyclicPresentation = value;
            }
        }

        public int VolumeMin
        {
            get
            {
                return framePresenter.VolumeMin;
            }
        }

        public int VolumeMax
        {
            get
            {
                return framePresenter.VolumeMax;
            }
        }

        public int Volume
        {
            get
            {
                return framePresenter.Volume;
            }
            set
            {
                framePresenter.Volume = value;
            }
        }

        public bool IsOsdOn
        {
            get
            {
                return framePresenter.IsOsdOn;
            }
            set
            {
                framePresenter.IsOsdOn = value;
            }
        }

        public bool IsStatisticFormDisplayingEnabled
        {
            get
            {
                return framePresenter.IsStatisticFormDisplayingEnabled;
            }
            set
            {
                framePresenter.IsStatisticFormDisplayingEnabled = value;
            }
        }

        /// <summary>
        /// Does nothing when the presenter is gone, so dispose and error paths can call it without
        /// checking.
        /// </summary>
        public void DrawText(string text = "")
        {
            if (framePresenter != null)
                framePresenter.DrawText(text);
        }

        public bool ParentFormAutoShow
        {
            get
            {
                return framePresenter.ParentFormAutoShow;
            }
            set
            {
                framePresenter.ParentFormAutoShow = value;
            }
        }

        /// <summary>
        /// Unlike the other forwarding helpers, this one lets subscriber failures propagate,
        /// wrapped in OnOverlayResolutionChangedException unless they already are one.
        /// </summary>
        private void framePresenter_OverlayResolutionChanged(object sender, VideoResolutionChangeEventArgs e)
        {
            var eh = OverlayResolutionChanged;
            if (eh != null)
            {
                try
                {
                    eh(this, e);
                }
                catch (ThreadAbortException)
                {
                    // поток закрыт
                }
                catch (OnOverlayResolutionChangedException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new OnOverlayResolutionChangedException(ex);
                }
            }
        }
        #endregion
        #endregion

        #region ImageRestorer
        //событие из areaPostprocessor

        public event EventHandler<AudioVideoFormats.VideoResolutionChangeEventArgs> OverlayResolutionChanged;

        #endregion

        #region событие обработки уже декодированных кадров перед выводом 
        //событие из OverlayPostprocessor
        public event EventHandler<Player.PostprocessImageEventArgs> PostprocessImage;
        /// <summary>
        /// Every subscriber runs, and failures are published one by one. The presenter's original
        /// sender is passed on unchanged.
        /// </summary>
        protected void OnPostprocessImage(object sender, PostprocessImageEventArgs args)
        {
            var eh = PostprocessImage;
            if (eh != null)
            {
                foreach (EventHandler<PostprocessImageEventArgs> p in eh.GetInvocationList())
                {
                    try
                    {
                        p(sender, args);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new GeneralEventProcessingException("PostprocessImage", this, ex));
                    }
                }
            }
        }
        #endregion

        #region логгирование
        static readonly ILog log = LogManager.GetLogger(typeof(FramePresentController));
        /// <summary>
        /// Used in logs and as the presenter's name: the stream name, or the stream's IP when the
        /// name is empty, or an empty string with no stream.
        /// </summary>
        private string sourceName
        {
            get
            {
                if (sourceStream != null)
                {
                    if (!string.IsNullOrEmpty(sourceStream.StreamName))
                        return sourceStream.StreamName;
                    else
                        return sourceStream.IP;
                }
                return "";
            }
        }
        #endregion

        #region IDisposable
        public void Dispose()
        {
            // The flag is set under the lock before any cleanup, so a second call, and the checks
            // in other members, see the object as disposed from this point.
            lock (isDisposed)
            {
                if (isDisposed as bool? == true)
                    return;
                isDisposed = true; // отмечаем, что метод уже вызывался
            }

            // release unmanaged and managed resources

            // отписка событий, обеспечивающие инициализациию контроллера
            if (sourceStream != null)
            {
                sourceStream.ChangeFrameStream -= SourceStream_ChangeFrameStream;
            }

            // остановка внутренних потоков
            if (autoPresentControl.autoPresentThread != null)
            {
                try
                {
                    // Setting the stop flag and the run event releases a loop blocked on WaitOne,
                    // so it can exit. The thread gets one second to finish before it is aborted.
                    autoPresentControl.stop = true;
                    autoPresentControl.autoPresentRun.Set();
                    if (!autoPresentControl.autoPresentThread.Join(1000))
                        autoPresentControl.autoPresentThread.Abort();
                }
                catch { }
                finally
                {
                    autoPresentControl.autoPresentThread = null;
                }
            }
            ((CheckDisposable)highResolutionSleeper)?.Dispose();
            // очистка ресурсов

            if (framePresenter != null)
            {
                try
                {
                    // Presenter events are detached and the overlay text is cleared while
                    // framePresenter is still set, then the presenter is disposed and the field
                    // nulled.
                    framePresenter.OverlayResolutionChanged -= framePresenter_OverlayResolutionChanged;
                    framePresenter.PostprocessImage -= OnPostprocessImage;
                    DrawText("");
                    framePresenter.Dispose();
                }
                catch { }
                finally
                {
                    framePresenter = null;
                }
            }
            if (operationExecuteThread != null)
            {
                try
                {
                    // The command thread may be blocked on the semaphore, so it is aborted rather
                    // than joined. The semaphore is closed only after that.
                    operationExecuteThread.Abort();
                }
                catch { }
                finally
                {
                    operationExecuteThread = null;
                }
            }
            if (operationsQueueSemaphore != null)
                operationsQueueSemaphore.Close();
            if (presentGopGroup != null)
                presentGopGroup.Clear();
        }
        #endregion
    }
}
