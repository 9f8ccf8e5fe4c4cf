/*
 * Implements a horizontal time-scale control. Callers pass a list of time spans through Fill or
 * Refresh. The control merges and clips these spans to the window between LeftTimeBound and
 * RightTimeBound, then draws one label for each merged period on top of a hidden base label,
 * lblScale, whose position and width define the mapping from pixels to time. A picture-box slider,
 * pbFinger, marks the current time; code moves it through CurrentAbsoluteTime, and the user drags
 * it with drag-and-drop, where each drag step raises CurrentTimeChanged. An AutoResetEvent,
 * scaleAccessible, acts as a timed, non-reentrant lock, and work is skipped when a wait times out,
 * so Fill, Refresh and SetTimeBounds read the slider time before rebuilding and restore it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VideoSource;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace VisualComponents
{
    public partial class TimeScale : UserControl
    {
        /// <summary>
        /// Signature of CurrentTimeChanged; currentTime is the time under the slider centre,
        /// computed from its pixel position.
        /// </summary>
        public delegate void CurrentTimeChangedDelegate(object sender, DateTime currentTime);
        /// <summary>
        /// Custom accessors keep handlers in currentTimeChangedHandlers;
        /// MethodImplOptions.Synchronized makes each accessor lock on the instance.
        /// </summary>
        public event CurrentTimeChangedDelegate CurrentTimeChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding means a handler subscribed twice is still called only
                // once; removing a delegate that is absent does nothing.
                currentTimeChangedHandlers -= value;
                currentTimeChangedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { currentTimeChangedHandlers -= value; }
        }

        #region Свойства

        /// <summary>
        /// The colour is stored on the hidden lblScale; period labels copy it only when
        /// ComputeContinuousTimePeriods rebuilds them, so existing labels keep their old colour
        /// until the next rebuild.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Основной цвет шкалы")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color ScaleForeColor
        {
            get { return lblScale.ForeColor; }
            set
            {
                this.lblScale.ForeColor = value;
                this.Invalidate(true);
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [Description("Фоновый цвет шкалы")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public Color ScaleBackColor
        {
            get { return lblScale.BackColor; }
            set
            {
                this.lblScale.BackColor = value;
                this.Invalidate(true);
            }
        }

        /// <summary>
        /// The field uses DateTime.MinValue to mean unset, and the getter then falls back to the
        /// earliest data.
        /// </summary>
        public DateTime LeftTimeBound
        {
            get
            {
                if (leftTimeBound == DateTime.MinValue)
                {
                    if (sourceTimeSpanBounds == null || sourceTimeSpanBounds.Count <= 0)
                    {
                        return DateTime.MinValue;
                    }
                    else
                    {
                        // The list has been sorted with TimeSpanBoundComparer in Fill or Refresh,
                        // and index 0 is taken as the start of the data.
                        return sourceTimeSpanBounds[0].lowBound;
                    }
                }
                else
                {
                    return leftTimeBound;
                }
            }
            set
            {
                // If the new left bound is not before the current right bound, the right bound
                // moves to one minute after it; for example, with right at 10:00, setting left to
                // 10:05 gives the window 10:05 to 10:06.
                if (value != this.leftTimeBound)
                {
                    if (value >= this.rightTimeBound)
                    {
                        // The field is written directly rather than through the property, so
                        // SetTimeBounds still sees the left bound as changed and rebuilds.
                        this.rightTimeBound = value.AddMinutes(1);
                    }
                    this.SetTimeBounds(value, this.rightTimeBound);
                }
            }
        }

        /// <summary>
        /// DateTime.MaxValue means unset, and the getter then falls back to the highBound of the
        /// last sorted source span.
        /// </summary>
        public DateTime RightTimeBound
        {
            get
            {
                if (rightTimeBound == DateTime.MaxValue)
                {
                    if (sourceTimeSpanBounds == null || sourceTimeSpanBounds.Count <= 0)
                    {
                        return DateTime.MaxValue;
                    }
                    else
                    {
                        return sourceTimeSpanBounds[sourceTimeSpanBounds.Count - 1].highBound;
                    }
                }
                else
                {
                    return rightTimeBound;
                }
            }
            set
            {
                if (value != rightTimeBound)
                {
                    // This compares against the raw field, not the property. When an explicit left
                    // bound exists it moves to one minute before the new right bound. When it is
                    // unset, the value can only be DateTime.MinValue here, and it is pushed one
                    // minute later so the window stays non-empty.
                    if (value <= leftTimeBound)
                    {
                        if (leftTimeBound != DateTime.MinValue)
                        {
                            leftTimeBound = value.AddMinutes(-1);
                        }
                        else
                        {
                            value = value.AddMinutes(1);
                        }
                    }
                    SetTimeBounds(leftTimeBound, value);
                }
            }
        }

        /// <summary>
        /// Window length in milliseconds, recomputed in ComputeContinuousTimePeriods; it is zero
        /// until the first computation.
        /// </summary>
        public int DurationMilliseconds
        {
            get { return durationMilliseconds; }
        }

        /// <summary>
        /// When an exact absoluteTime is stored, that time is used. Otherwise the value comes from
        /// the slider pixel position, which is exact only to one pixel of time.
        /// </summary>
        public double CurrentTimeMilliseconds
        {
            get
            {
                if (absoluteTime != DateTime.MinValue)
                {
                    var timeSpan = absoluteTime - LeftTimeBound;
                    return timeSpan.TotalMilliseconds;                    
                }
                else 
                {
                    double currentTime;

                    if (LeftTimeBound != DateTime.MinValue && durationMilliseconds > 0 && lblScale.Width > 0)
                    {
                        lock(pbFinger)
                        {
                            // Example: lblScale.Left 5, Width 200, slider Left 100, Width 10 give
                            // a centre at 105 and an offset of 100 px, which is half the scale;
                            // with a duration of 60000 this returns 30000.
                            currentTime = Math.Round((double)(pbFinger.Left + pbFinger.Width / 2 -
                                        lblScale.Left) * durationMilliseconds / lblScale.Width);
                        }
                        return currentTime;
                    }
                    else
                    {
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns the exact time last assigned until a drag or an explicit event clears
        /// absoluteTime in OnCurrentTimeChanged; after that it returns the pixel-derived time.
        /// </summary>
        public DateTime CurrentAbsoluteTime
        {
            get
            {
                if(absoluteTime != DateTime.MinValue)
                {
                    return absoluteTime;
                }
                else
                {
                    return TimeToScale;
                }
            }
            set
            {
                // Assignments are ignored while the panel is hidden, so neither the stored time
                // nor the slider changes.
                if (panel.Visible)
                {
                    absoluteTime = value;
                    TimeToScale = value;
                }
            }
        }

        /// <summary>
        /// Converts between slider pixel position and absolute time. Both accessors give up,
        /// returning DateTime.MinValue or doing nothing, when no window or width is known or when
        /// scaleAccessible cannot be taken within 10 or 15 ms. Because the event is not reentrant,
        /// a caller that already holds it always gets the fallback.
        /// </summary>
        private DateTime TimeToScale
        {
            get
            {
                if (LeftTimeBound != DateTime.MinValue && durationMilliseconds > 0 && lblScale.Width > 0 && scaleAccessible.WaitOne(10, false))
                {
                    try
                    {
                        DateTime currentTime = LeftTimeBound;
                        // Same mapping as CurrentTimeMilliseconds, added to LeftTimeBound; for
                        // example, a 100 px offset on a 200 px scale over 60000 ms gives
                        // LeftTimeBound plus 30000 ms.
                        currentTime = currentTime.AddMilliseconds((pbFinger.Left + pbFinger.Width / 2 -
                            lblScale.Left) / (double)lblScale.Width * durationMilliseconds);

                        return currentTime;
                    }
                    catch (ThreadAbortException)
                    {
                        // A thread abort yields the unset value instead of propagating from the
                        // getter; other failures are wrapped in ScaleValueCalculateException.
                        return DateTime.MinValue;
                    }
                    catch (Exception ex)
                    {
                        throw new ScaleValueCalculateException(ex);
                    }
                    finally
                    {
                        scaleAccessible.Set();
                    }
                }
                return DateTime.MinValue;
            }
            set
            {
                // Times before LeftTimeBound are ignored, and times after the right bound are not
                // clamped here.
                if (LeftTimeBound != DateTime.MinValue && durationMilliseconds > 0 && lblScale.Width > 0 && LeftTimeBound <= value && scaleAccessible.WaitOne(15, false))
                {
                    try
                    {
                        // Inverse of the getter: 30000 ms on a 200 px scale of 60000 ms is 100 px,
                        // and subtracting half the 10 px slider from lblScale.Left 5 gives Left
                        // 100, which puts the centre back at 105.
                        int left = lblScale.Left - pbFinger.Width / 2 + (int)((value - LeftTimeBound).TotalMilliseconds * lblScale.Width / durationMilliseconds);
                        if (left != pbFinger.Left)
                        {
                            // pbFinger may only be moved on the UI thread. setFingerPosition is
                            // created in TimeScale_Load, so calls from another thread depend on
                            // Load having run.
                            if (this.InvokeRequired)
                            {
                                this.Invoke(setFingerPosition, new object[] { left });
                            }
                            else
                            {
                                SetFingerPosition(left);
                            }
                        }
                        return;
                    }
                    catch (ThreadAbortException)
                    {
                        return;
                    }
                    catch (Exception ex)
                    {
                        throw new ScaleValueSetException(ex);
                    }
                    finally
                    {
                        scaleAccessible.Set();
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Read by the slider and drag handlers before they set a tooltip showing
        /// CurrentAbsoluteTime.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Показывать значения при наведении курсора на бегунок")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowToolTip
        {
            get { return this.showToolTip; }
            set
            {
                this.showToolTip = value;
            }
        }

        /// <summary>
        /// When true, lblMessage shows the time beside the cursor while the slider is dragged.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Показывать значения при перемещении")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowValueWhileMove
        {
            get { return this.showValueWhileMove; }
            set { this.showValueWhileMove = value; }
        }

        /// <summary>
        /// Custom DateTime format string used for tooltips and for the drag message.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Формат даты, отображаемой во всплывающих подсказках")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string ToolTipDateFormat
        {
            get { return this.dateFormat; }
            set { this.dateFormat = value; }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [Description("Показывать центральную линию на шкале")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool ShowCentralLine
        {
            get { return paintCentralLine; }
            // Only the panel needs repainting, since panel_Paint draws the line.
            set { paintCentralLine = value; panel.Invalidate(); }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [Description("Тип видимой границы шкалы")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public BorderStyle ScaleBorderStyle
        {
            get
            {
                return lblScale.BorderStyle;
            }
            set
            {
                // The style is applied to the base label, every current period label, the panel
                // and the control itself; labels built later copy it from lblScale.
                lblScale.BorderStyle = value;
                if (timePeriodLabel != null)
                {
                    foreach (Label label in timePeriodLabel)
                    {
                        label.BorderStyle = value;
                    }
                }
                this.panel.BorderStyle = value;
                this.BorderStyle = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Hides the inherited property and only passes through to it.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set { base.Enabled = value; }            
        }

        [Browsable(false)]
        public bool IsSliderVisible
        {
            get { return pbFinger.Visible; }
        }
        #endregion

        /// <summary>
        /// Takes object so it can be passed through Control.Invoke with an object[] argument.
        /// </summary>
        private delegate void SetFingerPositionDelegate(object left);

        /// <summary>
        /// Merged, window-clipped periods built from sourceTimeSpanBounds; each one has a matching
        /// entry in timePeriodLabel in the same order.
        /// </summary>
        private List<TimeSpanBound> continuousTimePeriods = new List<TimeSpanBound>();
        /// <summary>
        /// Labels owned by this control; ComputeContinuousTimePeriods unsubscribes and disposes
        /// them before building new ones.
        /// </summary>
        private List<Label> timePeriodLabel = new List<Label>();

        private DateTime lastSendTime = DateTime.MinValue;

        /// <summary>
        /// Created signalled so the first WaitOne succeeds. Every successful wait must be paired
        /// with Set in a finally block; otherwise later waits time out and the calculations are
        /// silently skipped.
        /// </summary>
        private AutoResetEvent scaleAccessible = new AutoResetEvent(true);

        /// <summary>
        /// MinValue and MaxValue are sentinels for no explicit window, so the properties fall back
        /// to the source data.
        /// </summary>
        private DateTime leftTimeBound = DateTime.MinValue;
        private DateTime rightTimeBound = DateTime.MaxValue;
        
        /// <summary>
        /// Exact time set through CurrentAbsoluteTime; MinValue means the time is derived from the
        /// slider pixels.
        /// </summary>
        private DateTime absoluteTime = DateTime.MinValue;

        protected bool showToolTip = true;
        protected bool showValueWhileMove = true;
        protected string dateFormat = "dd.MM.yyyy HH:mm:ss.fff";

        /// <summary>
        /// Non-null only between DragEnter and DragDrop/DragLeave, while the slider is being
        /// dragged.
        /// </summary>
        private PictureBox movedFinger;
        protected bool paintCentralLine = false;
        private Point prevMousePoint = new Point();
        /// <summary>
        /// Cursor clip saved in DragEnter and restored when the drag ends.
        /// </summary>
        private Rectangle cursorClip = new Rectangle();
        private SetFingerPositionDelegate setFingerPosition;
        /// <summary>
        /// The caller's list itself, not a copy. Fill and Refresh sort it in place, and Refresh may
        /// change highBound on its elements.
        /// </summary>
        private List<TimeSpanBound> sourceTimeSpanBounds;

        /// <summary>
        /// Point where the mouse was pressed on the panel or a period label. Point.Empty means no
        /// press is active, so a press at exactly (0,0) is treated as no press.
        /// </summary>
        private Point pressLocation;

        /// <summary>
        /// Stored as int, so a window must be shorter than int.MaxValue milliseconds, about 24.8
        /// days, to fit.
        /// </summary>
        private int durationMilliseconds;

        private CurrentTimeChangedDelegate currentTimeChangedHandlers;

        public TimeScale()
        {
            InitializeComponent();
            // Runs the layout in OnResize when DesignMode reports true.
            if(this.DesignMode)
            {
                OnResize(EventArgs.Empty);
            }
        }

        private void TimeScale_Load(object sender, EventArgs e)
        {
            // lblMessage is moved from the panel to the parent so it can be shown just below this
            // control, outside its own bounds.
            panel.Controls.Remove(lblMessage);
            if (this.Parent != null)
            {
                this.Parent.Controls.Add(lblMessage);
                lblMessage.Top = Bottom + 2;
            }

            // Created before any off-thread TimeToScale assignment can use it through Invoke.
            this.setFingerPosition = new SetFingerPositionDelegate(SetFingerPosition);
            this.SetFingerToStart();
        }

        public void SetFingerToStart()
        {
            // Because lblScale starts half a slider width right of the display edge, this places
            // the slider centre on the start of the scale.
            this.pbFinger.Left = this.panel.DisplayRectangle.Left;
            this.absoluteTime = LeftTimeBound;
        }

        public void SetFingerToDataBegin(bool isSendEvent)
        {            
            // Moves to the first merged period, not to the window start; the assignment has no
            // effect while the panel is hidden.
            if (continuousTimePeriods != null && continuousTimePeriods.Count > 0)
            {
                CurrentAbsoluteTime = continuousTimePeriods[0].lowBound;
            }
            else
            {
                SetFingerToStart();
            }

            // OnCurrentTimeChanged clears absoluteTime, so after an event the reported time is the
            // pixel-derived one.
            if (isSendEvent)
            {
                this.OnCurrentTimeChanged();
            }
        }

        public void SetFingerToDataBegin()
        {
            this.SetFingerToDataBegin(false);
        }

        public void SetFingerToDataEnd(bool isSendEvent)
        {
            if (continuousTimePeriods != null && continuousTimePeriods.Count > 0)
            {
                // Moves the slider to the end of the last merged period, which has already been
                // clipped to RightTimeBound.
                CurrentAbsoluteTime = continuousTimePeriods[continuousTimePeriods.Count - 1].highBound;
            }
            else
            {
                SetFingerToStart();
            }

            if (isSendEvent)
            {
                this.OnCurrentTimeChanged();
            }
        }

        public void SetFingerToDataEnd()
        {
            SetFingerToDataEnd(false);
        }

        /// <summary>
        /// Target of setFingerPosition, run on the UI thread.
        /// </summary>
        private void SetFingerPosition(object left)
        {
            pbFinger.Left = (int)left;
        }

        /// <summary>
        /// Passing MinValue and MaxValue resets any explicit window to unset, so the bounds fall
        /// back to the data.
        /// </summary>
        public void Fill(List<TimeSpanBound> timeSpanBounds)
        {
            this.Fill(timeSpanBounds, DateTime.MinValue, DateTime.MaxValue);
        }

        public void Fill(List<TimeSpanBound> timeSpanBounds, DateTime leftTimeBound, DateTime rightTimeBound)
        {
            // Read before the data changes, so the slider can be returned to the same time after
            // the rebuild.
            DateTime currentTime = TimeToScale;

            sourceTimeSpanBounds = timeSpanBounds;

            sourceTimeSpanBounds.Sort(new TimeSpanBoundComparer());

            // A window is applied only when it is non-empty; otherwise the previous bounds are
            // kept.
            if (rightTimeBound > leftTimeBound)
            {
                this.leftTimeBound = leftTimeBound;
                this.rightTimeBound = rightTimeBound;
            }

            ComputeContinuousTimePeriods();

            // The slider is hidden when no data falls inside the window.
            pbFinger.Visible = continuousTimePeriods.Count > 0;

            if (pbFinger.Visible && currentTime != DateTime.MinValue)
            {
                TimeToScale = currentTime;
            }
        }

        public void Refresh(List<TimeSpanBound> timeSpanBounds)
        {
            this.Refresh(timeSpanBounds, DateTime.MinValue, DateTime.MaxValue);
        }

        /// <summary>
        /// Merges new spans into the existing data instead of replacing it. A span with the same
        /// lowBound as an existing one updates its highBound in place; any other span is appended.
        /// The rebuild runs only if something changed, and it requires Fill to have set
        /// sourceTimeSpanBounds first.
        /// </summary>
        public void Refresh(List<TimeSpanBound> timeSpanBounds, DateTime leftTimeBound, DateTime rightTimeBound)
        {
            // Empty input returns at once, even if the bounds passed would differ from the current
            // ones.
            if (timeSpanBounds.Count == 0)
            {
                return;
            }

            // Must run before scaleAccessible is taken below; the getter waits on the same event
            // and would return MinValue inside it.
            DateTime currentTime = TimeToScale;

            bool refreshFlag = false;

            // If the event is not obtained within 20 ms, the merge is skipped, but the bound
            // comparison below still runs.
            if (scaleAccessible.WaitOne(20, false))
            {
                try
                {
                    bool isExist;
                    foreach (TimeSpanBound newBound in timeSpanBounds)
                    {
                        isExist = false;
                        foreach (TimeSpanBound bound in sourceTimeSpanBounds)
                        {
                            if (bound.lowBound == newBound.lowBound)
                            {
                                if (bound.highBound != newBound.highBound)
                                {
                                    bound.highBound = newBound.highBound;
                                    refreshFlag = true;
                                }
                                isExist = true;
                                break;
                            }
                        }

                        if (!isExist)
                        {
                            sourceTimeSpanBounds.Add(newBound);
                            refreshFlag = true;
                        }
                    }
                    sourceTimeSpanBounds.Sort(new TimeSpanBoundComparer());
                } 
                catch (ThreadAbortException)
                {
                }
                catch (Exception ex)
                {
                    throw new ScaleSettingsUpdateException(ex);
                }
                finally
                {
                    scaleAccessible.Set();
                }
            }

            // As in Fill, the one-argument overload passes MinValue and MaxValue, which resets an
            // explicit window and counts as a change.
            if (rightTimeBound > leftTimeBound)
            {
                if (this.leftTimeBound != leftTimeBound || this.rightTimeBound != rightTimeBound)
                {
                    this.leftTimeBound = leftTimeBound;
                    this.rightTimeBound = rightTimeBound;
                    refreshFlag = true;
                }
            }

            if (refreshFlag)
            {
                ComputeContinuousTimePeriods();
                pbFinger.Visible = continuousTimePeriods.Count > 0;

                if (currentTime != DateTime.MinValue)
                {
                    TimeToScale = currentTime;
                }
            }
        }


        /// <summary>
        /// Changes the visible window only when it is non-empty and different from the current one.
        /// The slider time is captured before ComputeContinuousTimePeriods takes the lock, then
        /// clamped into the new window and restored.
        /// </summary>
        public void SetTimeBounds(DateTime leftTimeBound, DateTime rightTimeBound)
        {
            if (rightTimeBound > leftTimeBound)
            {
                if (this.leftTimeBound != leftTimeBound || this.rightTimeBound != rightTimeBound)
                {
                    DateTime currentTime = TimeToScale;
                    this.leftTimeBound = leftTimeBound;
                    this.rightTimeBound = rightTimeBound;
                    ComputeContinuousTimePeriods();

                    if (currentTime != DateTime.MinValue)
                    {
                        // Example: a window changed from 10:00–11:00 to 10:30–11:00 with the
                        // slider at 10:10 moves the slider to 10:30.
                        if (currentTime < leftTimeBound)
                        {
                            this.TimeToScale = leftTimeBound;
                        }
                        else if (currentTime > rightTimeBound)
                        {
                            this.TimeToScale = rightTimeBound;
                        }
                        else
                        {
                            this.TimeToScale = currentTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds continuousTimePeriods and their labels from sourceTimeSpanBounds for the
        /// current window and width. On a non-UI thread it re-runs itself through Invoke and
        /// returns after that call completes. If scaleAccessible is not free within 20 ms, nothing
        /// is rebuilt.
        /// </summary>
        private void ComputeContinuousTimePeriods()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(ComputeContinuousTimePeriods));
                return;
            }
            if (scaleAccessible.WaitOne(20, false))
            {
                try
                {                    
                    // RightTimeBound and LeftTimeBound are the properties, so unset bounds resolve
                    // to the data range.
                    this.durationMilliseconds = (int)(RightTimeBound - LeftTimeBound).TotalMilliseconds;
                    continuousTimePeriods.Clear();
                    foreach (Label label in timePeriodLabel)
                    {
                        // Handlers are detached and labels disposed so the old labels cannot keep
                        // raising events or hold handles.
                        label.MouseDoubleClick -= new MouseEventHandler(lblScale_MouseDoubleClick);
                        label.MouseMove -= new MouseEventHandler(label_MouseMove);
                        label.MouseDown -= new MouseEventHandler(label_MouseDown);
                        label.MouseUp -= new MouseEventHandler(label_MouseUp);
                        panel.Controls.Remove(label);
                        label.Dispose();
                    }
                    panel.Invalidate();
                    timePeriodLabel.Clear();

                    // Old labels are already removed at this point, so no data or a zero-length
                    // window leaves the scale empty; the finally block still releases the event.
                    if (sourceTimeSpanBounds == null || sourceTimeSpanBounds.Count == 0 || durationMilliseconds == 0)
                    {
                        return;
                    }

                    lblScale.Visible = false;

                    // Seconds of time shown by one pixel; for example, 3600000 ms on 200 px gives
                    // 18 s per pixel, and mergePeriod is then 36, the time of two pixels truncated
                    // to an int, passed to IntersectsWith as its tolerance.
                    double pixelInSeconds = durationMilliseconds / 1000d / lblScale.Width;
                    int mergePeriod = (int)(pixelInSeconds * 2);

                    // The first loop finds the earliest sorted span that reaches into the window,
                    // clips it, and sets index to where the second loop resumes. index becomes
                    // Count or more when the window is fully covered or no span reaches it, which
                    // stops the second loop before it starts.
                    int index = 1;
                    for (int i = 0; i < sourceTimeSpanBounds.Count; i++)
                    {
                        // The span starts before the window: it is skipped if it also ends before
                        // the window, and otherwise clipped to LeftTimeBound.
                        if (LeftTimeBound > sourceTimeSpanBounds[i].lowBound)
                        {
                            if (LeftTimeBound > sourceTimeSpanBounds[i].highBound)
                            {
                                ++index;
                                continue;
                            }

                            // One span covers the whole window, so a single period from
                            // LeftTimeBound to RightTimeBound is enough.
                            if (RightTimeBound < sourceTimeSpanBounds[i].highBound)
                            {
                                continuousTimePeriods.Add(new TimeSpanBound(LeftTimeBound, RightTimeBound));
                                index = sourceTimeSpanBounds.Count;
                            }
                            else
                            {
                                continuousTimePeriods.Add(new TimeSpanBound(LeftTimeBound, sourceTimeSpanBounds[i].highBound));
                                index = i + 1;
                            }
                        }
                        else
                        {
                            // The span starts inside the window or after it; if it starts after
                            // the right bound, nothing is visible.
                            if (sourceTimeSpanBounds[i].lowBound > RightTimeBound)
                            {
                                index = sourceTimeSpanBounds.Count;
                            }
                            else if (sourceTimeSpanBounds[i].highBound > RightTimeBound)
                            {
                                continuousTimePeriods.Add(new TimeSpanBound(sourceTimeSpanBounds[i].lowBound, RightTimeBound));
                                index = i + 1;
                            }
                            else
                            {
                                continuousTimePeriods.Add(new TimeSpanBound(sourceTimeSpanBounds[i].lowBound, sourceTimeSpanBounds[i].highBound));
                                index = i + 1;
                            }
                        }
                        break;
                    }

                    // Each remaining span is widened into the first existing period that
                    // IntersectsWith accepts within mergePeriod, or it starts a new period. The
                    // new period's highBound is clipped to RightTimeBound. The loop stops at the
                    // first span that starts after the window.
                    for (int i = index; i < sourceTimeSpanBounds.Count; i++)
                    {
                        TimeSpanBound bound = null;
                        foreach (TimeSpanBound b in continuousTimePeriods)
                        {
                            if (b.IntersectsWith(sourceTimeSpanBounds[i], mergePeriod))
                            {
                                bound = b;
                                break;
                            }
                        }

                        if (bound != null)
                        {
                            if (sourceTimeSpanBounds[i].lowBound < bound.lowBound)
                            {
                                bound.lowBound = sourceTimeSpanBounds[i].lowBound;
                            }
                            if (sourceTimeSpanBounds[i].highBound > bound.highBound)
                            {
                                bound.highBound = sourceTimeSpanBounds[i].highBound;
                            }

                            if (bound.highBound > RightTimeBound)
                            {
                                bound.highBound = RightTimeBound;
                            }
                        }
                        else
                        {
                            if (sourceTimeSpanBounds[i].lowBound > RightTimeBound)
                            {
                                break;
                            }

                            if (sourceTimeSpanBounds[i].highBound > RightTimeBound)
                            {
                                continuousTimePeriods.Add(new TimeSpanBound(sourceTimeSpanBounds[i].lowBound, RightTimeBound));
                            }
                            else
                            {
                                continuousTimePeriods.Add(new TimeSpanBound(sourceTimeSpanBounds[i].lowBound, sourceTimeSpanBounds[i].highBound));
                            }
                        }
                    }

                    DateTime currentTime;
                    if (continuousTimePeriods.Count > 0)
                    {
                        currentTime = continuousTimePeriods[0].lowBound;
                    }
                    else
                    {
                        currentTime = CurrentAbsoluteTime;
                    }

                    this.SuspendLayout();

                    // One label per period. Left is rounded up and width rounded down in pixels;
                    // for example, at 18 s per pixel, a period starting 900 s into the window sits
                    // 50 px right of lblScale.Left.
                    foreach (TimeSpanBound timeBound in continuousTimePeriods)
                    {
                        Label label = new Label();
                        
                        label.BackColor = ScaleBackColor;
                        label.ForeColor = ScaleForeColor;
                        label.BorderStyle = lblScale.BorderStyle;

                        label.Left = (int)Math.Ceiling(lblScale.Left + (timeBound.lowBound - LeftTimeBound).TotalSeconds / pixelInSeconds);
                        label.Top = lblScale.Top;
                        label.Height = lblScale.Height;
                        // With width 0 the label is invisible; this happens for periods shorter
                        // than one pixel of time, such as 10 s at 18 s per pixel.
                        label.Width = 0;

                        double width = Math.Floor((timeBound.highBound - timeBound.lowBound).TotalSeconds / pixelInSeconds);
                        
                        if(width > 0)
                        {
                            label.Width = (int)Math.Max(1, width);
                        }

                        // Labels that would end past the right edge of the scale are trimmed, but
                        // never to a negative width.
                        if (label.Right > lblScale.Right)
                        {
                            label.Width = Math.Max(0, label.Width - (label.Right - lblScale.Right));
                        }

                        label.MouseDoubleClick += new MouseEventHandler(lblScale_MouseDoubleClick);
                        label.MouseMove += new MouseEventHandler(label_MouseMove);
                        label.MouseDown += new MouseEventHandler(label_MouseDown);
                        label.MouseUp += new MouseEventHandler(label_MouseUp);

                        timePeriodLabel.Add(label);
                        // The add goes through panel.Invoke; this method is already on the UI
                        // thread after the InvokeRequired check.
                        panel.Invoke(new MethodInvoker(() => 
                        { 
                            panel.Controls.Add(label);
                        }));
                        // Keeps the message label above the newly added period labels.
                        lblMessage.BringToFront();
                    }

                    this.ResumeLayout(true);
                }
                catch (ThreadAbortException)
                {
                    return;   
                }
                catch (Exception ex)
                {
                    throw new ScaleSettingsUpdateException(ex);
                }
                finally
                {
                    scaleAccessible.Set();
                }
            }
        }

        private void pbFinger_MouseEnter(object sender, EventArgs e)
        {
            // Switches to the hover image only if it is not already set, and shows the current
            // time as the slider tooltip.
            if (pbFinger.Image != VisualComponents.Properties.Resources.SliderMouseOver)
            {
                pbFinger.Image = VisualComponents.Properties.Resources.SliderMouseOver;
            }
            if (this.ShowToolTip)
            {
                if (toolTip.GetToolTip((sender as PictureBox)) != CurrentAbsoluteTime.ToString(dateFormat))
                    toolTip.SetToolTip((sender as PictureBox), CurrentAbsoluteTime.ToString(dateFormat));
            }
        }

        private void pbFinger_MouseLeave(object sender, EventArgs e)
        {
            // While the left button is down, such as during a drag, the pressed image is kept.
            if (Control.MouseButtons != MouseButtons.Left && pbFinger.Image != VisualComponents.Properties.Resources.SliderNormal)
            {
                pbFinger.Image = VisualComponents.Properties.Resources.SliderNormal;
            }
        }

        /// <summary>
        /// A left-button press starts a drag of the slider. DoDragDrop blocks until the drag ends,
        /// and the panel drag handlers move the slider meanwhile. If the drop ends with any effect
        /// other than Move, the slider goes back to where it started.
        /// </summary>
        private void pbFinger_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.pbFinger.Visible)
            {
                if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                {
                    if (pbFinger.Image != VisualComponents.Properties.Resources.SliderPressed)
                    {
                        pbFinger.Image = VisualComponents.Properties.Resources.SliderPressed;
                    }
                    // Snaps the cursor horizontally to the slider centre so the first drag step
                    // does not jump the slider by the grab offset.
                    Cursor.Position = pbFinger.PointToScreen(new Point(pbFinger.Width / 2, e.Y));
                    Point prevLocation = pbFinger.Location;
                    lblMessage.Visible = this.ShowValueWhileMove;
                    // The result is Move only if the last DragOver was over a period label, so
                    // dropping outside the data restores the slider.
                    if (this.pbFinger.DoDragDrop(this.pbFinger, DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        if (this.ShowToolTip)
                        {
                            if (toolTip.GetToolTip(panel) != CurrentAbsoluteTime.ToString(dateFormat))
                                toolTip.SetToolTip(panel, CurrentAbsoluteTime.ToString(dateFormat));
                        }
                    }
                    else
                    {
                        pbFinger.Location = prevLocation;
                    }
                    lblMessage.Visible = false;
                }
                else
                {
                    if (this.ShowToolTip)
                    {
                        if (toolTip.GetToolTip(panel) != CurrentAbsoluteTime.ToString(dateFormat))
                            toolTip.SetToolTip(panel, CurrentAbsoluteTime.ToString(dateFormat));
                    }
                }
            }
        }

        private void pbFinger_MouseUp(object sender, MouseEventArgs e)
        {
            if (pbFinger.Image != VisualComponents.Properties.Resources.SliderMouseOver)
            {
                pbFinger.Image = VisualComponents.Properties.Resources.SliderMouseOver;
            }
        }

        /// <summary>
        /// Starts the panel side of a drag only when the dragged object is this control's slider.
        /// It raises MouseDown on the control for outside listeners.
        /// </summary>
        private void panel_DragEnter(object sender, DragEventArgs e)
        {
            OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            PictureBox finger = e.Data.GetData(typeof(PictureBox)) as PictureBox;
            if (finger != null && (PictureBox)e.Data.GetData(typeof(PictureBox)) == pbFinger)
            {
                movedFinger = finger;
                ((Panel)sender).Controls.Add(movedFinger);
                movedFinger.BringToFront();
                cursorClip = Cursor.Clip;
                // Confines the cursor to a one-pixel-high strip along the bottom edge of lblScale,
                // so the drag moves only horizontally and within the scale.
                Cursor.Clip = lblScale.RectangleToScreen(new Rectangle(lblScale.ClientRectangle.Left, 
                    lblScale.ClientRectangle.Bottom, lblScale.ClientRectangle.Width, 1));
            }
        }

        /// <summary>
        /// DragEventArgs coordinates are screen coordinates, so they are converted to panel
        /// coordinates for positioning.
        /// </summary>
        private void panel_DragOver(object sender, DragEventArgs e)
        {
            if (e.AllowedEffect != DragDropEffects.Move)
                return;
            if (!e.Data.GetDataPresent(typeof(PictureBox)))
            {
                e.Effect = DragDropEffects.None;
                return;
            }
            if (movedFinger != null)
            {
                // Repeated DragOver calls at the same screen point are ignored, which avoids
                // raising CurrentTimeChanged again for the same position.
                if ((e.X == prevMousePoint.X) && (e.Y == prevMousePoint.Y))
                    return;
                prevMousePoint = new Point(e.X, e.Y);
                Point point = ((Panel)sender).PointToClient(new Point(e.X, e.Y));

                if (GetFingerPosition() < lblScale.Left || point.X > lblScale.Right)
                {
                    e.Effect = DragDropEffects.None;
                    return;
                }

                bool isExist = false;

                // Inclusive on both edges; Move is allowed only when the cursor is over a period
                // label, meaning over data.
                foreach (Label label in timePeriodLabel)
                {
                    if (point.X >= label.Location.X && point.X <= (label.Location.X + label.Size.Width))
                    {
                        isExist = true;
                        break;
                    }
                }

                // Centres the slider on the cursor; TimeToScale below then reads the new position.
                movedFinger.Left = point.X - movedFinger.Width / 2;

                lblMessage.Text = TimeToScale.ToString(dateFormat);
                if (this.Parent != null)
                {
                    point = this.Parent.PointToClient(new Point(e.X, e.Y));
                }
                // Places the message 15 px right of the cursor, or aligns it 2 px inside the
                // control's right edge if it would overflow; for example, Right 300, width 80 and
                // cursor at 250 give 218.
                lblMessage.Left = point.X + 15 + lblMessage.Width <= this.Right ? point.X + 15 : this.Right - lblMessage.Width - 2;
                // Lets the slider and message repaint while the modal drag loop is running.
                Application.DoEvents();

                // Raised on every accepted drag step, so listeners follow the slider continuously.
                OnCurrentTimeChanged();

                e.Effect = isExist ? DragDropEffects.Move : DragDropEffects.None;
            }
        }

        /// <summary>
        /// Ends the drag on drop or leave: clears movedFinger, restores the saved cursor clip,
        /// raises MouseUp on the control, and chooses the hover or normal image by whether the
        /// cursor is over the slider.
        /// </summary>
        private void panel_DragDrop(object sender, DragEventArgs e)
        {
            if (movedFinger != null)
            {
                movedFinger = null;
            }
            Cursor.Clip = cursorClip;
            OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            if (pbFinger.RectangleToScreen(pbFinger.ClientRectangle).Contains(panel.PointToScreen(new Point(e.X, e.Y))))
            {
                if (pbFinger.Image != VisualComponents.Properties.Resources.SliderMouseOver)
                {
                    pbFinger.Image = VisualComponents.Properties.Resources.SliderMouseOver;
                }
            }
            else
            {
                pbFinger.Image = VisualComponents.Properties.Resources.SliderNormal;
            }
        }

        private void panel_DragLeave(object sender, EventArgs e)
        {
            // Reuses the drop cleanup with empty data and coordinates (0,0).
            panel_DragDrop(sender, new DragEventArgs(null, 0, 0, 0, DragDropEffects.None, DragDropEffects.None));
        }

        /// <summary>
        /// Also used for panel moves. A left-button move away from the recorded press x starts the
        /// same slider drag as pbFinger_MouseDown, so the user can drag from anywhere on the scale.
        /// </summary>
        private void label_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                if (e.Location.X != pressLocation.X && !pressLocation.Equals(Point.Empty) && this.pbFinger.Visible)
                {
                    Point prevLocation = pbFinger.Location;
                    lblMessage.Visible = this.ShowValueWhileMove;
                    if (pbFinger.DoDragDrop(pbFinger, DragDropEffects.Move) == DragDropEffects.Move)
                    {
                        if (this.ShowToolTip)
                        {
                            if (toolTip.GetToolTip(panel) != CurrentAbsoluteTime.ToString(dateFormat))
                                toolTip.SetToolTip(panel, CurrentAbsoluteTime.ToString(dateFormat));
                        }
                    }
                    else
                    {
                        pbFinger.Location = prevLocation;
                    }
                    lblMessage.Visible = false;
                }
            }
        }

        private void panel_MouseMove(object sender, MouseEventArgs e)
        {
            label_MouseMove(sender, e);
        }

        private void label_MouseUp(object sender, MouseEventArgs e)
        {
            pressLocation = Point.Empty;
        }

        private void label_MouseDown(object sender, MouseEventArgs e)
        {
            pressLocation = e.Location;
        }

        private void panel_MouseDown(object sender, MouseEventArgs e)
        {
            pressLocation = e.Location;
        }

        private void panel_MouseUp(object sender, MouseEventArgs e)
        {
            pressLocation = Point.Empty;
        }

        /// <summary>
        /// Clears absoluteTime first so the time sent, and later reads, come from the slider
        /// position. Exceptions from handlers are published through ExceptionManager instead of
        /// being rethrown, so a failing handler does not break a drag.
        /// </summary>
        private void OnCurrentTimeChanged()
        {
            absoluteTime = DateTime.MinValue;

            try
            {
                if (currentTimeChangedHandlers != null)
                {
                    currentTimeChangedHandlers(this, TimeToScale);
                }
            }
            catch (ThreadAbortException)
            {
                return;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Captured before base.OnResize so the slider can be scaled to the new width
            // afterwards.
            int oldLblScaleWidth = lblScale.Width;
            int oldFingerLeft = pbFinger.Left;

            base.OnResize(e);

            if (scaleAccessible.WaitOne(20, false))
            {
                try
                {
                    // The scale is inset by half the slider width on each side, so the slider
                    // centre can reach both ends; a 10 px slider gives Left +5 and width reduced
                    // by 10.
                    lblScale.Left = panel.DisplayRectangle.Left + pbFinger.Width / 2;
                    lblScale.Width = panel.DisplayRectangle.Width - pbFinger.Width;

                    lblScale.Height = (int)(panel.DisplayRectangle.Height * 0.5);
                    // Half-height bar, vertically centred: display height 28 gives height 14 and
                    // Top 7; height 27 gives 13 and Top 8, since the odd height adds one pixel.
                    lblScale.Top = panel.DisplayRectangle.Top + panel.DisplayRectangle.Height / 2 - lblScale.Height / 2 + (lblScale.Height % 2 != 0 ? 1 : 0);
                    pbFinger.Top = panel.DisplayRectangle.Top;

                    pbFinger.Height = panel.DisplayRectangle.Height;

                    lblMessage.Top = Bottom + 2;
                } 
                catch (ThreadAbortException)
                {
                }
                finally
                {
                    scaleAccessible.Set();
                }
            }

            // Labels depend on lblScale width and are rebuilt for the new size.
            ComputeContinuousTimePeriods();

            if (oldLblScaleWidth > 0)
            {
                // Scales the slider's left edge by the width ratio; for example, width 200 to 400
                // moves Left 100 to 200.
                pbFinger.Left = (int)Math.Round((double)(lblScale.Width * oldFingerLeft) / (double)oldLblScaleWidth);
            }
        }

        /// <summary>
        /// Shared by lblScale and every period label. It converts the label-relative point to this
        /// control's coordinates before raising MouseDoubleClick.
        /// </summary>
        private void lblScale_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            var label = (sender as Label);
            var rScreen = label.PointToScreen(e.Location);
            var point = this.PointToClient(rScreen);
            this.OnMouseDoubleClick(new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta));
        }

        private void panel_Paint(object sender, PaintEventArgs e)
        {
            if (paintCentralLine)
            {
                using (Pen pen = new Pen(ScaleBackColor))
                {
                    // Draws a horizontal line in the scale background colour at mid-height of the
                    // panel, across the area being repainted.
                    e.Graphics.DrawLine(pen, e.ClipRectangle.Left, panel.ClientRectangle.Height / 2, e.ClipRectangle.Right, panel.ClientRectangle.Height / 2);
                }
            }
        }

        private void panel_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.OnMouseDoubleClick(e);
        }

        /// <summary>
        /// Same mapping as TimeToScale for any panel x; returns MinValue when the window, duration
        /// or scale width is unknown. Example: x 105 with Left 5 and Width 200 over 60000 ms gives
        /// LeftTimeBound plus 30000 ms.
        /// </summary>
        public DateTime GetValueByPoint(int locationX)
        {
            DateTime time = DateTime.MinValue;
            
            if (LeftTimeBound != DateTime.MinValue && durationMilliseconds > 0 && lblScale.Width > 0)
            {
                time = LeftTimeBound.AddMilliseconds((locationX - lblScale.Left) / (double)lblScale.Width * durationMilliseconds);
            }
            return time;
        }

        /// <summary>
        /// Tests whether x falls within a period label. Rectangle.Contains excludes the right edge,
        /// so x equal to label.Right and any zero-width label never match.
        /// </summary>
        public bool CheckIsDataExistFingerPosition(int locationX)
        {
            bool isExist= false;

            foreach (Label label in timePeriodLabel)
            {
                System.Drawing.Rectangle rectangle = new Rectangle(label.Location, label.Size);
                if (rectangle.Contains(locationX, label.Location.Y))
                {
                    isExist = true;
                    break;
                }
            }

            return isExist;
        }

        public int GetFingerPosition()
        {
            // Slider centre x in panel coordinates, the point that TimeToScale maps to time.
            return pbFinger.Left + pbFinger.Width / 2;
        }

        private void TimeScale_EnabledChanged(object sender, EventArgs e)
        {
            // Uses the inactive slider image when the control is disabled and the normal image
            // otherwise.
            if (Enabled)
            {
                pbFinger.Image = VisualComponents.Properties.Resources.SliderNormal;
            }
            else
            {
                pbFinger.Image = VisualComponents.Properties.Resources.SliderInactive;
            }
        }

        private void panel_MouseLeave(object sender, EventArgs e)
        {
            // Forwards the panel's MouseLeave so listeners on the control see it.
            OnMouseLeave(e);
        }
    }
}
