/*
 * Implements a bitmap button that can latch into a "clamped" state with its own image set and its
 * own painting. Clicks go through SwitchClamped. With a negative ClampDelay it toggles the latch;
 * otherwise it latches and starts a one-shot timer that later tries to release it. Both
 * transitions run through MakeClamped and MakeUnclamped, which raise the cancelable ClampChanging
 * event before the flag changes, ClampChanged after it changes, and then repaint. While the button
 * is clamped with a positive delay, mouse, focus and click input is dropped, and the image getters
 * and paint overrides draw the clamped look.
 */
#region

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Timers;
using System.Windows.Forms;
using Timer = System.Timers.Timer;

#endregion

namespace VisualComponents
{
    #region

    /// <summary>
    /// Carries the requested clamp state: true when latching, false when releasing. Setting Cancel
    /// keeps the current state.
    /// </summary>
    public class ClampChangingEventArgs : CancelEventArgs
    {
        public ClampChangingEventArgs(bool isClamped)
        {
            IsClamped = isClamped;
        }

        public bool IsClamped { get; }
    }

    #endregion

    public class BitmapButtonExState : BitmapButton
    {
        #region Declarations

        private Image _ImageClampedNormal;
        private Image _ImageClampedFocused;
        private Image _ImageClampedPressed;
        private Image _ImageClampedMouseOver;
        private Image _ImageClampedInactive;

        /// <summary>
        /// Created by MakeClamped on the first timed latch and reused afterwards. It is null before
        /// that and again after Dispose, so every user checks for null.
        /// </summary>
        private Timer _clampTimer;
        /// <summary>
        /// Milliseconds to stay clamped. Zero gives a 1 ms timer; a negative value means no timer,
        /// so only a second SwitchClamped releases the button.
        /// </summary>
        private int _clampDelay;
        private bool _isClamped;
        private bool _InnerBorderEnabled;
        private bool _BorderDisplayed;

        /// <summary>
        /// When false, clicks, pointer and focus input are ignored, and a timed release that falls
        /// due is retried one interval later.
        /// </summary>
        private bool clampEnabled = true;

        private bool _BackgroundDisplayed = true;

        #endregion

        #region Event handlers

        public event EventHandler<ClampChangingEventArgs> ClampChanging;

        public event EventHandler<EventArgs> ClampChanged;

        #endregion

        #region Event invocators

        /// <summary>
        /// Copies the event to a local so a concurrent unsubscribe cannot null it mid-check. Each
        /// subscriber is invoked separately by reflection, so an exception from one is swallowed
        /// and the rest still run. All handlers share one args object, so the Cancel value left by
        /// the last handler to set it is what the caller reads.
        /// </summary>
        protected void OnClampChanging(ClampChangingEventArgs e)
        {
            var handlers = ClampChanging;
            if (handlers != null)
            {
                var invokers = handlers.GetInvocationList();
                foreach (var invoker in invokers)
                    try
                    {
                        invoker.Method.Invoke(invoker.Target, new object[] { this, e });
                    }
                    catch
                    {
                    }
            }
        }

