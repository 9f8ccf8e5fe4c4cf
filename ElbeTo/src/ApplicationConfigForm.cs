/*
 * Runs a settings dialog for choosing which local IPv4 addresses stay checked for searching,
 * assigning keyboard shortcuts to actions, picking an interface language and setting one checkbox
 * flag. The caller sets ShortKeys, ExcludeSubnets, UserInretfaceCulture and UseComToOpenIE before
 * the form loads, because the Load handler builds the lists, radio buttons and checkbox from them.
 * After an OK result the caller reads them back. Shortcut editing runs through the handlers in
 * turn: KeyDown captures a combination and its text, TextChanged enables Accept when that text
 * differs from the selected action's, and Accept moves the combination onto that action.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.Net;
using System.Net.Sockets;
using System.Globalization;

using Peldatro.ApplicationEnviroment;
using VideoSource;
using Peldatro.ApplicationLog;

namespace ElbeTo
{
    public partial class ApplicationConfigForm : Form
    {
        /// <summary>
        /// These track which modifier keys are held between KeyDown and KeyUp. KeyDown uses them to
        /// build the prefix of the shortcut text.
        /// </summary>
        bool ctrlPressed = false, altPressed = false, shiftPressed = false;
        /// <summary>
        /// The list is a copy, but its ShortKeyItem objects are the caller's, so Accept changes the
        /// objects the caller passed in.
        /// </summary>
        List<ShortKeyItem> items = null;
        /// <summary>
        /// This is the combination last captured or loaded from the selection. Keys.None means no
        /// combination.
        /// </summary>
        Keys currentKeys;
        /// <summary>
        /// This holds the value set before Load. The getter reads the checkbox instead, so the two
        /// agree only after Load copies this value into it.
        /// </summary>
        bool useComToOpenIE = false;

        public List<ShortKeyItem> ShortKeys
        {
            get { return items; }
            set
            {
                // A null value is ignored, which keeps the previous list.
                if (value != null)
                {
                    items = new List<ShortKeyItem>(value);
                }
            }
        }

        /// <summary>
        /// This holds the string forms of addresses the user left unchecked. Load unchecks matching
        /// entries, and OK rebuilds it.
        /// </summary>
        public StringCollection ExcludeSubnets { get; set; }

        public bool IsSubnetFilteringDisabled
        {
            get { return cBSubnetFilteringDisabled.Checked; }
            set { cBSubnetFilteringDisabled.Checked = value; }
        }

        /// <summary>
        /// A null value hides the language panel. After OK it holds the culture of the checked
        /// radio button.
        /// </summary>
        public CultureInfo UserInretfaceCulture { get; set; }

        public bool UseComToOpenIE {
            get { return cbUseComToOpenIE.Checked;}
            set { useComToOpenIE = value; } 
        }

        public ApplicationConfigForm()
        {
            InitializeComponent();
        }

        private void ApplicationConfigForm_Load(object sender, EventArgs e)
        {
            chkLstBxSubnets.Items.Clear();
            { 
                // Only IPv4 addresses of this host's own DNS entry are listed. Each is checked
                // unless its string form appears in ExcludeSubnets.
                foreach(IPAddress ip in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                        chkLstBxSubnets.Items.Add(ip, ExcludeSubnets == null || ExcludeSubnets.Count == 0 || !ExcludeSubnets.Contains(ip.ToString()));
                }
            }
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    lstbxActions.Items.Add(items[i]);
                }
            }
            
            // Sorting is applied after the items are added and orders them by their ToString text.
            lstbxActions.Sorted = true;
            if (UserInretfaceCulture == null)
            {
                pLanguage.Visible = false;
            }
            else
            {
                // Each culture gets a 135 pixel column, so the third button sits at Left 270. The
                // button's Name keeps the culture name so OK can rebuild the CultureInfo from it.
                int currentLeftPos = 0, ReservedWidth = 135;
                foreach (CultureInfo ci in ApplicationEnviroment.SupportedCultures)
                {
                    this.pLanguage.Controls.Add(new RadioButton()
                    {
                        Name = ci.Name,
                        Text = ci.NativeNameToTitleCase(),
                        Left = currentLeftPos++ * ReservedWidth,
                        Width = ReservedWidth,
                        Checked = ci.Equals(UserInretfaceCulture)
                    });
                }
            }

            // This shows the value that was set before the form loaded.
            cbUseComToOpenIE.Checked = useComToOpenIE;
        }

        private void txtbxKeys_TextChanged(object sender, EventArgs e)
        {
            bool enabled = false;
            if (lstbxActions.SelectedItem != null)
            {
                // Accept is enabled only when the text differs from the selected action's current
                // shortcut. Selecting an action loads its own text, so Accept stays disabled.
                enabled = ParseKeys(((ShortKeyItem)lstbxActions.SelectedItem).Keys) != txtbxKeys.Text;
            }
            btAccept.Enabled = enabled;
        } //txtbxKeys_TextChanged

        private void txtbxKeys_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                shiftPressed = true;
            }
            else if (e.KeyCode == Keys.ControlKey)
            {
                ctrlPressed = true;
            }
            else if (e.KeyCode == Keys.Menu)
            {
                altPressed = true;
            }
            else if (e.Alt || e.Control || e.KeyCode >= Keys.F1 && e.KeyCode <= Keys.F12)
            {
                // A key counts as a shortcut only with Alt or Ctrl held, or if it is F1 to F12.
                // KeyData carries the modifier bits, so Ctrl+Shift+S shows "Ctrl + Shift + S" and
                // stores S|Control|Shift.
                txtbxKeys.Text = (ctrlPressed ? "Ctrl + " : "") + (altPressed ? "Alt + " : "") + (shiftPressed ? "Shift + " : "") + e.KeyCode.ToString();
                currentKeys = e.KeyData;
            }
            else
            {
                // Any other plain key clears the capture and resets all three flags.
                txtbxKeys.Text = "";
                ctrlPressed = altPressed = shiftPressed = false;
                currentKeys = Keys.None;
            }

            // Suppressing the key press keeps typed characters out of the box, so only the text
            // set above appears.
            e.Handled = true;
            e.SuppressKeyPress = true;
        }  //txtbxKeys_KeyDown

        private void txtbxKeys_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.ShiftKey)
            {
                shiftPressed = false;
            }
            else if (e.KeyCode == Keys.ControlKey)
            {
                ctrlPressed = false;
            }
            else if (e.KeyCode == Keys.Menu)
            {
                altPressed = false;
            }
        } //txtbxKeys_KeyUp

        private void btAccept_Click(object sender, EventArgs e)
        {
            if (lstbxActions.SelectedItem != null)
            {
                ShortKeyItem keyItem = null;
                // This looks for another action that already holds the combination. No search is
                // made for an empty combination.
                if (currentKeys != Keys.None)
                {
                    foreach (ShortKeyItem item in lstbxActions.Items)
                    {
                        if (item.Keys == currentKeys)
                        {
                            keyItem = item;
                            break;
                        }
                    }
                }
                // The selected action already holds this combination, so nothing changes.
                if (keyItem != null && (lstbxActions.SelectedItem != null && keyItem == lstbxActions.SelectedItem))
                {
                    return;
                }
                else if (keyItem != null && MessageBox.Show(string.Format(Messages.ShortKeyAlreadyAssigned, keyItem.Text), "", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                {
                    return;
                }
                
                // After the user confirms, the previous holder loses the shortcut so the
                // combination stays on one action. No or Cancel returned earlier and left both
                // unchanged.
                if (keyItem != null)
                {
                    keyItem.Keys = Keys.None;
                }
                ((ShortKeyItem)lstbxActions.SelectedItem).Keys = currentKeys;
                // Accept stays disabled until the text changes again.
                btAccept.Enabled = false;
            }
        } //btAccept_Click

        private void lstbxActions_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstbxActions.SelectedItem != null)
            {
                ShortKeyItem item = (ShortKeyItem)lstbxActions.SelectedItem;

                txtbxKeys.Enabled = true;
                txtbxKeys.Text = ParseKeys(item.Keys);
                lblNote.Text = item.Note;
                // Loading the selection resets currentKeys to the action's own shortcut.
                currentKeys = item.Keys;
            }
            else
            {
                txtbxKeys.Enabled = false;
                currentKeys = Keys.None;
            }
        } //lstbxActions_SelectedIndexChanged

        /// <summary>
        /// Builds the same text layout as KeyDown. XOR removes each modifier bit once it is found,
        /// so the rest prints as the key name alone: Control|F5 gives "Ctrl + F5", and None gives
        /// an empty string.
        /// </summary>
        string ParseKeys(Keys keys)
        {
            string keyText = "";
            if (keys != Keys.None)
            {
                if ((keys & Keys.Control) == Keys.Control)
                {
                    keyText += "Ctrl + ";
                    keys ^= Keys.Control;
                }
                if ((keys & Keys.Alt) == Keys.Alt)
                {
                    keyText += "Alt + ";
                    keys ^= Keys.Alt;
                }
                if ((keys & Keys.Shift) == Keys.Shift)
                {
                    keyText += "Shift + ";
                    keys ^= Keys.Shift;
                }

                keyText += keys.ToString();
            }

            return keyText;
        }

        private void lblNote_TextChanged(object sender, EventArgs e)
        {
            // The label is shown only when the note has visible text.
            lblDefice.Visible = !string.IsNullOrWhiteSpace(lblNote.Text);
        } //lblNote_TextChanged

        private void btOK_Click(object sender, EventArgs e)
        {
            // At least one address must stay checked. Otherwise the dialog switches to the search
            // tab, warns the user and stays open.
            if (chkLstBxSubnets.CheckedItems.Count < 1)
            {
                tcMain.SelectedTab = tpSearch;
                MessageBox.Show(Messages.ChooseSearchSubnet, Messages.Warning, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            CheckedListBox.CheckedItemCollection checkedItems = chkLstBxSubnets.CheckedItems;
            // The list is rebuilt from scratch from every unchecked address, in the same ToString
            // form that Load compares against.
            ExcludeSubnets = new StringCollection();
            foreach(IPAddress ip in chkLstBxSubnets.Items)
            {
                if (!checkedItems.Contains(ip))
                    ExcludeSubnets.Add(ip.ToString());
            }

            if(pLanguage.Visible) {
                // The checked radio button's Name becomes the new culture.
                foreach(RadioButton rb in pLanguage.Controls) {
                    if(rb.Checked) {
                        UserInretfaceCulture = new CultureInfo(rb.Name);
                        break;
                    }
                }
            }
            // An app-wide settings-changed event is raised before the dialog closes.
            AppEvents.OnAppEvent(new Event(EventMessage.AppSettingsChanged, Peldatro.ApplicationLog.EventType.ChangeSettings, EventName.AppSettingsChanged));

            // Setting DialogResult closes the modal dialog with OK.
            DialogResult = DialogResult.OK;
        }

        private void chkLstBxSubnets_Format(object sender, ListControlConvertEventArgs e)
        {
            int index;
            string subnet = e.ListItem.ToString();
            index = subnet.LastIndexOf(".") + 1;
            e.Value = subnet.Substring(0, index) + "xxx";
        }

        private void cBSubnetFilteringDisabled_CheckedChanged(object sender, EventArgs e)
        {
            // The address list is disabled while filtering is turned off, and its checked states
            // are kept.
            this.gbInterfaces.Enabled = !this.cBSubnetFilteringDisabled.Checked;
        }
    }
}
