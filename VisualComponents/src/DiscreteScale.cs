/*
 * A WinForms user control that shows a horizontal scale with a fixed set of labeled marks and a
 * pointer image that always settles on one mark. Assigning ScaleMarks rebuilds two parallel label
 * lists: tick labels under the scale bar and caption labels below them, sharing one index with the
 * marks array. The pointer moves by drag-and-drop inside the inner panel, by clicks on the bar,
 * ticks or captions, by the mouse wheel, or by setting Value or SelectedMarkIndex. Each path ends
 * in SetFingerPosition or SetFingerPositionByLabel, which place the pointer, update currentMark
 * and raise DiscretMarkChanged. Resizing or changing the font recomputes the layout through
 * SetSize and SetScaleMarksSize, and two designer editors support editing the mark list and
 * picking Value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace VisualComponents
{
    public class DiscreteScale : UserControl
    {        
        #region Поля

        /// <summary>
        /// Tick labels ("|"), one per mark in ScaleMarks order; entry i here belongs with entry i
        /// of captures, because FillCaptures adds them in pairs and ClearCaptures empties both.
        /// </summary>
        private List<Label> titles = new List<Label>(); // Список делений шкалы
        private List<Label> captures = new List<Label>(); // Список подписей делений шкалы

        /// <summary>
        /// Cursor clip rectangle saved when a drag enters the panel and put back in panel_DragDrop,
        /// which DragLeave also reaches.
        /// </summary>
        private Rectangle cursorClip;

        /// <summary>
        /// Holds the pointer only while a drag is in progress over the panel; DragOver moves the
        /// pointer only when this is set.
        /// </summary>
        private PictureBox movedFinger;
        /// <summary>
        /// Last screen position seen by DragOver, used to skip repeated events at an unchanged
        /// point.
        /// </summary>
        private Point prevMousePoint;

        protected bool showToolTip = true;
        protected bool showValueWhileMove = true;

        private string[] scaleMarks;
        /// <summary>
        /// Text of the selected mark; SelectedMarkIndex is derived by looking this text up in
        /// scaleMarks.
        /// </summary>
        private string currentMark;

        #endregion

        #region Свойства

        /// <summary>
        /// These two colors belong to the scale bar label alone; the overridden ForeColor and
        /// BackColor color the panel, ticks and captions instead.
        /// </summary>
        [Browsable(true),
        Category("Appearance"),
        Description("Основной цвет шкалы"),
        RefreshProperties(RefreshProperties.Repaint),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ScaleForeColor
        {
            get
            {
                return this.lblScale.ForeColor;
            }
            set
            {
                this.lblScale.ForeColor = value;
            }
        }

        [Browsable(true),
        Category("Appearance"),
        Description("Фоновый цвет шкалы"),
        RefreshProperties(RefreshProperties.Repaint),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public Color ScaleBackColor
        {
            get
            {
                return this.lblScale.BackColor;
            }
            set
            {
                this.lblScale.BackColor = value;
            }
        }

        [Editor(typeof(StringArrayEditor), typeof(UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Localizable(true),
        Description("Список подписей для делений"),
        RefreshProperties(RefreshProperties.Repaint)]
        public string[] ScaleMarks
        {
            get
            {
                // Creates a one-element array on first read, so callers such as CaptureWidth and
                // FillCaptures can use Length without a null check.
                if (this.scaleMarks == null)
                {
                    this.scaleMarks = new string[] { "" };
                }
                return this.scaleMarks;
            }
            set
            {
                // Reference comparison: assigning the same array instance again does not rebuild
                // the labels, and neither does editing its elements in place.
                if (this.scaleMarks != value)
                {
                    this.scaleMarks = value;
                    // Labels must exist before selecting, because positioning searches captures.
                    this.FillCaptures();
                    if (this.scaleMarks.Length > 0)
                    {
                        // After a new mark list, the first mark is selected; at run time the event
                        // fires only if its text differs from the previous currentMark.
                        this.SelectedMarkIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a vertical strip covering the pointer's horizontal extent over the full control
        /// height and returns the first tick whose bounds intersect it, in list order. Example:
        /// pointer Left 40 and Width 10 give the strip x 40..50, so a tick spanning 30..130
        /// matches. Returns null when no tick lies under the pointer.
        /// </summary>
        private Label CurrentTitle
        {
            get
            {
                Rectangle fingerStrip = new Rectangle(this.pbFinger.Left, this.ClientRectangle.Top, 
                    this.pbFinger.Width, this.ClientRectangle.Height);
                foreach (Label title in titles)
                {
                    if ((title != null) && fingerStrip.IntersectsWith(new Rectangle(title.Location, title.Size)))
                    {
                        return title;
                    }
                }
                return null;
            }
        }

        private Label CurrentCapture
        {
            get
            {
                // IndexOf returns -1 when CurrentTitle is null, so the range check also covers the
                // case of no tick under the pointer.
                int i = this.titles.IndexOf(this.CurrentTitle);
                if ((i < captures.Count) && (i >= 0))
                {
                    return captures[i];
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Длина меток.
        /// </summary>
        private int CaptureWidth
        {
            get
            {
                // Spacing between neighboring marks is the bar width split over the gaps. Example:
                // bar width 300 with 4 marks gives 100. Fewer than two marks gives 0.
                if (this.ScaleMarks.Length < 2)
                {
                    return 0;
                }
                else
                {
                    return this.lblScale.Width / (this.ScaleMarks.Length - 1);
                }
            }
        }

        private int LineSpacing
        {
            get
            {
                // A Graphics object is created and disposed on every read, and one layout pass
                // reads this several times.
                using (Graphics g = this.CreateGraphics())
                {
                    return (int)this.Font.GetHeight(g);
                }
            }
        }

        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                // Label heights come from LineSpacing, so a font change must lay everything out
                // again.
                base.Font = value;
                this.SetSize();
            }
        }

        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                base.BackColor = value;
                // Pushes the new color to the panel and every tick and caption.
                this.SetScaleMarksColor();
            }
        }

        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                this.SetScaleMarksColor();
            }
        }

        [Browsable(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int SelectedMarkIndex
        {
            get
            {
                // Returns -1 when there are no marks or currentMark is not among them; with
                // duplicate mark texts, the first duplicate's index is returned.
                if (this.scaleMarks == null)
                {
                    return -1;
                }
                List<string> list = new List<string>(this.scaleMarks);
                return list.IndexOf(this.currentMark);
            }
            set
            {
                // In design mode the index goes through Value, which checks membership; at run
                // time SetFingerPosition(int) does the bounds check, and out-of-range values are
                // ignored in both.
                if (this.DesignMode)
                {
                    if ((value >= 0) && (value < this.ScaleMarks.Length))
                    {
                        this.Value = this.scaleMarks[value];
                    }
                }
                else
                {
                    this.SetFingerPosition(value);
                }
            }
        }

        [Editor(typeof(ScaleCurrentValueEditor), typeof(UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Visible),
        Description("Текущее значение"),
        RefreshProperties(RefreshProperties.Repaint)]
        public string Value
        {
            get
            {
                // ScaleCurrentValueEditor lists whatever this static field holds, so the dropdown
                // shows the marks of whichever scale last had its Value read.
                ScaleCurrentValueEditor.scaleMarks = this.scaleMarks;
                return this.currentMark;
            }
            set
            {
                // Unknown texts are ignored; this membership test is case-sensitive, while
                // SetFingerPosition then matches case-insensitively.
                List<string> list = new List<string>(this.scaleMarks);
                if (list.Contains(value))
                {
                    this.SetFingerPosition(value);
                }
            }
        }

        [Browsable(true),
        Category("Appearance"),
        Description("Показывать значения"),
        RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowToolTip
        {
            get
            {
                return this.showToolTip;
            }
            set
            {
                this.showToolTip = value;
            }
        }

        [Browsable(true),
        Category("Appearance"),
        Description("Показывать значения при перемещении"),
        RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowValueWhileMove
        {
            get
            {
                return this.showValueWhileMove;
            }
            set
            {
                this.showValueWhileMove = value;
            }
        } 
        #endregion

        public DiscreteScale()
        {
            this.InitializeComponent();
            if (this.DesignMode)
            {
                this.OnResize(EventArgs.Empty);
            }
            // The wheel handler is attached here rather than in InitializeComponent; the panel
            // receives wheel input once it has focus, which label_MouseClick gives it.
            this.panel.MouseWheel += new MouseEventHandler(panel_MouseWheel);
        }

        private void DiscreteScale_Load(object sender, EventArgs e)
        {
            // The hint label is moved from the inner panel to the parent so it can appear 2 px
            // below the control, outside its bounds. Afterwards the pointer is placed on any mark
            // chosen before the control loaded.
            this.panel.Controls.Remove(this.lblMessage);
            if (this.Parent != null)
            {
                this.Parent.Controls.Add(this.lblMessage);
                this.lblMessage.Top = this.Bottom + 2;
            }
            this.SetFingerPosition(this.currentMark);
        }

        private void SetFingerToStart()
        {
            // The -1 offset lines the pointer's left edge up with the bar's left edge.
            this.pbFinger.Left = this.lblScale.Left - 1;
        }

        /// <summary>
        /// Устанавливает указатель ползунка в положение captureText
        /// </summary>
        /// <param name="captureText">Указывает на подпись деления шкалы</param>
        public void SetFingerPosition(string captureText)
        {
            // Searches captures linearly, comparing lowercased texts, and stops at the first
            // match. The first mark pins the pointer to the bar's start, the last to its right
            // edge, and interior marks centre it on the tick. Example: tick Left 150 and Width 100
            // with pointer Width 10 give 150 + 50 - 5 = 195, then 194 because the width is even.
            // Unknown text changes nothing.
            if (captureText == null) return;

            for (int i = 0; i < captures.Count; i++)
            {
                Label capture = captures[i];
                if (capture.Text.ToLower() == captureText.ToLower())
                {
                    // The match is compared with the first and last labels by reference, so
                    // duplicate texts still resolve by their position.
                    if (capture == captures[0]) // Левый край
                    {
                        this.SetFingerToStart();
                    }
                    else if (capture == captures[captures.Count - 1]) // Правый край
                    {
                        this.pbFinger.Left = this.lblScale.Right - this.pbFinger.Width;
                    }
                    else // Не с краю
                    {
                        this.pbFinger.Left = this.titles[i].Left + this.titles[i].Width / 2 - this.pbFinger.Width / 2;
                        // This mirrors the one-pixel shift SetScaleMarksSize applies to captions
                        // of even-width ticks, keeping pointer and caption aligned.
                        if ((titles[i].Width % 2) == 0)
                        {
                            this.pbFinger.Left--;
                        }
                    }
                    // The event fires only when the selected text actually changes.
                    if (this.currentMark != capture.Text)
                    {
                        this.currentMark = capture.Text;
                        this.OnDiscretMarkChanged();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Устанавливает указатель ползунка в положение присвоенное индексу
        /// </summary> 
        public void SetFingerPosition(int index)
        {
            // Out-of-range indexes and a missing mark list are silently ignored.
            if ((this.scaleMarks != null) && (index >= 0) && (index < this.scaleMarks.Length))
            {
                this.SetFingerPosition(this.scaleMarks[index]);
            }
        }

        private void pbFinger_MouseDown(object sender, MouseEventArgs e)
        {
            // A left press starts a modal drag of pbFinger itself. DoDragDrop returns only after a
            // drop or cancel, while the panel_Drag handlers move the pointer. A result other than
            // Move restores the saved location; Move snaps the pointer to the tick under it. Other
            // buttons only refresh the tooltip with the current mark.
            if (this.pbFinger.Visible)
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    if (this.pbFinger.Image != Properties.Resources.SliderPressed)
                    {
                        this.pbFinger.Image = Properties.Resources.SliderPressed;
                    }
                    Point location = this.pbFinger.Location;
                    // The hint label is shown during the drag only when ShowValueWhileMove is set,
                    // and is hidden again once DoDragDrop returns.
                    this.lblMessage.Visible = this.ShowValueWhileMove;
                    if (this.pbFinger.DoDragDrop(this.pbFinger, DragDropEffects.Move) != DragDropEffects.Move)
                    {
                        this.pbFinger.Location = location;
                    }
                    else
                    {
                        Label currentTitle = this.CurrentTitle;
                        this.SetFingerPositionByLabel(currentTitle);
                    }
                    this.lblMessage.Visible = false;
                }
                else
                {
                    Label capture = this.CurrentCapture;
                    if (this.ShowToolTip)
                    {
                        this.toolTip.SetToolTip(this.pbFinger, capture != null ? capture.Text : "");
                    }
                }
            }
        }

        private void pbFinger_MouseEnter(object sender, EventArgs e)
        {
            if (this.pbFinger.Image != Properties.Resources.SliderMouseOver)
            {
                this.pbFinger.Image = Properties.Resources.SliderMouseOver;
            }
        }

        private void pbFinger_MouseLeave(object sender, EventArgs e)
        {
            // While the left button is held, for example when the pointer slips out from under the
            // cursor during a drag, the current image is kept.
            if ((Control.MouseButtons != MouseButtons.Left) &&
                (this.pbFinger.Image != Properties.Resources.SliderNormal))
            {
                this.pbFinger.Image = Properties.Resources.SliderNormal;
            }
        }

        private void pbFinger_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.pbFinger.Image != Properties.Resources.SliderNormal)
            {
                this.pbFinger.Image = Properties.Resources.SliderNormal;
            }
        }

        private void panel_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts only this control's own pointer. It saves the cursor clip and confines the
            // cursor to a one-pixel-high strip along the bar's bottom edge, in screen coordinates,
            // so dragging can only move horizontally within the bar's width.
            PictureBox pb = e.Data.GetData(typeof(PictureBox)) as PictureBox;
            if ((pb != null) && ((PictureBox)e.Data.GetData(typeof(PictureBox)) == this.pbFinger)) // Элемент перетаскивается
            {
                this.movedFinger = pb;
                ((Panel)sender).Controls.Add(this.movedFinger);
                this.movedFinger.BringToFront();
                this.cursorClip = Cursor.Clip;
                Cursor.Clip = this.lblScale.RectangleToScreen(new Rectangle(
                this.lblScale.ClientRectangle.Left, this.lblScale.ClientRectangle.Bottom,
                this.lblScale.ClientRectangle.Width, 1));
            }
        }

        private void panel_DragOver(object sender, DragEventArgs e)
        {
            if (e.AllowedEffect == DragDropEffects.Move)
            {
                if (!e.Data.GetDataPresent(typeof(PictureBox)))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                if (this.movedFinger != null)
                {
                    // DragOver keeps firing while the mouse stands still, so identical positions
                    // are skipped.
                    if ((e.X == this.prevMousePoint.X) && (e.Y == this.prevMousePoint.Y))
                    {
                        return;
                    }
                    this.prevMousePoint = new Point(e.X, e.Y);

                    // Drag event coordinates are screen coordinates; they are converted to panel
                    // coordinates, and the pointer is centred on the cursor.
                    Point point = ((Panel)sender).PointToClient(new Point(e.X, e.Y));
                    this.movedFinger.Left = point.X - movedFinger.Width / 2;

                    Label currentTitle = this.CurrentTitle;
                    if (currentTitle != null)
                    {
                        lblMessage.Text = currentTitle.Text;
                        // The hint's position is taken relative to the parent because the hint now
                        // lives there.
                        if (this.Parent != null) // Указываем позицию относительно родителя, чтобы перемещение мыши не изменяло положение подсказки
                        {
                            point = this.Parent.PointToClient(new Point(e.X, e.Y));
                        }
                        // The hint goes 15 px right of the cursor, but its right edge is kept 2 px
                        // inside the control. Example: Right 300, hint width 40, cursor x 260: 260
                        // + 15 + 40 = 315 exceeds 300, so Left becomes 258.
                        this.lblMessage.Left = point.X + 15 + this.lblMessage.Width <= this.Right ? point.X + 15 :
                            this.Right - this.lblMessage.Width - 2;
                    }
                    // Lets pending window messages, such as repaints of the moved pointer, run
                    // while the modal drag loop is active.
                    Application.DoEvents();
                    e.Effect = DragDropEffects.Move;
                }
            }
        }

        private void panel_DragDrop(object sender, DragEventArgs e)
        {
            if (this.movedFinger != null)
            {
                this.movedFinger = null;
            }

            // The cursor clip is restored here on both a drop and a leave, because DragLeave calls
            // this method.
            Cursor.Clip = this.cursorClip;
            // Raises MouseUp on the control itself, not on pbFinger.
            this.OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            // Chooses the hover image if the drop point lies over the pointer, otherwise the
            // normal image. Called from DragLeave, the coordinates are 0,0.
            if (this.pbFinger.RectangleToScreen(this.pbFinger.ClientRectangle).Contains(
                this.panel.PointToScreen(new Point(e.X, e.Y))))
            {
                if (this.pbFinger.Image != Properties.Resources.SliderMouseOver)
                {
                    this.pbFinger.Image = Properties.Resources.SliderMouseOver;
                }
            }
            else
            {
                this.pbFinger.Image = Properties.Resources.SliderNormal;
            }
        }

        private void panel_DragLeave(object sender, EventArgs e)
        {
            this.panel_DragDrop(sender, new DragEventArgs(null, 0, 0, 0, DragDropEffects.None, DragDropEffects.None));
        }

        /// <summary>
        /// Устанавливает указатель ползунка в положение указанное виджетом
        /// </summary>
        /// <param name="currentTitle">Указывает устанавливаемую позицию ползунка</param>
        private void SetFingerPositionByLabel(Label currentTitle)
        {
            // Places the pointer the same way SetFingerPosition does, but starting from a tick
            // label; finding the right edge through captures.Count relies on both lists having
            // equal length. A null label leaves the pointer where it is.
            if (titles != null && titles.Count > 0)
            {
                if (currentTitle == titles[0]) // Левый край
                {
                    this.pbFinger.Left = this.lblScale.Left - 1;
                }
                else if (currentTitle == titles[captures.Count - 1]) // Правый край
                {
                    this.pbFinger.Left = this.lblScale.Right - this.pbFinger.Width;
                }
                else if (currentTitle != null) // Не с краю
                {
                    this.pbFinger.Left = currentTitle.Left + currentTitle.Width / 2 - this.pbFinger.Width / 2;
                    if ((currentTitle.Width % 2) == 0)
                    {
                        this.pbFinger.Left--;
                    }
                }
                // The selected text is read back from whatever caption lies under the pointer's
                // new position, not from the argument.
                this.currentMark = this.CurrentCapture == null ? "" : this.CurrentCapture.Text;
                if (this.ShowToolTip)
                {
                    this.toolTip.SetToolTip(this.pbFinger, this.CurrentCapture != null ? this.CurrentCapture.Text : "");
                }
                // Unlike SetFingerPosition, this raises the event even when the mark has not
                // changed.
                this.OnDiscretMarkChanged();
            }
        }

        private void label_MouseClick(object sender, MouseEventArgs e)
        {
            // Wired to MouseDown of the bar, the panel, and every tick and caption, so it acts on
            // press. Clicks on the panel itself are not Labels and end here.
            if ((e.Button != MouseButtons.Left) || !(sender is Label))
            {
                return;
            }

            // Focusing the panel lets later wheel input reach panel_MouseWheel.
            this.panel.Focus();
            Label tag = sender as Label;
            if (tag == this.lblScale) // Щелчок в районе шкалы
            {
                foreach (Label title in titles) // Определяем область деления
                {
                    // A tick's hit area spans its width and reaches 3 px above the bar's top
                    // through the bar's height. The click point is converted from bar coordinates
                    // to panel coordinates by way of the screen.
                    Rectangle hitArea = new Rectangle(title.Left, this.lblScale.Top - 3, title.Width, this.lblScale.Height + 3);
                    if (hitArea.Contains(tag.Parent.PointToClient(tag.PointToScreen(e.Location))))
                    {
                        this.SetFingerPositionByLabel(title);
                        break;
                    }
                }
            }
            else if (this.captures.Contains(tag)) // Выполняем клик по подписи деления, соответствующую title_n_click
            {
                // A caption click selects the tick with the same index.
                int i = this.captures.IndexOf(tag);
                if ((i < titles.Count) && (i >= 0))
                {
                    this.SetFingerPositionByLabel(titles[i]);
                }
            }
            else if (titles.Contains(tag)) // Выполняем клик непосредственно по title_n
            {
                this.SetFingerPositionByLabel(tag);
            }
        }

        private void panel_MouseWheel(object sender, MouseEventArgs e)
        {
            // One standard wheel notch (MouseWheelScrollDelta) moves one mark, and a positive
            // delta moves toward higher indexes. Smaller deltas truncate to 0 and do nothing;
            // targets past either end are ignored rather than wrapped.
            int notches = e.Delta / SystemInformation.MouseWheelScrollDelta;
            int i = this.captures.IndexOf(this.CurrentCapture);
            if (i != -1)
            {
                int target = i + notches;
                if ((target >= 0) && (target < this.captures.Count))
                {
                    this.SetFingerPositionByLabel(this.titles[target]);
                }
            }
        }

        #region Событие изменения деления шкалы

        /// <summary>
        /// Handlers receive the scale and the newly selected mark text.
        /// </summary>
        public delegate void DiscretMarkChangedDelegate(object scale, string capture);

        private delegate void SetFingerPositionDelegate(object left);

        private DiscretMarkChangedDelegate discretMarkChangedHandlers;

        public event DiscretMarkChangedDelegate DiscretMarkChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding means a handler subscribed twice is still called only
                // once. Both accessors lock on the instance.
                this.discretMarkChangedHandlers -= value;
                this.discretMarkChangedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.discretMarkChangedHandlers -= value;
            }
        }

        private void OnDiscretMarkChanged()
        {
            if (this.discretMarkChangedHandlers != null)
            {
                try
                {
                    // A handler's exception is published through ExceptionManager instead of
                    // reaching the mouse or drag code that raised the event; handlers after the
                    // one that threw are not called.
                    this.discretMarkChangedHandlers(this, this.currentMark);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex, null, null, 0);
                }
            }
        }
        #endregion

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // Every size change recomputes the bar, pointer and mark layout.
            this.SetSize();
        }

        /// <summary>
        /// Добавляет отметки для шкалы
        /// </summary>
        private void FillCaptures()
        {
            // Old labels are disposed first. With two or more marks, a tick/caption pair is
            // created for each mark; with fewer, no labels are made. Positions are set afterwards
            // by SetScaleMarksSize, not inside this loop.
            this.ClearCaptures();

            if (this.ScaleMarks.Length > 1)
            {
                int x = lblScale.Left;
                int i = 0;
                foreach (string scaleMark in this.ScaleMarks)
                {
                    Label title_n = new Label();
                    title_n.Font = this.Font;
                    title_n.MouseDown += new MouseEventHandler(label_MouseClick);

                    // End labels align toward the outside and interior ones are centred, matching
                    // where the pointer sits at each end.
                    if (i == 0) // Элемент левый
                    {
                        title_n.TextAlign = ContentAlignment.MiddleLeft;
                    }
                    else if (i == this.ScaleMarks.Length - 1) // Элемент правый
                    {
                        title_n.TextAlign = ContentAlignment.MiddleRight;
                    }
                    else // Не с краю
                    {
                        title_n.TextAlign = ContentAlignment.MiddleCenter;
                    }
                    title_n.Text = "|";

                    titles.Add(title_n);
                    this.panel.Controls.Add(title_n);

                    Label capture_n = new Label();
                    capture_n.TextAlign = title_n.TextAlign;
                    capture_n.Text = scaleMark;
                    // AutoSize lets each caption's width follow its text, and SetScaleMarksSize
                    // uses that width to centre it.
                    capture_n.AutoSize = true;
                    capture_n.MouseDown += new MouseEventHandler(label_MouseClick);

                    captures.Add(capture_n);
                    this.panel.Controls.Add(capture_n);

                    x += title_n.Width;
                    ++i;
                }
                this.SetScaleMarksSize();
                this.SetScaleMarksColor();
            }
            // Keeps the pointer above the newly added labels in z-order.
            this.pbFinger.BringToFront();
        }

        private void SetScaleMarksColor()
        {
            this.panel.BackColor = this.BackColor;
            this.panel.ForeColor = this.ForeColor;
            for (int i = 0; i < titles.Count; i++)
            {
                // Indexes captures by the titles count, which holds because the lists are filled
                // in pairs.
                this.titles[i].BackColor = this.captures[i].BackColor = this.BackColor;
                this.titles[i].ForeColor = this.captures[i].ForeColor = this.ForeColor;
            }
        }

        private void SetSize()
        {
            //Установка необходимых размеров/положения основного контрола
            this.panel.Location = new Point(0, 0);
            // The bar is inset on the left by half the pointer width and is two pointer widths
            // narrower than the client area. Below it, the layout leaves room for two lines of
            // text (half-line ticks, full-line captions). Example: client 300x60, pointer 10 wide,
            // line height 13: Left 5, Width 280, Top 3, Height 60 - 26 - 3 = 31, and the pointer
            // height 31 + 6 = 37 extends 3 px past the bar's top and bottom.
            this.panel.Size = this.Size;
            this.lblScale.Left = this.ClientRectangle.Left + this.pbFinger.Width / 2;
            this.lblScale.Width = this.ClientRectangle.Width - this.pbFinger.Width * 2;
            this.lblScale.Top = this.ClientRectangle.Top + 3;
            this.lblScale.Height = this.ClientRectangle.Height - this.LineSpacing * 2 - this.lblScale.Top;
            this.pbFinger.Top = this.ClientRectangle.Top;
            this.pbFinger.Height = (this.lblScale.Height + (this.lblScale.Top - this.ClientRectangle.Top) * 2);
            this.lblMessage.Top = this.Bottom + 2;

            this.SetScaleMarksSize();

            // Reapplies the selected mark so the pointer follows its tick to the tick's new
            // position.
            if (this.scaleMarks != null)
            {
                this.SetFingerPosition(this.currentMark);
            }
        }

        /// <summary>
        /// Устанавливает размеры отметок шкалы
        /// </summary>
        private void SetScaleMarksSize()
        {
            // Ticks are laid out left to right from the bar's left edge. End ticks get half the
            // spacing, so together the ticks fill the bar. Example: width 300 with 4 marks gives
            // 50 + 100 + 100 + 50.
            int x = lblScale.Left;
            for (int i = 0; i < titles.Count; i++)
            {
                titles[i].Font = captures[i].Font = this.Font;
                titles[i].Top = lblScale.Bottom;
                titles[i].Height = this.LineSpacing / 2;
                captures[i].Top = titles[i].Bottom;
                captures[i].Height = this.LineSpacing;

                if (i == 0 || i == titles.Count - 1)
                {
                    titles[i].Width = this.CaptureWidth / 2;

                }
                else
                {
                    titles[i].Width = this.CaptureWidth;
                }

                if (i == 0) // Левый край
                {
                    titles[i].Left = x;
                    // The first caption is centred on the bar's left edge and then moved 5 px
                    // right.
                    captures[i].Left = titles[i].Left - captures[i].Width / 2 + 5;
                }
                else if (i == titles.Count - 1) // Правый край
                {
                    // The last tick is anchored to the bar's right edge rather than to x,
                    // absorbing the remainder of CaptureWidth's integer division. Example: width
                    // 301 with 4 marks leaves x one pixel short.
                    titles[i].Left = this.lblScale.Right - titles[i].Width;
                    // The last caption is centred on the bar's right edge and then moved 5 px
                    // left.
                    captures[i].Left = titles[i].Right - captures[i].Width / 2 - 5;
                }
                else // Не с краю
                {
                    titles[i].Left = x;
                    // An interior caption is centred under its tick. Example: tick at 55 with
                    // width 100 and caption width 30 gives 55 + 50 - 15 = 90, then 89 for the even
                    // width.
                    captures[i].Left = x + titles[i].Width / 2 - captures[i].Width / 2;
                    if ((titles[i].Width % 2) == 0)
                    {
                        captures[i].Left--;
                    }
                }
                x += titles[i].Width;
            }
        }

        /// <summary>
        /// Удаляет все отметки шкалы
        /// </summary>
        private void ClearCaptures()
        {
            // Each label is removed from the panel and disposed before the lists are emptied, so
            // FillCaptures can rebuild from scratch.
            foreach (Control title in this.titles)
            {
                this.panel.Controls.Remove(title);
                title.Dispose();
            }
            this.titles.Clear();
            foreach (Control capture in this.captures)
            {
                this.panel.Controls.Remove(capture);
                capture.Dispose();
            }
            this.captures.Clear();
        }

        public new void Dispose()
        {
            base.Dispose();
            this.ClearCaptures();
        }

        private void DiscreteScale_EnabledChanged(object sender, EventArgs e)
        {
            // Enabling always resets the pointer to its normal image, whatever it showed before.
            if (this.Enabled)
            {
                this.pbFinger.Image = Properties.Resources.SliderNormal;
            } 
            else
            {
                this.pbFinger.Image = Properties.Resources.SliderInactive;
            }
        }

        #region Component Designer generated code
        /// Required designer variable.
        private System.ComponentModel.IContainer components = null;

        private Label lblScale;
        private ToolTip toolTip;
        private Label lblMessage;
        private Panel panel;
        private PictureBox pbFinger;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblScale = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblMessage = new System.Windows.Forms.Label();
            this.panel = new System.Windows.Forms.Panel();
            this.pbFinger = new System.Windows.Forms.PictureBox();
            this.panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinger)).BeginInit();
            this.SuspendLayout();
            // 
            // lblScale
            // 
            this.lblScale.BackColor = System.Drawing.Color.Red;
            this.lblScale.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblScale.Location = new System.Drawing.Point(3, 9);
            this.lblScale.Name = "lblScale";
            this.lblScale.Size = new System.Drawing.Size(37, 17);
            this.lblScale.TabIndex = 0;
            this.lblScale.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label_MouseClick);
            // 
            // lblMessage
            // 
            this.lblMessage.AutoSize = true;
            this.lblMessage.BackColor = System.Drawing.SystemColors.Info;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.lblMessage.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            this.lblMessage.Location = new System.Drawing.Point(6, 26);
            this.lblMessage.Name = "lblMessage";
            this.lblMessage.Size = new System.Drawing.Size(67, 15);
            this.lblMessage.TabIndex = 2;
            this.lblMessage.Text = "Сообщение";
            this.lblMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblMessage.Visible = false;
            // 
            // panel
            // 
            this.panel.AllowDrop = true;
            this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom
            | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.panel.Controls.Add(this.pbFinger);
            this.panel.Controls.Add(this.lblMessage);
            this.panel.Controls.Add(this.lblScale);
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(86, 53);
            this.panel.TabIndex = 4;
            this.panel.DragDrop += new System.Windows.Forms.DragEventHandler(this.panel_DragDrop);
            this.panel.DragEnter += new System.Windows.Forms.DragEventHandler(this.panel_DragEnter);
            this.panel.DragOver += new System.Windows.Forms.DragEventHandler(this.panel_DragOver);
            this.panel.DragLeave += new System.EventHandler(this.panel_DragLeave);
            this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.label_MouseClick);
            // 
            // pbFinger
            // 
            this.pbFinger.Image = global::VisualComponents.Properties.Resources.SliderNormal;
            this.pbFinger.InitialImage = null;
            this.pbFinger.Location = new System.Drawing.Point(3, 0);
            this.pbFinger.Name = "pbFinger";
            this.pbFinger.Size = new System.Drawing.Size(10, 35);
            this.pbFinger.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pbFinger.TabIndex = 3;
            this.pbFinger.TabStop = false;
            this.pbFinger.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pbFinger_MouseDown);
            this.pbFinger.MouseEnter += new System.EventHandler(this.pbFinger_MouseEnter);
            this.pbFinger.MouseLeave += new System.EventHandler(this.pbFinger_MouseLeave);
            this.pbFinger.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pbFinger_MouseUp);
            // 
            // DiscreteScale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Name = "DiscreteScale";
            this.Size = new System.Drawing.Size(86, 53);
            this.Load += new System.EventHandler(this.DiscreteScale_Load);
            this.EnabledChanged += new System.EventHandler(this.DiscreteScale_EnabledChanged);
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinger)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
    }

    /// <summary>
    /// Редактор коллекции для elements
    /// </summary>
    public class StringArrayEditor : ArrayEditor
    {
        public StringArrayEditor(Type type) : base(type) { }

        /// <summary>
        /// Entries added in the designer's array editor start as empty strings.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            if (itemType == typeof(string))
            {
                return "";
            }
            return base.CreateInstance(itemType);
        }
    }

    /// <summary>
    /// Редактор свойства Value
    /// </summary>
    public class ScaleCurrentValueEditor : UITypeEditor
    {
        /// <summary>
        /// Shared by every editor and every scale; DiscreteScale.Value's getter fills it.
        /// </summary>
        public static string[] scaleMarks;

        private IWindowsFormsEditorService edSvc = null;

        /// <summary>
        /// One ListBox per editor instance, cleared and refilled on each edit.
        /// </summary>
        private ListBox Box1 = new ListBox();
        
        public ScaleCurrentValueEditor()
        {
            this.Box1.BorderStyle = BorderStyle.None;
            this.Box1.Click += new EventHandler(Box1_Click);
        }

        /// <summary>
        /// Closing the dropdown ends the blocking DropDownControl call in EditValue, which then
        /// returns the clicked item.
        /// </summary>
        private void Box1_Click(object sender, EventArgs e)
        {
            this.edSvc.CloseDropDown();
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        /// <summary>
        /// Reloads the items from the static marks. Height is ItemHeight times (count + 1), capped
        /// at 200 px. Example: ItemHeight 13 with 5 marks gives 78; 20 marks gives 273, capped to
        /// 200. Without the editor service, the value comes back unchanged.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            Box1.Items.Clear(); // Clear out the old values
            Box1.Items.AddRange(scaleMarks);
            Box1.Height = Box1.PreferredHeight;

            edSvc = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

            if (edSvc != null)
            {// Изменим высоту контрола, в зависимости от количества строк, но не выше 200px
                int height = this.Box1.ItemHeight * (this.Box1.Items.Count + 1);
                this.Box1.Height = height < 200 ? height : 200; 

                edSvc.DropDownControl(Box1); // Show the ListBox

                // When nothing was picked, the current value is selected so that it is returned if
                // it is among the items.
                if (Box1.SelectedItem == null)
                {
                    Box1.SelectedItem = value;
                }

                return Box1.SelectedItem;
            }

            return value;
        }
    }
}
