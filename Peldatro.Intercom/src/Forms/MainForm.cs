/*
 * Shows intercom panels as a borderless, topmost list that can scroll, be reordered by drag and
 * drop, and mark panels with call icons. Panels come in through AddPanel and are kept in
 * _intercomPanels, whose order, and the NumInList saved in each intercom's settings, decide where
 * each panel sits; LayoutPanels rebuilds sizes and positions from that list every time it changes.
 * A drag first opens a gap at _insertDelimIndex through SpaceRequested, then a drop sets
 * _insertPanelIndex and LayoutPanels(dragged) moves and renumbers the panels. Publish and
 * Unpublish set panel icons and may move panels, and a click outside the form or a close request
 * raises ClickedPast and hides the form instead of closing it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Controls;
using Peldatro.Intercom.EventManagement;
using Peldatro.Intercom.Recording;
using Microsoft.Win32;

namespace Peldatro.Intercom.Forms
{
    using Intercom = Peldatro.Intercom.Components.Intercom;

    /// <summary>
    /// Raised just before the form hides itself after a click outside it, or after a close request
    /// while IsShutDown is false.
    /// </summary>
    public delegate void ClickedPastMainFormHandler();

    public partial class MainForm : Form
    {
        /// <summary>
        /// Most panels shown at once when not full screen; with more than this, the scroll buttons
        /// appear and the wheel, incoming-call moves and icon re-sorting are enabled.
        /// </summary>
        int _maxPanelsInScreen = 4;
        /// <summary>
        /// Replaced in the constructor by the designer width, so this starting value is overwritten
        /// before any layout.
        /// </summary>
        int _windowWidth = 270;
        /// <summary>
        /// Gap in pixels between panels, also used as the top and bottom margin when the scroll
        /// buttons are hidden.
        /// </summary>
        int _verticalDelim = 4;
        int _leftDelim = 4;

        /// <summary>
        /// Height of the empty gap opened while a panel is dragged over the list.
        /// </summary>
        int _insertDelim = 50;
        /// <summary>
        /// List index after which the drag gap is drawn; -1 puts the gap before the first panel and
        /// _dummyIndex means no gap.
        /// </summary>
        int _insertDelimIndex;
        /// <summary>
        /// Index after which the dropped panel is inserted; only set for the span of one
        /// LayoutPanels(dragged) call, then reset to _dummyIndex.
        /// </summary>
        int _insertPanelIndex;

        /// <summary>
        /// Marks "no index" for the two insert fields; the literal -100 used elsewhere in this
        /// class must stay equal to it.
        /// </summary>
        int _dummyIndex = -100;

        /// <summary>
        /// BottomToTop places list index 0 at the bottom of pPanels and later entries above it;
        /// TopToBottom places index 0 at the top.
        /// </summary>
        IntercomPanelsOrder _panelsOrder = IntercomPanelsOrder.BottomToTop;

        private ClickedPastMainFormHandler clickedPast;
        public event ClickedPastMainFormHandler ClickedPast
        {
            add
            {
                // Lock-free subscribe: combine with the current list and publish only if clickedPast is
                // still that list; otherwise retry with the newer value.
                ClickedPastMainFormHandler initialHandler;
                ClickedPastMainFormHandler comparedHandler;
                do
                {
                    initialHandler = clickedPast;
                    ClickedPastMainFormHandler newHandler = (ClickedPastMainFormHandler)Delegate.Combine(initialHandler, value);
                    comparedHandler = System.Threading.Interlocked.CompareExchange<ClickedPastMainFormHandler>(ref clickedPast, newHandler, initialHandler);
                }
                while (comparedHandler != initialHandler);
            }
            // Same compare-and-retry loop as add, built with Delegate.Remove instead of Combine.
            remove
            {
                ClickedPastMainFormHandler initialHandler;
                ClickedPastMainFormHandler comparedHandler;
                do
                {
                    initialHandler = clickedPast;
                    ClickedPastMainFormHandler newHandler = (ClickedPastMainFormHandler)Delegate.Remove(initialHandler, value);
                    comparedHandler = System.Threading.Interlocked.CompareExchange<ClickedPastMainFormHandler>(ref clickedPast, newHandler, initialHandler);
                }
                while (comparedHandler != initialHandler);
            }
        }

        /// <summary>
        /// Set when the form becomes hidden; in full screen it is set one second in the past.
        /// </summary>
        public DateTime LastHidden
        {
            get;
            private set;
        }

        /// <summary>
        /// Created only in HasPanelFor, so HasPanelFor must run once before AddPanel or
        /// LayoutPanels can use it.
        /// </summary>
        List<IntercomPanel> _intercomPanels
        {
            get;
            set;
        }

        /// <summary>
        /// Captured in the constructor, so the form must be built on the UI thread; worker
        /// callbacks use it to get back to that thread.
        /// </summary>
        public SynchronizationContext UIContext
        {
            get;
            private set;
        }

        public int MaxHeight
        {
            get;
            set;
        }

        /// <summary>
        /// Full content height capped at MaxHeight; it reads the first panel's height, so at least
        /// one panel must be present. Example with header.Bottom 30 and three 60-pixel panels: 30 +
        /// 180 + 4 * 2 = 218.
        /// </summary>
        public int EstimatedHeight
        {
            get
            {
                int height = header.Bottom + (_intercomPanels[0].Height * _intercomPanels.Count) + _verticalDelim * (_intercomPanels.Count - 1);
                return Math.Min(MaxHeight, height);
            }
        }

        bool _isFullScreen;
        public bool IsFullScreen
        {
            // Full screen changes layout (centred in Parent, height from EstimatedHeight),
            // disables hiding on outside clicks and skips the border painting.
            get
            {
                return _isFullScreen;
            }
            set
            {
                _isFullScreen = value;
                // The close button is hidden in full screen.
                header.BtCloseVisible = !_isFullScreen;
            }
        }

        /// <summary>
        /// While false, closing the form only hides it; set it to true for a real close.
        /// </summary>
        public bool IsShutDown
        {
            get;
            set;
        }


        public MainForm()
        {
            InitializeComponent();

            // Keeps the designer width, so every later layout uses the same form width.
            _windowWidth = Width;

            UIContext = SynchronizationContext.Current;

            // The first MainForm created registers its handle as the application-wide main handle;
            // later instances leave it unchanged.
            if (ApplicationEnviroment.ApplicationEnviroment.MainFormHandle == IntPtr.Zero)
            {
                ApplicationEnviroment.ApplicationEnviroment.MainFormHandle = Handle;
            }

            // Global mouse hooks deliver screen coordinates, so the handlers compare against
            // RectangleToScreen; both are removed in MainForm_FormClosed.
            MouseHook.MouseUp += MainForm_ClickPast;
            MouseHook.MouseWheel += new MouseEventHandler(MainForm_MouseWheel);

            // Starts with no drag gap and no pending insert.
            _insertDelimIndex = _insertPanelIndex = _dummyIndex;
            IsShutDown = false;
        }

        void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Turns a user close into a hide so the same form can be shown again; exceptions from
            // ClickedPast handlers are swallowed so the hide still happens.
            if (!IsShutDown)
            {
                e.Cancel = true;

                try
                {
                    if (clickedPast != null)
                    {
                        clickedPast();
                    }
                }
                catch
                {
                }

                Hide();
            }
        }

        void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            MouseHook.MouseUp -= MainForm_ClickPast;
            // A new delegate instance still removes the earlier one, because delegates with the
            // same target and method are equal.
            MouseHook.MouseWheel -= new MouseEventHandler(MainForm_MouseWheel);
        }

        /// <summary>
        /// Subscribes to the panel's click and drag events, gives it a position, then relays out
        /// the whole list; failures are published rather than thrown.
        /// </summary>
        public void AddPanel(IntercomPanel panel)
        {
            try
            {
                panel.Click += new EventHandler(IntercomPanel_Click);
                panel.DraggedAway += new DraggedAwayHandler(IntercomPanel_DraggedAway);
                panel.SpaceRequested += new SpaceRequestedHandler(IntercomPanel_SpaceRequested);
                panel.PanelDropped += new PanelDroppedHandler(IntercomPanel_PanelDropped);

                panel.NumInList = panel.ParentIntercom.Settings.NumInList;
                // A panel with no saved position is put at the end by using the current count as
                // its NumInList, and that value is also written into its settings.
                if (panel.ParentIntercom.Settings.NumInList == Settings.IntercomSettings.DefaultNumInList)
                {
                    panel.NumInList = panel.ParentIntercom.Settings.NumInList = _intercomPanels.Count;
                }

                _intercomPanels.Add(panel);
                // Sorting by NumInList after each add keeps the list order equal to the saved
                // positions, whatever the order in which panels arrive.
                _intercomPanels.Sort(new IntercomPanel.NumInListComparer());

                LayoutPanels();

                // In full screen the form is centred in its parent using the new EstimatedHeight.
                if (IsFullScreen && Parent != null)
                {
                    Location = new Point((Parent.Width - Width) / 2, (Parent.Height - EstimatedHeight) / 2);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.AddIntercomPanelError, ex));
            }
        }

        /// <summary>
        /// Panels not in the list are ignored; a known panel is disposed before it is removed and
        /// the rest are laid out again.
        /// </summary>
        public void RemovePanel(IntercomPanel panel)
        {
            if (_intercomPanels.Contains(panel))
            {
                panel.Dispose();
                _intercomPanels.Remove(panel);

                LayoutPanels();

                if (IsFullScreen && Parent != null)
                {
                    Location = new Point((Parent.Width - Width) / 2, (Parent.Height - EstimatedHeight) / 2);
                }
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so changes made through it affect later
        /// layouts.
        /// </summary>
        public List<IntercomPanel> GetIntercomPanels()
        {
            return _intercomPanels;
        }

        #region Events
        /// <summary>
        /// Also creates the panel list the first time it is called, and then reports false because
        /// the list is empty.
        /// </summary>
        public bool HasPanelFor(Intercom inter)
        {
            if (_intercomPanels == null)
            {
                _intercomPanels = new List<IntercomPanel>();
                return false;
            }
            foreach (IntercomPanel ip in _intercomPanels)
            {
                if (ip.ParentIntercom == inter)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Layout, visibility
        void IntercomListForm_VisibleChanged(object sender, EventArgs e)
        {
            // The mouse hook runs only while the form is visible; the "mf" key names this form's
            // use of it.
            if (!Visible)
            {
                MouseHook.Stop("mf");

                LastHidden = IsFullScreen ? DateTime.Now.Subtract(TimeSpan.FromSeconds(1)) : DateTime.Now;
            }
            else
            {
                MouseHook.Start("mf");

                if (_intercomPanels != null)
                {
                    // Showing the form reasserts TopMost and recomputes layout, because panels may
                    // have changed while it was hidden.
                    TopMost = true;

                    LayoutPanels();
                }
            }

            // Any drag state left from before is dropped on both show and hide.
            _insertDelimIndex = _insertPanelIndex = _dummyIndex;
        }

        /// <summary>
        /// Recomputes form size, scroll button visibility, pPanels size and every panel position
        /// from _intercomPanels; with droppedPanel set it first moves that panel to
        /// _insertPanelIndex and saves the new order.
        /// </summary>
        void LayoutPanels(IntercomPanel droppedPanel = null)
        {
            try
            {
                if (!IsFullScreen && !TopMost)
                {
                    TopMost = true;
                }

                // With no panels there is nothing to size, because all later math reads
                // _intercomPanels[0].Height.
                if (_intercomPanels.Count == 0)
                {
                    return;
                }

                SuspendLayout();

                if (droppedPanel != null)
                {
                    int currentPanelIndex = _intercomPanels.IndexOf(droppedPanel);
                    // The target index makes up for the slot freed by removing the dragged panel.
                    // For [A,B,C,D] with insert index 1: dragging A (index 0) gives 1, making
                    // [B,A,C,D]; dragging D (index 3) gives 1 + 1 = 2, making [A,B,D,C]; an insert
                    // index of -1 gives 0.
                    ReorderPanels(droppedPanel, _insertPanelIndex + (currentPanelIndex > _insertPanelIndex ? 1 : 0), false, true);
                }

                int btOffset = 0;

                if (IsFullScreen)
                {
                    // Full screen sizes the form from EstimatedHeight, and shows the scroll
                    // buttons only when the content is taller than MaxHeight.
                    Size = new Size(_windowWidth, EstimatedHeight);

                    if (_intercomPanels[0].Height * _intercomPanels.Count + _verticalDelim * (_intercomPanels.Count - 1) > MaxHeight)
                    {
                        pUp.Visible = pDown.Visible = true;
                        btOffset = pUp.Height;
                    }
                    else
                    {
                        pUp.Visible = pDown.Visible = false;
                        btOffset = _verticalDelim;
                    }
                }
                else
                {
                    // Outside full screen, at most _maxPanelsInScreen rows fit. Example with
                    // header.Bottom 30, 60-pixel panels, six panels and 20-pixel button strips: 4
                    // rows, height 30 + 40 + 240 + 12 = 322.
                    int height = _intercomPanels.Count > _maxPanelsInScreen ? _maxPanelsInScreen : _intercomPanels.Count;
                    if (height < _intercomPanels.Count)
                    {
                        pUp.Visible = pDown.Visible = true;
                        btOffset = pUp.Height;
                    }
                    else
                    {
                        pUp.Visible = pDown.Visible = false;
                        btOffset = _verticalDelim;
                    }

                    Size = new Size(_windowWidth, header.Bottom + btOffset * 2 + _intercomPanels[0].Height * height + _verticalDelim * (height - 1));

                    // Outside full screen the form sits in the bottom-right corner of the primary
                    // screen's working area.
                    var r = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                    Location = new Point(r.Right - Width, r.Bottom - Height);
                }

                // pPanels holds every panel plus the drag gap, so it can be taller than the form;
                // scrolling moves it rather than the panels.
                pPanels.Size = new Size(_windowWidth - 2, _intercomPanels[0].Height * _intercomPanels.Count + _verticalDelim * (_intercomPanels.Count - 1) + (_insertDelimIndex != _dummyIndex ? _insertDelim : 0));

                // A short list is stretched to fill the visible area, so positions counted from
                // its bottom in BottomToTop order end at the form's lower edge.
                if (pPanels.Height < this.Height - header.Bottom - btOffset * 2)
                {
                    pPanels.Height = this.Height - header.Bottom - btOffset * 2;
                }

                // Controls are cleared and added again so pPanels holds exactly the current list
                // in its current order.
                pPanels.Controls.Clear();
                if (_panelsOrder == IntercomPanelsOrder.TopToBottom)
                {
                    // While dragging, pPanels.Top is left alone so the scroll position does not
                    // jump under the cursor.
                    if (!_dragging)
                    {
                        pPanels.Top = pUp.Visible ? pUp.Height : _verticalDelim;
                    }
                    // A gap index of -1 opens the gap before the first panel; other gap indexes
                    // add it after panel i inside the loop.
                    int val = _insertDelimIndex == -1 ? _insertDelim : 0;

                    for (int i = 0; i < _intercomPanels.Count; i++)
                    {
                        _intercomPanels[i].Location = new Point(_leftDelim, val);
                        _intercomPanels[i].Size = new Size(Width - _leftDelim * 2, _intercomPanels[i].Height);
                        pPanels.Controls.Add(_intercomPanels[i]);

                        val += _intercomPanels[i].Height + _verticalDelim;
                        if (i == _insertDelimIndex)
                        {
                            val += _insertDelim;
                        }
                    }
                }
                else
                {
                    if (!_dragging)
                    {
                        pPanels.Top = pDown.Visible ? Height - pPanels.Height - pDown.Height : Height - pPanels.Height - _verticalDelim;
                    }
                    // Placement starts at the bottom of pPanels and moves up. With four 60-pixel
                    // panels and no gap, pPanels is 252 high and panels land at 192, 128, 64 and
                    // 0.
                    int val = (_insertDelimIndex == -1 ? pPanels.Height - _insertDelim : pPanels.Height) - _intercomPanels[0].Height;

                    for (int i = 0; i < _intercomPanels.Count; i++)
                    {
                        _intercomPanels[i].Location = new Point(_leftDelim, val);
                        _intercomPanels[i].Size = new Size(Width - _leftDelim * 2, _intercomPanels[i].Height);
                        pPanels.Controls.Add(_intercomPanels[i]);

                        val -= _intercomPanels[i].Height + _verticalDelim;
                        if (i == _insertDelimIndex)
                        {
                            val -= _insertDelim;
                        }
                    }
                }

                if (pUp.Visible)
                {
                    // The buttons start enabled only when the content is taller than the area
                    // between the strips; up is then disabled if the top is already shown, and
                    // down if the bottom is already shown.
                    btUp.Enabled = btDown.Enabled = pUp.Visible && this.Height - header.Bottom - btOffset * 2 < pPanels.Height;
                    if (pPanels.Top >= pUp.Bottom)
                    {
                        btUp.Enabled = false;
                    }
                    if (pPanels.Bottom <= Height - pDown.Height)
                    {
                        btDown.Enabled = false;
                    }
                }

                ResumeLayout(true);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.LayoutPanelsError, ex));
            }
        }
        #endregion

        #region Panel interaction
        /// <summary>
        /// Runs for global mouse-ups; a press outside the form, outside full screen, hides it after
        /// a 100 ms delay on a pool thread.
        /// </summary>
        void MainForm_ClickPast(object sender, MouseEventArgs args)
        {
            if (args.Button != System.Windows.Forms.MouseButtons.None && Visible && !IsFullScreen)
            {
                if (!RectangleToScreen(DisplayRectangle).Contains(args.Location))
                {
                    ThreadPool.QueueUserWorkItem(new WaitCallback((obj) =>
                    {
                        Thread.Sleep(100);
                        // Send runs the hide on the UI thread, and IsFullScreen is checked again
                        // there because it may have changed during the delay.
                        UIContext.Send(new SendOrPostCallback((obj2) =>
                        {
                            if (!IsFullScreen)
                            {
                                try
                                {
                                    if (clickedPast != null)
                                    {
                                        clickedPast();
                                    }
                                }
                                catch
                                {
                                }
                                Hide();
                            }
                        }), null);
                    }));
                }
            }
        }

        void MainForm_MouseWheel(object sender, MouseEventArgs args)
        {
            try
            {
                // Wheel scrolling only applies when the list overflows: more panels than fit, and
                // pPanels more than 10 pixels taller than the form.
                if (_intercomPanels.Count <= _maxPanelsInScreen)
                {
                    return;
                }

                if (pPanels.Height <= Height + 10)
                {
                    return;
                }

                if (Visible)
                {
                    if (RectangleToScreen(DisplayRectangle).Contains(args.Location))
                    {
                        // One wheel notch (delta 120) scrolls one row. With 60-pixel panels: 120 /
                        // 120 * (60 + 4) = 64 pixels; a positive delta moves the content down.
                        int delta = (int)(args.Delta / 120d * (_intercomPanels[0].Height + _verticalDelim));
                        if (delta > 0)
                        {
                            btDown.Enabled = true;
                            if (pPanels.Top < pUp.Bottom)
                            {
                                pPanels.Top += delta;
                            }

                            // Clamps so the first row never moves below the up strip, then
                            // disables the up button.
                            if (pPanels.Top >= pUp.Bottom)
                            {
                                pPanels.Top = pUp.Bottom;
                                btUp.Enabled = false;
                            }
                        }
                        else if (delta < 0)
                        {
                            btUp.Enabled = true;
                            if (pPanels.Bottom > pDown.Top)
                            {
                                pPanels.Top += delta;
                            }

                            // Clamps so pPanels' bottom lines up with the top of the down strip,
                            // then disables the down button.
                            if (pPanels.Bottom <= pDown.Top)
                            {
                                pPanels.Top = pDown.Top - pPanels.Height;
                                btDown.Enabled = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.MainFormScrollError, ex));
            }
        }
        
        void IntercomPanel_Click(object sender, EventArgs e)
        {
            IntercomPanel ip = sender as IntercomPanel;
            if (ip != null)
            {
                // Left click selects the intercom and shows it in the active form; right click
                // shows it in a separate form.
                if ((e as MouseEventArgs).Button == MouseButtons.Left)
                {
                    DisplayManager.Instance.ShowInActiveForm(IntercomManager.Instance.Select(ip.ParentIntercom, true), IntercomForm.IntercomFormExpandReason.Unknown);
                }
                else if ((e as MouseEventArgs).Button == MouseButtons.Right)
                {
                    DisplayManager.Instance.ShowInSeparateForm(IntercomManager.Instance.Select(ip.ParentIntercom, true), IntercomForm.IntercomFormExpandReason.Unknown);
                }
            }
        }

        void IntercomPanel_DraggedAway(IntercomPanel sender)
        {
        }
        #endregion

        #region Scrolling
        /// <summary>
        /// Moves the content down one row, re-enables down, and clamps at pUp.Bottom as the wheel
        /// handler does.
        /// </summary>
        private void btUp_Click(object sender, EventArgs e)
        {
            btDown.Enabled = true;

            if (pPanels.Top < pUp.Bottom)
            {
                pPanels.Top += _intercomPanels[0].Height + _verticalDelim;
            }

            if (pPanels.Top >= pUp.Bottom)
            {
                pPanels.Top = pUp.Bottom;
                btUp.Enabled = false;
            }
        }

        private void btDown_Click(object sender, EventArgs e)
        {
            btUp.Enabled = true;

            if (pPanels.Bottom > pDown.Top)
            {
                pPanels.Top -= _intercomPanels[0].Height + _verticalDelim;
            }

            if (pPanels.Bottom <= pDown.Top)
            {
                // Shifts back by the overshoot so pPanels' bottom lines up with pDown.Top.
                pPanels.Top += pDown.Top - pPanels.Bottom;
                btDown.Enabled = false;
            }
        }

        /// <summary>
        /// Start at DateTime.MinValue, so the first drag over a button scrolls at once.
        /// </summary>
        DateTime _lastDragUpClicked;
        DateTime _lastDragDownClicked;

        /// <summary>
        /// Hovering a dragged panel over a scroll button clicks it at most once per half second,
        /// scrolling the list during a drag.
        /// </summary>
        private void btUp_DragOver(object sender, DragEventArgs e)
        {
            if (DateTime.Now.Subtract(_lastDragUpClicked).TotalSeconds > 0.5)
            {
                btUp.PerformClick();
                _lastDragUpClicked = DateTime.Now;
            }
        }

        private void btDown_DragOver(object sender, DragEventArgs e)
        {
            if (DateTime.Now.Subtract(_lastDragDownClicked).TotalSeconds > 0.5)
            {
                btDown.PerformClick();
                _lastDragDownClicked = DateTime.Now;
            }
        }
        #endregion

        #region Panel drag & drop

        /// <summary>
        /// True from the first drag event until a drop, and makes LayoutPanels keep the current
        /// pPanels.Top.
        /// </summary>
        bool _dragging;

        /// <summary>
        /// Opens the drag gap next to the panel that asked for space; the layout is redone only
        /// when the gap index changes.
        /// </summary>
        void IntercomPanel_SpaceRequested(IntercomPanel sender, SpaceRequestDirection place)
        {
            try
            {
                _dragging = true;
                for (int i = 0; i < _intercomPanels.Count; i++)
                {
                    if (_intercomPanels[i] == sender)
                    {
                        int newInsertDelimIndex = -100;

                        if (_panelsOrder == IntercomPanelsOrder.TopToBottom)
                        {
                            // In TopToBottom, "above panel i" means after panel i - 1; in
                            // BottomToTop, where indexes grow upward, "below panel i" means after
                            // panel i - 1.
                            newInsertDelimIndex = place == SpaceRequestDirection.Above ? i - 1 : i;
                        }
                        else
                        {
                            newInsertDelimIndex = place == SpaceRequestDirection.Below ? i - 1 : i;
                        }

                        if (newInsertDelimIndex == _insertDelimIndex)
                        {
                            return;
                        }

                        _insertDelimIndex = newInsertDelimIndex;

                        LayoutPanels();

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomListFormSpaceRequestedError, ex));
            }
        }

        /// <summary>
        /// Dropping a panel on itself only removes the gap; a drop on another panel maps the side
        /// to an insert index as SpaceRequested does and moves the panel there.
        /// </summary>
        void IntercomPanel_PanelDropped(IntercomPanel dragged, IntercomPanel droppedOn, SpaceRequestDirection place)
        {
            try
            {
                if (dragged == droppedOn)
                {
                    _insertPanelIndex = _insertDelimIndex = _dummyIndex;
                    LayoutPanels();
                }
                else
                {
                    for (int i = 0; i < _intercomPanels.Count; i++)
                    {
                        if (_intercomPanels[i] == droppedOn)
                        {
                            int newInsertPanelIndex = -100;

                            if (_panelsOrder == IntercomPanelsOrder.TopToBottom)
                            {
                                newInsertPanelIndex = place == SpaceRequestDirection.Above ? i - 1 : i;
                            }
                            else
                            {
                                newInsertPanelIndex = place == SpaceRequestDirection.Below ? i - 1 : i;
                            }

                            if (newInsertPanelIndex == _insertPanelIndex)
                            {
                                break;
                            }

                            // removing insert delim
                            _insertDelimIndex = _dummyIndex;

                            _insertPanelIndex = newInsertPanelIndex;

                            // The gap is cleared first so the final layout has none; the insert
                            // index is needed only for this call and is reset right after.
                            LayoutPanels(dragged);

                            _insertPanelIndex = _dummyIndex;
                            break;
                        }
                    }
                }

                _dragging = false;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomListFormPanelDropOnPanelError, ex));
            }
        }
        #endregion

        #region Panels area drag and drop support
        /// <summary>
        /// Handles drops on empty space in pPanels by counting the panels before the drop point,
        /// starting from -1.
        /// </summary>
        private void pPanels_DragDrop(object sender, DragEventArgs e)
        {
            try
            {
                _insertPanelIndex = -1;

                foreach (IntercomPanel ip in _intercomPanels)
                {
                    // Example in TopToBottom with panel tops at 0, 64 and 128 and a drop at Y =
                    // 100: two panels are counted, giving index 1, so the panel goes after the
                    // second one.
                    if (_panelsOrder == IntercomPanelsOrder.TopToBottom)
                    {
                        if (ip.Top > pPanels.PointToClient(new Point(e.X, e.Y)).Y)
                        {
                            break;
                        }
                    }

                    // In BottomToTop the panels with their bottom at or below the drop point are
                    // the ones counted.
                    if (_panelsOrder == IntercomPanelsOrder.BottomToTop)
                    {
                        if (ip.Bottom < pPanels.PointToClient(new Point(e.X, e.Y)).Y)
                        {
                            break;
                        }
                    }

                    _insertPanelIndex++;
                }

                _insertDelimIndex = _dummyIndex;

                // The dragged panel comes from the drag data; LayoutPanels moves it, renumbers all
                // positions and saves them.
                LayoutPanels((IntercomPanel)e.Data.GetData(typeof(IntercomPanel)));

                _insertPanelIndex = _dummyIndex;

                _dragging = false;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomListFormPanelDropOnForm, ex));
            }
        }

        private void pPanels_DragEnter(object sender, DragEventArgs e)
        {
            _dragging = true;

            e.Effect = DragDropEffects.Move;
        }

        private void pPanels_DragOver(object sender, DragEventArgs e)
        {
            _dragging = true;

            e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Setting UseDefaultCursors to false suppresses the default drag cursors.
        /// </summary>
        private void pPanels_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            _dragging = true;

            e.UseDefaultCursors = false;
        }
        #endregion

        #region Publish, unpublish
        /// <summary>
        /// Only intercom-list events are handled; incoming and missed calls set their icon, any
        /// other list event clears the icon on panels of the event's source.
        /// </summary>
        public void Publish(BaseEvent evt)
        {
            try
            {
                if (!(evt is IIntercomListEvent))
                {
                    return;
                }

                IntercomPanelIcon icon = IntercomPanelIcon.None;
                if (evt is IncomingCallEvent)
                {
                    icon = IntercomPanelIcon.IncomingCall;
                }
                else if (evt is MissedCallEvent)
                {
                    icon = IntercomPanelIcon.MissedCall;
                }

                foreach (Control control in pPanels.Controls)
                {
                    IntercomPanel panel = control as IntercomPanel;
                    if (panel != null && panel.ParentIntercom == evt.Source)
                    {
                        panel.Icon = icon;

                        // With an overflowing list, an incoming call moves its panel to the bottom
                        // slot, index 0 in BottomToTop or the last index in TopToBottom, and
                        // relays out.
                        if (evt is IncomingCallEvent && _intercomPanels.Count > _maxPanelsInScreen)
                        {
                            ReorderPanels(panel, _panelsOrder == IntercomPanelsOrder.TopToBottom ? _intercomPanels.Count - 1 : 0, true);
                        }
                    }
                }

                // Missed-call images are set on the header only where none is set; clicking the
                // header icon opens the missed-call log.
                if (icon == IntercomPanelIcon.MissedCall)
                {
                    if (header.IconMouseOver == null)
                    {
                        header.IconMouseOver = Properties.Resources.CallmissedOver;
                    }
                    if (header.IconMousePressed == null)
                    {
                        header.IconMousePressed = Properties.Resources.CallmissedPressed;
                    }
                    if (header.IconNormal == null)
                    {
                        header.IconNormal = Properties.Resources.CallmissedNormal;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.IntercomListFormPublishError, evt.ToString()), ex));
            }
        }

        /// <summary>
        /// Clears a panel's icon once its intercom has no events of this event's type left, and may
        /// move it back to its sorted place.
        /// </summary>
        public void Unpublish(BaseEvent evt, bool reorderPanels)
        {
            try
            {
                bool hasMissedCalls = false;

                foreach (Control control in pPanels.Controls)
                {
                    IntercomPanel panel = control as IntercomPanel;
                    if (panel != null && panel.ParentIntercom == evt.Source)
                    {
                        bool needReorder = false;
                        if (!EventManager.HasEventsFor(panel.ParentIntercom, evt.GetType()))
                        {
                            panel.Icon = IntercomPanelIcon.None;
                            needReorder = true;
                        }

                        if (needReorder && _intercomPanels.Count > _maxPanelsInScreen)
                        {
                            // Re-sorting uses the -100 path of ReorderPanels, which calls
                            // SortPanels without saving positions.
                            if (evt is MissedCallEvent || reorderPanels)
                            {
                                ReorderPanels(panel, -100, true);
                            }
                        }
                    }

                    if (panel.Icon == IntercomPanelIcon.MissedCall)
                    {
                        hasMissedCalls = true;
                    }
                }

                // The header icon is removed once no panel shows a missed call; Invoke is used
                // when this runs off the UI thread.
                if (!hasMissedCalls && header.IconNormal != null)
                {
                    if (header.InvokeRequired)
                    {
                        header.Invoke(new MethodInvoker(() =>
                        {
                           header.IconNormal = null;
                        }));
                    }
                    else
                    {
                        header.IconNormal = null;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(string.Format(ErrorMessages.IntercomListFormUnpublishError, evt.ToString()), ex));
            }
        }

        /// <summary>
        /// save moves the panel and persists every position; newNum -100 re-sorts by icon and saved
        /// position; any other value only moves the panel in memory.
        /// </summary>
        private void ReorderPanels(IntercomPanel panelToMove, int newNum, bool needLayoutPanels = false, bool save = false)
        {
            if (save)
            {
                int oldNum = panelToMove.NumInList;
                _intercomPanels.Remove(panelToMove);
                _intercomPanels.Insert(newNum, panelToMove);

                // Every position is renumbered and saved, because earlier unsaved reorders may
                // have left NumInList out of step with the list index.
                for (int i = 0; i < _intercomPanels.Count; i++)
                {
                    _intercomPanels[i].NumInList = _intercomPanels[i].ParentIntercom.Settings.NumInList = i;
                    _intercomPanels[i].ParentIntercom.SaveSettings(null);
                }
            }
            else if (newNum == -100)
            {
                _intercomPanels = SortPanels(_intercomPanels);
            }
            else
            {
                _intercomPanels.Remove(panelToMove);
                _intercomPanels.Insert(newNum, panelToMove);
            }

            // Layout is marshalled with Send to the UI thread, and only happens while the form is
            // visible.
            if (needLayoutPanels && Visible)
            {
                UIContext.Send(new SendOrPostCallback((object o) =>
                    {
                        LayoutPanels();
                    }), null);
            }
        }
        #endregion
        #region Sorting panels
        /// <summary>
        /// Exchange sort in place: panels with an icon go before panels without one, panels without
        /// one are ordered by saved NumInList, and panels with icons are not compared with each
        /// other. The list must not be empty, because panels[0] is read first.
        /// </summary>
        public List<IntercomPanel> SortPanels(List<IntercomPanel> panels)
        {
            int count = panels.Count;
            IntercomPanel t = panels[0]; // panel for swapping

            for (int i = 0; i < count; i++)
            {
                for (int j = i + 1; j < count; j++)
                {
                    // Cases: i without an icon and j with one swap; two without icons swap when
                    // i's NumInList is larger; i with an icon and j without never swap. Example [A
                    // none n2, B icon, C none n0] becomes [B, C, A].
                    if (panels[i].Icon == IntercomPanelIcon.None || panels[j].Icon == IntercomPanelIcon.None)
                    {
                        if (panels[i].Icon == IntercomPanelIcon.None || panels[j].Icon != IntercomPanelIcon.None)
                        {
                            if ((panels[i].Icon == IntercomPanelIcon.None && panels[j].Icon != IntercomPanelIcon.None)
                                || panels[i].ParentIntercom.Settings.NumInList > panels[j].ParentIntercom.Settings.NumInList)
                            {
                                t = panels[i];
                                panels[i] = panels[j];
                                panels[j] = t;
                            }
                        }
                    }
                }
            }

            return panels;
        }
        #endregion

        #region Painting
        void MainForm_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                // The one-pixel dark border is drawn only outside full screen.
                if (!IsFullScreen)
                {
                    try
                    {
                        Rectangle rect = new Rectangle(0, 0, Width - 1, Height - 1);
                        using (Pen p = new Pen(Color.FromArgb(32, 32, 32), 1))
                        {
                            e.Graphics.DrawRectangle(p, rect);
                        }
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception(ErrorMessages.IntercomlistFormPaintError, ex));
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception("MainForm_Paint", ex));
            }
        }

        private void pUp_Paint(object sender, PaintEventArgs e)
        {
            if (!IsFullScreen)
            {
                try
                {
                    using (Pen p = new Pen(Color.FromArgb(32, 32, 32), 1))
                    {
                        // The up strip's top edge line is skipped in full screen, but the down
                        // strip's bottom line is always drawn.
                        e.Graphics.DrawLine(p, 0, 0, pUp.Width, 0);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Exception(ErrorMessages.IntercomlistFormPaintError, ex));
                }
            }
        }

        private void pDown_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                using (Pen p = new Pen(Color.FromArgb(32, 32, 32), 1))
                {
                    e.Graphics.DrawLine(p, 0, pDown.Height - 1, pDown.Width, pDown.Height - 1);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomlistFormPaintError, ex));
            }
        }
        #endregion

        #region Hightlighting
        internal void HighlightPanel(Intercom inter)
        {
            try
            {
                if (_intercomPanels != null)
                {
                    foreach (IntercomPanel ip in _intercomPanels)
                    {
                        if (ip.ParentIntercom == inter)
                        {
                            ip.Highlight();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomlistFormHighlightError, ex));
            }
        }

        internal void UnhighlightPanel(Intercom inter)
        {
            try
            {
                if (_intercomPanels != null)
                {
                    foreach (IntercomPanel ip in _intercomPanels)
                    {
                        if (ip.ParentIntercom == inter)
                        {
                            ip.Unhighlight();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomlistFormUnhighlightError, ex));
            }
        }
        #endregion

        #region Missed calls
        /// <summary>
        /// Opens the call log with missed-call records for the listed intercoms; when there are
        /// none, the stale missed-call events found along the way are unpublished.
        /// </summary>
        void header_HeaderIconClicked()
        {
            Cursor = Cursors.WaitCursor;

            List<BaseRecord> recs;
            List<BaseEvent> evtsToUnpublish;

            List<Intercom> inters = new List<Intercom>();
            foreach (IntercomPanel ip in _intercomPanels)
            {
                inters.Add(ip.ParentIntercom);
            }
            if (HasMissedCallsRecordsToShowInCallLog(inters, out recs, out evtsToUnpublish))
            {
                CallLogForm.Instance.ShowUp(recs, null);
            }
            else
            {
                foreach (BaseEvent evt in evtsToUnpublish)
                {
                    EventManager.Unpublish(evt, false, true);
                }
            }

            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Missed-call events of these intercoms whose record is present and not Deleted give their
        /// records; the rest are returned for unpublishing, and the result is true when a sorted
        /// record's Source is among the intercoms.
        /// </summary>
        public static bool HasMissedCallsRecordsToShowInCallLog(List<Intercom> inters, out List<BaseRecord> recs, out List<BaseEvent> evtToUnpublish)
        {
            evtToUnpublish = new List<BaseEvent>();
            recs = new List<BaseRecord>();
            bool result = false;

            // Заодно почистим эвенты без реалов.
            List<MissedCallEvent> mcEvents = EventManager.GetMissedCalls(EventManager.NotificationFormDisplayedEvents.MissedCallsAll);
            foreach (MissedCallEvent evt in mcEvents)
            {
                if (inters.Contains(evt.Source))
                {
                    if (evt.Record != null && evt.Record.Status != RecordStatus.Deleted)
                    {
                        recs.Add(evt.Record);
                    }
                    else
                    {
                        evtToUnpublish.Add(evt);
                    }
                }
            }

            // Records are ordered with BaseRecordBeginDateComparer_DSC before they go to the call
            // log.
            recs.Sort(new BaseRecordBeginDateComparer_DSC());
            foreach (BaseRecord rec in recs)
            {
                if (inters.Contains(rec.Source))
                {
                    result = true;
                    break;
                }
            }

            return result;
        }
        #endregion

        #region Disposing
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
