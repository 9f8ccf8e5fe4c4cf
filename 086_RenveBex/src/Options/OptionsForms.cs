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
using Peldatro.ViewManager;
using RenveBex.Common;
using RenveBex.Forms.MasterGrids;
using VideoSource;

namespace RenveBex.Options
{
    /// <summary>
    /// Настройки программы: устройства, пользовательская сетка, аудиоустройства, сетевые таймауты, безопасность, джойстик
    /// </summary>
    public partial class OptionsForms : Form
    {
        /// <summary>
        /// Set while the device controls are filled, so their change handlers do not write back.
        /// </summary>
        private bool filling;

        public OptionsForms()
        {
            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;
            lbSingleChannel.Text = OptionsFormsMessages.SingleChannelMode;
            lbMultiChannel.Text = OptionsFormsMessages.MultiChannelMode;
            FillDevices();
        }

        private IAMCamera SelectedDevice
        {
            get { return lvDevices.SelectedItems.Count > 0 ? (IAMCamera)lvDevices.SelectedItems[0].Tag : null; }
        }

        private void FillDevices()
        {
            lvDevices.Items.Clear();
            foreach (IAMCamera camera in CamConnectionPool.instance.GetCameraList())
            {
                lvDevices.Items.Add(new ListViewItem(new[] { camera.DeviceName, camera.conString.ip, camera.CamModel }) { Tag = camera });
            }
            lvDevices_SelectedIndexChanged(lvDevices, EventArgs.Empty);
        }

        /// <summary>
        /// Each channel the connection dialog returns joins the pool, the camera table and the current group on the
        /// current monitor, where it takes a free cell.
        /// </summary>
        private void btAddDevice_Click(object sender, EventArgs e)
        {
            using (var form = new ConForm { NetworkTimeouts = Settings.instance.NetworkTimeouts, DeviceAddingPolicy = new IpvDeviceAddingPolicy() })
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                int groupId = ViewManager.instance.GetCurrentGroupID();
                int monitorId = ViewManager.instance.GetMonitorList[0].MonitorID;
                foreach (IAMCamera device in form.DevicesByChannels)
                {
                    IAMCamera camera = CamConnectionPool.instance.CreateConnection(device).Camera;
                    if (CamConnectionPool.instance.GetRowFromCamera(camera) != null)
                        continue;

                    camera.PtzController = Program.PtzController(camera);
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
            ViewManager.instance.SetCameraMonitorSettings();
            FillDevices();
        }

        /// <summary>
        /// Removes the checked devices, or the selected one when none is checked.
        /// </summary>
        private void btRemoveDevices_Click(object sender, EventArgs e)
        {
            List<IAMCamera> devices = (lvDevices.CheckedItems.Count > 0 ? (System.Collections.IList)lvDevices.CheckedItems : lvDevices.SelectedItems)
                .Cast<ListViewItem>().Select(item => (IAMCamera)item.Tag).ToList();
            if (devices.Count == 0)
                return;

            string question = lvDevices.CheckedItems.Count > 0 ? OptionsFormsMessages.ConfirmRemoveDevicesOptionsForm
                : string.Format(OptionsFormsMessages.ConfirmRemoveDeviceOptionsForm, devices[0].DeviceName);
            if (MessageBox.Show(this, question, OptionsFormsMessages.WarningMessage, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            foreach (IAMCamera camera in devices)
            {
                DataRow row = CamConnectionPool.instance.GetRowFromCamera(camera);
                if (row != null)
                    ViewManager.instance.DeleteTabelRow(row);
            }
            ViewManager.instance.SetCameraMonitorSettings();
            CamConnectionPool.instance.RemoveConnection(devices.Select(CamConnectionPool.instance.GetConnectionForCamera).ToList());
            FillDevices();
        }

        private void lvDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            IAMCamera camera = SelectedDevice;
            filling = true;
            gbDevice.Enabled = camera != null;
            tbOSDTitle.Text = camera?.GetOSDConfig()?.Title ?? string.Empty;
            cbSingleChannel.Items.Clear();
            cbMultiChannel.Items.Clear();
            if (camera?.Profiles != null)
            {
                VideoProfileInfo[] profiles = camera.Profiles.Where(p => p.IsEnable).ToArray();
                cbSingleChannel.Items.AddRange(profiles);
                cbMultiChannel.Items.AddRange(profiles);
                VideoProfileInfo current = profiles.FirstOrDefault(p => p.ProfileKey == camera.conString.ProfileKey);
                cbSingleChannel.SelectedItem = profiles.FirstOrDefault(p => p.ProfileKey == camera.DisplayOnFullScreenProfileKey) ?? current;
                cbMultiChannel.SelectedItem = profiles.FirstOrDefault(p => p.ProfileKey == camera.DisplayOnMultyScreenProfileKey) ?? current;
            }
            filling = false;
        }

        private void btOSDTitle_Click(object sender, EventArgs e)
        {
            IAMCamera camera = SelectedDevice;
            if (camera == null)
                return;

            if (tbOSDTitle.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, OptionsFormsMessages.tbOSDTitleEmptyMessage, OptionsFormsMessages.Attention, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            IAMTextOverlay osd = camera.GetOSDConfig();
            osd.Title = tbOSDTitle.Text;
            HHERR_CODE result = camera.SetOSDConfig(osd);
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
            var profile = ((ComboBox)sender).SelectedItem as VideoProfileInfo;
            if (filling || camera == null || profile == null)
                return;

            if (sender == cbSingleChannel)
                camera.DisplayOnFullScreenProfileKey = profile.ProfileKey;
            else
                camera.DisplayOnMultyScreenProfileKey = profile.ProfileKey;
            Task.Run(() =>
            {
                ViewManager.instance.ChangeCurrentProfile(camera);
                CamConnectionPool.instance.UpdateCameraRowFromConnection(camera, ConstantApp.SettingsDB);
            });
        }

        private void btUserGrid_Click(object sender, EventArgs e)
        {
            using (var form = new UserGridForm())
            {
                form.ShowDialog(this);
            }
        }

        private void btAudioDevices_Click(object sender, EventArgs e)
        {
            using (var form = new AudioDevicesForm(AudioDeviceManager.CaptureDevice, AudioDeviceManager.RenderDevice))
            {
                if (form.ShowDialog(this) != DialogResult.OK)
                    return;

                Settings.instance.AudioCaptureDeviceID = form.CaptureDevice?.ID;
                Settings.instance.AudioRenderDeviceID = form.RenderDevice?.ID;
                Settings.instance.SaveSettings(ConstantApp.SettingsDB);
                if (form.CaptureDevice != null)
                    AudioDeviceManager.SetCaptureDevice(form.CaptureDevice.ID);
                if (form.RenderDevice != null)
                    AudioDeviceManager.SetRenderDevice(form.RenderDevice.ID);
                ViewManager.instance.SetSelectedAudioRenderDevice(AudioDeviceManager.RenderDevice);
            }
        }

        private void btNetworkTimeouts_Click(object sender, EventArgs e)
        {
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
            using (var form = new ButtonSettingForm(JoystickSettings.instance))
            {
                if (form.ShowDialog(this) == DialogResult.OK)
                    JoystickSettings.instance.SaveSettings(ConstantApp.SettingsDB);
            }
        }
    }
}
