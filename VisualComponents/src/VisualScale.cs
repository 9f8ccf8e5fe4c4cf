/*
 * A horizontal slider control whose value is read from and written to the pixel position of a
 * thumb image (pbFinger) over a track label (lblScale). Both sit in a panel that fills the
 * control. Value maps the thumb's centre linearly from the track's left edge and width onto
 * Minimum..Maximum, and the setter does the inverse, marshalling to the UI thread through a
 * delegate created on Load. The thumb moves when the user clicks the panel or drags it: a drag is
 * started with DoDragDrop using the thumb itself as the data. DragEnter clips the cursor to the
 * track, DragOver moves the thumb and the floating lblMessage, and DragDrop or DragLeave restores
 * the clip and the thumb image. Each move raises FingerPositionChanged with the new Value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VisualComponents.Properties;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace VisualComponents
{
    public class VisualScale : UserControl
    {

        #region Свойства

        #region Categories Appearance

        [Browsable(true),
         Category("Appearance"),
         Description("Основной цвет шкалы"),
         RefreshProperties(RefreshProperties.Repaint)]
        public Color ScaleForeColor
        {
            // Pass-through to the track label; the colour is not stored anywhere else.
            get { return lblScale.ForeColor; }
            set { lblScale.ForeColor = value; }
        }

        [Browsable(true),
         Category("Appearance"),
         Description("Фоновый цвет шкалы"),
         RefreshProperties(RefreshProperties.Repaint)]
        public Color ScaleBackColor
        {
            get { return lblScale.BackColor; }
            set { lblScale.BackColor = value; }
        }

        /// <summary>
        /// The default range is 0..100, since minimum starts at the double default of 0.
        /// </summary>
        protected double maximum = 100;
        [Browsable(true),
         Category("Appearance"),
         Description("Максимальное значение"),
         RefreshProperties(RefreshProperties.Repaint)]
        public double Maximum
        {
            get { return maximum; }
            set
            {
                // If the new maximum falls below minimum, minimum is pulled to one under it. For
                // example, min 10 and Maximum set to 5 gives min 4. Equal values are left as they
                // are.
                maximum = value;
                if (minimum > maximum)
                    minimum = maximum - 1;
            }
        }

        protected double minimum;
        [Browsable(true),
         Category("Appearance"),
         Description("Минимальное значение"),
         RefreshProperties(RefreshProperties.Repaint)]
        public double Minimum
        {
            get { return minimum; }
            set
            {
                // This mirrors Maximum: a minimum above maximum pushes maximum to minimum + 1, for
                // example max 3 and Minimum set to 8 gives max 9.
                minimum = value;
                if (maximum < minimum)
                    maximum = minimum + 1;
            }
        }

        /// <summary>
        /// Read by pbFinger_MouseDown to decide whether to set the panel's tooltip to the current
        /// Value.
        /// </summary>
        protected bool showToolTip = true;
        [Browsable(true),
         Category("Appearance"),
         Description("Показывать значения"),
         RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowToolTip
        {
            get { return showToolTip; }
            set
            {
                showToolTip = value;
            }
        }

        /// <summary>
        /// Decides whether lblMessage is made visible for the duration of a thumb drag.
        /// </summary>
        protected bool showValueWhileMove = true;
        [Browsable(true),
         Category("Appearance"),
         Description("Показывать значения при перемещении"),
         RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowValueWhileMove
        {
            get { return showValueWhileMove; }
            set
            {
                showValueWhileMove = value;
            }
        }

        [Browsable(true),
         Category("Appearance"),
         Description("Граница самой шкалы"),
         RefreshProperties(RefreshProperties.Repaint)]
        public BorderStyle ScaleBorderStyle
        {
            get { return lblScale.BorderStyle; }
            set { lblScale.BorderStyle = value; }
        }

        #endregion

        #region Category Behavior

        public virtual double Value
        {
            get 
            {
                // A collapsed track (width 0 or less) yields 0 instead of dividing by its width.
                // Otherwise the thumb's centre offset from the track's left edge is scaled onto
                // the range. Example: range 0..100, track Left 5 and Width 200, thumb Left 100 and
                // Width 10 gives a centre of 105 and an offset of 100, so the value is 100*100/200
                // = 50.
                if (lblScale.Width > 0)
                {
                    // The lock on pbFinger is shared with the same-thread branch of the setter, so
                    // reads do not interleave with a position write.
                    lock (pbFinger)
                    {
                        return minimum + ((pbFinger.Left + pbFinger.Width / 2) - lblScale.Left) * (maximum - minimum) / lblScale.Width;
                    }
                }
                else
                { 
                    return 0;
                }
            }
            set 
            {
                // Values outside Minimum..Maximum are ignored with no error and no change.
                if (value >= minimum && value <= maximum)
                {
                    // This is the inverse of the getter, truncated to int. With the getter's
                    // numbers, 50 gives 5 - 5 + 200*0.5 = 100. The thumb is written only if this
                    // pixel differs from its current Left.
                    int left = (int)((lblScale.Left - (pbFinger.Width / 2)) + lblScale.Width * (value - minimum) / (maximum - minimum));
                    if (left != pbFinger.Left)
                    {
                        // Off the UI thread, the boxed left is sent through setFingerPosition, the
                        // delegate created in VisualScale_Load; that path does not take the lock.
                        if (InvokeRequired)
                            Invoke(setFingerPosition, left);
                        else
                        {
                            lock (pbFinger)
                            {
                                SetFingerPosition(left);
                            }
                        }
                    }
                }
            }
        }

        #endregion

        #endregion

        #region Делегаты

        /// <summary>
        /// The parameter is object so that the int can be passed in the Invoke argument array and
        /// unboxed in SetFingerPosition.
        /// </summary>
        private delegate void SetFingerPositionDelegate(object left);
        private SetFingerPositionDelegate setFingerPosition = null;

        #endregion

        #region Дополнительные переменные экземпляра

        /// <summary>
        /// Set in panel_DragEnter when the drag data is this control's own thumb and cleared in
        /// panel_DragDrop. panel_DragOver moves it only while it is non-null.
        /// </summary>
        private PictureBox movedFinger;

        /// <summary>
        /// The last screen point seen by panel_DragOver, used to drop DragOver events that arrive
        /// while the mouse has not moved.
        /// </summary>
        private Point prevMousePoint = new Point();
        /// <summary>
        /// The cursor clip in force before a drag, saved in panel_DragEnter and restored in
        /// panel_DragDrop.
        /// </summary>
        private Rectangle cursorClip = Rectangle.Empty;

        #endregion

        /// <summary>
        /// Создает новый экземпляр нашего класса
        /// </summary>
        public VisualScale()
        {
            //Инициализируем наш визуальный компонент
            InitializeComponent();

            //В режиме разработки вызываем событие Resize, для
            //инициализации начальных размеров клиентской области
            if (DesignMode)
                OnResize(EventArgs.Empty);

            //Перемещаем ползунок на начальную позицию
            SetFingerToStart();
        }

        /// <summary>
        /// lblMessage is moved out of the panel into the parent, so it can be shown two pixels
        /// below this control's bottom edge in parent coordinates. Without a parent it is removed
        /// and not re-added.
        /// </summary>
        private void VisualScale_Load(object sender, EventArgs e)
        {
            //Чтобы не прорисовывалась панель при выключенном компоненте, 
            panel.Controls.Remove(lblMessage);
            if (Parent != null)
            {
                Parent.Controls.Add(lblMessage);
                lblMessage.Top = Bottom + 2;
            }

            // Created here and not in the constructor, so Value can marshal to the UI thread once
            // the control has loaded.
            setFingerPosition = new SetFingerPositionDelegate(SetFingerPosition);
        }

        #region Methods

        private void SetFingerToStart()
        {
            // Places the thumb's left edge at the panel's display-area left edge.
            pbFinger.Left = panel.DisplayRectangle.Left;
        }

        private void SetFingerPosition(object left)
        {
            // Unboxes the int that Value passed as object.
            pbFinger.Left = (int)left;
        }

        #endregion

        #region Events

        #region Controls Events

        #region pbFinger

        private void pbFinger_MouseDown(object sender, MouseEventArgs e)
        {
            // A left press shows the pressed image and warps the cursor to the thumb's horizontal
            // centre at the same Y. It then enters the DoDragDrop loop, which blocks until the
            // drag ends while the panel handlers move the thumb. lblMessage stays visible during
            // the drag only when ShowValueWhileMove is set. If the drag ends with Move, the panel
            // tooltip is refreshed.
            if (pbFinger.Visible)
            {
                // Если нажата левая кнопка, то начинаем перетаскивание ползунка
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    // Меняем вид ползунка
                    if (pbFinger.Image != Resources.SliderPressed)
                        pbFinger.Image = Resources.SliderPressed;
                    // Для того чтобы сразу было видно изменения положения ползунка
                    Cursor.Position = pbFinger.PointToScreen(new Point(pbFinger.Width / 2, e.Y));

                    // Показываем значение при перемещении
                    lblMessage.Visible = ShowValueWhileMove;

                    // Драг-но-дроп!
                    if (pbFinger.DoDragDrop(pbFinger, DragDropEffects.Move) == DragDropEffects.Move)
                        if (showToolTip)
                            if (toolTip.GetToolTip(this) != Value.ToString())
                                toolTip.SetToolTip(panel, Value.ToString());

                    // Скрываем значение при перемещении
                    lblMessage.Visible = false;
                }
                // Иначе при наличии включенного тултипа показываем значения
                else
                {
                    // Any other button only refreshes the panel tooltip with the current Value.
                    if (showToolTip)
                        if (toolTip.GetToolTip(this) != Value.ToString())
                            toolTip.SetToolTip(panel, Value.ToString());
                }
            }
        }

        private void pbFinger_MouseEnter(object sender, EventArgs e)
        {
            // Hover image; the reference check avoids reassigning the same image.
            if (pbFinger.Image != Resources.SliderMouseOver)
                pbFinger.Image = Resources.SliderMouseOver;
        }

        /// <summary>
        /// Control.MouseButtons is the live button state, so the pressed image is kept while the
        /// left button is held, for example when the cursor leaves the thumb mid-drag.
        /// </summary>
        private void pbFinger_MouseLeave(object sender, EventArgs e)
        {
            // Меняем вид ползунка, если кнопка "мыши" не нажата
            if (MouseButtons != MouseButtons.Left)
                if (pbFinger.Image != Resources.SliderNormal)
                    pbFinger.Image = Resources.SliderNormal;
        }

        private void pbFinger_MouseUp(object sender, MouseEventArgs e)
        {
            // A release over the thumb returns it to the normal image.
            if (pbFinger.Image != Resources.SliderNormal)
                pbFinger.Image = Resources.SliderNormal;
        }
        #endregion

        #region panel

        // Вначале драг-но-дропа моментально присоединяем PictureBox, который
        // является источником данных в Drag-n-Dop, к нашему контроллу
        // Чтобы при перетаскивании .NET не создавал дополнительный
        // "пузырек" со своим рисунком
        private void panel_DragEnter(object sender, DragEventArgs e)
        {
            // Only a drag carrying this control's own thumb is accepted. The thumb is re-added to
            // the panel and raised above the track and message. The saved clip is replaced with a
            // one-pixel-high strip at the bottom row of the track, in screen coordinates, so the
            // pointer can move only horizontally along the track.
            PictureBox pb = e.Data.GetData(typeof(PictureBox)) as PictureBox;
            if (pb != null && (PictureBox)e.Data.GetData(typeof(PictureBox)) == pbFinger)
            {
                movedFinger = pb;
                (sender as Panel).Controls.Add(movedFinger);
                movedFinger.BringToFront();

                // Чтобы мышь не выходила за рамки полосы и ползунок всегда находился
                // в допустимом диапазоне
                cursorClip = Cursor.Clip;
                Cursor.Clip = lblScale.RectangleToScreen(new Rectangle(
                        lblScale.ClientRectangle.Left, lblScale.ClientRectangle.Bottom,
                        lblScale.ClientRectangle.Width, 1));
            }
        }

        // Обработчик события перемещения ползунка по нашему контроллу
        private void panel_DragOver(object sender, DragEventArgs e)
        {
            // Проверяем, можно ли проверять данные на тип IDataObject
            if (e.AllowedEffect == DragDropEffects.Move)
            {
                // Data without a PictureBox gets no drop effect and is not processed further.
                if (!e.Data.GetDataPresent(typeof(PictureBox)))
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                // Если в данный момент ползунок должен меняться по положению, то
                // вычисляем координаты ползунка и перемещаем его (в принципе,
                // можно обойтись без этого, так как ползунок сам меняет свое положение
                // но это сделано на всякий случай)
                if (movedFinger != null)
                {
                    // Это нужно, чтобы лишний раз не менять положение ползунка
                    // то есть не менять, пока не было перемещения мыши
                    if (e.X == prevMousePoint.X && e.Y == prevMousePoint.Y)
                        return;
                    // e.X and e.Y are screen coordinates; storing them lets the check above skip
                    // repeated events for an unmoved mouse.
                    prevMousePoint = new Point(e.X, e.Y);

                    // Converts the screen point to panel client coordinates, the space in which
                    // the thumb and track are positioned.
                    Point cursorPoint = (sender as Panel).PointToClient(
                        new Point(e.X, e.Y));

                    // Если ползунок выходит за пределы допустимых для шкалы пределов,
                    // то отменяем действие (здесь проверка идет по координатам,
                    // а надо бы по значениям)
                    if (GetFingerPosition() < lblScale.Left || cursorPoint.X > lblScale.Right)
                        e.Effect = DragDropEffects.None;
                    else
                    {
                        // Перемещаем ползунок
                        movedFinger.Left = cursorPoint.X - movedFinger.Width / 2;

                        // The thumb has already been moved, so Value here reflects the new
                        // position.
                        lblMessage.Text = Value.ToString();
                        if (Parent != null)
                            cursorPoint = Parent.PointToClient(new Point(e.X, e.Y));
                        // The message goes 15 px right of the cursor in parent coordinates unless
                        // it would pass this control's right edge; then it is right-aligned 2 px
                        // inside. Example: Right 200, width 40, cursor X 170 gives 225 > 200, so
                        // Left = 158.
                        lblMessage.Left = cursorPoint.X + 15 + lblMessage.Width <= Right ?
                            cursorPoint.X + 15 : Right - lblMessage.Width - 2;

                        // Генерируем событие о том, что позиция ползунка изменилась
                        OnFingerPositionChanged();

                        // This is the effect DoDragDrop in pbFinger_MouseDown returns when the
                        // drag ends here.
                        e.Effect = DragDropEffects.Move;
                    }
                    // Pumps pending messages so the thumb and message repaint while the drag loop
                    // is running.
                    Application.DoEvents();
                }
            }
        }

        // Обработчик события нажатия на кнопку мыши во время перетаскивания
        private void panel_DragDrop(object sender, DragEventArgs e)
        {
            // Ends the drag: the moved-thumb reference is cleared so later DragOver events stop
            // moving it.
            if (movedFinger != null)
                movedFinger = null;

            // Restores the clip saved in panel_DragEnter, freeing the cursor again.
            Cursor.Clip = cursorClip;

            // Генерируем событие о том, что кнопка мыши отпущена, так как
            // отслеживание этого события при перетаскивании нам не доступно,
            // нужно есть это событие для управления картинкой ползунка
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

            // Этот код здесь только для того, чтобы подстраховаться для случаев
            // перетаскивания, чтобы убедиться, что все сделано так, как надо
            if (pbFinger.RectangleToScreen(pbFinger.ClientRectangle).Contains(
                new Point(e.X, e.Y)))
            {
                // If the drop point in screen coordinates lies over the thumb, it shows the hover
                // image; otherwise it shows the normal image.
                if (pbFinger.Image != Resources.SliderMouseOver)
                    pbFinger.Image = Resources.SliderMouseOver;
            }
            else
                pbFinger.Image = Resources.SliderNormal;
        }

        private void panel_DragLeave(object sender, EventArgs e)
        {
            // Leaving the panel is treated as a drop. The empty args carry point 0,0, so the image
            // test checks the screen origin and normally picks the normal image.
            panel_DragDrop(sender, new DragEventArgs(null, 0, 0, 0, DragDropEffects.None, DragDropEffects.None));
        }

        // Если нажали на панель левой кнопкой мыши, перемещаем ползунок
        private void panel_MouseDown(object sender, MouseEventArgs e)
        {
            // panel.Left and panel.Width are in this control's coordinates. The click X is clamped
            // to the track's left and right edges, and the thumb is centred on it. Example: track
            // 5..205, thumb 10 wide, click at 300 gives Left = 205 - 5 = 200.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left &&
                    pbFinger.Left + pbFinger.Width < panel.Left + panel.Width)
            {
                pbFinger.Left = Math.Max(lblScale.Left, Math.Min(e.X, lblScale.Right)) - pbFinger.Width / 2;

                // Перемещение значения
                lblMessage.Text = Value.ToString();
                // The panel-relative click is converted through screen coordinates into the
                // parent, where lblMessage lives.
                Point cursorPoint = e.Location;
                if (Parent != null)
                    cursorPoint = Parent.PointToClient(panel.PointToScreen(e.Location));
                lblMessage.Left = cursorPoint.X + 15 + lblMessage.Width <= Right ?
                    cursorPoint.X + 15 : Right - lblMessage.Width - 2;

                // Subscribers get the Value computed from the thumb position just set.
                OnFingerPositionChanged();
            }
        }

        private void panel_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging anywhere on the panel with the left button starts the same drag loop as
            // pressing the thumb, so panel_DragEnter and panel_DragOver then move it.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                pbFinger.Focus();
                pbFinger.DoDragDrop(pbFinger, DragDropEffects.Move);
            }
        }
        #endregion

        #endregion

        #region Component Events

        #region FingerPositionChanged
        /// <summary>
        /// Методы обработки этого события, к которому приравнивается поле класса 
        /// fingerPositionChangedHandlers
        /// </summary>
        /// <param name="scale">Представитель класса, в котором генерится событие</param>
        public delegate void FingerPositionChangedDelegate(object scale, double value);

        // Делегат, на обработчики которого ссылается свойство события. Методы,
        // привязанные к событию этого класса, через общий интерфейс хранятся
        // как раз в этом поле. Так, если бы было много событий у класса, то
        // нужно было бы хранить поле ссылок на методы для каждого (и по-другому тоже)
        private FingerPositionChangedDelegate fingerPositionChangedHandlers = null;

        /// <summary>
        /// Метод, который вызывается, когда генерится событие
        /// </summary>
        private void OnFingerPositionChanged()
        {
            // Each subscriber receives this control and the current Value. An exception from a
            // handler is published through ExceptionManager and not rethrown; it also stops the
            // remaining handlers in the multicast chain.
            if (fingerPositionChangedHandlers != null)
            {
                try
                {
                    // Вызов всех методов привязанных к данному событию
                    fingerPositionChangedHandlers(this, this.Value);
                }
                catch (Exception exception)
                {
                    // Обработка исключений
                    ExceptionManager.Publish(exception);
                }
            }
        }

        /// <summary>
        /// Само событие, на которое подписываются внешние классы
        /// </summary>
        public event FingerPositionChangedDelegate FingerPositionChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding means subscribing the same handler again leaves it in the
                // list only once. Synchronized locks on this instance for the add and remove
                // accessors.
                fingerPositionChangedHandlers -= value;
                fingerPositionChangedHandlers += value;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                fingerPositionChangedHandlers -= value;
            }
        }
        #endregion

        #endregion

        #region Component Events Overrides

        /// <summary>
        /// Корректируем размеры шкалы при масштабировании компонента
        /// </summary>
        /// <param name="e">Аргументы события</param>
        protected override void OnResize(System.EventArgs e)
        {
            // The track is inset by half a thumb on the left and is two thumb widths narrower than
            // the panel, with 7 px margins above and below. The thumb spans the full height.
            // Example: with an 86×53 display area at 0,0 and a 10 px thumb, the track gets Left 5,
            // Width 66, Top 7 and Height 39.
            base.OnResize(e);

            lblScale.Left = panel.DisplayRectangle.Left + pbFinger.Width / 2;
            lblScale.Width = panel.DisplayRectangle.Width - pbFinger.Width * 2;
            lblScale.Top = panel.DisplayRectangle.Top + 7;
            lblScale.Height = panel.DisplayRectangle.Height - 2 * 7;

            pbFinger.Top = panel.DisplayRectangle.Top;
            pbFinger.Height = panel.DisplayRectangle.Height;

            // Keeps the message two pixels below the control, in parent coordinates once
            // VisualScale_Load has moved it there.
            lblMessage.Top = Bottom + 2;
        }
        #endregion

        #region Component Events Handlers

        private void VisualScale_EnabledChanged(object sender, EventArgs e)
        {
            if (Enabled)
                pbFinger.Image = Resources.SliderNormal;
            else
                pbFinger.Image = Resources.SliderNormal;
        }

        #endregion

        #endregion

        #region Вспомогательные методы

        private int GetFingerPosition()
        {
            // Returns the thumb's centre X in panel coordinates; panel_DragOver compares it with
            // the track's left edge.
            return pbFinger.Left + pbFinger.Width / 2;
        }

        #endregion

        #region Методы Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The components container owns the tooltip created in InitializeComponent, so
            // disposing it releases the tooltip too.
            if (disposing)
            {
                if (components != null) 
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
            this.lblScale.AllowDrop = true;
            this.lblScale.BackColor = System.Drawing.Color.Red;
            this.lblScale.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblScale.Enabled = false;
            this.lblScale.Location = new System.Drawing.Point(3, 9);
            this.lblScale.Name = "lblScale";
            this.lblScale.Size = new System.Drawing.Size(37, 17);
            this.lblScale.TabIndex = 0;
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
            this.panel.Controls.Add(this.pbFinger);
            this.panel.Controls.Add(this.lblMessage);
            this.panel.Controls.Add(this.lblScale);
            this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel.Location = new System.Drawing.Point(0, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(86, 53);
            this.panel.TabIndex = 4;
            this.panel.DragDrop += new System.Windows.Forms.DragEventHandler(this.panel_DragDrop);
            this.panel.DragEnter += new System.Windows.Forms.DragEventHandler(this.panel_DragEnter);
            this.panel.DragOver += new System.Windows.Forms.DragEventHandler(this.panel_DragOver);
            this.panel.DragLeave += new System.EventHandler(this.panel_DragLeave);
            this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
            this.panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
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
            // VisualScale
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel);
            this.Name = "VisualScale";
            this.Size = new System.Drawing.Size(86, 53);
            this.Load += new System.EventHandler(this.VisualScale_Load);
            this.EnabledChanged += new System.EventHandler(this.VisualScale_EnabledChanged);
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbFinger)).EndInit();
            this.ResumeLayout(false);

        }
        
        #region Default variables

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The track is a disabled label with AllowDrop set; its position and size are set in
        /// OnResize and drive the Value conversion.
        /// </summary>
        private Label lblScale;
        private ToolTip toolTip;
        private Label lblMessage;
        private Panel panel;
        /// <summary>
        /// The draggable thumb, 10 px wide, which is also the data object passed to DoDragDrop.
        /// </summary>
        private PictureBox pbFinger;
        #endregion
        #endregion
    }
}
