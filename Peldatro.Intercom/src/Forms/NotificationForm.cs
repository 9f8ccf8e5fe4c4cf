/*
 * Shows a borderless, topmost stack of notification panels. It sits at the bottom-right of the
 * primary screen's working area, or at the origin of a parent control. It has two looks: all
 * events under an "intercom" header, or missed calls with a clear-all strip. Publish, Unpublish,
 * UnpublishAll and UpdateNotificationList add or remove panels and grow or shrink _requiredRect
 * upward from a fixed bottom edge. They then call UpdateSize, which applies that rectangle on the
 * UI thread after a short delay and shows the scroll bar when the height is capped. Scrolling
 * changes only _scrollDelta, which UpdatePanelLocations adds to each panel's stacked Y.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using XCtrls_i;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.EventManagement;
using Peldatro.Intercom.Controls;
using Peldatro.Intercom.Recording;
using System.Threading;

namespace Peldatro.Intercom.Forms
{
    public partial class NotificationForm : Form
    {
        /// <summary>
        /// Serializes changes to the panel list and to _requiredRect made by Publish, Unpublish and
        /// UnpublishAll. In Publish, the check for an already added panel happens before the lock
        /// is taken.
        /// </summary>
        private Object _publishUnpublishLock = new Object();

        /// <summary>
        /// Gap added below every panel; it is counted in each added or removed height and in the
        /// stacking done by UpdatePanelLocations.
        /// </summary>
        private int _panelBorderThickness = 4;
        /// <summary>
        /// Left margin given to new panels; it is also subtracted in the height tolerance check of
        /// UpdateNotificationList.
        /// </summary>
        private int _sideBorderThickness = 4;

        /// <summary>
        /// Header font used in AllEvents mode; the next font is used in both missed-call modes.
        /// </summary>
        private Font _allEventsFont = new Font("Segoe Script", 15.75F, FontStyle.Bold);
        private Font _missedCallsFont = new Font("Segoe UI", 12F, FontStyle.Regular);

        /// <summary>
        /// Bounds the form would need to show every panel without scrolling. Its Height grows and
        /// shrinks per panel while its bottom stays put. UpdateSize applies it, and any excess over
        /// the real Height, capped by MaximumSize, becomes the scroll range.
        /// </summary>
        private Rectangle _requiredRect;

        /// <summary>
        /// The form's own collapsed or expanded state, toggled by MinimizeMaximize and separate
        /// from Form.WindowState. While it is Minimized, UpdateSize leaves size and position alone.
        /// </summary>
        private FormWindowState _windowState;

        /// <summary>
        /// Debounce flag for UpdateSize: true from the moment an update is queued until the posted
        /// update has run.
        /// </summary>
        private bool _requiredSizeChanging;
        /// <summary>
        /// Set only by the Dispose method below, so that FormClosing lets a real close go ahead
        /// instead of hiding the form.
        /// </summary>
        private bool _isDisposing;
        public bool ClosedByUser { get; set; }

        /// <summary>
        /// Captured at construction and used to marshal IntercomListVisibleChanged and UpdateSize
        /// back to the form's thread. The constructor therefore has to run on the UI thread.
        /// </summary>
        private SynchronizationContext _syncContext;

        /// <summary>
        /// Display mode chosen by SetDisplayedEvents; it decides the header look, pClear
        /// visibility, pictograms and where new panels are placed.
        /// </summary>
        private EventManager.NotificationFormDisplayedEvents _displayedEvents;

        /// <summary>
        /// Vertical scroll offset added to every panel's Y. It is 0 at the top and goes down to
        /// Height minus _requiredRect.Height when the list overflows.
        /// </summary>
        private int _scrollDelta;

        /// <summary>
        /// Overwritten in the constructor with the designer width, which Load restores.
        /// </summary>
        private int _formWidth = 270;

        /// <summary>
        /// Создает форму оповещения.
        /// </summary>
        /// <param name="displayedEvents">Тип используемой формы</param>
        public NotificationForm(EventManager.NotificationFormDisplayedEvents displayedEvents)
        {
            // Must come first, since header, pClear and vScroll are created here.
            InitializeComponent();
            header.IconNormal = OEMResources.Items.IntercomNotificationsIcon;
            // Keeps the designer width so Load can restore it after the AllEvents resize below.
            _formWidth = Width;

            ShowIcon = false;
            Icon = null;

            ClosedByUser = false;

            if (displayedEvents == EventManager.NotificationFormDisplayedEvents.AllEvents)
            {
                // In AllEvents mode the form starts as little more than the header strip, without
                // the clear panel.
                Size = new System.Drawing.Size(header.Width + 2, header.Height - 1);
                pClear.Visible = false;
            }

            // Send and Post later use this context, so a null context would make them fail.
            _syncContext = SynchronizationContext.Current;
            _windowState = FormWindowState.Normal;

            IntercomManager.Instance.IntercomListVisibleChanged += new IntercomListVisibleChangedHandler(IntercomListVisibleChanged);
        }

        private void NotificationForm_Load(object sender, EventArgs e)
        {
            // Width may have been changed by the AllEvents sizing in the constructor, so the
            // stored width is put back.
            Width = _formWidth;

            // SetLocation runs first, because the height cap below is derived from the resulting
            // Bottom.
            SetLocation();

            if (Parent == null)
            {
                // Capping the height at the form's own Bottom means that growing upward can never
                // push the top above screen coordinate 0.
                MaximumSize = new Size(_formWidth, Bottom);
            }
            else
            {
                MaximumSize = new Size(_formWidth, Parent.Bottom);
            }

            // Wheel events come from a global hook, not from the form's own messages.
            // VisibleChanged starts and stops that hook, and FormClosed detaches this handler.
            MouseHook.MouseWheel += new MouseEventHandler(MouseHook_MouseWheel);
        }

        private void MouseHook_MouseWheel(object sender, MouseEventArgs e)
        {
            // Wheel input is ignored while the list fits and the scroll bar is hidden.
            if (Visible && vScroll.Visible)
            {
                // The hook reports a screen point, so the client area is converted to screen
                // coordinates before the test.
                if (RectangleToScreen(DisplayRectangle).Contains(e.Location))
                {
                    // Offset bounds: 0 shows the top. The most negative value, Height minus
                    // required height, shows the bottom; despite the names, max is the lower one.
                    int min = 0;
                    int max = Height - _requiredRect.Height;

                    // Pixels of offset per wheel unit. After SetupVerticalScroll the range is
                    // 0..required height, so Height 300 and required 500 give (0 - (-200)) / 500 =
                    // 0.4, and one 120 notch moves the panels by 48 pixels.
                    float x = (float)(min - max) / (vScroll.Maximum - vScroll.Minimum);

                    // Scrolling past the end snaps to the bottom; the next branch snaps to the
                    // top.
                    if (vScroll.Value - e.Delta > vScroll.Maximum)
                    {
                        vScroll.Value = vScroll.Maximum;
                        _scrollDelta = max;
                    }

                    else if (vScroll.Value - e.Delta < vScroll.Minimum)
                    {
                        vScroll.Value = vScroll.Minimum;
                        _scrollDelta = min;
                    }

                    else
                    {
                        // A positive delta (wheel away from the user) raises the offset toward 0
                        // and moves the panels down, bringing earlier ones into view.
                        _scrollDelta += (int)(e.Delta * x);

                        // The offset is clamped before the scrollbar value is set from it.
                        if (_scrollDelta > min)
                        {
                            _scrollDelta = min;
                        }
                        else if (_scrollDelta < max)
                        {
                            _scrollDelta = max;
                        }
                        vScroll.Value = -_scrollDelta;
                    }

                    // Only the offset changed, so the panels are just restacked with it.
                    UpdatePanelLocations();
                }
            }
        }

        /// <summary>
        /// Устанавливает начальную позицию формы оповещения.
        /// </summary>
        public void SetLocation()
        {
            // When hosted in a parent, the form sits at the parent's origin and may be as tall as
            // the parent's bottom.
            if (Parent != null)
            {
                Location = Point.Empty;
                MaximumSize = new Size(_formWidth, Parent.Bottom);
            }
            
            else
            {
                // A visible, non-fullscreen intercom list window takes the corner first, and this
                // form stacks directly above it.
                int listWindowHeight =
                IntercomManager.Instance.IntercomListForm.Visible && !IntercomManager.Instance.IntercomListForm.IsFullScreen ?
                    IntercomManager.Instance.IntercomListForm.Height : 0;

                Rectangle rectWindow = Screen.PrimaryScreen.WorkingArea;
                // Example: working area bottom 1040, list height 300 and form height 100 give Top
                // = 1040 - 100 - 300 = 640.
                Location = new Point(rectWindow.Right - Width, rectWindow.Bottom - Height - listWindowHeight);

                MaximumSize = new Size(_formWidth, Bottom);
            }

            // Resets the required bounds to the current bare size. This drops any growth from
            // earlier panels, so SetDisplayedEvents, which calls this, belongs before publishing.
            _requiredRect = new Rectangle(Location, Size);
        }

        /// <summary>
        /// Обработчик изменения видимости окна списка вызовов.
        /// </summary>
        /// <param name="isVisible">Флаг видимости окна списка вызовов</param>
        /// <param name="top">Граница окна списка вызовов</param>
        private void IntercomListVisibleChanged(bool isVisible, int top)
        {
            // Send runs the block synchronously on the form's thread, so the raising thread waits
            // until the form has moved.
            _syncContext.Send(delegate(Object obj)
            {
                if (Parent != null)
                {
                    Location = Point.Empty;
                    MaximumSize = new Size(_formWidth, Parent.Bottom);
                }
                else
                {
                    // The bottom edge goes to the list window's top when it is visible and not
                    // fullscreen; otherwise it goes to the working area bottom.
                    Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - Width,
                        (isVisible && !IntercomManager.Instance.IntercomListForm.IsFullScreen ?
                        top : Screen.PrimaryScreen.WorkingArea.Bottom) - Height);

                    MaximumSize = new Size(_formWidth, Bottom);
                }

                // Keeps the title strip on screen when the form is taller than the space above the
                // list.
                if (Top < 0)
                {
                    Top = 0;
                }

                // Keeps the required rectangle's bottom on the new Bottom. Its Y may go negative
                // for an overflowing list, and UpdateSize clamps that to 0.
                _requiredRect.Y = Bottom - _requiredRect.Height;
                UpdateSize();
            }, null);
        }

        /// <summary>
        /// Устанавливает тип событий, отображаемых формой оповещения.
        /// </summary>
        /// <param name="displayedEvents">Тип событий</param>
        public void SetDisplayedEvents(EventManager.NotificationFormDisplayedEvents displayedEvents)
        {
            _displayedEvents = displayedEvents;

            switch (_displayedEvents)
            {
                case EventManager.NotificationFormDisplayedEvents.AllEvents:
                    // AllEvents mode shows only the header until panels arrive.
                    Size = new Size(Width, header.Height);
                    pClear.Visible = false;
                    header.Font = _allEventsFont;
                    header.Caption = "intercom";
                    break;

                case EventManager.NotificationFormDisplayedEvents.MissedCallsPublished:
                case EventManager.NotificationFormDisplayedEvents.MissedCallsAll:
                    // Missed-call modes reserve a second header-high strip at the bottom for the
                    // clear button panel.
                    Size = new Size(Width, header.Height * 2);
                    pClear.Visible = true;
                    header.Font = _missedCallsFont;
                    header.Caption = Messages.MissedCallsHeader;
                    break;
            }

            // Re-anchors the form and resets _requiredRect to the new bare size.
            SetLocation();
        }

        /// <summary>
        /// Публикует событие в форме оповещения.
        /// </summary>
        /// <param name="evt">Событие для публикации</param>
        public void Publish(INotificationEvent evt)
        {
            try
            {
                // Controls.Contains(null) is false, so an event with no panel yet always takes
                // this branch.
                if (!Controls.Contains(evt.NotificationPanel))
                {
                    NotificationPanel notification = null;
                    if (evt.NotificationPanel == null)
                    {
                        // The MouseDown handler is attached only when the panel is created here,
                        // so a panel reused from evt.NotificationPanel is not subscribed again.
                        notification = evt.CreateNotificationPanel();
                        notification.MouseDown += new MouseEventHandler(notification_MouseDown);
                    }
                    else
                    {
                        notification = evt.NotificationPanel;
                    }

                    switch (_displayedEvents)
                    {
                        case EventManager.NotificationFormDisplayedEvents.AllEvents:
                            notification.ShowPictogram = true;
                            break;

                        case EventManager.NotificationFormDisplayedEvents.MissedCallsPublished:
                        case EventManager.NotificationFormDisplayedEvents.MissedCallsAll:
                            notification.ShowPictogram = false;
                            break;
                    }

                    lock (_publishUnpublishLock)
                    {
                        SuspendLayout();

                        // Each panel takes its own height plus the gap. Standalone, the rectangle
                        // grows upward so the bottom edge stays fixed; with a parent, Y stays 0.
                        int addedHeight = notification.Height + _panelBorderThickness;

                        _requiredRect = new Rectangle(
                            _requiredRect.Left,
                            Parent == null ? _requiredRect.Top - addedHeight : 0,
                            _requiredRect.Width,
                            _requiredRect.Height + addedHeight
                        );

                        // Only queues a delayed resize; the panel is positioned below from
                        // _requiredRect, not from the current Height.
                        UpdateSize();

                        if(_displayedEvents == EventManager.NotificationFormDisplayedEvents.MissedCallsPublished)
                        {
                            // In MissedCallsPublished the clear strip fills the bottom header-high
                            // band, so the panel goes just above it.
                            addedHeight += header.Height;
                        }

                        // Places the new panel last in the stack. Example: header 30 and a bare
                        // required height of 30, then a 60-pixel panel gives addedHeight 64,
                        // required height 94 and Y = 94 - 64 + 0 = 30, just below the header.
                        notification.Location = new Point(
                            _sideBorderThickness,
                            _requiredRect.Height - addedHeight + _scrollDelta
                        );

                        Controls.Add(notification);

                        ResumeLayout();
                        PerformLayout();
                    }
                }
                else
                {
                    // The panel is already shown, so it is refreshed in place rather than added
                    // twice.
                    foreach (Control c in Controls)
                    {
                        if (c == evt.NotificationPanel)
                        {
                            evt.UpdateNotificationPanel(true);
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The original error is kept as the inner exception, and the event's text is put
                // into the message.
                throw new Exception(String.Format(EventManagement.ErrorMessages.PublishNotificationError, evt.ToString()), ex);
            }
        }

        /// <summary>
        /// Убирает событие из формы оповещения.
        /// </summary>
        /// <param name="evt">Событие для удаления</param>
        /// <param name="throwException">Флаг бросания исключения в случае ошибки</param>
        public void Unpublish(INotificationEvent evt, bool throwException = true)
        {
            // A null event is ignored silently.
            if (evt == null)
            {
                return;
            }

            if (InvokeRequired)
            {
                // Marshals to the UI thread with throwException false, so failures during the
                // marshalled call are published instead of thrown back across threads.
                MethodInvoker delegateMethod = () => { Unpublish(evt, false); };
                Invoke(delegateMethod);
                return;
            }

            try
            {
                lock (_publishUnpublishLock)
                {
                    SuspendLayout();

                    for (int i = 0; i < Controls.Count; i++)
                    {
                        if (Controls[i] == evt.NotificationPanel)
                        {
                            Controls.Remove(evt.NotificationPanel);
                            // The panel keeps its size and last location after removal, and both
                            // are used below.
                            int removedHeight = evt.NotificationPanel.Height + _panelBorderThickness;

                            // Mirror of Publish: the top moves down by the removed height while
                            // the bottom stays put.
                            _requiredRect = new Rectangle(
                                _requiredRect.Left,
                                Parent == null ? _requiredRect.Top + removedHeight : 0,
                                _requiredRect.Width,
                                _requiredRect.Height - removedHeight
                            );

                            UpdateSize();

                            foreach (Control c in Controls)
                            {
                                // Only panels that were below the removed one move up to close its
                                // gap.
                                if (c is NotificationPanel && c.Bottom > evt.NotificationPanel.Bottom)
                                {
                                    c.Location = new Point(c.Location.X, c.Location.Y - removedHeight + _scrollDelta);
                                }
                            }

                            // Only the first matching control is removed.
                            break;
                        }
                    }

                    ResumeLayout();
                    PerformLayout();
                }
            }
            catch (Exception ex)
            {
                Exception e = new Exception(String.Format(EventManagement.ErrorMessages.UnpublishNotificationError, evt.ToString()), ex);

                // Callers that cannot handle an exception pass false, and the error then goes to
                // ExceptionManager.
                if (throwException)
                {
                    throw e;
                }
                else
                {
                    ExceptionManager.Publish(e);
                }
            }
        }

        /// <summary>
        /// Убирает из формы оповещения все события.
        /// </summary>
        public void UnpublishAll()
        {
            lock (_publishUnpublishLock)
            {
                SuspendLayout();

                for (int i = 0; i < Controls.Count; i++)
                {
                    if (Controls[i] is NotificationPanel)
                    {
                        // Each panel removed gives back its own height plus the gap, as in
                        // Unpublish.
                        int removedHeight = Controls[i].Height + _panelBorderThickness;

                        _requiredRect = new Rectangle(
                            _requiredRect.Left,
                            Parent == null ? _requiredRect.Top + removedHeight : 0,
                            _requiredRect.Width,
                            _requiredRect.Height - removedHeight
                        );

                        foreach (Control c in Controls)
                        {
                            // Panels below the one being removed are shifted up before it is taken
                            // out, while Controls[i] still refers to it.
                            if (c is NotificationPanel && c.Bottom > Controls[i].Bottom)
                            {
                                c.Location = new Point(c.Location.X, c.Location.Y - removedHeight + _scrollDelta);
                            }
                        }

                        Controls.Remove(Controls[i]);
                        // Removal shifts later controls down one index, so i is stepped back to
                        // avoid skipping the next control.
                        i--;
                    }
                }

                ResumeLayout();
                PerformLayout();

                // One resize is queued after all panels are gone, not one per panel.
                UpdateSize();
            }
        }

        /// <summary>
        /// Скрывает все отображаемые события в режиме отображения всех событий.
        /// </summary>
        private void DiscardAll()
        {
            // Only informs EventManager. The panels stay on the form until UnpublishAll removes
            // them, as FormClosing does next.
            for (int i = 0; i < Controls.Count; i++)
            {
                NotificationPanel np = Controls[i] as NotificationPanel;

                if (np != null)
                {
                    EventManager.HideInAllEventsMode(np.ParentEvent);
                }
            }
        }

        /// <summary>
        /// Обновляет список нотификаций: перемещает их и задает высоту этому списку.
        /// </summary>
        /// <param name="eventsToShow">Список событий для отображения</param>
        public void UpdateNotificationList(List<INotificationEvent> eventsToShow)
        {
            try
            {
                // Adds panels for listed events that have none yet or whose panel is not on the
                // form.
                foreach (INotificationEvent evt in eventsToShow)
                {
                    if (evt.NotificationPanel == null || !Controls.Contains(evt.NotificationPanel))
                    {
                        Publish(evt);
                    }
                }

                // Iterates over a snapshot, because Unpublish removes controls from the live
                // collection.
                foreach (Control c in Controls.Cast<Control>().ToArray())
                {
                    if (c is NotificationPanel)
                    {
                        NotificationPanel np = (NotificationPanel)c;
                        if (!eventsToShow.Contains(np.ParentEvent))
                        {
                            Unpublish(np.ParentEvent);
                        }
                    }
                }

                int requiredHeight = 0;
                foreach (INotificationEvent evt in eventsToShow)
                {
                    requiredHeight += evt.NotificationPanel.Height + _panelBorderThickness;
                }

                // Resizes only when the stored content height and the listed panels differ by more
                // than 5 pixels. Example: pClear visible with header 30, panels summing to 128,
                // required 200: 200 - 60 - 4 - 128 = 8, so the height becomes 128 + 60 = 188.
                if (Math.Abs(_requiredRect.Height - (pClear.Visible ? header.Height * 2 : header.Height) - _sideBorderThickness - requiredHeight) > 5)
                {
                    _requiredRect.Height = requiredHeight + (pClear.Visible ? header.Height * 2 : header.Height);
                    UpdateSize();
                }
            }
            catch (Exception ex)
            {
                throw new Exception(EventManagement.ErrorMessages.UpdateNotificationListError, ex);
            }
        }

        /// <summary>
        /// Обработчик щелчка мыши по нотификации.
        /// </summary>
        private void notification_MouseDown(object sender, EventArgs args)
        {
            try
            {
                // Only the left button dismisses a notification.
                if ((args as MouseEventArgs).Button != System.Windows.Forms.MouseButtons.Left)
                {
                    return;
                }

                NotificationPanel np = (NotificationPanel)sender;

                // The aggregate missed-calls panel is never dismissed by a click.
                if (np.ParentEvent is MissedCallsEvent)
                {
                    return;
                }

                if (np.ParentEvent is MissedCallEvent)
                {
                    BaseRecord record = (np.ParentEvent as MissedCallEvent).Record;
                    // A missed call whose record can be previewed stays on screen; other missed
                    // calls are dismissed.
                    if (record != null && record.IsValidForPreviewing)
                    {
                        return;
                    }
                }
                else if (np.ParentEvent is IncomingCallEvent)
                {
                    IncomingCallEvent callEvent = (np.ParentEvent as IncomingCallEvent);
                    if (callEvent.Record != null)
                    {
                        // Clicking an incoming call's notification marks its record as answered
                        // before the notification is removed.
                        RecordingManager.Instance.SetRecordAttribute(callEvent.Record, RecordAttributes.AnsweredCall);
                    }
                }

                // Removed from this form first, then from EventManager.
                Unpublish(np.ParentEvent);
                EventManager.Unpublish(np.ParentEvent as BaseEvent, false, true);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(EventManagement.ErrorMessages.NotificationClickedError, ex));
            }
        }

        private void UpdateSize()
        {
            // A resize is already queued, and it will read _requiredRect when it runs, so later
            // changes are covered by it.
            if (_requiredSizeChanging)
            {
                return;
            }
            else
            {
                _requiredSizeChanging = true;
                // Waits 100 ms on a pool thread and then posts back to the UI thread. Changes made
                // in that window are applied together in one pass.
                ThreadPool.QueueUserWorkItem(delegate(Object obj)
                {
                    Thread.Sleep(100);
                    
                    _syncContext.Post(delegate(Object obj2)
                    {
                        try
                        {
                            // While collapsed the form keeps its header-only size. The flag is
                            // still cleared below, and MinimizeMaximize restores the stored
                            // rectangle later.
                            if (_windowState != FormWindowState.Minimized)
                            {
                                // Keeps the scroll position in proportion to the previous scroll
                                // range. When the offset is 0 the ratio is 1, so an overflowing
                                // list jumps to its bottom, where new panels are placed. Example:
                                // Height 300 and required 500 give -200, so the newest panel is
                                // visible.
                                double ratio = _scrollDelta == 0 ? 1.0 : ((double)_scrollDelta / (double)(Height - vScroll.Maximum));

                                // MaximumSize may cap this, so Height can end up smaller than
                                // _requiredRect.Height; the test below relies on that.
                                Size = _requiredRect.Size;
                                Location = new Point(_requiredRect.Left, Math.Max(_requiredRect.Top, 0));

                                // Pulls the form up if its bottom runs past the working area
                                // height.
                                if (Bottom > Screen.PrimaryScreen.WorkingArea.Height)
                                {
                                    Top = Screen.PrimaryScreen.WorkingArea.Height - Height;
                                }

                                // An overflowing list starts at its lowest offset, which shows the
                                // bottom where new panels go.
                                if (_requiredRect.Height > Height)
                                {
                                    vScroll.Visible = true;
                                    _scrollDelta = Height - _requiredRect.Height;
                                }

                                else if (_requiredRect.Height <= Height)
                                {
                                    vScroll.Visible = false;
                                    _scrollDelta = 0;
                                }

                                // Scales the new offset by the saved ratio. Example: a previous
                                // offset of -100 with Height 300 and scroll Maximum 500 gives
                                // ratio 0.5, so a new bottom offset of -300 becomes -150.
                                _scrollDelta = (int)(_scrollDelta * ratio);

                                if(vScroll.Visible)
                                {
                                    // SetupVerticalScroll also moves the thumb to the bottom.
                                    SetupVerticalScroll();
                                }

                                // Panels fill the width minus a 4-pixel left margin, the bar and 1
                                // pixel, or minus 4 pixels per side. Example: 270 with a 17-pixel
                                // bar gives 248; without the bar it gives 262.
                                UpdatePanelSizes(Width - (vScroll.Visible ? 4 + vScroll.Width + 1 : 8));

                                int notificationCount = UpdatePanelLocations();
                                // In missed-call modes an empty list closes the form, which
                                // FormClosing turns into a hide.
                                if (pClear.Visible && notificationCount == 0)
                                {
                                    Close();
                                }
                            }

                            // Cleared only after the update has run, so the next UpdateSize call
                            // can queue another.
                            _requiredSizeChanging = false;
                        }
                        catch (Exception ex)
                        {
                            ExceptionManager.Publish(new Exception("NotificationForm.UpdateSize()", ex));
                        }
                    }, null);
                });
            }
        }

        private void UpdatePanelSizes(int newWidth)
        {
            foreach (Control c in Controls)
            {
                if (c is NotificationPanel)
                {
                    (c as NotificationPanel).Size = new Size(newWidth, c.Height);
                }
            }
        }

        private int UpdatePanelLocations()
        {
            // Stacks panels in Controls order just below the header with the gap between them.
            // Example: header 30, panels 60 and 40 and offset -20 give Y values 10 and 74.
            int top = header.Height;
            int notificationCount = 0;
            foreach (Control c in Controls)
            {
                if (c is NotificationPanel)
                {
                    c.Location = new Point(c.Left, top + _scrollDelta);
                    top += c.Height + _panelBorderThickness;

                    notificationCount++;
                }
            }

            return notificationCount;
        }

        private void SetupVerticalScroll()
        {
            // The bar sits 1 pixel in from the right edge and starts under the header.
            vScroll.Location = new Point(Width - vScroll.Width - 1, header.Height);
            // Its height leaves out the header, the clear strip when shown, and one gap.
            vScroll.Size = new Size(vScroll.Width,
                Height - (pClear.Visible ? header.Height * 2 : header.Height) - _panelBorderThickness);

            vScroll.Minimum = 0;
            vScroll.Maximum = _requiredRect.Height;
            // One small step is the height of the last control in the collection.
            vScroll.SmallChange = Controls[Controls.Count - 1].Height;
            vScroll.LargeChange = Height;

            // The thumb starts at the bottom, matching the bottom offset set by UpdateSize.
            vScroll.Value = vScroll.Maximum;
        }

        public void MinimizeMaximize()
        {
            // Expanding restores the stored required bounds and then pulls the form up if its
            // bottom would cover the list window or pass the working area.
            if (_windowState == FormWindowState.Minimized)
            {
                Size = _requiredRect.Size;
                Location = new Point(_requiredRect.Left, Math.Max(_requiredRect.Top, 0));

                int listTop =
                IntercomManager.Instance.IntercomListForm.Visible && !IntercomManager.Instance.IntercomListForm.IsFullScreen ?
                    IntercomManager.Instance.IntercomListForm.Top : Screen.PrimaryScreen.WorkingArea.Height;

                if (Bottom > listTop)
                {
                    Top = listTop - Height;
                }

                // Only MissedCallsPublished hides and restores the clear strip; in MissedCallsAll
                // it stays visible.
                if (_displayedEvents == EventManager.NotificationFormDisplayedEvents.MissedCallsPublished)
                {
                    pClear.Visible = true;
                }

                _windowState = FormWindowState.Normal;
            }
            else if (_windowState == FormWindowState.Normal)
            {
                // Collapsing keeps the bottom edge fixed and leaves only the header. _requiredRect
                // is untouched, so expanding returns to the full size.
                Location = new Point(Left, Bottom - header.Height);
                Height = header.Height;

                if (_displayedEvents == EventManager.NotificationFormDisplayedEvents.MissedCallsPublished)
                {
                    pClear.Visible = false;
                }

                _windowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// This hides the inherited Dispose instead of overriding it. The flag is set only when the
        /// call is made through a NotificationForm reference.
        /// </summary>
        new public void Dispose()
        {
            _isDisposing = true;
            base.Dispose();
        }

        private void NotificationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Unless disposing, a close becomes a hide. That includes the Close calls in
                // btClear_Click and UpdateSize, so ClosedByUser is set for those too.
                if (!_isDisposing)
                {
                    ClosedByUser = true;
                    Hide();
                    // Cancelling keeps the form instance alive for reuse.
                    e.Cancel = true;
                    DiscardAll();
                    UnpublishAll();

                    // After the form is hidden, EventManager is put back into all-events mode.
                    if (EventManager.DisplayedEvents != EventManager.NotificationFormDisplayedEvents.AllEvents)
                    {
                        EventManager.SetDisplayedEvents(EventManager.NotificationFormDisplayedEvents.AllEvents);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(EventManagement.ErrorMessages.NotificationFormCloseError, ex));
            }
        }

        private void NotificationForm_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // Width - 1 and Height - 1 because a 1-pixel GDI+ pen covers one extra pixel on
                // the right and bottom edges.
                Rectangle borderRect = new Rectangle(
                    0, 0, Width - 1, Height - 1
                );

                using (Pen borderPen = new Pen(System.Drawing.Color.FromArgb(32, 32, 32), 1))
                {
                    e.Graphics.DrawRectangle(borderPen, borderRect);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(EventManagement.ErrorMessages.NotificationFormPaintError, ex));
            }
        }

        private void btClear_Click(object sender, EventArgs e)
        {
            try
            {
                // Removes every missed-call event through EventManager, then hides the form
                // through the closing handler.
                EventManager.Unpublish(typeof(MissedCallEvent));
                Close();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(EventManagement.ErrorMessages.NotificationFormClearError, ex));
            }
        }

        private void vScroll_Scroll(object sender, ScrollEventArgs e)
        {
            // The scroll value is taken as a distance down the list, so value 120 shifts every
            // panel up by 120 pixels.
            _scrollDelta = -e.NewValue;
            UpdatePanelLocations();
        }

        private void header_Paint(object sender, PaintEventArgs e)
        {
            using (Pen borderPen = new Pen(System.Drawing.Color.FromArgb(32, 32, 32), 1))
            {
                // Draws a dark line along the top edge of the header.
                e.Graphics.DrawLine(borderPen, 0, 0, header.Width - 1, 0);
            }
        }

        private void pClear_Paint(object sender, PaintEventArgs e)
        {
            using (Pen borderPen = new Pen(System.Drawing.Color.FromArgb(32, 32, 32), 1))
            {
                // Draws a dark line along the bottom edge of the clear strip.
                e.Graphics.DrawLine(borderPen, 0, pClear.Height - 1, pClear.Width - 1, pClear.Height - 1);
            }
        }

        private void NotificationForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                // The global wheel hook runs, under the key "nf", only while the form is visible.
                // Showing the form again also clears ClosedByUser.
                MouseHook.Start("nf");
                ClosedByUser = false;
            }
            else
            {
                MouseHook.Stop("nf");
            }
        }

        private void NotificationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            MouseHook.Stop("nf");
            // A new delegate instance detaches the handler, because delegates compare equal by
            // target and method.
            MouseHook.MouseWheel -= new MouseEventHandler(MouseHook_MouseWheel);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // A hosting parent is resized to match, so it follows the form as panels are added or
            // removed.
            if (Parent != null)
                Parent.Size = Size;
            
            base.OnSizeChanged(e);
        }

    }
}
