/*
 * Shows decoded video frames on a WinForms Panel, with an optional text overlay. PlayFrame decodes
 * each video frame into a bitmap held under a lock and invalidates the panel. The panel's Paint
 * handler draws that bitmap at the scale and offset computed by the SizeChanged handler, then
 * composites a cached overlay bitmap of title, date, time and stream-rate text. SetPlayWndInvoke
 * moves both handlers to the panel behind a window handle, and Dispose removes them and frees the
 * bitmaps and font. The status methods only change _status, which PlayFrame checks before it
 * accepts a frame.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using System.Drawing.Text;
using log4net;
using VideoSource;
using Peldatro.CameraStream;
using Peldatro.VideoDisplay;
using Peldatro.WaveWrapper;
using Peldatro.ApplicationEnviroment;
using System.Drawing.Drawing2D;
using Peldatro.FFmpegWrapper;

namespace Peldatro.Player
{
    public class BitmapPlayer : BasePlayer
    {
        /// <summary>
        /// Guards currentFrameBmp across PlayFrame, the Paint handler, Dispose and GetPicture, so
        /// the bitmap is not drawn or copied while another of them disposes or replaces it.
        /// </summary>
        private object lockedObject = new object();
        private IAMTextOverlay textOverlay;
        private IAMVideoOptions videoOptions;
        private Bitmap currentFrameBmp;
        private Bitmap overlayBitmap;
        private Pen fillPen;
        private Pen borderPen;
        private Font overlayFont;
        private int fontSize;
        private CultureInfo culture;
        /// <summary>
        /// Where the scaled picture starts inside the panel; set by parentPanel_SizeChanged and
        /// read by the Paint handler. They can be negative when the picture overflows the panel.
        /// </summary>
        private int pictureOffsetX, pictureOffsetY;
        private Rectangle displayRectangle;        
        
        /// <summary>
        /// Counts paints that drew a frame; PaintOSD compares it with the configured frame rate to
        /// decide whether to re-render the overlay text.
        /// </summary>
        private int overlayBitmapMakeCounter;

        private bool visible = true;
        public override bool Visible { 
            get { return visible; } 
            set {
                visible = value; 
                // Hiding the player invalidates the panel, so the Paint handler clears it to the
                // background colour instead of leaving the last frame visible.
                if (!visible && parentControl != null) 
                    parentControl.Invalidate(); 
            } 
        }

        public BitmapPlayer(StreamInfo streamInfo, IAMTextOverlay textOverlay, IAMVideoOptions videoOptions)
        {            
            this.streamInfo = streamInfo;
            this.textOverlay = textOverlay;
            this.videoOptions = videoOptions;

            borderPen = new Pen(Color.FromArgb(0, 0, 0));
            fillPen = new Pen(Color.FromArgb(0x8a, 0xff, 0x79));
            culture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
        }

        public override void PlayFrame(object frameData)
        {            
            // Frames are dropped silently unless status is Play, a parent control is bound and the
            // player is visible. Pause and Stop therefore freeze the last picture rather than
            // clearing it.
            if(_status != PlayerStatus.Play || parentControl == null || !visible)
                return;            

            try
            {
                // An argument that is not a StreamFrame throws here, and the outer handler wraps
                // that in VideoFramePlayException.
                StreamFrame frame = (StreamFrame)frameData;
                if(frame.IsAudio)
                    return;

                lock (lockedObject)
                {
                    try
                    {                                                
                        // The old bitmap is disposed before decoding, which is why a failed decode
                        // sets the field to null instead of leaving a disposed bitmap for Paint to
                        // draw.
                        if (currentFrameBmp != null)
                            currentFrameBmp.Dispose();
                        // Decodes the first Length bytes of Content in any image format that
                        // Bitmap.FromStream recognises. The MemoryStream is not disposed, because
                        // an image created from a stream needs that stream while it is in use.
                        currentFrameBmp = (Bitmap)Bitmap.FromStream(new MemoryStream(frame.Content, 0, frame.Length));                        
                    }
                    catch (Exception e)
                    {
                        currentFrameBmp = null;
                        throw e;
                    }
                }  

                // Called outside the lock; it only queues a repaint, and the drawing happens later
                // in BitmapPlayer_Paint.
                parentControl.Invalidate();
            }
            catch (System.Threading.ThreadAbortException) { }                        
            catch(Exception e)
            {
                throw new VideoFramePlayException(e);
            }
        }

        protected override void SetPlayWndInvoke(IntPtr handle)
        {
            // The handlers are removed from the previously bound panel first, so a replaced panel
            // no longer paints through this player. Only a Panel gets handlers; any other control
            // is stored but never painted on.
            base.SetPlayWndInvoke(handle);

            try
            {
                if (parentControl != null && parentControl is Panel)
                {
                    Panel panel = (Panel)parentControl;
                    panel.Paint -= new PaintEventHandler(BitmapPlayer_Paint);
                    panel.SizeChanged -= new EventHandler(parentPanel_SizeChanged);
                }

                parentControl = Control.FromHandle(handle);
                if (parentControl is Panel)
                {
                    Panel panel = (Panel)parentControl;
                    parentWindowHandle = panel.Handle;
                    panel.Paint += new PaintEventHandler(BitmapPlayer_Paint);
                    panel.SizeChanged += new EventHandler(parentPanel_SizeChanged);
                    // Runs the size logic at once so the offsets, overlay bitmap and font exist
                    // before the first paint.
                    parentPanel_SizeChanged(panel, null);
                }
            }
            catch (Exception e)
            {
                // Binding errors are published rather than thrown, so the caller continues with
                // whatever control was stored.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(
                    new VideoPlayerParamsSettingException("PlayWnd", e));
            }
        }

        private void BitmapPlayer_Paint(object sender, PaintEventArgs e)
        {
            // Counts every paint, including the ones made while hidden.
            displayedFramesCount++;
            if (!visible)
            {
                e.Graphics.Clear(Settings.instance.videoPanelBackColor);
                return;
            }

            lock (lockedObject)
            {
                if (currentFrameBmp != null && parentControl != null)
                {
                    // Draws the frame into the scaled rectangle, shrunk by 2 px in each direction,
                    // at the offsets from parentPanel_SizeChanged.
                    e.Graphics.DrawImage(currentFrameBmp, pictureOffsetX, pictureOffsetY, displayRectangle.Width - 2, displayRectangle.Height - 2);

                    if (visible && textOverlay != null)
                    {
                        // The overlay is composited only when at least one text element is
                        // enabled.
                        if (textOverlay.IsVisibleDate || textOverlay.IsVisibleTime || textOverlay.IsVisibleWeek ||
                            textOverlay.IsVisibleTitle || textOverlay.IsVisibleBitrate)
                            PaintOSD(e.Graphics);
                    }

                    overlayBitmapMakeCounter++;
                }                
            }            
        }

        private void parentPanel_SizeChanged(object sender, EventArgs e)
        {
            // Without a resolution, nothing is recomputed: offsets, overlay bitmap and font keep
            // their earlier values or stay null, and PaintOSD then returns early.
            if (streamInfo.Resolution != null)
            {
                Panel panel = (Panel)sender;
                displayRectangle = panel.ClientRectangle;

                double displayWidth = displayRectangle.Width;
                double displayHeight = displayRectangle.Height;

                if ((float)displayWidth / streamInfo.Resolution.Width != (float)displayHeight / streamInfo.Resolution.Height)
                {
                    double k = 0;

                    // Picks the larger of the two ratios, so the picture covers the whole panel
                    // and is cropped on one axis. For example, a 800x400 panel showing 640x480
                    // gives ratios 1.25 and 0.833, so k is 1.25, the picture is 800x600, offsetX
                    // is 0 and offsetY is -100.
                    if (displayHeight / streamInfo.Resolution.Height < displayWidth / streamInfo.Resolution.Width)
                        k = displayWidth / streamInfo.Resolution.Width;
                    else
                        k = displayHeight / streamInfo.Resolution.Height;

                    displayWidth = k * streamInfo.Resolution.Width;
                    displayHeight = k * streamInfo.Resolution.Height;

                    pictureOffsetX = (int)Math.Round((displayRectangle.Width - displayWidth) / 2, 0);
                    pictureOffsetY = (int)Math.Round((displayRectangle.Height - displayHeight) / 2, 0);

                    displayRectangle = new Rectangle(displayRectangle.Left + pictureOffsetX, pictureOffsetY,
                        (int)Math.Round(displayWidth, 0), (int)Math.Round(displayHeight, 0));
                }
                else
                    pictureOffsetX = pictureOffsetY = 0;

                // A panel with no area keeps the old overlay and font, because a Bitmap cannot be
                // created with zero width or height.
                if (panel.DisplayRectangle.Width <= 0 || panel.DisplayRectangle.Height <= 0)
                    return;

                if (overlayBitmap != null)
                    overlayBitmap.Dispose();

                // Transparent 32-bit ARGB the size of the panel, so PaintOSD can lay it over the
                // frame at 0,0.
                overlayBitmap = new Bitmap(panel.DisplayRectangle.Width, panel.DisplayRectangle.Height,
                    System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // Font size follows the panel width, for example 20 for an 800 px panel, and is
                // never below 1.
                fontSize = Math.Max(1, panel.DisplayRectangle.Width / 40);                

                if (overlayFont != null)
                    overlayFont.Dispose();
                overlayFont = new Font("Areal", fontSize, FontStyle.Bold, GraphicsUnit.Point);
            }
        }
       
        /// <summary>
        /// Status changes touch no stream or decoder; they only change which frames PlayFrame
        /// accepts.
        /// </summary>
        public override void Pause()
        {
            if (_status != PlayerStatus.Pause)
            {
                _status = PlayerStatus.Pause;
            }
        }

        public override void Resume()
        {
            if (_status != PlayerStatus.Play)
            {
                _status = PlayerStatus.Play;
            }
        }

        public override void Stop()
        {
            if (_status != PlayerStatus.Stop)
            {
                _status = PlayerStatus.Stop;
            }
        }

        public override void Start()
        {
            if (_status != PlayerStatus.Play)
            {
                _status = PlayerStatus.Play;
            }
        }

        public override void Dispose()
        {            
            // Stops first so PlayFrame rejects new frames, then frees the frame bitmap under the
            // lock, then removes the panel handlers before base cleanup.
            if (_status != PlayerStatus.Stop)
            {
                Stop();
            }

            if (currentFrameBmp != null)
            {
                lock (lockedObject)
                {
                    currentFrameBmp.Dispose();
                    currentFrameBmp = null;
                }
            }

            if (overlayBitmap != null)
            {
                overlayBitmap.Dispose();
                overlayBitmap = null;
            }

            if (overlayFont != null)
            {
                overlayFont.Dispose();
                overlayFont = null;
            }

            if (parentControl != null && parentControl is Panel)
            {
                Panel panel = (Panel)parentControl;
                panel.Paint -= new PaintEventHandler(BitmapPlayer_Paint);
                panel.SizeChanged -= new EventHandler(parentPanel_SizeChanged);
            }
            
            base.Dispose();
        }

        private void PaintOSD(Graphics frameGraphics)
        {
            // Returns early when no overlay bitmap exists, which happens when the panel has had no
            // usable size with a known resolution.
            if (overlayBitmap == null)
                return;

            // Redraws the cached overlay only before the first counted paint, or once the paint
            // counter exceeds the configured frame rate. Otherwise the previously rendered bitmap
            // is reused.
            if (overlayBitmapMakeCounter > videoOptions.FrameRate || overlayBitmapMakeCounter == 0)
            {
                using (Graphics g = Graphics.FromImage(overlayBitmap))
                {
                    g.Clear(Color.Transparent);
                    g.SmoothingMode = SmoothingMode.AntiAlias;

                    // The overlay has two text lines. AddToOSD adds each item with a leading
                    // space, and Trim removes that space before drawing.
                    String[] osdStrings = { "", "" };

                    if (textOverlay.IsVisibleTitle)
                        AddToOSD(g, osdStrings, textOverlay.Title);

                    if (textOverlay.IsVisibleDate)
                        AddToOSD(g, osdStrings, DateTime.Now.ToString("dd MMMM yyyy ", culture.DateTimeFormat));

                    if (textOverlay.IsVisibleWeek)
                        AddToOSD(g, osdStrings, "(" + DateTime.Now.ToString("dddd", culture.DateTimeFormat) + ")");

                    if (textOverlay.IsVisibleTime)
                        AddToOSD(g, osdStrings, DateTime.Now.ToLongTimeString());

                    if (textOverlay.IsVisibleBitrate)
                    {
                        // FPS is truncated to a whole number, and the bitrate is shown with two
                        // decimals.
                        AddToOSD(g, osdStrings, "FPS: " + Convert.ToString((int)streamInfo.RealVideoFps));
                        AddToOSD(g, osdStrings, "Bitrate: " + streamInfo.RealVideoBps.ToString("F2"));
                    }

                    if (osdStrings[0].Length > 0)
                        DrawStringWithBorder(osdStrings[0].Trim(), g, overlayFont, 6, 2);

                    if (osdStrings[1].Length > 0)
                        DrawStringWithBorder(osdStrings[1].Trim(), g, overlayFont, 6, fontSize + 6);
                }
            }

            frameGraphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The cached overlay is drawn on every paint, whether or not it was re-rendered this
            // time.
            frameGraphics.DrawImage(overlayBitmap, 0, 0, overlayBitmap.Width, overlayBitmap.Height);
        }


        private void AddToOSD(Graphics g, string[] osdStrings, String addedValue)
        {
            // Measures line one as it would be with the new item. The first item always goes on
            // line one, even if it is too wide; after that, an item goes on line one only while
            // that line stays under half the control's width, 400 px on an 800 px panel. A later
            // short item can still land on line one after a longer one has moved to line two.
            SizeF addedStrSize = g.MeasureString(osdStrings[0] + " " + addedValue, overlayFont);
            if (osdStrings[0].Length == 0 || addedStrSize.Width < parentControl.Width / 2)
                osdStrings[0] += " " + addedValue;
            else
                osdStrings[1] += " " + addedValue;
        }        

        private void DrawStringWithBorder(String text, Graphics g, Font font, int x, int y)
        {
            // Null graphics or empty text draws nothing.
            if (g == null || text == "")
                return;

            using (GraphicsPath textPath = new GraphicsPath())
            using (GraphicsPath borderPath = new GraphicsPath())
            using (StringFormat format = StringFormat.GenericTypographic)
            {
                format.FormatFlags = StringFormatFlags.NoClip;
                format.Trimming = StringTrimming.Word;

                // The text becomes a path, and a second copy is shifted 1 px right and down. The
                // black copy is filled first and the green copy on top, which gives the text a
                // dark edge.
                textPath.AddString(text, font.FontFamily, (int)font.Style, font.Size, new Point(x, y), format);
                borderPath.AddString(text, font.FontFamily, (int)font.Style, font.Size, new Point(x + 1, y + 1), format);

                using (Brush borderBrush = borderPen.Brush)
                using (Brush fillBrush = fillPen.Brush)
                {
                    g.FillPath(borderBrush, borderPath);
                    g.FillPath(fillBrush, textPath);
                }
            }
        }

        public override Bitmap GetPicture(bool originalResolutionPreferred = false)            
        {
            // Copies the frame under the lock, so the caller owns a bitmap that stays valid after
            // PlayFrame replaces or disposes the current one. It returns null when no frame has
            // been decoded yet.
            Bitmap bmp = null;
            lock (lockedObject)
            {
                if (currentFrameBmp != null)                
                    bmp = new Bitmap(currentFrameBmp);
            }            
            return bmp;          
        }
    }
}
