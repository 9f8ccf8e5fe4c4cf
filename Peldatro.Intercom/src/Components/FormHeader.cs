/*
 * Draws a custom title bar for a window: a caption label, an optional icon button, and a
 * right-docked panel with close, maximize and minimize buttons. Left-button dragging on the
 * header, the caption or the button panel moves the form assigned to Parent: mouse down records
 * the screen cursor and form positions, mouse move offsets the form by the cursor's travel, and
 * mouse up clears both. Subscriptions for the icon-click, Close and mouse events live in private
 * delegate fields that are updated with compare-exchange loops, and the mouse events are re-raised
 * to subscribers with header-relative X. OnResize lays out the icon, caption and buttons, and the
 * IconNormal and Font setters run it again. Close, maximize, minimize and dragging act on a form
 * only once Parent is set; without it, the close button raises Close instead.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Properties;

namespace Peldatro.Intercom.Components
{
    public partial class FormHeader : UserControl
    {
        #region Свойства

        /// <summary>
        /// Combined subscribers of HeaderIconClicked; null while nobody is subscribed.
        /// </summary>
        private HeaderIconClickedHandler HeaderIconClickedEventHandlers;
        /// <summary>
        /// Обработчик нажатия кнопки Закрыть.
        /// </summary>
        private EventHandler CloseEventHandlers;

        /// <summary>
        /// These three fields hold subscribers of this class's MouseDown, MouseUp and MouseMove
        /// events, which are fed only by the re-raising code in the mouse handlers below.
        /// </summary>
        private MouseEventHandler MouseDownEventHandlers;
        private MouseEventHandler MouseUpEventHandlers;
        private MouseEventHandler MouseMoveEventHandlers;

        /// <summary>
        /// Положение курсора в момент захвата окна.
        /// </summary>
        private Point? _mouseGrabCoord;

        /// <summary>
        /// Первоначальное положение окна до его перетаскивания.
        /// </summary>
        private Point? _mouseGrabFormCoord;

        /// <summary>
        /// Смещение текста окна относительно иконки.
        /// </summary>
        private int _lblCaptionLeft;

        /// <summary>
        /// Событие нажатия на иконку в заголовке формы.
        /// </summary>
        public event HeaderIconClickedHandler HeaderIconClicked
        {
            // Lock-free subscribe: build the combined delegate from a snapshot and store it only
            // if the field still holds that snapshot. If another thread changed the field in
            // between, retry with the value it now holds.
            add
            {
                HeaderIconClickedHandler current = HeaderIconClickedEventHandlers;
                HeaderIconClickedHandler previous;
                do
                {
                    previous = current;
                    // CompareExchange returns the value the field held before the call, so getting
                    // back previous means the swap happened and the loop ends.
                    current = System.Threading.Interlocked.CompareExchange<HeaderIconClickedHandler>(ref HeaderIconClickedEventHandlers,
                                                           previous + value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }

            // Same retry loop as add; removing a handler that was never added leaves the delegate
            // unchanged, and removing the last one leaves the field null.
            remove
            {
                HeaderIconClickedHandler current = HeaderIconClickedEventHandlers;
                HeaderIconClickedHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<HeaderIconClickedHandler>(ref HeaderIconClickedEventHandlers,
                                                           previous - value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Calls each icon-click handler on its own, so a throwing handler does not stop the rest.
        /// Only the last exception is kept. Example: with three handlers where the first and third
        /// throw, all three run and the rethrown exception wraps the third one's, with the message
        /// "FormHeader.OnHeaderIconClicked".
        /// </summary>
        private void OnHeaderIconClicked()
        {
            Exception localException = null;

            // With no subscribers nothing runs and nothing is thrown.
            if (HeaderIconClickedEventHandlers != null)
            {
                foreach (Delegate handler in HeaderIconClickedEventHandlers.GetInvocationList())
                {
                    var handlerToRun = ((HeaderIconClickedHandler)handler);
                    try
                    {
                        handlerToRun();
                    }
                    catch (Exception ex)
                    {
                        localException = ex;
                        continue;
                    }
                }

                if (localException != null)
                {
                    throw new Exception(nameof(FormHeader) + "." + nameof(OnHeaderIconClicked), localException);
                }
            }
        }

        /// <summary>
        /// Событие, которое возникает, когда в FormHeader нажата кнопка Закрыть (крестик).
        /// </summary>
        [Description("Возникает, когда в FormHeader нажата кнопка Закрыть (крестик).")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public new event EventHandler Close
        {
            // Same compare-exchange subscription as HeaderIconClicked. The event hides the
            // inherited Close member with new, and it fires only when the close button is clicked
            // while Parent is null.
            add
            {
                EventHandler current = CloseEventHandlers;
                EventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref CloseEventHandlers,
                                                           previous + value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }

            remove
            {
                EventHandler current = CloseEventHandlers;
                EventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref CloseEventHandlers,
                                                           previous - value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Событие нажатия кнопки мыши над текстом, отображаемым в заголовке формы.
        /// </summary>
        public event MouseEventHandler MouseDown
        {
            // This event hides Control.MouseDown. Handlers added through a FormHeader reference
            // land in MouseDownEventHandlers and get only the left-button events re-raised by
            // onMouseDown and OnMouseDown, not the base event.
            add
            {
                MouseEventHandler current = MouseDownEventHandlers;
                MouseEventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref MouseDownEventHandlers,
                                                           previous + value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }

            remove
            {
                MouseEventHandler current = MouseDownEventHandlers;
                MouseEventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref MouseDownEventHandlers,
                                                           previous - value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Событие отпускания кнопки мыши над текстом, отображаемым в заголовке формы
        /// </summary>
        public event MouseEventHandler MouseUp
        {
            // Hides Control.MouseUp the same way; subscribers get the left-button releases
            // re-raised by onMouseUp and OnMouseUp.
            add
            {
                MouseEventHandler current = MouseUpEventHandlers;
                MouseEventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref MouseUpEventHandlers,
                                                           previous + value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }

            remove
            {
                MouseEventHandler current = MouseUpEventHandlers;
                MouseEventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref MouseUpEventHandlers,
                                                           previous - value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }
        }

        /// <summary>
        /// Событие перемещения указателя мыши над текстом, отображаемым в заголовке формы.
        /// </summary>
        public event MouseEventHandler MouseMove
        {
            // Hides Control.MouseMove the same way; subscribers get moves re-raised only while the
            // left button is held.
            add
            {
                MouseEventHandler current = MouseMoveEventHandlers;
                MouseEventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref MouseMoveEventHandlers,
                                                           previous + value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }

            remove
            {
                MouseEventHandler current = MouseMoveEventHandlers;
                MouseEventHandler previous;
                do
                {
                    previous = current;
                    current = System.Threading.Interlocked.CompareExchange<MouseEventHandler>(ref MouseMoveEventHandlers,
                                                           previous - value,
                                                           previous);
                } while (!ReferenceEquals(current, previous));
            }
        }

        #endregion

        #region Переосмысленные методы

        /// <summary>
        /// Lays out the header after a size change, and is also called directly by the Font and
        /// IconNormal setters.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            int iconDeltaWidth = 0;

            // The icon is sized only when it has an image. Its width change is added to
            // _lblCaptionLeft so the caption moves by the same amount. Example: Height 30 and left
            // margin 4 request a 22x22 icon; if the icon was 24 wide, the delta is -2 and the
            // caption shifts 2 pixels left.
            if (btIcon.ImageNormal != null)
            {
                iconDeltaWidth = btIcon.Width;
                // Caps the icon at its image's pixel size before the height-based size is applied.
                btIcon.MaximumSize = btIcon.ImageNormal.Size;

                btIcon.Size = new Size(Height - btIcon.Margin.Left*2, Height - btIcon.Margin.Left*2);
                iconDeltaWidth = btIcon.Width - iconDeltaWidth;
                _lblCaptionLeft += iconDeltaWidth;
            }

            // The icon is square, so its width serves as its height when centring it. Example:
            // Height 30 and width 22 give a top of 4.
            btIcon.Location = new Point(btIcon.Margin.Left, (Height - btIcon.Width)/2);

            // Recentres the caption vertically; the label auto-sizes, so its height follows the
            // current font.
            lblCaption.Location = new Point(_lblCaptionLeft, (Height - lblCaption.Height)/2);

            // The margins of every button in the panel are rewritten, hidden ones included,
            // because the flow panel places its children by their margins rather than by Location.
            foreach (Control ctrl in flpRight.Controls)
            {
                // Each button is centred vertically in flpRight, and the rest of the height goes
                // to the bottom margin. Example: panel height 30 and button 20 give a top of 5
                // and a bottom of 5.
                ctrl.Margin = new Padding(ctrl.Margin.Left, (flpRight.Height - ctrl.Height)/2, ctrl.Margin.Right,
                                          flpRight.Height - ctrl.Height - (flpRight.Height - ctrl.Height)/2);
            }
        }

        /// <summary>
        /// Also paints the icon button with the header colour; the buttons in the right panel keep
        /// their own colours.
        /// </summary>
        public override Color BackColor
        {
            get { return base.BackColor; }
            set
            {
                base.BackColor = value;

                btIcon.BackColor = value;
            }
        }

        /// <summary>
        /// The getter reads the caption's colour, so it reports what is drawn even if
        /// base.ForeColor was changed elsewhere.
        /// </summary>
        public new Color ForeColor
        {
            get { return lblCaption.ForeColor; }
            set
            {
                base.ForeColor = value;
                lblCaption.ForeColor = value;
            }
        }

        /// <summary>
        /// After the caption's font changes, its auto-sized height changes too, so OnResize runs to
        /// centre it again.
        /// </summary>
        public new Font Font
        {
            get { return lblCaption.Font; }
            set
            {
                base.Font = value;
                lblCaption.Font = value;

                OnResize(EventArgs.Empty);
            }
        }

        /// <summary>
        /// При установке свойства в true перемещение формы за заголовок не возможно.
        /// </summary>
        [Description("При установке в true отключает возможность перетаскивания формы за заголовок.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool DisableMove { get; set; }

        /// <summary>
        /// Возвращает или задает видимость кнопки закрытия окна.
        /// </summary>
        [Description("Возвращает или задает видимость кнопки закрытия окна.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool BtCloseVisible
        {
            get { return btClose.Visible; }
            set { btClose.Visible = value; }
        }

        /// <summary>
        /// Возвращает или задает видимость кнопки минимизации окна.
        /// </summary>
        [Description("Возвращает или задает видимость кнопки минимизации окна.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool BtMinimizeVisible
        {
            get { return btMinimize.Visible; }
            set { btMinimize.Visible = value; }
        }

        /// <summary>
        /// Возвращает или задает видимость кнопки максимизации окна.
        /// </summary>
        [Description("Возвращает или задает видимость кнопки максимизации окна.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public bool BtMaximizeVisible
        {
            get { return btMaximize.Visible; }
            set { btMaximize.Visible = value; }
        }

        /// <summary>
        /// Возвращает или задает родительскую форму для окна заголовок.
        /// </summary>
        [Description("Возвращает или задает родительскую форму для заголовка окна.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Form Parent { get; set; }

        /// <summary>
        /// Возвращает или задает текст, отображаемый в заголовке окна.
        /// </summary>
        [Description("Возвращает или задает текст, отображаемый в заголовке окна.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Localizable(true)]
        public string Caption
        {
            get { return lblCaption.Text; }
            set { lblCaption.Text = value; }
        }

        /// <summary>
        /// Возвращает или задает обычное изображение, отображаемое в заголовке окна.
        /// </summary>
        [Description("Возвращает или задает изображение, отображаемое в заголовке окна.")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public Image IconNormal
        {
            // The setter shows the icon only for a non-null image. It resets the caption offset to
            // the icon's left and right margins plus its current width, or to the caption's own
            // left margin with no icon, then runs OnResize, which adds the icon's resize delta.
            // Example: margins 4 and 4 with width 24 give an offset of 32 before that adjustment.
            get { return btIcon.ImageNormal; }
            set
            {
                try
                {
                    btIcon.ImageNormal = value;
                    btIcon.Visible = (value != null);

                    _lblCaptionLeft = value != null
                                          ? btIcon.Margin.Left + btIcon.Margin.Right + btIcon.Width
                                          : lblCaption.Margin.Left;

                    OnResize(EventArgs.Empty);
                }
                catch
                {
                    // Any exception from the steps above is swallowed. Only the Image property is
                    // cleared here, which is separate from ImageNormal.
                    btIcon.Image = null;
                }
            }
        }

        /// <summary>
        /// Возвращает или задает изображение при mouseOver, отображаемое в заголовке окна.
        /// </summary>
        public Image IconMouseOver
        {
            get { return btIcon.ImageMouseOver; }
            // The over and pressed images are seen only when IconNormal is set, because only that
            // setter makes the icon visible.
            set { btIcon.ImageMouseOver = value; }
        }

        /// <summary>
        /// Возвращает или задает изображение при нажатии, отображаемое в заголовке окна.
        /// </summary>
        public Image IconMousePressed
        {
            get { return btIcon.ImagePressed; }
            set { btIcon.ImagePressed = value; }
        }

        #endregion

        #region Внутренние методы.

        /// <summary>
        /// Raises Close with this control as sender; does nothing when there are no subscribers. It
        /// is reached only from btClose_Click when Parent is null.
        /// </summary>
        private void OnClose()
        {
            if (CloseEventHandlers != null)
            {
                CloseEventHandlers(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles presses on the child controls wired to it in the designer: the caption and the
        /// button panel. A drag starts only with a Parent, moving enabled, the left button, and a
        /// form that is not maximized. It stores screen coordinates, so the offsets later stay
        /// correct while the form moves.
        /// </summary>
        private void onMouseDown(object sender, MouseEventArgs e)
        {
            if (Parent != null && DisableMove == false && e.Button == MouseButtons.Left && Parent.WindowState != FormWindowState.Maximized)
            {
                _mouseGrabCoord = Cursor.Position;
                _mouseGrabFormCoord = Parent.Location;
            }

            if (MouseDownEventHandlers != null && e.Button == MouseButtons.Left)
            {
                // Shifts X by the sender's Location.X to turn child coordinates into header
                // coordinates; Y is not shifted. Example: a click at X 10 on the caption at
                // Location.X 34 is reported as X 44. The click count is always 1 and the wheel
                // delta 0.
                MouseDownEventHandlers(this, new MouseEventArgs(MouseButtons.Left, 1, e.Location.X + (sender as Control).Location.X, e.Location.Y, 0));
            }
        }

        /// <summary>
        /// Same drag start for presses directly on the header. The coordinates are already
        /// header-relative and pass through unchanged, and base.OnMouseDown still runs afterwards.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (Parent != null && DisableMove == false && e.Button == MouseButtons.Left && Parent.WindowState != FormWindowState.Maximized)
            {
                _mouseGrabCoord = Cursor.Position;
                _mouseGrabFormCoord = Parent.Location;
            }

            if (MouseDownEventHandlers != null && e.Button == MouseButtons.Left)
            {
                MouseDownEventHandlers(this, new MouseEventArgs(MouseButtons.Left, 1, e.Location.X, e.Location.Y, 0));
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Ends the drag by clearing both grab positions. Unlike mouse down, it does not check the
        /// window state.
        /// </summary>
        private void onMouseUp(object sender, MouseEventArgs e)
        {
            if (Parent != null && DisableMove == false && e.Button == MouseButtons.Left)
            {
                _mouseGrabCoord = null;
                _mouseGrabFormCoord = null;
            }

            if (MouseUpEventHandlers != null && e.Button == MouseButtons.Left)
            {
                MouseUpEventHandlers(this, new MouseEventArgs(MouseButtons.Left, 1, e.Location.X + (sender as Control).Location.X, e.Location.Y, 0));
            }
        }

        /// <summary>
        /// Header-level twin of onMouseUp, followed by the base call.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (Parent != null && DisableMove == false && e.Button == MouseButtons.Left)
            {
                _mouseGrabCoord = null;
                _mouseGrabFormCoord = null;
            }

            if (MouseUpEventHandlers != null && e.Button == MouseButtons.Left)
            {
                MouseUpEventHandlers(this, new MouseEventArgs(MouseButtons.Left, 1, e.Location.X, e.Location.Y, 0));
            }

            base.OnMouseUp(e);
        }

        /// <summary>
        /// While both grab positions are set, the form is placed at its grab-time location plus the
        /// cursor's screen travel. Example: grabbed at cursor (500,300) with the form at (100,50);
        /// a cursor at (520,290) puts the form at (120,40). Screen coordinates are used because
        /// e.Location is relative to a control that moves along with the form.
        /// </summary>
        private void onMouseMove(object sender, MouseEventArgs e)
        {
            if (Parent != null && DisableMove == false && _mouseGrabCoord.HasValue && _mouseGrabFormCoord.HasValue)
            {
                Parent.Location = new Point(_mouseGrabFormCoord.Value.X + Cursor.Position.X - _mouseGrabCoord.Value.X,
                        _mouseGrabFormCoord.Value.Y + Cursor.Position.Y - _mouseGrabCoord.Value.Y);
            }

            // The move is re-raised only while the left button is held, with X adjusted by the
            // sender's Location.X as in onMouseDown.
            if (MouseMoveEventHandlers != null && e.Button == MouseButtons.Left)
            {
                MouseMoveEventHandlers(this, new MouseEventArgs(MouseButtons.Left, 1, e.Location.X + (sender as Control).Location.X, e.Location.Y, 0));
            }
        }

        /// <summary>
        /// Header-level twin of onMouseMove, followed by the base call.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (Parent != null && DisableMove == false && _mouseGrabCoord.HasValue && _mouseGrabFormCoord.HasValue)
            {
                Parent.Location = new Point(_mouseGrabFormCoord.Value.X + Cursor.Position.X - _mouseGrabCoord.Value.X,
                    _mouseGrabFormCoord.Value.Y + Cursor.Position.Y - _mouseGrabCoord.Value.Y);
            }

            if (MouseMoveEventHandlers != null && e.Button == MouseButtons.Left)
            {
                MouseMoveEventHandlers(this, new MouseEventArgs(MouseButtons.Left, 1, e.Location.X, e.Location.Y, 0));
            }

            base.OnMouseMove(e);
        }
 
        #endregion

        /// <summary>
        /// The minimize and close tooltips are fixed here. The maximize tooltip depends on the
        /// window state and is set by btMaximize_Click and FormHeader_VisibleChanged.
        /// </summary>
        public FormHeader()
        {
            InitializeComponent();

            tooltip.SetToolTip(btMinimize, Messages.Minimize);
            tooltip.SetToolTip(btClose, Messages.Close);
        }

        /// <summary>
        /// With a Parent, the form gets DialogResult.Cancel and is closed, and Close is not raised.
        /// Without a Parent, only the Close event fires.
        /// </summary>
        void btClose_Click(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                Parent.DialogResult = DialogResult.Cancel;
                Parent.Close();
            }
            else
            {
                OnClose();
            }
        }

        /// <summary>
        /// Wired to both the header and the caption. A double-click toggles the window state only
        /// when the maximize button is visible. It goes through PerformClick so the same handler
        /// runs, then Invalidate redraws the swapped images.
        /// </summary>
        void FormHeader_DoubleClick(object sender, EventArgs e)
        {
            if (btMaximize.Visible == true)
            {
                btMaximize.PerformClick();
                btMaximize.Invalidate();
            }
        }

        /// <summary>
        /// Toggles Parent between Maximized and Normal. The images and tooltip are swapped to show
        /// what the next click will do. It does nothing when Parent is null.
        /// </summary>
        void btMaximize_Click(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                if (Parent.WindowState == FormWindowState.Maximized)
                {
                    Parent.WindowState = FormWindowState.Normal;

                    tooltip.SetToolTip(btMaximize, Messages.Maximize);
                    btMaximize.ImageNormal = Resources.MaximizeSmallNormal;
                    btMaximize.ImageMouseOver = Resources.MaximizeSmallOver;
                    btMaximize.ImagePressed = Resources.MaximizeSmallPressed;
                }
                else
                {
                    Parent.WindowState = FormWindowState.Maximized;

                    tooltip.SetToolTip(btMaximize, Messages.ToWindow);
                    btMaximize.ImageNormal = Resources.MaximizeInWindowNormal;
                    btMaximize.ImageMouseOver = Resources.MaximizeInWindowOver;
                    btMaximize.ImagePressed = Resources.MaximizeInWindowPressed;
                }
            }
        }

        /// <summary>
        /// A NotificationForm parent handles this through its own MinimizeMaximize; any other form
        /// is minimized. Nothing happens without a Parent.
        /// </summary>
        private void btMinimize_Click(object sender, EventArgs e)
        {
            if (Parent != null)
            {
                if (Parent is NotificationForm)
                {
                    (Parent as NotificationForm).MinimizeMaximize();
                }
                else
                {
                    Parent.WindowState = FormWindowState.Minimized;
                }
            }
        }

        /// <summary>
        /// Exceptions from icon-click handlers propagate out of this click handler, wrapped by
        /// OnHeaderIconClicked.
        /// </summary>
        private void btIcon_Click(object sender, EventArgs e)
        {
            OnHeaderIconClicked();
        }

        /// <summary>
        /// When the header becomes visible, the maximize button's images and tooltip are synced to
        /// the parent's current state, which may have changed without btMaximize_Click running.
        /// </summary>
        private void FormHeader_VisibleChanged(object sender, EventArgs e)
        {
            // фикс перевода окна в нужное состояние при нажатии на кнопки
            if (Visible == true && btMaximize.Visible == true && Parent != null)
            {
                // Only Normal gets the maximize images; Maximized and Minimized both fall through
                // to the restore-to-window images.
                if (Parent.WindowState == FormWindowState.Normal)
                {
                    btMaximize.ImageNormal = Resources.MaximizeSmallNormal;
                    btMaximize.ImageMouseOver = Resources.MaximizeSmallOver;
                    btMaximize.ImagePressed = Resources.MaximizeSmallPressed;

                    tooltip.SetToolTip(btMaximize, Messages.Maximize);
                }
                else
                {
                    btMaximize.ImageNormal = Resources.MaximizeInWindowNormal;
                    btMaximize.ImageMouseOver = Resources.MaximizeInWindowOver;
                    btMaximize.ImagePressed = Resources.MaximizeInWindowPressed;

                    tooltip.SetToolTip(btMaximize, Messages.ToWindow);
                }
            }
        }
    }
}
