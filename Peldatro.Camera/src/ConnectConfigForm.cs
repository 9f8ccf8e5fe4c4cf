/*
 * Shows a two-column dialog with a device's name, network, port and user settings. It is filled
 * from the ConnectConfigOptions it receives, and edits are written back into those same objects.
 * The constructor builds the rows and copies values from each option section that is non-null,
 * while the detector port is copied later, in OnLoad. On OK, unless ReadOnly is set, each section
 * compares its controls with the stored values, sets change flags and overwrites the values, then
 * raises SaveSettingsNeeded.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Peldatro.Camera
{
    /// <summary>
    /// Network, name and user settings of a device (BaseCamera.TryGetForm, NetworkOptions). OK marks
    /// what was changed in the ConnectConfigOptions and asks, through SaveSettingsNeeded, to save them.
    /// </summary>
    public class ConnectConfigForm : Form, ISettingsChangedNotifier
    {
        private readonly ConnectConfigOptions options;
        /// <summary>
        /// ColumnCount 2, with AddRow adding exactly two controls per call, puts each label beside
        /// its editor and starts a new row after every pair.
        /// </summary>
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
        private readonly TextBox tbDeviceName = new TextBox();
        private readonly CheckBox cbDhcp = new CheckBox();
        private readonly TextBox tbIP = new TextBox();
        private readonly TextBox tbSubnet = new TextBox();
        private readonly TextBox tbGateway = new TextBox();
        /// <summary>
        /// Maximum 65535 with the default minimum 0 keeps the value within ushort, so the (ushort)
        /// casts in btOk_Click cannot overflow.
        /// </summary>
        private readonly NumericUpDown nudWebPort = new NumericUpDown { Maximum = ushort.MaxValue };
        private readonly NumericUpDown nudDetectorPort = new NumericUpDown { Maximum = ushort.MaxValue };
        private readonly TextBox tbUserName = new TextBox();
        private readonly TextBox tbPassword = new TextBox { UseSystemPasswordChar = true };

        /// <summary>The options shown; a caller may change them (e.g. DetectorPort) before the form loads.</summary>
        public ConnectConfigOptions Options { get { return options; } }

        /// <summary>
        /// When true, OK leaves the options untouched and raises no event, yet the button's
        /// DialogResult still closes the dialog as OK.
        /// </summary>
        public bool ReadOnly { get; set; }

        /// <summary>
        /// Passed unchanged in the save event; null unless a caller sets it.
        /// </summary>
        public List<IAMCamera> DeviceChannels { get; set; }

        public event EventHandler<SaveSettingsNeededArgs> SaveSettingsNeeded;

        public ConnectConfigForm(ConnectConfigOptions options)
        {
            this.options = options;
            Text = options.Camera.CamModel;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;

            AddRow("Device name", tbDeviceName);
            AddRow("DHCP", cbDhcp);
            AddRow("IP address", tbIP);
            AddRow("Subnet mask", tbSubnet);
            AddRow("Gateway", tbGateway);
            AddRow("Web port", nudWebPort);
            AddRow("Detector port", nudDetectorPort);
            AddRow("User name", tbUserName);
            AddRow("Password", tbPassword);
            Button btOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            btOk.Click += btOk_Click;
            AddRow(btOk, btCancel);
            AcceptButton = btOk;
            CancelButton = btCancel;
            Controls.Add(table);

            // A null section leaves its controls empty and is skipped again on OK.
            if (options.SystemOptions != null)
                tbDeviceName.Text = options.SystemOptions.SysName;
            if (options.NetworkOptions != null)
            {
                cbDhcp.Checked = options.NetworkOptions.DHCPOn;
                tbIP.Text = options.NetworkOptions.IP;
                tbSubnet.Text = options.NetworkOptions.Subnet;
                tbGateway.Text = options.NetworkOptions.Gateway;
                // Assigning a WebPort outside 0..65535, the control's range, throws
                // ArgumentOutOfRangeException.
                nudWebPort.Value = options.NetworkOptions.WebPort;
            }
            if (options.CurrentUserOptions != null)
            {
                tbUserName.Text = options.CurrentUserOptions.Username;
                tbPassword.Text = options.CurrentUserOptions.Password;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // Read here rather than in the constructor, so a DetectorPort set on Options after
            // construction but before the form shows still appears.
            nudDetectorPort.Value = options.DetectorPort;
            base.OnLoad(e);
        }

        private void AddRow(string label, Control control)
        {
            AddRow(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left }, control);
        }

        private void AddRow(Control left, Control right)
        {
            table.Controls.Add(left);
            table.Controls.Add(right);
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            if (ReadOnly)
                return;

            // Example: a name edited from "Cam1" to "Gate" sets SysName to "Gate" and
            // SysNameChanged to true, while an unchanged name leaves the flag as it was.
            if (options.SystemOptions != null && tbDeviceName.Text != options.SystemOptions.SysName)
            {
                options.SystemOptions.SysName = tbDeviceName.Text;
                options.SystemOptions.SysNameChanged = true;
            }
            if (options.NetworkOptions != null)
            {
                var network = options.NetworkOptions;
                // DhcpChanged and network.Changed are recomputed on every click, so they can
                // return to false; they compare against the old values before those are
                // overwritten below.
                options.DhcpChanged = cbDhcp.Checked != network.DHCPOn;
                network.Changed = options.DhcpChanged || tbIP.Text != network.IP || tbSubnet.Text != network.Subnet
                    || tbGateway.Text != network.Gateway || (int)nudWebPort.Value != network.WebPort;
                network.DHCPOn = cbDhcp.Checked;
                network.IP = tbIP.Text;
                network.Subnet = tbSubnet.Text;
                network.Gateway = tbGateway.Text;
                network.WebPort = (int)nudWebPort.Value;
            }
            // The detector port is handled even when NetworkOptions is null.
            if ((ushort)nudDetectorPort.Value != options.DetectorPort)
            {
                options.DetectorPort = (ushort)nudDetectorPort.Value;
                options.DetectorPortChanged = true;
            }
            if (options.CurrentUserOptions != null
                && (tbUserName.Text != options.CurrentUserOptions.Username || tbPassword.Text != options.CurrentUserOptions.Password))
            {
                options.CurrentUserOptions.Username = tbUserName.Text;
                options.CurrentUserOptions.Password = tbPassword.Text;
                options.UserOptionsChanged = true;
            }

            // Raised on every OK that is not read-only, even when no flag was set, always with the
            // NetworkOptions category.
            SaveSettingsNeeded?.Invoke(this, new SaveSettingsNeededArgs(options, SettingsCategory.NetworkOptions, DeviceChannels));
        }
    }
}
