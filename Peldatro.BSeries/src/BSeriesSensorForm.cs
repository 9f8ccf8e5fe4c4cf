/*
 * A dialog that edits one input pin at a time inside a PinOptions, showing only the control groups
 * that the SensorOptionsStandart object reports as supported. Both objects must be supplied, by
 * the constructor or the properties, before the form loads, because Load throws without them.
 * loadSensorOptions copies the selected pin into the controls with initMode raised, so the change
 * handlers do not write back. After that, each handler writes its edit straight into the pin and
 * enables the default button. Picking another sensor number reloads the controls for that pin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using OEMResources;
using VideoSource;
using ScheduleElement = VideoSource.ScheduleElement;
using Peldatro.Camera;
using Peldatro.BSeries.Support;

namespace Peldatro.BSeries
{
    internal partial class BSeriesSensorForm : Form
    {
        #region Properties

        /// <summary>
        /// True only while loadSensorOptions fills controls. Every change handler returns early on
        /// it, so setting Checked, Value or SelectedItem from code neither writes into the pin nor
        /// enables the default button.
        /// </summary>
        private bool initMode = false;

        /// <summary>
        /// Set at the end of Load and cleared on FormClosed. While it is set, both public setters
        /// discard assignments, so the objects behind the controls cannot be swapped mid-session.
        /// </summary>
        private bool isFormLoad = false;

        /// <summary>
        /// Pins are indexed by _curConfigIdx. Handlers that touch B-series fields cast the pin to
        /// BSeriesInputPin.
        /// </summary>
        private PinOptions sensorConfig = null;

        public PinOptions SensorConfig
        {
            get
            {
                return sensorConfig;
            }
            set
            {
                if (!this.isFormLoad)
                    sensorConfig = value;
            }
        }

        /// <summary>
        /// Supplies the support flags, ranges and default values that decide what is shown and what
        /// the default button restores.
        /// </summary>
        private SensorOptionsStandart sensorOptionsSupport = null;

        public SensorOptionsStandart SensorOptionsSupport
        {
            get
            {
                return sensorOptionsSupport;
            }
            set
            {
                if (!this.isFormLoad)
                    sensorOptionsSupport = value;
            }
        }

        #endregion Properties

        #region Constructors

        public BSeriesSensorForm()
        {
            InitializeComponent();

            this.Icon = Items.FormIcon;
        }

        /// <summary>
        /// Chains to the parameterless constructor first, so the controls exist before the fields
        /// are stored.
        /// </summary>
        public BSeriesSensorForm(PinOptions sensorConfig, SensorOptionsStandart sensorOptionsSupport)
            : this()
        {
            this.sensorConfig = sensorConfig;
            this.sensorOptionsSupport = sensorOptionsSupport;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Builds a schedule row named "day" plus the index, as wide as the sensor-number panel. It
        /// subscribes to the day's three change events, so any schedule edit enables the default
        /// button.
        /// </summary>
        private ScheduleElementBox createSchedule(ScheduleElement value, int indexControl)
        {
            ScheduleElementBox sedb = new ScheduleElementBox()
            {
                Name = "day" + indexControl.ToString(),
                Size = new System.Drawing.Size(pSensorNum.Width, 26),
                TabIndex = indexControl,
                Day = value
            };
            sedb.Day.ActiveChanged += scheduleChanged;
            sedb.Day.StartChanged += scheduleChanged;
            sedb.Day.FinishChanged += scheduleChanged;
            return sedb;
        }
        /// <summary>
        /// Reuses an existing row for a day of the newly selected pin, resizing it and subscribing
        /// to that day's events.
        /// </summary>
        private void fillShedule(ScheduleElementBox control, ScheduleElement value)
        {
            control.Size = new System.Drawing.Size(pSensorNum.Width, 26);
            control.Day = value;
            control.Day.ActiveChanged += scheduleChanged;
            control.Day.StartChanged += scheduleChanged;
            control.Day.FinishChanged += scheduleChanged;
        }

        /// <summary>
        /// Index of the pin being edited. It stays 0 unless the sensor-number combo selects
        /// another.
        /// </summary>
        private int _curConfigIdx = 0;
        /// <summary>
        /// Each group's visibility follows its support flag, and values are copied only for
        /// supported groups.
        /// </summary>
        private void loadSensorOptions()
        {
            try
            {
                initMode = true;

                BSeriesInputPin pin = (BSeriesInputPin)sensorConfig.Pins[_curConfigIdx];
                this.sensorOnPanel.Visible = this.sensorOptionsSupport.SensorOnSupported;
                if (this.sensorOptionsSupport.SensorOnSupported)
                {
                    this.sensorOnCheckBox.Checked = pin.Enabled;
                }

                this.sensorTypePanel.Visible = sensorOptionsSupport.SensorTypeSupported;
                if (sensorOptionsSupport.SensorTypeSupported)
                {
                    this.sensorTypeComboBox.Items.Clear();
                    // The available types arrive as one semicolon-separated string, so "A;B" gives
                    // two items. The pin's NormalState name then selects the matching item, which
                    // sensorTypeComboBox_SelectedIndexChanged maps back through the same GetName
                    // text.
                    String[] sensorTypesAvailable = sensorOptionsSupport.SensorTypeAvailable.Split(new char[] { ';' });
                    this.sensorTypeComboBox.Items.AddRange(sensorTypesAvailable);
                    this.sensorTypeComboBox.SelectedItem = pin.NormalState.GetName();
                }

                this.scheduleGroupBox.Visible = sensorOptionsSupport.DailyScheduleSupported;
                if (this.sensorOptionsSupport.DailyScheduleSupported)
                {
                    int index = 0;
                    if (pin.DailySchedule != null)
                    {
                        for (int i = 0; i < pin.DailySchedule.Count; i++)
                        {
                            // If one day fails, it is swallowed and index is not advanced, so the
                            // next day takes its slot.
                            try
                            {
                                ScheduleElement day = pin.DailySchedule[i];

                                // Rows are appended only while there are fewer than this pin's
                                // days; otherwise the row at the same index is refilled. With 7
                                // days, the first load adds rows 0–6 and a later pin switch
                                // refills them.
                                if (this.scheduleFLP.Controls.Count < pin.DailySchedule.Count)
                                {
                                    this.scheduleFLP.Controls.Add(createSchedule(day, index));
                                }
                                else
                                {
                                    fillShedule((ScheduleElementBox)this.scheduleFLP.Controls[index], day);
                                }

                                index++;
                            }
                            catch
                            {
                                
                            }
                           
                        }
                    }
                    // Overrides the support flag: with a null or empty schedule, index stays 0 and
                    // the group is hidden.
                    this.scheduleGroupBox.Visible = index != 0;
                }

                this.programSensorDelayPanel.Visible = sensorOptionsSupport.ProgramDelaySupported;
                if (this.sensorOptionsSupport.ProgramDelaySupported)
                {
                    this.programSensorDelayNUD.Minimum = this.sensorOptionsSupport.ProgramDelayMin;
                    this.programSensorDelayNUD.Maximum = this.sensorOptionsSupport.ProgramDelayMax;
                    // The pin value is clamped into the device range after Minimum and Maximum are
                    // set, because NumericUpDown throws for a Value outside them. With range
                    // 1–1000, a stored 0 shows as 1 and 1500 as 1000.
                    if (this.programSensorDelayNUD.Minimum > pin.ProgramSensorDelay)
                    {
                        this.programSensorDelayNUD.Value = this.programSensorDelayNUD.Minimum;
                    }
                    else if (this.programSensorDelayNUD.Maximum < pin.ProgramSensorDelay)
                    {
                        this.programSensorDelayNUD.Value = this.programSensorDelayNUD.Maximum;
                    }
                    else
                    {
                        this.programSensorDelayNUD.Value = pin.ProgramSensorDelay;
                    }
                }

                this.alarmOutputPanel.Visible = this.sensorOptionsSupport.AlarmLinkage.OutputSwitchSupported;
                if (this.sensorOptionsSupport.AlarmLinkage.OutputSwitchSupported)
                {
                    this.alarmOutputOnCheckBox.Checked = pin.AlarmLinkage.OutputSwitch;
                    // Without duration support, the duration control keeps its previous range and
                    // value.
                    if (this.sensorOptionsSupport.AlarmLinkage.OutputDurationSupported)
                    {
                        this.alarmOutputDurationNUD.Minimum = this.sensorOptionsSupport.AlarmLinkage.OutputDurationMin;
                        this.alarmOutputDurationNUD.Maximum = this.sensorOptionsSupport.AlarmLinkage.OutputDurationMax;
                        if (this.alarmOutputDurationNUD.Minimum > pin.AlarmLinkage.OutputDuration)
                        {
                            this.alarmOutputDurationNUD.Value = this.alarmOutputDurationNUD.Minimum;
                        }
                        else if (this.alarmOutputDurationNUD.Maximum < pin.AlarmLinkage.OutputDuration)
                        {
                            this.alarmOutputDurationNUD.Value = this.alarmOutputDurationNUD.Maximum;
                        }
                        else
                        {
                            this.alarmOutputDurationNUD.Value = pin.AlarmLinkage.OutputDuration;
                        }
                    }
                }

                // The alarm group holds only the output panel, so it is shown exactly when output
                // switching is supported.
                this.alarmActionsGroupBox.Visible = this.sensorOptionsSupport.AlarmLinkage.OutputSwitchSupported;

                initMode = false;
            }
            catch (Exception exc)
            {
                // The exception is published, not thrown, so the form still opens with whatever
                // was filled before the failure.
                ExceptionManager.Publish(exc);
            }
        }

        #endregion Methods

        #region EventHandlers

        /// <summary>
        /// Validates both objects and fills the sensor selector when there are several pins, then
        /// loads the controls.
        /// </summary>
        private void BSeriesSensorForm_Load(object sender, EventArgs e)
        {
            if (this.sensorConfig == null) throw new ArgumentNullException("SensorConfig");
            if (this.sensorOptionsSupport == null) throw new ArgumentNullException("SensorOptionsSupport");
            // With 3 pins, the items are 1, 2 and 3, matching indexes 0–2. Setting SelectedIndex
            // to 0 raises SelectedIndexChanged, which already loads pin 0, so loadSensorOptions
            // runs a second time below and refills the same rows. With one pin the selector is
            // left as designed and index 0 is used.
            if(sensorConfig.Pins.Count>1)
            {
                pSensorNum.Visible = true;
                for(int i=1;i<=sensorConfig.Pins.Count;i++)
                {
                    cbSensorNum.Items.Add(i);
                }
                cbSensorNum.SelectedIndex = 0;
            }
            
            this.loadSensorOptions();

            // Set last, so the setters still accept values until loading has finished.
            this.isFormLoad = true;
        }

        private void BSeriesSensorForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Clearing it lets the same form instance be given new objects and shown again.
            this.isFormLoad = false;
        }

        /// <summary>
        /// Takes only a sender to match the schedule element events. The edit itself lives in the
        /// ScheduleElement shared with the pin.
        /// </summary>
        private void scheduleChanged(object sender)
        {
            this.defaultButton.Enabled = true;
        }

        private void sensorOnCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.initMode) return;

            this.sensorConfig.Pins[_curConfigIdx].Enabled = this.sensorOnCheckBox.Checked;
            this.defaultButton.Enabled = true;
        }

        private void sensorTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.initMode) return;

            // Finds the enum value whose GetName text equals the selected item. If none matches,
            // the pin keeps its state but the default button is still enabled.
            Array sensorTypeValues = Enum.GetValues(typeof(Peldatro.Camera.PinNormalState));
            foreach (Peldatro.Camera.PinNormalState sensorTypeValue in sensorTypeValues)
            {
                if (sensorTypeValue.GetName() == this.sensorTypeComboBox.SelectedItem.ToString())
                {
                    this.sensorConfig.Pins[_curConfigIdx].NormalState = sensorTypeValue;
                    break;
                }
            }
            this.defaultButton.Enabled = true;
        }

        /// <summary>
        /// Truncates the decimal value to int. Only a BSeriesInputPin carries ProgramSensorDelay,
        /// hence the cast.
        /// </summary>
        private void programSensorDelayNUD_ValueChanged(object sender, EventArgs e)
        {
            if (this.initMode) return;

            ((BSeriesInputPin)this.sensorConfig.Pins[_curConfigIdx]).ProgramSensorDelay = (int)this.programSensorDelayNUD.Value;
            this.defaultButton.Enabled = true;
        }

        private void alarmOutputOnCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.initMode) return;

            ((BSeriesInputPin)this.sensorConfig.Pins[_curConfigIdx]).AlarmLinkage.OutputSwitch = this.alarmOutputOnCheckBox.Checked;
            this.defaultButton.Enabled = true;
        }

        private void alarmOutputDurationNUD_ValueChanged(object sender, EventArgs e)
        {
            if (this.initMode) return;

            ((BSeriesInputPin)this.sensorConfig.Pins[_curConfigIdx]).AlarmLinkage.OutputDuration = (int)this.alarmOutputDurationNUD.Value;
            this.defaultButton.Enabled = true;
        }

        /// <summary>
        /// Sets the controls to the defaults. Because initMode is false, every control whose value
        /// actually changes fires its handler and writes the default into the current pin.
        /// </summary>
        private void defaultButton_Click(object sender, EventArgs e)
        {
            if (this.sensorOptionsSupport.SensorOnSupported)
            {
                this.sensorOnCheckBox.Checked = this.sensorOptionsSupport.SensorOnDefault;
            }

            if (this.sensorOptionsSupport.SensorTypeSupported)
            {
                // The default is an index into the items built from SensorTypeAvailable, not an
                // enum value.
                this.sensorTypeComboBox.SelectedIndex = this.sensorOptionsSupport.SensorTypeDefault;
            }

            if (this.sensorOptionsSupport.DailyScheduleSupported)
            {
                foreach (ScheduleElement day in this.sensorOptionsSupport.DailyScheduleDefault)
                {
                    foreach (Control schedule in this.scheduleFLP.Controls)
                    {
                        if (schedule is ScheduleElementBox)
                        {
                            ScheduleElementBox scheduleBox = schedule as ScheduleElementBox;
                            // Default days are matched to rows by name, not position; a row with
                            // no matching default keeps its values.
                            if (scheduleBox.Text == day.Name)
                            {
                                scheduleBox.Start = day.Start;
                                scheduleBox.Finish = day.Finish;
                                scheduleBox.Active = day.Active;
                                break;
                            }
                        }
                    }
                }
            }

            if (this.sensorOptionsSupport.ProgramDelaySupported)
            {
                this.programSensorDelayNUD.Value = this.sensorOptionsSupport.ProgramDelayDefault;
            }

            if (this.sensorOptionsSupport.AlarmLinkage.OutputSwitchSupported)
            {
                this.alarmOutputOnCheckBox.Checked = this.sensorOptionsSupport.AlarmLinkage.OutputSwitchDefault;
                if (this.sensorOptionsSupport.AlarmLinkage.OutputDurationSupported)
                {
                    this.alarmOutputDurationNUD.Value = this.sensorOptionsSupport.AlarmLinkage.OutputDurationDefault;
                }
            }

            // Must come after the resets above, because their handlers re-enable the button.
            this.defaultButton.Enabled = false;
        }

        #endregion EventHandlers

        private void cbSensorNum_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The combo index equals the Pins index because the items are 1 to Count in order. -1,
            // meaning no selection, is ignored.
            if (cbSensorNum.SelectedIndex > -1)
            {
                _curConfigIdx = cbSensorNum.SelectedIndex;
                loadSensorOptions();
            }
        }
    }
}
