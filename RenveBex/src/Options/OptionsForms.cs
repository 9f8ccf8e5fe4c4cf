/*
 * Edits the program's settings: devices in the camera connection pool and their rows in the view
 * manager's tables (Groups, Camera, CameraGroup, CameraMonitor), plus modal dialogs for the user
 * grid, audio, network timeouts and joystick. The constructor fills the groups and then the
 * devices. Selecting a device or group refreshes the detail controls under the filling flag, so
 * their change handlers do not write back. Each table change is followed by
 * SetCameraMonitorSettings to apply it to the view, unless a monitor change was deferred, in which
 * case closing the form applies it. Tab access is re-checked whenever the role changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.CamSearch;
using Peldatro.JoystickManagement;
using Peldatro.Security;
using Peldatro.ViewManager;
using RenveBex.Common;
using RenveBex.Forms.MasterGrids;
using VideoSource;

namespace RenveBex.Options
{
    /// <summary>
    /// Настройки программы: устройства (их группы и мониторы), пользовательская сетка, аудиоустройства, сетевые таймауты, безопасность, джойстик
    /// </summary>
    public partial class OptionsForms : Form
    {
        /// <summary>
        /// Set while the device controls are filled, so their change handlers do not write back.
        /// </summary>
        private bool filling;

        /// <summary>
        /// Set while a monitor added to a device waits to be applied to the view: when the dialog closes.
        /// </summary>
        private bool monitorsPending;

        /// <summary>
        /// The monitor items are added before FillDevices, because the selection handler it calls
        /// sets each monitor's check by index and would find no items otherwise.
        /// </summary>
        public OptionsForms()
        {
            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;
            lbSingleChannel.Text = OptionsFormsMessages.SingleChannelMode;
            lbMultiChannel.Text = OptionsFormsMessages.MultiChannelMode;
            lbMonitors.Text = MainAppMessages.Monitor1;
            btAddGroup.Text = MainAppMessages.AddNewGroup;
            // a monitor for each screen, named as the user-grid editor names them
            for (int i = 0; i < Screen.AllScreens.Length; i++)
                clbMonitors.Items.Add(MainAppMessages.Monitor1 + (i + 1));
            // The groups come first: setting the group selection fires the same handler as the
            // device list, and FillDevices needs SelectedGroupId to check the monitors.
            FillGroups(ViewManager.instance.GetCurrentGroupName());
            FillDevices();
            CheckRulesAccess();
            // The event is static, so the form stays subscribed until OnFormClosed removes the
            // handler.
            SecuritySettings.OnRoleChanged += SecuritySettings_OnRoleChanged;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SecuritySettings.OnRoleChanged -= SecuritySettings_OnRoleChanged;
            // A monitor added through clbMonitors_ItemCheck with the question answered No is
            // applied here, once, when the dialog closes.
            if (monitorsPending)
                ViewManager.instance.SetCameraMonitorSettings();
            base.OnFormClosed(e);
        }

        private void SecuritySettings_OnRoleChanged(object sender, EventArgs e)
        {
            CheckRulesAccess();
        }

        /// <summary>
        /// An operator changes the devices only with the camera-list right and the general settings only with the
        /// program-settings right; other roles change both.
        /// </summary>
        private void CheckRulesAccess()
        {
            bool isOperator = SecuritySettings.CurrentRole == UserRole.Operator;
            // For example, an operator without the camera-list right gets a disabled devices tab;
            // an administrator or any other non-operator role gets both tabs enabled whatever its
            // rights.
            tpDevices.Enabled = !isOperator || SecuritySettings.GetRight(UserFunctions.IsEnableOptionCamList);
            tpGeneral.Enabled = !isOperator || SecuritySettings.GetRight(UserFunctions.ProgramSettings);
        }

        private int SelectedGroupId
        {
            // The value is resolved from the combo's text on each read; -1 means not found, as the
            // loop in btAddGroup_Click relies on.
            get { return ViewManager.instance.GetGroupIDByName(cbGroups.SelectedItem as string); }
        }

        private void FillGroups(string selected)
        {
            // The empty filter reads every group row, and the names are ordered by the view
            // manager's own comparison rather than alphabetically.
            List<string> names = ViewManager.instance.GetTableRows("Groups", "").Select(row => row["GroupName"].ToString()).ToList();
            names.Sort(ViewManager.CompareGroupsNames);
            cbGroups.Items.Clear();
            cbGroups.Items.AddRange(names.ToArray());
            // This fires cbGroups.SelectedIndexChanged, which is wired to
            // lvDevices_SelectedIndexChanged, so the monitor checks follow the new group.
            cbGroups.SelectedItem = selected;
        }

        private IAMCamera SelectedDevice
        {
            // MultiSelect is off, so at most one item is selected; its Tag holds the camera that
            // FillDevices stored.
            get { return lvDevices.SelectedItems.Count > 0 ? (IAMCamera)lvDevices.SelectedItems[0].Tag : null; }
        }

        private void FillDevices()
        {
            lvDevices.Items.Clear();
            foreach (IAMCamera camera in CamConnectionPool.instance.GetCameraList())
            {
                lvDevices.Items.Add(new ListViewItem(new[] { camera.DeviceName, camera.conString.ip, camera.CamModel }) { Tag = camera });
            }
            // Clearing the list leaves nothing selected, so this call empties and disables the
            // device details.
            lvDevices_SelectedIndexChanged(lvDevices, EventArgs.Empty);
        }

        /// <summary>
        /// A new group takes the next free name of the form the first one has (Group1, Group2...).
        /// </summary>
        private void btAddGroup_Click(object sender, EventArgs e)
        {
            int number = 1;
            // For example, with Group1 and Group2 present the loop stops at 3 and adds Group3; a
            // gap such as a missing Group1 is reused first.
            while (ViewManager.instance.GetGroupIDByName("Group" + number) != -1)
                number++;
            ViewManager.instance.AddTableRow("Groups", ViewManager.instance.GenerateNewGroupID(), "Group" + number, 0);
            FillGroups("Group" + number);
        }

        /// <summary>
        /// Removes the chosen group with its cameras' places (the group's rows cascade); the last group stays. When it
        /// was the current group, the monitors switch to another one.
        /// </summary>
        private void btRemoveGroup_Click(object sender, EventArgs e)
        {
            string name = cbGroups.SelectedItem as string;
            // Nothing is removed when no group is chosen, when only one group is left, or when the
            // user does not answer Yes.
            if (name == null || cbGroups.Items.Count < 2 || MessageBox.Show(this, string.Format(MainAppMessages.DeleteGroupQuestion, name),
                OptionsFormsMessages.WarningMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            int groupId = SelectedGroupId;
            bool current = groupId == ViewManager.instance.GetCurrentGroupID();
            if (current)
                ViewManager.instance.SetCurrentGroup(cbGroups.Items.Cast<string>().First(item => item != name));
            ViewManager.instance.DeleteTableRow("Groups", "GroupID = " + groupId);
            // Passes whether the deleted group was the current one.
            ViewManager.instance.SetCameraMonitorSettings(current);
            FillGroups(ViewManager.instance.GetCurrentGroupName());
        }

        /// <summary>
        /// Each channel the connection dialog returns joins the pool, the camera table and the chosen group on the
        /// main monitor, where it takes a free cell.
        /// </summary>
        private void btAddDevice_Click(object sender, EventArgs e)
        {
            // The connection dialog starts with the saved network timeouts.
            using (var form = new ConForm { NetworkTimeouts = Settings.instance.NetworkTimeouts, DeviceAddingPolicy = new IpvDeviceAddingPolicy() })
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                int groupId = SelectedGroupId;
                // New channels go to the first monitor in the view manager's list.
                int monitorId = ViewManager.instance.GetMonitorList[0].MonitorID;
                foreach (IAMCamera device in form.DevicesByChannels)
                {
                    IAMCamera camera = CamConnectionPool.instance.CreateConnection(device).Camera;
                    // A channel whose camera already has a row in the tables is skipped, so adding
                    // a known device again leaves its table rows unchanged.
                    if (CamConnectionPool.instance.GetRowFromCamera(camera) != null)
                        continue;

                    camera.PtzController = Program.PtzController(camera);
                    // Only the ID and model are set here; the connection fills the rest of the row
                    // on the next line.
                    ViewManager.instance.AddTableRow("Camera", row =>
                    {
                        row["CameraID"] = camera.CameraID;
                        row["CamModel"] = camera.CamModel;
                    });
                    CamConnectionPool.instance.UpdateCameraRowFromConnection(camera, ConstantApp.SettingsDB);
                    ViewManager.instance.AddTableRow("CameraGroup", groupId, camera.CameraID);
                    ViewManager.instance.AddTableRow("CameraMonitor", monitorId, camera.CameraID, groupId);
                }
            }
            // The view is applied once, after every channel is added, and the list is rebuilt to
            // show the new devices.
            ViewManager.instance.SetCameraMonitorSettings();
            FillDevices();
        }

        /// <summary>
        /// Removes the checked devices, or the selected one when none is checked.
        /// </summary>
        private void btRemoveDevices_Click(object sender, EventArgs e)
        {
            // The cast to IList gives both collection types a common type for the conditional;
            // both yield ListViewItems whose Tags are cameras.
            List<IAMCamera> devices = (lvDevices.CheckedItems.Count > 0 ? (System.Collections.IList)lvDevices.CheckedItems : lvDevices.SelectedItems)
                .Cast<ListViewItem>().Select(item => (IAMCamera)item.Tag).ToList();
            if (devices.Count == 0)
                return;

            // Checked items get the plural question; a single selected item gets the question
            // naming it.
            string question = lvDevices.CheckedItems.Count > 0 ? OptionsFormsMessages.ConfirmRemoveDevicesOptionsForm
                : string.Format(OptionsFormsMessages.ConfirmRemoveDeviceOptionsForm, devices[0].DeviceName);
            if (MessageBox.Show(this, question, OptionsFormsMessages.WarningMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            foreach (IAMCamera camera in devices)
            {
                DataRow row = CamConnectionPool.instance.GetRowFromCamera(camera);
                // Devices without a table row are still disconnected below.
                if (row != null)
                    ViewManager.instance.DeleteTableRow(row);
            }
            // The view is re-applied from the remaining rows before the connections are removed.
            ViewManager.instance.SetCameraMonitorSettings();
            CamConnectionPool.instance.RemoveConnection(devices.Select(CamConnectionPool.instance.GetConnectionForCamera).ToList());
            FillDevices();
        }

        /// <summary>
        /// Also the handler for cbGroups, so changing the group re-reads which monitors show the
        /// device in that group.
        /// </summary>
        private void lvDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            IAMCamera camera = SelectedDevice;
            filling = true;
            gbDevice.Enabled = camera != null;
            int groupId = SelectedGroupId;
            for (int i = 0; i < clbMonitors.Items.Count; i++)
                clbMonitors.SetItemChecked(i, camera != null && ViewManager.instance.FindTableRow("CameraMonitor",
                    string.Format("MonitorID = {0} and CameraID = {1} and GroupID = {2}", i, camera.CameraID, groupId)));
            // With no camera or no OSD config, the title box is emptied.
            tbOSDTitle.Text = camera?.GetOSDConfig()?.Title ?? string.Empty;
            cbSingleChannel.Items.Clear();
            cbMultiChannel.Items.Clear();
            if (camera?.Profiles != null)
            {
                // Only enabled profiles are offered. With stored keys A for full screen and none
                // for multi screen and a connection profile B, the single-channel combo shows A
                // and the multi-channel combo shows B; if no profile matches, neither combo has a
                // selection.
                VideoProfileInfo[] profiles = camera.Profiles.Where(p => p.IsEnable).ToArray();
                cbSingleChannel.Items.AddRange(profiles);
                cbMultiChannel.Items.AddRange(profiles);
                VideoProfileInfo current = profiles.FirstOrDefault(p => p.ProfileKey == camera.conString.ProfileKey);
                cbSingleChannel.SelectedItem = profiles.FirstOrDefault(p => p.ProfileKey == camera.DisplayOnFullScreenProfileKey) ?? current;
                cbMultiChannel.SelectedItem = profiles.FirstOrDefault(p => p.ProfileKey == camera.DisplayOnMultyScreenProfileKey) ?? current;
            }
            filling = false;
        }

        /// <summary>
        /// A monitor checked for the device shows it there in the chosen group (the device joins the group), now or
        /// when the dialog closes; unchecked, the monitor drops it at once, and the group with its last monitor.
        /// </summary>
        private void clbMonitors_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            IAMCamera camera = SelectedDevice;
            int groupId = SelectedGroupId;
            // filling is set while the selection handler sets the checks, so those programmatic
            // checks return here.
            if (filling || camera == null || groupId == -1)
                return;

            string inGroup = string.Format("CameraID = {0} and GroupID = {1}", camera.CameraID, groupId);
            bool apply = true;
            // ItemCheck fires before the item's state changes, so NewValue holds the state being
            // set.
            if (e.NewValue == CheckState.Checked)
            {
                if (!ViewManager.instance.FindTableRow("CameraGroup", inGroup))
                    ViewManager.instance.AddTableRow("CameraGroup", groupId, camera.CameraID);
                ViewManager.instance.AddTableRow("CameraMonitor", e.Index, camera.CameraID, groupId);
                // Yes applies the change now; No leaves it in the tables until the form closes.
                apply = MessageBox.Show(this, string.Format(MainAppMessages.SelectedCameraChangedMessage, e.Index + 1, camera.DeviceName),
                    OptionsFormsMessages.Attention, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
            }
            else
            {
                ViewManager.instance.DeleteTableRows("CameraMonitor", "MonitorID = " + e.Index + " and " + inGroup);
                if (!ViewManager.instance.FindTableRow("CameraMonitor", inGroup))
                    ViewManager.instance.DeleteTableRows("CameraGroup", inGroup);
            }
            // An uncheck always applies at once, and since the whole table set is applied, any
            // earlier deferred change goes with it, so the flag is cleared.
            monitorsPending = !apply;
            if (apply)
                ViewManager.instance.SetCameraMonitorSettings();
        }

        private void btOSDTitle_Click(object sender, EventArgs e)
        {
            IAMCamera camera = SelectedDevice;
            if (camera == null)
                return;

            // A title of spaces only is refused, though a non-blank title is stored untrimmed.
            if (tbOSDTitle.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, OptionsFormsMessages.tbOSDTitleEmptyMessage, OptionsFormsMessages.Attention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            IAMTextOverlay osd = camera.GetOSDConfig();
            osd.Title = tbOSDTitle.Text;
            HHERR_CODE result = camera.SetOSDConfig(osd);
            // The table row is refreshed only when the device accepts the config; otherwise the
            // returned code is shown to the user.
            if (result == HHERR_CODE.HHERR_NOERROR)
                CamConnectionPool.instance.UpdateCameraRowFromConnection(camera, ConstantApp.SettingsDB);
            else
                MessageBox.Show(this, string.Format(OptionsFormsMessages.DeviceUnaccessibleOptionsForm, result), OptionsFormsMessages.Attention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        /// <summary>
        /// The profile shown when the device fills a monitor alone (single channel) or shares it (multi channel);
        /// the displayed stream switches in the background, as the profile window does.
        /// </summary>
        private void cbChannelProfile_SelectedIndexChanged(object sender, EventArgs e)
        {
            IAMCamera camera = SelectedDevice;
            // Both profile combos share this handler; the sender tells which display key to set.
            var profile = ((ComboBox)sender).SelectedItem as VideoProfileInfo;
            if (filling || camera == null || profile == null)
                return;

            if (sender == cbSingleChannel)
                camera.DisplayOnFullScreenProfileKey = profile.ProfileKey;
            else
                camera.DisplayOnMultyScreenProfileKey = profile.ProfileKey;
            // Switching the stream and saving the row run off the UI thread, so the handler
            // returns at once.
            Task.Run(() =>
            {
                ViewManager.instance.ChangeCurrentProfile(camera);
                CamConnectionPool.instance.UpdateCameraRowFromConnection(camera, ConstantApp.SettingsDB);
            });
        }

        private void btUserGrid_Click(object sender, EventArgs e)
        {
            // The grid editor runs modally and saves on its own; nothing here reads its result.
            using (var form = new UserGridForm())
            {
                form.ShowDialog(this);
            }
        }

        private void btAudioDevices_Click(object sender, EventArgs e)
        {
            // The dialog starts with the devices now in use.
            using (var form = new AudioDevicesForm(AudioDeviceManager.CaptureDevice, AudioDeviceManager.RenderDevice))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                // A device left unchosen stores a null ID, but the current device stays in use
                // because the Set calls below are skipped for it.
                Settings.instance.AudioCaptureDeviceID = form.CaptureDevice?.ID;
                Settings.instance.AudioRenderDeviceID = form.RenderDevice?.ID;
                Settings.instance.SaveSettings(ConstantApp.SettingsDB);
                if (form.CaptureDevice != null)
                    AudioDeviceManager.SetCaptureDevice(form.CaptureDevice.ID);
                if (form.RenderDevice != null)
                    AudioDeviceManager.SetRenderDevice(form.RenderDevice.ID);
                // The view gets the render device actually in use after the calls above.
                ViewManager.instance.SetSelectedAudioRenderDevice(AudioDeviceManager.RenderDevice);
            }
        }

        private void btNetworkTimeouts_Click(object sender, EventArgs e)
        {
            // The dialog edits a clone, so Cancel leaves the saved timeouts untouched.
            using (var form = new NetworkTimeoutsForm((NetworkTimeoutAggregator)Settings.instance.NetworkTimeouts.Clone()))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                Settings.instance.NetworkTimeouts = form.NetworkTimeouts;
                Settings.instance.SaveSettings(ConstantApp.SettingsDB);
                MessageBox.Show(this, OptionsFormsMessages.ConnectionSettingsChangedMessage, OptionsFormsMessages.Attention, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btJoystickButtons_Click(object sender, EventArgs e)
        {
            // The dialog edits the shared joystick settings directly; they are written to the
            // settings database only on OK.
            using (var form = new ButtonSettingForm(JoystickSettings.instance))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    JoystickSettings.instance.SaveSettings(ConstantApp.SettingsDB);
            }
        }
    }
}
