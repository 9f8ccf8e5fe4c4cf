/*
 * Plays encoded video and audio frames into a window control through a three-stage pipeline.
 * Callers push raw frames through PlayFrame. Video frames are copied into pooled RawFrame objects
 * and queued for a decode thread, which turns them into pooled DecodedFrame objects on a second
 * queue. A render thread then paces those frames, either against their timestamps or against a
 * shared pool clock, and paints them through the nested VideoRenderer. Audio frames are decoded on
 * the caller's thread and queued for a separate playback thread. Each queue has a semaphore
 * released once per enqueued item, and a copy of a decoded frame backs snapshots, repaints while
 * idle, and mouse-wheel digital zoom.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Drawing;
using System.Threading;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Media;
using Peldatro.VideoDisplay;
using Peldatro.ApplicationEnviroment;
using Peldatro.Player;

using Peldatro.WaveWrapper;
using Peldatro.Core;
using Peldatro.RecordFileStreamBase;
using Peldatro.AudioVideoFormats;
using VisualComponents;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using log4net;
using VideoSource;
using Peldatro.IntelIPP;
using Peldatro.FFmpegWrapper;

namespace Peldatro.FilePlayerEx
{
    public class FramePresenter : BasePlayer
    {
        #region Vars

        private static readonly ILog log = LogManager.GetLogger(typeof(FramePresenter));
        /// <summary>
        /// Gap in seconds between a frame and the shared pool clock beyond which the render thread
        /// shows the data-missing text. The switch to waiting mode multiplies it by rate, so at
        /// rate 2 the switch happens above 10 seconds.
        /// </summary>
        public static readonly int MAX_AVALIABLE_DATAMISSING_TIME = 5;

        /// <summary>
        /// Lengths in frames of up to the last ten completed GOPs, kept by CheckGopSize. avgGopSize
        /// is derived from this list, and curGopSize counts frames since the last key frame.
        /// </summary>
        private List<int> gopSizeList = new List<int>();
        private int avgGopSize;
        private int curGopSize;

        /// <summary>
        /// Adapter index passed to RGBDisplay.GetDisplayPixelFormat whenever a decoder or converter
        /// is created.
        /// </summary>
        private int videoAdapter;
        private VideoRenderer videoRenderer;

        /// <summary>
        /// Incoming stage: encoded frames waiting for the decode thread, plus a pool of RawFrame
        /// objects reused for the copies made in PlayFrame.
        /// </summary>
        private Queue<RawFrame> incomingVideoVacantFrameQueue;
        private Queue<RawFrame> incomingVideoQueue;

        /// <summary>
        /// Holds one count per queued incoming frame, up to 1000. The decode thread waits on it,
        /// and code that drains the queue takes back one count per removed frame with WaitOne(0).
        /// </summary>
        private Semaphore incomingVideoSemaphore;

        private Thread decodeVideoThread;

        /// <summary>
        /// Decoded stage: frames waiting for the render thread, plus their reuse pool.
        /// GetVacantVideoDecodedFrame keeps the queue at decodedQueueCapacity by taking back its
        /// oldest entry.
        /// </summary>
        private Queue<DecodedFrame> videoDecodedVacantFrameQueue;
        private Queue<DecodedFrame> decodedVideoQueue;

        private Semaphore decodedVideoSemaphore;

        private Thread renderVideoThread;
        /// <summary>
        /// Frame the renderer shows now. PaintFrame keeps it out of the pool until the next frame
        /// is painted, then returns it.
        /// </summary>
        private DecodedFrame lastPresentVideoFrame;

        /// <summary>
        /// Audio stage: decoded audio frames waiting for the playback thread, and their reuse pool.
        /// Both are created only by InitAudio, so they stay null while audio has never been turned
        /// on.
        /// </summary>
        private Queue<DecodedFrame> audioDecodedVacantFrameQueue;
        private Queue<DecodedFrame> audioDecodedFrameQueue;

        private Semaphore decodedAudioSemaphore;
        private Thread renderAudioThread;

        /// <summary>
        /// Capture state: the decode paths copy a decoded picture into capturedVideoFrame while
        /// isVideoFrameCaptureNeed is set (and, for single frames, whenever rate is below 2).
        /// resizerConverter turns that copy into BGR24 for snapshots and repaints.
        /// </summary>
        private FramePresenterStatisticForm statisticForm;
        private IntelIPPImageResizerAndConverter resizerConverter;
        private DecodedFrame capturedVideoFrame;
        private bool isVideoFrameCaptureNeed;
        private bool isStatisticFormDisplayingEnabled;

        public bool IsStatisticFormDisplayingEnabled
        {
            get { return isStatisticFormDisplayingEnabled; }
            // Subscribing on true and unsubscribing on false makes a double-click open the
            // statistic form. With no parent control, only the flag is stored, and
            // SetPlayWndInvoke subscribes later.
            set
            {
                isStatisticFormDisplayingEnabled = value;
                if (parentControl != null)
                {
                    if (isStatisticFormDisplayingEnabled)
                    {
                        parentControl.MouseDoubleClick += new MouseEventHandler(videoControl_MouseDoubleClick);
                    }
                    else
                    {
                        parentControl.MouseDoubleClick -= new MouseEventHandler(videoControl_MouseDoubleClick);
                    }
                }
            }
        }

        /// <summary>
        /// Decoders and converters are cached per descriptor and created on first use. Each
        /// dictionary is locked around lookup and iteration, and each cached object is locked while
        /// it decodes or converts.
        /// </summary>
        private Dictionary<VideoDecoderDescriptor, IVideoDecoder> videoDecoders = new Dictionary<VideoDecoderDescriptor,IVideoDecoder>();
        private Dictionary<AudioDecoderDescriptor, IAudioDecoder> audioDecoders = new Dictionary<AudioDecoderDescriptor, IAudioDecoder>();
        private Dictionary<VideoConverterDescriptor, IntelIPPImageResizerAndConverter> videoConverters = new Dictionary<VideoConverterDescriptor,IntelIPPImageResizerAndConverter>();

        /// <summary>
        /// Most decoded video frames held before GetVacantVideoDecodedFrame recycles the oldest
        /// one.
        /// </summary>
        private int decodedQueueCapacity = 5;
        private byte[] decodedAudioBuffer = new byte[1];

        /// <summary>
        /// Timing shared by PlayFrame, the render thread and the public time properties, mostly
        /// accessed under a lock on this object.
        /// </summary>
        private PresentationControl presentationControl = new PresentationControl();
        /// <summary>
        /// Stage timestamps and queue-reset flags shared by the feeding code, the decode thread and
        /// the render thread.
        /// </summary>
        private FramePipelineControl framePipelineControl = new FramePipelineControl();

        /// <summary>
        /// Handle of the form hosting the parent control, handed to the audio renderer. It is zero
        /// while no control is attached.
        /// </summary>
        private IntPtr form_hWnd = IntPtr.Zero;
        private Form audioClosingForm;
        private FormClosingEventHandler audioFormClosingHandler;
        /// <summary>
        /// When non-null, the render thread paces frames against the pool's shared clock instead of
        /// against the intervals between its own frames. Volatile because the render thread reads
        /// it while other threads set it.
        /// </summary>
        private volatile FramePresentControllerPool.PoolContext poolContext = null;

        private DecodingControl videoDecodingControl = new DecodingControl();
        private OperationStatistic audioDecodeStatistic = new OperationStatistic();

        private DecodedFrameDescription lastAudioFrame = new DecodedFrameDescription();
        /// <summary>
        /// Speed factor that divides every computed wait; 1.0 plays at frame-timestamp speed.
        /// </summary>
        private double rate = 1.0;
        /// <summary>
        /// True while PaintFrame handles a resolution change, so the mouse-wheel handler ignores
        /// input during that time.
        /// </summary>
        private bool changesResolution;
        private bool isZoomAccessible;

        #endregion

        public FramePresentControllerPool.PoolContext PoolContext
        {
            get{ return poolContext; }
            set{ poolContext = value; }
        }

        public DecodingControl VideoDecodingControl
        {
	        get{ return videoDecodingControl;}
        }

	    public override Rectangle ZoomRect 
	    { 
		    get 
		    {
                // An empty rectangle means zoom is off. The value is in source-frame pixels, as
                // kept by VideoRenderer.
                if (videoRenderer == null)
                    return new Rectangle();

                return videoRenderer.ZoomRect;
            } 
		    set
		    {
                try
                {
                    // The old value is read first so that turning zoom on or off can be detected
                    // after the renderer takes the new one.
                    Rectangle oldZoomRect = ZoomRect;
                    // Holding both locks keeps the render thread from moving decoded frames while
                    // the scaling targets change. The inner lock on decodedVideoQueue re-enters a
                    // monitor this thread already holds, so it cannot block.
                    lock (decodedVideoQueue)
                    lock (framePipelineControl)
                    {
                        if (videoRenderer != null)
                            videoRenderer.ZoomRect = value;

                        // Turning zoom on or off (either width is zero) flips IsImageCropEnabled,
                        // which changes the size decoders scale to. So scalers are rebuilt for the
                        // control, and the decoded queue is marked reset so the render thread
                        // discards a frame it already holds instead of painting it at the old
                        // size.
                        if (oldZoomRect.Width == 0 || value.Width == 0)
                        {
                            if (parentControl != null)
                            {
                                lock (decodedVideoQueue)
                                {
                                    SetPictureSize(parentControl.ClientSize.Width, parentControl.ClientSize.Height);
                                    framePipelineControl.isDecodedVideoQueueReset = true;
                                }

                                // MaxValue makes the next frame the decode thread takes set the
                                // decoding mark; MinValue clears the painting mark.
                                framePipelineControl.decoding = DateTime.MaxValue;
                                framePipelineControl.painting = DateTime.MinValue;
                            }
                        }
                    }

                    // When not playing, no new frame will arrive to show the new zoom. So the
                    // captured frame is repainted, but only if no decoded frames are still queued.
                    if (capturedVideoFrame != null && parentControl != null && Status != PlayerStatus.Play)
                    {
                        lock (decodedVideoQueue)
                        {
                            if (decodedVideoQueue.Count == 0)
                            {
                                PaintCapturedFrame();
                            }
                        }
                    }
                }
                catch (ThreadAbortException) { throw; }
                catch (Exception e)
                {
                    // Any failure other than a thread abort is wrapped, so callers see a single
                    // zoom exception type.
                    throw new DigitalZoomProcessingException(e);
                }
		    }
	    }

        public bool IsZoomAccessible
        {
            get { return isZoomAccessible; }
            set
            {
                // Turning access off clears the rectangle through the ZoomRect setter, which also
                // rescales decoders back to the full picture.
                isZoomAccessible = value;
                if (!isZoomAccessible)
                {
                    ZoomRect = new Rectangle();
                }
            }
        }

        public bool IsZoomEnabled
        {
            get { return ZoomRect.Width > 0 && ZoomRect.Height > 0; }
        }

        /// <summary>
        /// Raised by the render thread with Waiting when pooled playback falls more than the
        /// allowed gap behind, and with Running once the pool clock catches up.
        /// </summary>
        public event SwitchPlayerModeDelegate OnSwitchPlayerMode;

	    public double CurrentTimeMilliseconds
	    {
		    get
		    {
			    lock(presentationControl)
			    {   
				    // Elapsed presentation time is the timestamp of the latest painted frame minus
				    // that of the first. It is zero until both are set. For example, first
				    // 10:00:00.000 and current 10:00:02.500 give 2500.
				    if(presentationControl.presentationCurTime != DateTime.MinValue && presentationControl.presentationBegTime != DateTime.MinValue)
				    {
					    return (presentationControl.presentationCurTime-presentationControl.presentationBegTime).TotalMilliseconds;
				    }
                    return 0;   
			    }
		    }
	    }

	    public int IncomingVideoFrameQueueCount
	    {
		    get
		    {
			    lock(incomingVideoQueue)
			    {
				    return incomingVideoQueue.Count;
			    }
		    }
	    }

	    public int DecodedVideoFrameQueueCount
	    {
		    get
		    {
			    lock (decodedVideoQueue)
			    {
				    return decodedVideoQueue.Count;
			    }
		    }
	    }

        public bool IsDecodedVideoFrameQueueFull
        {
            // True when the decoded queue holds decodedQueueCapacity (5) frames or more.
            get { return DecodedVideoFrameQueueCount >= decodedQueueCapacity; }
        }

	    public OperationStatistic AudioDecodeStatistic
	    {
		    get{ return audioDecodeStatistic; }
	    }

	    public OperationStatistic DrawStatistic
	    {
		    get{ return videoRenderer == null ? null : videoRenderer.DrawStatistic; }
	    }

	    public DecodedFrameDescription LastDecodedVideoFrame
	    {
		    get
		    {
			    lock(videoDecodingControl)
			    {
				    return videoDecodingControl.lastDecodedVideoFrame;
			    }
		    }
	    }

	    public DecodedFrameDescription LastAudioFrame
	    {
		    get{ return lastAudioFrame; }
	    }

        public override bool Visible
	    {
		    get
		    {
			    return videoRenderer.Visible;
		    }
		    set
		    {
			    videoRenderer.Visible = value;
		    }
	    }

	    public override bool IsImageCropEnabled
	    {
		    get
		    {
			    // Zoom forces cropping on, so the effective value is the base flag or an active
			    // zoom.
			    return base.IsImageCropEnabled || IsZoomEnabled;
		    }
		    set
		    {
			    // The decoder output size depends on this flag, so decoders are rescaled, and the
			    // renderer gets the effective value including zoom.
			    base.IsImageCropEnabled = value;
			    if(parentControl != null)
                    SetPictureSize(parentControl.ClientSize.Width, parentControl.ClientSize.Height);
			    if(videoRenderer != null)
				    videoRenderer.IsImageCropEnabled = IsImageCropEnabled;
		    }
	    }

	    public override bool IsAudioOn
	    {
		    get { return isAudioOn; }
		    set
		    {
			    // Only a real change acts. Turning audio on creates the renderer and playback
			    // thread the first time only. Turning it off resets the renderer, and the thread
			    // stays alive waiting for frames.
			    if(isAudioOn != value)
			    {
				    isAudioOn = value;
				    if(isAudioOn && audioRenderer == null) 
					    InitAudio();

				    if(!IsAudioOn)
					    if(audioRenderer != null)
						    audioRenderer.Reset();
			    }
		    }
	    }

	    /// <summary>
	    /// Быстрота вопроизведения реального, от 0.25 до 4.0, используется при управлении плеером архива
	    /// </summary>
	    public double Rate 
	    {
		    get{ return rate; }
		    set
		    {
			    // Only positive values are accepted; zero or negative leaves the rate unchanged.
			    // No upper bound is applied here.
			    if(value > 0)
				    rate = value;
		    }
	    }

	    public DateTime AbsoluteInitTime
	    {
		    get
		    {
			    return presentationControl.absoluteBegTime;
		    }
	    }

	    public DateTime AbsoluteTime
	    {
		    get
		    {
			    // Wall-clock start of presentation plus elapsed presentation time. It is MinValue
			    // while no presentation time has elapsed, for example when only frames with the
			    // same timestamp have been painted.
			    DateTime definitionTime = AbsoluteInitTime;
			    double currentTimeMilliseconds = CurrentTimeMilliseconds;

			    if(currentTimeMilliseconds > 0)
			    {
				    return definitionTime.AddMilliseconds(currentTimeMilliseconds);
			    }

			    return DateTime.MinValue;
		    }		
	    }

	    public DateTime PresentationBegTime
	    {
		    get
		    {
			    return presentationControl.presentationBegTime;
		    }
		    set
		    {
			    // Lets callers preset the first-frame timestamp. PaintFrame fills it only while it
			    // is still MinValue.
			    lock(presentationControl)
			    {
				    presentationControl.presentationBegTime = value;
			    }
		    }
	    }

	    public int DisplayedFrameTotal
	    {
		    get
		    {
			    return videoRenderer == null ? 0 : videoRenderer.DisplayedFrameTotal;
		    }
	    }

	    public int IncomingVideoFrameTotal
	    {
		    get
		    {
			    return presentationControl.incomingVideoFrameTotal;
		    }
	    }

        public int IncomingVideoFrameRemoveTotal
        {
            get { return presentationControl.incomingVideoFrameRemoveTotal; }
        }

	    public DateTime PresentationTime
	    {
		    get
		    {
			    return presentationControl.presentationCurTime;
		    }
	    }

	    public DateTime LastVideoFrameIncomeTime
	    {
		    get
		    {
			    return presentationControl.lastVideoFrameIncomeTime;
		    }
	    }

	    public DateTime LastIncomingVideoFrameTime
	    {
		    get
		    {
			    return presentationControl.lastIncomingVideoFrameTime;
		    }
	    }

        private bool isOsdOn;
        public bool IsOsdOn
	    {
		    get { return isOsdOn; }
		    set
		    {
                // While nothing is queued, the captured frame is repainted so the OSD change is
                // visible without waiting for new frames.
                isOsdOn = value;

			    if(capturedVideoFrame != null && parentControl != null)
			    {
				    lock(decodedVideoQueue)
				    {
					    if(decodedVideoQueue.Count == 0)
					    {
						    PaintCapturedFrame();
					    }
				    }
			    }
		    }
	    }

	    #region OSD параметры

        /// <summary>
        /// Wheel-zoom state. _top/_left/_width/_height give the visible picture area in control
        /// pixels. The _zoomRect* fields hold the current zoom rectangle in source pixels as
        /// unrounded doubles between steps, and _stretchFactor converts control pixels to source
        /// pixels.
        /// </summary>
        private double _stretchFactor;

        private int _top = 0;
        private int _left = 0;
        private int _width = 0;
        private int _height = 0;
        /// <summary>
        /// Visible size as a percent of the full picture, moved by ZOOM_STEP within
        /// ZOOM_LOW..ZOOM_HIGH; 100 means the whole picture.
        /// </summary>
        private int _currentPercent = ZOOM_HIGH;
        private const byte ZOOM_STEP = 3;
        private const byte ZOOM_LOW = 5; //Ограничение масштабирования максимального приближения
        private const byte ZOOM_HIGH = 100; //Ограничение масштабирования отдаления

        private double _zoomRectTop = 0;
        private double _zoomRectLeft = 0;
        private double _zoomRectWidth = 0;
        private double _zoomRectHeight = 0;
        
        /// <summary>
        /// Bars beside the picture from VideoRenderer.GetPictureMargins: [0] is the left or top
        /// bar, [1] the right or bottom bar.
        /// </summary>
        private Rectangle[] margins;
        private RGBTitleDrawHelper framePresenterRGBTitleDrawHelper = null;

	    #endregion


	    public bool ParentFormAutoShow
	    {
		    get
		    {
			    return videoRenderer.ParentFormAutoShow;
		    }
		    set
		    {
			    videoRenderer.ParentFormAutoShow = value;
		    }
	    }

	    #region Constructors

	    /// <summary>
	    /// Audio defaults to on.
	    /// </summary>
	    public FramePresenter(IntPtr hWnd)
		    : this(hWnd, true)
	    {
	    }

	    public FramePresenter(IntPtr hWnd, int videoAdapter, bool isAudioOn = true)
            : this(hWnd, isAudioOn)
	    {
		    // Assigned only after the chained constructor has already started the threads. The
		    // index is read only when a decoder or converter is created, which happens once frames
		    // arrive.
		    this.videoAdapter = videoAdapter;
	    }

	    public FramePresenter(IntPtr hWnd, bool isAudioOn) : base()
	    {
		    // Set before InitPresenter, which starts the audio stage only when IsAudioOn is true.
		    this.isAudioOn = isAudioOn;

		    InitPresenter(hWnd);
	    }

	    #endregion

	    #region Инициализация и сброс

        public override void Stop()
	    {
            if (Status != PlayerStatus.Stop)
            {
				// Arms capture so the next decoded frame is stored in capturedVideoFrame, giving
				// GetPicture and repaints a picture once playback stops.
				PrepareToPictureCapturing();
                base.Stop();
            }
        }

	    public override void Pause()
	    {
            // isDisposed is a boxed bool from the base player, used both as the flag and as the
            // lock object. Most entry points read it under this lock and return early once it is
            // true.
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    if(Status != PlayerStatus.Pause)
		    {
				PrepareToPictureCapturing();
				// Drops buffered audio so sound does not keep playing after the pause.
				if(audioRenderer != null)
					audioRenderer.Reset();
                base.Pause();
            }
	    }

	    #endregion

	    private void InitPresenter(IntPtr hWnd)
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    // The control is attached first. The renderer is created right after with the same
		    // handle, and InitAudio below reads parentControl.
		    this.SetPlayWnd(hWnd);

		    videoRenderer = new VideoRenderer(hWnd, IsImageCropEnabled);

		    //Создаем очереди для обработки
		    incomingVideoQueue = new Queue<RawFrame>(2);
		    incomingVideoVacantFrameQueue = new Queue<RawFrame>(2);

		    incomingVideoSemaphore = new Semaphore(0, 1000);
		    // The thread blocks on incomingVideoSemaphore until PlayFrame queues a frame. The
		    // decoded queue created below therefore exists before the thread can use it.
		    decodeVideoThread = new Thread(new ThreadStart(DecodeVideoThreadMethod));
		    decodeVideoThread.Name = "декодирование видео";
            // Worker threads use the application culture, so culture-dependent formatting done on
            // them matches the rest of the application.
            decodeVideoThread.CurrentCulture = decodeVideoThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
		    decodeVideoThread.Start();

		    decodedVideoQueue = new Queue<DecodedFrame>(decodedQueueCapacity);
		    decodedVideoSemaphore = new Semaphore(0, 1000);
		    videoDecodedVacantFrameQueue = new Queue<DecodedFrame>(decodedQueueCapacity + 1);

		    renderVideoThread = new Thread(new ThreadStart(RenderVideoThreadMethod));
		    renderVideoThread.Name = "отображение видео";
            renderVideoThread.CurrentCulture = renderVideoThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
		    renderVideoThread.Start();

		    if(IsAudioOn)
		    {
			    InitAudio();
		    }

		    // PaintFrame casts this to FramePresenterOsdSettings to set the device title and
		    // timestamp.
		    osdSettings = new FramePresenterOsdSettings();
	    }

	    private void InitAudio()
	    {
		    // The audio renderer is obtained for the current form handle.
		    audioRenderer = AudioDirectRenderer.GetInstance(form_hWnd);
            // Requires an attached parent control inside a form. When that form closes, its handle
            // is passed to ResetPlayWnd on the audio renderer.
            audioClosingForm = parentControl.FindForm();
            audioFormClosingHandler = (object c, FormClosingEventArgs e) =>
            {
                audioRenderer.ResetPlayWnd(((Form)c).Handle);
            };
            audioClosingForm.FormClosing += audioFormClosingHandler;

		    // Audio queue and pool, each starting with room for 1000 frames, the same as the
		    // semaphore limit.
		    audioDecodedFrameQueue = new Queue<DecodedFrame>(1000);
		    decodedAudioSemaphore = new Semaphore(0, 1000);
		    audioDecodedVacantFrameQueue = new Queue<DecodedFrame>(1000);

		    renderAudioThread = new Thread(new ThreadStart(RenderAudioThreadMethod));
		    renderAudioThread.Name = "воспроизведение аудио";
            renderAudioThread.CurrentCulture = renderAudioThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
		    renderAudioThread.Start();
	    }

	    protected override void SetPlayWndInvoke(IntPtr hWnd)
	    {
		    // Detaches every handler from the previous control. The new delegate instances compare
		    // equal to the subscribed ones because they wrap the same method and target.
		    if(parentControl != null)
            {
			    parentControl.MouseDoubleClick -= new MouseEventHandler(videoControl_MouseDoubleClick);
			    parentControl.MouseDown -= new MouseEventHandler(videoControl_MouseDown);
			    parentControl.Resize -= parentControl_Resize;
			    parentControl.MouseWheel -= new MouseEventHandler(videoControl_MouseWheel);
			    parentControl.MouseEnter -= new EventHandler(videoControl_MouseEnter);
			    parentControl.MouseLeave -= new EventHandler(videoControl_MouseLeave);
			    form_hWnd = IntPtr.Zero;
		    }

		    base.SetPlayWndInvoke(hWnd);

            // The renderer may not exist yet when this runs. InitPresenter creates it after
            // SetPlayWnd, passing the same handle.
            if (videoRenderer != null)
		    {
			    videoRenderer.SetDisplayControl(hWnd);
		    }

		    // Rescales decoders and converters to the new control's client size.
		    if(parentControl != null)
			    SetPictureSize(parentControl.ClientSize.Width, parentControl.ClientSize.Height);

		    if(parentControl != null)
		    {
			    // The double-click handler is attached only when the statistic form is enabled,
			    // matching IsStatisticFormDisplayingEnabled.
			    if(isStatisticFormDisplayingEnabled)
				    parentControl.MouseDoubleClick += new MouseEventHandler(videoControl_MouseDoubleClick);
			    parentControl.MouseDown += new MouseEventHandler(videoControl_MouseDown);
			    parentControl.MouseWheel += new MouseEventHandler(videoControl_MouseWheel);
			    parentControl.MouseEnter += new EventHandler(videoControl_MouseEnter);
			    parentControl.MouseLeave += new EventHandler(videoControl_MouseLeave);
			    parentControl.Resize += parentControl_Resize;
			    // The hosting form's handle goes to the audio renderer below, and is reset to zero
			    // when the control is detached.
			    form_hWnd = parentControl.FindForm().Handle;
		    }

		    if(audioRenderer != null && form_hWnd != IntPtr.Zero)
			    audioRenderer.SetPlayWnd(form_hWnd);
	    }

        private void videoControl_MouseDoubleClick(object sender, MouseEventArgs e)
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    if(e.Button == MouseButtons.Left && parentControl != null)		
		    {
			    // The statistic form is created once. Its FormClosed handler clears the field, so
			    // the next double-click makes a new one.
			    if(statisticForm == null)
			    {
				    statisticForm = new FramePresenterStatisticForm();
				    statisticForm.FormClosed += new FormClosedEventHandler(statisticForm_FormClosed);
			    }

			    // The form is placed over the control's area, converted to screen coordinates.
			    statisticForm.Show(this, new Rectangle(parentControl.PointToScreen(parentControl.Location), parentControl.Size));
		    }		
	    }

	    private void videoControl_MouseDown(object sender, MouseEventArgs e)
	    {
		    // A middle click turns zoom off and clears the picture until the next frame is
		    // painted.
		    if (e.Button == MouseButtons.Middle)
		    {
				if(IsZoomAccessible)
				{
			        IsZoomAccessible = false;
                    ClearDisplay();
                }
		    }
	    }

	    private void videoControl_MouseEnter(object sender, EventArgs e)
	    {
		    // Focus goes to the video control on enter and is released on leave, because WinForms
		    // sends MouseWheel events to the focused control.
		    parentControl.Focus();
	    }

	    private void videoControl_MouseLeave(object sender, EventArgs e)
	    {
		    parentControl.FindForm().ActiveControl = null;
	    }

	    private void videoControl_MouseWheel(object sender, MouseEventArgs e)
		{
		    try
		    {
                // Input is ignored while PaintFrame is switching resolution, because that resets
                // the zoom state read below.
                if (changesResolution)
                    return;

                // A positive delta zooms in. At ZOOM_LOW (5 percent) there is no further step.
                if (Math.Sign(e.Delta) == 1 && _currentPercent <= ZOOM_LOW)
                    return;

                // Zooming out at 100 percent ends zoom altogether instead of stepping.
                if (Math.Sign(e.Delta) == -1 && _currentPercent >= ZOOM_HIGH)
                {
                    if (IsZoomAccessible)
                    {
                        IsZoomAccessible = false;
                    }
                    return;
                }

                if (!IsZoomAccessible)
                    IsZoomAccessible = true;

                // An empty ZoomRect means this is the first step since zoom was off, so the
                // visible picture area and the scale factor are measured again from the renderer.
                if (ZoomRect.Top == 0 && ZoomRect.Left == 0 && ZoomRect.Width == 0 && ZoomRect.Height == 0)
                {
                    _currentPercent = ZOOM_HIGH;
                    _height = 0;
                    _width = 0;
                    _left = 0;
                    _top = 0;

                    _zoomRectTop = 0;
                    _zoomRectLeft = 0;
                    _zoomRectWidth = 0;
                    _zoomRectHeight = 0;


                    // A left bar as tall as the control means pillarboxing, so the width is the
                    // control width minus both bars. A top bar as wide as the control means
                    // letterboxing, so the height shrinks the same way. For example, bars of 100
                    // px in an 800x600 control give a 600x600 picture area.
                    margins = videoRenderer.GetPictureMargins(LastDecodedVideoFrame.OverlayResolution ?? LastDecodedVideoFrame.resolution);

                    //коэффициент масштабирования между оригинальным видео с камеры и тем что отображается на Control-е режима Воспроизведения
                    _stretchFactor = videoRenderer.GetStretchFactor(LastDecodedVideoFrame.OverlayResolution ?? LastDecodedVideoFrame.resolution);
                    //x = 0, где y = 0  изображение
                    if (margins[0].Height == parentControl.ClientSize.Height)
                    {
                        _top = 0;
                        _left = 0;
                        _width = parentControl.ClientSize.Width - margins[0].Width - margins[1].Width;
                        _height = parentControl.ClientSize.Height;
                    }

                    //y = 0, где x = 0  изображение
                    if (margins[0].Width == parentControl.ClientSize.Width)
                    {
                        _left = 0;
                        _top = 0;
                        _height = parentControl.ClientSize.Height - margins[0].Height - margins[1].Height;
                        _width = parentControl.ClientSize.Width;
                    }

                    // With no bars the picture fills the whole control.
                    if (_width == 0 && _height == 0)
                    {
                        _width = parentControl.ClientSize.Width;
                        _height = parentControl.ClientSize.Height;
                    }

                    // The start rectangle is the whole picture converted to source pixels. For
                    // example, a 600-px-wide area with factor 3.2 gives 1920.
                    _zoomRectTop = (_top * _stretchFactor);
                    _zoomRectLeft = (_left * _stretchFactor);
                    _zoomRectWidth = (_width * _stretchFactor);
                    _zoomRectHeight = (_height * _stretchFactor);

                    // Rounding differs by bar orientation: floor horizontally and ceiling
                    // vertically for pillarboxing, the reverse otherwise.
                    if (margins[0].Height == parentControl.ClientSize.Height)
                    {
                        ZoomRect = new Rectangle((int)Math.Floor(_zoomRectLeft), (int)Math.Ceiling(_zoomRectTop), (int)Math.Floor(_zoomRectWidth), (int)Math.Ceiling(_zoomRectHeight));
                    }

                    else
                    {
                        ZoomRect = new Rectangle((int)Math.Ceiling(_zoomRectLeft), (int)Math.Floor(_zoomRectTop), (int)Math.Ceiling(_zoomRectWidth), (int)Math.Floor(_zoomRectHeight));
                    }
                }


                // New zoom rectangle in control pixels, computed by one of the two branches below
                // and converted back to source pixels afterwards.
                double resultTop = 0;
                double resultLeft = 0;
                double resultWidth = 0;
                double resultHeight = 0;

                if (Math.Sign(e.Delta) == 1)
                {
                    if (_currentPercent > ZOOM_LOW)
                    {
                        // One step in, clamped at ZOOM_LOW. For example, from 6 percent a step of
                        // 3 would give 3, so the value becomes 5.
                        _currentPercent -= ZOOM_STEP;
                        if (_currentPercent < ZOOM_LOW)
                            _currentPercent = ZOOM_LOW;

                        // The new size scales the full picture area. For example, _width 800 at 97
                        // percent gives 776.
                        resultWidth = (_width * _currentPercent / 100.0);
                        resultHeight = (_height * _currentPercent / 100.0);

                        // Left edge of the current zoom, back in control pixels.
                        resultLeft = _zoomRectLeft / _stretchFactor;
                        int x = e.X;
                        //y = 0, где x = 0  изображение
                        if (margins[0].Height == parentControl.ClientSize.Height)
                            x -= margins[0].Width;

                        // The shrink is shared by cursor position: 0.5*(2x/_width) is just
                        // x/_width. For example, an 800-wide rectangle shrinking to 776 with the
                        // cursor at x=600 moves the left edge by 24*0.75 = 18, so the point under
                        // the cursor stays roughly in place.
                        resultLeft += ((_zoomRectWidth / _stretchFactor) - resultWidth) * (0.5 * ((x * 2.0) / _width));

                        // The rectangle is kept inside the picture area on the left and right.
                        if (resultLeft < 0)
                            resultLeft = 0;
                        else if (resultLeft + resultWidth > _left + _width)
                            resultLeft = _left + _width - resultWidth;

                        // The vertical edge is moved the same way as the horizontal one, using the
                        // cursor's y offset below a top bar.
                        resultTop = _zoomRectTop / _stretchFactor;

                        int y = e.Y;
                        //x = 0, где y = 0  изображение
                        if (margins[0].Width == parentControl.ClientSize.Width)
                            y -= margins[0].Height;

                        resultTop += ((_zoomRectHeight / _stretchFactor) - resultHeight) * (0.5 * ((y * 2.0) / _height));

                        if (resultTop < 0)
                            resultTop = 0;
                        else if (resultTop + resultHeight > _top + _height)
                            resultTop = _top + _height - resultHeight;
                    }
                    else return;

                }
                else
                {
                    if (_currentPercent < ZOOM_HIGH)
                    {
                        // One step out, clamped at ZOOM_HIGH, so 98 becomes 100 instead of 101.
                        _currentPercent += ZOOM_STEP;
                        if (_currentPercent >= ZOOM_HIGH)
                            _currentPercent = ZOOM_HIGH;

                        // A larger rectangle grows around the cursor by the same x/_width
                        // weighting, then is clamped into the picture below.
                        resultWidth = (_width * _currentPercent / 100.0);
                        resultHeight = (_height * _currentPercent / 100.0);

                        resultLeft = _zoomRectLeft / _stretchFactor;
                        int x = e.X;
                        //y = 0, где x = 0  изображение
                        if (margins[0].Height == parentControl.ClientSize.Height)
                            x -= margins[0].Width;

                        // For example, growing from 776 to 800 with the cursor at x=200 of 800
                        // moves the left edge back by 24*0.25 = 6.
                        resultLeft -= (resultWidth - (_zoomRectWidth / _stretchFactor)) * (0.5 * ((x * 2.0) / _width));

                        if (resultLeft < 0)
                            resultLeft = 0;
                        else if (resultLeft + resultWidth > _left + _width)
                            resultLeft = _left + _width - resultWidth;

                        resultTop = _zoomRectTop / _stretchFactor;

                        int y = e.Y;
                        //x = 0, где y = 0  изображение
                        if (margins[0].Width == parentControl.ClientSize.Width)
                            y -= margins[0].Height;

                        resultTop -= (resultHeight - (_zoomRectHeight / _stretchFactor)) * (0.5 * ((y * 2.0) / _height));

                        if (resultTop < 0)
                            resultTop = 0;
                        else if (resultTop + resultHeight > _top + _height)
                            resultTop = _top + _height - resultHeight;
                    }
                    else
                    {
                        return;
                    }
                }

                // обновляются вычисляемые размеры пропорционально разрешению с которым будем работать далее
                _zoomRectTop = (resultTop * _stretchFactor);
                // The unrounded doubles carry over to the next wheel step, so repeated rounding
                // does not drift the rectangle.
                _zoomRectLeft = (resultLeft * _stretchFactor);
                _zoomRectWidth = (resultWidth * _stretchFactor);
                _zoomRectHeight = (resultHeight * _stretchFactor);

                // The rectangle is rounded the same way as on the first step, and is then applied
                // through the ZoomRect setter.
                if (margins[0].Height == parentControl.ClientSize.Height)
                {
                    ZoomRect = new Rectangle((int)Math.Floor(_zoomRectLeft), (int)Math.Ceiling(_zoomRectTop), (int)Math.Floor(_zoomRectWidth), (int)Math.Ceiling(_zoomRectHeight));
                }
                else
                {
                    ZoomRect = new Rectangle((int)Math.Ceiling(_zoomRectLeft), (int)Math.Floor(_zoomRectTop), (int)Math.Ceiling(_zoomRectWidth), (int)Math.Floor(_zoomRectHeight));

                }
            }
		    catch(Exception exc)
		    {
			    // Wheel errors are published and not rethrown, so a failed zoom step does not
			    // break the control's event handling.
			    ExceptionManager.Publish(exc);
		    }
		}

	    protected override void parentControl_Resize(object sender, System.EventArgs e)
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    try
		    {
			    Control clientControl = (Control)sender;
                // Sizes of one pixel or less are ignored, so scalers and display rectangles are
                // never set to a degenerate size.
                if (clientControl != null && clientControl.Width > 1 && clientControl.Height > 1)
                {
                    base.parentControl_Resize(sender, e);
				    SetPictureSize(clientControl.ClientSize.Width, clientControl.ClientSize.Height);
				    if(videoRenderer != null)
					    videoRenderer.videoControl_Resize();
			    }
		    }
		    catch(ThreadAbortException exc1) { throw exc1; }
		    catch(Exception exc2)
		    {
			    ExceptionManager.Publish(new VideoPlayerParamsSettingException("Parent control size", exc2));
		    }
	    }

	    private void SetPictureSize(int width, int height)
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    // Each decoder's scaler output size follows its overlay resolution when known,
		    // otherwise its source resolution, fitted into the control.
		    lock(videoDecoders)
		    {
                foreach(VideoDecoderDescriptor videoDecoderDescriptor in videoDecoders.Keys)
			    {
				    Size newVideoPictureSize = BaseDisplay.CalculateBasePictureSize(videoDecoderDescriptor.OverlayResolution ?? videoDecoderDescriptor.Resolution, width, height, IsImageCropEnabled);
				    videoDecoders[videoDecoderDescriptor].InitSwsScale(newVideoPictureSize.Width, newVideoPictureSize.Height);
			    }
            }

		    lock(videoConverters)
		    {
                // Converters keep their source size and pixel formats; only their output size
                // changes.
                foreach(VideoConverterDescriptor videoConverterDescriptor in videoConverters.Keys)
			    {
				    Size newVideoPictureSize = BaseDisplay.CalculateBasePictureSize(videoConverterDescriptor.Resolution, width, height, IsImageCropEnabled);
				    IntelIPPImageResizerAndConverter converter = videoConverters[videoConverterDescriptor];
				    converter.Init(converter.SrcSize, newVideoPictureSize, converter.SrcPixelFormat, converter.DstPixelFormat, IntelIPPImageResizerInterpolation.Linear, 0.33333334f, 0.33333334f);
			    }
            }
	    }

	    #region Методы PlayFrame

	    /// <summary>
	    /// Добавляет кадр на воспроизведение. Для видеокадров - в очередь на декодирование; 
	    /// аудиокадры после декодирования добавляются в очередь на воспроизведение
	    /// </summary>
	    public override void PlayFrame(object frame)
	    {
		    // The current time is used as the arrival time.
		    PlayFrame(frame, DateTime.Now);
	    }

	    /// <summary>
	    /// Добавляет кадр на воспроизведение. Для видеокадров - в очередь на декодирование; 
	    /// аудиокадры после декодирования добавляются в очередь на воспроизведение
	    /// </summary>
	    public void PlayFrame(object frame, DateTime arrivalTime)
	    {
            // The unlocked read returns quickly once disposal has begun; the read under the lock
            // repeats it.
            if ((bool)isDisposed)
                return;

            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

            // Only a RawFrame is accepted; any other object throws InvalidCastException here.
            RawFrame encodedFrame = (RawFrame)frame;

		    if(encodedFrame.IsVideo)
		    {
                // An extraordinary frame empties both queues first, so no older frame is painted
                // after it.
                if (encodedFrame.isExtraordinary)
                {
                    ClearQueues();
                }

                // Arrival bookkeeping for every video frame, read by the LastVideoFrameIncomeTime,
                // LastIncomingVideoFrameTime and IncomingVideoFrameTotal properties.
                lock (presentationControl)
                {
                    presentationControl.lastVideoFrameIncomeTime = arrivalTime;
                    presentationControl.lastIncomingVideoFrameTime = encodedFrame.FrameTime;
                    presentationControl.incomingVideoFrameTotal++;
                }

                if (!encodedFrame.isExtraordinary)
                {
			        //кладем кадр в очередь на декодирование
				        try
				        {
                            int droppedFrameCount = 0;
                            lock (incomingVideoQueue)
					        {
						        // CheckGopSize must see every normal video frame, key or not, to
						        // count GOP lengths. It returns true when this key frame ends a
						        // GOP shorter than the running average.
						        bool keyIncremented = CheckGopSize(encodedFrame.Type == FrameType.VideoI);
					
						        if(encodedFrame.Type == FrameType.VideoI)
						        {
							        // Frames still queued ahead of a key frame are returned to the
							        // pool, with their semaphore counts taken back, so decoding
							        // restarts at this I-frame. Draining stops early when the head
							        // frame is of Unknown type and more than three frames remain.
							        while(incomingVideoQueue.Count > 0)
							        {
								        if(incomingVideoQueue.Peek().Type == FrameType.Unknown && 3 < incomingVideoQueue.Count)
								        {
									        break;
								        }

                                        incomingVideoSemaphore.WaitOne(0, false);
                                        SetVacantIncomingVideoFrame(incomingVideoQueue.Dequeue());
                                        droppedFrameCount++;
							        }

                                    // Any drop forces a decoder reset and restarts stage timing
                                    // from this frame. ResetPresentationTime locks
                                    // presentationControl while framePipelineControl is held here.
                                    if (droppedFrameCount > 0)
                                    {
                                        keyIncremented = true;

                                        lock (presentationControl)
                                        {
                                            presentationControl.incomingVideoFrameRemoveTotal += droppedFrameCount;
                                        }

                                        if (log.IsDebugEnabled)
                                        {
                                            log.DebugFormat(Messages.Log_DropInputVideoFrames, this.GetHashCode(), Name, droppedFrameCount);
                                        }

                                        lock (framePipelineControl)
                                        {
                                            framePipelineControl.incoming = encodedFrame.FrameTime;
                                            framePipelineControl.decoding = DateTime.MinValue;
                                            framePipelineControl.painting = DateTime.MinValue;
                                            ResetPresentationTime();
                                        }
                                    }
						        }
						
						        // A Reset marker queued ahead of the real frame makes the decode
						        // thread reset every decoder before decoding it, for example after
						        // dropped frames or a short GOP.
						        if(keyIncremented)
						        {
							        RawFrame vacantFrame = GetVacantIncomingVideoFrame();
							        vacantFrame.Type = FrameType.Reset;
							        incomingVideoQueue.Enqueue(vacantFrame);
							        incomingVideoSemaphore.Release();
						        }
						        
						        // The content is copied into a pooled frame because encodedFrame
						        // stays with the caller. The decode thread returns the copy to the
						        // pool when done.
						        RawFrame frameCopy = GetVacantIncomingVideoFrame();
						        encodedFrame.CopyTo(frameCopy);
						        incomingVideoQueue.Enqueue(frameCopy);
						        incomingVideoSemaphore.Release();
					        }
				        }
				        catch(ThreadAbortException exc) { throw exc; }
				        catch(Exception exc)
				        {
					        // Failures are wrapped with the frame's address and channel so the
					        // publisher can tell which source failed.
					        throw new VideoFrameIncomingException(new ConString(){ip = encodedFrame.IP, channel=(uint)encodedFrame.Channel}, exc); 
				        }
                }
                else
                {
                //декодируем слабокомпрессированный кадр
                    try
                    {
                        // Extraordinary frames are decoded and painted at once on the caller's
                        // thread, bypassing both queues. CheckGopSize(true) treats the frame as
                        // the start of a new GOP.
                        DecodedFrame decodedFrame = null;

                        CheckGopSize(true);

                        lock (encodedFrame)
                        {
                            // An empty frame produces nothing to paint.
                            if (encodedFrame.Frame_Length > 0)
                            {
                                decodedFrame = DecodeVideoFrame(encodedFrame);
                            }
                        }

				        if(decodedFrame != null)
                        {
                            // The flag travels with the decoded frame; the render thread, for its
                            // part, skips waiting for extraordinary frames.
                            decodedFrame.isExtraordinary = encodedFrame.isExtraordinary;
                            PaintFrame(decodedFrame);
                        }
				    }
				    catch(ThreadAbortException exc) { throw exc; }
				    catch(Exception exc)
				    {
					    throw new VideoFramePlayException(new ConString(){ip = encodedFrame.IP, channel=(uint)encodedFrame.Channel}, exc); 
				    }
                }
            }
            else if (encodedFrame.Type == FrameType.Audio && IsAudioOn)
            {
                //декодируем аудиокадр
                try
                {
                    // Audio is decoded on the caller's thread. A null result means the decode
                    // failed and the pooled buffer has already gone back.
                    DecodedFrame audioDecodedFrame = DecodeAudioFrame(encodedFrame);
                    if (audioDecodedFrame != null)
                    {
                        lock (audioDecodedFrameQueue) //кладем декодированный аудиокадр в очередь на воспроизведение
                        {
                            // The semaphore is released under the queue lock, so the count never
                            // exceeds the number of queued frames.
                            audioDecodedFrameQueue.Enqueue(audioDecodedFrame);
                            decodedAudioSemaphore.Release();
                        }
                    }
                }
                catch (ThreadAbortException exc) { throw exc; }
                catch (Exception exc)
                {
                    throw new AudioFrameIncomingException(new ConString() { ip = encodedFrame.IP, channel = (uint)encodedFrame.Channel }, exc);
                }
            }
	    }

        /// <summary>
        /// Queues an already decoded frame directly for the render thread, without copying it;
        /// after painting it joins the decoded-frame pool. The decoding mark is taken from the
        /// first frame after a reset.
        /// </summary>
        public void PlayFrame(DecodedFrame decodedFrame)
        {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
            }

            lock (framePipelineControl)
            {
                if (framePipelineControl.decoding == DateTime.MinValue || framePipelineControl.decoding == DateTime.MaxValue)
                    framePipelineControl.decoding = decodedFrame.frameTime;
            }

            lock (decodedVideoQueue)
            {
                decodedVideoQueue.Enqueue(decodedFrame);
                decodedVideoSemaphore.Release();
            }
        }

        public void PlayFrame(List<RawFrame> gopGroup)
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
            }

            if (gopGroup.Count > 0)
            {
                try
                {
                    // RGB frames do not depend on earlier frames, so only the newest frame of the
                    // group is converted and painted.
                    if (gopGroup[gopGroup.Count - 1].VideoFormat == StreamFormat.RGBI)
                    {
                        DecodedFrame decodedFrame = DecodeVideoFrame(gopGroup[gopGroup.Count - 1]);

                        if (decodedFrame != null)
                        {
                            lock (framePipelineControl)
                            {
                                framePipelineControl.decoding = decodedFrame.frameTime;
                            }

                            PaintFrame(decodedFrame);
                        }

                        return;
                    }

                    VideoDecoderDescriptor videoDecoderDescriptor = null;
                    IVideoDecoder videoDecoder;
                    lock (videoDecoders)
                    {
                        // The decoder is picked by the first frame's resolution, format and encode
                        // type, without codec extradata.
                        videoDecoder = GetVideoDecoder(gopGroup[0].Resolution, gopGroup[0].VideoFormat, gopGroup[0].VideoEncodeType, null, out videoDecoderDescriptor);
                    }
                    if (videoDecoder != null)
                    {
                        // The pooled frame is taken before the decoder lock, because taking it can
                        // lock the decoded queue.
                        DecodedFrame decodedFrame = GetVacantVideoDecodedFrame();
                        bool isDecoded = false;
                        lock (videoDecoder)
                        {
                        // The whole group is passed to the decoder in one call as pointer/length
                        // pairs.
                        List<FrameData> frameData = new List<FrameData>(gopGroup.Count);
                        foreach (var v in gopGroup)
                        {
                            frameData.Add(new FrameData(v.Frame_Ptr, v.Frame_Length));
                        }

                        int decodedFrameSize;
                        IntPtr decodedFramePtr = videoDecoder.DecodeFrameToPtr(frameData, out decodedFrameSize);
                        // If the whole group fails, trailing frames are removed one at a time and
                        // the rest decoded again. For example, a failing group of five leads to
                        // attempts with 4, 3, 2 and 1 frames, stopping at the first success.
                        while ((decodedFramePtr == IntPtr.Zero || decodedFrameSize == 0) && frameData.Count > 1)
                        {
                            frameData.RemoveAt(frameData.Count - 1);
                            decodedFramePtr = videoDecoder.DecodeFrameToPtr(frameData, out decodedFrameSize);
                        }

                        if (decodedFramePtr != IntPtr.Zero && decodedFrameSize > 0)
                        {
                            videoDecodingControl.lastDecodedVideoFrame.decodeSuccess = true;
                            videoDecodingControl.lastDecodedVideoFrame.dstResolution.Width = videoDecoder.DstWidth;
                            videoDecodingControl.lastDecodedVideoFrame.dstResolution.Height = videoDecoder.DstHeight;
                            videoDecodingControl.lastDecodedVideoFrame.OverlayResolution = videoDecoder.OverlayResolution;

                            // A pending capture request is served from the decoder's capture
                            // buffer at the source size, and then cleared.
                            if (isVideoFrameCaptureNeed)
                            {
                                if (capturedVideoFrame == null)
                                    capturedVideoFrame = new DecodedFrame();

                                lock (capturedVideoFrame)
                                {
                                    capturedVideoFrame.srcResolution.Width = videoDecoder.SrcWidth;
                                    capturedVideoFrame.srcResolution.Height = videoDecoder.SrcHeight;
                                    capturedVideoFrame.dstResolution.Width = videoDecoder.DstWidth;
                                    capturedVideoFrame.dstResolution.Height = videoDecoder.DstHeight;
                                    capturedVideoFrame.frameTime = gopGroup[gopGroup.Count - 1].FrameTime;
                                    capturedVideoFrame.ip = gopGroup[gopGroup.Count - 1].IP;
                                    capturedVideoFrame.deviceName = gopGroup[gopGroup.Count - 1].DeviceName;
                                    capturedVideoFrame.frameTime = gopGroup[gopGroup.Count - 1].FrameTime;
									capturedVideoFrame.pixelFormat = videoDecoder.CapturedPixelFormat;
									capturedVideoFrame.channel = gopGroup[gopGroup.Count - 1].Channel;
                    
									capturedVideoFrame.Fill(videoDecoder.CapturedFrame, videoDecoder.Captured_Stride, videoDecoder.SrcHeight);

                                    capturedVideoFrame.OverlayResolution = videoDecoder.OverlayResolution;
                                }

                                isVideoFrameCaptureNeed = false;
                            }

                            // The source size and identity come from the first frame of the group,
                            // and the timestamp from the last.
                            decodedFrame.srcResolution.Width = gopGroup[0].Resolution.Width;
                            decodedFrame.srcResolution.Height = gopGroup[0].Resolution.Height;
                            decodedFrame.frameTime = gopGroup[gopGroup.Count - 1].FrameTime;
                            decodedFrame.ip = gopGroup[0].IP;
                            decodedFrame.deviceName = gopGroup[0].DeviceName;
							decodedFrame.pixelFormat = videoDecoder.DstPixelFormat;

                            decodedFrame.dstResolution.Width = videoDecoder.DstWidth;
                            decodedFrame.dstResolution.Height = videoDecoder.DstHeight;
							decodedFrame.channel = gopGroup[0].Channel;
                    
							decodedFrame.Fill(decodedFramePtr, videoDecoder.Dst_Stride, decodedFrameSize);
				    
                            decodedFrame.OverlayResolution = videoDecodingControl.lastDecodedVideoFrame.OverlayResolution;

                            isDecoded = true;
                        }
                        else
                        {
                            // On failure the position still moves to the group's last frame, so
                            // CurrentTimeMilliseconds advances even without a picture.
                            lock (presentationControl)
                            {
                                presentationControl.lastVideoFramePresentationTime = DateTime.Now;
                                presentationControl.presentationCurTime = gopGroup[gopGroup.Count - 1].FrameTime;
                            }
                        }
                        }

                        // Painting happens after the decoder lock is released. A pooled frame left
                        // unused goes back to the pool.
                        if (isDecoded)
                        {
                            lock (framePipelineControl)
                            {
                                framePipelineControl.decoding = decodedFrame.frameTime;
                            }

                            PaintFrame(decodedFrame);
                        }
                        else
                        {
                            SetVacantVideoDecodedFrame(decodedFrame);
                        }
                    }
                }
                catch (ThreadAbortException exc) { throw exc; }
                catch (Exception exc)
                {
                    // The last frame of the group identifies the source in the wrapped exception.
                    throw new VideoFramePlayException(new ConString() { ip = gopGroup[gopGroup.Count - 1].IP, channel=(uint)gopGroup[gopGroup.Count-1].Channel}, exc);
                }
            }
        }

	    /// <summary>
	    /// Counts frames per GOP and keeps a running average of GOP length. Returns true when a key
	    /// frame closes a GOP shorter than that average, which PlayFrame answers by resetting
	    /// decoders.
	    /// </summary>
	    private bool CheckGopSize(bool isKey)
	    {
            bool keyIncremented;
            // The first key frame (curGopSize still 0) only starts counting, through the else
            // branch. After that, curGopSize at a key frame is the length of the GOP just ended: a
            // key frame followed by 24 others gives 25.
            if (curGopSize != 0 & isKey)
            {
                try
                {
                    // A short GOP returns true without entering the history, so it does not pull
                    // the average down. The finally block still restarts the count at 1.
                    if (avgGopSize != 0 && curGopSize < avgGopSize)
                    {
                        keyIncremented = true;
                        return keyIncremented;
                    }

                    // Only the last ten GOP lengths are kept; the oldest is removed first.
                    if (gopSizeList.Count == 10)
                    {
                        gopSizeList.RemoveAt(0);
                    }

                    gopSizeList.Add(curGopSize);

                    int currentMin = gopSizeList[0];
                    int currentMax = gopSizeList[0];
                    int currentTotal = 0;

                    foreach (int gopSize in gopSizeList)
                    {
                        currentTotal += gopSize;
                        if (currentMin > gopSize)
                        {
                            currentMin = gopSize;
                        }
                        if (currentMax < gopSize)
                        {
                            currentMax = gopSize;
                        }
                    }

                    // With ten entries, the smallest and largest are dropped and the rest averaged
                    // over 8. For example, nine GOPs of 25 and one of 50 give (275-25-50)/8 = 25.
                    // With fewer entries it is a plain integer mean.
                    if (gopSizeList.Count == 10)
                    {
                        avgGopSize = (currentTotal - currentMin - currentMax) / 8;
                    }
                    else
                    {
                        avgGopSize = currentTotal / gopSizeList.Count;
                    }
                }
                finally
                {
                    // The key frame that ended the GOP is the first frame of the next one.
                    curGopSize = 1;
                }
            }
            else
            {
                curGopSize++;
            }

            return false;
        }

	    #endregion
	    #region Методы отображения изображения и таймстемпов

        public void DrawText(string text = "")
        {
            if ((bool)isDisposed)
                return;

            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

            if (parentControl != null && parentControl is VisualComponents.VideoPanel)
            {
                VisualComponents.VideoPanel vp = (VisualComponents.VideoPanel)parentControl;
                // Changes apply only on a VideoPanel parent. When the old text is null or empty,
                // the picture is cleared before the new text is shown. Calling with no argument
                // removes any text.
                if (vp.statusText != text)
                {
                    if (string.IsNullOrEmpty(vp.statusText))
                        ClearDisplay();
                    vp.statusText = text;
                }
            }
        }

	    public void ClearDisplay()
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    if(videoRenderer != null)
			    videoRenderer.Clear();
	    }

	    #endregion
	    #region Методы декодирования

	    /// <summary>
	    /// Decodes into a pooled DecodedFrame, which may be taken back from a full decoded queue.
	    /// Returns null on failure or after disposal. The output size and pixel format are read
	    /// from lastDecodedVideoFrame, which the private overload has just updated.
	    /// </summary>
	    public DecodedFrame DecodeVideoFrame(RawFrame frame)
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return null;
            }

		    IntPtr decodedFramePtr;
		    int decodedFrameSize;
		    int stride;
		    if(DecodeVideoFrame(frame, out decodedFramePtr, out decodedFrameSize, out stride))
		    {
			    DecodedFrame decodedFrame = GetVacantVideoDecodedFrame();
		        decodedFrame.srcResolution.Width = frame.Resolution.Width;
                decodedFrame.srcResolution.Height = frame.Resolution.Height;
			    decodedFrame.frameTime = frame.FrameTime;
			    decodedFrame.ip = frame.IP;
			    decodedFrame.deviceName = frame.DeviceName;
				decodedFrame.pixelFormat = videoDecodingControl.lastDecodedVideoFrame.pixelFormat;
                decodedFrame.dstResolution.Width = videoDecodingControl.lastDecodedVideoFrame.dstResolution.Width;
                decodedFrame.dstResolution.Height = videoDecodingControl.lastDecodedVideoFrame.dstResolution.Height;
				decodedFrame.channel = frame.Channel;
        
				decodedFrame.Fill(decodedFramePtr, stride, decodedFrameSize);
                decodedFrame.OverlayResolution = videoDecodingControl.lastDecodedVideoFrame.OverlayResolution;
				return decodedFrame;
		    }

            return null;
	    }

        /// <summary>
        /// Fills a frame supplied by the caller instead of a pooled one. Its source resolution
        /// comes from lastDecodedVideoFrame rather than from the raw frame.
        /// </summary>
        public bool DecodeVideoFrame(RawFrame frame, ref DecodedFrame decodedFrame)
        {
            int decodedFrameSize, stride;
            IntPtr decodedFramePtr;

            if (DecodeVideoFrame(frame, out decodedFramePtr, out decodedFrameSize, out stride))
            {
                decodedFrame.srcResolution.Width = videoDecodingControl.lastDecodedVideoFrame.resolution.Width;
                decodedFrame.srcResolution.Height = videoDecodingControl.lastDecodedVideoFrame.resolution.Height;
                decodedFrame.frameTime = frame.FrameTime;
                decodedFrame.ip = frame.IP;
                decodedFrame.deviceName = frame.DeviceName;
                decodedFrame.pixelFormat = videoDecodingControl.lastDecodedVideoFrame.pixelFormat;
                decodedFrame.dstResolution.Width = videoDecodingControl.lastDecodedVideoFrame.dstResolution.Width;
                decodedFrame.dstResolution.Height = videoDecodingControl.lastDecodedVideoFrame.dstResolution.Height;
                decodedFrame.channel = frame.Channel;
                decodedFrame.OverlayResolution = videoDecodingControl.lastDecodedVideoFrame.OverlayResolution;

                decodedFrame.Fill(decodedFramePtr, stride, decodedFrameSize);
                return true;
            }

            return false;
        }

	    private bool DecodeVideoFrame(RawFrame frame, out IntPtr decodedFramePtr, out int decodedFrameSize, out int stride)
	    {
		    // The outputs start empty, so every early exit reports failure.
		    decodedFrameSize = 0;
		    decodedFramePtr = IntPtr.Zero;
		    stride = 0;

		    // RGB frames need no codec: they go through a cached resizer/converter and return from
		    // inside this block.
		    if (frame.VideoFormat == StreamFormat.RGBI)
		    {
				lock (videoConverters)
				{
					IntelIPPImageResizerAndConverter converter = GetVideoConverter(frame.Resolution, frame.PixelFormat);
					if (converter != null)
					{
						lock (converter)
						{
							IntPtr[] rgbImagePtr = null;
							int[] rgbImageStride = null;

							lock (frame)
							{
								// The packed RGB buffer is wrapped as plane 0 of a planar image;
								// the other planes stay empty.
								if (frame.Frame_Ptr != IntPtr.Zero && frame.Stride > 0)
								{
									rgbImagePtr = new IntPtr[] { frame.Frame_Ptr, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero };
									rgbImageStride = new int[] { frame.Stride, 0, 0, 0 };

									PlanarImage rgbImage = converter.ResizeAndConvert(new PlanarImage(rgbImagePtr, rgbImageStride));
									PackedImage outputImage = rgbImage.ToPacked();

									decodedFramePtr = outputImage.Ptr;
									stride = outputImage.Stride;
								}
							}

							lock (videoDecodingControl)
							{
								videoDecodingControl.lastDecodedVideoFrame.decodeSuccess = decodedFramePtr != IntPtr.Zero;
								if (videoDecodingControl.lastDecodedVideoFrame.decodeSuccess)
								{
                                    // The output size is stride times output height. For example,
                                    // a stride of 2560 with 360 rows gives 921600 bytes.
                                    decodedFrameSize = stride * converter.DstSize.Height;
									videoDecodingControl.lastDecodedVideoFrame.fileName = frame.FileFullName;
									videoDecodingControl.lastDecodedVideoFrame.frameTime = frame.FrameTime;
									videoDecodingControl.lastDecodedVideoFrame.type = frame.Type;

									if (videoDecodingControl.lastDecodedVideoFrame.resolution != frame.Resolution)
									{
										videoDecodingControl.lastDecodedVideoFrame.resolution = (VideoResolution)frame.Resolution.Clone();
									}

									videoDecodingControl.lastDecodedVideoFrame.pixelFormat = converter.DstPixelFormat;
                                    videoDecodingControl.lastDecodedVideoFrame.dstResolution.Width = converter.DstSize.Width;
                                    videoDecodingControl.lastDecodedVideoFrame.dstResolution.Height = converter.DstSize.Height;

									// For RGB input no overlay size is reported, so the overlay
									// resolution equals the source resolution.
									videoDecodingControl.lastDecodedVideoFrame.OverlayResolution = videoDecodingControl.lastDecodedVideoFrame.resolution;
								}
							}

							// A capture is taken for every successful frame while rate is below 2,
							// and otherwise only on request. It stores the unscaled source image,
							// not the converter output.
							if ((videoDecodingControl.lastDecodedVideoFrame.decodeSuccess && rate < 2.0) || isVideoFrameCaptureNeed)
							{
								if (capturedVideoFrame == null)
									capturedVideoFrame = new DecodedFrame();

								lock (capturedVideoFrame)
								{
									capturedVideoFrame.srcResolution.Width = frame.Resolution.Width;
									capturedVideoFrame.srcResolution.Height = frame.Resolution.Height;
									capturedVideoFrame.deviceName = frame.DeviceName;
									capturedVideoFrame.ip = frame.IP;
									capturedVideoFrame.pixelFormat = frame.PixelFormat;
                                    capturedVideoFrame.dstResolution.Width= converter.DstSize.Width;
                                    capturedVideoFrame.dstResolution.Height= converter.DstSize.Height;
									capturedVideoFrame.frameTime = frame.FrameTime;
									capturedVideoFrame.channel = frame.Channel;
									capturedVideoFrame.Fill(rgbImagePtr, rgbImageStride, frame.Resolution.Height);

									capturedVideoFrame.OverlayResolution = capturedVideoFrame.srcResolution;
								}

								isVideoFrameCaptureNeed = false;
							}

						    // Returns from inside the converter block, so the codec path below is
						    // not tried for RGB frames.
						    return videoDecodingControl.lastDecodedVideoFrame.decodeSuccess;
						}
					}
				}
			}

            if(frame.VideoFormat != StreamFormat.NONE)
            {
				lock (videoDecoders)
				{
					VideoDecoderDescriptor videoDecoderDescriptor = null;
					// Decoders are keyed by resolution, format and encode type. Codec extradata is
					// used only when the decoder is first created.
					IVideoDecoder videoDecoder = GetVideoDecoder(frame.Resolution, frame.VideoFormat, frame.VideoEncodeType, frame.VideoCodecExtraData, out videoDecoderDescriptor);

					lock (videoDecodingControl)
					{
						videoDecodingControl.lastDecodedVideoFrame.fileName = frame.FileFullName;
						videoDecodingControl.lastDecodedVideoFrame.frameTime = frame.FrameTime;
						videoDecodingControl.lastDecodedVideoFrame.type = frame.Type;
					}

					DateTime startTime;
					double durationMs;
					lock (videoDecoder)
					{
						startTime = DateTime.Now;

						// At most two attempts: the second one runs only after an overlay change
						// rebuilt the scaler, or for a failed extraordinary I-frame.
						for (int i = 0; i < 2; i++)
						{
							lock (frame)
							{
								// An empty frame ends the loop with the failure results set at the
								// start.
								if(frame.Frame_Length == 0)
								{
									break;
								}

								if (frame.Frame_Ptr != IntPtr.Zero)
									decodedFramePtr = videoDecoder.DecodeFrameToPtr(frame.ContentPtr, frame.Frame_Length, frame.Type == FrameType.VideoI, out decodedFrameSize);
								else
									decodedFramePtr = videoDecoder.DecodeFrameToPtr(frame.Content, frame.Frame_Length, frame.Type == FrameType.VideoI, out decodedFrameSize);
							}

							// Unknown frames are still fed to the decoder, which may need their
							// data, but are never reported as decoded.
							if (frame.Type == FrameType.Unknown)
							{
								return false;
							}

							stride = videoDecoder.Dst_Stride;
							lock (videoDecodingControl)
							{
								videoDecodingControl.lastDecodedVideoFrame.decodeSuccess = decodedFramePtr != IntPtr.Zero && decodedFrameSize > 0;
								if (videoDecodingControl.lastDecodedVideoFrame.decodeSuccess)
								{
									// Source size or overlay size changed since the last frame;
									// the new values are recorded for the frame description.
									if (
												videoDecodingControl.lastDecodedVideoFrame.resolution == null
												|| videoDecodingControl.lastDecodedVideoFrame.resolution.Width != videoDecoder.SrcWidth
												|| videoDecodingControl.lastDecodedVideoFrame.resolution.Height != videoDecoder.SrcHeight
												|| videoDecoderDescriptor.OverlayResolution != videoDecoder.OverlayResolution
												)
									{
										if (videoDecodingControl.lastDecodedVideoFrame.resolution == null)
										{
											videoDecodingControl.lastDecodedVideoFrame.resolution = new VideoResolution(videoDecoder.SrcWidth, videoDecoder.SrcHeight);
										}
										else
										{
											videoDecodingControl.lastDecodedVideoFrame.resolution.Width = videoDecoder.SrcWidth;
											videoDecodingControl.lastDecodedVideoFrame.resolution.Height = videoDecoder.SrcHeight;
										}
										videoDecodingControl.lastDecodedVideoFrame.OverlayResolution = videoDecoder.OverlayResolution;
										// An overlay change is written to the stored descriptor,
										// the scaler is rebuilt for the new overlay size and the
										// decoder reset, and the same frame is decoded again.
										// Without a parent control, the frame is accepted at the
										// old scaling.
										if (videoDecoderDescriptor.OverlayResolution != videoDecoder.OverlayResolution)
										{
											videoDecoderDescriptor.OverlayResolution = videoDecoder.OverlayResolution;
											if (parentControl != null)
											{
												Size pictureSize = BaseDisplay.CalculateBasePictureSize(videoDecoderDescriptor.OverlayResolution, parentControl.ClientSize.Width, parentControl.ClientSize.Height, IsImageCropEnabled);
												videoDecoder.InitSwsScale(pictureSize.Width, pictureSize.Height);
												videoDecoder.Reset();
												continue;
											}
										}
									}

									// The output pixel format and size are recorded for the public
									// overloads that build the DecodedFrame.
									videoDecodingControl.lastDecodedVideoFrame.pixelFormat = videoDecoder.DstPixelFormat;
									videoDecodingControl.lastDecodedVideoFrame.dstResolution.Width = videoDecoder.DstWidth;
									videoDecodingControl.lastDecodedVideoFrame.dstResolution.Height = videoDecoder.DstHeight;
									break;
								}
								else
								{
									// Only an extraordinary I-frame that failed gets the second
									// attempt; any other failure ends the loop at once.
									if (frame.Length > 1 && frame.Type == FrameType.VideoI && frame.isExtraordinary) //1 байт присутствует для слабокомпресированных фреймов
									{
									    continue;
									}

									break;
								}
							}
						}

						// The capture mirrors the RGB path, with the image taken from the
						// decoder's capture buffer at the source size.
						if (videoDecodingControl.lastDecodedVideoFrame.decodeSuccess)
						{
							if (rate < 2.0 || isVideoFrameCaptureNeed)
							{
								if (capturedVideoFrame == null)
									capturedVideoFrame = new DecodedFrame();

								lock (capturedVideoFrame)
								{
									capturedVideoFrame.srcResolution.Width = videoDecoder.SrcWidth;
									capturedVideoFrame.srcResolution.Height = videoDecoder.SrcHeight;
									capturedVideoFrame.deviceName = frame.DeviceName;
									capturedVideoFrame.ip = frame.IP;
									capturedVideoFrame.dstResolution.Width = videoDecoder.DstWidth;
									capturedVideoFrame.dstResolution.Height = videoDecoder.DstHeight;
									capturedVideoFrame.frameTime = frame.FrameTime;
									capturedVideoFrame.pixelFormat = videoDecoder.CapturedPixelFormat;
									capturedVideoFrame.channel = frame.Channel;

									capturedVideoFrame.Fill(videoDecoder.CapturedFrame, videoDecoder.Captured_Stride, videoDecoder.SrcHeight);
                                    capturedVideoFrame.OverlayResolution = videoDecoder.OverlayResolution;
								}

								isVideoFrameCaptureNeed = false;
							}
						}
					}

					durationMs = (DateTime.Now - startTime).TotalSeconds;
					// The timing of every attempt, successful or not, is added to the decode
					// statistics shown by the statistic form.
					lock (videoDecodingControl)
					{
						videoDecodingControl.count++;
						videoDecodingControl.totalDuration += durationMs;
						videoDecodingControl.minDuration = Math.Min(videoDecodingControl.minDuration, durationMs);
						videoDecodingControl.maxDuration = Math.Max(videoDecodingControl.maxDuration, durationMs);
					}
				}
			}

		    // The result is true only when the decoder returned both a buffer and a positive size.
		    return decodedFramePtr != IntPtr.Zero && decodedFrameSize > 0;
	    }

	    public DecodedFrame DecodeAudioFrame(RawFrame frame)
	    {
            if ((bool)isDisposed)
                return null;

            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return null;

                // The pooled audio frame is filled with the source identity and wave format before
                // decoding. If decoding fails it goes straight back to the pool and null is
                // returned, so only successfully decoded frames are queued for playback.
                DecodedFrame decodedFrame = GetVacantAudioDecodedFrame(); //NOTE For decode threat only!
                decodedFrame.frameTime = frame.FrameTime;
                decodedFrame.ip = frame.IP;
				decodedFrame.channel = frame.Channel;
                decodedFrame.deviceName = frame.DeviceName;
                decodedFrame.waveFormatEx = frame.WaveFormat;
                decodedFrame.StreamId = frame.StreamId;

                if (DecodeAudioFrame(frame, decodedFrame))
                {
                    return decodedFrame;
                }
                else
                {
                    SetVacantAudioDecodedFrame(decodedFrame); //NOTE For decode threat only!
                }

                return null;
            }
	    }

	    private bool DecodeAudioFrame(RawFrame encodedFrame, DecodedFrame decodedFrame)
	    {
		    int decodedFrameSize = 0;
		    if(encodedFrame.AudioFormat != StreamFormat.NONE)
		    {
			    // Decoders are cached per wave format, encode type, format and bitrate. For PCM
			    // the cache holds null.
			    IAudioDecoder audioDecoder = GetAudioDecoder(encodedFrame.WaveFormat, encodedFrame.AudioEncodeType, encodedFrame.AudioFormat, encodedFrame.AudioBitrate, encodedFrame.AudioCodecExtraData);
				lastAudioFrame.fileName = encodedFrame.FileFullName;
				lastAudioFrame.frameTime = encodedFrame.FrameTime;
				lastAudioFrame.type = encodedFrame.Type;

                DateTime startTime;
                // A non-null decoder means compressed audio: the decoded bytes are copied into
                // decodedFrame.Content under the decoder's lock, before the next call can reuse
                // the decoder's buffer.
                if (audioDecoder != null)
                {
                    lock (audioDecoder)
                    {
                        startTime = DateTime.Now;
                        IntPtr decodedFramePtr = IntPtr.Zero;
                        if (encodedFrame.IsPtrContent && encodedFrame.Frame_Ptr != IntPtr.Zero)
                        {
                            decodedFramePtr = audioDecoder.DecodeFrame(encodedFrame.ContentPtr, encodedFrame.Frame_Length, out decodedFrameSize);
                        }
                        else
                        {
                            decodedFramePtr = audioDecoder.DecodeFrame(encodedFrame.Content, encodedFrame.Frame_Length, out decodedFrameSize, 0);
                        }

                        if (decodedFramePtr != IntPtr.Zero && decodedFrameSize > 0)
                        {
                            decodedFrame.DataSize = decodedFrameSize;
                            Marshal.Copy(decodedFramePtr, decodedFrame.Content, 0, decodedFrameSize);
                        }
                    }
                }
                else
                {
                    startTime = DateTime.Now;
                    // A null decoder means PCM: the raw bytes are copied unchanged, and the size
                    // equals the input length.
                    decodedFrameSize = decodedFrame.DataSize = encodedFrame.Frame_Length;
                    if (encodedFrame.Frame_Ptr != IntPtr.Zero)
                        Marshal.Copy(encodedFrame.ContentPtr, decodedFrame.Content, 0, decodedFrameSize);
                    else
                        Buffer.BlockCopy(encodedFrame.Content, 0, decodedFrame.Content, 0, decodedFrameSize);
                }

                // Success means a positive size. A zero-length input therefore counts as a failure
                // even on the PCM path.
                lastAudioFrame.decodeSuccess = decodedFrameSize > 0;
                double durationMs = (DateTime.Now - startTime).TotalSeconds;

                audioDecodeStatistic.count++;
                audioDecodeStatistic.totalDuration += durationMs;
                audioDecodeStatistic.minDuration = Math.Min(audioDecodeStatistic.minDuration, durationMs);
                audioDecodeStatistic.maxDuration = Math.Max(audioDecodeStatistic.maxDuration, durationMs);
            }

		    return decodedFrameSize > 0;
	    }

	    #endregion
	    #region Методы сброса

	    /// <summary>
	    /// Full reset: drops queued incoming and decoded frames, resets every decoder, the audio
	    /// renderer, the statistics and the GOP history, so the next frame is handled as the start
	    /// of a new stream.
	    /// </summary>
	    public void Reset()
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    ResetDecoder();
		    ResetRenderer();

		    if(audioRenderer != null)
			    audioRenderer.Reset();

		    ResetStatistic();

            curGopSize = avgGopSize = 0;
            gopSizeList = new List<int>();
	    }

	    /// <summary>
	    /// Lighter than Reset: decoders and the GOP history are kept.
	    /// </summary>
	    private void ClearQueues()
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

		    ClearIncomingQueue();
		    ResetRenderer();
            ResetStatistic();
        }

	    private void ClearIncomingQueue()
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

            lock (incomingVideoQueue)
            {
                // One WaitOne(0) per removed frame keeps the semaphore count equal to the queue
                // length. If the decode thread already took a count but has not dequeued yet, it
                // later finds the queue empty and skips.
                while (incomingVideoQueue.Count > 0)
                {
                    incomingVideoSemaphore.WaitOne(0, false);
                    SetVacantIncomingVideoFrame(incomingVideoQueue.Dequeue());
                }
				
				// Makes the decode thread discard a frame it was still decoding when the queue was
				// cleared.
				framePipelineControl.isIncomingVideoQueueReset = true;
            }

            lock (framePipelineControl)
            {
                framePipelineControl.decoding = DateTime.MinValue;
            }
	    }

	    public void ResetDecoder()
	    {
		    ClearIncomingQueue();
	    
		    lock(videoDecoders)
		    {
                // Decoders are reset after the incoming queue is cleared, each under its own lock,
                // so a decode in progress finishes first.
                foreach(IVideoDecoder videoDecoder in videoDecoders.Values)
				{
					lock (videoDecoder)
					{
						videoDecoder.Reset();
					}
				}
            }
	    }

	    public void ResetRenderer()
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

            int droppedFrameCount = 0;
            lock (decodedVideoQueue)
            {
                // Decoded frames go back to the pool with their semaphore counts, the same way the
                // incoming queue is drained.
                while (decodedVideoQueue.Count > 0)
                {
                    decodedVideoSemaphore.WaitOne(0, false);
                    SetVacantVideoDecodedFrame(decodedVideoQueue.Dequeue());
                    droppedFrameCount++;
                }

                // Makes the render thread discard a frame it already holds, for example one
                // waiting on the pool clock.
                framePipelineControl.isDecodedVideoQueueReset = true;
                ResetPresentationTime();
            }

            if (droppedFrameCount > 0 && log.IsDebugEnabled)
            {
                log.Debug(string.Format(Messages.Log_DropDecodedVideoFrames, this.GetHashCode(), Name, droppedFrameCount));
            }

            if (isAudioOn)
            {
                lock (audioDecodedFrameQueue)
                {
                    while (audioDecodedFrameQueue.Count > 0)
                    {
                        decodedAudioSemaphore.WaitOne(0, false);
                        SetVacantAudioDecodedFrame(audioDecodedFrameQueue.Dequeue());
                    }

                    // MaxValue marks that no audio has played since the reset.
                    presentationControl.lastAudioFramePresentationTime = DateTime.MaxValue;
                }
            }

            lock (presentationControl)
            {
                // Clears the start times and counters but keeps presentationBegTime and
                // presentationCurTime.
                presentationControl.Reset();
            }

		    if(videoRenderer != null)
			    videoRenderer.ResetStatistic();
	    }

        public void ResetPresentationTime()
        {
            lock (presentationControl)
            {
                // MaxValue means there was no previous paint, so the render thread computes no
                // wait for the next frame.
                presentationControl.lastVideoFramePresentationTime = DateTime.MaxValue;
            }
        }

	    public void ResetStatistic()
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
            }

            lock (videoDecodingControl)
            {
                videoDecodingControl.Reset();
            }

            lock (audioDecodeStatistic)
            {
                audioDecodeStatistic.Reset();
            }

		    if(videoRenderer != null)
			    videoRenderer.ResetStatistic();
	    }

	    #endregion
	    #region Потоковые методы

	    private void DecodeVideoThreadMethod()
	    {
		    ConString exceptionConDescriptor = new ConString();

		    while(true)
		    {
                lock (isDisposed)
                {
                    if ((bool)isDisposed) return;
                }

                // One count per queued frame. Dispose releases one extra count so the thread wakes
                // and reaches the disposed check below.
                incomingVideoSemaphore.WaitOne();
				
                lock (isDisposed)
                {
                    if ((bool)isDisposed) return;
                }					

		        RawFrame frame = null;
                DecodedFrame decodedFrame = null;
		        try
		        {
			        lock (incomingVideoQueue)
			        {
				        // The count may already have been taken back by a drain, so an empty queue
				        // is possible and simply skipped.
				        if (incomingVideoQueue.Count > 0)
				        {
				            frame = incomingVideoQueue.Dequeue();
				            framePipelineControl.isIncomingVideoQueueReset = false;
				        }
			        }

			        if (frame != null)
			        {
                        lock (framePipelineControl)
                        {
                            // The first frame after a reset that set MaxValue records its time as
                            // the decoding mark.
                            if (framePipelineControl.decoding == DateTime.MaxValue)
                                framePipelineControl.decoding = frame.FrameTime;
                        }

                        // Reset markers from PlayFrame clear every decoder's reference state
                        // before the next real frame.
                        if (frame.Type == FrameType.Reset)
                        {
                            lock (videoDecoders)
                            {
                                foreach (IVideoDecoder videoDecoder in videoDecoders.Values)
                                {
                                    lock (videoDecoder)
                                    {
                                        videoDecoder.Reset();
                                    }
                                }
                            }
                        }
                        else
                        {
                            decodedFrame = DecodeVideoFrame(frame);

                            lock (isDisposed)
                            {
                                // Breaking after disposal still runs finally, which returns the
                                // raw frame to the pool.
                                if ((bool)isDisposed) break;
                            }

                            if (decodedFrame != null)
                            {
                                // A frame decoded across an incoming-queue reset is not queued.
                                // Its buffer goes back to the vacant pool.
                                if (framePipelineControl.isIncomingVideoQueueReset == false)
                                {
                                    decodedFrame.isExtraordinary = frame.isExtraordinary;

                                    lock (decodedVideoQueue)
                                    {
                                        decodedVideoQueue.Enqueue(decodedFrame);
                                        decodedVideoSemaphore.Release();
                                    }
                                }
                                else
                                {
                                    SetVacantVideoDecodedFrame(decodedFrame);
                                }
                            }
                        }
                    }
		        }
		        catch(ThreadAbortException) {break;}
		        catch(Exception exc)
		        {
			        // On failure, the decoded frame goes back to the pool and the error is
			        // published with the frame's source, so the thread keeps running.
			        if(decodedFrame != null)
				        SetVacantVideoDecodedFrame(decodedFrame);
			        exceptionConDescriptor.ip = frame != null ? frame.IP : "";
			        exceptionConDescriptor.channel = (uint)(frame != null ? frame.Channel : 0);
			        ExceptionManager.Publish(new DeviceVideoFrameDecodingException(exceptionConDescriptor, exc));
		        }
		        finally
		        {
			        // The raw frame always returns to the pool, including Reset markers and failed
			        // decodes.
			        if(frame != null)
				        SetVacantIncomingVideoFrame(frame);
		        }
	        }
	    }

	    private void RenderVideoThreadMethod()
	    {
		    ConString exceptionConDescriptor = new ConString();

            // Scheduled moment of the last paint (now plus the wait), passed to PaintFrame so the
            // next wait is measured from when that frame was due.
            DateTime lastDecodedFramePresentationMoment = DateTime.MinValue;

            //Объявление локальной функции для отображения фрейма с отладочной информацией
            void LoggingRenderFrame(DecodedFrame rFrame, double waitInterval, double betweenFramesMs, int numberOfFramesTaken, double afterPresentMomentMs)
            {
                if (log.IsDebugEnabled)
                {
                    log.Debug("============================");
                    log.Debug(string.Format("Время ожидания перед воспроизведением очередного фрейма                           - {0}", waitInterval));
                    log.Debug(string.Format("Разница времени (мс) между текущим и предидущим фреймом с учетом изъятых вреймов  - {0}", betweenFramesMs));
                    log.Debug(string.Format("Разница времени (мс) между текущим и предидущим фреймом без учета изъятых вреймов - {0}", (rFrame.frameTime - presentationControl.presentationCurTime).TotalMilliseconds));
                    log.Debug(string.Format("Количество изъятых вреймов после предыдущей итерации                              - {0}", numberOfFramesTaken));
                    log.Debug(string.Format("Разница времени (мс) после воспроизведения предыдущего фрейма                     - {0}", afterPresentMomentMs));
                }
            }

            // Last value of the decoded-frame drop counter seen here, so each iteration counts
            // only new drops.
            int frameDroppedTotal = 0;
            while (true)
		    {
                lock (isDisposed)
                {
                    if ((bool)isDisposed) return;
                }

                // One count per queued decoded frame. Dispose releases one extra count to wake the
                // thread for exit.
                decodedVideoSemaphore.WaitOne();
				
                lock (isDisposed)
                {
                    if ((bool)isDisposed) return;
                }	

		        DecodedFrame decodedFrame = null;
		        try
		        {
			        lock(decodedVideoQueue)
			        {
				        if(decodedVideoQueue.Count > 0)
				        {
					        decodedFrame = decodedVideoQueue.Dequeue();
				            // Clearing the flag when a frame is taken means only a reset that
				            // happens while this frame is held makes it be discarded.
				            framePipelineControl.isDecodedVideoQueueReset = false;
				        }
			        }

			        if (decodedFrame != null)
			        {
                        lock (framePipelineControl)
                        {
                            // The first frame taken after PaintCapturedFrame or a reset that set
                            // MaxValue records the painting mark.
                            if (framePipelineControl.painting == DateTime.MaxValue)
                                framePipelineControl.painting = decodedFrame.frameTime;
                        }

				        // Extraordinary frames skip all pacing and keep a wait of zero, so they
				        // are painted at once.
				        double waitInterval = 0;
				        
				        //Проверка и установка интервала ожидания для синхронного воспроизведения
				        if(!decodedFrame.isExtraordinary)
				        {
					        if (poolContext != null)
					        {
						        if(poolContext.currentTime != DateTime.MinValue && decodedFrame.frameTime > poolContext.currentTime)
						        {
							        // A lone player drives the pool clock itself by moving it up
							        // to each frame's time, so it never waits.
							        if(poolContext.PlayersTotal == 1)
							        {
								        lock(poolContext)
								        {
									        poolContext.currentTime = decodedFrame.frameTime;
											if(log.IsDebugEnabled)
											{
												log.Debug(string.Format(Messages.Log_PoolTime2OnlyPlayerTime, decodedFrame.frameTime.ToString("HH:mm:ss.fff yyyy-MM-dd")));
											}
								        }
							        }
							        else
							        {
								        //Пытаемся определить, что приемник данных перестал доставлять архив
                                        bool switchedToWaiting = false;
                                        // With several players, this frame waits until the shared
                                        // clock reaches its timestamp.
                                        TimeSpan timeDiff = decodedFrame.frameTime - poolContext.currentTime;

                                        // For example, at rate 1 a frame more than 5 seconds ahead
                                        // raises Waiting mode, though only while playing; at rate
                                        // 2 the threshold is 10 seconds.
                                        if (timeDiff.TotalSeconds > MAX_AVALIABLE_DATAMISSING_TIME * rate)
                                        {
                                            SwitchPlayerModeDelegate switchPlayerModeDelegate = OnSwitchPlayerMode;
                                            if (switchPlayerModeDelegate != null)
                                            {
                                                try
                                                {
                                                    switchedToWaiting = true;

                                                    if (Status == PlayerStatus.Play)
                                                        switchPlayerModeDelegate(this, new SwitchPlayerModeEventArgs(PlayerMode.Waiting, timeDiff.Ticks, decodedFrame.frameTime));
                                                }
                                                catch (ThreadAbortException) { break; }
                                                catch (Exception e)
                                                {
                                                    ExceptionManager.Publish(new OnSwitchPlayerModeException(e));
                                                }
                                            }
                                        }
                                        bool dataMissing = true;
                                        // Sleeps in steps of at most 10 ms until the pool clock
                                        // catches up, playback leaves Play, or the decoded queue
                                        // is reset.
                                        while ((decodedFrame.frameTime > poolContext.currentTime) && Status == PlayerStatus.Play && !framePipelineControl.isDecodedVideoQueueReset)
                                        {
                                            // The data-missing text is shown once per frame, when
                                            // the gap still exceeds MAX_AVALIABLE_DATAMISSING_TIME
                                            // seconds.
                                            if ((decodedFrame.frameTime - poolContext.currentTime).TotalSeconds > MAX_AVALIABLE_DATAMISSING_TIME && dataMissing)
                                            {
                                                DrawText(Messages.DataMissing);
                                                dataMissing = false;
                                            }

                                            double delta = (decodedFrame.frameTime - poolContext.currentTime).TotalMilliseconds;
                                            if (delta > 0)
                                            {
                                                Thread.Sleep((int)Math.Min(10, delta));
                                            }
                                        }

                                        // Running is reported only if Waiting was raised for this
                                        // frame.
                                        if (switchedToWaiting && OnSwitchPlayerMode != null)
                                        {
                                            try
                                            {
                                                OnSwitchPlayerMode(this, new SwitchPlayerModeEventArgs(PlayerMode.Running));
                                            }
                                            catch (ThreadAbortException) { break; }
                                            catch (Exception e)
                                            {
                                                ExceptionManager.Publish(new OnSwitchPlayerModeException(e));
                                            }
                                        }
                                    }
						        }
					        }
					        else
					        {
						        lock(presentationControl)
						        {
							        // Own pacing is used only after a previous paint and only for
							        // frames later than the last painted one; otherwise the frame
							        // is painted with no wait.
							        if(presentationControl.lastVideoFramePresentationTime != DateTime.MaxValue && decodedFrame.frameTime > presentationControl.presentationCurTime)
							        {
								        double frameInterval = (decodedFrame.frameTime - presentationControl.presentationCurTime).TotalMilliseconds;
								        int				frameDropped	= videoDecodingControl.decodedVideoFrameRemoveTotal - frameDroppedTotal;
                                        frameDroppedTotal = videoDecodingControl.decodedVideoFrameRemoveTotal;

                                        //вычисляем усредненную разницу в реальном времени между предыдущим и следующим фреймом
                                        //учитывая изъятые вреймы в предыдущей итерации
                                        if (frameDropped > 0)
                                        {
                                            // Decoded frames dropped since the last paint spread
                                            // the gap over the frames actually shown. For example,
                                            // 200 ms with one dropped frame gives 100 ms.
                                            frameInterval = Math.Round(frameInterval / (frameDropped + 1));
                                        }

                                        double afterPresentMoment = (DateTime.Now - presentationControl.lastVideoFramePresentationTime).TotalMilliseconds;

                                        //Рассчитывается время ожидания перед воспроизведением фрейма
                                        double interval = frameInterval - afterPresentMoment;
                                        // The wait is what is left of the interval after the time
                                        // already spent since the last paint, divided by rate. For
                                        // example, 40 ms interval, 15 ms elapsed and rate 2 give
                                        // 12.5 ms.
                                        waitInterval = (interval) / rate;

                                        //Отладочная информация об очередном фрейме
                                        LoggingRenderFrame(
                                            decodedFrame,
                                            waitInterval,
                                            frameInterval,
                                            frameDropped,
                                            afterPresentMoment);
							        }
						        }
					        }
				        }

				        //Отображение фрейма в согласии с интревалом ожидания
				        if(Status != PlayerStatus.Stop && !framePipelineControl.isDecodedVideoQueueReset)
				        {
					        lastDecodedFramePresentationMoment = DateTime.Now;
					        // Only waits above 3 ms and below one second divided by rate are
					        // slept. Shorter ones are not worth sleeping, and longer ones are
					        // treated as a gap and painted at once. At rate 4 the upper limit is
					        // 250 ms.
					        if(waitInterval > 3 && waitInterval < 1000 / rate)
					        {
						        presentationControl.totalWaitTime += waitInterval;
						        lastDecodedFramePresentationMoment = lastDecodedFramePresentationMoment.AddMilliseconds(waitInterval);
						        Thread.Sleep((int)waitInterval);
					        }
					
					        // PaintFrame takes over the frame and returns it to the pool when the
					        // next one replaces it.
					        PaintFrame(decodedFrame, lastDecodedFramePresentationMoment);
				        }
				        else SetVacantVideoDecodedFrame(decodedFrame);
			        }
		        }
		        catch(ThreadAbortException)
		        {
			        // A frame held when the thread is aborted goes back to the pool before the
			        // loop ends.
			        if(decodedFrame != null)
				        SetVacantVideoDecodedFrame(decodedFrame);
			        break;
		        }
		        catch(Exception exc)
		        {
			        if(decodedFrame != null)
			        {
				        exceptionConDescriptor.ip = decodedFrame.ip;
				        SetVacantVideoDecodedFrame(decodedFrame);
			        }
			        ExceptionManager.Publish(new VideoFramePlayException(exceptionConDescriptor, exc));
		        }
	        }
	    }

	    /// <summary>
	    /// Rebuilds a displayable frame from capturedVideoFrame at the current control size,
	    /// converted to BGR24 into a pooled frame, and paints it. Zoom and OSD changes become
	    /// visible through it while no new frames arrive.
	    /// </summary>
	    public void PaintCapturedFrame()
	    {
            DecodedFrame decodedFrame = null;
            lock (isDisposed)
            {
                if ((bool)isDisposed) return;

                if (capturedVideoFrame == null)
                    return;

                lock (capturedVideoFrame)
                {
                    if (parentControl == null)
                        return;

                    // The target size is recomputed from the control each time, so a resize or
                    // zoom change since the capture is taken into account.
                    Size pictureSize = BaseDisplay.CalculateBasePictureSize(capturedVideoFrame.srcResolution, parentControl.ClientSize.Width, parentControl.ClientSize.Height, IsImageCropEnabled);
                    VideoResolution dstResolution = new VideoResolution(pictureSize.Width, pictureSize.Height);
                    if (resizerConverter == null)
                        resizerConverter = new IntelIPPImageResizerAndConverter();
                    resizerConverter.Init((Size)capturedVideoFrame.srcResolution, (Size)dstResolution, capturedVideoFrame.pixelFormat, CommonPixelFormat.BGR24, IntelIPPImageResizerInterpolation.Linear, 0.33333334f, 0.33333334f);
                    PlanarImage capturedPlanarImage = new PlanarImage(capturedVideoFrame.Content_Ptr, capturedVideoFrame.Content_Linesize);
                    IntPtr bgrImage = resizerConverter.ResizeAndConvert(capturedPlanarImage).Ptr[0];

                    if (bgrImage != IntPtr.Zero)
                    {
                        decodedFrame = GetVacantVideoDecodedFrame();
                        decodedFrame.srcResolution = (VideoResolution)capturedVideoFrame.srcResolution.Clone();
                        decodedFrame.frameTime = capturedVideoFrame.frameTime;
                        decodedFrame.ip = capturedVideoFrame.ip;
                        decodedFrame.Fill(bgrImage, resizerConverter.DstStride[0], resizerConverter.DstStride[0] * resizerConverter.DstSize.Height);
                        decodedFrame.dstResolution = new VideoResolution(resizerConverter.DstSize);
                        decodedFrame.deviceName = capturedVideoFrame.deviceName;
                        decodedFrame.pixelFormat = videoDecodingControl.lastDecodedVideoFrame.pixelFormat;
                        decodedFrame.pixelFormat = capturedVideoFrame.pixelFormat;
                        decodedFrame.channel = capturedVideoFrame.channel;
                        decodedFrame.OverlayResolution = capturedVideoFrame.OverlayResolution;
                    }
                }
            }

            if (decodedFrame != null)
            {
                lock (framePipelineControl)
                {
                    // MaxValue lets PaintFrame record this frame's time as the painting mark.
                    framePipelineControl.painting = DateTime.MaxValue;
                }
                PaintFrame(decodedFrame);
            }
        }

        private void PaintFrame(DecodedFrame frame)
        {
            PaintFrame(frame, DateTime.Now);
        }

	    private void PaintFrame(DecodedFrame frame, DateTime presentTime)
	    {
            // The unlocked read skips all work once disposal has begun; the read under the lock
            // repeats it.
            if ((bool)isDisposed)
                return;

            lock (isDisposed)
            {
                if ((bool)isDisposed)
                    return;
            }

            try
		    {
                if(videoRenderer != null)
                {
                    lock (framePipelineControl)
                    {
                        // A pending MaxValue painting mark takes this frame's timestamp.
                        if (framePipelineControl.painting == DateTime.MaxValue)
                            framePipelineControl.painting = frame.frameTime;
                    }

			        lock(presentationControl)
			        {
				        //Устанавливается время начала рендеринга
				        if(presentationControl.presentationBegTime == DateTime.MinValue)
				        {
					        presentationControl.presentationBegTime = frame.frameTime;
				        }

				        // absoluteBegTime is the wall clock at the first paint. If that frame is 0
				        // to 2000 ms later than presentationBegTime (which a caller may have
				        // preset), the clock is moved forward by that gap. For example, a preset
				        // of 10:00:00.000 and a frame at 10:00:00.800 add 800 ms.
				        if(presentationControl.absoluteBegTime == DateTime.MinValue)
				        {
					        presentationControl.absoluteBegTime = DateTime.Now;
					        double mls = (frame.frameTime - presentationControl.presentationBegTime).TotalMilliseconds;

					        if(mls > 0 && mls < 2000)
					        {
						        presentationControl.absoluteBegTime = presentationControl.absoluteBegTime.AddMilliseconds(mls);
					        }
				        }

				        // These two values feed the render thread's next wait and
				        // CurrentTimeMilliseconds.
				        presentationControl.lastVideoFramePresentationTime = presentTime;
				        presentationControl.presentationCurTime = frame.frameTime;
			        }
                
                    // The renderer keeps one display per resolution, and the zoom rectangle is in
                    // source pixels, so a new overlay size clears the old picture and drops any
                    // zoom. lastVideoResolution starts empty, so the first frame always takes this
                    // path.
                    if(frame.OverlayResolution.Width != presentationControl.lastVideoResolution.Width || frame.OverlayResolution.Height != presentationControl.lastVideoResolution.Height)
			        {
                        // Set for the duration of the change, so the wheel handler cannot start a
                        // zoom from stale margins.
                        changesResolution = true;
                        if (presentationControl.lastVideoResolution.Width > 0)
                            videoRenderer.Clear();

                        if (ZoomRect != new Rectangle())
                        {
                            ZoomRect = new Rectangle();
                            _currentPercent = ZOOM_HIGH;

                            _zoomRectTop = 0;
                            _zoomRectLeft = 0;
                            _zoomRectWidth = 0;
                            _zoomRectHeight = 0;
                        }

                        OverlayResolution = presentationControl.lastVideoResolution = (VideoResolution)frame.OverlayResolution.Clone();
                        changesResolution = false;
                    }

                    // The OSD is burned into the frame only while wheel zoom is not accessible.
                    // With a zoom still set, the base-class picture offsets are computed in scaled
                    // pixels.
                    if (!IsZoomAccessible && isOsdOn)
                    {
                        if (IsZoomEnabled && parentControl != null)
                        {
                            Size size = BaseDisplay.CalculateBasePictureSize(frame.OverlayResolution, parentControl.ClientSize.Width, parentControl.ClientSize.Height, true);

                            // For example, overlay width 1920 scaled to 960 gives 0.5, so a zoom
                            // at X=400 with width 800 gives a left offset of 200 and a right
                            // offset of (1120*0.5)-200 = 360.
                            double stretchWidth = (double)size.Width / frame.OverlayResolution.Width;

                            pictureOffsetLeft = (uint)(ZoomRect.Location.X * stretchWidth);
                            pictureOffsetRight = (uint)((frame.OverlayResolution.Width - ZoomRect.Width) * stretchWidth) - pictureOffsetLeft;

                            double stretchHeight = (double)size.Height / frame.OverlayResolution.Height;

                            pictureOffsetTop = (uint)(ZoomRect.Location.Y * stretchHeight);
                            pictureOffsetBottom = (uint)((frame.OverlayResolution.Height - ZoomRect.Height) * stretchHeight) - pictureOffsetTop;
                        }

                        else
                        {
                            pictureOffsetLeft = pictureOffsetRight = pictureOffsetTop = pictureOffsetBottom = default(uint);
                        }

                        ((FramePresenterOsdSettings)osdSettings).deviceTitle = frame.ip + " (" + frame.deviceName + ")";

                        DateTime timeStamp = frame.frameTime;

                        // The timestamp is rounded to the nearest second for display: 12:00:00.499
                        // shows 12:00:00, and 12:00:00.500 shows 12:00:01.
                        if (timeStamp.Millisecond < 500) timeStamp = timeStamp.AddMilliseconds(-timeStamp.Millisecond);
                        else timeStamp = timeStamp.AddMilliseconds(1000 - timeStamp.Millisecond);
                        
                        ((FramePresenterOsdSettings)osdSettings).frameTime = timeStamp;
                        // The title is drawn into the frame buffer itself, at the decoded output
                        // size.
                        SetTitleIntoFrame(frame.dstResolution, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, frame.Content_Ptr[0], frame.Content_Linesize);
                    }

                    // With no argument, any status text is removed now that a picture is shown.
                    DrawText();

                    Rectangle sourceImageRect = new Rectangle(0, 0, frame.srcResolution.Width, frame.srcResolution.Height);
                    // Subscribers of the postprocess event may read or change the packed output
                    // image before it is painted.
                    using (PostprocessImageEventArgs args = new PostprocessImageEventArgs(
                                                            new PackedImage(frame.Content_Ptr[0], frame.Content_Linesize[0]),
                                                            (Size)frame.dstResolution,
                                                            System.Drawing.Imaging.PixelFormat.Format32bppPArgb,
                                                            (Size)frame.srcResolution,
                                                            sourceImageRect))
                    {
                        OnPostprocessImage(args);
                    }


                    // The overlay resolution selects which of the renderer's displays shows the
                    // frame.
                    videoRenderer.Paint(frame.OverlayResolution, frame.Content_Ptr[0], frame.DataSize, frame.Content_Linesize[0]);
                }
            }
		    catch(ThreadAbortException) {return;}
		    catch(Exception exc)
		    {
                // On a paint failure, the no-device text is shown and the error published.
                DrawText(VideoSource.statusText.NoDevice);
                ExceptionManager.Publish(exc);
            }
            finally
            {
                // The frame just painted stays owned as lastPresentVideoFrame. The previous one is
                // returned to the pool unless the same object was painted again, so a buffer on
                // screen is never reused while still shown.
                lock (videoDecodedVacantFrameQueue)
                {
                    if (lastPresentVideoFrame != null && !ReferenceEquals(lastPresentVideoFrame, frame))
                        SetVacantVideoDecodedFrame(lastPresentVideoFrame);

                    lastPresentVideoFrame = frame;
                }
            }
	    }

	    private void RenderAudioThreadMethod()
	    {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            // Repeated exceptions of the same type are passed to this handler instead of being
            // published one by one.
            SameTypeExceptionHandler sameTypeExceptionHandler = new SameTypeExceptionHandler();
		    ConString exceptionConDescriptor = new ConString();

		    DecodedFrame decodedFrame = null;
		    while(true)
		    {
                lock (isDisposed)
                {
                    if ((bool)isDisposed) return;
                }

                // One count per queued audio frame. Dispose releases one extra count to wake the
                // thread for exit.
                decodedAudioSemaphore.WaitOne();
				
                lock (isDisposed)
                {
                    if ((bool)isDisposed) return;
                }				

		        decodedFrame = null;
		        try
		        {
			        lock(audioDecodedFrameQueue)
			        {
				        if(audioDecodedFrameQueue.Count > 0)
				        {
					        decodedFrame = audioDecodedFrameQueue.Dequeue();
				        }
			        }

			        if(decodedFrame != null)
			        {
                        // Sound is sent only when there is data and audio is still on, so frames
                        // queued before audio was turned off are dropped silently.
                        lock (decodedFrame)
                        {
                            //Render audio
                            if (decodedFrame.DataSize > 0 && IsAudioOn)
                            {
                                audioRenderer.Sound(
                                    decodedFrame.waveFormatEx.nSamplesPerSec,
                                    decodedFrame.Content,
                                    decodedFrame.DataSize,
                                    decodedFrame.StreamId,
                                    (int)decodedFrame.waveFormatEx.nChannels,
                                    AudioRenderDevice);
                            }
                        }

                        // The time of each handled frame is recorded, even when it was not
                        // sounded.
                        presentationControl.lastAudioFramePresentationTime = DateTime.Now;
                    }
		        }
		        catch(ThreadAbortException) {break;}
		        catch(Exception exc)
		        {
			        if(decodedFrame != null)
				        exceptionConDescriptor.ip = decodedFrame.ip;
                    sameTypeExceptionHandler.HandleException(new AudioFramePlayException(exceptionConDescriptor, exc));
                }
		        finally
		        {
			        // Every taken frame returns to the audio pool, whether it played, was skipped
			        // or failed.
			        if(decodedFrame != null)
                        SetVacantAudioDecodedFrame(decodedFrame);
		        }
	        }
	    }

	    #endregion
	    #region Семафорные классы

	    /// <summary>
	    /// Получает из очереди неиспользованных кадров экземпляр 
	    /// свободного кадра или создаёт новый при отсутствии таковых
	    /// </summary>
	    /// <returns></returns>
	    protected RawFrame GetVacantIncomingVideoFrame()
	    {
		    lock(incomingVideoVacantFrameQueue)
		    {
			    if(incomingVideoVacantFrameQueue.Count > 0)
			    {
				    return incomingVideoVacantFrameQueue.Dequeue();
			    }
		    }
            return new RawFrame();
	    }

	    /// <summary>
	    /// Возвращает свободный кадр в очередь
	    /// </summary>
	    /// <param name="frame"></param>
	    protected void SetVacantIncomingVideoFrame(RawFrame frame)
	    {
		    lock(incomingVideoVacantFrameQueue)
		    {
			    incomingVideoVacantFrameQueue.Enqueue(frame);
		    }
	    }

	    private DecodedFrame GetVacantVideoDecodedFrame()
	    {
		    lock(videoDecodedVacantFrameQueue)
		    {
			    if(videoDecodedVacantFrameQueue.Count > 0)
			    {
				    return videoDecodedVacantFrameQueue.Dequeue();
			    }
		    }

		    // With the pool empty and the decoded queue full, the oldest queued frame is reused
		    // instead of allocating, and counted as dropped. For example, with capacity 5 it takes
		    // one, leaves 4, and moves the painting mark to the new head's timestamp.
		    lock(decodedVideoQueue)
		    {
			    if(decodedVideoQueue.Count >= decodedQueueCapacity)
			    {
				    DecodedFrame dFrame = decodedVideoQueue.Dequeue();
				    decodedVideoSemaphore.WaitOne(0, false);
                    lock (framePipelineControl)
                    {
                        framePipelineControl.painting = decodedVideoQueue.Peek().frameTime;
                    }

                    lock (videoDecodingControl)
                    {
                        videoDecodingControl.decodedVideoFrameRemoveTotal++;
                    }

                    if (log.IsDebugEnabled)
                    {
                        log.Debug(
                            string.Format(
                                Messages.Log_DropDecodedVideoFrames, this.GetHashCode(), Name, 1));
                    }

                    return dFrame;
			    }
		    }

		    // Below capacity a new frame is allocated; it joins the pool later, after use.
		    return new DecodedFrame();
	    }

	    private void SetVacantVideoDecodedFrame(DecodedFrame frame)
	    {
		    lock(videoDecodedVacantFrameQueue)
		    {
			    videoDecodedVacantFrameQueue.Enqueue(frame);
		    }
	    }

	    private DecodedFrame GetVacantAudioDecodedFrame()
	    {
		    lock(audioDecodedVacantFrameQueue)
		    {
			    if(audioDecodedVacantFrameQueue.Count > 0)
			    {
				    return audioDecodedVacantFrameQueue.Dequeue();
			    }
		    }

		    // Unlike the video pool, no cap applies here: an empty pool always allocates.
		    return new DecodedFrame();
	    }

	    private void SetVacantAudioDecodedFrame(DecodedFrame frame)
	    {
		    lock(audioDecodedVacantFrameQueue)
		    {
			    audioDecodedVacantFrameQueue.Enqueue(frame);
		    }
	    }

	    #endregion
	    #region Методы получения декодеров, конвертроров (resizeAndConverter & audio)

	    /// <summary>
	    /// Gets or creates the decoder for a resolution, format and encode type. Callers lock
	    /// videoDecoders around the lookup. H265Hi
	    /// uses HiVideoDecoder; every other format uses VideoDecoder57 with a variable actual
	    /// resolution. A ThreadAbortException makes the method return null after the catch.
	    /// </summary>
	    private IVideoDecoder GetVideoDecoder(VideoResolution resolution, StreamFormat format, int encodeType, byte[] extradata, out VideoDecoderDescriptor decoderDescriptor)
	    {
		    decoderDescriptor = null;
            IVideoDecoder videoDecoder = null;
		    try
		    {
			    decoderDescriptor = new VideoDecoderDescriptor(resolution, format, encodeType);
			    // Linear search with the descriptor's ==, which ignores OverlayResolution. The
			    // stored key is returned through the out parameter, so overlay updates made by the
			    // caller persist on it.
			    foreach(VideoDecoderDescriptor key in videoDecoders.Keys)
			    {
				    if(key == decoderDescriptor)
				    {
					    decoderDescriptor = key;
					    return videoDecoders[key];
				    }
			    }
			    CommonPixelFormat pixelFormat = RGBDisplay.GetDisplayPixelFormat(videoAdapter);
				if (format == StreamFormat.H265Hi)
				{
					videoDecoder = new HiVideoDecoder(format, resolution.Width, resolution.Height, pixelFormat);
				}
				else
				{
					videoDecoder = new VideoDecoder57(format, resolution.Width, resolution.Height, pixelFormat, extradata) { IsActualResolutionVariable = true };
				}
				// With a control attached, the scaler is set to the picture size fitted into the
				// control. Otherwise it keeps the decoder's default output.
				if (parentControl != null)
			    {
				    Rectangle pictureSizeRect = BaseDisplay.AdjustPictureSize(resolution, parentControl.ClientSize.Width, parentControl.ClientSize.Height, IsImageCropEnabled);
				    videoDecoder.InitSwsScale(pictureSizeRect.Width, pictureSizeRect.Height);
			    }
			    videoDecoders.Add(decoderDescriptor, videoDecoder);
		    }
		    catch(ThreadAbortException){}
		    catch(Exception exc)
		    {
			    throw new GetVideoDecoderException(format, resolution, exc);
		    }

		    return videoDecoder;
	    }

	    /// <summary>
	    /// Returns the cached converter for a source resolution and pixel format, or creates one
	    /// converting to the display pixel format.
	    /// </summary>
	    private IntelIPPImageResizerAndConverter GetVideoConverter(VideoResolution resolution, CommonPixelFormat srcPixelFormat)
	    {
		    foreach(VideoConverterDescriptor key in videoConverters.Keys)
		    {
			    if(key.Resolution == resolution && key.SrcPixelFormat == srcPixelFormat)
			    {
				    return videoConverters[key];
			    }
		    }

		    // The key gets its own copy of the resolution, so later changes to the caller's object
		    // do not alter it.
		    VideoConverterDescriptor descriptor = new VideoConverterDescriptor((VideoResolution)resolution.Clone(), srcPixelFormat);
		    IntelIPPImageResizerAndConverter converter = new IntelIPPImageResizerAndConverter();
            // Initialised first at source size, then re-initialised to the picture size fitted
            // into the control when one is attached.
            converter.Init((Size)descriptor.Resolution, (Size)descriptor.Resolution, srcPixelFormat, RGBDisplay.GetDisplayPixelFormat(videoAdapter), IntelIPPImageResizerInterpolation.Linear, 0.33333334f, 0.33333334f);

            if (parentControl != null)
            {
                Size pictureSize = BaseDisplay.CalculateBasePictureSize(resolution, parentControl.ClientSize.Width, parentControl.ClientSize.Height, IsImageCropEnabled);
                converter.Init(converter.SrcSize, pictureSize, converter.SrcPixelFormat, converter.DstPixelFormat, IntelIPPImageResizerInterpolation.Linear, 0.33333334f, 0.33333334f);
            }

            videoConverters.Add(descriptor, converter);
			return converter;
	    }

	    private IAudioDecoder GetAudioDecoder(WaveFormatEx waveFormat, int encodeType, StreamFormat format, uint bitrate, byte[] extradata)
	    {
		    AudioDecoderDescriptor decoderDescriptor = new AudioDecoderDescriptor(waveFormat, encodeType, format, bitrate);
		    foreach(AudioDecoderDescriptor key in audioDecoders.Keys)
		    {
			    if(decoderDescriptor == key)
			    {
				    return audioDecoders[key];
			    }
		    }

		    IAudioDecoder audioDecoder = null;

		    // PCM needs no decoder, so null is cached for it. DecodeAudioFrame then copies the
		    // bytes unchanged.
		    if(format != StreamFormat.PCM) 
				audioDecoder = AudioDecoderFactory.CreateAudioDecoder(format, waveFormat.nSamplesPerSec, (int)waveFormat.wBitsPerSample, (int)waveFormat.nChannels, (int)bitrate, extradata);
		
		    audioDecoders.Add(decoderDescriptor, audioDecoder);
		    return audioDecoder;
	    }

	    #endregion

	    #region Методы обработки событий

	    private void statisticForm_FormClosed(object sender, FormClosedEventArgs e)
	    {
		    ((Form)sender).FormClosed -= new FormClosedEventHandler(statisticForm_FormClosed);
		    statisticForm	= null;
	    }
	    #endregion
	    #region Методы сохранения изображения

	    /// <summary>
	    /// Готовит декодер к сохранению кадра видеопотока. Следующий декодированный 
	    /// для отображения кадр будет сохранён в соответствующей переменной. 
	    /// </summary>
	    public void PrepareToPictureCapturing()
	    {
		    // The flag is cleared by whichever decode path next stores a captured frame.
		    isVideoFrameCaptureNeed= true;
	    }

        public System.Drawing.Bitmap GetPicture(out string ip, out string deviceName, out DateTime frameTime)
        {
            // Empty strings and MinValue are returned when no picture is available. Otherwise the
            // identity is read from the stored captured frame.
            ip = deviceName = "";
            frameTime = DateTime.MinValue;

            var image = GetPicture();
            if (image != null)
            {
                ip = capturedVideoFrame.ip;
                deviceName = capturedVideoFrame.deviceName;
                frameTime = capturedVideoFrame.frameTime;
            }

            return image;
        }

       
        public override Bitmap GetPicture(bool originalResolutionPreferred = false)
	    {
            lock (isDisposed)
            {
                if ((bool)isDisposed) return null;
            }

            Bitmap returnValue = null;
		    // While playing, a fresh capture is requested and the decode thread is given time to
		    // serve it: messages are pumped once, then the flag is polled every 50 ms.
		    // TimeSpan.Seconds is the seconds component, so the wait ends after about three
		    // seconds at most.
		    if(this.Status == PlayerStatus.Play)
		    {
			    isVideoFrameCaptureNeed = true;
			    DateTime waitingOperationBegTime = DateTime.Now;
                Application.DoEvents();
                while(isVideoFrameCaptureNeed)
			    {
				    if((DateTime.Now - waitingOperationBegTime).Seconds > 2)
					    break;

				    Thread.Sleep(50);
                }
		    }

            lock (isDisposed)
            {
                if ((bool)isDisposed) return null;

                if (capturedVideoFrame != null)
                {
                    lock (capturedVideoFrame)
                    {
                        if (resizerConverter == null)
                            resizerConverter = new IntelIPPImageResizerAndConverter();
                        // The capture is converted from its source size to its overlay size in
                        // BGR24. The returned image therefore has the overlay resolution.
                        resizerConverter.Init((Size)capturedVideoFrame.srcResolution, (Size)capturedVideoFrame.OverlayResolution, capturedVideoFrame.pixelFormat, CommonPixelFormat.BGR24, IntelIPPImageResizerInterpolation.Linear, 0.33333334f, 0.33333334f);
                        var outFrame = resizerConverter.ResizeAndConvert(new PlanarImage(capturedVideoFrame.Content_Ptr, capturedVideoFrame.Content_Linesize));
                        IntPtr bgrImage = outFrame.Ptr[0];
                        if (bgrImage != IntPtr.Zero)
                        {
                            // сначала нарисуем Title в сыром виде от видеокодека. Отдельно для всего фрейма и отдельно для зума
                            if (isOsdOn && !IsZoomEnabled)
                            {
                                try
                                {
                                    SetTitleIntoCapturedFrame(capturedVideoFrame, capturedVideoFrame.OverlayResolution, bgrImage, resizerConverter.DstStride[0]);
                                }
                                catch (ThreadAbortException) { return null; }
                                catch (Exception e)
                                {
                                    ExceptionManager.Publish(new OSDShowException(e));
                                }
                            }

                            // This bitmap wraps the converter's buffer without copying; the clone
                            // below makes the returned picture independent of it.
                            returnValue = new Bitmap(capturedVideoFrame.OverlayResolution.Width, capturedVideoFrame.OverlayResolution.Height, resizerConverter.DstStride[0], System.Drawing.Imaging.PixelFormat.Format32bppRgb, bgrImage);

                            // With zoom, the zoom region is locked out of the full image, titled
                            // separately, and wrapped as its own bitmap, which replaces the full
                            // one.
                            if (IsZoomEnabled)
                            {
                                System.Drawing.Imaging.BitmapData bitmapData = null;
                                Bitmap zoomBitmap = null;

                                try
                                {
                                    bitmapData = returnValue.LockBits(ZoomRect, System.Drawing.Imaging.ImageLockMode.ReadOnly, returnValue.PixelFormat);

                                    if (isOsdOn)
                                    {
                                        try
                                        {
                                            SetTitleIntoCapturedFrame(capturedVideoFrame, new VideoResolution(ZoomRect.Width, ZoomRect.Height), bitmapData.Scan0, resizerConverter.DstStride[0]);
                                        }
                                        catch (ThreadAbortException) { return null; }
                                        catch (Exception e)
                                        {
                                            ExceptionManager.Publish(new OSDShowException(e));
                                        }
                                    }

                                    zoomBitmap = new Bitmap(ZoomRect.Width, ZoomRect.Height, bitmapData.Stride, bitmapData.PixelFormat, bitmapData.Scan0);
                                }
                                finally
                                {
                                    if (bitmapData != null)
                                    {
                                        returnValue.UnlockBits(bitmapData);
                                    }
                                }

                                if (zoomBitmap != null)
                                {
                                    returnValue.Dispose();
                                    returnValue = zoomBitmap;

                                }
                            }

                            // A copy is returned so the picture does not depend on the converter's buffer.
                            Bitmap ownedBitmap = returnValue.Clone(new Rectangle(0, 0, returnValue.Width, returnValue.Height), returnValue.PixelFormat);
                            returnValue.Dispose();
                            returnValue = ownedBitmap;
                        }
                    }
                }
            }
            return returnValue;
	    }

        /// <summary>
        /// Draws up to four OSD lines into the image at frameDate: device title, FPS and bitrate,
        /// time, and date with weekday. Items that are turned off become empty strings. The helper
        /// is created once and locked while drawing.
        /// </summary>
        private void SetTitleIntoCapturedFrame(DecodedFrame capturedFrame, VideoResolution dstResolution, IntPtr frameDate, int stride)
        {
            if ((bool)isDisposed)
                return;

            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }
            
            if (framePresenterRGBTitleDrawHelper == null)
                framePresenterRGBTitleDrawHelper = new RGBTitleDrawHelper();

            lock (framePresenterRGBTitleDrawHelper)
            {
                var drawPrm = new RGBTitleDrawParameters(frameDate, stride,
                    new string[]
                    {
                        osdSettings.IsDeviceTitleShow ? osdSettings.DeviceTitle : "",
                        (osdSettings.IsVideoFramerateShow ? "FPS: " + osdSettings.VideoFramerate.ToString("F1") + " " : "") +
                        (osdSettings.IsVideoBitrateShow ? "Bitrate: " + osdSettings.VideoBitrate.ToString("F2") : ""),
                        osdSettings.IsTimeShow ? capturedFrame.frameTime.ToLongTimeString() : "",
                        (osdSettings.IsDateShow ? capturedFrame.frameTime.ToString("dd MMMM yyyy ", Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat) : "") +
                        (osdSettings.IsWeekDayShow
                            ? "(" +
                              capturedFrame.frameTime.ToString("dddd", Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture.DateTimeFormat) +
                              ")"
                            : "")
                    }, dstResolution);
                try
                {
                    framePresenterRGBTitleDrawHelper.DrawStrings(drawPrm);
                }
                catch (ThreadAbortException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new DrawTitleException(e);
                }
            }
        }

	    #endregion
		
		#region IDisposable

		public override void Dispose()
	    {
            if ((bool)isDisposed)
                return;

            lock (isDisposed)
            {
                if ((bool)isDisposed) return;
            }

            // The base dispose runs first; its effect on isDisposed is what the worker threads
            // check after being woken below.
            base.Dispose();

            // The closing handler is removed so the form no longer refers to this presenter.
            if (audioClosingForm != null)
            {
                audioClosingForm.FormClosing -= audioFormClosingHandler;
                audioClosingForm = null;
            }

            if (statisticForm != null)
            {
                statisticForm.Close();
                statisticForm = null;
            }

            // Each thread is woken by one extra semaphore release so it can reach its disposed
            // check and exit. If it has not ended within one second, it is aborted. Errors here
            // are ignored so the rest of disposal still runs.
            if (renderAudioThread != null)
            {
                try
                {
                    decodedAudioSemaphore?.Release();
                    if (!renderAudioThread.Join(1000))
                        renderAudioThread.Abort();
                }
                catch
                {
                }
                finally
                {
                    renderAudioThread = null;
                }
            }

            if (renderVideoThread != null)
            {
                try
                {
                    decodedVideoSemaphore.Release();
                    if (!renderVideoThread.Join(1000))
                        renderVideoThread.Abort();
                }
                catch
                {
                }
                finally
                {
                    renderVideoThread = null;
                }
            }

            if (decodeVideoThread != null)
            {
                try
                {
                    incomingVideoSemaphore.Release();
                    if (!decodeVideoThread.Join(1000))
                        decodeVideoThread.Abort();
                }
                catch
                {
                }
                finally
                {
                    decodeVideoThread = null;
                }
            }

            // Decoders, converters and frames are freed only after the threads are stopped, so no
            // worker is still using them.
            lock (audioDecoders)
            {
                foreach (IAudioDecoder audioDecoder in audioDecoders.Values)
                {
                    if (audioDecoder != null)
                    {
                        try
                        {
                            audioDecoder.Dispose();
                        }
						catch { }
                    }
                }

                audioDecoders.Clear();
            }

            lock (videoDecoders)
            {
                foreach (IVideoDecoder videoDecoder in videoDecoders.Values)
                {
                    try
                    {
                        videoDecoder.Dispose();
                    }
                    catch
                    {
                    }
                }
                videoDecoders.Clear();
            }

            lock (videoConverters)
            {
                foreach (var converter in videoConverters.Values)
                {
                    try
                    {
                        converter.Dispose();
                    }
                    catch
                    {
                    }
                }

                videoConverters.Clear();
            }

            // Both pools and both queues are emptied, with each frame disposed under its own lock.
            lock (incomingVideoVacantFrameQueue)
            {
                foreach (RawFrame frame in incomingVideoVacantFrameQueue)
                {
                    lock (frame)
                    {
                        frame.Dispose();
                    }
                }
                incomingVideoVacantFrameQueue.Clear();
            }

            lock (incomingVideoQueue)
            {
                foreach (RawFrame frame in incomingVideoQueue)
                {
                    lock (frame)
                    {
                        frame.Dispose();
                    }
                }
                incomingVideoQueue.Clear();
            }

            lock (decodedVideoQueue)
            {
                foreach (DecodedFrame decodedFrame in decodedVideoQueue)
                {
                    lock (decodedFrame)
                    {
                        decodedFrame.Dispose();
                    }
                }
                decodedVideoQueue.Clear();
            }

            lock (videoDecodedVacantFrameQueue)
            {
                foreach (DecodedFrame decodedFrame in videoDecodedVacantFrameQueue)
                {
                    lock (decodedFrame)
                    {
                        decodedFrame.Dispose();
                    }
                }

                videoDecodedVacantFrameQueue.Clear();
            }

            // The frame still on screen is owned by the presenter and not in any pool, so it is
            // disposed separately.
            if (lastPresentVideoFrame != null)
            {
                try
                {
                    lastPresentVideoFrame.Dispose();
                }
                catch { }
                finally
                {
                    lastPresentVideoFrame = null;
                }
            }

            if (audioDecodedFrameQueue != null)
            {
                lock (audioDecodedFrameQueue)
                {
                    foreach (DecodedFrame decodedFrame in audioDecodedFrameQueue)
                    {
                        lock (decodedFrame)
                        {
                            decodedFrame.Dispose();
                        }
                    }
                    audioDecodedFrameQueue.Clear();
                }
            }

            if (audioDecodedVacantFrameQueue != null)
            {
                lock (audioDecodedVacantFrameQueue)
                {
                    foreach (DecodedFrame decodedFrame in audioDecodedVacantFrameQueue)
                    {
                        lock (decodedFrame)
                        {
                            decodedFrame.Dispose();
                        }
                    }

                    audioDecodedVacantFrameQueue.Clear();
                }
            }

            if (videoRenderer != null)
            {
                try
                {
                    videoRenderer.Dispose();
                }
                catch
                { }
                finally
			{
				    videoRenderer = null;
			    }
	        }

            if (resizerConverter != null)
            {
                try
                {
					lock (resizerConverter)
					{
						resizerConverter.Dispose();
					}
				}
                catch
                { }
                finally
                {
                    resizerConverter = null;
                }
            }

            if (capturedVideoFrame != null)
            {
                try
                {
                    lock (capturedVideoFrame)
                    {
                        capturedVideoFrame.Dispose();
                    }
                }
                finally
                {
                    capturedVideoFrame = null;
                }
            }
			if(framePresenterRGBTitleDrawHelper != null)
			{
                try
                {
                    lock (framePresenterRGBTitleDrawHelper)
                    {
                        framePresenterRGBTitleDrawHelper.Dispose();
                    }
                }
				catch{}
				finally
				{
					framePresenterRGBTitleDrawHelper = null;
				}
			}
        }
		#endregion
	    #region Internal классы

        /// <summary>
        /// CheckinStructure for gop HiVideoDecoder2
        /// </summary>
        private class VideoDecoderDescriptor
        {
            /// <summary>
            /// Key for the decoder cache: source resolution, format and encode type decide
            /// equality.
            /// </summary>
            public VideoResolution Resolution { get; }
            public StreamFormat Format { get; }
            public int EncodeType { get; }
            /// <summary>
            /// Mutable and excluded from equality and hash, so DecodeVideoFrame can update it on a
            /// key already stored in the dictionary.
            /// </summary>
            public VideoResolution OverlayResolution { get; set; }

            public VideoDecoderDescriptor(VideoResolution resolution, StreamFormat format, int encodeType)
            {
                this.Resolution = resolution;
                this.Format = format;
                this.EncodeType = encodeType;

                // Starts equal to the source resolution until a decoder reports a different
                // overlay size.
                OverlayResolution = resolution;
            }

            public static bool operator ==(VideoDecoderDescriptor left, VideoDecoderDescriptor right)
            {
                // Two nulls are equal and one null is not, so comparing with null never
                // dereferences.
                if (((object)left == null) || ((object)right == null))
                {
                    return ((object)left == null) && ((object)right == null);
                }

                return left.Resolution == right.Resolution && left.Format == right.Format && left.EncodeType == right.EncodeType;
            }

            public static bool operator !=(VideoDecoderDescriptor left, VideoDecoderDescriptor right)
            {
                return !(left == right);
            }

            public override int GetHashCode()
            {
                return Resolution.GetHashCode() ^ Format.GetHashCode() ^ EncodeType.GetHashCode();
            }

            public override bool Equals(object obj)
            {
                return (obj is VideoDecoderDescriptor)
                           ? this == (VideoDecoderDescriptor)obj
                           : base.Equals(obj);
            }
        }

	    private class VideoConverterDescriptor
	    {
		    /// <summary>
		    /// Key for the converter cache: source resolution and source pixel format.
		    /// </summary>
		    public VideoResolution Resolution { get; }

            public CommonPixelFormat SrcPixelFormat { get; }

            public VideoConverterDescriptor(VideoResolution resolution, CommonPixelFormat srcPixelFormat)
		    {
			    this.Resolution	= resolution;
                this.SrcPixelFormat = srcPixelFormat;
		    }

		    public static bool operator ==(VideoConverterDescriptor left, VideoConverterDescriptor right)
		    {
			    if (((object)left == null) || ((object)right == null))
			    {
				    return ((object)left == null) && ((object)right == null);
			    }

			    return left.Resolution == right.Resolution && left.SrcPixelFormat == right.SrcPixelFormat;
		    }

		    public static bool operator !=(VideoConverterDescriptor left, VideoConverterDescriptor right)
		    {
			    if (((object)left == null) || ((object)right == null))
			    {
				    return !(((object)left == null) && ((object)right == null));
			    }

			    if (left.Resolution == right.Resolution && left.SrcPixelFormat == right.SrcPixelFormat)
				    return false;
                return true;
		    }

		    public override int GetHashCode()
		    {
			    return Resolution.GetHashCode() ^ SrcPixelFormat.GetHashCode();
		    }

		    public override bool Equals(object obj)
		    {
			    if (obj is VideoConverterDescriptor)
				    return this == (VideoConverterDescriptor)obj;
			    else
				    return base.Equals(obj);
		    }
	    }

	    /// <summary>
	    /// CheckinStructure for gop audio decoder
	    /// </summary>
	    private class AudioDecoderDescriptor
	    {
		    private readonly int encodeType;
		    private readonly StreamFormat format;
		    private readonly uint bitrate;

		    /// <summary>
		    /// Key for the audio decoder cache. Equality compares channels, bits per sample, sample
		    /// rate, format tag, encode type, stream format and bitrate.
		    /// </summary>
		    public WaveFormatEx WaveFormat { get; }

		    public AudioDecoderDescriptor(WaveFormatEx waveFormat, int encodeType, StreamFormat format, uint bitrate)
		    {
			    this.WaveFormat = waveFormat;
			    this.encodeType = encodeType;
			    this.format		= format;
			    this.bitrate	= bitrate;
		    }

		    public static bool operator ==(AudioDecoderDescriptor left, AudioDecoderDescriptor right)
		    {
			    if (((object)left == null) || ((object)right == null))
			    {
				    return ((object)left == null) && ((object)right == null);
			    }

			    return left.WaveFormat.nChannels == right.WaveFormat.nChannels && left.WaveFormat.wBitsPerSample == right.WaveFormat.wBitsPerSample
				    && left.WaveFormat.nSamplesPerSec == right.WaveFormat.nSamplesPerSec && left.WaveFormat.wFormatTag == right.WaveFormat.wFormatTag
				    && left.encodeType == right.encodeType && left.format == right.format && left.bitrate == right.bitrate;
		    }

		    public static bool operator !=(AudioDecoderDescriptor left, AudioDecoderDescriptor right)
		    {
			    return !(left == right);
		    }

		    public override int GetHashCode()
		    {
			    return base.GetHashCode() ^ WaveFormat.nChannels.GetHashCode() ^ WaveFormat.wBitsPerSample.GetHashCode() 
				    ^ WaveFormat.nSamplesPerSec.GetHashCode() ^ WaveFormat.wFormatTag.GetHashCode() ^ encodeType.GetHashCode() 
				    ^ ((int)format).GetHashCode() ^ bitrate.GetHashCode();
		    }

		    public override bool Equals(object obj)
		    {
			    if (obj is AudioDecoderDescriptor)
				    return this == (AudioDecoderDescriptor)obj;
			    else
				    return base.Equals(obj);
		    }
	    }

        private class VideoRenderer: IDisposable
        {
            /// <summary>
            /// executedMethodCount counts calls in progress, and disposeNotBegin stays signalled
            /// until Dispose starts. Dispose resets the event so new calls are skipped, then waits
            /// for the count to reach zero before freeing the displays.
            /// </summary>
            private volatile int executedMethodCount = 0;
            private object isDisposed = false;
            private ManualResetEvent disposeNotBegin = new ManualResetEvent(true);

            /// <summary>
            /// One RGBDisplay per source resolution, all drawing to the same window, with the
            /// source and destination rectangles last computed for each.
            /// </summary>
            private Dictionary<VideoResolution, RGBDisplay> displays = new Dictionary<VideoResolution, RGBDisplay>();
            private Dictionary<VideoResolution, Rectangle> sourceRectangle = new Dictionary<VideoResolution, Rectangle>();
            private Dictionary<VideoResolution, Rectangle> destinationRectangle = new Dictionary<VideoResolution, Rectangle>();

            private Form parentForm;
            private Control videoControl;

            private IntPtr hWnd = IntPtr.Zero;
            private bool isVisible;
            private int displayedFrameTotal;
            private OperationStatistic drawStatistic = new OperationStatistic();
            private bool isImageCropEnabled = true;
            private Rectangle zoomRect;
            private bool parentFormAutoShow;

            public Control VideoControl
            {
                get { return videoControl; }
            }

            public bool Visible
            {
                get { return isVisible; }
                set
                {
                    // Hiding also hides the parent form when auto-show is on. Paint shows the form
                    // again when a frame arrives while visible.
                    isVisible = value;
                    if (parentFormAutoShow && !isVisible && parentForm != null)
                    {
                        parentForm.Hide();
                    }
                }
            }
            internal OperationStatistic DrawStatistic
            {
                get { return drawStatistic; }
            }
            public virtual bool IsImageCropEnabled
            {
                get { return isImageCropEnabled; }
                set
                {
                    // Cropping changes the source and destination rectangles of every display, so
                    // they are recomputed for the control.
                    isImageCropEnabled = value;
                    if (videoControl != null)
                        SetPictureSize(videoControl.ClientSize.Width, videoControl.ClientSize.Height);
                }
            }

            public int DisplayedFrameTotal
            {
                get { return displayedFrameTotal; }
            }

            public Rectangle ZoomRect
            {
                get
                {
                    return zoomRect;
                }

                set
                {
                    // A non-empty zoom turns cropping on and an empty one turns it off, then every
                    // display's rectangles are recomputed.
                    zoomRect = value;
                    isImageCropEnabled = zoomRect.Width > 0 && zoomRect.Height > 0;

                    if (videoControl != null)
                        SetPictureSize(videoControl.ClientSize.Width, videoControl.ClientSize.Height);
                }
            }

            public bool ParentFormAutoShow
            {
                get
                {
                    return parentFormAutoShow;
                }
                set
                {
                    parentFormAutoShow = value;
                }
            }

            private delegate void CreateDisplayDelegate(object resolution);
            private delegate void SimpleExecuteDelegate();

            /// <summary>
            /// Creates a renderer with no window attached; SetDisplayControl attaches one later.
            /// </summary>
            public VideoRenderer(bool isImageCropEnabled)
            {
                this.isImageCropEnabled = isImageCropEnabled;
            }

            public VideoRenderer(IntPtr hWnd, bool isImageCropEnabled)
            {
                this.isImageCropEnabled = isImageCropEnabled;
                AcceptHWND(hWnd);
            }

            private void AcceptHWND(IntPtr hWnd)
            {
                // Skipped once Dispose has begun. A zero handle detaches the control and form.
                if(disposeNotBegin.WaitOne(0, false))
                {
                    try
                    {
                        executedMethodCount++;
                    
                        lock(displays)
                        {
                            this.hWnd = hWnd;
                            if(this.hWnd != IntPtr.Zero)
                            {
                                videoControl = Control.FromHandle(this.hWnd);
                                if(videoControl != null)
                                {
                                    parentForm = videoControl.FindForm();
                                }
                            }
                            else
                            {
                                videoControl = null;
                                parentForm = null;
                            }
                        }
                    }
                    finally
                    {
                        executedMethodCount--;
                    }
                }
            }

            public void Paint(VideoResolution resolution, IntPtr framePtr, int frameSize, int stride)
            {
                if (disposeNotBegin.WaitOne(0, false))
                {
                    try
                    {
                        executedMethodCount++;

                        RGBDisplay display = null;
                        // A display for a new resolution is created on demand, but only while a
                        // control is attached; otherwise the frame is not painted.
                        if (!displays.ContainsKey(resolution))
                        {
                            if ((videoControl == null))
                            {
                                return;
                            }

                            CreateDisplay(resolution);
                        }

                        if (displays.ContainsKey(resolution))
                        {
                            display = displays[resolution];
                        }

                        if (display != null && isVisible)
                        {
                            if (parentFormAutoShow && parentForm != null && !parentForm.Visible)
                            {
                                // Showing a form must happen on its UI thread, so the call is
                                // marshalled there with Invoke when needed.
                                if (videoControl.InvokeRequired)
                                {
                                    videoControl.Invoke(new SimpleExecuteDelegate(parentForm.Show));
                                }
                                else parentForm.Show();
                            }

                            // Draw timing feeds the draw statistics, and the displayed-frame
                            // counter counts only frames actually shown.
                            DateTime startPresentTime = DateTime.Now;
                            display.ShowFrame(framePtr, frameSize, stride);
                            displayedFrameTotal++;
                            double durationMs = (DateTime.Now - startPresentTime).TotalSeconds;
                            lock (drawStatistic)
                            {
                                drawStatistic.count++;
                                drawStatistic.totalDuration += durationMs;
                                drawStatistic.minDuration = Math.Min(drawStatistic.minDuration, durationMs);
                                drawStatistic.maxDuration = Math.Max(drawStatistic.maxDuration, durationMs);
                            }
                        }
                    }
                    finally
                    {
                        executedMethodCount--;
                    }
                }
            }

            private void CreateDisplay(object resolution)
            {
                // The key is a copy, so the caller's resolution object can change without
                // affecting the dictionary.
                VideoResolution videoResolution = (VideoResolution)((VideoResolution)resolution).Clone();

                if (videoControl != null)
                {
                    lock (displays)
                    {
                        if (displays.ContainsKey(videoResolution))
                        {
                            return;
                        }
                    }

                    // The display is created outside the lock. If another caller added the same
                    // resolution meanwhile, or the control went away, this one is disposed
                    // instead.
                    RGBDisplay display = new RGBDisplay(true);
                    display.SetDisplayControl(hWnd);
                    bool displayAdded = false;

                    lock (displays)
                    {
                        if (videoControl != null && !displays.ContainsKey(videoResolution))
                        {
                            displays.Add(videoResolution, display);
                            SetPictureSize(videoResolution, videoControl.ClientSize.Width, videoControl.ClientSize.Height);
                            displayAdded = true;
                        }
                    }

                    if (displayAdded)
                    {
                        display.Visible = true;
                    }
                    else
                    {
                        try
                        {
                            display.Dispose();
                        }
                        catch { }
                    }
                }
            }

            public void SetDisplayControl(IntPtr hWnd)
            {
                // After disposal, only a zero handle (detach) is still accepted.
                if (hWnd != IntPtr.Zero && (bool)isDisposed)
                {
                    return;
                }

                AcceptHWND(hWnd);
                if (videoControl != null)
                    SetPictureSize(videoControl.ClientSize.Width, videoControl.ClientSize.Height);
            }

            private void SetPictureSize(int width, int height)
            {
                if (disposeNotBegin.WaitOne(0, false))
                {
                    try
                    {
                        executedMethodCount++;
                        lock (displays)
                        {
                            // Every display is re-pointed at the current window before its
                            // rectangles are recomputed.
                            foreach (VideoResolution videoResolution in displays.Keys)
                            {
                                displays[videoResolution].SetDisplayControl(hWnd);
                                if (videoControl != null)
                                    SetPictureSize(videoResolution, width, height);
                            }
                        }
                    }
                    finally
                    {
                        executedMethodCount--;
                    }
                }
            }

            private void SetPictureSize(VideoResolution resolution, int width, int height)
            {
                // Picture rectangle for this resolution fitted into the control, as computed by
                // BaseDisplay.AdjustPictureSize.
                Rectangle pictureSizeRectangle = BaseDisplay.AdjustPictureSize(resolution, width, height, isImageCropEnabled);

                if (zoomRect.Width > 0 && zoomRect.Height > 0)
                {
                    Rectangle srcRect = new Rectangle(zoomRect.Location, zoomRect.Size);
                    Rectangle dstRect = new Rectangle(0, 0, width, height);

                    //Учавствуем в случае если разрешение с которым в данный момент работаем отлично от базового
                    double scale = ((double)(pictureSizeRectangle.Width) / (double)resolution.Width);
                    srcRect.Width = (int)(srcRect.Width * scale);
                    srcRect.X = (int)(srcRect.X * scale);
                    scale = ((double)(pictureSizeRectangle.Height) / (double)resolution.Height);
                    srcRect.Height = (int)(srcRect.Height * scale);
                    srcRect.Y = (int)(srcRect.Y * scale);

                    double stretchWidth = (double)srcRect.Width / (double)width;
                    double stretchHeight = (double)srcRect.Height / (double)height;

                    if (stretchWidth > stretchHeight)
                    {
                        dstRect.Height = (int)((double)srcRect.Height * (double)dstRect.Width / srcRect.Width);
                        dstRect.Y = (height - dstRect.Height) / 2;
                    }

                    else if (stretchWidth < stretchHeight)
                    {
                        dstRect.Width = (int)((double)srcRect.Width * (double)dstRect.Height / srcRect.Height);
                        dstRect.X = (width - dstRect.Width) / 2;
                    }

                    sourceRectangle[resolution] = srcRect;
                    destinationRectangle[resolution] = dstRect;
                }
                else if (IsImageCropEnabled)
                {
                    // Cropping takes the picture rectangle inset by its X and Y offsets on both
                    // sides, stretched over the whole control.
                    sourceRectangle[resolution] = new Rectangle(pictureSizeRectangle.X, pictureSizeRectangle.Y, pictureSizeRectangle.Width - (pictureSizeRectangle.X * 2), pictureSizeRectangle.Height - (pictureSizeRectangle.Y * 2));
                    destinationRectangle[resolution] = new Rectangle(0, 0, width, height);
                }
                else
                {
                    // Without crop or zoom, the whole picture is drawn at the negated offsets of
                    // the fitted rectangle. The zoom location is moved back to the origin.
                    sourceRectangle[resolution] = new Rectangle(0, 0, pictureSizeRectangle.Width, pictureSizeRectangle.Height);
                    pictureSizeRectangle.X = -pictureSizeRectangle.X;
                    pictureSizeRectangle.Y = -pictureSizeRectangle.Y;
                    destinationRectangle[resolution] = pictureSizeRectangle;
                    zoomRect = new Rectangle(0, 0, zoomRect.Width, zoomRect.Height);
                }

                displays[resolution].SetDstRect(destinationRectangle[resolution], sourceRectangle[resolution]);
            }

            /// <summary>
            /// Returns the bars beside the destination rectangle: [0] left or top, [1] right or
            /// bottom. For example, a destination of (100,0,600,600) in an 800x600 control gives
            /// (0,0,100,600) and (700,0,100,600). Without bars, or for an unknown resolution, both
            /// rectangles are empty.
            /// </summary>
            public Rectangle[] GetPictureMargins(VideoResolution resolution)
            {
                Rectangle[] margin = new Rectangle[2];

                if (resolution != null && destinationRectangle.ContainsKey(resolution))
                {
                    if (destinationRectangle[resolution].X > 0 || destinationRectangle[resolution].Y > 0)
                    {
                        margin[0] = new Rectangle(
                            0, 
                            0,
                            destinationRectangle[resolution].X != 0 ? destinationRectangle[resolution].X : destinationRectangle[resolution].Width,
                            destinationRectangle[resolution].Y != 0 ? destinationRectangle[resolution].Y : destinationRectangle[resolution].Height
                            );

                        margin[1] = new Rectangle(
                            destinationRectangle[resolution].X != 0 ? (destinationRectangle[resolution].X+destinationRectangle[resolution].Width) : 0,
                            destinationRectangle[resolution].Y != 0 ? (destinationRectangle[resolution].Y+destinationRectangle[resolution].Height) : 0,
                            destinationRectangle[resolution].X != 0 ? destinationRectangle[resolution].X : destinationRectangle[resolution].Width,
                            destinationRectangle[resolution].Y != 0 ? destinationRectangle[resolution].Y : destinationRectangle[resolution].Height
                            );
                    }
                }
                return margin;
            }

            //отношение ширины отображаемого видео к реальному
            public double GetStretchFactor(VideoResolution resolution)
            {
                // Source pixels per displayed pixel, or 0 when it cannot be computed. For example,
                // a width of 1920 shown 800 wide, with source and base picture widths both 960,
                // gives 2.4.
                if (videoControl != null && resolution != null)
                {
                    if (destinationRectangle.ContainsKey(resolution))
                    {
                        if (destinationRectangle[resolution].Width > 0)
                        {
                            Size size = BaseDisplay.CalculateBasePictureSize(resolution, videoControl.ClientSize.Width, videoControl.ClientSize.Height, isImageCropEnabled);
                            if (sourceRectangle[resolution].Width > 0)
                            {
                                return ((resolution.Width / (double)destinationRectangle[resolution].Width) * sourceRectangle[resolution].Width) / (double)size.Width;
                            }
                        }
                    }
                }

                return 0;
            }

            public void videoControl_Resize()
            {
                try
                {
                    // Taking the displays lock here makes the recomputation wait for any display
                    // being created.
                    lock (displays)
                    {
                        if (videoControl != null)
                            SetPictureSize(videoControl.ClientSize.Width, videoControl.ClientSize.Height);
                    }
                }
                catch (Exception e)
                {
                    throw new VideoPlayerParamsSettingException("Parent control size", e);
                }
            }

            public void Clear()
            {
                if (disposeNotBegin.WaitOne(0, false))
                {
                    try
                    {
                        executedMethodCount++;
                        lock (displays)
                        {
                            // Only the first display is cleared; all displays draw to the same
                            // window.
                            if (displays.Count > 0)
                            {
                                foreach (VideoResolution resolution in displays.Keys)
                                {
                                    displays[resolution].Clear();
                                    break;
                                }
                            }
                        }
                    }
                    finally
                    {
                        executedMethodCount--;
                    }
                }
            }

            public void ResetStatistic()
            {
                // Only the displayed-frame counter is reset; the draw timing statistics are kept.
                displayedFrameTotal = 0;
            }

            #region IDisposable

            public void Dispose()
            {
                // The flag is set under its lock, so a second call returns at once.
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                    {
                        return;
                    }
                    isDisposed = true;
                }

                disposeNotBegin.Reset();
                // Waits until no Paint, Clear, SetPictureSize or AcceptHWND call is still running
                // before disposing the displays.
                while (executedMethodCount > 0)
                {
                    Thread.Sleep(1);
                }

                foreach (RGBDisplay display in displays.Values)
                {
                    try
                    {
                        display.Dispose();
                    }
                    catch
                    {
                    }
                }
                displays.Clear();
            }
            #endregion
        }

	    private class FramePipelineControl
	    {
		    /// <summary>
		    /// Timestamps of the frame most recently at each stage. MinValue means unset, and
		    /// MaxValue means the next frame to reach that stage records its time.
		    /// </summary>
		    public DateTime incoming = DateTime.MinValue;
		    public DateTime decoding = DateTime.MinValue;
		    public DateTime painting = DateTime.MinValue;
            /// <summary>
            /// Each flag is set when its queue is cleared, and cleared by the thread that next
            /// dequeues from it. A thread that finds its flag set while holding a frame discards
            /// that frame.
            /// </summary>
            public bool isDecodedVideoQueueReset = true;
            public bool isIncomingVideoQueueReset = true;

            public void Reset()
            {
				incoming = DateTime.MinValue;
			    decoding = DateTime.MinValue;
				painting = DateTime.MinValue;
				isDecodedVideoQueueReset = true;
                isIncomingVideoQueueReset = true;
            }
	    }

        private class PresentationControl
        {
            /// <summary>
            /// Wall clock at the first paint, and the timestamps of the first and latest painted
            /// frames. Together they give CurrentTimeMilliseconds and AbsoluteTime.
            /// </summary>
            public DateTime absoluteBegTime = DateTime.MinValue;
            public DateTime presentationBegTime = DateTime.MinValue;
            public DateTime presentationCurTime = DateTime.MinValue;

            public DateTime lastIncomingVideoFrameTime = DateTime.MinValue;
            public DateTime lastVideoFrameIncomeTime = DateTime.MinValue;
            /// <summary>
            /// Wall-clock moment the last frame was, or was scheduled to be, painted. MaxValue
            /// after a reset means there was no previous paint.
            /// </summary>
            public DateTime lastVideoFramePresentationTime = DateTime.MinValue;
            public DateTime lastAudioFramePresentationTime = DateTime.MinValue;
            /// <summary>
            /// Starts empty, so the first painted frame always counts as a resolution change in
            /// PaintFrame.
            /// </summary>
            public VideoResolution lastVideoResolution = new VideoResolution();

            // количество кадров принятых в Present(PlayFrame)
            public int incomingVideoFrameTotal;

            // количество кадров удаленных при переполнении очереди (в decoding)
            public int incomingVideoFrameRemoveTotal;

            /// <summary>
            /// Sum of the waits the render thread slept before painting.
            /// </summary>
            public double totalWaitTime;

            public void Reset()
            {
                // Clears the wall-clock start and the arrival counters. presentationBegTime,
                // presentationCurTime, the presentation moments and lastVideoResolution are kept.
                absoluteBegTime = DateTime.MinValue;

                lastVideoFrameIncomeTime = DateTime.MinValue;
                lastIncomingVideoFrameTime = DateTime.MinValue;

                incomingVideoFrameTotal = 0;
                incomingVideoFrameRemoveTotal = 0;
                totalWaitTime = 0;
            }
        }
	 #endregion
    }
}
