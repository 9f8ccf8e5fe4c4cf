/*
 * Plays a live camera stream into a WinForms control. PlayFrame, called by the stream source,
 * fills recycled frame objects from incoming video and audio frames and puts them on bounded
 * incoming queues. A video thread decodes or resizes them into a small decoded queue, a render
 * thread draws overlay titles and shows decoded frames through RGBDisplay, and an audio thread
 * decodes and plays sound. Each queue has a semaphore that counts waiting frames and a vacant
 * queue that recycles frame objects, and AutoResetEvent gates keep PlayFrame and queue clearing
 * apart. Mouse wheel and drag change scale and dAreaLocation, which SetDisplayedArea turns into
 * the decoder's crop-and-scale settings and the display's destination rectangle; SetPlayWndInvoke
 * must attach a window before anything is shown, and Dispose stops the threads and frees queued
 * frames.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using Peldatro.IntelIPP;
using Peldatro.VideoDisplay;
using Peldatro.WaveWrapper;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;


namespace Peldatro.Player
{
    /// <summary>
    /// Works on state inherited from BasePlayer, such as parentControl, resolution,
    /// OverlayResolution, osdStrings, audioRenderer, _status and the boxed isDisposed flag, and
    /// adds worker threads of its own.
    /// </summary>
    public class GroundPlayer : BasePlayer
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Current fitting mode. Crop and Field can also be set through IsImageCropEnabled;
        /// FULL_FRAME stretches the picture over the whole control and shows separate width and
        /// height scales.
        /// </summary>
        private ImageCrop imageMode = ImageCrop.Crop;
        /// <summary>
        /// Scale that fits the picture to the control for the current imageMode; wheel zoom snaps
        /// back to it and IsScaleDefault measures against it.
        /// </summary>
        private SizeF defaultScale;
        private bool isResetVideoDecoderNeed;
        /// <summary>
        /// Client size before the latest resize. UpdateTransformParam compares it with the new size
        /// to keep the view centred, so it may be updated only after that call.
        /// </summary>
        protected Size prevParentControlSize = new Size(0, 0);
        private IntPtr parentControlHandle = IntPtr.Zero;
        private int incomingQueueCapacity = 10;
        private ConString conParams;
        private Queue<CoreFrame> incomingVideoQueue;
        /// <summary>
        /// Counts frames waiting in incomingVideoQueue; DecodeVideo takes one count per frame and
        /// ClearIncomingQueues takes one back for each frame it removes.
        /// </summary>
        private Semaphore incomingVideoSemaphore;
        /// <summary>
        /// Used as a lock rather than a signal: it starts set, the thread whose WaitOne succeeds
        /// owns the incoming video queue for enqueuing or clearing, and Set in a finally hands it
        /// back. Waits are time-limited, so a busy queue drops a frame instead of blocking the
        /// caller.
        /// </summary>
        private AutoResetEvent isIncomingVideoQueueFree = new AutoResetEvent(true);
        private Queue<CoreFrame> incomingAudioQueue;
        private Semaphore incomingAudioSemaphore;
        private AutoResetEvent isIncomingAudioQueueFree = new AutoResetEvent(true);
        /// <summary>
        /// Spent CoreFrame objects kept for reuse so their buffers are not reallocated for every
        /// frame; DecodeVideo's finally block and the clearing code return frames here.
        /// </summary>
        private Queue<CoreFrame> incomingVideoVacantFrameQueue;
        private Queue<CoreFrame> incomingAudioVacantFrameQueue;
        private IVideoDecoder videoDecoder;
        private IntelIPPImageResizerAndConverter imageResizerAndConverter;
        private Size srcSizeForResizer;
        /// <summary>
        /// Serialises decoder and resizer use: decoding, scaler reconfiguration in
        /// SetDisplayedArea, decoder replacement on a VideoHead frame and picture capture in
        /// CreateBitmapFromFrameInDecoder.
        /// </summary>
        private object videoDecoderLock = new object();
        /// <summary>
        /// Decoded frames waiting for RenderVideo. When no recycled frame is free,
        /// GetVacantDecodedFrame allocates only while fewer than two are queued and otherwise takes
        /// the oldest unshown one, so a slow renderer loses old frames rather than building a
        /// backlog.
        /// </summary>
        private Queue<DecodedFrame> decodeVideoQueue;
        private Queue<DecodedFrame> decodeVacantFrameQueue = new Queue <DecodedFrame>(2);
        /// <summary>
        /// Counts frames put into decodeVideoQueue for RenderVideo. GetVacantDecodedFrame takes a
        /// count back when it takes a queued frame, and RenderVideo treats an empty queue after a
        /// wake-up as nothing to do.
        /// </summary>
        private Semaphore commandRenderVideoSemaphore;
        private Thread decodeVideoThread;
        /// <summary>
        /// Pixel format the decoder's scaler writes; chosen from the monitor showing the control by
        /// UpdateDstPixelFormatValue and passed to InitSwsScale on the next SetDisplayedArea.
        /// </summary>
        private CommonPixelFormat dstPixelFormat;
        private RGBDisplay videoDisplay;
        private Thread renderVideoThread;
        /// <summary>
        /// Created on the first GetPicture call that asks for original resolution and kept until
        /// Dispose.
        /// </summary>
        private IntelIPPPixelFormatConverter getPicturePFConverter;
        private IAudioDecoder audioDecoder;
        private Thread decodeAudioThread;
        private AudioVideoStreamParameters avParameters;
        private bool isIntraFrameReceived;
        /// <summary>
        /// While true and a decoder exists, PlayFrame drops every frame except I, VideoHead,
        /// ONLYREFERENCEDVIDEOB and H264_BFRAME-format frames, so a cleared queue refills starting
        /// from a frame the decoder can begin with.
        /// </summary>
        private bool isIncomingQueueEmptyAfterClear = true;
        private bool isVisible = true;

        /// <summary>
        /// Set once by Dispose; worker loops exit on it, PlayFrame ignores frames, and a second
        /// Dispose returns early.
        /// </summary>
        private bool isGeneralStop;
        /// <summary>
        /// Zoom in control pixels per OverlayResolution pixel; for example a 1280-pixel-wide
        /// picture at scale 0.5 fills 640 control pixels.
        /// </summary>
        private SizeF scale = new SizeF(1, 1);
        /// <summary>
        /// Top-left corner of the shown part of the picture, in OverlayResolution pixels, kept
        /// inside the picture by CheckLimits.
        /// </summary>
        private PointF dAreaLocation;
        /// <summary>
        /// Scale change per wheel notch; one notch (Delta 120) adds or subtracts 0.05 on both axes.
        /// </summary>
        private const float scaleStep = (float) 0.05;
        /// <summary>
        /// Smallest scale the wheel may reach, recalculated together with defaultScale whenever the
        /// transform is rebuilt.
        /// </summary>
        private SizeF minScale;
        /// <summary>
        /// Last mouse position during a drag, in control pixels; isMove is true between MouseDown
        /// and MouseUp or MouseLeave.
        /// </summary>
        private Point previousMouseLocation;
        private bool isMove;
        private bool isScrollMouseEventNeed = true;

        /// <summary>
        /// Lengths of the last three groups of pictures seen by PlayFrame, newest in slot 0; once
        /// all three are equal and non-zero, that length becomes referenceGopGroupSize.
        /// </summary>
        private int[] gopGroupCalculator = new int[3];
        private bool isGopGroupSizeControlled;
        /// <summary>
        /// Learned GOP length. DecodeVideo's group checking stays off until both this and
        /// referenceVideoFrameDuration are non-zero.
        /// </summary>
        private int referenceGopGroupSize;
        /// <summary>
        /// Last ten timestamp differences between counted video frames, newest in slot 0; ten equal
        /// differences in a row become referenceVideoFrameDuration.
        /// </summary>
        private uint[] videoFrameDurationCalculator = new uint[10];
        private uint referenceVideoFrameDuration;
        /// <summary>
        /// Timestamp of the last counted frame while frame duration is being learned in PlayFrame;
        /// after that only DecodeVideo writes it, when it skips a frame.
        /// </summary>
        private uint previousTimestamp;

        private delegate void SimpleExecuteHandler();

        private delegate void SetPlayWndHandler(IntPtr handle);

        /// <summary>
        /// Besides hiding the display, false makes RenderVideo discard decoded frames and the audio
        /// thread drop audio frames without playing them.
        /// </summary>
        public override bool Visible
        {
            get
            {
                return isVisible;
            }
            set
            {
                isVisible = value;
                if (videoDisplay != null)
                {
                    videoDisplay.Visible = isVisible;
                }
            }
        }

        /// <summary>
        /// 0 until a display exists; otherwise the display's own offset.
        /// </summary>
        public override uint PictureOffsetX
        {
            get
            {
                if (videoDisplay == null)
                {
                    return 0;
                }
                else
                {
                    return videoDisplay.PictureOffsetX;
                }
            }
        }

        public override uint PictureOffsetY
        {
            get
            {
                if (videoDisplay == null)
                {
                    return 0;
                }
                else
                {
                    return videoDisplay.PictureOffsetY;
                }
            }
        }

        /// <summary>
        /// Setting a new value switches ImageMode between Crop and Field, which recomputes the
        /// transform; setting the current value does nothing.
        /// </summary>
        public override bool IsImageCropEnabled
        {
            get
            {
                return base.IsImageCropEnabled;
            }
            set
            {
                if (value != base.IsImageCropEnabled)
                {
                    isImageCropEnabled = value;
                    ImageMode = value ? ImageCrop.Crop : ImageCrop.Field;
                }
            }
        }

        public ImageCrop ImageMode
        {
            get
            {
                return imageMode;
            }
            // On a real change with a control attached, a view still at default zoom is refitted
            // for the new mode, while a zoomed view keeps its scale and only defaultScale moves,
            // so snapping and IsScaleDefault follow the new mode. If that fails, the whole picture
            // is shown before the exception leaves.
            set
            {
                if (value != imageMode)
                {
                    imageMode = value;
                    isImageCropEnabled = value == ImageCrop.Crop;
                    if (parentControl != null)
                    {
                        try
                        {
                            if (IsScaleDefault())
                            {
                                SetBaseTransformParams();
                            }
                            else
                            {
                                defaultScale = BaseDisplay.CalculateBasePictureScale(OverlayResolution, parentControl.ClientSize.Width,
                                    parentControl.ClientSize.Height, imageMode);
                            }
                        }
                        catch (Exception exc)
                        {
                            ShowAllPicture();
                            throw exc;
                        }
                    }
                }
            }
        }

        public SizeF Scale
        {
            get
            {
                return scale;
            }
        }

        /// <summary>
        /// Treats the view as unzoomed when both axes are within 0.034 of defaultScale: with
        /// default 0.5, scale 0.53 counts as default and 0.55 does not. The result decides whether
        /// resizes and mode changes refit the picture or keep the zoom, and whether the scale label
        /// is drawn.
        /// </summary>
        private bool IsScaleDefault()
        {
            const float defaultScaleTolerance = (float)0.034;
            SizeF diff = (scale - defaultScale).Abs();
            return diff.Width < defaultScaleTolerance && diff.Height < defaultScaleTolerance;
        }

        /// <summary>
        /// Zooms to newScale while keeping the picture point under the anchor fixed; anchor is an
        /// offset inside the shown area in picture pixels, and the wheel handler passes the mouse
        /// position divided by the old scale. Does nothing without a control.
        /// </summary>
        public void SetScaleFromPoint(SizeF newScale, PointF anchor)
        {
            if (parentControl == null)
            {
                return;
            }
            SizeF displayedAreaSize = CalcDisplayAreaSize(OverlayResolution.Width, OverlayResolution.Height,
                parentControl.ClientSize.Width, parentControl.ClientSize.Height, newScale);
            // The new location is computed with the old scale, before scale is overwritten.
            // Example: old scale 1, new scale 2, anchor (100, 50): the location moves by (100, 50)
            // × (1 − 1/2) = (50, 25), so the picture point at old location + (100, 50) stays under
            // the cursor. CheckLimits then pulls the area back inside the picture.
            dAreaLocation = CheckLimits(OverlayResolution, displayedAreaSize, CalcDisplayAreaLocation(dAreaLocation, 
                anchor, scale, newScale));
            scale = newScale;
            RectangleF r = new RectangleF(dAreaLocation, displayedAreaSize);
            SetDisplayedArea(r);
        }

        /// <summary>
        /// Applies a shown area, in OverlayResolution pixels, to both ends of the pipeline: it sets
        /// the scaler's crop and output size so frames come out already cropped and zoomed,
        /// discards decoded frames made with the old settings, and tells the display where in the
        /// control to put the picture and how much of the scaled frame to skip on each side.
        /// Failures are rethrown as SetDisplayedAreaException carrying the geometry.
        /// </summary>
        private void SetDisplayedArea(RectangleF dArea)
        {
            // The scale is read once so every size below uses the same value.
            SizeF tempScale = scale;
            Size controlSize = parentControl.ClientSize;
            Size dstSize;
            
            try
            {
                // Widens the fractional area to whole pixels: left and top are truncated, right
                // and bottom rounded up. For example (10.4, 20.7) with size 100.2 × 50.5 has right
                // 110.6 and bottom 71.2, giving (10, 20, 101, 52); the scaler works on this
                // whole-pixel area.
                Rectangle dAreaRound = new Rectangle(dArea.Location.Truncate(), new PointF(dArea.Right, dArea.Bottom).Ceiling().
                    Subtract(dArea.Location.Truncate()).ToSize());
                // Scaler output size is the whole-pixel area times the scale, rounded half away
                // from zero; 101 × 52 at scale 2 gives 202 × 104.
                dstSize = dAreaRound.Size.Multiply(tempScale).Round(MidpointRounding.AwayFromZero);
                Rectangle dAreaInSource;
                lock (videoDecoderLock)
                {
                    // When the decoder produces a different resolution from the overlay one, the
                    // area is mapped into decoder pixels axis by axis.
                    if (OverlayResolution != resolution)
                    {
                        dAreaInSource = new Rectangle(OverlayResolutionToResolution(dAreaRound.X, resolution.Width,
                            OverlayResolution.Width), OverlayResolutionToResolution(dAreaRound.Y, resolution.Height,
                            OverlayResolution.Height), OverlayResolutionToResolution(dAreaRound.Width, resolution.Width,
                            OverlayResolution.Width), OverlayResolutionToResolution(dAreaRound.Height, resolution.Height,
                            OverlayResolution.Height));
                    }
                    else
                    {
                        dAreaInSource = dAreaRound;
                    }
                    if (videoDecoder != null)
                    {
                        // Runs under videoDecoderLock, so no frame is decoded while the scaler
                        // settings are being changed.
                        videoDecoder.InitSwsScale(dAreaInSource.Location, dAreaInSource.Size, dstSize.Width,
                            dstSize.Height, dstPixelFormat);
                    }
                    else if (imageResizerAndConverter != null)
                    {
                        // Without a decoder the resizer scales whole frames from
                        // srcSizeForResizer, or from resolution when that is empty, to dstSize in
                        // RGBA32; the crop location is not passed to it.
                        imageResizerAndConverter.Init(srcSizeForResizer.IsEmpty ? (Size)resolution : srcSizeForResizer, dstSize,
                            CommonPixelFormat.RGBA32, CommonPixelFormat.RGBA32, IntelIPPImageResizerInterpolation.Linear, (float)(1.0 / 3.0),
                            (float)(1.0 / 3.0), 2);
                    }
                }
                // Queued decoded frames were made for the old geometry, so they go back to the
                // vacant pool instead of being shown; RenderVideo then wakes to an empty queue for
                // their counts.
                lock (decodeVideoQueue)
                {
                    while (decodeVideoQueue.Count > 0)
                    {
                        DecodedFrame frame = decodeVideoQueue.Dequeue();
                        SetVacantDecodedFrame(frame);
                    }
                }

                // Where in the control the picture goes, letterboxed or stretched according to
                // imageMode.
                Rectangle dstRect = CalcDestinationRectangle(dArea, controlSize, imageMode);
                // dstArea is the part of the scaled whole-pixel frame to show: its offset is the
                // fraction cut off by truncation, times the scale. With location 10.4 and scale 2
                // the offset is 0.8, rounded to 1.
                Rectangle dstArea = new RectangleF(dArea.Location.Subtract(dAreaRound.Location).Multiply(tempScale), dstRect.Size)
                    .Round(MidpointRounding.AwayFromZero);
                if (videoDisplay != null)
                {
                    videoDisplay.SetDstRect(dstRect, dstArea);
                }
                // Offsets are in scaled-frame pixels and are exposed through PictureOffsetX,
                // PictureOffsetY and the base class.
                pictureOffsetLeft = Convert.ToUInt32(dstArea.X);
                pictureOffsetTop = Convert.ToUInt32(dstArea.Y);
                // The right and bottom offsets are how far the scaled picture overshoots the shown
                // area. Convert.ToUInt32 throws OverflowException on negative values, so
                // SecureFromRoundError turns a rounding shortfall of up to one pixel into 0.
                pictureOffsetRight = Convert.ToUInt32(SecureFromRoundError(dstSize.Width, dstArea.Right));
                pictureOffsetBottom = Convert.ToUInt32(SecureFromRoundError(dstSize.Height, dstArea.Bottom));

                // osdStrings[4] carries the zoom label and is emptied whenever the view is back at
                // its default scale; FULL_FRAME shows width and height scales, other modes only
                // the width.
                string scaleMessage = string.Empty;
                if (IsScaleShow)
                {
                    string displaySize = imageMode == ImageCrop.FULL_FRAME ? string.Format("(Width={0}, Height={1})",
                        tempScale.Width.ToString("F2"), tempScale.Height.ToString("F2")) : tempScale.Width.ToString("F2");
                    scaleMessage = string.Format(Messages.Scale, displaySize);
                }
                osdStrings[4] = scaleMessage;
            }
            catch (Exception exc)
            {
                throw new SetDisplayedAreaException(dArea, controlSize, resolution, OverlayResolution, tempScale.ToString(), exc);
            }
        }

        /// <summary>
        /// Example: 640 − 641 gives −1 and returns 0; 640 − 630 returns 10; a shortfall of more
        /// than one pixel is returned unchanged.
        /// </summary>
        private static float SecureFromRoundError(float value1, float value2)
        {
            float result = value1 - value2;
            if (result < 0 && result >= -1)
            {
                return 0;
            }
            else
            {
                return result;
            }
        }

        /// <summary>
        /// Outside FULL_FRAME the shown area keeps its aspect ratio and is centred with bars on two
        /// sides. Example: a 400 × 300 area in an 800 × 400 control is relatively taller, so height
        /// becomes 400, width 400 × 400 / 300 ≈ 533.3 and X (800 − 533.3) / 2 ≈ 133.3, rounded to
        /// (133, 0, 533, 400). FULL_FRAME covers the whole control.
        /// </summary>
        private static Rectangle CalcDestinationRectangle(RectangleF dArea, Size parentControlSize,
            ImageCrop imageMode)
        {
            RectangleF dstRect = new RectangleF();
            if (imageMode == ImageCrop.FULL_FRAME)
            {
                dstRect.Width = parentControlSize.Width;
                dstRect.Height = parentControlSize.Height;
                dstRect.X = 0;
                dstRect.Y = 0;
            }
            else
            {
                if (dArea.Height / dArea.Width > (float)parentControlSize.Height / parentControlSize.Width)
                {
                    dstRect.Width = CalcDstAreaSize(dArea.Width, dArea.Height, parentControlSize.Height);
                    dstRect.Height = parentControlSize.Height;
                }
                else if (dArea.Height / dArea.Width < (float)parentControlSize.Height / parentControlSize.Width)
                {
                    dstRect.Width = parentControlSize.Width;
                    dstRect.Height = CalcDstAreaSize(dArea.Height, dArea.Width, parentControlSize.Width);
                }
                else
                {
                    dstRect.Width = parentControlSize.Width;
                    dstRect.Height = parentControlSize.Height;
                }
                dstRect.X = (parentControlSize.Width - dstRect.Width) / 2;
                dstRect.Y = (parentControlSize.Height - dstRect.Height) / 2;
            }
            return dstRect.Round(MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// Length along one axis that keeps the shown area's proportions when the other axis equals
        /// the panel's length; see the letterbox example above.
        /// </summary>
        private static float CalcDstAreaSize(float displayedAreaSize, float displayedAreaOppositeSize,
            float panelOppositeSize)
        {
            return panelOppositeSize * displayedAreaSize / displayedAreaOppositeSize;
        }

        /// <summary>
        /// Picture pixels visible at a given scale, capped at the full picture. Example: an 800 ×
        /// 600 panel at scale 2 shows 400 × 300; at scale 0.5 it would be 1600 × 1200, capped to a
        /// 1280 × 720 picture.
        /// </summary>
        private static SizeF CalcDisplayAreaSize(float fullPictureWidth, float fullPictureHeight, 
            float panelWidth, float panelHeight, SizeF scale)
        {
            SizeF r = new SizeF(panelWidth / scale.Width, panelHeight / scale.Height);
            if (r.Width > fullPictureWidth)
            {
                r.Width = fullPictureWidth;
            }
            if (r.Height > fullPictureHeight)
            {
                r.Height = fullPictureHeight;
            }
            return r;
        }

        private PointF CalcDisplayAreaLocation(PointF oldDisplayAreaLocation, PointF anchor, SizeF oldScale, 
            SizeF newScale)
        {
            return oldDisplayAreaLocation.Add(anchor.Multiply(new SizeF(1,1).Subtract(oldScale.Divide(newScale))));
        }

        /// <summary>
        /// Zoom here is driven by Scale and the mouse; both accessors throw
        /// InvalidOperationException.
        /// </summary>
        public override Rectangle ZoomRect
        {
            get
            {
                throw new InvalidOperationException("Нельзя использовать ZoomRect в GroundPlayer.");
            }
            set
            {
                throw new InvalidOperationException("Нельзя использовать ZoomRect в GroundPlayer.");
            }
        }

        /// <summary>
        /// Scales a coordinate from overlay to decoder pixels, rounding half away from zero; 100 in
        /// a 704-wide overlay becomes 200 in a 1408-wide decode.
        /// </summary>
        private int OverlayResolutionToResolution(int value, int decodeSize, int overlaySize)
        {
            return (int)Math.Round((double)value * decodeSize / overlaySize, MidpointRounding.AwayFromZero);
        }

        private bool IsScaleShow
        {
            get
            {
                return !IsScaleDefault();
            }
        }

        /// <summary>
        /// Wheel zoom around the cursor. It acts only when zoom is on and the player is not
        /// disposed; any failure falls back to showing the whole picture and is published, not
        /// thrown.
        /// </summary>
        private void videoControl_MouseWheel(object sender, MouseEventArgs e)
        {
            try
            {
                if (!isZoomOn)
                {
                    return;
                }
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                    {
                        return;
                    }
                }
                
                // Each notch changes both axes by scaleStep; Delta 240 adds 0.10.
                SizeF newScale = scale.Add(scaleStep * (e.Delta / 120.0F));
                // Snaps to the default when arriving near it from at least one step away. Example:
                // default 0.97, scale 0.90, one notch up gives 0.95, within 0.05 of 0.97, so it
                // becomes 0.97; the next notch from 0.97 is not snapped and gives 1.02. The
                // minimum is enforced next; there is no upper limit.
                if (Math.Abs(scale.Width - defaultScale.Width) >= scaleStep && Math.Abs(defaultScale.Width - newScale.Width) < scaleStep)
                {
                    newScale.Width = defaultScale.Width;
                }
                if (newScale.Width < minScale.Width)
                {
                    newScale.Width = minScale.Width;
                }
                if (Math.Abs(scale.Height - defaultScale.Height) >= scaleStep && Math.Abs(defaultScale.Height - newScale.Height) < scaleStep)
                {
                    newScale.Height = defaultScale.Height;
                }
                if (newScale.Height < minScale.Height)
                {
                    newScale.Height = minScale.Height;
                }
                // The anchor is the cursor position converted to picture pixels at the current
                // scale, which SetScaleFromPoint keeps in place.
                SetScaleFromPoint(newScale, e.Location.Divide(scale));
            }
            catch (Exception exc)
            {
                ShowAllPicture();
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Starts a drag; the movement itself is applied in MouseMove.
        /// </summary>
        private void videoControl_MouseDown(object sender, MouseEventArgs e)
        {
            try
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                    {
                        return;
                    }
                }
                previousMouseLocation = e.Location;
                isMove = true;
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Also wired to MouseLeave, so leaving the control ends a drag.
        /// </summary>
        private void videoControl_MouseUp(object sender, EventArgs e)
        {
            try
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                    {
                        return;
                    }
                }
                isMove = false;
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }
        }

        private void videoControl_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                lock (isDisposed)
                {
                    if ((bool)isDisposed)
                    {
                        return;
                    }
                }
                if (parentControl == null)
                {
                    return;
                }
                if (isMove)
                {
                    SizeF displayedAreaSize = CalcDisplayAreaSize(OverlayResolution.Width, OverlayResolution.Height,
                        parentControl.ClientSize.Width, parentControl.ClientSize.Height, scale);
                    // The mouse delta is divided by the scale to get picture pixels and
                    // subtracted, so dragging right moves the shown area left. Example: at scale 2
                    // a 10-pixel move to the right shifts dAreaLocation.X by −5, then CheckLimits
                    // keeps it inside the picture.
                    dAreaLocation = CheckLimits(OverlayResolution, displayedAreaSize, dAreaLocation.Add(
                        previousMouseLocation.Subtract(e.Location).Divide(scale)));
                    RectangleF r = new RectangleF(dAreaLocation, displayedAreaSize);
                    SetDisplayedArea(r);
                    // Storing the position after applying makes each move relative to the previous
                    // event.
                    previousMouseLocation = e.Location;
                }
            }
            catch (Exception exc)
            {
                ShowAllPicture();
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Clamps a start position on one axis so the span fits inside the picture, falling back to
        /// 0 when it cannot fit. With a 1280 picture: span 400 at 1000 becomes 880; at −20 becomes
        /// 0; a span of 1500 gives 1280 − 1500 = −220, then 0.
        /// </summary>
        private static float CheckLimits(float fullPictureSize, float newSize, float tryPosition)
        {
            if (tryPosition + newSize > fullPictureSize)
            {
                tryPosition = fullPictureSize - newSize;
            }
            if (tryPosition < 0)
            {
                return 0;
            }
            return tryPosition;
        }

        private static PointF CheckLimits(VideoResolution fullPictureSize, SizeF newSize, PointF tryPosition)
        {
            return new PointF(CheckLimits(fullPictureSize.Width, newSize.Width, tryPosition.X),
                CheckLimits(fullPictureSize.Height, newSize.Height, tryPosition.Y));
        }

        /// <summary>
        /// Resets the zoom to the default for the current control size and mode, and centres the
        /// picture. Does nothing while parentControl is not set or OverlayResolution is empty;
        /// attaching a window runs it again.
        /// </summary>
        public void SetBaseTransformParams()
        {
            if (OverlayResolution.IsEmpty || parentControl == null)
            {
                return;
            }
            // minScale depends on the mode: inscribed for FULL_FRAME, without cropping otherwise;
            // the fitted default then becomes both the current and the reference scale.
            minScale = imageMode == ImageCrop.FULL_FRAME ? BaseDisplay.CalculatePictureScaleInscribed(OverlayResolution,
                parentControl.ClientSize.Width, parentControl.ClientSize.Height) : BaseDisplay.CalculatePictureScaleWithoutCrop(
                OverlayResolution, parentControl.ClientSize.Width, parentControl.ClientSize.Height);
            defaultScale = scale = BaseDisplay.CalculateBasePictureScale(OverlayResolution, 
                parentControl.ClientSize.Width, parentControl.ClientSize.Height, imageMode);
            SizeF displayedAreaSize = CalcDisplayAreaSize(OverlayResolution.Width, OverlayResolution.Height,
                parentControl.ClientSize.Width, parentControl.ClientSize.Height, scale);
            // Centres the shown area; a 1280 × 720 picture showing 640 × 360 gets location (320,
            // 180), and a fully visible picture gets (0, 0).
            dAreaLocation = new PointF((OverlayResolution.Width - displayedAreaSize.Width) / 2,
                (OverlayResolution.Height - displayedAreaSize.Height) / 2);
            RectangleF r = new RectangleF(dAreaLocation, displayedAreaSize);
            SetDisplayedArea(r);
        }

        /// <summary>
        /// Fallback after transform errors: shows the whole OverlayResolution picture and only
        /// publishes its own failure, leaving callers free to rethrow or publish the original one.
        /// </summary>
        private void ShowAllPicture()
        {
            try
            {
                SetDisplayedArea(new RectangleF(0, 0, OverlayResolution.Width, OverlayResolution.Height));
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }
        }

        protected bool isActualResolutionVariable = false;
        /// <summary>
        /// Forwarded to the current decoder and given to each VideoDecoder57 when it is created;
        /// DecodeVideo turns it on when a VideoHead frame announces a new resolution.
        /// </summary>
        public bool IsActualResolutionVariable
        {
            get
            {
                return isActualResolutionVariable;
            }
            set
            {
                if (isActualResolutionVariable != value)
                {
                    isActualResolutionVariable = value;
                    if (videoDecoder != null)
                    {
                        videoDecoder.IsActualResolutionVariable = value;
                    }
                }
            }
        }

        /// <summary>
        /// Black until a display exists.
        /// </summary>
        public Color BackgroundColor
        {
            get
            {
                return videoDisplay?.BackgroundColor ?? Color.Black;
            }
        }

        /// <summary>
        /// Set-up order matters: the connection copy and resolution come first, then the incoming
        /// queues and either a decoder or, when isDecoderNeed is false, an image resizer, then the
        /// display and decoded queue, and only then the decode and render threads that use them.
        /// The audio queue, decoder and thread are built only when the stream has an audio format,
        /// whatever isAudioOn says.
        /// </summary>
        public GroundPlayer(ConString conParams, StreamInfo streamInfo, bool isAudioOn, ImageCrop imageMode,
            IAMTextOverlay textOverlay, bool isDecoderNeed = true, bool isScrollMouseEventNeed = true, bool isGopGroupSizeControlled = false)
            : base(streamInfo, isAudioOn)
        {
            try
            {
                playerId = conParams.ip + ":ch" + conParams.channel;
                this.imageMode = imageMode;
                isImageCropEnabled = imageMode == ImageCrop.Crop;
                this.conParams = (ConString)conParams.Clone();
                // Without a known resolution no decoder or transform can be sized, so construction
                // stops here.
                if (streamInfo == null || streamInfo.Resolution == null)
                {
                    throw new UnknownStreamVideoResolutionException(conParams);
                }
                resolution = (VideoResolution)streamInfo.Resolution.Clone();
                this.isGopGroupSizeControlled = isGopGroupSizeControlled;
                this.isScrollMouseEventNeed = isScrollMouseEventNeed;
                OverlayResolution = (VideoResolution)resolution.Clone();
                incomingVideoQueue = new Queue<CoreFrame>(incomingQueueCapacity);
                incomingVideoVacantFrameQueue = new Queue<CoreFrame>(incomingQueueCapacity);
                incomingVideoSemaphore = new Semaphore(0, incomingQueueCapacity + 1);
                // Starts with the format of display 0; SetPlayWndInvoke later picks the monitor
                // the control is on.
                dstPixelFormat = RGBDisplay.GetDisplayPixelFormat(0);
                if (isDecoderNeed)
                {
                    CreateVideoDecoder(streamInfo);
                }
                else
                {
                    // Frames then arrive as pixels; DecodeVideo resizes H264_BFRAME-format frames
                    // with this object instead of decoding them.
                    imageResizerAndConverter = new IntelIPPImageResizerAndConverter();
                }

                videoDisplay = new RGBDisplay(false) { Visible = isVisible };
                decodeVideoQueue = new Queue<DecodedFrame>(2);
                decodeVideoThread = new Thread(DecodeVideo);
                commandRenderVideoSemaphore = new Semaphore(0, incomingQueueCapacity + 1 + 50);
                decodeVideoThread.Name = "декодирование видео для " + conParams.ip;
                decodeVideoThread.Start();
                renderVideoThread = new Thread(RenderVideo);
                renderVideoThread.Name = "представление видео для " + conParams.ip;
                renderVideoThread.Start();

                if (streamInfo.AudioFormat != StreamFormat.NONE)
                {
                    incomingAudioQueue = new Queue<CoreFrame>(incomingQueueCapacity);
                    incomingAudioVacantFrameQueue = new Queue<CoreFrame>(incomingQueueCapacity);
                    incomingAudioSemaphore = new Semaphore(0, 50);
                    avParameters = streamInfo.GetStreamParameters();
                    audioDecoder = AudioDecoderFactory.CreateAudioDecoder(streamInfo, avParameters);
                    decodeAudioThread = new Thread(DecodeAndRenderAudio);
                    decodeAudioThread.Name = "декодирование и воспроизведение аудио для " + conParams.ip;
                    decodeAudioThread.Start();
                }

                osdSettings = new GroundOsdSettings(textOverlay, streamInfo);
            }
            catch (Exception exc)
            {
                // A half-built player is disposed so started threads stop; thread aborts pass
                // through as they are, anything else is wrapped in VideoPlayerInitException.
                Dispose();
                if (exc is ThreadAbortException)
                {
                    throw exc;
                }
                throw new VideoPlayerInitException(conParams, exc);
            }
        }
        
        /// <summary>
        /// Maps the crop flag to Crop or Field and delegates to the main constructor.
        /// </summary>
        public GroundPlayer(ConString conParams, StreamInfo streamInfo, bool isAudioOn, bool IsImageCropEnabled = false,
            IAMTextOverlay textOverlay = null, bool isDecoderNeed = true, bool isScrollMouseEventNeed = true, 
            bool isGopGroupSizeControlled = false)
            : this(conParams, streamInfo, isAudioOn, IsImageCropEnabled ? ImageCrop.Crop : ImageCrop.Field,
                  textOverlay, isDecoderNeed, isScrollMouseEventNeed, isGopGroupSizeControlled)
        {
        }
        
        /// <summary>
        /// HI264 streams get a HiVideoDecoder; any other format except NONE gets a VideoDecoder57
        /// built with the stream's codec extra data and subscribed to SrcSizeChanged; NONE throws
        /// MediaFormatNotSupportedException. Both decoders are sized from the current resolution
        /// and dstPixelFormat.
        /// </summary>
        private void CreateVideoDecoder(StreamInfo streamInfo)
        {
            if (streamInfo.VideoFormat == StreamFormat.HI264)
            {
                videoDecoder = new HiVideoDecoder(streamInfo.VideoFormat, resolution.Width,
                    resolution.Height, dstPixelFormat);
                DebugLoggingVideoDecoderCreation();
                return;
            }
            if (streamInfo.VideoFormat != StreamFormat.NONE)
            {
                videoDecoder = new VideoDecoder57(streamInfo.VideoFormat, resolution.Width,
                    resolution.Height, dstPixelFormat, streamInfo.VideoCodecExtraData)
                    { IsActualResolutionVariable =isActualResolutionVariable};
                DebugLoggingVideoDecoderCreation();
                videoDecoder.SrcSizeChanged -= videoDecoder_SrcSizeChanged;
                videoDecoder.SrcSizeChanged += videoDecoder_SrcSizeChanged;
                return;
            }
            throw new MediaFormatNotSupportedException(streamInfo.VideoFormat.ToString());
        }

        /// <summary>
        /// Static across all players and advanced only while debug logging is enabled, so they
        /// count decoders created and disposed during debug logging.
        /// </summary>
        private static long debugLogDecodersCreatedNum = 0;
        private static long debugLogDecodersDisposedNum = 0;
        private static void DebugLoggingVideoDecoderCreation()
        {
            if (log.IsDebugEnabled)
            {
                debugLogDecodersCreatedNum++;
                log.Debug(string.Format("total created decoders - {0}", debugLogDecodersCreatedNum));
            }
        }

        /// <summary>
        /// Moves the player to a new window handle: handlers leave the old control, join the new
        /// one, the display is pointed at the handle, and the transform is rebuilt. A first attach
        /// (no earlier control, non-zero handle) gets a full reset; a later one reruns the resize
        /// logic, on the control's thread, only when the client size differs from the old
        /// control's. Errors mark the player failed and are published.
        /// </summary>
        protected override void SetPlayWndInvoke(IntPtr handle)
        {
            try
            {
                bool isSetPlayWindow = parentControl == null && handle != IntPtr.Zero;
                if (parentControl != null)
                {
                    parentControl.Resize -= parentControl_Resize;
                    if (isScrollMouseEventNeed)
                    {
                        parentControl.MouseWheel -= videoControl_MouseWheel;
                    }
                    parentControl.MouseMove -= videoControl_MouseMove;
                    parentControl.MouseDown -= videoControl_MouseDown;
                    parentControl.MouseUp -= videoControl_MouseUp;
                    parentControl.MouseLeave -= videoControl_MouseUp;
                    prevParentControlSize = parentControl.ClientSize;
                }
                parentControlHandle = handle;
                // Control.FromHandle gives null when the handle belongs to no WinForms control;
                // the display still receives the handle, but no mouse or resize handling is
                // attached.
                parentControl = Control.FromHandle(handle);
                if (videoDisplay != null)
                {
                    videoDisplay.SetDisplayControl(handle);
                }
                if (parentControl != null)
                {
                    parentControl.Resize += parentControl_Resize;
                    if (isScrollMouseEventNeed)
                    {
                        parentControl.MouseWheel += videoControl_MouseWheel;
                    }
                    parentControl.MouseMove += videoControl_MouseMove;
                    parentControl.MouseDown += videoControl_MouseDown;
                    parentControl.MouseUp += videoControl_MouseUp;
                    parentControl.MouseLeave += videoControl_MouseUp;
                    // The pixel format is chosen before the transform below, since
                    // SetDisplayedArea passes it to the scaler.
                    UpdateDstPixelFormatValue();
                    if (isSetPlayWindow)
                    {
                        SetBaseTransformParams();
                    }
                    else if (prevParentControlSize != parentControl.ClientSize)
                    {
                        if (parentControl.InvokeRequired)
                        {
                            parentControl.Invoke(
                                new EventHandler(parentControl_Resize),
                                new object[] {parentControl, null});
                        }
                        else
                        {
                            parentControl_Resize(parentControl, null);
                        }
                    }
                }
                // Audio output is set up only once a real handle is attached.
                if (streamInfo.AudioFormat != StreamFormat.NONE && handle != IntPtr.Zero)
                {
                    AudioDisplayCreate();
                }

                if (parentControl != null)
                {
                    OnControlSizeChanged(parentControl.ClientSize);
                }
            }
            catch (Exception exc)
            {
                OnPlayerFailed();
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Takes the index of the first screen in Screen.AllScreens that overlaps the control's
        /// screen rectangle and uses that display's pixel format; if no screen overlaps, the
        /// current format stays.
        /// </summary>
        private void UpdateDstPixelFormatValue()
        {
            int displayId = 0;
            bool isFind = false;
            Rectangle region = parentControl.RectangleToScreen(parentControl.ClientRectangle);
            foreach (Screen sr in Screen.AllScreens)
            {
                if (sr.Bounds.IntersectsWith(region))
                {
                    isFind = true;
                    break;
                }
                displayId++;
            }
            if (!isFind)
            {
                return;
            }
            CommonPixelFormat newDstPixelFormat = RGBDisplay.GetDisplayPixelFormat(displayId);
            if (newDstPixelFormat != dstPixelFormat)
            {
                dstPixelFormat = newDstPixelFormat;
            }
        }

        /// <summary>
        /// Adapts the transform to a new control or picture size while keeping the user's zoom: the
        /// scale is raised to the new minimum if needed, and the shown area shifts by half its
        /// change in size so its centre stays put. Example: at scale 2 a control growing from 800
        /// to 1000 pixels wide shows 500 instead of 400 picture pixels, so X moves by (400 − 500) /
        /// 2 = −50 before CheckLimits.
        /// </summary>
        public void UpdateTransformParam()
        {
            if (parentControl != null && !OverlayResolution.IsEmpty)
            {
                minScale = imageMode == ImageCrop.FULL_FRAME ? BaseDisplay.CalculatePictureScaleInscribed(OverlayResolution,
                    parentControl.ClientSize.Width, parentControl.ClientSize.Height) : BaseDisplay.CalculatePictureScaleWithoutCrop(
                    OverlayResolution, parentControl.ClientSize.Width, parentControl.ClientSize.Height);
                defaultScale = BaseDisplay.CalculateBasePictureScale(OverlayResolution,
                    parentControl.ClientSize.Width, parentControl.ClientSize.Height, imageMode);
                if (scale.Width < minScale.Width)
                {
                    scale.Width = minScale.Width;
                }
                if (scale.Height < minScale.Height)
                {
                    scale.Height = minScale.Height;
                }
                SizeF displayedAreaSize = CalcDisplayAreaSize(OverlayResolution.Width, overlayResolution.Height,
                    parentControl.ClientSize.Width, parentControl.ClientSize.Height, scale);

                // Without a previous size there is no centre to keep, and only the clamp applies.
                if (!prevParentControlSize.IsEmpty)
                {
                    SizeF oldDisplayedAreaSize = CalcDisplayAreaSize(OverlayResolution.Width, OverlayResolution.Height,
                        prevParentControlSize.Width, prevParentControlSize.Height, scale);
                    dAreaLocation.X += (oldDisplayedAreaSize.Width - displayedAreaSize.Width) / 2;
                    dAreaLocation.Y += (oldDisplayedAreaSize.Height - displayedAreaSize.Height) / 2;
                }
                dAreaLocation = CheckLimits(OverlayResolution, displayedAreaSize, dAreaLocation);
                RectangleF r = new RectangleF(dAreaLocation, displayedAreaSize);
                SetDisplayedArea(r);
            }
        }

        public delegate void ControlSizeChangedHandler(object sender, Size controlsize);


        public event ControlSizeChangedHandler ControlSizeChanged;

        /// <summary>
        /// Raised after each resize handled here and at the end of SetPlayWndInvoke, with the
        /// control's client size.
        /// </summary>
        protected virtual void OnControlSizeChanged(Size controlSize)
        {
            if (ControlSizeChanged != null)
            {
                ControlSizeChanged(this, controlSize);
            }
        }

        /// <summary>
        /// Refits at default zoom, otherwise keeps the zoom; prevParentControlSize is updated only
        /// afterwards because UpdateTransformParam needs the old size. Failures show the whole
        /// picture and are published as VideoPlayerParamsSettingException.
        /// </summary>
        protected override void parentControl_Resize(Object sender, EventArgs e)
        {
            try
            {
                if (parentControl == null || videoDisplay == null)
                {
                    return;
                }
                if (IsScaleDefault())
                {
                    SetBaseTransformParams();
                }
                else
                {
                    UpdateTransformParam();
                }
                prevParentControlSize = parentControl.ClientSize;
                OnControlSizeChanged(parentControl.ClientSize);
            }
            catch (Exception exc)
            {
                ShowAllPicture();
                ExceptionManager.Publish(new VideoPlayerParamsSettingException("Parent control size", exc));
            }
        }
        
        /// <summary>
        /// Raised by VideoDecoder57 when its source size changes: stores a copy as the decoded
        /// resolution and copies the new representation into streamInfo's resolution.
        /// </summary>
        protected void videoDecoder_SrcSizeChanged(object sender, VideoResolutionChangeEventArgs e)
        {
            resolution = (VideoResolution)e.Resolution.Clone();
            if (streamInfo != null)
            {
                streamInfo.Resolution.Representation = e.Resolution.Representation;
            }
        }

        /// <summary>
        /// Binds audio output to the application's main form handle, or else to the form containing
        /// the control; with neither, MainFormHandleMissingException is raised. An existing
        /// renderer is moved to the handle, a new one starts at maximum volume, and any failure is
        /// published as AudioPlayerInitException instead of stopping the player.
        /// </summary>
        private void AudioDisplayCreate()
        {
            try 
            {
                IntPtr mainFormHandle = ApplicationEnviroment.ApplicationEnviroment.MainFormHandle;
                if (mainFormHandle == IntPtr.Zero && parentControl != null)
                {
                    mainFormHandle = parentControl.FindForm().Handle;
                }
                if (mainFormHandle != IntPtr.Zero)
                {
                    if (audioRenderer != null)
                    {
                        audioRenderer.SetPlayWnd(mainFormHandle);
                    }
                    else
                    {
                        audioRenderer = AudioDirectRenderer.GetInstance(mainFormHandle);
                        audioRenderer.Volume = audioRenderer.VolumeMax;
                    }
                }
                else
                {
                    throw new MainFormHandleMissingException();
                }
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(new AudioPlayerInitException(exc));
            }
        }

        /// <summary>
        /// Restarts playback from a clean state: waits up to 100 ms for each queue gate and, when
        /// it gets it, empties that queue; a gate that stays busy leaves its queue as it is. The
        /// flags reset here make playback begin again at a key frame.
        /// </summary>
        public override void Start()
        {
            if (isIncomingVideoQueueFree.WaitOne(100, false))
            {
                try
                {
                    // Passing the current count keeps ClearIncomingQueues removing until at least
                    // that many frames are gone, which empties the queue apart from a VideoHead
                    // frame that is put back.
                    ClearIncomingQueues(incomingVideoQueue.Count);
                }
                finally
                {
                    isIncomingVideoQueueFree.Set();
                    isIntraFrameReceived = false;
                    isIncomingQueueEmptyAfterClear = true;
                }
            }
            if (isIncomingAudioQueueFree.WaitOne(100, false))
            {
                try
                {
                    // Audio frames are disposed here rather than returned to the pool.
                    ClearIncomingAudioQueueAndDisposeAllFrames();
                }
                finally
                {
                    isIncomingAudioQueueFree.Set();
                }
            }
            base.Start();
        }

        /// <summary>
        /// Entry point for incoming frames, called on the source's thread. It drops frames when
        /// stopped, outside Play status or not a BaseFrame, learns GOP length and frame duration,
        /// filters frames after a clear, and queues recycled frame objects filled from them. Gate
        /// waits are short (40 ms video, 5 ms audio), so a busy queue costs the frame rather than
        /// delaying the source.
        /// </summary>
        public override void PlayFrame(object nativeFrame)
        {
            if (isGeneralStop)
            {
                return;
            }

            if (_status != PlayerStatus.Play)
            {
                return;
            }

            BaseFrame frame = nativeFrame as BaseFrame;
            if (frame == null)
            {
                return;
            }

            if (frame.VideoFormat == StreamFormat.H264_BFRAME || frame.Type == FrameType.VideoI || frame.Type == FrameType.VideoP)
            {
                if (referenceGopGroupSize == 0)
                {
                    if (frame.Type == FrameType.VideoI)
                    {
                        if (gopGroupCalculator[0] > 0 && !gopGroupCalculator.Any(c => c != gopGroupCalculator[0]))
                        {
                            referenceGopGroupSize = gopGroupCalculator[0];
                            if (log.IsDebugEnabled)
                            {
                                log.Debug(string.Format("Для камеры {0}:{1} рассчитан эталонный размер gop-группы: {2}",
                                    conParams.ip, conParams.port, referenceGopGroupSize));
                            }
                        }
                        else
                        {
                            for (int i = gopGroupCalculator.Length - 1; i > 0; i--)
                            {
                                gopGroupCalculator[i] = gopGroupCalculator[i - 1];
                            }
                        }
                        gopGroupCalculator[0] = 1;
                    }
                    else
                    {
                        gopGroupCalculator[0]++;
                    }
                }

                // The first counted frame only records its timestamp. Ten identical consecutive
                // differences, for example 40 each, fix the reference at 40; any different
                // difference breaks the run.
                if (referenceVideoFrameDuration == 0)
                {
                    if (previousTimestamp > 0)
                    {
                        videoFrameDurationCalculator[0] = frame.TimeStamp - previousTimestamp;
                        if (!videoFrameDurationCalculator.Any(c => c != videoFrameDurationCalculator[0]))
                        {
                            referenceVideoFrameDuration = videoFrameDurationCalculator[0];
                            if (log.IsDebugEnabled)
                            {
                                log.Debug(string.Format("Для камеры {0}:{1} рассчитана эталонная продолжительность видеофрейма: {2}",
                                    conParams.ip, conParams.port, referenceVideoFrameDuration));
                            }
                        }
                        else
                        {
                            for (int i = videoFrameDurationCalculator.Length - 1; i > 0; i--)
                            {
                                videoFrameDurationCalculator[i] = videoFrameDurationCalculator[i - 1];
                            }
                        }
                    }
                    previousTimestamp = frame.TimeStamp;
                }
            }

            // After a clear, I, VideoHead, ONLYREFERENCEDVIDEOB and H264_BFRAME-format frames are
            // let through and end the filtering; all others, audio included, are dropped while it
            // lasts. Without a decoder nothing is filtered.
            bool isSkippableFrameType = frame.Type != FrameType.VideoI && frame.Type != FrameType.VideoHead &&
                frame.Type != FrameType.ONLYREFERENCEDVIDEOB;
            bool isSkippableFrameFormat = frame.VideoFormat != StreamFormat.H264_BFRAME;
            if (videoDecoder != null)
            {
                if (isIncomingQueueEmptyAfterClear && isSkippableFrameFormat && isSkippableFrameType)
                {
                    return;
                }
                isIncomingQueueEmptyAfterClear = false;
            }

            // VideoHead and ONLYREFERENCEDVIDEOB frames go into the video queue even when IsVideo
            // is false, so DecodeVideo sees stream headers in order with the pictures.
            if (frame.IsVideo  || frame.Type == FrameType.VideoHead || frame.Type == FrameType.ONLYREFERENCEDVIDEOB)
            {
                if (isIncomingVideoQueueFree.WaitOne(40, false))
                {
                    try
                    {
                        CoreFrame incomingVideoFrame = GetVacantIncomingVideoFrame();
                        incomingVideoFrame.Fill(frame, false);
                        incomingVideoFrame.FrameTime = frame.FrameTime;
                        lock (incomingVideoQueue)
                        {
                            incomingVideoQueue.Enqueue(incomingVideoFrame);
                        }
                        // Release follows the enqueue, so DecodeVideo finds the frame when it
                        // wakes for it.
                        incomingVideoSemaphore.Release();
                    }
                    catch (ThreadAbortException exc)
                    {
                        throw exc;
                    }
                    catch (Exception exc)
                    {
                        throw new VideoFrameIncomingException(conParams, exc);
                    }
                    finally 
                    {
                        isIncomingVideoQueueFree.Set();
                    }
                }
            }
            // Audio is queued only while audio is on and an audio queue exists; frames that miss
            // the 5 ms gate are lost.
            if (isAudioOn && frame.IsAudio && incomingAudioQueue != null)
            {
                if (isIncomingAudioQueueFree.WaitOne(5, false))
                {
                    try
                    {
                        CoreFrame incomingAudioFrame = GetVacantIncomingAudioFrame();
                        incomingAudioFrame.Fill(frame, false);
                        lock (incomingAudioQueue)
                        {
                            incomingAudioQueue.Enqueue(incomingAudioFrame);
                        }
                        incomingAudioSemaphore.Release();
                    }
                    catch (ThreadAbortException exc)
                    {
                        throw exc;
                    }
                    catch (Exception exc)
                    {
                        throw new AudioFrameIncomingException(conParams, exc);
                    }
                    finally
                    {
                        isIncomingAudioQueueFree.Set();
                    }
                }
            }
        }

        protected CoreFrame GetVacantIncomingVideoFrame()
        {
            lock (incomingVideoVacantFrameQueue)
            {
                if (incomingVideoVacantFrameQueue.Count > 0)
                {
                    return incomingVideoVacantFrameQueue.Dequeue();
                }
            }
            lock (incomingVideoQueue)
            {
                if (incomingVideoQueue.Count < incomingQueueCapacity)
                {
                    return new CoreFrame();
                }

                // Called while this thread holds the queue lock; Monitor locks are re-entrant, so
                // ClearIncomingQueues can take it again.
                ClearIncomingQueues(1);

                lock (incomingVideoVacantFrameQueue)
                {
                    return incomingVideoVacantFrameQueue.Dequeue();
                }
            }
        }

        protected void SetVacantIncomingVideoFrame(CoreFrame frame)
        {
            lock (incomingVideoVacantFrameQueue)
            {
                incomingVideoVacantFrameQueue.Enqueue(frame);
            }
        }

        /// <summary>
        /// Audio has no capacity limit here: without a recycled frame a new one is always made.
        /// </summary>
        protected CoreFrame GetVacantIncomingAudioFrame()
        {
            lock (incomingAudioVacantFrameQueue)
            {
                if (incomingAudioVacantFrameQueue.Count > 0)
                {
                    return incomingAudioVacantFrameQueue.Dequeue();
                }
            }
            return new CoreFrame();
        }

        protected void SetVacantIncomingAudioFrame(CoreFrame frame)
        {
            lock (incomingAudioVacantFrameQueue)
            {
                incomingAudioVacantFrameQueue.Enqueue(frame);
            }
        }

        private void ClearIncomingQueues(int removableFrameCount)
        {
            DateTime videoFrameTime = DateTime.MinValue;
            int removedFrames = 0;

            // Процесс 1 - очистка видеоочерди
            try 
            {
                lock (incomingVideoQueue)
                {
                    // 1.1 - очистка видеоочерди от видеофреймов
                    if (incomingVideoQueue.Count == 0)
                    {
                        return;
                    }
                    isIntraFrameReceived = false;
                    CoreFrame audioFrame = null;
                    while (incomingVideoQueue.Count > 0)
                    {
                        CoreFrame removableVideoFrame = incomingVideoQueue.Dequeue();
                        videoFrameTime = removableVideoFrame.FrameTime;

                        // VideoHead frames are neither recycled nor counted; the one held in
                        // audioFrame is put back after the loop.
                        if (removableVideoFrame.Type != FrameType.VideoHead)
                        {
                            SetVacantIncomingVideoFrame(removableVideoFrame);
                            removedFrames++;
                        }
                        else
                        {
                            audioFrame = removableVideoFrame;
                        }

                        // One semaphore count is taken back per removed frame so DecodeVideo's
                        // count keeps matching the queue.
                        incomingVideoSemaphore.WaitOne(0, false);

                        if (removableVideoFrame.Type == FrameType.VideoI && removedFrames >= removableFrameCount)
                        {
                            break;
                        }
                    }
                    // True only if everything was removed, which makes PlayFrame filter frames
                    // until a starting frame arrives.
                    isIncomingQueueEmptyAfterClear = incomingVideoQueue.Count == 0;

                    // 1.2. - сохранение в очереди информационного фрейма
                    if (audioFrame != null)
                    {
                        incomingVideoQueue.Enqueue(audioFrame);
                        incomingVideoSemaphore.Release();
                    }
                    else
                    {
                        isResetVideoDecoderNeed = true;
                    }
                }
            }
            catch (ThreadAbortException exc)
            {
                throw exc;
            }
            catch (Exception exc)
            {
                throw new InputVideoQueueClearException(exc);
            }

            // Процесс 2 - очистка аудиоочереди
            if (incomingAudioQueue != null)
            {
                // If the audio gate is not free within 100 ms, audio is left untouched.
                if (isIncomingAudioQueueFree.WaitOne(100, false))
                {
                    try
                    {
                        // 2.1 - очистка аудиоочереди до момента removableVideoFrame
                        lock (incomingAudioQueue)
                        {
                            while (incomingAudioQueue.Count > 0)
                            {
                                CoreFrame removableAudioFrame = incomingAudioQueue.Peek();
                                // Audio frames up to and including the time of the last removed
                                // video frame are dropped, keeping the two queues close in time.
                                if (removableAudioFrame.FrameTime > videoFrameTime)
                                {
                                    break;
                                }
                                removableAudioFrame = incomingAudioQueue.Dequeue();
                                SetVacantIncomingAudioFrame(removableAudioFrame);
                            }
                        }
                    }
                    catch (ThreadAbortException exc)
                    {
                        throw exc;
                    }
                    catch (Exception exc)
                    {
                        throw new InputAudioQueueClearException(exc);
                    }
                    finally
                    {
                        isIncomingAudioQueueFree.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the size the resizer scales from, read in SetDisplayedArea; empty or unchanged
        /// sizes are ignored. With a resizer and initResizer true the transform is rebuilt at once,
        /// refitting at default zoom or keeping the zoom otherwise.
        /// </summary>
        public void SetSrcSizeForResizer(Size max, bool initResizer = true)
        {
            if (!max.IsEmpty && srcSizeForResizer != max)
            {
                srcSizeForResizer = max;
                if (imageResizerAndConverter != null && initResizer)
                {
                    if (IsScaleDefault())
                    {
                        SetBaseTransformParams();
                    }
                    else
                    {
                        UpdateTransformParam();
                    }
                }
            }
        }
        
        /// <summary>
        /// Video worker thread: each semaphore count stands for one queued frame. The 500 ms
        /// timeout lets the loop notice isGeneralStop. A frame taken from the queue always returns
        /// to the vacant pool in finally, also after continue, and every exception except a thread
        /// abort is published so the loop keeps running.
        /// </summary>
        private void DecodeVideo()
        {
            CoreFrame incomingVideoFrame;
            int lenDec = 0;
            IntPtr framePtr = IntPtr.Zero;
            int substandardGopGroupNum = 0;
            while (!isGeneralStop)
            {
                if (incomingVideoSemaphore.WaitOne(500, false))
                {
                    incomingVideoFrame = null;
                    try
                    {
                        if (isGeneralStop)
                        {
                            continue;
                        }

                        int frameSize = 0;

                        lock (incomingVideoQueue)
                        {
                            if (incomingVideoQueue.Count > 0)
                            {
                                incomingVideoFrame = incomingVideoQueue.Dequeue();
                            }
                        }
                        // Raw-picture path used without a decoder: a frame whose width matches the
                        // resizer output and whose height matches or is one less is queued as is;
                        // any other is resized and converted first. PutFrameToDecodeQueue copies
                        // the pixels, so recycling the incoming frame afterwards leaves the queued
                        // copy intact.
                        if (incomingVideoFrame != null && incomingVideoFrame.VideoFormat == StreamFormat.H264_BFRAME)
                        {
                            if (imageResizerAndConverter == null)
                            {
                                break;
                            }
                            lock (videoDecoderLock)
                            {
                                if (incomingVideoFrame.FrameResolution?.Width == imageResizerAndConverter.DstSize.Width &&
                                    (incomingVideoFrame.FrameResolution?.Height == imageResizerAndConverter.DstSize.Height ||
                                    incomingVideoFrame.FrameResolution?.Height + 1 == imageResizerAndConverter.DstSize.Height))
                                {
                                    
                                    PutFrameToDecodeQueue(incomingVideoFrame.Length, incomingVideoFrame.ContentPtr,
                                        incomingVideoFrame.Stride);
                                    continue;
                                }
                                PlanarImage resizedImage = imageResizerAndConverter.ResizeAndConvert(
                                    new PlanarImage(incomingVideoFrame.ContentPtr, incomingVideoFrame.Stride));
                                PutFrameToDecodeQueue(resizedImage.Stride[0] * imageResizerAndConverter.DstSize.Height,
                                    resizedImage.Ptr[0], resizedImage.Stride[0]);
                            }
                            continue;
                        }

                        // A VideoHead frame announces stream parameters. When the resolution
                        // differs from the stream's, an HI264 decoder, built from the resolution's
                        // width and height, is disposed and recreated; other decoders are reset
                        // and report a new overlay resolution, and the transform is refitted.
                        // Audio is reset too, and any pending decoder reset counts as done.
                        if (incomingVideoFrame != null && incomingVideoFrame.Type == FrameType.VideoHead)
                        {
                            bool isResolutionChanged = resolution != streamInfo.Resolution;
                            lock (videoDecoderLock)
                            {
                                if (isResolutionChanged)
                                {
                                    resolution.Representation = streamInfo.Resolution.Representation;
                                    IsActualResolutionVariable = true;
                                }
                                if (videoDecoder != null)
                                {
                                    if (isResolutionChanged && streamInfo.VideoFormat == StreamFormat.HI264)
                                    {
                                        videoDecoder.Dispose();
                                        CreateVideoDecoder(streamInfo);
                                    }
                                    else
                                    {
                                        videoDecoder.Reset();
                                    }
                                }
                            }
                            if (videoDecoder != null && isResolutionChanged)
                            {
                                if (!(videoDecoder is HiVideoDecoder))
                                {
                                    OverlayResolution = (VideoResolution)videoDecoder.OverlayResolution.Clone();
                                }
                                SetBaseTransformParams();
                            }
                            if (audioRenderer != null)
                            {
                                audioRenderer.Reset();
                            }
                            isResetVideoDecoderNeed = false;
                            continue;
                        }

                        if (incomingVideoFrame != null)
                        {
                            if (isIntraFrameReceived || incomingVideoFrame.Type == FrameType.VideoI ||
                                incomingVideoFrame.Type == FrameType.ONLYREFERENCEDVIDEOB)
                            {
                                FrameType frameType = incomingVideoFrame.Type;
                                frameSize = incomingVideoFrame.Length;
                                if (frameType == FrameType.VideoI)
                                {
                                    isIntraFrameReceived = true;
                                }
                            }
                        }

                        if (frameSize != 0)
                        {
                            lock (videoDecoderLock)
                            {
                                lock (incomingVideoFrame)
                                {
                                    if (isGopGroupSizeControlled && referenceGopGroupSize > 0 && referenceVideoFrameDuration > 0)
                                    {
                                        if (incomingVideoFrame.Type == FrameType.VideoI)
                                        {
                                            if (substandardGopGroupNum > 0 && substandardGopGroupNum < referenceGopGroupSize)
                                            {
                                                isResetVideoDecoderNeed = true;
                                            }
                                            substandardGopGroupNum = 1;
                                        }
                                        else if (previousTimestamp > 0 && (incomingVideoFrame.TimeStamp - previousTimestamp) > (
                                            referenceVideoFrameDuration * referenceGopGroupSize))
                                        {
                                            previousTimestamp = incomingVideoFrame.TimeStamp;
                                            isResetVideoDecoderNeed = true;
                                        }
                                        else
                                        {
                                            substandardGopGroupNum++;
                                            if (substandardGopGroupNum == referenceGopGroupSize + 1)
                                            {
                                                isResetVideoDecoderNeed = true;
                                            }
                                            if (substandardGopGroupNum > referenceGopGroupSize)
                                            {
                                                previousTimestamp = incomingVideoFrame.TimeStamp;
                                                continue;
                                            }
                                        }
                                    }

                                    if (isResetVideoDecoderNeed)
                                    {
                                        if (incomingVideoFrame.Type == FrameType.VideoI)
                                        {
                                            if (videoDecoder != null)
                                            {
                                                videoDecoder.Reset();
                                            }
                                            if (audioRenderer != null)
                                            {
                                                audioRenderer.Reset();
                                            }
                                            isResetVideoDecoderNeed = false;
                                        }
                                        else
                                        {
                                            previousTimestamp = incomingVideoFrame.TimeStamp;
                                            continue;
                                        }
                                    }

                                    framePtr = IntPtr.Zero;
                                    if (videoDecoder != null)
                                    {
                                        // Decoding runs under videoDecoderLock and the frame's own
                                        // lock, returning a pointer to the decoder's scaled output
                                        // and its length.
                                        framePtr = videoDecoder.DecodeFrameToPtr(incomingVideoFrame.ContentPtr,
                                            frameSize, incomingVideoFrame.Type == FrameType.VideoI, out lenDec);
                                    }
                                }

                                if (framePtr != IntPtr.Zero && lenDec > 0)
                                {
                                    VideoResolution videoResolution = null;
                                    if (videoDecoder != null)
                                    {
                                        videoResolution = videoDecoder.OverlayResolution;
                                    }
                                    // When the decoder reports a new overlay resolution and
                                    // isOverlayResolutionForceSet is not set, the transform is
                                    // rebuilt and this frame is dropped, since it was scaled for
                                    // the old geometry.
                                    if (!isOverlayResolutionForceSet && videoResolution != null &&
                                        overlayResolution != videoResolution)
                                    {
                                        OverlayResolution = (VideoResolution)videoResolution.Clone();
                                        try
                                        {
                                            if (IsScaleDefault())
                                            {
                                                SetBaseTransformParams();
                                            }
                                            else
                                            {
                                                UpdateTransformParam();
                                            }
                                            continue;
                                        }
                                        catch (Exception)
                                        {
                                            ShowAllPicture();
                                            throw;
                                        }
                                    }
                                    int dstStride = 0;
                                    if (videoDecoder != null)
                                    {
                                        dstStride = videoDecoder.Dst_Stride;
                                    }
                                    // The decoder's destination stride becomes the line size the
                                    // renderer and display use.
                                    PutFrameToDecodeQueue(lenDec, framePtr, dstStride);
                                }
                            }
                        }
                        
                    }
                    catch (ThreadAbortException)
                    {
                        return;
                    }
                    catch (Exception exc)
                    {
                        ExceptionManager.Publish(
                            new DeviceVideoFrameDecodingException(conParams, exc));
                    }
                    finally 
                    {
                        if (incomingVideoFrame != null)
                        {
                            SetVacantIncomingVideoFrame(incomingVideoFrame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a picture into a recycled DecodedFrame, stamps it with the current overlay
        /// resolution, queues it and wakes RenderVideo; after the copy the source buffer is no
        /// longer needed.
        /// </summary>
        private void PutFrameToDecodeQueue(int decodedFrameSize, IntPtr frame_ptr, int dstStride)
        {
            DecodedFrame frame = GetVacantDecodedFrame();
            frame.Fill(frame_ptr, dstStride, decodedFrameSize);

            frame.OverlayResolution = (VideoResolution)overlayResolution.Clone();
            lock (decodeVideoQueue)
            {
                decodeVideoQueue.Enqueue(frame);
            }
            commandRenderVideoSemaphore.Release();
        }

        /// <summary>
        /// Render worker thread: takes the oldest decoded frame, lets overlay hooks draw on it and
        /// shows it. Frames that arrive while invisible or without a control are discarded but
        /// still returned to the pool in finally.
        /// </summary>
        private void RenderVideo()
        {
            while (!isGeneralStop)
            {
                if (commandRenderVideoSemaphore.WaitOne(500, false))
                {
                    DecodedFrame frame = null;
                    try
                    {
                        if (isGeneralStop) {
                            continue;
                        }

                        lock (decodeVideoQueue)
                        {
                            if (decodeVideoQueue.Count > 0)
                            {
                                frame = decodeVideoQueue.Dequeue();
                            }
                        }

                        if (frame == null)
                        {
                            continue;
                        }

                        if (!isVisible || parentControl == null)
                        {
                            continue;
                        }

                        lock (frame)
                        {
                            try
                            {
                                Size destinationSize, scrSize;
                                Rectangle displayedArea;
                                // Sizes for the overlay event come from the decoder's scaler, else
                                // from the resizer, else the control; without a decoder the whole
                                // frame counts as the shown area.
                                if (videoDecoder != null)
                                {
                                    destinationSize = new Size(videoDecoder.DstWidth, videoDecoder.DstHeight);
                                    scrSize = new Size(videoDecoder.SrcWidth, videoDecoder.SrcHeight);
                                    displayedArea = new Rectangle(videoDecoder.DisplayedAreaLocation,
                                        videoDecoder.DisplayedAreaSize);
                                }
                                else
                                {
                                    if (imageResizerAndConverter != null)
                                    {
                                        destinationSize = imageResizerAndConverter.DstSize;
                                        scrSize = imageResizerAndConverter.SrcSize;
                                    }
                                    else
                                    {
                                        destinationSize = parentControl.ClientSize;
                                        scrSize = destinationSize;
                                    }
                                    displayedArea = new Rectangle(0, 0, destinationSize.Width, destinationSize.Height);
                                }

                                PackedImage img = new PackedImage(frame.ContentPtr, frame.Content_Linesize[0]);
                                // Standard titles are set, subscribers may post-process the image,
                                // then titles are drawn, all on an image wrapping the frame's
                                // buffer before it is shown; an overlay failure is published but
                                // the frame is still shown.
                                using(PostprocessImageEventArgs args = new PostprocessImageEventArgs(img, destinationSize, PixelFormat.Format32bppPArgb,
                                    scrSize, displayedArea))
                                {
                                    SetStandardTitles(args);
                                    OnPostprocessImage(args);
                                    DrawTitles(args);
                                }
                            }
                            catch (ThreadAbortException)
                            {
                                return;
                            }
                            catch (Exception exc)
                            {
                                ExceptionManager.Publish(new VideoDisplay.OSDShowException(exc));
                            }

                            if (videoDisplay != null)
                            {
                                // DataSize is the buffer's allocated size, which can be larger
                                // than the latest picture.
                                videoDisplay.ShowFrame(frame.Content_Ptr[0], frame.DataSize,
                                    frame.Content_Linesize[0]);
                            }
                        }
                        displayedFramesCount++;
                    }
                    catch (ThreadAbortException)
                    {
                        return;
                    }
                    catch (Exception exc)
                    {
                        ExceptionManager.Publish(new VideoFramePlayException(conParams, exc));
                    }
                    finally
                    {
                        if (frame != null)
                        {
                            SetVacantDecodedFrame(frame);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Audio worker thread: each semaphore count stands for one queued frame. Frames are
        /// decoded and played only while audio is on and the player is visible; otherwise they are
        /// taken and dropped. Without an audio decoder the bytes are played as they come, copied
        /// from the native pointer or the managed array. Exceptions go through a
        /// SameTypeExceptionHandler set up with a five-minute span.
        /// </summary>
        private void DecodeAndRenderAudio()
        {
            CoreFrame incomingAudioFrame;
            // Output buffer reused across frames; it grows here for pass-through audio, and the
            // decoder receives it by ref.
            byte[] decodeAudioBuffer = new byte[1];
            SameTypeExceptionHandler exceptionHandler = new SameTypeExceptionHandler(
                SameTypeExceptionHandlerFlags.NONE, TimeSpan.FromMinutes(5));
            while (!isGeneralStop)
            {
                if (incomingAudioSemaphore.WaitOne(500, false))
                {
                    incomingAudioFrame = null;
                    try
                    {
                        if (isGeneralStop)
                        {
                            continue;
                        }
                        // Decoding and playback run while holding the audio queue lock, so an
                        // audio enqueue in PlayFrame waits for them.
                        lock (incomingAudioQueue)
                        {
                            if (incomingAudioQueue.Count > 0)
                            {
                                incomingAudioFrame = incomingAudioQueue.Dequeue();
                                if (isAudioOn && isVisible)
                                {
                                    int lenDec = 0;
                                    if (audioDecoder != null)
                                    {
                                        if (incomingAudioFrame.ContentPtr != IntPtr.Zero)
                                        {
                                            lenDec = audioDecoder.DecodeFrame(incomingAudioFrame.ContentPtr,
                                                incomingAudioFrame.Length, ref decodeAudioBuffer);
                                        }
                                        else
                                        {
                                            lenDec = audioDecoder.DecodeFrame(incomingAudioFrame.Content,
                                                incomingAudioFrame.Length, ref decodeAudioBuffer, 0);
                                        }
                                    }
                                    else
                                    {
                                        if (decodeAudioBuffer.Length < incomingAudioFrame.Length)
                                        {
                                            decodeAudioBuffer = new byte[incomingAudioFrame.Length];
                                        }
                                        if (incomingAudioFrame.ContentPtr != IntPtr.Zero)
                                        {
                                            System.Runtime.InteropServices.Marshal.Copy(incomingAudioFrame.ContentPtr,
                                                decodeAudioBuffer, 0, incomingAudioFrame.Length);
                                        }
                                        else
                                        {
                                            Buffer.BlockCopy(incomingAudioFrame.Content, 0, decodeAudioBuffer, 0,
                                                incomingAudioFrame.Length);
                                        }
                                        lenDec = incomingAudioFrame.Length;
                                    }
                                    if (isAudioOn && lenDec > 0 && audioRenderer != null)
                                    {
                                        audioRenderer.Sound(avParameters.audioSamplesPerSec, decodeAudioBuffer, lenDec, 0,
                                            avParameters.audioChannels, AudioRenderDevice);
                                    }
                                }
                            }
                        }
                    }
                    catch (ThreadAbortException)
                    {
                        return;
                    }
                    catch (Exception exc)
                    {
                        exceptionHandler.HandleException(new AudioFramePlayException(conParams, exc));
                    }
                    finally
                    {
                        if (incomingAudioFrame != null)
                        {
                            SetVacantIncomingAudioFrame(incomingAudioFrame);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Gets a decoded-frame object: a recycled one, a new one while fewer than two are queued,
        /// or else the oldest queued frame, which is then never shown; its render count is taken
        /// back so RenderVideo's count matches.
        /// </summary>
        protected DecodedFrame GetVacantDecodedFrame()
        {
            lock (decodeVacantFrameQueue)
            {
                if (decodeVacantFrameQueue.Count > 0)
                {
                    return decodeVacantFrameQueue.Dequeue();
                }
            }
            lock (decodeVideoQueue)
            {
                if (decodeVideoQueue.Count < 2)
                {
                    return new DecodedFrame();
                }
                commandRenderVideoSemaphore.WaitOne(0, false);
                return decodeVideoQueue.Dequeue();
            }
        }

        protected void SetVacantDecodedFrame(DecodedFrame frame)
        {
            lock (decodeVacantFrameQueue)
            {
                decodeVacantFrameQueue.Enqueue(frame);
            }
        }

        /// <summary>
        /// Snapshot of queue and pool sizes for diagnostics; audio figures are 0 when the stream
        /// has no audio.
        /// </summary>
        public GroundPlayerStatistic GetCurrentStatistic()
        {
            return new GroundPlayerStatistic()
            {
                incomingAudioQueueTotal = incomingAudioQueue != null ? incomingAudioQueue.Count : 0,
                incomingAudioQueueVacantTotal = incomingAudioVacantFrameQueue != null ? incomingAudioVacantFrameQueue.Count : 0,
                incomingVideoQueueTotal = incomingVideoQueue.Count,
                incomingVideoQueueVacantTotal = incomingVideoVacantFrameQueue.Count,
                decodeVideoQueueTotal = decodeVideoQueue.Count,
                decodeVideoQueueVacantTotal = decodeVacantFrameQueue.Count
            };
        }

        /// <summary>
        /// Returns the current picture as a Bitmap. With originalResolutionPreferred the decoder's
        /// last full-resolution frame is converted first; otherwise, or when that yields nothing,
        /// the oldest queued decoded frame is used, waiting up to 500 ms for one, and null is
        /// returned if none arrives. A Bitmap built on a scan0 pointer shares that frame's buffer,
        /// so it reflects later reuse of the frame.
        /// </summary>
        public override Bitmap GetPicture(bool originalResolutionPreferred = false)
        {

            Bitmap pic;
            if (originalResolutionPreferred)
            {
                pic = CreateBitmapFromFrameInDecoder();
                if (pic != null)
                {
                    return pic;
                }
            }

            lock (decodeVideoQueue)
            {
                if (decodeVideoQueue.Count > 0)
                {
                    return CreateBitmapFromFrameInDecodeVideoQueue();
                }
            }
            if (commandRenderVideoSemaphore.WaitOne(500))
            {
                lock (decodeVideoQueue)
                {
                    if (decodeVideoQueue.Count > 0)
                    {
                        return CreateBitmapFromFrameInDecodeVideoQueue();
                    }
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// The caller holds the decodeVideoQueue lock; width and height come from the decoder's
        /// output size.
        /// </summary>
        private Bitmap CreateBitmapFromFrameInDecodeVideoQueue()
        {
            DecodedFrame frame = decodeVideoQueue.Peek();
            if (frame == null)
            {
                return null;
            }
            int width = 0, height = 0;
            if (videoDecoder != null)
            {
                width = videoDecoder.DstWidth;
                height = videoDecoder.DstHeight;
            }
            return new Bitmap(width, height, frame.Content_Linesize[0], PixelFormat.Format32bppRgb,
                frame.Content_Ptr[0]);
        }

        /// <summary>
        /// Converts the decoder's last decoded frame from its native pixel format to dstPixelFormat
        /// at the stream's resolution. The stride checks are repeated under videoDecoderLock so the
        /// conversion sees the same decoder state as the check.
        /// </summary>
        private Bitmap CreateBitmapFromFrameInDecoder()
        {
            if (videoDecoder == null || videoDecoder.DecodedFrame == null || videoDecoder.DecodedStrides == null
                || videoDecoder.DecodedStrides.Length == 0 || videoDecoder.DecodedStrides[0] == 0)
            {
                return null;
            }
            CommonPixelFormat nativePixelFormat = videoDecoder.CapturedPixelFormat;
            if (getPicturePFConverter == null)
            {
                getPicturePFConverter = new IntelIPPPixelFormatConverter();
            }
            PackedImage packedImage;
            lock (videoDecoderLock)
            {
                if (videoDecoder.DecodedStrides.Length == 0 || videoDecoder.DecodedStrides[0] == 0)
                {
                    return null;
                }
                getPicturePFConverter.Init(nativePixelFormat, dstPixelFormat, (Size)streamInfo.Resolution);
                packedImage = getPicturePFConverter.Convert(
                    new PlanarImage(videoDecoder.DecodedFrame, videoDecoder.DecodedStrides)).ToPacked();
            }
            return new Bitmap(getPicturePFConverter.Size.Width, getPicturePFConverter.Size.Height,
                packedImage.Stride, PixelFormat.Format32bppRgb, packedImage.Ptr);
        }

        /// <summary>
        /// Titles are also needed while zoomed, so the scale label can appear.
        /// </summary>
        protected override bool IsNeedDrawTitle()
        {
            return base.IsNeedDrawTitle() || IsScaleShow;
        }

        /// <summary>
        /// Owns unmanaged memory for a decoded picture: up to three planes allocated with
        /// AllocHGlobal and freed in Dispose. Length maps onto the first plane's line size, not a
        /// byte count, and DataSize is the allocated size of the first plane.
        /// </summary>
        protected class DecodedFrame : BaseFrame, IDisposable
        {
            public VideoResolution OverlayResolution { get; set; }

            private IntPtr[] content_ptr = new IntPtr[] { IntPtr.Zero, IntPtr.Zero, IntPtr.Zero };
            private int[] content_linesize = new int[3];
            private int dataSize;

            public IntPtr[] Content_Ptr
            {
                get
                {
                    return content_ptr;
                }
            }

            public override IntPtr ContentPtr
            {
                get
                {
                    return content_ptr[0];
                }
                set
                {
                    content_ptr[0] = value;
                }
            }

            public int[] Content_Linesize
            {
                get
                {
                    return content_linesize;
                }
            }

            public override int Length
            {
                get
                {
                    return content_linesize[0];
                }
                set
                {
                    content_linesize[0] = value;
                }
            }

            public int DataSize
            {
                get
                {
                    return dataSize;
                }
            }

            /// <summary>
            /// Single-plane fill: the buffer is reallocated only when frameSize exceeds the current
            /// allocation, so dataSize grows but never shrinks and old contents are not kept. After
            /// a 1,000,000-byte fill, a 900,000-byte frame reuses the buffer and DataSize stays
            /// 1,000,000.
            /// </summary>
            public void Fill(IntPtr data, int stride, int frameSize)
            {
                if (dataSize < frameSize)
                {
                    if (content_ptr[0] != IntPtr.Zero)
                    {
                        System.Runtime.InteropServices.Marshal.FreeHGlobal(content_ptr[0]);
                    }
                    dataSize = frameSize;
                    content_ptr[0] = System.Runtime.InteropServices.Marshal.AllocHGlobal(dataSize);
                }
                VideoSource.ToolsClass.memcpy(content_ptr[0], data, frameSize);
                content_linesize[0] = stride;
            }

            /// <summary>
            /// Three-plane fill: plane 0 holds videoHeight lines and planes 1 and 2 half as many,
            /// each lineSize bytes long; a plane is reallocated when its line size grows. For a
            /// 720-line frame with line sizes 1280, 640 and 640 that is 921,600, 230,400 and
            /// 230,400 bytes.
            /// </summary>
            public void Fill(IntPtr[] data, int[] lineSize, int videoHeight)
            {
                for (int i = 0; i < content_ptr.Length; i++)
                {
                    int needLength = lineSize[i] * (i == 0 ? videoHeight : videoHeight / 2);
                    if (content_linesize[i] < lineSize[i])
                    {
                        if (content_ptr[i] != IntPtr.Zero)
                        {
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(content_ptr[i]);
                        }
                        content_linesize[i] = lineSize[i];
                        content_ptr[i] = System.Runtime.InteropServices.Marshal.AllocHGlobal(needLength);
                    }
                    VideoSource.ToolsClass.memcpy(content_ptr[i], data[i], needLength);
                }
            }

            /// <summary>
            /// Frees each plane once; pointers and line sizes are zeroed even if freeing throws, so
            /// a second call frees nothing.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                for (int i = 0; i < content_ptr.Length; i++)
                {
                    if (content_ptr[i] != IntPtr.Zero)
                    {
                        try
                        {
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(content_ptr[i]);
                        }
                        finally
                        {
                            content_ptr[i] = IntPtr.Zero;
                            content_linesize[i] = 0;
                        }
                    }
                }
                base.Dispose(disposing);
            }
        }

        public delegate void PlayerDisposeHandler(object sender);

        /// <summary>
        /// Raised at the start of every Dispose call, including repeated calls after the player has
        /// stopped.
        /// </summary>
        public event PlayerDisposeHandler PlayerDispose;

        protected virtual void OnPlayerDispose()
        {
            if (PlayerDispose != null)
            {
                PlayerDispose(this);
            }
        }

        /// <summary>
        /// Shuts down in a fixed order: base clean-up, then isGeneralStop so loops and PlayFrame
        /// stop, then each worker is woken through its semaphore and aborted, then the display,
        /// audio decoder, video decoder and converter are disposed, and finally the frames in the
        /// queues and pools are freed. Failures in a step are published or ignored and the next
        /// step still runs.
        /// </summary>
        public override void Dispose()
        {
            OnPlayerDispose();
            if (isGeneralStop)
            {
                return;
            }
            base.Dispose();
            isGeneralStop = true;

            if (decodeVideoThread != null)
            {
                try
                {
                    // Releasing the semaphore wakes the thread from its wait so it can see
                    // isGeneralStop before Abort.
                    incomingVideoSemaphore.Release();

                }
                catch (ThreadAbortException){}
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new VideoPlayerDisposeException(conParams, exc));
                }
                finally 
                {
                    try
                    {
                        decodeVideoThread.Abort();
                    }
                    catch
                    { }
                    decodeVideoThread = null;
                }
            }
            
            if (renderVideoThread != null)
            {
                try
                {
                    commandRenderVideoSemaphore.Release();

                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new VideoPlayerDisposeException(conParams, exc));
                }
                finally
                {
                    try
                    {
                        renderVideoThread.Abort();
                    }
                    catch
                    { }
                    renderVideoThread = null;
                }
            }

            if (videoDisplay != null)
            {
                try
                {
                    videoDisplay.Dispose();
                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new VideoPlayerDisposeException(conParams, exc));
                }
                finally
                {
                    videoDisplay = null;
                }
            }

            if (decodeAudioThread != null)
            {
                try
                {
                    incomingAudioSemaphore.Release();

                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new VideoPlayerDisposeException(conParams, exc));
                }
                finally
                {
                    try
                    {
                        decodeAudioThread.Abort();
                    }
                    catch
                    { }
                    decodeAudioThread = null;
                }
            }

            if (audioDecoder != null)
            {
                try
                {
                    audioDecoder.Dispose();
                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new VideoPlayerDisposeException(conParams, exc));
                }
                finally
                {
                    audioDecoder = null;
                }
            }

            if (videoDecoder != null)
            {
                try
                {
                    // Unsubscribed before disposal so the decoder no longer calls into this
                    // player.
                    videoDecoder.SrcSizeChanged -= videoDecoder_SrcSizeChanged;
                    videoDecoder.Dispose();
                    if (log.IsDebugEnabled)
                    {
                        debugLogDecodersDisposedNum++;
                        log.Debug(string.Format("total disposed decoders - {0}", debugLogDecodersDisposedNum));
                    }
                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new VideoPlayerDisposeException(conParams, exc));
                }
                finally
                {
                    videoDecoder = null;
                }
            }

            if (getPicturePFConverter != null)
            {
                try
                {
                    getPicturePFConverter.Dispose();
                }
                catch (ThreadAbortException) { }
                catch (Exception exc)
                {
                    ExceptionManager.Publish(new VideoPlayerDisposeException(conParams, exc));
                }
                finally
                {
                    getPicturePFConverter = null;
                }
            }

            // Почистим очереди
            if (decodeVideoQueue != null)
            {
                // Each frame is locked, as RenderVideo and DecodeVideo do, before its memory is
                // freed.
                lock (decodeVideoQueue)
                {
                    foreach (DecodedFrame frame in decodeVideoQueue)
                    {
                        lock (frame)
                        {
                            frame.Dispose();
                        }
                    }
                    decodeVideoQueue.Clear();
                }
            }
            lock (decodeVacantFrameQueue)
            {
                foreach (DecodedFrame frame in decodeVacantFrameQueue)
                {
                    lock (frame)
                    {
                        frame.Dispose();
                    }
                }
                decodeVacantFrameQueue.Clear();
            }

            if (incomingVideoVacantFrameQueue != null)
            {
                lock (incomingVideoVacantFrameQueue)
                {
                    foreach (CoreFrame frame in incomingVideoVacantFrameQueue)
                    {
                        frame.Dispose();
                    }
                    incomingVideoVacantFrameQueue.Clear();
                }
            }

            if (incomingVideoQueue != null)
            {
                lock (incomingVideoQueue)
                {
                    foreach (CoreFrame frame in incomingVideoQueue)
                    {
                        lock (frame)
                        {
                            frame.Dispose();
                        }
                    }
                    incomingVideoQueue.Clear();
                }
            }

            if (incomingAudioVacantFrameQueue != null)
            {
                lock (incomingAudioVacantFrameQueue)
                {
                    foreach (CoreFrame frame in incomingAudioVacantFrameQueue)
                    {
                        frame.Dispose();
                    }
                    incomingAudioVacantFrameQueue.Clear();
                }
            }

            ClearIncomingAudioQueueAndDisposeAllFrames();
        }

        /// <summary>
        /// Disposes audio frames instead of returning them to the pool; used by Start and Dispose.
        /// </summary>
        private void ClearIncomingAudioQueueAndDisposeAllFrames()
        {
            if (incomingAudioQueue != null)
            {
                lock (incomingAudioQueue)
                {
                    foreach (CoreFrame frame in incomingAudioQueue)
                    {
                        lock (frame)
                        {
                            frame.Dispose();
                        }
                    }
                    incomingAudioQueue.Clear();
                }
            }
        }
    }
}
