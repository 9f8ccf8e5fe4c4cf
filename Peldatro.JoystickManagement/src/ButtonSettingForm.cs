/*
 * Lets the user reassign joystick buttons to the actions listed in a grid. The form copies the
 * settings' button map into localButtons and shows one row per action key. A double-click on a row
 * makes it wait for a physical press, which a UI timer detects by polling the first connected
 * joystick. A detected press is stored for that row's key, swapping with any action that already
 * held the button; Ok writes the local map back into the shared settings, while Cancel leaves them
 * untouched. currentButtonKey is non-null only while a row waits, and RowLeave, Esc or a second
 * double-click clear it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.JoystickManagement
{
    public partial class ButtonSettingForm : Form
    {
        /// <summary>
        /// Shared settings object; only Ok_Click writes into its Buttons map.
        /// </summary>
        public JoystickSettings buttonSettings;
        Joystick joystick;
        /// <summary>
        /// Holds the string from the waiting row's KeyColumn, which must also be a key of
        /// localButtons.
        /// </summary>
        Object currentButtonKey = null; // какую кнопку (доступ. через ключ) сейчас опрашиваем hashtable
        /// <summary>
        /// Flips on each idle timer tick so the waiting cell's selection colour alternates between
        /// white and red.
        /// </summary>
        bool pseudoBlink = false;
        /// <summary>
        /// Working copy of the settings' button map, keyed by the KeyColumn strings; -1 means no
        /// button is assigned, and other values are zero-based button indexes.
        /// </summary>
        private Dictionary<Object, Int32> localButtons;

        /// <summary>
        /// Reached only through the public constructor, which also needs the settings object.
        /// </summary>
        private ButtonSettingForm()
        {
            InitializeComponent();
            this.Icon = OEMResources.Items.FormIcon;
        }

        public ButtonSettingForm(JoystickSettings buttonSettings)
            : this()
        {
            this.buttonSettings = buttonSettings;
            this.localButtons = new Dictionary<Object, int>();

            // Entries are copied one by one so grid edits stay local until Ok; closing with Cancel
            // discards them.
            foreach (KeyValuePair<Object, Int32> kvp in this.buttonSettings.Buttons)
                this.localButtons.Add(kvp.Key, kvp.Value);
        }

        /// <summary>
        /// Stores newButtonValue for the waiting key and ends waiting mode; -1 stores nothing and
        /// only redraws the row. If another action already uses that button, it receives the
        /// waiting key's old value: with FocusPlus=0 and ZoomPlus=3, assigning 3 to FocusPlus ends
        /// with FocusPlus=3 and ZoomPlus=0.
        /// </summary>
        private void AcceptChange(Int32 newButtonValue)
        {
            if (newButtonValue != -1)
            {
                foreach (Object key in this.localButtons.Keys)
                {
                    if (this.localButtons[key] == newButtonValue && key != this.currentButtonKey)
                    {
                        this.localButtons[key] = this.localButtons[this.currentButtonKey];
                        this.SayButtonInterpretation(key);
                        // Leaving right after the write stops at the first holder, and the key
                        // enumeration never advances over a dictionary that was just changed.
                        break;
                    }
                }
                // Assigned after the swap, because the swap has to read the waiting key's old
                // value.
                this.localButtons[this.currentButtonKey] = newButtonValue;
            }

            this.SayButtonInterpretation(this.currentButtonKey);
            this.currentButtonKey = null;
        }

        /// <summary>
        /// Finds the row whose KeyColumn string equals buttonKey, restores its selection colour
        /// from the action column and rewrites its button text from localButtons; nothing happens
        /// when no row matches.
        /// </summary>
        private void SayButtonInterpretation(Object buttonKey)
        {
            for (Int32 i = 0; i <= this.ButtonGridView.Rows.Count - 1; i++)
            {
                if ((String)this.ButtonGridView.Rows[i].Cells["KeyColumn"].Value == (String)buttonKey)
                {
                    this.ButtonGridView.Rows[i].Cells["buttonColumn"].Style.SelectionForeColor = this.ButtonGridView.Rows[i].Cells["actionColumn"].Style.SelectionForeColor;
                    this.ButtonGridView.Rows[i].Cells["buttonColumn"].Value = this.GetLocalButtonValue(buttonKey);
                    break;
                }
            }
        }

        // проверка на возможность опроса нажатых кнопок x360
        private Boolean CanPollButtons()
        {
            if (this.joystick == null)
                return false;

            // A failing status update is read as the device being unusable, so the exception
            // becomes false.
            try
            {
                this.joystick.UpdateStatus();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each tick reads the joystick once and takes the lowest-numbered pressed button; while
        /// none is pressed, it blinks the waiting cell instead. If the joystick was dropped in the
        /// meantime, waiting mode is cancelled through RowLeave.
        /// </summary>
        private void waitPressButtonTimer_Tick(object sender, EventArgs e)
        {
            if (this.joystick == null)
            {
                this.ButtonGridView_RowLeave(null, null);
                return;
            }

            this.joystick.UpdateStatus();
            Int32 pressedButton = -1;
            for (Int32 i = 0; i <= this.joystick.Buttons.Length - 1; i++)
                if (this.joystick.Buttons[i] == true)
                {
                    pressedButton = i;
                    break;
                }
            if (pressedButton != -1)
            {
                // The timer is stopped before AcceptChange, so no later tick can act on the
                // cleared key.
                this.waitPressButtonTimer.Enabled = false;
                this.AcceptChange(pressedButton);
                this.currentButtonKey = null;
            }
            else
            {
                if (!this.pseudoBlink)
                    this.ButtonGridView.CurrentRow.Cells["buttonColumn"].Style.SelectionForeColor = Color.White;
                else
                    this.ButtonGridView.CurrentRow.Cells["buttonColumn"].Style.SelectionForeColor = Color.Red;
                this.pseudoBlink = !this.pseudoBlink;
            }
        }

        /// <summary>
        /// Starts waiting mode for the clicked row, or cancels it when a row is already waiting.
        /// Header clicks, where the row index is -1, are ignored, and without a usable joystick a
        /// warning is shown instead.
        /// </summary>
        private void ButtonGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (this.currentButtonKey == null)  // если не производится процесс назначения кнопок, то...
            {
                if (e.RowIndex < 0)
                    return;
                if (this.joystick == null || !this.CanPollButtons())
                {
                    MessageBox.Show(EventMessages.MSG_SETTINGIMPOSSIIBLE, EventMessages.TERM_WARNING, MessageBoxButtons.OK);
                    return;
                }
                this.ButtonGridView.Rows[e.RowIndex].Cells["buttonColumn"].Value = EventMessages.MSG_PRESSBUTTON;
                this.ButtonGridView.Rows[e.RowIndex].Cells["buttonColumn"].Style.SelectionForeColor = Color.Red;

                // The row's key string becomes the waiting key; the timer then polls until a
                // press, RowLeave or Esc.
                this.currentButtonKey = this.ButtonGridView.Rows[e.RowIndex].Cells["KeyColumn"].Value;
                this.waitPressButtonTimer.Enabled = true;
            }
            else
            {
                this.ButtonGridView_RowLeave(null, null);
            }
        }

        /// <summary>
        /// Cancels waiting mode without changing localButtons and restores the row text; the timer,
        /// double-click and Esc paths also call it with null arguments.
        /// </summary>
        private void ButtonGridView_RowLeave(object sender, DataGridViewCellEventArgs e)
        {
            if (this.currentButtonKey != null)
            {
                this.waitPressButtonTimer.Enabled = false;
                this.SayButtonInterpretation(this.currentButtonKey);
                this.currentButtonKey = null;
            }
        }

        private void ButtonGridView_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (this.currentButtonKey != null)
                if (e.KeyChar == 27)    // esc
                {
                    this.ButtonGridView_RowLeave(null, null);
                    // Marked handled so the grid does not process the Escape key any further.
                    e.Handled = true;
                }
        }

        /// <summary>
        /// Each row holds the localized title, the current button text and the settings key.
        /// GetLocalButtonValue requires every key here, FocusPlus through Preset9, to exist in the
        /// settings map.
        /// </summary>
        private void ButtonSettingForm_Load(object sender, EventArgs e)
        {
            //добавить все строки в таблицу
            this.ButtonGridView.Rows.Add(ButtonTitle.FocusPlus, GetLocalButtonValue("FocusPlus"), "FocusPlus");
            this.ButtonGridView.Rows.Add(ButtonTitle.FocusMinus, GetLocalButtonValue("FocusMinus"), "FocusMinus");
            this.ButtonGridView.Rows.Add(ButtonTitle.ZoomPlus, GetLocalButtonValue("ZoomPlus"), "ZoomPlus");
            this.ButtonGridView.Rows.Add(ButtonTitle.ZoomMinus, GetLocalButtonValue("ZoomMinus"), "ZoomMinus");

            this.ButtonGridView.Rows.Add(ButtonTitle.Washer, GetLocalButtonValue("Washer"), "Washer");
            this.ButtonGridView.Rows.Add(ButtonTitle.Brush, GetLocalButtonValue("Brush"), "Brush");
            this.ButtonGridView.Rows.Add(ButtonTitle.Lamp, GetLocalButtonValue("Lamp"), "Lamp");

            // Adds Preset1 to Preset9, nine rows, each titled with the Preset label and its
            // number.
            for (Int32 i = 1; i < 10; i++)
            {
                String[] row = { String.Format("{0} {1}", ButtonTitle.Preset, i), GetLocalButtonValue("Preset" + i.ToString()), "Preset" + i.ToString() };
                this.ButtonGridView.Rows.Add(row);
            }

            // Only the first listed joystick is opened, bound to this form's handle.
            JoystickList joystickList = new JoystickList();
            if (joystickList.Count > 0)
                this.joystick = new Joystick(this.Handle, joystickList.Joysticks[0]);
            // Removed again in FormClosed; the removal works with a new delegate because it
            // matches the same target and method.
            DeviceMessageFilter.DeviceNodesChangedEvent += new DeviceNodesChanged(OnDeviceNodesChangedEvent);
        }

        /// <summary>
        /// Maps -1 to the NotSet text and any other index i to the button label followed by i + 1,
        /// so a stored 0 shows as button 1.
        /// </summary>
        private String GetLocalButtonValue(Object hashtableKey)
        {
            return Convert.ToInt32(this.localButtons[hashtableKey]) != -1 ? EventMessages.TERM_BUTTON + (this.localButtons[hashtableKey] + 1).ToString() : ButtonTitle.NotSet;
        }

        /// <summary>
        /// Releases the joystick this form opened and unsubscribes, so the static event no longer
        /// refers to the closed form.
        /// </summary>
        private void ButtonSettingForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (this.joystick != null)
            {
                this.joystick.Dispose();
            }
            DeviceMessageFilter.DeviceNodesChangedEvent -= new DeviceNodesChanged(OnDeviceNodesChangedEvent);
        }

        /// <summary>
        /// With no joystick, tries to open the first listed one; with one open, drops it when a
        /// status update fails.
        /// </summary>
        private void OnDeviceNodesChangedEvent()
        {
            if (this.joystick == null)
            {
                JoystickList joystickList = new JoystickList();
                if (joystickList.Count > 0)
                    this.joystick = new Joystick(this.Handle, joystickList.Joysticks[0]);
            }
            else
            {
                if (!this.CanPollButtons())
                {
                    this.joystick.Dispose();
                    this.joystick = null;
                }
            }
        }

        /// <summary>
        /// Writes each local entry back by key; the form then closes because Ok has DialogResult
        /// OK.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            foreach (KeyValuePair<Object, Int32> kvp in this.localButtons)
                this.buttonSettings.Buttons[kvp.Key] = kvp.Value;
        }
    }
}
