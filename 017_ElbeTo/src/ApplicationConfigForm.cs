/*
 * Lets the user edit three settings: which local IPv4 addresses are used for searching, the
 * shortcut keys of each action, and the interface culture. The caller sets ShortKeys,
 * ExcludeSubnets, UserInretfaceCulture and IsSubnetFilteringDisabled before showing the form. The
 * Load handler builds the subnet list, action list and language buttons from them. The OK handler
 * writes ExcludeSubnets and the culture back, raises an application event and closes with
 * DialogResult.OK. Shortcut changes are written onto the ShortKeyItem objects themselves as soon
 * as Accept is clicked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using Peldatro.ApplicationLog;
using Peldatro.ApplicationEnviroment;
using VideoSource;
using System.Net;
using System.Net.Sockets;
using System.Globalization;

namespace ElbeTo
{
    public partial class ApplicationConfigForm : Form
    {
        #region Fields

        /// <summary>
        /// The three modifier flags are set on KeyDown and cleared on KeyUp, so the display text
        /// can show modifiers held before the main key.
        /// </summary>
        bool ctrlPressed = false;
        bool altPressed = false;
        bool shiftPressed = false;
        List<ShortKeyItem> items;
        /// <summary>
        /// Holds the key combination waiting to be assigned by Accept, including modifier bits;
        /// Keys.None means no shortcut.
        /// </summary>
        Keys currentKeys;

        #endregion

        #region Properties

        public List<ShortKeyItem> ShortKeys
        {
            get
            {
                return items;
            }
            set
            {
                // A null value is ignored and the previous list is kept; otherwise the list is
                // copied, but the items in it stay the same objects.
                if (value != null)
                {
                    items = new List<ShortKeyItem>(value);
                }
            }
        }

        public StringCollection ExcludeSubnets { get; set; }

        public bool IsSubnetFilteringDisabled 
        {
            get
            {
                return this.cBSubnetFilteringDisabled.Checked;
            }

            set
            {
                // Writing the checkbox raises its CheckedChanged handler, so setting this before
                // showing the form also enables or disables the subnet group.
                this.cBSubnetFilteringDisabled.Checked = value;
            }
        }

        public CultureInfo UserInretfaceCulture { get; set; }

        #endregion

        #region Constructors

        public ApplicationConfigForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Event handlers

        private void ApplicationConfigForm_Load(object sender, EventArgs e)
        {
            chkLstBxSubnets.Items.Clear();

            foreach (IPAddress ipAddr in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
            {
                if (ipAddr.AddressFamily == AddressFamily.InterNetwork)
                {
                    // An address starts checked unless its text appears in ExcludeSubnets; a null
                    // or empty collection leaves every address checked.
                    chkLstBxSubnets.Items.Add(ipAddr, ExcludeSubnets == null || ExcludeSubnets.Count == 0 || !ExcludeSubnets.Contains(ipAddr.ToString()));
                }
            }

            if (items != null)
            {
                foreach (ShortKeyItem item in items)
                {
                    lstbxActions.Items.Add(item);
                }
            }

            // Sorting is turned on after filling, which reorders the items by their display text.
            lstbxActions.Sorted = true;

            if (UserInretfaceCulture == null)
            {
                pLanguage.Visible = false;
                return;
            }

            int index = 0;
            // Buttons sit side by side 135 pixels apart, e.g. the third culture gets Left = 270.
            int width = 135;
            foreach (CultureInfo ci in ApplicationEnviroment.SupportedCultures)
            {
                pLanguage.Controls.Add(new RadioButton
                {
                    Name = ci.Name,
                    Text = ci.NativeNameToTitleCase(),
                    Left = index++ * width,
                    Width = width,
                    Checked = ci.Equals(UserInretfaceCulture)
                });
            }
            
        }

        private void txtbxKeys_TextChanged(object sender, EventArgs e)
        {
            bool enable = false;
            if (lstbxActions.SelectedItem != null)
            {
                // Accept is enabled only when the shown text differs from the selected item's
                // current keys, formatted the same way.
                enable = ParseKeys(((ShortKeyItem)lstbxActions.SelectedItem).Keys) != txtbxKeys.Text;
            }

            btAccept.Enabled = enable;
        }

        /// <summary>
        /// Pressing a modifier alone only sets its flag. A key pressed with Ctrl or Alt held, or F1
        /// to F12, becomes the candidate shortcut; e.g. Ctrl then S gives "Ctrl + S" and Keys.S |
        /// Keys.Control. Any other key, such as a plain letter or Shift plus a letter, clears the
        /// text and the candidate.
        /// </summary>
        private void txtbxKeys_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == Convert.ToInt32(Keys.ShiftKey))
            {
                shiftPressed = true;
            }
            else if (e.KeyValue == Convert.ToInt32(Keys.ControlKey))
            {
                ctrlPressed = true;
            }
            else if (e.KeyValue == Convert.ToInt32(Keys.Menu))
            {
                altPressed = true;
            }
            else if ((e.Alt || e.Control) ||   // modifier key pressed
                     (e.KeyValue >= Convert.ToInt32(Keys.F1) && e.KeyValue <= Convert.ToInt32(Keys.F12)))   //  or F1 - F12 keys
            {
                txtbxKeys.Text = (ctrlPressed ? "Ctrl + " : "") +
                                 (altPressed ? "Alt + " : "") +
                                 (shiftPressed ? "Shift + " : "") +
                                 e.KeyCode.ToString();
                currentKeys = e.KeyData;
            }
            else
            {
                txtbxKeys.Text = "";
                ctrlPressed = altPressed = shiftPressed = false;
                currentKeys = Keys.None;
            }

            // Marking the key handled and suppressed keeps the typed character out of the box, so
            // only the text set here appears.
            e.Handled = true;
            e.SuppressKeyPress = true;
        }

        private void txtbxKeys_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyValue == Convert.ToInt32(Keys.ShiftKey))
            {
                shiftPressed = false;
            }
            else if (e.KeyValue == Convert.ToInt32(Keys.ControlKey))
            {
                ctrlPressed = false;
            }
            else if (e.KeyValue == Convert.ToInt32(Keys.Menu))
            {
                altPressed = false;
            }
        }

        private void btAccept_Click(object sender, EventArgs e)
        {
            if (lstbxActions.SelectedItem != null)
            {                
                ShortKeyItem shItemTmp = null;

                // If new keys are necessary for the item then check if another item already assign this set of keys. 
                // If so this keys are cleared and necessary ones are assinged to the selected item.

                if (currentKeys != Keys.None)
                {
                    // Finds the first item that already uses the candidate keys.
                    foreach (ShortKeyItem item in lstbxActions.Items)
                    {
                        if (item.Keys == currentKeys)
                        {
                            shItemTmp = item;
                            break;
                        }
                    }
                }

                // If assigned to the selected item keys again then cancel

                if (shItemTmp != null && lstbxActions.SelectedItem != null && shItemTmp == lstbxActions.SelectedItem)
                {
                    return;
                }

                // Confirm overwriting if keys are already assigned to another item

                if (shItemTmp != null && MessageBox.Show(string.Format(Messages.ShortKeyAlreadyAssigned, shItemTmp.Text), "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning) != DialogResult.Yes)
                {
                    // Answering No or Cancel leaves both items unchanged.
                    return;
                }

                // Clear keys in the item to which they were previously assigned and assign these keys to the selected item

                if (shItemTmp != null)
                {
                    // Takes the keys away from the other item so that no two items share a
                    // combination.
                    shItemTmp.Keys = Keys.None;
                }

                ((ShortKeyItem)lstbxActions.SelectedItem).Keys = currentKeys;
                btAccept.Enabled = false;
            }
        }

        private void lstbxActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstbxActions.SelectedItem != null)
            {
                ShortKeyItem shItem = (ShortKeyItem)lstbxActions.SelectedItem;
                txtbxKeys.Enabled = true;
                // Setting the text raises TextChanged, which disables Accept because the text now
                // matches the item's keys.
                txtbxKeys.Text = ParseKeys(shItem.Keys);
                lblNote.Text = shItem.Note;
                currentKeys = shItem.Keys;
                return;
            }

            // With no selection, key input is disabled and no candidate remains.
            txtbxKeys.Enabled = false;
            currentKeys = Keys.None;
        }

        // Converts key code to title line
        private string ParseKeys(Keys keys)
        {
            string keysStr = "";

            if (keys != Keys.None)
            {
                
                if ((keys & Keys.Control) == Keys.Control)
                {
                    keysStr += "Ctrl + ";
                    keys &= ~Keys.Control;
                }

                if ((keys & Keys.Alt) == Keys.Alt)
                {
                    keysStr += "Alt + ";
                    keys &= ~Keys.Alt;
                }

                if ((keys & Keys.Shift) == Keys.Shift)
                {
                    keysStr += "Shift + ";
                    keys &= ~Keys.Shift;
                }

                keysStr += keys.ToString();
            }

            return keysStr;
        }

        private void lblNote_TextChanged(object sender, EventArgs e)
        {
            // The label beside the note is shown only when the note has non-whitespace text.
            lblDefice.Visible = !String.IsNullOrWhiteSpace(lblNote.Text);
        }

        private void btOK_Click(object sender, EventArgs e)
        {
            // Closing needs at least one checked subnet; otherwise the search tab is brought
            // forward, a warning is shown and the form stays open.
            if (chkLstBxSubnets.CheckedItems.Count < 1)
            {
                tcMain.SelectedTab = tpSearch;

                MessageBox.Show(
                    Messages.ChooseSearchSubnet,
                    Messages.Warning,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );

                return;
            }

            CheckedListBox.CheckedItemCollection chkdSubnets = chkLstBxSubnets.CheckedItems;
            // Rebuilt from scratch as the text of every unchecked address, matching the form the
            // Load handler reads back.
            ExcludeSubnets = new StringCollection();
            foreach (IPAddress ipAddr in chkLstBxSubnets.Items)
            {
                if (!chkdSubnets.Contains(ipAddr))
                {
                    ExcludeSubnets.Add(ipAddr.ToString());
                }
            }

            if (pLanguage.Visible)
            {
                // Each button's Name holds a culture name, so the first checked button gives the
                // new culture.
                foreach (RadioButton rb in pLanguage.Controls)
                {
                    if (rb.Checked)
                    {
                        UserInretfaceCulture = new CultureInfo(rb.Name);
                        break;
                    }
                }
            }

            AppEvents.OnAppEvent(new Event(EventMessage.AppSettingsChanged, EventType.AppSettingsChanged, EventName.AppSettingsChanged));

            DialogResult = DialogResult.OK;
        }

        private void chkLstBxSubnets_Format(object sender, ListControlConvertEventArgs e)
        {
            string strIpAddr = e.ListItem.ToString();
            e.Value = strIpAddr.Substring(0, strIpAddr.LastIndexOf(".") + 1) + "xxx";
        }

        private void cBSubnetFilteringDisabled_CheckedChanged(object sender, EventArgs e)
        {
            // Turning filtering off disables the whole subnet group, though its check marks are
            // kept and still read by the OK handler.
            this.gbInterfaces.Enabled = !this.cBSubnetFilteringDisabled.Checked;
        }
      
        #endregion
    }
}
