/*
 * A user control for editing washer and wiper timing. The constructor sets each spin box's range
 * from the options object, which holds milliseconds shown here as seconds by dividing by 1000. It
 * also fills the preset list, and when a configuration is given and presets exist, it overwrites
 * the defaults with the stored values and selects the matching preset. The read-only properties
 * turn the shown seconds back into whole milliseconds. GetWasherConfig copies them into a
 * configuration and raises its isChanged flag on any difference.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Peldatro.Camera
{
    public partial class WasherOptionsGUI : UserControl
    {
        /// <summary>
        /// washerConfigurationOptions and PresetNameList are dereferenced unconditionally, so they
        /// must not be null; washerConfiguration may be null, which leaves every control at its
        /// option default.
        /// </summary>
        public WasherOptionsGUI(WasherConfiguration washerConfiguration, WasherConfigurationOptions washerConfigurationOptions, ICollection<PresetDescription> PresetNameList)
        {
            InitializeComponent();
            //Добавляем диапазоны в контролы
            wiperDelay_NumericUpDown.Minimum = (decimal)washerConfigurationOptions.BrushDelayMin / 1000;
            wiperDelay_NumericUpDown.Maximum = (decimal)washerConfigurationOptions.BrushDelayMax / 1000;
            wiperDelay_NumericUpDown.Increment = (decimal)washerConfigurationOptions.BrushDelayIncrement / 1000;
            // Value is assigned after Minimum and Maximum so the default is checked against the
            // device range; a default outside it makes the NumericUpDown setter throw
            // ArgumentOutOfRangeException. Example: BrushDelayDefault 3000 ms becomes 3.0.
            wiperDelay_NumericUpDown.Value = (decimal)washerConfigurationOptions.BrushDelayDefault / 1000;
            // A disabled control keeps its default value and is still read by the properties and
            // GetWasherConfig below.
            wiperDelay_NumericUpDown.Enabled = washerConfigurationOptions.BrushDelaySpecified;

            washerDelay_NumericUpDown.Minimum = (decimal)washerConfigurationOptions.WasherDelayMin / 1000;
            washerDelay_NumericUpDown.Maximum = (decimal)washerConfigurationOptions.WasherDelayMax / 1000;
            washerDelay_NumericUpDown.Increment = (decimal)washerConfigurationOptions.WasherDelayIncrement / 1000;
            washerDelay_NumericUpDown.Value = (decimal)washerConfigurationOptions.WasherDelayDefault / 1000;
            washerDelay_NumericUpDown.Enabled = washerConfigurationOptions.WasherDelaySpecified;

            washerDuration_NumericUpDown.Minimum = (decimal)washerConfigurationOptions.WasherDurationMin / 1000;
            washerDuration_NumericUpDown.Maximum = (decimal)washerConfigurationOptions.WasherDurationMax / 1000;
            washerDuration_NumericUpDown.Increment = (decimal)washerConfigurationOptions.WasherDurationIncrement / 1000;
            // The designer fixes DecimalPlaces at 1, so an increment such as 250 ms (0.25) is
            // stored exactly but displayed rounded to one decimal.
            washerDuration_NumericUpDown.Value = (decimal)washerConfigurationOptions.WasherDurationDefault / 1000;
            washerDuration_NumericUpDown.Enabled = washerConfigurationOptions.WasherDurationSpecified;


            // The count is used unscaled, unlike the time fields.
            washerNumber_NumericUpDown.Minimum = washerConfigurationOptions.WasherQuantoMin;
            washerNumber_NumericUpDown.Maximum = washerConfigurationOptions.WasherQuantoMax;
            washerNumber_NumericUpDown.Increment = washerConfigurationOptions.WasherQuantoIncrement;
            washerNumber_NumericUpDown.Value = washerConfigurationOptions.WasherQuantoDefault;
            washerNumber_NumericUpDown.Enabled = washerConfigurationOptions.WasherQuantoSpecified;


            washerInterval_NumericUpDown.Minimum = (decimal)washerConfigurationOptions.WasherIntervalMin / 1000;
            washerInterval_NumericUpDown.Maximum = (decimal)washerConfigurationOptions.WasherIntervalMax / 1000;
            washerInterval_NumericUpDown.Increment = (decimal)washerConfigurationOptions.WasherIntervalIncrement / 1000;
            washerInterval_NumericUpDown.Value = (decimal)washerConfigurationOptions.WasherIntervalDefault / 1000;
            washerInterval_NumericUpDown.Enabled = washerConfigurationOptions.WasherIntervalSpecified;

            wiperDuration_NumericUpDown.Minimum = (decimal)washerConfigurationOptions.BrushDurationMin / 1000;
            wiperDuration_NumericUpDown.Maximum = (decimal)washerConfigurationOptions.BrushDurationMax / 1000;
            wiperDuration_NumericUpDown.Increment = (decimal)washerConfigurationOptions.BrushDurationIncrement / 1000;
            wiperDuration_NumericUpDown.Value = (decimal)washerConfigurationOptions.BrushDurationDefault / 1000;
            wiperDuration_NumericUpDown.Enabled = washerConfigurationOptions.BrushDurationSpecified;
            //Добавляем имена в контрол
            foreach (var n in PresetNameList)
            {
                // The PresetDescription objects themselves are stored; with no DisplayMember the
                // combo box shows each item's ToString.
                preset_comboBox.Items.Add(n);
            }
            //Заполняем контролы известными значениями
            if (washerConfiguration!=null&&PresetNameList.Count>0)
            {
                // This fires cbWasherActive_CheckedChanged, which selects index 0 because presets
                // exist and none is selected yet; the loop below may replace that choice.
                cbWasherActive.Checked = true;

                // Only fields the options mark as specified take stored values, and a stored value
                // outside the range set above throws.
                if (washerConfigurationOptions.WasherDelaySpecified)
                {
                    washerDelay_NumericUpDown.Value = (decimal)washerConfiguration.WasherDelay / 1000;
                }
                if (washerConfigurationOptions.WasherDurationSpecified)
                {
                    washerDuration_NumericUpDown.Value = (decimal)washerConfiguration.WasherDuration / 1000;
                }
                if (washerConfigurationOptions.WasherQuantoSpecified)
                {
                    washerNumber_NumericUpDown.Value = washerConfiguration.WasherQuanto;
                }
                if (washerConfigurationOptions.WasherIntervalSpecified)
                {
                    washerInterval_NumericUpDown.Value = (decimal)washerConfiguration.WasherInterval / 1000;
                }
                if (washerConfigurationOptions.BrushDelaySpecified)
                {
                    wiperDelay_NumericUpDown.Value = (decimal)washerConfiguration.BrushDelay / 1000;
                }
                if (washerConfigurationOptions.BrushDurationSpecified)
                {
                    wiperDuration_NumericUpDown.Value = (decimal)washerConfiguration.BrushDuration / 1000;
                }
                foreach (var item in preset_comboBox.Items)
                {
                    // When several presets share the NumP, the last one wins; when none match, the
                    // first preset stays selected.
                    if ((item as PresetDescription).NumP == washerConfiguration.NumP)
                    {
                        preset_comboBox.SelectedItem = item;
                    }
                }
            }
        }


        /// <summary>
        /// Seconds are scaled to milliseconds and the int cast truncates toward zero, e.g. 2.5
        /// becomes 2500.
        /// </summary>
        public int WasherDelay { get { return (int)(washerDelay_NumericUpDown.Value * 1000); } }
        public int WasherDuration { get { return (int)(washerDuration_NumericUpDown.Value * 1000); } }
        public int WasherQuanto { get { return (int)washerNumber_NumericUpDown.Value; } }
        public int WasherInterval { get { return (int)(washerInterval_NumericUpDown.Value * 1000); } }
        public int BrushDelay { get { return (int)(wiperDelay_NumericUpDown.Value * 1000); } }
        public int BrushDuration { get { return (int)(wiperDuration_NumericUpDown.Value * 1000); } }
        /// <summary>
        /// This requires a selected preset, because SelectedItem is null otherwise; GetWasherConfig
        /// checks for that before reading it.
        /// </summary>
        public int WasherNumP { get { return (preset_comboBox.SelectedItem as PresetDescription).NumP.Value; } }
        public bool WasherIsActive { get { return cbWasherActive.Checked; } }
        /// <summary>
        /// Заполняет объект WasherConfiguration, а также толгает isChanged.
        /// </summary>
        public void GetWasherConfig(WasherConfiguration conf)
        {

            // Each field is compared and written on its own, and isChanged is only ever set to
            // true, so a flag that is already true stays true.
            if (conf.WasherDelay != WasherDelay)
            {
                conf.WasherDelay = WasherDelay;
                conf.isChanged = true;
            }
            if (conf.WasherDuration != WasherDuration)
            {
                conf.WasherDuration = WasherDuration;
                conf.isChanged = true;
            }
            if (conf.WasherQuanto != WasherQuanto)
            {
                conf.WasherQuanto = WasherQuanto;
                conf.isChanged = true;
            }
            if (conf.WasherInterval != WasherInterval)
            {
                conf.WasherInterval = WasherInterval;
                conf.isChanged = true;
            }
            if (conf.BrushDelay != BrushDelay)
            {
                conf.BrushDelay = BrushDelay;
                conf.isChanged = true;
            }
            if (conf.BrushDuration != BrushDuration)
            {
                conf.BrushDuration = BrushDuration;
                conf.isChanged = true;
            }
            // Skipping a null selection leaves conf.NumP unchanged rather than reading WasherNumP.
            if (preset_comboBox.SelectedItem != null && conf.NumP != WasherNumP)
            {
                conf.NumP = WasherNumP;
                conf.isChanged = true;
            }
            if (conf.isActive != WasherIsActive)
            {
                conf.isActive = WasherIsActive;
                conf.isChanged = true;
            }
        }
        /// <summary>
        /// Runs for user clicks and for the programmatic Checked assignment in the constructor.
        /// </summary>
        private void cbWasherActive_CheckedChanged(object sender, EventArgs e)
        {
            if (cbWasherActive.Checked)
            {
                if (preset_comboBox.Items.Count==0)
                {
                    MessageBox.Show(Messages.WasherWarring);
                    // Unchecking re-enters this handler with Checked false, which disables the
                    // panel, and then the outer call also ends by disabling it.
                    cbWasherActive.Checked = false;
                }
                else if (preset_comboBox.SelectedIndex==-1)
                {
                    // Selecting a default preset keeps WasherNumP readable whenever the washer is
                    // active.
                    preset_comboBox.SelectedIndex = 0;
                }
            }
            panelWasherOptions.Enabled = cbWasherActive.Checked;
        }
    }
    /// <summary>
    /// Callback signature that receives a preset number.
    /// </summary>
    public delegate void AddPresetToTour(Int32 presetNum);
}
