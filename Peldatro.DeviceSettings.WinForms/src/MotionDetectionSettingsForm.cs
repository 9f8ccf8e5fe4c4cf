/*
 * Edits a list of motion detector configs, one tab per config. For the selected config it builds
 * one MotionAreaControl per allowed area, each with a checkbox, two trackbars and an alarm-delay
 * box. A checked area gets a BorderControl rectangle over the video panel. AcceptChange writes the
 * controls back into the config, converting pixel rectangles to grid cells. Setting ConfigList
 * runs InitControls, but area values only load into group boxes that InizializeAreaGroups (run on
 * Load and on tab change) has already registered. Four Hashtables keyed by 1-based area number are
 * shared by all handlers, and isInitMode and isProgrammSet stop handlers from reacting to values
 * the code sets itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VisualComponents;
using Peldatro.MotionDetection;
using System.ComponentModel;
using Peldatro.ApplicationEnviroment;
using Schedule;

namespace Peldatro.DeviceSettings.WinForms
{
    public partial class MotionDetectionSettingsForm : Form
    {
        /// <summary>
        /// Smallest width in pixels that MinBorderWidth returns, whatever value was assigned to it.
        /// </summary>
        public static readonly int DefaultMinBorderWidth = 30;
        /// <summary>
        /// Smallest height in pixels that MinBorderHeight returns, whatever value was assigned to
        /// it.
        /// </summary>
        public static readonly int DefaultMinBorderHeight = 30;
        /// <summary>
        /// Lets UpdateBorders hand the list of border controls to AddControlMethod through
        /// Control.Invoke.
        /// </summary>
        private delegate void AddControlHandler(List<Control> bordersList);
        /// <summary>
        /// Set by OnClosing when a close arrives while UpdateBorders is still invoking on the UI
        /// thread; UpdateBorders then closes the form itself.
        /// </summary>
        private bool isClosePending = false;
        /// <summary>
        /// True while UpdateBorders is running its Invoke calls. Read and written only under
        /// closeSync.
        /// </summary>
        private bool isInvokePerform = false;
        /// <summary>
        /// Lock object for isClosePending and isInvokePerform, because UpdateBorders and OnClosing
        /// can run on different threads.
        /// </summary>
        private readonly object closeSync = new object();
        /// <summary>
        /// True while InitControls loads a config. It makes CreateBorderControl use the stored area
        /// bounds, and it mutes the schedule and detector-state handlers.
        /// </summary>
        private bool isInitMode = true;
        /// <summary>
        /// Raised around code that sets trackbar or alarm-delay values, so their ValueChanged
        /// handlers neither snap nor copy those values to other areas.
        /// </summary>
        private bool isProgrammSet = false;

        /// <summary>
        /// Pixels per monitored grid column, computed in InitControls. Dividing a pixel X or width
        /// by it gives grid units, and multiplying a grid value by it gives pixels.
        /// </summary>
        private float widthCoefficient;
        private float heightCoefficient;
        /// <summary>
        /// Pixel steps used for moving and sizing borders. Each is the coefficient rounded and kept
        /// at 1 or more, so a zero coefficient still gives a step of 1.
        /// </summary>
        private int widthIncrement;
        private int heightIncrement;

        /// <summary>
        /// Backing fields for MinBorderWidth and MinBorderHeight, which clamp them on read.
        /// </summary>
        private int _MinBorderWidth;
        private int _MinBorderHeight;

        /// <summary>
        /// Area number to the GroupBox of that area's MotionAreaControl. InizializeAreaGroups fills
        /// it with keys 1..count, and AcceptChange and IsAreaEmpty rely on those keys having no
        /// gaps.
        /// </summary>
        private Hashtable groupsOnForm = new Hashtable();
        /// <summary>
        /// Area number to the MonitoredArea shown in that group: areas loaded by InitControls, plus
        /// new ones created by AcceptChange.
        /// </summary>
        private Hashtable areasOfConfig = new Hashtable();
        /// <summary>
        /// Area number to the BorderControl on PlayPanel. An entry exists only while that area's
        /// checkbox is checked.
        /// </summary>
        private Hashtable borderControls = new Hashtable();
        /// <summary>
        /// Area number to the colour given to that area's checkbox text and border.
        /// </summary>
        private Hashtable borderControlsColors = new Hashtable();

        private List<MotionDetectorConfig> _configList = null;
        /// <summary>
        /// Assigning a non-null list loads the config at currentConfigIndex into the controls at
        /// once. Assigning null only stores it.
        /// </summary>
        public List<MotionDetectorConfig> ConfigList
        {
            get { return _configList; }
            set
            {
                _configList = value;
                if (_configList != null) InitControls();
            }
        }
        private int currentConfigIndex = 0;
        /// <summary>
        /// Indexes ConfigList directly, so it throws when ConfigList is null or the index is out of
        /// range.
        /// </summary>
        private MotionDetectorConfig CurrentConfig { get { return ConfigList[currentConfigIndex]; } }
        /// <summary>
        /// Created here rather than in the designer. ConfigForm_Load adds it to the form and gives
        /// it one page per config.
        /// </summary>
        private TabControl detectorsTabControl = new TabControl();

        /// <summary>
        /// Wraps ResizePanel so the resolution setters can run it on the UI thread through Invoke.
        /// </summary>
        private Action action;

        private int resolutionWidth;
        private int resolutionHeight;

        /// <summary>
        /// Native window handle of the video panel, for code outside the form that draws into it.
        /// </summary>
        public IntPtr PlayControlHandle { get { return PlayPanel.Handle; } }

        public IEnumerable<MotionDetectorState> AvailableStates { get; set; }

        /// <summary>
        /// Invoke runs ResizePanel synchronously on the UI thread, so this setter blocks until the
        /// panel is resized. Nothing runs when the value is unchanged.
        /// </summary>
        public int ResolutionWidth
        {
            get { return resolutionWidth; }
            set
            {
                if (resolutionWidth != value)
                {
                    resolutionWidth = value;
                    Invoke(action);
                }
            }
        }

        /// <summary>
        /// Same as ResolutionWidth; ResizePanel does nothing until both sides are positive.
        /// </summary>
        public int ResolutionHeight
        {
            get { return resolutionHeight; }
            set
            {
                if (resolutionHeight != value)
                {
                    resolutionHeight = value;
                    Invoke(action);
                }
            }
        }

        public MotionDetectionSettingsForm()
        {
            InitializeComponent();

            // OEMResources.Items supplies the form icon.
            Icon = OEMResources.Items.FormIcon;
            // Reading Handle creates the window handle if it does not exist yet. Invoke in the
            // resolution setters and UpdateBorders needs that handle before the form is shown.
            if (this.Handle == IntPtr.Zero)
            {
                var handleCopy = this.Handle;
            }
            // Creates the video panel's handle early too, so PlayControlHandle and
            // PlayPanel.Invoke work before the form is displayed.
            if (PlayPanel.Handle == IntPtr.Zero)
            {
                var handleCopy = PlayPanel.Handle;
            }

            // Must be set before either resolution setter runs, since both pass it to Invoke.
            action = new Action(ResizePanel);

            backgroundPanel.BackColor = Settings.instance.videoPanelBackColor;


            // Sets every day to a full-day default of 00:00 to 23:59. Pickers are told apart only
            // by "Beg" or "End" in their names, and checkboxes are skipped.
            foreach (Control control in weeklyGroupBox.Controls)
            {
                if (control.Name.Contains("Beg"))
                {
                    ((DateTimePicker)control).Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);

                }
                else if (control.Name.Contains("End"))
                {
                    ((DateTimePicker)control).Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 0);
                }
            }
        }

        /// <summary>
        /// Disposes and recreates one MotionAreaControl per allowed area of the current config. It
        /// gives each a colour and a caption, registers its group box under a 1-based number, and
        /// wires its handlers. The controls are new each time, so handlers are never attached
        /// twice.
        /// </summary>
        private void InizializeAreaGroups()
        {
            int index = 1;

            // MonitoredAreaMaxCount sets how many area panels exist. Zero leaves panelAreas empty
            // and groupsOnForm cleared.
            int totalCount = CurrentConfig.MonitoredAreaMaxCount;
            CreateAreas(totalCount);

            var areaColors = new List<Color>();
            areaColors.Add(Color.Maroon);
            areaColors.Add(Color.DarkBlue);
            areaColors.Add(Color.DarkGreen);
            areaColors.Add(Color.DarkSlateGray);
            areaColors.Add(Color.YellowGreen);
            areaColors.Add(Color.Goldenrod);
            areaColors.Add(Color.DarkSlateBlue);
            areaColors.Add(Color.DarkMagenta);
            areaColors.Add(Color.Indigo);
            // Colours past the nine fixed ones come from KnownColor values computed from i: area
            // 10 (i = 9) uses 84 + 9 - 8 = 85, and the loop stops after 174. Areas past the end of
            // the list get black.
            for (int i = 9; i < totalCount; i++)
            {
                int colorIndex = 84 + i - 8;
                if (colorIndex > 174)
                    break;
                areaColors.Add(Color.FromKnownColor((KnownColor)colorIndex));
            }

            groupsOnForm.Clear();
            borderControlsColors.Clear();
            foreach (MotionAreaControl maControl in panelAreas.Controls)
            {
                if (groupsOnForm.Contains(index))
                    groupsOnForm[index] = maControl.groupBox1;
                else
                    groupsOnForm.Add(index, maControl.groupBox1);
                Color boundBorderColor = Color.Black;
                // index is 1-based while the list is 0-based, hence index - 1.
                if (index <= areaColors.Count)
                    boundBorderColor = areaColors[index - 1];
                maControl.checkBox1.Text = Messages.Area + " " + index.ToString();
                maControl.checkBox1.ForeColor = boundBorderColor;
                maControl.checkBox1.CheckedChanged += new EventHandler(checkBoxArea_CheckedChanged);
                if (borderControlsColors.Contains(index))
                    borderControlsColors[index] = boundBorderColor;
                else
                    borderControlsColors.Add(index, boundBorderColor);

                maControl.trackBar1.ValueChanged += new EventHandler(trackBar1_ValueChanged);
                maControl.trackBar2.ValueChanged += new EventHandler(trackBar2_ValueChanged);

                maControl.trackBar1.MouseWheel += new MouseEventHandler(trackBar1_MouseWheel);
                maControl.trackBar2.MouseWheel += new MouseEventHandler(trackBar2_MouseWheel);

                maControl.trackBar1.KeyUp += new KeyEventHandler(trackBar1_KeyUp);
                maControl.trackBar2.KeyUp += new KeyEventHandler(trackBar2_KeyUp);

                maControl.numericUpDown1.ValueChanged += new EventHandler(numericUpDownAlarmDelay_ValueChanged);
                index++;
            }
        }

        #region CheckBoxAreasEvent
        /// <summary>
        /// trackBar1 is the sensitivity slider; its step comes from SensetivityStep.
        /// </summary>
        private void trackBar1_ValueChanged(object sender, EventArgs e)
        {
            TrackBarValueChanged((TrackBar)sender, CurrentConfig.SensetivityStep, CurrentConfig.IsSensitivityShared);
        }

        /// <summary>
        /// trackBar2 is the threshold slider; its step comes from ThresholdStep.
        /// </summary>
        private void trackBar2_ValueChanged(object sender, EventArgs e)
        {
            TrackBarValueChanged((TrackBar)sender, CurrentConfig.ThresholdStep, CurrentConfig.IsThresholdShared);
        }

        /// <summary>
        /// Snaps a user-moved slider to the nearest multiple of step, shows it as a percent
        /// tooltip, and copies it to the other checked areas when the setting is shared. Setting
        /// track.Value raises this handler again, and the isProgrammSet check makes that nested
        /// call only refresh the tooltip.
        /// </summary>
        void TrackBarValueChanged(TrackBar track, int step, bool shared)
        {
            if (isProgrammSet)
            {
                sharedToolTip.SetToolTip(track, track.Value.ToString() + "%");
                return;
            }

            isProgrammSet = true;
            // decimal Math.Round rounds halves to even. With step 5, 72 becomes 70 and 13 becomes
            // 15; with step 10, 25 gives 2.5, which rounds to 2 and so to 20. A step of 0 throws
            // DivideByZeroException.
            track.Value = (int)Math.Round((decimal)track.Value / step, 0) * step;
            sharedToolTip.SetToolTip(track, track.Value.ToString() + "%");
            SetValueForSimilarTrackBars(track, shared);
            isProgrammSet = false;
        }

        /// <summary>
        /// Copies the value to the slider with the matching name in every other area that has a
        /// border, meaning every checked area. It runs with isProgrammSet raised, so those sliders
        /// do not snap or copy the value on again.
        /// </summary>
        private void SetValueForSimilarTrackBars(TrackBar track, bool shared)
        {
            //update value to similar track bars for all group boxes
            if (shared)
            {
                foreach (int index in groupsOnForm.Keys)
                {
                    if (borderControls.ContainsKey(index) && groupsOnForm[index] != track.Parent)
                    {
                        foreach (Control control in ((GroupBox)groupsOnForm[index]).Controls)
                        {
                            if (control is TrackBar && control.Name.Contains(track.Name))
                            {
                                ((TrackBar)control).Value = track.Value;
                            }
                        }
                    }
                }
            }
        }

        private void trackBar1_MouseWheel(object sender, MouseEventArgs e)
        {
            TrackBarMouseWheel((TrackBar)sender, e.Delta, CurrentConfig.SensetivityStep);
        }

        private void trackBar2_MouseWheel(object sender, MouseEventArgs e)
        {
            TrackBarMouseWheel((TrackBar)sender, e.Delta, CurrentConfig.ThresholdStep);
        }

        /// <summary>
        /// Each wheel event moves the slider one step up or down by the sign of Delta, clamped to
        /// the slider's range. Larger deltas still move only one step, and a zero delta leaves the
        /// value as it is.
        /// </summary>
        void TrackBarMouseWheel(TrackBar track, int delta, int step)
        {
            int value = track.Value;
            if (delta > 0)
            {
                value += step;
                if (value > track.Maximum)
                    value = track.Maximum;
            }
            else if (delta < 0)
            {
                value -= step;
                if (value < track.Minimum)
                    value = track.Minimum;
            }
            track.Value = value;
        }

        private void trackBar1_KeyUp(object sender, KeyEventArgs e)
        {
            TrackBarKeyUp((TrackBar)sender, e.KeyCode, CurrentConfig.SensetivityStep);
        }

        private void trackBar2_KeyUp(object sender, KeyEventArgs e)
        {
            TrackBarKeyUp((TrackBar)sender, e.KeyCode, CurrentConfig.ThresholdStep);
        }

        /// <summary>
        /// Rounds the value up to a multiple of step, then moves one step: Left or Up go down,
        /// Right or Down go up. With step 5, 71 and Right gives ceil(14.2) = 15, so 75, then 80.
        /// Any other key only rounds up.
        /// </summary>
        void TrackBarKeyUp(TrackBar track, Keys key, int step)
        {
            int value = (int)Math.Ceiling((float)track.Value / step) * step;
            if (key == Keys.Left || key == Keys.Up)
            {
                value -= step;
                if (value < track.Minimum) value = track.Minimum;
            }
            else if (key == Keys.Right || key == Keys.Down)
            {
                value += step;
                if (value > track.Maximum) value = track.Maximum;
            }

            track.Value = value;
        }
        #endregion CheckBoxAreasEvent

        /// <summary>
        /// Fits PlayPanel inside backgroundPanel at the video's aspect ratio and centres it. A
        /// 640x400 background with 1920x1080 video gives ratios 0.333 and 0.370; the smaller one
        /// makes a 640x360 panel at (0, 20).
        /// </summary>
        private void ResizePanel()
        {
            if (resolutionWidth > 0 && resolutionHeight > 0)
            {
                Size backgroundPanelSize = backgroundPanel.Size;
                double widthRatio = (double)backgroundPanelSize.Width / resolutionWidth;
                double heightRatio = (double)backgroundPanelSize.Height / resolutionHeight;

                double ratio = Math.Min(widthRatio, heightRatio);

                // The Min calls stop truncation or rounding from making the panel larger than the
                // background.
                PlayPanel.Size = new Size(Math.Min((int)(ratio * resolutionWidth), backgroundPanelSize.Width),
                   Math.Min((int)(ratio * resolutionHeight), backgroundPanelSize.Height));

                PlayPanel.Location = new Point
                  ((backgroundPanel.Width - PlayPanel.Width) / 2,
                   (backgroundPanel.Height - PlayPanel.Height) / 2);
            }
        }

        /// <summary>
        /// Loads CurrentConfig into the UI inside init mode. It computes the grid coefficients,
        /// sets slider ticks, removes every border, unchecks all areas, then rechecks the areas
        /// that have bounds. Checking an area recreates its border. Last it loads the weekly
        /// schedule and detector state. Any failure is rethrown as MotionDetectorFormOpenException;
        /// isInitMode then stays true and CheckShedule is skipped.
        /// </summary>
        private void InitControls()
        {
            isInitMode = true;
            try
            {
                //Calculating coefficients for converting border point coordinates from panel to resolution resolution frame
                widthCoefficient = CurrentConfig.MonitoredColumnCount != 0 ?
                    (float)PlayPanel.DisplayRectangle.Width / CurrentConfig.MonitoredColumnCount : 0;
                // A 352-pixel-wide panel with 22 columns gives a coefficient of 16 and a step of
                // 16. A column count of 0 gives a coefficient of 0 and a step of 1.
                widthIncrement = Math.Max(Convert.ToInt32(widthCoefficient), 1);
                heightCoefficient = CurrentConfig.MonitoredRowCount != 0 ?
                    (float)PlayPanel.DisplayRectangle.Height / CurrentConfig.MonitoredRowCount : 0;
                heightIncrement = Math.Max(Convert.ToInt32(heightCoefficient), 1);

                // Sets tick spacing to the configured steps and enables each area checkbox. The
                // break stops scanning that group box at its checkbox.
                for (int i = 1; i <= CurrentConfig.MonitoredAreaMaxCount; i++)
                {
                    if (groupsOnForm.ContainsKey(i))
                    {
                        GroupBox gBox = (GroupBox)groupsOnForm[i];
                        if (gBox == null) break;

                        foreach (Control control in gBox.Controls)
                        {
                            TrackBar track = control as TrackBar;
                            if (track != null)
                            {
                                if (track.Name.Contains("trackBar1"))
                                    track.TickFrequency = CurrentConfig.SensetivityStep;
                                else if (track.Name.Contains("trackBar2"))
                                    track.TickFrequency = CurrentConfig.ThresholdStep;
                            }
                            else if (control.Name.Contains("checkBox"))
                            {
                                ((CheckBox)control).Enabled = true;
                                break;
                            }
                        }
                    }
                }

                int mappingCount = 1;
                areasOfConfig.Clear();

                //REMOVE Border controls
                List<BorderControl> deleteControls = new List<BorderControl>();
                // Borders are gathered into a list first because removing from PlayPanel.Controls
                // while enumerating it would fail. Each one is then removed and disposed.
                foreach (Control bControl in PlayPanel.Controls)
                {
                    BorderControl border = bControl as BorderControl;
                    if (border != null)
                        deleteControls.Add(border);
                }
                foreach (Control bControl in deleteControls)
                {
                    PlayPanel.Controls.Remove(bControl);
                    bControl.Dispose();
                }

                deleteControls.Clear();

                //INIT GROUP BOXES for CONFIG
                foreach (var groupBoxOnForm in groupsOnForm.Values)
                {
                    // Unchecking a checked box runs checkBoxArea_CheckedChanged, which zeroes and
                    // disables that area's inputs and drops its entry from borderControls.
                    foreach (Control boxControl in ((GroupBox)groupBoxOnForm).Controls)
                    {
                        if (boxControl.Name.Contains("checkBox"))
                        {
                            ((CheckBox)boxControl).Checked = false;
                        }
                    }
                }

                // index moves to the next group box only when an area has non-empty bounds. An
                // empty area's values are written into the same group box as the next area, which
                // then overwrites them.
                int index = 1;
                foreach (MonitoredArea area in CurrentConfig.MonitoredAreas)
                {
                    GroupBox gBox = (GroupBox)groupsOnForm[index];
                    if (gBox == null) break;

                    foreach (Control control in gBox.Controls)
                    {
                        //SensorBar
                        TrackBar track = control as TrackBar;
                        if (track != null)
                        {
                            if (track.Name.Contains("trackBar1"))
                            {
                                // ScaleValue is built with the area's sensitivity range and
                                // 0..100. AcceptChange calls ReverseScale on the same pair to turn
                                // the slider value back into a sensitivity.
                                track.Value = new ScaleValue(area.SensitivityMin, area.SensitivityMax, 0, 100).Scale(area.Sensitivity);
                                sharedToolTip.SetToolTip(track, track.Value.ToString() + "%");
                            }
                            else if (track.Name.Contains("trackBar2"))
                            {
                                track.Value = new ScaleValue(area.ThresholdMin, area.ThresholdMax, 0, 100).Scale(area.Threshold);
                                sharedToolTip.SetToolTip(track, track.Value.ToString() + "%");
                            }
                        }
                        else if (control.Name.Contains("numericUpDown1"))
                        {
                            //Alarm delay NumericUpDown!
                            NumericUpDown upDown = (NumericUpDown)control;
                            // An alarm delay below the box's Minimum is raised to Minimum instead
                            // of letting the assignment fail.
                            upDown.Value = area.AlarmDelay < upDown.Minimum ? upDown.Minimum : area.AlarmDelay;
                        }
                        else if (control.Name.Contains("checkBox"))
                        {
                            //check bounds
                            if (area.Bounds.Width > 0 && area.Bounds.Height > 0)
                            {
                                // The area must be in areasOfConfig before Checked is set.
                                // Checking runs CreateBorderControl, which reads the stored bounds
                                // from here while in init mode.
                                areasOfConfig.Add(index, area);
                                ((CheckBox)control).Checked = true;
                                index++;
                            }
                            else
                                ((CheckBox)control).Checked = false;
                        }
                    }
                    mappingCount++;
                }

                #region Schedule Init

                // Schedule keys match controls through the "_N" suffix. Day checkboxes are enabled
                // only when the config's schedule is enabled, and checking them enables their
                // pickers through checkBoxDay_CheckedChanged. The times set here are not checked,
                // because init mode mutes scheduleBegEnd_ValueChanged.
                foreach (int key in CurrentConfig.WeeklySchedule.Keys)
                {
                    ScheduleTask task = CurrentConfig.WeeklySchedule[key];
                    string suffix = "_" + key.ToString();

                    foreach (Control control in weeklyGroupBox.Controls)
                    {
                        if (control.Name.Contains(suffix))
                            if (control is CheckBox)
                            {
                                ((CheckBox)control).Enabled = CurrentConfig.IsScheduleEnabled;
                                ((CheckBox)control).Checked = task.IsUsed;
                            }
                            else if (control.Name.Contains("Beg"))
                                ((DateTimePicker)control).Value = task.StartTime;
                            else if (control.Name.Contains("End"))
                                ((DateTimePicker)control).Value = task.EndTime;
                    }
                }

                #endregion Schedule Init

                // Detector states are set last, while still in init mode, so the state-change
                // handler ignores them.
                detectorState1.States = AvailableStates;
                detectorState1.CurrentState = CurrentConfig.State;
            }
            catch (Exception e)
            {
                throw new MotionDetectorFormOpenException(e);
            }
            isInitMode = false;
            // Runs after isInitMode is cleared so the schedule handler really checks the loaded
            // times.
            CheckShedule();
        }

        /// <summary>
        /// Runs the begin/end check on both pickers of every used day. The check makes each begin
        /// at least a minute before its end.
        /// </summary>
        private void CheckShedule()
        {
            foreach (int key in CurrentConfig.WeeklySchedule.Keys)
            {
                ScheduleTask task = CurrentConfig.WeeklySchedule[key];
                string suffix = "_" + key.ToString();

                foreach (Control control in weeklyGroupBox.Controls)
                {
                    if (control.Name.Contains(suffix) && control is DateTimePicker && task.IsUsed)
                        scheduleBegEnd_ValueChanged(control, null);
                }
            }
        }

        #region Button Events

        /// <summary>
        /// Writes the UI back into CurrentConfig, going from the highest area number down. A
        /// checked area gets its slider values, alarm delay, enabled flag and border rectangle in
        /// grid units. An unchecked area that came from the config is removed from it. Shared
        /// settings are then copied onto every area, followed by the schedule and the chosen
        /// detector state.
        /// </summary>
        private void AcceptChange()
        {
            if (CurrentConfig == null) return;
            int sensorValue;
            int thresholdValue;
            int alarmDelayValue;
            bool isChecked;

            // Assumes group box keys run from 1 to Count without gaps, as InizializeAreaGroups
            // creates them.
            for (int index = groupsOnForm.Count; index > 0; index--)
            {
                isChecked = false;
                sensorValue = thresholdValue = alarmDelayValue = 0;

                foreach (Control control in ((GroupBox)groupsOnForm[index]).Controls)
                {
                    if (control.Name.Contains("trackBar1"))
                        sensorValue = ((TrackBar)control).Value;
                    else if (control.Name.Contains("trackBar2"))
                        thresholdValue = ((TrackBar)control).Value;
                    else if (control.Name.Contains("numericUpDown"))
                        alarmDelayValue = (int)((NumericUpDown)control).Value;
                    else if (control.Name.Contains("checkBox"))
                        isChecked = ((CheckBox)control).Checked;
                }

                if (!isChecked && areasOfConfig.Contains(index))
                    CurrentConfig.MonitoredAreas.Remove((MonitoredArea)areasOfConfig[index]);
                
                if(isChecked)
                {
                    // A newly checked area gets a new MonitoredArea. It is appended while the
                    // count stays within the maximum. Otherwise it replaces the first area with
                    // zero width and height, or failing that the slot at index - 1.
                    if (!areasOfConfig.Contains(index))
                    {
                        areasOfConfig.Add(index, new MonitoredArea());

                        if (areasOfConfig.Count <= CurrentConfig.MonitoredAreaMaxCount)
                            CurrentConfig.MonitoredAreas.Add((MonitoredArea)areasOfConfig[index]);
                        else
                        {
                            bool isSetAtRemovedPosition = false;
                            for (int lIndex = 0; lIndex < CurrentConfig.MonitoredAreas.Count; lIndex++)
                            {
                                var bounds = CurrentConfig.MonitoredAreas[lIndex].Bounds;
                                if (bounds.Width == 0 && bounds.Height == 0)
                                {
                                    CurrentConfig.MonitoredAreas[lIndex] = (MonitoredArea)areasOfConfig[index];
                                    isSetAtRemovedPosition = true;
                                    break;
                                }
                            }
                            if (!isSetAtRemovedPosition)
                                CurrentConfig.MonitoredAreas[index - 1] = (MonitoredArea)areasOfConfig[index];
                        }
                    }

                    // When a setting is shared, this area's slider value is converted into every
                    // area's own range, so areas with different ranges get the same percentage.
                    if (CurrentConfig.IsSensitivityShared)
                        foreach (MonitoredArea ma in CurrentConfig.MonitoredAreas)
                            ma.Sensitivity = new ScaleValue(ma.SensitivityMin, ma.SensitivityMax, 0, 100).ReverseScale(sensorValue);
                    if (CurrentConfig.IsThresholdShared)
                        foreach (MonitoredArea ma in CurrentConfig.MonitoredAreas)
                            ma.Threshold = new ScaleValue(ma.ThresholdMin, ma.ThresholdMax, 0, 100).ReverseScale(thresholdValue);
                    if (CurrentConfig.IsAlarmDelayShared)
                        foreach (MonitoredArea ma in CurrentConfig.MonitoredAreas)
                            ma.AlarmDelay = alarmDelayValue;
                    MonitoredArea area = (MonitoredArea)areasOfConfig[index];

                    area.Sensitivity = new ScaleValue(area.SensitivityMin, area.SensitivityMax, 0, 100).ReverseScale(sensorValue);
                    area.Threshold = new ScaleValue(area.ThresholdMin, area.ThresholdMax, 0, 100).ReverseScale(thresholdValue);
                    area.AlarmDelay = alarmDelayValue;
                    area.IsEnabled = isChecked;
                    //Convert from BorderControl coordinates to Min/MaxBoundary coordinates
                    BorderControl curBorder = (BorderControl)borderControls[index];
                    // Clipping comes first so the saved rectangle never goes past the video panel.
                    // With a coefficient of 16, a border at Left 32 and Width 80 becomes column 2
                    // and width 5.
                    CutBorder(curBorder);
                    area.Bounds = new Rectangle(
                        new Point(Convert.ToInt32(curBorder.Left / widthCoefficient),
                                  Convert.ToInt32(curBorder.Top / heightCoefficient)),
                         new Size(Convert.ToInt32(curBorder.Width / widthCoefficient),
                                  Convert.ToInt32(curBorder.Height / heightCoefficient)));
                }

            }

            #region Schedule
            foreach (Control control in weeklyGroupBox.Controls)
            {
                // The day number is the last character of the control name, so "dTPEnd_3" gives 3.
                // Every control in weeklyGroupBox must end in a digit, or Convert.ToInt32 throws.
                int suffixIndex = Convert.ToInt32(control.Name.Substring(control.Name.Length - 1));
                if (control is CheckBox)
                    CurrentConfig.SetScheduleDayUsed(suffixIndex, ((CheckBox)control).Checked);
                else if (control is DateTimePicker && control.Name.Contains("Beg"))
                    CurrentConfig.SetScheduleDayBegTime(suffixIndex, ((DateTimePicker)control).Value);
                else if (control is DateTimePicker && control.Name.Contains("End"))
                {
                    DateTime time = ((DateTimePicker)control).Value;
                    // Only an end of 23:59 keeps 59 seconds, so it is saved as 23:59:59 and
                    // reaches the end of the day; any other end, such as 18:30, is saved with 0
                    // seconds.
                    int second = time.Hour == 23 && time.Minute == 59 ? 59 : 0;
                    time = new DateTime(time.Year, time.Month, time.Day, time.Hour, time.Minute, second, 0);
                    CurrentConfig.SetScheduleDayEndTime(suffixIndex, time);
                }
            }
            #endregion Schedule

            // The selected state is stored in the config, then the selector is reset to Off.
            CurrentConfig.State = detectorState1.CurrentState;
            detectorState1.CurrentState = MotionDetectorState.Off;
        }

        /// <summary>
        /// If AcceptChange throws, the exception is published and the dialog stays open with no
        /// DialogResult set.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                AcceptChange();
                DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Closes without calling AcceptChange, so edits stay out of the configs. Earlier tab
        /// switches have already saved their configs, though.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                DialogResult = DialogResult.Cancel;
                this.Close();
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }
        }
        #endregion

        /// <summary>
        /// Finds the area number by comparing the sender's parent with each registered group box.
        /// Checking creates a border and enables the area's inputs; if no border can be placed, the
        /// box is unchecked again. Unchecking zeroes and disables the inputs and removes the
        /// border.
        /// </summary>
        private void checkBoxArea_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox checkBox = (CheckBox)sender;
                int groupNum = 0;
                foreach (DictionaryEntry entry in groupsOnForm)
                {
                    if (entry.Value == checkBox.Parent)
                    {
                        groupNum = (int)entry.Key;
                        break;
                    }
                }

                if (checkBox.Checked)
                {
                    if (CreateBorderControl(groupNum))
                    {
                        // Defaults for a newly checked area: sensitivity 70, threshold 10, no
                        // alarm delay.
                        int sensitivityValue = 70;
                        int thresholdValue = 10;
                        decimal alarmDelayValue = 0;
                        if (!isInitMode && CurrentConfig != null)
                        {
                            // With any shared setting, values are taken from enabled controls in
                            // other areas. The last enabled control met in the Hashtable's
                            // enumeration wins, and that order is not sorted by key.
                            if (CurrentConfig.IsAlarmDelayShared || CurrentConfig.IsSensitivityShared || CurrentConfig.IsThresholdShared)
                            {
                                if (borderControls.Count > 0)
                                {
                                    //take shared values from other group boxes
                                    foreach (int index in groupsOnForm.Keys)
                                    {
                                        if (index != groupNum)
                                        {
                                            foreach (Control control in ((GroupBox)groupsOnForm[index]).Controls)
                                            {
                                                TrackBar track = control as TrackBar;
                                                if (track != null)
                                                {
                                                    if (track.Name.Contains("trackBar1") && track.Enabled)
                                                        sensitivityValue = track.Value;
                                                    else if (track.Name.Contains("trackBar2") && track.Enabled)
                                                        thresholdValue = track.Value;
                                                }
                                                else if (control is NumericUpDown && ((NumericUpDown)control).Enabled)
                                                    alarmDelayValue = ((NumericUpDown)control).Value;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        foreach (Control control in checkBox.Parent.Controls)
                            control.Enabled = true;

                        // The checkbox sits in groupBox1, which sits in the MotionAreaControl,
                        // hence Parent.Parent.
                        MotionAreaControl areaControl = checkBox.Parent.Parent as MotionAreaControl;
                        // The threshold slider stays disabled when the config has no threshold,
                        // and its value is then left alone.
                        areaControl.trackBar2.Enabled = CurrentConfig.IsThresholdEnabled;
                        if (!isInitMode)
                        {
                            // Values are set with isProgrammSet raised, so the new area neither
                            // snaps them nor pushes them to the others. In init mode InitControls
                            // sets the values itself.
                            isProgrammSet = true;
                            areaControl.Enabled = true;
                            areaControl.trackBar1.Value = sensitivityValue;
                            areaControl.numericUpDown1.Value = alarmDelayValue;
                            if (areaControl.trackBar2.Enabled)
                                areaControl.trackBar2.Value = thresholdValue;
                            isProgrammSet = false;
                        }
                    }
                    else
                    {
                        // Unchecking runs this handler again, through the unchecked branch, before
                        // returning.
                        checkBox.Checked = false;
                        return;
                    }
                }
                else
                {
                    // Resets are done with isProgrammSet raised, so setting 0 on a shared slider
                    // is not copied to the other areas.
                    isProgrammSet = true;
                    MotionAreaControl areaControl = checkBox.Parent.Parent as MotionAreaControl;
                    areaControl.numericUpDown1.Enabled = false;
                    areaControl.numericUpDown1.Value = areaControl.numericUpDown1.Minimum;
                    areaControl.trackBar1.Enabled = false;
                    areaControl.trackBar1.Value = 0;
                    areaControl.trackBar2.Enabled = false;
                    areaControl.trackBar2.Value = 0;
                    isProgrammSet = false;

                    if (borderControls.ContainsKey(groupNum))
                    {
                        ((BorderControl)borderControls[groupNum]).MovedHandlers -= new MovedHandler(borderControl_MovedHandler);
                        PlayPanel.Controls.Remove((BorderControl)borderControls[groupNum]);
                        borderControls.Remove(groupNum);
                    }
                }
            }
            catch (Exception exc) { ExceptionManager.Publish(exc); }
        }

        #region (private methods)
        public int MinBorderWidth
        {
            // A value below 30 reads back as 30: setting 10 gives 30, setting 50 gives 50.
            get { return Math.Max(DefaultMinBorderWidth, _MinBorderWidth); }
            set { _MinBorderWidth = value; }
        }
        public int MinBorderHeight
        {
            get { return Math.Max(DefaultMinBorderHeight, _MinBorderHeight); }
            set { _MinBorderHeight = value; }
        }
        public Size MinBorderSize
        {
            get { return new Size(MinBorderWidth, MinBorderHeight); }
            set
            {
                MinBorderWidth = value.Width;
                MinBorderHeight = value.Height;
            }
        }
        /// <summary>
        /// Returns false when an edge being dragged comes within BoundWidth of the panel's display
        /// edge. Only edges flagged as moving are checked, so a border that is merely moved in from
        /// outside is not rejected here.
        /// </summary>
        private bool CheckBorder(BorderControl border)
        {
            bool resultFlag = true;
            if (border.IsDownBoundMoved || border.IsRightLowerAngleMoved)
                if (border.Bottom > PlayPanel.DisplayRectangle.Bottom - border.BoundWidth)
                    resultFlag = false;
            if (border.IsRightBoundMoved || border.IsRightLowerAngleMoved)
                if (border.Right > PlayPanel.DisplayRectangle.Right - border.BoundWidth)
                    resultFlag = false;
            if (border.IsLeftBoundMoved)
                if (border.Left - border.BoundWidth < 0)
                    resultFlag = false;
            if (border.IsTopMoved)
                if (border.Top - border.BoundWidth < 0)
                    resultFlag = false;

            return resultFlag;
        }

        /// <summary>
        /// Clips a border to the panel's display rectangle. A negative Left or Top is moved to
        /// zero.
        /// </summary>
        private void CutBorder(BorderControl border)
        {
            // Moving a negative Left or Top to zero keeps the size, so the opposite edge shifts by
            // the same amount.
            if (border.Bottom > PlayPanel.DisplayRectangle.Bottom)
                border.Height = PlayPanel.DisplayRectangle.Bottom - border.Top;
            if (border.Right > PlayPanel.DisplayRectangle.Right)
                border.Width = PlayPanel.DisplayRectangle.Right - border.Left;
            if (border.Left < 0)
                border.Location = new Point(0, border.Location.Y);
            if (border.Top < 0)
                border.Location = new Point(border.Location.X, 0);
        }

        /// <summary>
        /// Places a border for an area and records it under the area's number, returning false if
        /// no place was found. In init mode, a stored area's grid rectangle is scaled to pixels. A
        /// new area starts at the top-left, covering the whole panel when no other area has size,
        /// or else a small square.
        /// </summary>
        private bool CreateBorderControl(int groupNum)
        {
            bool resultFlag = true;
            int boundWidth = 2;
            Point location;
            Size size;

            if(isInitMode && areasOfConfig.ContainsKey(groupNum))
            {
                MonitoredArea area = (MonitoredArea)areasOfConfig[groupNum];
                location = new Point(Convert.ToInt32(area.Bounds.Left * widthCoefficient), Convert.ToInt32(area.Bounds.Top * heightCoefficient));
                // An area reaching the last column or row is stretched to the panel edge, so
                // rounding of the coefficient never leaves a gap on the right or bottom.
                int width = area.Bounds.Right == CurrentConfig.MonitoredColumnCount ?
                  PlayPanel.DisplayRectangle.Width - location.X :  Convert.ToInt32(area.Bounds.Width * widthCoefficient);
                int height = area.Bounds.Bottom == CurrentConfig.MonitoredRowCount ?
                  PlayPanel.DisplayRectangle.Height - location.Y : Convert.ToInt32(area.Bounds.Height * heightCoefficient);
                size = new Size(width, height);
            }
            else
            {
                location = new Point(0, 0);
                if (!IsAreaEmpty())
                {
                    // A new area is two grid steps per side or the minimum border size, whichever
                    // is larger; with a step of 16 and a minimum of 30 that is 32x32.
                    int width = Math.Max(widthIncrement * 2, MinBorderWidth);
                    int height = Math.Max(heightIncrement * 2, MinBorderHeight);
                    size = new Size(width, height);
                }
                else
                    size = new Size(PlayPanel.DisplayRectangle.Width, PlayPanel.DisplayRectangle.Height);

                // When areas may not overlap, the start point steps right by widthIncrement. When
                // the next step would leave the panel, it goes back to x = 0 one row lower. If no
                // row is left, a warning is shown and no border is made.
                if (borderControls.Count > 0 && !CurrentConfig.IsAreaIntersectPossible)
                {
                    bool isIntersect = true;
                    while (isIntersect)
                    {
                        isIntersect = IsBoderIntersect(null, new Rectangle(location, size));
                        if (isIntersect)
                        {
                            if (location.X + size.Width + widthIncrement <= PlayPanel.Width)
                                location = new Point(location.X + widthIncrement, location.Y);
                            else if (location.Y + size.Height + heightIncrement <= PlayPanel.Height)
                                location = new Point(0, location.Y + heightIncrement);
                            else
                            {
                                MessageBox.Show(this, Messages.OnAreaBorderIntersect, Messages.WarningTitle, MessageBoxButtons.OK);
                                resultFlag = false;
                                break;
                            }
                        }
                    }
                }
            }

            if (resultFlag)
            {
                BorderControl borderControl = new BorderControl(location, size, widthIncrement, heightIncrement);
                borderControl.BoundWidth = boundWidth;
                borderControl.TitleHeight = 0;
                borderControl.TitleText = groupNum.ToString();
                // Each border takes the colour given to its area number by InizializeAreaGroups.
                borderControl.BoundColor = (Color)borderControlsColors[groupNum];
                borderControl.MinimumSize = CurrentConfig.MinimumAreaSize;
                PlayPanel.Controls.Add(borderControl);
                if (borderControlsColors.Contains(groupNum))
                    borderControls[groupNum] = borderControl;
                else
                    borderControls.Add(groupNum, borderControl);
                borderControl.MovedHandlers += new
                  MovedHandler(this.borderControl_MovedHandler);
            }

            return resultFlag;
        }

        /// <summary>
        /// Decides whether a drag may go ahead by setting e.Effect. Move allows it; None refuses it
        /// when overlapping is forbidden and the proposed rectangle touches another border, or when
        /// CheckBorder fails.
        /// </summary>
        private void borderControl_MovedHandler(object sender, Rectangle assumedRectangle, DragEventArgs e)
        {
            try
            {
                BorderControl border = (BorderControl)sender;
                if (!CurrentConfig.IsAreaIntersectPossible && borderControls.Count > 1 && IsBoderIntersect(border, assumedRectangle))
                {
                    e.Effect = DragDropEffects.None;                    
                    return;
                }
                if (!CheckBorder(border))
                {
                    e.Effect = DragDropEffects.None;
                }
                else
                {
                    e.Effect = DragDropEffects.Move;
                }
            }
            catch (Exception exc) { ExceptionManager.Publish(exc); }
        }

        /// <summary>
        /// Tests a rectangle against every border except curBorder; passing null tests against all
        /// of them. Each border is widened by half BoundWidth on every side. With BoundWidth 2, a
        /// border at (10,10) sized 50x40 is tested as (9,9) sized 52x42.
        /// </summary>
        private bool IsBoderIntersect(BorderControl curBorder, Rectangle assumedRectangle)
        {
            bool isIntersect = false;
            foreach (BorderControl borderControl in borderControls.Values)
            {
                Point location = new Point(borderControl.Location.X - borderControl.BoundWidth / 2, borderControl.Location.Y - borderControl.BoundWidth / 2);
                Size size = new Size(borderControl.Width + borderControl.BoundWidth, borderControl.Height + borderControl.BoundWidth);
                if (curBorder == null || borderControl != curBorder)
                {
                    if (assumedRectangle.IntersectsWith(new Rectangle(location, size)))
                    {
                        isIntersect = true;
                        break;
                    }
                }
            }
            return isIntersect;
        }

        /// <summary>
        /// Returns false as soon as any border has a non-zero width or height once converted to
        /// grid units. Area numbers with no border give null from the Hashtable and are skipped.
        /// </summary>
        private bool IsAreaEmpty()
        {
            for (int index = groupsOnForm.Count; index > 0; index--)
            {
                BorderControl border = (BorderControl)borderControls[index];
                if (border != null)
                {
                    Rectangle bounds = new Rectangle(new Point(Convert.ToInt32(border.Left / widthCoefficient),
                                       Convert.ToInt32(border.Top / heightCoefficient)),
                                       new Size(Convert.ToInt32(border.Width / widthCoefficient),
                                                Convert.ToInt32(border.Height / heightCoefficient)));

                    if (bounds.Width > 0 || bounds.Height > 0)
                        return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removing "checkBox" from the name leaves the suffix: "checkBox_3" gives "_3", which
        /// enables or disables dTPBeg_3 and dTPEnd_3.
        /// </summary>
        private void checkBoxDay_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                CheckBox checkBox = (CheckBox)sender;
                string suffix = checkBox.Name.Replace("checkBox", "");
                foreach (Control control in weeklyGroupBox.Controls)
                {
                    if (control != checkBox && control.Name.Contains(suffix))
                        control.Enabled = checkBox.Checked;
                }
            }
            catch (Exception exc) { ExceptionManager.Publish(exc); }
        }

        /// <summary>
        /// When alarm delay is shared, a user change is copied to every other checked area.
        /// isProgrammSet stops those copies from copying again.
        /// </summary>
        private void numericUpDownAlarmDelay_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (isProgrammSet) return;
                NumericUpDown upDown = (NumericUpDown)sender;

                if (CurrentConfig.IsAlarmDelayShared)
                {
                    //Update value without numericUpDown_ValueChanged event call
                    isProgrammSet = true;
                    //update value to similar NumericUpDown for all group boxes
                    foreach (int index in groupsOnForm.Keys)
                    {
                        if (borderControls.ContainsKey(index) && groupsOnForm[index] != upDown.Parent)
                        {
                            foreach (Control control in ((GroupBox)groupsOnForm[index]).Controls)
                            {
                                if (control is NumericUpDown)
                                    ((NumericUpDown)control).Value = upDown.Value;
                            }
                        }
                    }
                    isProgrammSet = false;
                }
            }
            catch (Exception exc) { ExceptionManager.Publish(exc); }
        }

        /// <summary>
        /// Keeps each day's begin strictly before its end, comparing only hour and minute on a
        /// fixed date. A begin at or after the end is set one minute before the end. An end at or
        /// before the begin is set one minute after it. With end 08:00, a begin of 08:00 becomes
        /// 07:59. The changed value raises this handler again, and that call finds the times in
        /// order.
        /// </summary>
        private void scheduleBegEnd_ValueChanged(object sender, EventArgs e)
        {
            try
            {
                if (isInitMode) return;
                DateTimePicker dtpControl = (DateTimePicker)sender;
                bool isBeg = dtpControl.Name.Contains("Beg");
                string suffix = dtpControl.Name.Replace(isBeg ? "dTPBeg" : "dTPEnd", "");
                DateTime currentTime = new DateTime(2000, 1, 1, dtpControl.Value.Hour, dtpControl.Value.Minute, 1);
                foreach (Control control in weeklyGroupBox.Controls)
                {
                    if (control != dtpControl && control is DateTimePicker && control.Name.Contains(suffix))
                    {
                        DateTimePicker dtp = (DateTimePicker)control;
                        DateTime necessaryTime = new DateTime(2000, 1, 1, dtp.Value.Hour, dtp.Value.Minute, 1);
                        if (isBeg && necessaryTime <= currentTime)
                        {
                            dtpControl.Value = dtp.Value.AddMinutes(-1);
                            break;
                        }
                        else if (!isBeg && currentTime <= necessaryTime)
                        {
                            dtpControl.Value = dtp.Value.AddMinutes(1);
                            break;
                        }
                        // Each day has only one other picker, so checking stops at the first
                        // match.
                        break;
                    }
                }
            }
            catch (Exception exc) { ExceptionManager.Publish(exc); }
        }

        #endregion

        /// <summary>
        /// Updates border controls on form
        /// </summary>
        public void UpdateBorders()
        {
            // Returns at once when a close is pending. Otherwise it marks a run in progress, so
            // OnClosing defers closing, then collects and re-adds the borders on the UI thread.
            // When it finishes it closes the form if a close arrived meanwhile.
            lock (closeSync)
            {
                if (isClosePending) return;
                isInvokePerform = true;
            }

            List<Control> borders = new List<Control>();
            // Control.Invoke blocks until the UI thread has run the delegate, so borders is filled
            // before the next call uses it.
            PlayPanel.Invoke(new Action(() =>
            {
                foreach (Control control in PlayPanel.Controls)
                {
                    if (control is BorderControl)
                        borders.Add(control);
                }
            }));

            PlayPanel.Invoke(new AddControlHandler(AddControlMethod), borders);

            bool closeNow;
            lock (closeSync)
            {
                isInvokePerform = false;
                closeNow = isClosePending;
            }
            if (closeNow)
                this.BeginInvoke(new Action(this.Close));
        }

        /// <summary>
        /// Re-adding each border moves it to the end of the panel's controls, and BringToFront
        /// draws it above the video. The panel is then refreshed and the current config reloaded.
        /// </summary>
        private void AddControlMethod(List<Control> borders)
        {
            foreach (Control control in borders)
            {
                PlayPanel.Controls.Remove(control);
                PlayPanel.Controls.Add(control);
                control.BringToFront();
            }
            PlayPanel.Refresh();
            InitControls();
        }

        private void CreateAreas(int count)
        {
            // The old panels are copied to a list first so they can be disposed after Clear has
            // removed them all.
            List<Control> oldAreas = panelAreas.Controls.Cast<Control>().ToList();
            panelAreas.Controls.Clear();
            foreach (Control oldArea in oldAreas)
                oldArea.Dispose();

            for (int i = 0; i < count; i++)
            {
                MotionAreaControl maControl = new MotionAreaControl();
                // Panels are stacked top to bottom, each placed one control height below the one
                // before.
                maControl.Location = new Point(0, i * maControl.Height);
                panelAreas.Controls.Add(maControl);
            }
        }

        #region ConfigForm events
        /// <summary>
        /// If UpdateBorders is in the middle of its work, the close is cancelled, the form is
        /// disabled and the close is marked pending for UpdateBorders to finish. A close that finds
        /// the mark already set goes ahead.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            bool defer;
            lock (closeSync)
            {
                defer = !isClosePending && isInvokePerform;
                if (defer)
                    isClosePending = true;
            }
            if (defer)
            {
                this.Enabled = false;
                e.Cancel = true;
            }
            else
            {
                detectorsTabControl.SelectedIndexChanged -= new EventHandler(detectorsTabControl_SelectedIndexChanged);
                base.OnClosing(e);
            }
        }

        /// <summary>
        /// Builds the area panels for the first config and adds one tab per config. The tab handler
        /// is attached only after the pages exist, so adding them does not save or reload anything.
        /// </summary>
        private void ConfigForm_Load(object sender, EventArgs e)
        {
            try
            {
                InizializeAreaGroups();

                detectorsTabControl.Location = new Point(0, 0);
                detectorsTabControl.Size = new Size(this.Width, 20);
                this.Controls.Add(detectorsTabControl);
                for (int i = 0; i < ConfigList.Count; i++)
                {
                    TabPage page = new TabPage(Messages.Detector + " " + (i + 1).ToString());
                    detectorsTabControl.TabPages.Add(page);
                }
                detectorsTabControl.SelectedIndexChanged += new EventHandler(detectorsTabControl_SelectedIndexChanged);
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }
        }

        /// <summary>
        /// Saves the config being left before changing the index, then rebuilds the area panels for
        /// the new config. borderControls is cleared before InitControls so no entry points at a
        /// border from the old config.
        /// </summary>
        private void detectorsTabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                //Save Current config
                AcceptChange();

                currentConfigIndex = detectorsTabControl.SelectedIndex;
                InizializeAreaGroups();

                borderControls.Clear();
                sharedToolTip.RemoveAll();
                InitControls();
            }
            catch (Exception exc) { ExceptionManager.Publish(exc); }
        }

        /// <summary>
        /// When the user turns the detector Off, the first area is checked if none is. Every
        /// enabled day is checked if no enabled day is. Changes made during init mode are ignored.
        /// </summary>
        private void detectorState1_MotionDetectorStateChange(object sender, MotionDetectorState state)
        {
            if (isInitMode) return;

            if (state == MotionDetectorState.Off)
            {
                List<MotionAreaControl> areaList = panelAreas.Controls.OfType<MotionAreaControl>().ToList();
                if (areaList.Count > 0)
                    if (!areaList.Any(x => x.checkBox1.Checked))
                        areaList[0].checkBox1.Checked = true;

                List<CheckBox> scheduleDayList = weeklyGroupBox.Controls.OfType<CheckBox>().Where(x => x.Enabled).ToList();
                if (!scheduleDayList.Any(x => x.Checked))
                    scheduleDayList.ForEach(x => x.Checked = true);
            }
        }
        #endregion ConfigForm events
    }
}