        /// <summary>
        /// Uses the same per-handler isolation as OnClampChanging and is raised only after the flag
        /// has already changed.
        /// </summary>
        protected void OnClampChanged(EventArgs e)
        {
            var handlers = ClampChanged;
            if (handlers != null)
            {
                var invokers = handlers.GetInvocationList();
                foreach (var invoker in invokers)
                    try
                    {
                        invoker.Method.Invoke(invoker.Target, new object[] { this, e });
                    }
                    catch
                    {
                    }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only matters in the MouseOver and Pushed states; every other state gets just the plain
        /// BackColor fill.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Включает градиентную заливку фона")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool BackgroundDisplayed
        {
            get { return _BackgroundDisplayed; }
            set { _BackgroundDisplayed = value; }
        }


        [Browsable(true)]
        [Category("Appearance")]
        [Description("Определяет, требуется ли рисовать рамку вокруг кнопки")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool BorderDisplayed
        {
            get { return _BorderDisplayed; }
            set { _BorderDisplayed = value; }
        }

        /// <summary>
        /// Read by paint_InnerBorder; false skips both inner gradient outlines.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Включает рисование внутренней границы кнопки")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool InnerBorderEnabled
        {
            get { return _InnerBorderEnabled; }
            set { _InnerBorderEnabled = value; }
        }

        /// <summary>
        /// Each clamped image replaces the matching base image only while IsClamped is true; a null
        /// clamped image falls back to the base image.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Задает изображение для кнопки в Зажатом состоянии, когда кнопка находится в нормальном состоянии.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image ImageClampedNormal
        {
            get { return _ImageClampedNormal; }
            set { _ImageClampedNormal = value; }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image ImageClampedFocused
        {
            get { return _ImageClampedFocused; }
            set { _ImageClampedFocused = value; }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image ImageClampedPressed
        {
            get { return _ImageClampedPressed; }
            set { _ImageClampedPressed = value; }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [Description("Задает изображение для кнопки в Зажатом состоянии, когда над ней находится указатель мыши.")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image ImageClampedMouseOver
        {
            get { return _ImageClampedMouseOver; }
            set { _ImageClampedMouseOver = value; }
        }

        /// <summary>
        /// If left null, GetImageInactive fills this with a grayscale image the first time it is
        /// needed while clamped.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Image ImageClampedInactive
        {
            get { return _ImageClampedInactive; }
            set { _ImageClampedInactive = value; }
        }

        [Browsable(true)]
        [Category("Behavior")]
        [Description(
            "Позволяет оставить кнопку в Зажатом состоянии на заданное время (в мс). При значении = 0 кнопка ведется себя как обычно. При значении < 0 кнопка остается зажатой до отжатия.")]
        [RefreshProperties(RefreshProperties.None)]
        public int ClampDelay
        {
            get { return _clampDelay; }
            set
            {
                // A zero or positive value is copied to a live timer as delay + 1, because an
                // Interval of 0 or less is rejected. A negative value stops any pending timed
                // release. A later MakeClamped applies the delay + 1 rule again.
                _clampDelay = value;
                if (_clampTimer != null)
                    if (_clampDelay >= 0)
                    {
                        _clampTimer.Interval = _clampDelay + 1;
                    }
                    else
                    {
                        _clampTimer.Stop();
                    }
            }
        }

        /// <summary>
        /// Changed only by MakeClamped and MakeUnclamped, each of which raises the events around
        /// the change.
        /// </summary>
        [Browsable(false)]
        public bool IsClamped
        {
            get { return _isClamped; }
        }

        public bool ClampEnabled
        {
            get { return clampEnabled; }
            set { clampEnabled = value; }
        }

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BitmapButtonExState"/> class.
        /// </summary>
        public BitmapButtonExState()
        {
        }

        /// <summary>
        /// Stops and unhooks the timer before the base disposes the control, because the timer
        /// marshals Elapsed onto this control. Setting it to null makes later ClampDelay sets and
        /// timer checks skip it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                if (_clampTimer != null)
                {
                    _clampTimer.Stop();
                    _clampTimer.Elapsed -= _clampTimer_Elapsed;
                    _clampTimer.Dispose();
                    _clampTimer = null;
                }

            base.Dispose(disposing);
        }

        #endregion

        #region Paint

        protected override void paint_Background(PaintEventArgs e)
        {
            if (e == null)
                return;
            if (e.Graphics == null)
                return;

            // Every state starts from a solid BackColor fill; the gradient is layered on top only
            // for hover and press.
            e.Graphics.Clear(BackColor);

            if (btnState == BtnState.MouseOver || btnState == BtnState.Pushed)
                if (_BackgroundDisplayed)
                {
                    var rect = new Rectangle(0, 0, Size.Width, Size.Height);
                    // InterpolationColors overrides the two constructor colors. The six colors
                    // pair with six positions from 0 to 1, and the two stops at 0.4 and 0.6 are
                    // identical, leaving a flat middle band between the lighter top and bottom
                    // bands.
                    var brush = new LinearGradientBrush(rect, BackColor,
                            Blend(BackColor, BackColor, 10), LinearGradientMode.Vertical)
                        { InterpolationColors = new ColorBlend {
                            Colors = new[]
                                     {
                                         Blend(BackColor, Color.White, 30),
                                         Blend(BackColor, Color.White, 15),
                                         Blend(BackColor, Color.Black, 0),
                                         Blend(BackColor, Color.Black, 0),
                                         Blend(BackColor, Color.White, 20),
                                         Blend(BackColor, Color.White, 15)
                                     },
                            Positions = new[] { 0, 0.05F, 0.4F, 0.6F, 0.95F, 1F }
                        } };
                    e.Graphics.FillRectangle(brush, rect);
                    brush.Dispose();
                }
        }

        protected override void paint_Border(PaintEventArgs e)
        {
            if (e == null)
                return;
            if (e.Graphics == null)
                return;
            if (!_BorderDisplayed)
                return;
            var pen = new Pen(BorderColor);
            // Coordinates end at Width - 1 and Height - 1 so the outline falls on the last pixel
            // column and row instead of just outside them.
            e.Graphics.DrawLines(pen, border_Get(0, 0, Width - 1, Height - 1));
            pen.Dispose();
        }

        protected override void paint_InnerBorder(PaintEventArgs e)
        {
            if (e == null)
                return;
            if (e.Graphics == null)
                return;
            if (!_InnerBorderEnabled)
                return;

            var rect = new Rectangle(0, 0, Size.Width, Size.Height);

            var InnerBorderColor_Final = BackColor;
            // Any state not listed keeps BackColor as the border color.
            switch (btnState)
            {
                case BtnState.Inactive:
                    InnerBorderColor_Final = Color.Gray;
                    break;

                case BtnState.Normal:
                    {
                        InnerBorderColor_Final = Focused ? InnerBorderColor_Focus : InnerBorderColor;
                    }

                    break;

                case BtnState.Pushed:
                    // Pressed always uses the darkened focus color, whether or not the control has
                    // focus.
                    InnerBorderColor_Final = Blend(InnerBorderColor_Focus, Color.Black, 10);
                    break;

                case BtnState.MouseOver:
                    InnerBorderColor_Final = InnerBorderColor_MouseOver;
                    break;
            }

            Color[] colors = null;
            float[] positions = null;
            // The pressed gradient runs from dark at the top (Black 20) to light at the bottom
            // (White 90). Other states run the other way, from White 80 at the top to Black 50 at
            // the bottom.
            if (btnState == BtnState.Pushed)
            {
                colors = new[]
                         {
                             Blend(InnerBorderColor_Final, Color.Black, 20),
                             Blend(InnerBorderColor_Final, Color.Black, 10),
                             Blend(InnerBorderColor_Final, Color.White, 0),
                             Blend(InnerBorderColor_Final, Color.White, 50),
                             Blend(InnerBorderColor_Final, Color.White, 85),
                             Blend(InnerBorderColor_Final, Color.White, 90)
                         };
                positions = new[] { 0F, 0.2F, 0.5F, 0.6F, 0.9F, 1F };
            }
            else
            {
                colors = new[]
                         {
                             Blend(InnerBorderColor_Final, Color.White, 80),
                             Blend(InnerBorderColor_Final, Color.White, 60),
                             Blend(InnerBorderColor_Final, Color.White, 10),
                             Blend(InnerBorderColor_Final, Color.White, 0),
                             Blend(InnerBorderColor_Final, Color.Black, 20),
                             Blend(InnerBorderColor_Final, Color.Black, 50)
                         };
                positions = new[] { 0F, 0.2F, 0.5F, 0.6F, 0.9F, 1F };
            }

            // The gradient spans the full control height, so the pen color changes along the
            // vertical sides of each outline.
            var brush = new LinearGradientBrush(rect, BackColor, Blend(BackColor, BackColor, 10), LinearGradientMode.Vertical);
            brush.InterpolationColors = new ColorBlend { Colors = colors, Positions = positions };
            var pen = new Pen(brush);
            var borderPoints = border_Get(0, 0, Width - 1, Height - 1);
            // border_Contract is applied before each draw, so the two lines come from successively
            // contracted copies of the outer border's points.
            border_Contract(1, ref borderPoints);
            e.Graphics.DrawLines(pen, borderPoints);
            border_Contract(1, ref borderPoints);
            e.Graphics.DrawLines(pen, borderPoints);
            pen.Dispose();
            brush.Dispose();
        }

        protected override void paint_Text(PaintEventArgs e)
        {
            if (e == null)
                return;
            if (e.Graphics == null)
                return;

            var textRect = GetTextDestinationRect();

            // Pressed text shifts down 1 pixel, while paint_Image shifts a pressed image down 2
            // pixels.
            if (btnState == BtnState.Pushed && OffsetPressedContent)
                textRect.Offset(0, 1);

            var textSize = txt_Size(e.Graphics, Text, Font);
            var pt = Calculate_LeftEdgeTopEdge(TextAlign, textRect, (int)textSize.Width, (int)textSize.Height);

            // Inactive text is embossed: a white copy one pixel down and right, then dark gray on
            // top. The return skips the drop shadow and the ForeColor pass.
            if (btnState == BtnState.Inactive)
            {
                using (var light = new SolidBrush(Color.White))
                using (var dark = new SolidBrush(Color.FromArgb(50, 50, 50)))
                {
                    e.Graphics.DrawString(Text, Font, light, pt.X + 1, pt.Y + 1);
                    e.Graphics.DrawString(Text, Font, dark, pt.X, pt.Y);
                }
                return;
            }

            if (TextDropShadow)
            {
                // Five translucent passes: two at alpha 50 one pixel below and one pixel right,
                // and three at alpha 20 one or two pixels further out. The ForeColor text is drawn
                // last so it sits on top of them.
                Brush shadowDark = new SolidBrush(Color.FromArgb(50, Color.Black));
                Brush shadowLight = new SolidBrush(Color.FromArgb(20, Color.Black));
                e.Graphics.DrawString(Text, Font, shadowDark, pt.X, pt.Y + 1);
                e.Graphics.DrawString(Text, Font, shadowDark, pt.X + 1, pt.Y);
                e.Graphics.DrawString(Text, Font, shadowLight, pt.X + 1, pt.Y + 1);
                e.Graphics.DrawString(Text, Font, shadowLight, pt.X, pt.Y + 2);
                e.Graphics.DrawString(Text, Font, shadowLight, pt.X + 2, pt.Y);
                shadowDark.Dispose();
                shadowLight.Dispose();
            }

            using (var foreBrush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Text, Font, foreBrush, pt.X, pt.Y);
        }

        protected override void paint_Image(PaintEventArgs e)
        {
            if (e == null)
                return;
            if (e.Graphics == null)
                return;

            // Nothing is drawn, not even the image border, when the current state's image resolves
            // to null.
            var customImage = GetCurrentImage(btnState);
            if (customImage != null)
            {
                var g = e.Graphics;
                Rectangle imageRect = GetImageDestinationRect();
                if (btnState == BtnState.Pushed && _OffsetPressedContent)
                    imageRect.Offset(0, 2);
                //painting with image destination rectangle
                if (StretchImage)
                    g.DrawImage(customImage, imageRect, 0, 0, customImage.Width, customImage.Height, GraphicsUnit.Pixel);
                else
                {
                    g.DrawImage(customImage, imageRect, 0, 0, customImage.Width, customImage.Height, GraphicsUnit.Pixel);
                }

                // The image border uses the possibly offset rectangle, so it moves with the
                // pressed image.
                paint_ImageBorder(g, imageRect);
            }
        }

        #endregion

        /// <summary>
        /// Starts from the base image and swaps in the clamped image only when the button is
        /// clamped and that image is set.
        /// </summary>
        protected override Image GetImageNormal()
        {
            var img = base.GetImageNormal();
            if (_isClamped)
                if (ImageClampedNormal != null)
                    img = ImageClampedNormal;
            return img;
        }

        /// <summary>
        /// Starts from this class's GetImageNormal, so an unfocused clamped button shows the
        /// clamped normal image. When focused and clamped with no ImageClampedFocused, a set
        /// ImageFocused wins over ImageClampedNormal.
        /// </summary>
        protected override Image GetImageFocused()
        {
            var img = GetImageNormal();
            if (Focused)
                if (_isClamped && ImageClampedFocused != null)
                {
                    img = ImageClampedFocused;
                }
                else
                {
                    if (ImageFocused != null)
                        img = ImageFocused;
                }

            return img;
        }

        protected override Image GetImageMouseOver()
        {
            var img = base.GetImageMouseOver();
            if (_isClamped)
                if (ImageClampedMouseOver != null)
                    img = ImageClampedMouseOver;
            return img;
        }

        protected override Image GetImagePressed()
        {
            var img = base.GetImagePressed();
            if (_isClamped)
                if (ImageClampedPressed != null)
                    img = ImageClampedPressed;
            return img;
        }

        protected override Image GetImageInactive()
        {
            var img = base.GetImageInactive();
            if (_isClamped)
            {
                if (ImageClampedInactive != null)
                    img = ImageClampedInactive;
                else
                {
                    // Built once from the base inactive image and stored, so later calls reuse it.
                    // ConvertToGrayscale returns a new bitmap, so disposing the temporary copy
                    // leaves the result intact. With no base inactive image, img stays null.
                    if (img != null)
                    {
                        using (var copy = new Bitmap(img))
                            ImageClampedInactive = ConvertToGrayscale(copy);
                    }

                    if (ImageClampedInactive != null)
                        img = ImageClampedInactive;
                }
            }

            return img;
        }


        /// <summary>
        /// Walks every pixel with GetPixel and SetPixel and returns a new bitmap the same size as
        /// the source, leaving the source unchanged.
        /// </summary>
        public override Bitmap ConvertToGrayscale(Bitmap source)
        {
            var backColor = BackColor;
            var bm = new Bitmap(source.Width, source.Height);
            for (var y = 0; y < bm.Height; y++)
            {
                for (var x = 0; x < bm.Width; x++)
                {
                    Color c = source.GetPixel(x, y);
                    // The weights sum to 1, so luma stays within 0 to 255. For example, pure red
                    // (255, 0, 0) gives (int)76.5 = 76.
                    var luma = (int)(c.R * 0.3 + c.G * 0.59 + c.B * 0.11);
                    var grayColor = Color.FromArgb(luma, luma, luma);
                    // Fully opaque pixels take the gray directly. Others are blended with
                    // BackColor by alpha percentage: alpha 128 gives (int)(128 / 255.0 * 100) =
                    // 50, and alpha 0 gives 0.
                    bm.SetPixel(x, y,
                        c.A == 255
                            ? grayColor
                            : Blend(backColor, grayColor, (int)(c.A / (double)255 * 100)));
                }
            }

            return bm;
        }

        /// <summary>
        /// Does nothing when already clamped, so repeated calls do not restart the timer. A
        /// cancelled ClampChanging leaves both the flag and the timer untouched.
        /// </summary>
        private void MakeClamped()
        {
            if (_isClamped)
                return;

            var e = new ClampChangingEventArgs(true);
            OnClampChanging(e);
            if (e.Cancel)
                return;
            if (_clampDelay >= 0)
            {
                if (_clampTimer == null)
                {
                    // SynchronizingObject runs Elapsed on the control's UI thread, so the handler
                    // can change state and call Invalidate. With AutoReset false, each Start
                    // produces a single tick.
                    _clampTimer = new Timer();
                    _clampTimer.Elapsed += _clampTimer_Elapsed;
                    _clampTimer.AutoReset = false;
                    _clampTimer.SynchronizingObject = this;
                }

                // The interval is reapplied on every latch; for example, ClampDelay 500 gives 501
                // ms. The timer starts before the flag is set and before ClampChanged is raised.
                _clampTimer.Interval = _clampDelay + 1;
                _clampTimer.Start();
            }

            _isClamped = true;
            OnClampChanged(EventArgs.Empty);
            Invalidate();
        }

        /// <summary>
        /// A cancelled release restarts the timer, if there is one, so the release is tried again
        /// one interval later instead of being dropped.
        /// </summary>
        private void MakeUnclamped()
        {
            if (!_isClamped)
                return;

            var e = new ClampChangingEventArgs(false);
            OnClampChanging(e);
            if (e.Cancel)
            {
                if (_clampTimer != null)
                    _clampTimer.Start();
            }
            else
            {
                _isClamped = false;
                OnClampChanged(EventArgs.Empty);
                Invalidate();
            }
        }

        /// <summary>
        /// While the control or clamping is disabled, the release is postponed by restarting the
        /// one-shot timer, so the button stays clamped until both are enabled again.
        /// </summary>
        private void _clampTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!Enabled || !clampEnabled)
            {
                if (_clampTimer != null)
                    _clampTimer.Start();
                return;
            }

            MakeUnclamped();
        }

        protected override void BeforeMouseDown(MouseEventArgs e)
        {
            // Because && binds tighter than ||, input is dropped when the control is disabled,
            // when clamping is off, or while clamped with a positive delay. With a delay of zero
            // or less, the base handling still runs while clamped.
            if (!Enabled || !clampEnabled || _isClamped && _clampDelay > 0)
                return;

            base.BeforeMouseDown(e);
        }

        protected override void BeforeMouseUp(MouseEventArgs e)
        {
            if (!Enabled || !clampEnabled || _isClamped && _clampDelay > 0)
                return;

            base.BeforeMouseUp(e);
        }

        protected override void BeforeMouseLeave(EventArgs e)
        {
            if (!Enabled || !clampEnabled || _isClamped && _clampDelay > 0)
                return;

            base.BeforeMouseLeave(e);
        }

        protected override void BeforeMouseMove(MouseEventArgs e)
        {
            if (!Enabled || !clampEnabled || _isClamped && _clampDelay > 0)
                return;

            base.BeforeMouseMove(e);
        }

        protected override void BeforeLostFocus(EventArgs e)
        {
            if (!Enabled || !clampEnabled || _isClamped && _clampDelay > 0)
                return;

            base.BeforeLostFocus(e);
        }

        /// <summary>
        /// SwitchClamped runs before base.OnClick, so Click subscribers already see the new
        /// IsClamped value.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            if (!Enabled || !clampEnabled || _isClamped && _clampDelay > 0)
                return;

            SwitchClamped();
            base.OnClick(e);
        }

        /// <summary>
        /// Public, so it repeats the guard for callers other than OnClick. A negative delay
        /// toggles; a zero or positive delay only latches and leaves the release to the timer. For
        /// example, with delay 0 and already clamped, the guard passes and MakeClamped returns at
        /// once.
        /// </summary>
        public virtual void SwitchClamped()
        {
            if (!Enabled || !clampEnabled || _isClamped && _clampDelay > 0)
                return;

            if (_clampDelay < 0)
            {
                if (!_isClamped)
                    MakeClamped();
                else
                    MakeUnclamped();
            }
            else
            {
                MakeClamped();
            }
        }
    }
}
