/*
 * Lets the user choose the start and end of an interval in a recorded stream, shows a preview
 * frame for each end, and passes the chosen interval to ExportProgressForm, which writes an .avi
 * file. The constructor saves the stream's position, clips the incoming bounds to what
 * DateTimePicker accepts and starts two FramePresenters. The two TimeScale controls and the two
 * date/time picker pairs mirror each other, and isSoftwareChanged stops the picker handlers from
 * reacting to writes made by code. Each preview is fetched on a background task. The tasks are
 * serialized by drawFrameLock and cancelled through one CancellationTokenSource per side.
 * FormClosing takes that lock before it disposes the presenters and restores the stream's saved
 * position.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using VisualComponents;
using Peldatro.ApplicationEnviroment;
using Peldatro.AudioVideoFormats;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using OEMResources;
using System.Globalization;

namespace Peldatro.FilePlayerEx
{
    /// <summary>
    /// Uses one begin-side and one end-side set of controls, each a TimeScale, a date picker, a
    /// time picker and a video panel with its own FramePresenter; the handlers below keep each set
    /// in step and keep the begin at least minimumIntervalSeconds before the end.
    /// </summary>
    public class ExportForm : Form
    {
        #region Variables
        private FramePresenter begFramePresenter;
        private FramePresenter endFramePresenter;
        /// <summary>
        /// Position of sourceStream taken in initialSourceStream; FormClosing hands it back to
        /// RestoreContext and then clears it.
        /// </summary>
        private SourceStreamContext sourceStreamContext = null;
        /// <summary>
        /// Horizontal gap between the two group boxes, measured in ExportForm_Load from the
        /// designer layout so OnResize can keep it while resizing.
        /// </summary>
        int betwGroupPad = 0;
        /// <summary>
        /// Working copy of setTimeSpanBound; the picker handlers move its lowBound and highBound to
        /// where the scales find data.
        /// </summary>
        TimeSpanBound timeSpanBound = null;
        /// <summary>
        /// Allowed range for the whole dialog: the picker handlers clamp to it, the double-click
        /// zoom never leaves it, and the scales are filled from it in ExportForm_Load.
        /// </summary>
        TimeSpanBound setTimeSpanBound = null;
        SourceStream sourceStream = null;
        /// <summary>
        /// Starts as true so that picker ValueChanged events raised while the form is being built
        /// are ignored; ExportForm_Load clears it once the pickers hold their first values.
        /// </summary>
        bool isSoftwareChanged = true;

        /// <summary>
        /// Used as a 4 s gap by the scale and picker handlers; btnExport_Click compares against
        /// minimumIntervalSeconds - 1, so with 4 it rejects an end less than 3 s after the begin.
        /// </summary>
        private int minimumIntervalSeconds = 4;  //минимальный экспортируемый интервал

        /// <summary>
        /// Runs every 100 ms only while a mouse button is held on a scale, so the preview follows
        /// the dragged finger.
        /// </summary>
        private readonly System.Timers.Timer changeTimeTimer;

        /// <summary>
        /// Only one preview fetch and decode runs at a time, across both sides, because both read
        /// from the same sourceStream.
        /// </summary>
        private readonly object drawFrameLock = new object();
        #endregion


        #region Constructor Release-Properties
        public ExportForm(SourceStream source, TimeSpanBound bounds, bool osdOn)
        {
            // Runs before InitializeComponent so that the resource manager it creates loads the
            // strings for the application culture.
            InitLanguage();
            InitializeComponent();
            Icon = Items.FormIcon;

            changeTimeTimer = new System.Timers.Timer();
            changeTimeTimer.Interval = 100;
            changeTimeTimer.Elapsed += changeTimeTimer_Elapsed;
            endTimeScale.MouseDown += endTimeScale_MouseDown;
            endTimeScale.MouseUp += endTimeScale_MouseUp;
            begTimeScale.MouseDown += begTimeScale_MouseDown;
            begTimeScale.MouseUp += begTimeScale_MouseUp;
            // This runs before InitialTimeBounds, so timeSpanBound is still null and only the
            // stream context is saved; the scales get their data in ExportForm_Load.
            initialSourceStream(source);
            InitialTimeBounds(bounds);
            // Needs the panels created by InitializeComponent, because each presenter is bound to
            // a panel handle.
            InitialPlayer(osdOn);
        }

        /// <summary>
        /// Tells the timer handler which scale the user is dragging; None means no drag is in
        /// progress.
        /// </summary>
        private enum ExportTimeScale
        {
            None,
            Begin,
            End
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, which does not inherit the
        /// UI culture, so the application culture is set again on every tick.
        /// </summary>
        private void changeTimeTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            System.Threading.Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

            if (usedScale == ExportTimeScale.Begin)
            {
                DrawBegFrame();
            }
            else if (usedScale == ExportTimeScale.End)
            {
                DrawEndFrame();
            }
        }

        /// <summary>
        /// Stopping the timer ends the live preview. The final frame is drawn only if the finger
        /// moved since MouseDown; a plain click leaves the current preview as it is.
        /// </summary>
        private void begTimeScale_MouseUp(object sender, MouseEventArgs e)
        {
            changeTimeTimer.Enabled = false;
            if (currentScaleTime != begTimeScale.CurrentAbsoluteTime)
            {
                usedScale = ExportTimeScale.None;
                DrawBegFrame();
            }
        }

        /// <summary>
        /// Records the time at press so MouseUp can tell a drag from a click, then starts the live
        /// redraw.
        /// </summary>
        private void begTimeScale_MouseDown(object sender, MouseEventArgs e)
        {
            usedScale = ExportTimeScale.Begin;
            currentScaleTime = begTimeScale.CurrentAbsoluteTime;
            changeTimeTimer.Enabled = true;
        }

        /// <summary>
        /// Same as the begin side, for the end scale.
        /// </summary>
        private void endTimeScale_MouseUp(object sender, MouseEventArgs e)
        {
            changeTimeTimer.Enabled = false;
            if (currentScaleTime != endTimeScale.CurrentAbsoluteTime)
            {
                usedScale = ExportTimeScale.None;
                DrawEndFrame();
            }
        }

        /// <summary>
        /// Same as the begin side, for the end scale.
        /// </summary>
        private void endTimeScale_MouseDown(object sender, MouseEventArgs e)
        {
            usedScale = ExportTimeScale.End;
            currentScaleTime = endTimeScale.CurrentAbsoluteTime;
            changeTimeTimer.Enabled = true;
        }

        /// <summary>
        /// An exception while setting the culture is published and the form carries on with the
        /// current culture.
        /// </summary>
        private void InitLanguage()
        {
            try
            {
                System.Globalization.CultureInfo culture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
                Thread.CurrentThread.CurrentUICulture = culture;
                Thread.CurrentThread.CurrentCulture = culture;
            }
            catch (Exception exception)
            {
                ExceptionManager.Publish(exception);
            }
        }
        #endregion

        #region Eventhandlers
        /// <summary>
        /// If the stream has no data in the allowed range, the user is told and the form closes
        /// before it is shown.
        /// </summary>
        private void ExportForm_Load(object sender, EventArgs e)
        {
            begTimeScale.BorderStyle = BorderStyle.None;
            endTimeScale.BorderStyle = BorderStyle.None;
            // Measured here, after the designer layout has been applied and before any resize
            // changes the boxes.
            betwGroupPad = groupBox2.Left - groupBox1.Right;

            if (setTimeSpanBound !=null)
            {
                List<TimeSpanBound> timeSpanBoundsData = sourceStream.GetTimeSpanBounds(setTimeSpanBound);

                if (timeSpanBoundsData.Count == 0)
                {
                    MessageBox.Show(Messages.DataIsNotReady, Messages.Attention, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    Visible = false;
                    Close();
                    return;
                }

                // Both scales show the same data; the begin finger starts at the first recorded
                // moment and the end finger at the last.
                begTimeScale.Fill(timeSpanBoundsData);
                begTimeScale.SetFingerToDataBegin();

                endTimeScale.Fill(timeSpanBoundsData);
                endTimeScale.SetFingerToDataEnd();

                // isSoftwareChanged is still true from its initializer, so these writes do not
                // reach begPicker_ValueChanged or endPicker_ValueChanged.
                begTimePicker.Value = begDatePicker.Value = begTimeScale.CurrentAbsoluteTime;
                endTimePicker.Value = endDatePicker.Value = endTimeScale.CurrentAbsoluteTime;
            }
            isSoftwareChanged = false;
        }

        /// <summary>
        /// DoEvents lets the form paint before the wait cursor period. DrawCurState only queues the
        /// two background draws and returns at once, so Export is enabled before the previews
        /// appear.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            Application.DoEvents();

            base.OnShown(e);
            DrawCurState();

            Cursor = Cursors.Default;
            btnExport.Enabled = true;
        }

        /// <summary>
        /// Splits the client width evenly between the two group boxes and keeps the measured gap,
        /// e.g. a client width of 810 with a gap of 10 gives each box 400 and puts box 2 at box 1's
        /// right edge plus 10.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (groupBox1.Width + groupBox2.Width + betwGroupPad != this.ClientRectangle.Width)
            {
                groupBox1.Width = groupBox2.Width = (ClientRectangle.Width - betwGroupPad) / 2;
                groupBox2.Left = groupBox1.Right + betwGroupPad;
            }
            RedrawScales();
        }

        /// <summary>
        /// Redraws both preview panels from the frames the presenters already hold, without reading
        /// the stream again; the null checks cover calls made after FormClosing has disposed the
        /// presenters.
        /// </summary>
        private void RedrawScales()
        {
            begFramePresenter?.ClearDisplay(); //стираем старое видеоизображение
            begFramePresenter?.PaintCapturedFrame(); //перерисовываем уже имеющийся у нас полученный кадр
            
            endFramePresenter?.ClearDisplay(); //стираем старое видеоизображение
            endFramePresenter?.PaintCapturedFrame(); //перерисовываем уже имеющийся у нас полученный кадр
        }

        /// <summary>
        /// Draws both previews; called once from OnShown.
        /// </summary>
        private void DrawCurState()
        {
            if (sourceStream != null)
            {
                DrawBegFrame();
                DrawEndFrame();
            }
        }

        /// <summary>
        /// Queues a background draw of the begin preview. Any earlier begin draw is cancelled
        /// first, so of several queued requests only the newest one decodes a frame.
        /// </summary>
        private void DrawBegFrame()
        {
            if (sourceStream != null)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // The token source is swapped inside the task, so a draw still waiting on
                        // the lock sees its old token cancelled and returns.
                        begDrawTS.Cancel();
                        begDrawTS = new CancellationTokenSource();
                        CancellationToken token = begDrawTS.Token; 
                        lock (drawFrameLock) // потокобезопасная гонка, для того, чтобы кадры, которые мы конвертируем не "перепрыгивали" листинг. 
                                             // и не работали в противоположном направлении
                        {
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }


                            // Can block for a long time on the stream; the token is checked again
                            // afterwards because a newer request may have come in meanwhile.
                            RawFrame[] frames = GetBeginFrames(token);

                            if (token.IsCancellationRequested)
                            {
                                return;
                            }

                            PlayFrames(frames, begFramePresenter);

                        }
                    }
                    catch (ThreadAbortException)
                    {

                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Looks for the key frame at or before the begin finger. If there is none, the finger
        /// moves forward 2 s at a time, e.g. 10:00:00, 10:00:02, 10:00:04, until a key frame is
        /// found or the next step would pass RightTimeBound. Returns null only when cancelled;
        /// otherwise either slot may be null.
        /// </summary>
        private RawFrame[] GetBeginFrames(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return null;
            }

            var frames = new RawFrame[2];

            while (frames[0] == null)
            {
                // Frames are cloned so they can be given to the presenter on their own, apart from
                // the stream's later reads.
                frames[0] = (RawFrame)sourceStream.GetNearIntraFrame(begTimeScale.CurrentAbsoluteTime, PositionSeekType.Previous)?.Clone();

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                if (frames[0] == null)
                {
                    DateTime curTime = begTimeScale.CurrentAbsoluteTime;
                    DateTime incCurTime = curTime.AddSeconds(2);

                    if (incCurTime > begTimeScale.RightTimeBound)
                    {
                        break;
                    }
                    // The scale is moved, so the finger the user sees and the pickers below follow
                    // the frame that is actually shown.
                    begTimeScale.CurrentAbsoluteTime = incCurTime;
                }
                else
                {
                    // The flag is raised around the picker writes so begPicker_ValueChanged
                    // ignores them and does not start another draw. They run on the UI thread,
                    // as the flag's other writers do.
                    Invoke((Action)(() =>
                    {
                        isSoftwareChanged = true;
                        begDatePicker.Value = begTimePicker.Value = begTimeScale.CurrentAbsoluteTime;
                        isSoftwareChanged = false;
                    }));
                    // The frame after the key frame is kept as a second try for PlayFrames when
                    // the key frame alone does not decode.
                    frames[1] = (RawFrame)sourceStream.GetNextFrame(FrameType.Video)?.Clone();
                }
            }

            return frames;
        }

        /// <summary>
        /// Queues a background draw of the end preview, cancelling any earlier end draw, in the
        /// same way as DrawBegFrame.
        /// </summary>
        private void DrawEndFrame()
        {
            if (sourceStream != null)
            {
                Task.Factory.StartNew(() =>
                {
                    try
                    {
                        endDrawTS.Cancel();
                        endDrawTS = new CancellationTokenSource();
                        CancellationToken token = endDrawTS.Token;
                        lock (drawFrameLock) // потокобезопасная гонка, для того, чтобы кадры, которые мы конвертируем не "перепрыгивали" листинг. 
                                             // и не работали в противоположном направлении
                        {
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }


                            RawFrame[] frames = GetEndFrames(token);

                            if (token.IsCancellationRequested)
                            {
                                return;
                            }
                            
                            PlayFrames(frames, endFramePresenter);

                        }
                    }
                    catch (ThreadAbortException)
                    {

                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(ex);
                    }
                });
            }
        }


        /// <summary>
        /// Mirror of GetBeginFrames for the end scale: when there is no key frame at or before the
        /// finger, it steps back 2 s at a time and stops before passing LeftTimeBound.
        /// </summary>
        public RawFrame[] GetEndFrames(CancellationToken token)
        {
            if (token.IsCancellationRequested)
            {
                return null;
            }

            var frames = new RawFrame[2];

            while (frames[0] == null)
            {
                frames[0] = (RawFrame)sourceStream.GetNearIntraFrame(endTimeScale.CurrentAbsoluteTime, PositionSeekType.Previous)?.Clone();

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                if (frames[0] == null)
                {
                    DateTime curTime = endTimeScale.CurrentAbsoluteTime;
                    DateTime decCurTime = curTime.AddSeconds(-2);

                    if (decCurTime < endTimeScale.LeftTimeBound)
                    {
                        break;
                    }
                    endTimeScale.CurrentAbsoluteTime = decCurTime;
                }
                else
                {
                    // Runs on the UI thread with the flag raised, so endPicker_ValueChanged
                    // ignores these writes and does not start another draw.
                    Invoke((Action)(() =>
                    {
                        isSoftwareChanged = true;
                        endDatePicker.Value = endTimePicker.Value = endTimeScale.CurrentAbsoluteTime;
                        isSoftwareChanged = false;
                    }));
                    frames[1] = (RawFrame)sourceStream.GetNextFrame(FrameType.Video)?.Clone();
                }
            }

            return frames;
        }

        /// <summary>
        /// Shows the key frame. While the presenter reports that its last decode failed, it plays
        /// the second frame, which is the same frame on every pass. Nothing is drawn when no key
        /// frame was found.
        /// </summary>
        private void PlayFrames(RawFrame[] frames, FramePresenter presenter)
        {
            if (frames[0] != null)
            {
                // Both frames are marked before being played; the presenter reads this flag.
                frames[0].isExtraordinary = true;
                presenter?.PlayFrame(frames[0]);
                while (presenter?.LastDecodedVideoFrame.decodeSuccess == false)
                {
                    if (frames[1] == null)
                    {
                        break;
                    }
                    frames[1].isExtraordinary = true;
                    presenter.PlayFrame(frames[1]);
                }
            }
        }

        /// <summary>
        /// выполняется при закрытии формы
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExportForm_FormClosing(object sender, FormClosingEventArgs e)
        {

            Cursor = Cursors.WaitCursor;
            // Hiding the form first keeps it from showing partial repaints while the waiting loop
            // below pumps messages.
            Hide();
            // Cancelling first makes draw tasks still waiting on drawFrameLock return without
            // touching the presenters. A draw already inside the lock is waited for, with messages
            // pumped for its Invoke, before the presenters are disposed and the stream restored.
            begDrawTS.Cancel();
            endDrawTS.Cancel();
            // A draw inside the lock may be blocked in Invoke waiting for the UI thread, so the
            // loop pumps messages every 10 ms rather than blocking on Monitor.Enter.
            while (!Monitor.TryEnter(drawFrameLock, 10))
                Application.DoEvents();
            try
            {
                try
                {
                    // Each presenter field is cleared in a finally, so a failed Dispose still
                    // leaves RedrawScales with null presenters, and the lock is released in the
                    // outer finally.
                    begFramePresenter?.Dispose();
                }
                finally
                {
                    begFramePresenter = null;
                }

                try
                {
                    endFramePresenter?.Dispose();
                }
                finally
                {
                    endFramePresenter = null;
                }

                // Drawing the previews moves sourceStream through GetNearIntraFrame and GetNextFrame.
                // The position saved in initialSourceStream is restored here for the code that passed
                // the stream in.
                if (sourceStream != null && sourceStreamContext != null)
                {
                    sourceStream.RestoreContext(sourceStreamContext);
                    sourceStreamContext = null;
                }
            }
            finally
            {
                Monitor.Exit(drawFrameLock);
            }

            Cursor = Cursors.Default;
        }
        #endregion

        #region methods
        /// <summary>
        /// btnExit is also the CancelButton, so Esc takes this path through FormClosing too.
        /// </summary>
        private void btnExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Checks the interval, asks for a file name, then runs the export modally in
        /// ExportProgressForm; any exception is published rather than shown.
        /// </summary>
        private void btnExport_Click(object sender, EventArgs e)
        {
            try
            {
                // The scales are read here and not the pickers, because the scale fingers are
                // where the previews and the data search left them.
                if (endTimeScale.CurrentAbsoluteTime < begTimeScale.CurrentAbsoluteTime)
                {
                    MessageBox.Show(Messages.IncorrectIntervalInput, Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                else if (endTimeScale.CurrentAbsoluteTime < begTimeScale.CurrentAbsoluteTime.AddSeconds(minimumIntervalSeconds - 1))
                {
                    MessageBox.Show(string.Format(Messages.MinimalInterval, minimumIntervalSeconds), Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // The default name is built from the begin time in day-month-year_hour-minute form
                // with an .avi extension.
                saveFileDialog.FileName = begTimeScale.CurrentAbsoluteTime.ToString(@"dd-MM-yyyy_HH-mm") + ".avi";
                if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    TimeSpanBound exportTimeSpan = new TimeSpanBound(begTimeScale.CurrentAbsoluteTime, endTimeScale.CurrentAbsoluteTime);
                    ExportProgressForm progressForm = new ExportProgressForm
                    {
                        TimeSpanBound = exportTimeSpan,
                        SourceStream = sourceStream,
                        IsAudioExported = cbAudio.Checked
                    };
                    progressForm.FileFullName = saveFileDialog.FileName;
                    // Case-insensitive; a name that already contains ".avi" anywhere is left as it
                    // is.
                    if (!progressForm.FileFullName.ToLower().Contains(".avi"))
                    {
                        progressForm.FileFullName += ".avi";
                    }

                    if (progressForm.ShowDialog(this) == DialogResult.OK)
                    {
                        MessageBox.Show(Messages.ExportCompleted, Messages.Notification, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Keeps the pickers in step with a moving scale finger. DateTime.MinValue means the scale
        /// has no current time and is ignored.
        /// </summary>
        void timeScale_CurrentTimeChanged(object sender, DateTime currentTime)
        {
            if (currentTime != DateTime.MinValue)
            {
                Application.DoEvents();
                TimeScale fragmentationTimeScale = (TimeScale)sender;

                // Raised for both branches so the picker writes below do not run the picker
                // handlers.
                isSoftwareChanged = true;
                if (fragmentationTimeScale == begTimeScale)
                {
                    // The begin may go no closer than minimumIntervalSeconds to the end picker's
                    // time; past that, the finger is pushed back, e.g. with the end at 12:00:10
                    // the begin finger stops at 12:00:06.
                    if (DateTime.Compare(currentTime, endTimePicker.Value.AddSeconds(-minimumIntervalSeconds)) <= 0)
                    {
                        begDatePicker.Value = begTimePicker.Value = currentTime;
                    }
                    else
                    {
                        fragmentationTimeScale.CurrentAbsoluteTime = endTimePicker.Value.AddSeconds(-minimumIntervalSeconds);
                    }
                }
                else
                {
                    // The end must stay at least minimumIntervalSeconds after the begin picker's
                    // time; otherwise the finger is pushed forward to that point.
                    if (DateTime.Compare(currentTime, begTimePicker.Value.AddSeconds(minimumIntervalSeconds)) >= 0)
                    {
                        endDatePicker.Value = endTimePicker.Value = currentTime;
                    }
                    else
                    {
                        fragmentationTimeScale.CurrentAbsoluteTime = begTimePicker.Value.AddSeconds(minimumIntervalSeconds);
                    }
                }
                isSoftwareChanged = false;
            }
        }

        /// <summary>
        /// Zooms the clicked scale: a left double-click zooms in and a right double-click zooms
        /// out, always inside setTimeSpanBound. The scale is then refilled with data, its finger is
        /// put on the nearest data, and the matching pickers and preview are updated.
        /// </summary>
        void timeScale_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TimeScale fragmentationTimeScale = (TimeScale)sender;
            TimeSpanBound fragmentationTsb = new TimeSpanBound(fragmentationTimeScale.LeftTimeBound, fragmentationTimeScale.RightTimeBound);
            // A right double-click does nothing when the scale already shows the whole allowed
            // range.
            if (e.Button == MouseButtons.Right && fragmentationTsb.lowBound == setTimeSpanBound.lowBound && fragmentationTsb.highBound == setTimeSpanBound.highBound)
            {
                return;
            }

            // Zooming in stops once the scale shows less than 2 minutes.
            if (e.Button == MouseButtons.Left && fragmentationTsb.TotalMinutes < 2)
            {
                return;
            }

            // A left double-click zooms in to 25% of the current span and keeps the clicked time
            // at the same relative x. With a 60 min span and a click at x=100 on a 400 px scale,
            // clickFraction=0.25 and the new range runs from 3.75 min before the click to 11.25 min after it.
            int scalePercent = e.Button == MouseButtons.Left ? 25 : 250;
            double clickFraction = e.X / (double)fragmentationTimeScale.Width;
            double restFraction = 1 - clickFraction;
            TimeSpan leftScaleTimeSpan = TimeSpan.FromMilliseconds(fragmentationTsb.TotalMilliseconds * scalePercent / 100 * clickFraction);
            TimeSpan rightScaleTimeSpan = TimeSpan.FromMilliseconds(fragmentationTsb.TotalMilliseconds * scalePercent / 100 * restFraction);

            if (e.Button == MouseButtons.Left)
            {
                DateTime clickDateTime = fragmentationTimeScale.GetValueByPoint(e.X);
                // If the click falls where the scale gives no time, the range is left as it was
                // and the scale is refilled with the same span.
                if (clickDateTime != DateTime.MinValue)
                {
                    fragmentationTsb.lowBound = clickDateTime - leftScaleTimeSpan;
                    fragmentationTsb.highBound = clickDateTime + rightScaleTimeSpan;
                }
            }
            else if (e.Button == MouseButtons.Right)
            {
                // Near the start of the allowed range the start is pinned to it and the rest goes
                // to the end. With the allowed start 30 min before a 60 min span and clickFraction
                // 0.25, the end moves 112.5 + 37.5 + 30 = 180 min later, giving 270 min.
                if (fragmentationTsb.lowBound - rightScaleTimeSpan <= setTimeSpanBound.lowBound)
                {
                    fragmentationTsb.highBound += rightScaleTimeSpan + leftScaleTimeSpan - (setTimeSpanBound.lowBound - fragmentationTsb.lowBound);
                    fragmentationTsb.lowBound = setTimeSpanBound.lowBound;
                }
                else if (fragmentationTsb.highBound + leftScaleTimeSpan >= setTimeSpanBound.highBound)
                {
                    fragmentationTsb.lowBound -= rightScaleTimeSpan + leftScaleTimeSpan - (setTimeSpanBound.highBound - fragmentationTsb.highBound);
                    fragmentationTsb.highBound = setTimeSpanBound.highBound;
                }
                else
                {
                    // A right double-click widens the span by 250% of itself. With a 60 min span
                    // and clickFraction=0.25, the start moves 112.5 min earlier and the end 37.5 min later,
                    // giving 210 min. Near an edge of setTimeSpanBound, the part that does not fit
                    // is added to the other side.
                    fragmentationTsb.lowBound -= rightScaleTimeSpan;
                    fragmentationTsb.highBound += leftScaleTimeSpan;
                }
            }

            // The final clamp also covers a left zoom near the edges and a right zoom past both
            // ends at once.
            if (fragmentationTsb.lowBound < setTimeSpanBound.lowBound)
            {
                fragmentationTsb.lowBound = setTimeSpanBound.lowBound;
            }
            if (fragmentationTsb.highBound > setTimeSpanBound.highBound)
            {
                fragmentationTsb.highBound = setTimeSpanBound.highBound;
            }
            List<TimeSpanBound> timeSpanBoundsData = sourceStream.GetTimeSpanBounds(fragmentationTsb);
            // With no recorded data in the new range, the scale is left unchanged.
            if (timeSpanBoundsData.Count == 0)
            {
                return;
            }

            fragmentationTimeScale.Fill(timeSpanBoundsData);
            // After a zoom-out the computed range is written back if Fill left the scale's bounds
            // elsewhere.
            if (e.Button == MouseButtons.Right)
            {
                if (fragmentationTimeScale.LeftTimeBound != fragmentationTsb.lowBound)
                {
                    fragmentationTimeScale.LeftTimeBound = fragmentationTsb.lowBound;
                }
                if (fragmentationTimeScale.RightTimeBound != fragmentationTsb.highBound)
                {
                    fragmentationTimeScale.RightTimeBound = fragmentationTsb.highBound;
                }
            }

            if (fragmentationTimeScale == begTimeScale)
            {
                // The begin finger goes to the first data in the new range; MinValue means none
                // was found, and then the pickers and preview are left alone.
                fragmentationTimeScale.SetFingerToDataBegin(true);

                if (fragmentationTimeScale.CurrentAbsoluteTime == DateTime.MinValue)
                {
                    return;
                }

                isSoftwareChanged = true;
                begDatePicker.Value = fragmentationTimeScale.CurrentAbsoluteTime;
                begTimePicker.Value = fragmentationTimeScale.CurrentAbsoluteTime;
                isSoftwareChanged = false;

                DrawBegFrame();
            }
            else
            {
                // The end finger goes to the last data in the new range.
                fragmentationTimeScale.SetFingerToDataEnd(true);
                if (fragmentationTimeScale.CurrentAbsoluteTime == DateTime.MinValue)
                {
                    return;
                }

                isSoftwareChanged = true;
                endDatePicker.Value = fragmentationTimeScale.CurrentAbsoluteTime;
                endTimePicker.Value = fragmentationTimeScale.CurrentAbsoluteTime;
                isSoftwareChanged = false;

                DrawEndFrame();

            }
        }

        /// <summary>
        /// Repaints both previews from their held frames whenever a key is released while Alt is
        /// down or Alt itself is released; KeyPreview is on, so this fires whichever control has
        /// focus.
        /// </summary>
        void ExportForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (((Control.ModifierKeys & Keys.Alt) == Keys.Alt) || e.KeyCode == Keys.Menu)
            {
                RedrawScales();
            }
        }

        /// <summary>
        /// Handles a user edit of either begin picker. The flag stays raised until the end so the
        /// write-back below does not call this handler again.
        /// </summary>
        void begPicker_ValueChanged(object sender, EventArgs e)
        {
            if (isSoftwareChanged)
            {
                return;
            }

            isSoftwareChanged = true;

            // The date comes from the date picker and the time of day from the time picker, since
            // each shows only one part.
            DateTime begValue = begDatePicker.Value.Date.Add(begTimePicker.Value.TimeOfDay); 
            // A begin before the allowed start is raised to it and a begin within
            // minimumIntervalSeconds of the end is lowered to end minus that gap, each time with a
            // message.
            if (DateTime.Compare(setTimeSpanBound.lowBound, begValue) > 0)
            {
                MessageBox.Show(string.Format(Messages.IncorrectLowBoundInput, setTimeSpanBound.lowBound.ToString("dd.MM.yyyy HH:mm:ss")), Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                begValue = setTimeSpanBound.lowBound;
            }
            else if (DateTime.Compare(begValue, endTimePicker.Value.AddSeconds(-minimumIntervalSeconds)) > 0)
            {
                MessageBox.Show(Messages.LowBoundLargerHighBound, Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                begValue = endTimePicker.Value.AddSeconds(-minimumIntervalSeconds);
            }
            begDatePicker.Value = begTimePicker.Value = begValue;

            // When the begin is at the allowed start, both scales are refilled from the allowed
            // range and the begin snaps to the first data; both bound copies take that time.
            if (DateTime.Compare(begValue, setTimeSpanBound.lowBound) <= 0)
            {
                setTimeSpanBound.lowBound = begValue;
                List<TimeSpanBound> timeSpanBoundsData = sourceStream.GetTimeSpanBounds(setTimeSpanBound);
                begTimeScale.Fill(timeSpanBoundsData);
                endTimeScale.Fill(timeSpanBoundsData);

                begTimeScale.SetFingerToDataBegin();
                timeSpanBound.lowBound = begTimeScale.CurrentAbsoluteTime;
                setTimeSpanBound.lowBound = begTimeScale.CurrentAbsoluteTime;
            }
            else
            {
                begTimeScale.CurrentAbsoluteTime = begValue;

                // The finger is moved left one pixel at a time until it sits on data or reaches
                // x=0, e.g. a finger at x=120 in a gap whose data ends at x=95 moves to the time
                // at x=95.
                int fingerPosition = begTimeScale.GetFingerPosition();
                while (!begTimeScale.CheckIsDataExistFingerPosition(fingerPosition) && fingerPosition > 0)
                {
                    fingerPosition--;
                }
                if (begTimeScale.GetFingerPosition() != fingerPosition)
                {
                    DateTime rightSwingCurrentDateTime = begTimeScale.GetValueByPoint(fingerPosition);
                    if (rightSwingCurrentDateTime != DateTime.MinValue)
                    {
                        begTimeScale.CurrentAbsoluteTime = rightSwingCurrentDateTime;
                    }
                }
            }

            isSoftwareChanged = false;

            // Runs after the flag is cleared; the fetch may move the begin finger forward to a key
            // frame.
            DrawBegFrame();
        }

        /// <summary>
        /// Mirror of begPicker_ValueChanged for the end pickers, clamping against the allowed end
        /// and the begin picker.
        /// </summary>
        void endPicker_ValueChanged(object sender, EventArgs e)
        {
            if (isSoftwareChanged)
            {
                return;
            }

            isSoftwareChanged = true;

            DateTime endValue = endDatePicker.Value.Date.Add(endTimePicker.Value.TimeOfDay);  
            if (DateTime.Compare(setTimeSpanBound.highBound, endValue) < 0)
            {
                MessageBox.Show(string.Format(Messages.IncorrectHighBoundInput, setTimeSpanBound.highBound.ToString("dd.MM.yyyy HH:mm:ss")), Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                endValue = setTimeSpanBound.highBound;
            }
            else if (DateTime.Compare(begTimePicker.Value.AddSeconds(minimumIntervalSeconds), endValue) > 0)
            {
                MessageBox.Show(Messages.HighBoundSmallerLowBound, Messages.Error, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                endValue = begTimePicker.Value.AddSeconds(minimumIntervalSeconds);
            }
            endDatePicker.Value = endTimePicker.Value = endValue;

            // When the end is at the allowed end, both scales are refilled and the end snaps to
            // the last data; both bound copies take that time.
            if (DateTime.Compare(endValue, setTimeSpanBound.highBound) >= 0)
            {
                setTimeSpanBound.highBound = endValue;
                List<TimeSpanBound> timeSpanBoundsData = sourceStream.GetTimeSpanBounds(setTimeSpanBound);
                begTimeScale.Fill(timeSpanBoundsData);
                endTimeScale.Fill(timeSpanBoundsData);

                endTimeScale.SetFingerToDataEnd();
                timeSpanBound.highBound = endTimeScale.CurrentAbsoluteTime;
                setTimeSpanBound.highBound = endTimeScale.CurrentAbsoluteTime;
            }
            else
            {
                endTimeScale.CurrentAbsoluteTime = endValue;

                // The finger is moved right one pixel at a time until it sits on data or reaches
                // the scale width.
                int fingerPosition = endTimeScale.GetFingerPosition();
                while (!endTimeScale.CheckIsDataExistFingerPosition(fingerPosition) && fingerPosition < endTimeScale.Width)
                {
                    fingerPosition++;
                }
                if (endTimeScale.GetFingerPosition() != fingerPosition)
                {
                    DateTime leftSwingCurrentDateTime = endTimeScale.GetValueByPoint(fingerPosition);
                    if (leftSwingCurrentDateTime != DateTime.MinValue)
                    {
                        endTimeScale.CurrentAbsoluteTime = leftSwingCurrentDateTime;
                    }
                }

            }

            isSoftwareChanged = false;

            DrawEndFrame();
        }
        /// <summary>
        /// Set on MouseDown and cleared on MouseUp after a drag; read by the timer thread.
        /// </summary>
        private ExportTimeScale usedScale = ExportTimeScale.None;
        /// <summary>
        /// Scale time at MouseDown, compared at MouseUp to tell a drag from a click.
        /// </summary>
        private DateTime currentScaleTime = DateTime.MinValue;
        /// <summary>
        /// Replaced by each begin draw task; cancelling it makes older begin draws return, and
        /// FormClosing cancels it to stop any pending draw.
        /// </summary>
        private CancellationTokenSource begDrawTS = new CancellationTokenSource();
        private  CancellationTokenSource endDrawTS = new CancellationTokenSource();
        #endregion

        #region Initials
        /// <summary>
        /// Builds the allowed range from a clone of the caller's bounds, clipped to
        /// DateTimePicker's supported range so the pickers can show both ends.
        /// </summary>
        private void InitialTimeBounds(TimeSpanBound bounds)
        {
            setTimeSpanBound = (TimeSpanBound)bounds.Clone();
            if (setTimeSpanBound.lowBound < DateTimePicker.MinimumDateTime)
            {
                setTimeSpanBound.lowBound = DateTimePicker.MinimumDateTime;
            }
            if (setTimeSpanBound.highBound > DateTimePicker.MaximumDateTime)
            {
                setTimeSpanBound.highBound = DateTimePicker.MaximumDateTime;
            }

            // Drops the milliseconds and adds one second, so the start is a whole second not
            // before the original, e.g. 10:15:30.750 becomes 10:15:31.000 and 10:15:30.000 also
            // becomes 10:15:31.000.
            setTimeSpanBound.lowBound = setTimeSpanBound.lowBound.AddMilliseconds(-setTimeSpanBound.lowBound.Millisecond).AddSeconds(1);
            // The rounding can pass the end when the bounds were less than a second apart, so the
            // two are swapped to keep lowBound no later than highBound.
            if (setTimeSpanBound.lowBound > setTimeSpanBound.highBound)
            {
                DateTime tmp = setTimeSpanBound.lowBound;
                setTimeSpanBound.lowBound = setTimeSpanBound.highBound;
                setTimeSpanBound.highBound = tmp;
            }

            timeSpanBound = (TimeSpanBound) setTimeSpanBound.Clone();
        }
    
        /// <summary>
        /// Saves the stream position before any preview reads so FormClosing can put it back; a
        /// null source leaves every draw method doing nothing.
        /// </summary>
        private  void initialSourceStream(SourceStream source)
        {
            sourceStream = source;
            if (sourceStream != null)
            {
                sourceStreamContext = sourceStream.SaveContext();

                if (timeSpanBound != null)
                {
                    List<TimeSpanBound> timeSpanBoundsData = sourceStream.GetTimeSpanBounds(timeSpanBound);
                    begTimeScale.Fill(timeSpanBoundsData);
                    endTimeScale.Fill(timeSpanBoundsData);
                }
            }
        }
    
        /// <summary>
        /// Both presenters get the same settings: no cropping, OSD as passed in, visible and
        /// started, so OnShown can draw into them at once.
        /// </summary>
        private void InitialPlayer(bool osdOn)
        {
            // Reading Handle creates the panel's window handle if it does not exist yet.
            begFramePresenter = new FramePresenter(begVideoPanel.Handle, false);
            begFramePresenter.IsImageCropEnabled = false;
            begFramePresenter.IsOsdOn = osdOn;
            begFramePresenter.Visible = true;
            begFramePresenter.Start();


            endFramePresenter = new FramePresenter(endVideoPanel.Handle, false);
            endFramePresenter.IsImageCropEnabled = false;
            endFramePresenter.IsOsdOn = osdOn;
            endFramePresenter.Visible = true;
            endFramePresenter.Start();
        }
        #endregion



        /// <summary>
        /// The presenters are not disposed here; FormClosing does that under the draw lock.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.begVideoPanel = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.begTimePicker = new System.Windows.Forms.DateTimePicker();
            this.begDatePicker = new System.Windows.Forms.DateTimePicker();
            this.begTimeScale = new VisualComponents.TimeScale();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.endVideoPanel = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.endTimePicker = new System.Windows.Forms.DateTimePicker();
            this.endDatePicker = new System.Windows.Forms.DateTimePicker();
            this.endTimeScale = new VisualComponents.TimeScale();
            this.btnExit = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.cbAudio = new System.Windows.Forms.CheckBox();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            //
            // groupBox1
            //
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.begVideoPanel);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.begTimePicker);
            this.groupBox1.Controls.Add(this.begDatePicker);
            this.groupBox1.Controls.Add(this.begTimeScale);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // begVideoPanel
            //
            resources.ApplyResources(this.begVideoPanel, "begVideoPanel");
            this.begVideoPanel.BackColor = System.Drawing.Color.Black;
            this.begVideoPanel.Name = "begVideoPanel";
            //
            // label2
            //
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            //
            // label1
            //
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            //
            // begTimePicker
            //
            resources.ApplyResources(this.begTimePicker, "begTimePicker");
            this.begTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.begTimePicker.Name = "begTimePicker";
            this.begTimePicker.ShowUpDown = true;
            this.begTimePicker.ValueChanged += begPicker_ValueChanged;
            //
            // begDatePicker
            //
            resources.ApplyResources(this.begDatePicker, "begDatePicker");
            this.begDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.begDatePicker.Name = "begDatePicker";
            this.begDatePicker.ShowUpDown = true;
            this.begDatePicker.ValueChanged += begPicker_ValueChanged;
            //
            // begTimeScale
            //
            resources.ApplyResources(this.begTimeScale, "begTimeScale");
            this.begTimeScale.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.begTimeScale.CurrentAbsoluteTime = new System.DateTime(((long)(0)));
            this.begTimeScale.LeftTimeBound = new System.DateTime(((long)(0)));
            this.begTimeScale.Name = "begTimeScale";
            this.begTimeScale.RightTimeBound = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.begTimeScale.ScaleBackColor = System.Drawing.Color.DarkGreen;
            this.begTimeScale.ScaleBorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.begTimeScale.ScaleForeColor = System.Drawing.SystemColors.ControlText;
            this.begTimeScale.ShowCentralLine = true;
            this.begTimeScale.ShowToolTip = true;
            this.begTimeScale.ShowValueWhileMove = true;
            this.begTimeScale.ToolTipDateFormat = "dd.MM.yyyy HH:mm:ss.fff";
            this.begTimeScale.CurrentTimeChanged += timeScale_CurrentTimeChanged;
            this.begTimeScale.MouseDoubleClick += timeScale_MouseDoubleClick;
            //
            // groupBox2
            //
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.endVideoPanel);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.endTimePicker);
            this.groupBox2.Controls.Add(this.endDatePicker);
            this.groupBox2.Controls.Add(this.endTimeScale);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            //
            // endVideoPanel
            //
            resources.ApplyResources(this.endVideoPanel, "endVideoPanel");
            this.endVideoPanel.BackColor = System.Drawing.Color.Black;
            this.endVideoPanel.Name = "endVideoPanel";
            //
            // label3
            //
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            //
            // label4
            //
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            //
            // endTimePicker
            //
            resources.ApplyResources(this.endTimePicker, "endTimePicker");
            this.endTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.endTimePicker.Name = "endTimePicker";
            this.endTimePicker.ShowUpDown = true;
            this.endTimePicker.ValueChanged += endPicker_ValueChanged;
            //
            // endDatePicker
            //
            resources.ApplyResources(this.endDatePicker, "endDatePicker");
            this.endDatePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.endDatePicker.Name = "endDatePicker";
            this.endDatePicker.ShowUpDown = true;
            this.endDatePicker.ValueChanged += endPicker_ValueChanged;
            //
            // endTimeScale
            //
            resources.ApplyResources(this.endTimeScale, "endTimeScale");
            this.endTimeScale.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.endTimeScale.CurrentAbsoluteTime = new System.DateTime(((long)(0)));
            this.endTimeScale.LeftTimeBound = new System.DateTime(((long)(0)));
            this.endTimeScale.Name = "endTimeScale";
            this.endTimeScale.RightTimeBound = new System.DateTime(9999, 12, 31, 23, 59, 59, 999);
            this.endTimeScale.ScaleBackColor = System.Drawing.Color.DarkGreen;
            this.endTimeScale.ScaleBorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.endTimeScale.ScaleForeColor = System.Drawing.SystemColors.ControlText;
            this.endTimeScale.ShowCentralLine = true;
            this.endTimeScale.ShowToolTip = true;
            this.endTimeScale.ShowValueWhileMove = true;
            this.endTimeScale.ToolTipDateFormat = "dd.MM.yyyy HH:mm:ss.fff";
            this.endTimeScale.CurrentTimeChanged += timeScale_CurrentTimeChanged;
            this.endTimeScale.MouseDoubleClick += timeScale_MouseDoubleClick;
            //
            // btnExit
            //
            resources.ApplyResources(this.btnExit, "btnExit");            
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Name = "btnExit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += btnExit_Click;
            //
            // btnExport
            //
            resources.ApplyResources(this.btnExport, "btnExport");
            this.btnExport.Name = "btnExport";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += btnExport_Click;
            //
            // cbAudio
            //
            resources.ApplyResources(this.cbAudio, "cbAudio");
            this.cbAudio.Name = "cbAudio";
            this.cbAudio.UseVisualStyleBackColor = true;
            //
            // saveFileDialog
            //
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            this.saveFileDialog.RestoreDirectory = true;
            this.saveFileDialog.SupportMultiDottedExtensions = true;
            //
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnExit;
            this.Controls.Add(this.cbAudio);
            this.Controls.Add(this.btnExport);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportForm";
            this.FormClosing += ExportForm_FormClosing;
            this.Load += ExportForm_Load;
            this.KeyUp += ExportForm_KeyUp;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
            
        }

        #endregion

        /// <summary>
        /// Designer container; Dispose releases it.
        /// </summary>
        private IContainer components = null;
        private GroupBox groupBox1;
        /// <summary>
        /// Begin scale, wired to timeScale_CurrentTimeChanged and timeScale_MouseDoubleClick in
        /// InitializeComponent and to the mouse-press handlers in the constructor.
        /// </summary>
        private TimeScale begTimeScale;
        /// <summary>
        /// Begin date part; both begin pickers share begPicker_ValueChanged and are always written
        /// together.
        /// </summary>
        private DateTimePicker begDatePicker;
        private DateTimePicker begTimePicker;
        private Label label2;
        private Label label1;
        private GroupBox groupBox2;
        private Label label3;
        private Label label4;
        /// <summary>
        /// End time part; the begin handlers read its Value as the end time when enforcing the gap.
        /// </summary>
        private DateTimePicker endTimePicker;
        private DateTimePicker endDatePicker;
        /// <summary>
        /// End scale, wired like the begin scale.
        /// </summary>
        private TimeScale endTimeScale;
        private Button btnExit;
        private Button btnExport;
        /// <summary>
        /// Its state is passed to ExportProgressForm as IsAudioExported.
        /// </summary>
        private CheckBox cbAudio;
        private Panel begVideoPanel;
        private Panel endVideoPanel;
        /// <summary>
        /// Remembers the last folder via RestoreDirectory; its file name is preset from the begin
        /// time on each export.
        /// </summary>
        private SaveFileDialog saveFileDialog;
    }
}
