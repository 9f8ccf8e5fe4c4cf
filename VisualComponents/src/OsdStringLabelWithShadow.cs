/*
 * Draws a text string as a bitmap-style on-screen label with a one-pixel-style shadow, building
 * each glyph from rectangles supplied by OsdCharacter.GetCharacter. Setting Text or TextAlign
 * calls RefreshRegions, which lays the glyph rectangles into a path and aligns them horizontally
 * by TextAlign and vertically by Offset_Y. It then builds a text region and a shadow region offset
 * by half a pixel. It also sets the control's own Region to their union, so only glyph pixels
 * belong to the control. OnPaint fills the shadow with the BackColor brush and then the text with
 * the ForeColor brush. The regions are swapped, painted and disposed under one lock. Mouse down,
 * move and up can be reposted to the parent window with coordinates converted to the parent's
 * client space.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;



namespace VisualComponents {
    public class OsdStringLabelWithShadow : UserControl {
        /// <summary>
        /// Кисть, используемая для вывода цветного символа
        /// </summary>
        private SolidBrush brush;
        /// <summary>
        /// Кисть, используемая для вывода тени символа
        /// </summary>
        private SolidBrush shadowBrush;

        /// <summary>
        /// Both regions are replaced by RefreshRegions and read by OnPaint and Dispose, always
        /// inside a lock on lockRegionObj.
        /// </summary>
        private Region textRegion = null;
        private Region shadowRegion = null;
        /// <summary>
        /// Both paths are reset and refilled on each RefreshRegions call. After the first call
        /// shadowPath refers to the same object as textPath, so the shadow has the glyph outline
        /// and differs only by the region offset.
        /// </summary>
        private GraphicsPath textPath = new GraphicsPath();
        private GraphicsPath shadowPath = new GraphicsPath();

        private object lockRegionObj = new object();

        /// <summary>
        /// The field default is a Middle value, which Offset_Y centres vertically; the TextAlign
        /// setter never stores a Middle value.
        /// </summary>
        private ContentAlignment textAlign = ContentAlignment.MiddleLeft;

        private bool sendParentMouseEvents = true;

        /// <summary>
        /// Glyph height in pixels, passed to OsdCharacter.GetCharacter and used by Offset_Y. A new
        /// value takes effect at the next RefreshRegions call.
        /// </summary>
        private uint charHeight = 9;

        [Browsable (true)]
        [Category("Appearance")]
        [Description("Тип выравнивания текста")]
        [RefreshProperties(RefreshProperties.None)]
        public ContentAlignment TextAlign {
            get {
                return textAlign;
            }
            set {
                // Middle alignments are stored as Top alignments. The centring branch of Offset_Y
                // is therefore reached only through the field default or the four-argument
                // constructor.
                if (value == ContentAlignment.MiddleCenter) {
                    textAlign = ContentAlignment.TopCenter;
                } else if (value == ContentAlignment.MiddleLeft) {
                    textAlign = ContentAlignment.TopLeft;
                } else if (value == ContentAlignment.MiddleRight) {
                    textAlign = ContentAlignment.TopRight;
                } else {
                    textAlign = value;
                }
                // Paths and regions are rebuilt before Invalidate, so the repaint already uses the
                // new layout.
                RefreshRegions();
                Invalidate();
            }
        }
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Отправлять события мыши родительскому элементу")]
        [RefreshProperties(RefreshProperties.None)]
        public bool SendParentMouseEvents {
            get {
                return sendParentMouseEvents;
            }
            set {
                sendParentMouseEvents = value;
            }
        }

        public uint CharHeight {
            get {
                return charHeight;
            }
            set {
                charHeight = value;
            }
        }

        public override Color ForeColor {
            get {
                return base.ForeColor;
            }
            set {
                // A new brush is made only when the colour changes, and the old one is disposed
                // first. If the colour already matched, brush keeps its old value, which may still
                // be null; the constructors cover that case.
                if (base.ForeColor != value) {
                    if (brush != null) {
                        brush.Dispose();
                    }
                    brush = new SolidBrush(value);
                }
                base.ForeColor = value;
            }
        }

        public override Color BackColor {
            get {
                return base.BackColor;
            }

            set {
                // Same rule as ForeColor, for the shadow brush.
                if (base.BackColor != value) {
                    if (shadowBrush != null){
                        shadowBrush.Dispose();
                    }
                    shadowBrush = new SolidBrush(value);
                }
                base.BackColor = value;
            }
        }



        /// <summary>
        /// Расчет смещения по высоте с учетом выравнивания коринвки битмапов
        /// </summary>
        private int Offset_Y { 
            // Vertical start of the glyphs. With Height 21 and charHeight 9: top gives 0, bottom
            // gives 21-9-2 = 10, and middle gives (21-9)/2-1 = 5.
            get {
                if (textAlign == ContentAlignment.TopLeft ||
                    textAlign == ContentAlignment.TopCenter ||
                    textAlign == ContentAlignment.TopRight) {
                        return 0;
                } else if (textAlign == ContentAlignment.BottomLeft ||
                    textAlign == ContentAlignment.BottomCenter ||
                    textAlign == ContentAlignment.BottomRight) {
                        // Two pixels are kept below the glyph. With the default Height 11 and
                        // charHeight 9 this gives 0, and it is clamped to 0 when the control is
                        // shorter.
                        return  Math.Max(Height - (int)charHeight - 2, 0);
                } else{
                        // With Height 11 and charHeight 9 this gives 2/2-1 = 0. If Height does not
                        // exceed charHeight it gives -1.
                        return Math.Max(Height - (int)charHeight, 0)/2 - 1;
                }
            }
        }


        public override string Text {
            get {
                return base.Text;
            }
            set {
                // Equal text returns early, so the paths are not rebuilt and no repaint is
                // requested.
                if (base.Text == value)
                    return;
                base.Text = value;
                RefreshRegions();
                Invalidate();
            }
        }

        /// <summary>
        /// Обновление путей вывода символов и теней
        /// </summary>
      public void RefreshRegions() {
            textPath.Reset();
            shadowPath.Reset();
            // Left and centre alignments lay glyphs out from x = 0, left to right.
            if (textAlign == ContentAlignment.BottomLeft ||
                textAlign == ContentAlignment.MiddleLeft ||
                textAlign == ContentAlignment.TopLeft ||
                textAlign == ContentAlignment.BottomCenter ||
                textAlign == ContentAlignment.MiddleCenter ||
                textAlign == ContentAlignment.TopCenter)
            {
                int xPos = 0;
                for (int i = 0; i < Text.Length; i++) {
                    // A null result skips the character without advancing xPos.
                    OsdCharacter osdChar = OsdCharacter.GetCharacter(Text[i], xPos, Offset_Y, (int)charHeight);
                    if (osdChar != null) {
                        foreach (Rectangle rect in osdChar.Rectangles) {
                            textPath.AddRectangle(rect);
                        }
                        // Each glyph is followed by a 1-pixel gap. After the loop xPos is the
                        // total width including that trailing gap.
                        xPos += (osdChar.Width + 1);
                    }
                }
                if (textAlign != ContentAlignment.BottomLeft && textAlign != ContentAlignment.MiddleLeft && textAlign != ContentAlignment.TopLeft) {
                    using (Matrix shift = new Matrix()) {
                        // For centring, with Width 50 and two 5-pixel glyphs xPos is 12, so the
                        // shift is (50-12+1)/2 = 19 by integer division.
                        shift.Translate((Width - xPos + 1) / 2, 0);
                        textPath.Transform(shift);
                    }
                }
            }
            else if(textAlign == ContentAlignment.BottomRight  ||
                    textAlign == ContentAlignment.MiddleRight ||
                    textAlign == ContentAlignment.TopRight)
            {
                // Right alignment walks the text from its last character, starting at the right
                // edge.
                int xOffset = Width - 1;

                for (int i = Text.Length-1; i > -1; i--) {
                    OsdCharacter osdChar = OsdCharacter.GetCharacter(Text[i],0, Offset_Y, (int)charHeight);
                    if (osdChar != null) {
                        // With Width 50 and 5-pixel glyphs, the last glyph goes at x 44 and the
                        // one before it at 38, after the 1-pixel gap.
                        xOffset -= (osdChar.Width );
                        // вывод символа
                        foreach (System.Drawing.Rectangle rect in osdChar.Rectangles)
                            textPath.AddRectangle(new Rectangle(rect.X + xOffset, rect.Y, rect.Width, rect.Height));

                        xOffset-=1;
                    }
                }

            }
            // The shadow reuses the same outline as the text.
            shadowPath = textPath;
            lock (lockRegionObj) {
                if (textRegion != null) {
                    textRegion.Dispose();
                }
                if (shadowRegion != null) {
                    shadowRegion.Dispose();
                    shadowRegion = null;
                }
                // The old regions were disposed above, so new ones are created from the freshly
                // built path.
                textRegion = new Region(textPath);
                if (Text != "") {
                    shadowRegion = new Region(shadowPath);
                    // The shadow is shifted half a pixel right and down, so it shows at the glyph
                    // edges when painted beneath the text.
                    shadowRegion.Translate(0.5f, 0.5f);
                    // A copy of the text region is united with the shadow. The control's Region
                    // then covers both, and the areas between glyphs are not part of the control.
                    // Copying through GetRegionData keeps textRegion separate from the region
                    // handed to the control.
                    Region region = new Region(textRegion.GetRegionData());
                    region.Union(shadowRegion);
                    Region = region;
                }
                else {
                    // With empty text there is no shadow region, and the control's Region is the
                    // empty text region.
                    Region = textRegion;
                }
            }

        }


        public OsdStringLabelWithShadow() {
            ForeColor = Color.White;
            // Covers the case where the ForeColor setter made no brush because the colour was
            // unchanged.
            brush = brush ?? new SolidBrush(ForeColor);
            BackColor = Color.Black;
            shadowBrush = shadowBrush ?? new SolidBrush(BackColor);
            // Height 11 fits the default charHeight 9 plus the 2-pixel margin used by Offset_Y.
            this.Height = 11;
            SetDefaultStyle();
        }
        /// <summary>
        /// Bounds, colours and alignment are applied directly. textAlign is written to the field,
        /// so a Middle value is kept rather than mapped to Top, and no layout is built until Text
        /// is set or RefreshRegions is called.
        /// </summary>
        public OsdStringLabelWithShadow(Rectangle bounds, Color foreColor, Color backColor, ContentAlignment textAlign) {
            this.Top = bounds.Top;
            this.Left = bounds.Left;
            this.Width = bounds.Width;
            this.Height = bounds.Height;
            this.ForeColor = foreColor;
            this.BackColor = backColor;
            brush = brush ?? new SolidBrush(ForeColor);
            shadowBrush = shadowBrush ?? new SolidBrush(BackColor);
            this.textAlign = textAlign;
            SetDefaultStyle();
        }


        /// <summary>
        /// Установка стиля формы    
        /// </summary>
        private void SetDefaultStyle() {
            // ResizeRedraw only repaints on resize; the glyph paths change only through
            // RefreshRegions.
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);
            UpdateStyles();
        }

        /// <summary>
        /// Отрисовка строки
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            // Painting is skipped until a control Region has been set by RefreshRegions.
            if (Region != null)
            {
                lock (lockRegionObj)
                {
                    if (shadowRegion != null)
                    {
                        // The shadow is filled first and the text on top, so only the offset edge
                        // of the shadow stays visible.
                        e.Graphics.FillRegion(shadowBrush, shadowRegion);
                    }
                    if (textRegion != null)
                    {
                        e.Graphics.FillRegion(brush, textRegion);
                    }
                }
            }
        }


        /// <summary>
        /// When forwarding is on, the click point is converted to the parent's client coordinates
        /// and posted to the parent's handle.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) {
            if (Parent != null && SendParentMouseEvents == true) {
                IntPtr handle = new IntPtr();
                handle = Parent.Handle;
                if (handle != IntPtr.Zero) {
                    Point btnScreenLocation = PointToScreen(new Point(e.X, e.Y));
                    Point parentLocation = Parent.PointToClient(btnScreenLocation);
                    // Y goes in the high 16 bits and X in the low 16. For example, X 5 and Y 3
                    // pack to 0x00030005.
                    int packedLocation = (parentLocation.Y << 16) | (parentLocation.X & 0xFFFF);
                    IntPtr lParam = new IntPtr(packedLocation);
                    if (e.Button == MouseButtons.Left) {
                        // A left button posts code 0x00A1 with wParam 1; a right button posts code
                        // 0x00A4 with wParam 2.
                        WinMessageApi.PostMessage(handle, 0x00A1, 1, lParam);
                    }
                    if (e.Button == MouseButtons.Right) {
                        WinMessageApi.PostMessage(handle, 0x00A4, 2, lParam);
                    }
                }
            }
            // The control's own MouseDown handlers run after the message is posted.
            base.OnMouseDown(e);
        }

        /// <summary>
        /// A move is posted as code 0x200 only while the left or right button is held. A zero
        /// parent handle throws ArgumentException here, unlike in OnMouseDown.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            base.OnMouseMove(e);
            if (Parent != null && SendParentMouseEvents == true) {
                IntPtr handle = new IntPtr();
                handle = Parent.Handle;
                if (handle != IntPtr.Zero) {
                    Point btnScreenLocation = PointToScreen(new Point(e.X, e.Y));
                    Point parentLocation = Parent.PointToClient(btnScreenLocation);
                    int packedLocation = (parentLocation.Y << 16) | (parentLocation.X & 0xFFFF);
                    IntPtr lParam = new IntPtr(packedLocation);
                    if (e.Button == MouseButtons.Left) {
                        WinMessageApi.PostMessage(handle, 0x200, 0, lParam);
                    }
                    if (e.Button == MouseButtons.Right) {
                        WinMessageApi.PostMessage(handle, 0x200, 0, lParam);
                    }
                } else {
                    throw new ArgumentException("Parent handle is zero");
                }
            }
        }

        /// <summary>
        /// On release, the left button posts code 0x00A2 and the right posts code 0x00A5. A zero
        /// parent handle throws as in OnMouseMove.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            base.OnMouseUp(e);
            if (Parent != null && SendParentMouseEvents == true) {
                IntPtr handle = new IntPtr();
                handle = Parent.Handle;
                if (handle != IntPtr.Zero) {
                    Point btnScreenLocation = PointToScreen(new Point(e.X, e.Y));
                    Point parentLocation = Parent.PointToClient(btnScreenLocation);
                    int packedLocation = (parentLocation.Y << 16) | (parentLocation.X & 0xFFFF);
                    IntPtr lParam = new IntPtr(packedLocation);
                    if (e.Button == MouseButtons.Left) {
                        WinMessageApi.PostMessage(handle, 0x00A2, 0, lParam);
                    }
                    if (e.Button == MouseButtons.Right) {
                        WinMessageApi.PostMessage(handle, 0x00A5, 0, lParam);
                    }
                } else {
                    throw new ArgumentException("Parent handle is zero");
                }
            }
            
        }

        /// <summary>
        /// The regions are released under the same lock as painting, so a paint in progress
        /// finishes before they are disposed.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing){
                if (brush != null){
                    brush.Dispose();
                }
                if (shadowBrush != null){
                    shadowBrush.Dispose();
                }
                lock (lockRegionObj) {
                    if (textRegion != null){
                        textRegion.Dispose();
                        textRegion = null;
                    }
                    if (shadowRegion != null){
                        shadowRegion.Dispose();
                        shadowRegion = null;
                    }
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
    }
}
