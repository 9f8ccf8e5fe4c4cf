/*
 * Implements a draggable, resizable frame whose shape is a Region that UpdateRegion rebuilds
 * whenever the bound width, title height, title text or size change. The three mouse handlers
 * share drag state. OnMouseDown picks the part that was hit and records the screen start point and
 * the bounds. OnMouseMove recomputes the bounds from that snapshot on each move. OnMouseUp
 * releases capture and clears every part flag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VisualComponents;

namespace Peldatro.DeviceSettings.WinForms
{
    /// <summary>
    /// Frame of one detection area over the video. Only the frame, the corner grip and the title
    /// box are part of the control, so the video stays visible inside. Dragging the title box
    /// moves the frame, dragging an edge or the lower right corner resizes it, in steps of the
    /// grid increments. Each step is offered to MovedHandlers first; an Effect of None refuses it.
    /// </summary>
    public class BorderControl : Control
    {
        private const int GripSize = 8;
        private readonly int widthIncrement;
        private readonly int heightIncrement;
        private int boundWidth = 2;
        private int titleHeight;
        private Point dragStart;
        private Rectangle boundsAtDragStart;
        private bool isMoving;

        public event MovedHandler MovedHandlers;

        public Color BoundColor { get; set; } = Color.Red;
        public bool IsLeftBoundMoved { get; private set; }
        public bool IsTopMoved { get; private set; }
        public bool IsRightBoundMoved { get; private set; }
        public bool IsDownBoundMoved { get; private set; }
        public bool IsRightLowerAngleMoved { get; private set; }

        public int BoundWidth
        {
            get { return boundWidth; }
            set { boundWidth = value; UpdateRegion(); }
        }

        public int TitleHeight
        {
            get { return titleHeight; }
            set { titleHeight = value; UpdateRegion(); }
        }

        public string TitleText
        {
            get { return Text; }
            set { Text = value; UpdateRegion(); }
        }

        public BorderControl(Point location, Size size, int widthIncrement, int heightIncrement)
        {
            // Raising increments below 1 to 1 keeps the snapping division in OnMouseMove from
            // dividing by zero.
            this.widthIncrement = Math.Max(widthIncrement, 1);
            this.heightIncrement = Math.Max(heightIncrement, 1);
            // With these styles OnPaint draws everything itself, and the control is repainted on
            // each resize.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Bounds = new Rectangle(location, size);
            UpdateRegion();
        }

        /// <summary>
        /// The title box holds TitleText and is TitleHeight high, or as high as the text when that is 0.
        /// </summary>
        private Rectangle TitleRectangle
        {
            get
            {
                Size text = TextRenderer.MeasureText(Text ?? "", Font);
                return new Rectangle(0, 0, text.Width + 2, titleHeight > 0 ? titleHeight : text.Height);
            }
        }

        private Rectangle CornerRectangle
        {
            get { return new Rectangle(Width - GripSize, Height - GripSize, GripSize, GripSize); }
        }

        private void UpdateRegion()
        {
            // The region starts as the whole client area, loses the interior inset by boundWidth,
            // and gets the title box and corner grip added back. With boundWidth 2 only a 2-pixel
            // ring plus those boxes remains, and only those pixels are drawn or receive the mouse.
            Region region = new Region(ClientRectangle);
            region.Exclude(Rectangle.Inflate(ClientRectangle, -boundWidth, -boundWidth));
            region.Union(TitleRectangle);
            region.Union(CornerRectangle);
            Region = region;
            Invalidate();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            UpdateRegion();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(BoundColor))
                e.Graphics.FillRectangle(brush, ClientRectangle);
            TextRenderer.DrawText(e.Graphics, Text, Font, TitleRectangle, Color.White);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left)
                return;
            // The grip takes precedence over the title, and both over the edges. A press within
            // boundWidth of the lower left corner sets both the left and down flags. The upper
            // left corner lies inside the title box, so pressing there moves the frame.
            IsRightLowerAngleMoved = CornerRectangle.Contains(e.Location);
            isMoving = !IsRightLowerAngleMoved && TitleRectangle.Contains(e.Location);
            bool isEdge = !IsRightLowerAngleMoved && !isMoving;
            IsLeftBoundMoved = isEdge && e.X < boundWidth;
            IsTopMoved = isEdge && e.Y < boundWidth;
            IsRightBoundMoved = isEdge && e.X >= Width - boundWidth;
            IsDownBoundMoved = isEdge && e.Y >= Height - boundWidth;
            // The start point is kept in screen coordinates because the control itself moves
            // during the drag.
            dragStart = PointToScreen(e.Location);
            boundsAtDragStart = Bounds;
            Capture = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!Capture || e.Button != MouseButtons.Left)
                return;
            Point screen = PointToScreen(e.Location);
            // Offsets are snapped to the nearest increment. With widthIncrement 8, a 13-pixel move
            // gives round(1.625) = 2, so dx is 16, while a 3-pixel move gives 0.
            int dx = (int)Math.Round((double)(screen.X - dragStart.X) / widthIncrement) * widthIncrement;
            int dy = (int)Math.Round((double)(screen.Y - dragStart.Y) / heightIncrement) * heightIncrement;
            // Starting from the snapshot instead of the current Bounds keeps repeated move events
            // from accumulating snapping error.
            Rectangle r = boundsAtDragStart;
            if (isMoving)
                r.Offset(dx, dy);
            if (IsLeftBoundMoved) { r.X += dx; r.Width -= dx; }
            if (IsTopMoved) { r.Y += dy; r.Height -= dy; }
            if (IsRightBoundMoved || IsRightLowerAngleMoved) r.Width += dx;
            if (IsDownBoundMoved || IsRightLowerAngleMoved) r.Height += dy;
            // Unchanged bounds raise no event, and a size below MinimumSize is dropped, not
            // clamped.
            if (r == Bounds || r.Width < MinimumSize.Width || r.Height < MinimumSize.Height)
                return;

            DragEventArgs args = new DragEventArgs(null, 0, screen.X, screen.Y, DragDropEffects.Move, DragDropEffects.Move);
            MovedHandlers?.Invoke(this, r, args);
            if (args.Effect != DragDropEffects.None)
                Bounds = r;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Capture = false;
            // Clearing the flags stops the next press from reusing the previous drag's part.
            isMoving = IsLeftBoundMoved = IsTopMoved = IsRightBoundMoved = IsDownBoundMoved = IsRightLowerAngleMoved = false;
        }
    }
}
