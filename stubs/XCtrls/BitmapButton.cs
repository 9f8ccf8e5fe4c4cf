// Stands in for XCtrls.BitmapButton, an outside image button that is not served. It draws one
// image per state (normal, focused, mouse-over, pressed, inactive), optional text, borders and
// shadows, in layers that derived buttons (VisualComponents BitmapButtonEx, PressableBitmapButton) override.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace XCtrls
{
    public class BitmapButton : Button
    {
        public enum BtnState { Inactive, Normal, MouseOver, Pushed }

        protected BtnState btnState = BtnState.Normal;
        /// <summary>True between a left press on the button and its release.</summary>
        protected bool CapturingMouse;
        protected bool _OffsetPressedContent = true;

        private Image _imageNormal, _imageFocused, _imageMouseOver, _imagePressed, _imageInactive;
        private Image _grayOf, _gray;

        public BitmapButton()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.SupportsTransparentBackColor, true);
        }

        public Image ImageNormal { get { return _imageNormal; } set { _imageNormal = value; Invalidate(); } }
        public Image ImageFocused { get { return _imageFocused; } set { _imageFocused = value; Invalidate(); } }
        public Image ImageMouseOver { get { return _imageMouseOver; } set { _imageMouseOver = value; Invalidate(); } }
        public Image ImagePressed { get { return _imagePressed; } set { _imagePressed = value; Invalidate(); } }
        public Image ImageInactive { get { return _imageInactive; } set { _imageInactive = value; Invalidate(); } }

        public bool StretchImage { get; set; } = true;
        public bool BackgroundDisplayed { get; set; } = true;
        public bool BorderDisplayed { get; set; }
        public Color BorderColor { get; set; } = Color.Gray;
        public Color InnerBorderColor { get; set; } = Color.Transparent;
        public Color InnerBorderColor_Focus { get; set; } = Color.Transparent;
        public Color InnerBorderColor_MouseOver { get; set; } = Color.Transparent;
        public bool ImageBorderEnabled { get; set; }
        public Color ImageBorderColor { get; set; } = Color.Gray;
        public bool ImageDropShadow { get; set; }
        public bool TextDropShadow { get; set; }
        public bool FocusRectangleEnabled { get; set; }
        public bool OffsetPressedContent { get { return _OffsetPressedContent; } set { _OffsetPressedContent = value; } }

        #region painting

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // paint_Background draws the whole face in OnPaint.
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            paint_Background(e);
            paint_Image(e);
            paint_Text(e);
            paint_Border(e);
            paint_InnerBorder(e);
            if (FocusRectangleEnabled && Focused && ShowFocusCues)
                ControlPaint.DrawFocusRectangle(e.Graphics, Rectangle.Inflate(ClientRectangle, -3, -3));
        }

        protected virtual void paint_Background(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Hover lightens and press darkens the face with a vertical gradient.
            if (!BackgroundDisplayed || (btnState != BtnState.MouseOver && btnState != BtnState.Pushed) || Width <= 0 || Height <= 0)
                return;
            Color edge = btnState == BtnState.Pushed ? Blend(BackColor, Color.Black, 20) : Blend(BackColor, Color.White, 30);
            using (var brush = new LinearGradientBrush(ClientRectangle, edge, BackColor, LinearGradientMode.Vertical))
                e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected virtual void paint_Border(PaintEventArgs e)
        {
            if (!BorderDisplayed) return;
            using (var pen = new Pen(BorderColor))
                e.Graphics.DrawLines(pen, border_Get(0, 0, Width - 1, Height - 1));
        }

        protected virtual void paint_InnerBorder(PaintEventArgs e)
        {
            Color color = btnState == BtnState.MouseOver ? InnerBorderColor_MouseOver : Focused ? InnerBorderColor_Focus : InnerBorderColor;
            Point[] points = border_Get(0, 0, Width - 1, Height - 1);
            border_Contract(1, ref points);
            using (var pen = new Pen(color))
                e.Graphics.DrawLines(pen, points);
        }

        protected virtual void paint_Text(PaintEventArgs e)
        {
            if (string.IsNullOrEmpty(Text)) return;
            Rectangle rect = GetTextDestinationRect();
            if (btnState == BtnState.Pushed && _OffsetPressedContent)
                rect.Offset(0, 1);
            SizeF size = txt_Size(e.Graphics, Text, Font);
            Point pt = Calculate_LeftEdgeTopEdge(TextAlign, rect, (int)size.Width, (int)size.Height);
            if (btnState == BtnState.Inactive)
            {
                using (var brush = new SolidBrush(SystemColors.GrayText))
                    e.Graphics.DrawString(Text, Font, brush, pt);
                return;
            }
            if (TextDropShadow)
                using (var shadow = new SolidBrush(Color.FromArgb(80, Color.Black)))
                    e.Graphics.DrawString(Text, Font, shadow, pt.X + 1, pt.Y + 1);
            using (var brush = new SolidBrush(ForeColor))
                e.Graphics.DrawString(Text, Font, brush, pt);
        }

        protected virtual void paint_Image(PaintEventArgs e)
        {
            Image img = GetCurrentImage(btnState);
            if (img == null) return;
            Rectangle rect = GetImageDestinationRect();
            if (btnState == BtnState.Pushed && _OffsetPressedContent)
                rect.Offset(0, 1);
            if (ImageDropShadow)
                using (var shadow = new SolidBrush(Color.FromArgb(60, Color.Black)))
                    e.Graphics.FillRectangle(shadow, rect.X + 2, rect.Y + 2, rect.Width, rect.Height);
            e.Graphics.DrawImage(img, rect, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel);
            paint_ImageBorder(e.Graphics, rect);
        }

        protected void paint_ImageBorder(Graphics g, Rectangle rect)
        {
            if (!ImageBorderEnabled) return;
            using (var pen = new Pen(ImageBorderColor))
                g.DrawRectangle(pen, rect.X, rect.Y, rect.Width - 1, rect.Height - 1);
        }

        #endregion

        #region images

        protected Image GetCurrentImage(BtnState state)
        {
            switch (state)
            {
                case BtnState.Inactive: return GetImageInactive();
                case BtnState.Pushed: return GetImagePressed();
                case BtnState.MouseOver: return GetImageMouseOver();
                default: return Focused ? GetImageFocused() : GetImageNormal();
            }
        }

        protected virtual Image GetImageNormal() { return ImageNormal; }
        protected virtual Image GetImageFocused() { return ImageFocused ?? GetImageNormal(); }
        protected virtual Image GetImageMouseOver() { return ImageMouseOver ?? GetImageNormal(); }
        protected virtual Image GetImagePressed() { return ImagePressed ?? GetImageNormal(); }

        /// <summary>Without an ImageInactive, a grey copy of the normal image is shown.</summary>
        protected virtual Image GetImageInactive()
        {
            if (ImageInactive != null) return ImageInactive;
            Image normal = GetImageNormal();
            if (normal == null) return null;
            if (_grayOf != normal)
            {
                _gray = ConvertToGrayscale(new Bitmap(normal));
                _grayOf = normal;
            }
            return _gray;
        }

        public virtual Bitmap ConvertToGrayscale(Bitmap source)
        {
            var dest = new Bitmap(source.Width, source.Height);
            for (int y = 0; y < source.Height; y++)
                for (int x = 0; x < source.Width; x++)
                {
                    Color c = source.GetPixel(x, y);
                    int level = (int)(c.R * .3 + c.G * .59 + c.B * .11);
                    dest.SetPixel(x, y, Color.FromArgb(c.A, level, level, level));
                }
            return dest;
        }

        #endregion

        #region geometry

        /// <summary>Mixes percent % of the second colour into the first.</summary>
        protected static Color Blend(Color first, Color second, int percent)
        {
            int Mix(int a, int b) => a + (b - a) * percent / 100;
            return Color.FromArgb(Mix(first.R, second.R), Mix(first.G, second.G), Mix(first.B, second.B));
        }

        /// <summary>Closed outline from (x, y) to (x + width, y + height) with its corners cut by one pixel.</summary>
        protected Point[] border_Get(int x, int y, int width, int height)
        {
            int r = x + width, b = y + height;
            return new[] { new Point(x + 1, y), new Point(r - 1, y), new Point(r, y + 1), new Point(r, b - 1),
                new Point(r - 1, b), new Point(x + 1, b), new Point(x, b - 1), new Point(x, y + 1), new Point(x + 1, y) };
        }

        /// <summary>Moves every point of an outline by pixels towards its centre.</summary>
        protected void border_Contract(int pixels, ref Point[] points)
        {
            int minX = int.MaxValue, maxX = int.MinValue, minY = int.MaxValue, maxY = int.MinValue;
            foreach (Point p in points)
            {
                minX = Math.Min(minX, p.X); maxX = Math.Max(maxX, p.X);
                minY = Math.Min(minY, p.Y); maxY = Math.Max(maxY, p.Y);
            }
            for (int i = 0; i < points.Length; i++)
            {
                points[i].X += points[i].X * 2 < minX + maxX ? pixels : -pixels;
                points[i].Y += points[i].Y * 2 < minY + maxY ? pixels : -pixels;
            }
        }

        protected Rectangle GetTextDestinationRect()
        {
            return new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
        }

        protected Rectangle GetImageDestinationRect()
        {
            Image img = GetCurrentImage(btnState);
            if (StretchImage || img == null)
                return ClientRectangle;
            return new Rectangle(Calculate_LeftEdgeTopEdge(ImageAlign, ClientRectangle, img.Width, img.Height), img.Size);
        }

        protected SizeF txt_Size(Graphics g, string text, Font font)
        {
            return g.MeasureString(text, font);
        }

        /// <summary>Top-left corner of a width x height box placed in rect as align says.</summary>
        protected Point Calculate_LeftEdgeTopEdge(ContentAlignment align, Rectangle rect, int width, int height)
        {
            const int left = 0x111, right = 0x444, top = 0x7, bottom = 0x700;
            int x = ((int)align & left) != 0 ? rect.Left : ((int)align & right) != 0 ? rect.Right - width : rect.Left + (rect.Width - width) / 2;
            int y = ((int)align & top) != 0 ? rect.Top : ((int)align & bottom) != 0 ? rect.Bottom - height : rect.Top + (rect.Height - height) / 2;
            return new Point(x, y);
        }

        #endregion

        #region state

        protected override void OnMouseDown(MouseEventArgs e) { BeforeMouseDown(e); base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { BeforeMouseUp(e); base.OnMouseUp(e); }
        protected override void OnMouseLeave(EventArgs e) { BeforeMouseLeave(e); base.OnMouseLeave(e); }
        protected override void OnMouseMove(MouseEventArgs e) { BeforeMouseMove(e); base.OnMouseMove(e); }
        protected override void OnEnabledChanged(EventArgs e) { BeforeEnabledChanged(e); base.OnEnabledChanged(e); }
        protected override void OnLostFocus(EventArgs e) { BeforeLostFocus(e); base.OnLostFocus(e); }
        protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }

        protected virtual void BeforeMouseDown(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            CapturingMouse = true;
            btnState = BtnState.Pushed;
            Invalidate();
        }

        protected virtual void BeforeMouseUp(MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left) return;
            CapturingMouse = false;
            btnState = ClientRectangle.Contains(e.Location) ? BtnState.MouseOver : BtnState.Normal;
            Invalidate();
        }

        protected virtual void BeforeMouseLeave(EventArgs e)
        {
            if (CapturingMouse) return;
            btnState = BtnState.Normal;
            Invalidate();
        }

        /// <summary>While the left button is held the button looks pressed only with the pointer on it.</summary>
        protected virtual void BeforeMouseMove(MouseEventArgs e)
        {
            BtnState state = !CapturingMouse ? BtnState.MouseOver
                : ClientRectangle.Contains(e.Location) ? BtnState.Pushed : BtnState.Normal;
            if (state == btnState) return;
            btnState = state;
            Invalidate();
        }

        protected virtual void BeforeEnabledChanged(EventArgs e)
        {
            btnState = Enabled ? BtnState.Normal : BtnState.Inactive;
            Invalidate();
        }

        protected virtual void BeforeLostFocus(EventArgs e)
        {
            CapturingMouse = false;
            btnState = Enabled ? BtnState.Normal : BtnState.Inactive;
            Invalidate();
        }

        #endregion
    }
}
