/*
 * Lets the user choose a capture and a render audio device. The constructor fills both drop-down
 * lists from a newly created enumerator and preselects the caller's devices. The OK handler copies
 * the chosen items into the two properties, which the caller reads after the dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Peldatro.WaveWrapper;

namespace RenveBex
{
    public partial class AudioDevicesForm : Form
    {
        public AudioDevicesForm(AudioDeviceInfo selectedCaptureDevice, AudioDeviceInfo selectedRenderDevice)
        {
            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;

            AudioDeviceEnumerator enumerator = AudioDeviceEnumerator.Create();

            this.FillAudioDevicesCombo(cbMicrophones, enumerator.GetCaptureDevicesInfo(),
                selectedCaptureDevice, enumerator.DeviceNotFoundMessage);

            this.FillAudioDevicesCombo(cbSpeakers, enumerator.GetRenderDevicesInfo(),
                selectedRenderDevice, enumerator.DeviceNotFoundMessage);

            // Both properties start as the system defaults, not as the preselected devices. They
            // change only if OK is pressed while a real device is selected.
            this.CaptureDevice = enumerator.GetDefaultCaptureDeviceInfo();
            this.RenderDevice = enumerator.GetDefaultRenderDeviceInfo();
        }

        public AudioDeviceInfo CaptureDevice { get; private set; }

        public AudioDeviceInfo RenderDevice { get; private set; }

        private void FillAudioDevicesCombo(ComboBox cb, List<AudioDeviceInfo> devices,
            AudioDeviceInfo selectedDevice, string deviceNotFoundMsg)
        {
            cb.Items.Clear();

            if (devices.Count > 0)
            {
                // FindIndex returns -1 when the wanted device is absent or null, so the first
                // entry is selected instead. For example, three devices with no match select index
                // 0.
                int selectedIndex = devices.FindIndex(p => p == selectedDevice);

                selectedIndex = (selectedIndex < 0) ? 0 : selectedIndex;

                cb.Items.AddRange(devices.ToArray());
                cb.SelectedIndex = selectedIndex;
            }
            else
            {
                cb.Items.Add(deviceNotFoundMsg);

                cb.SelectedIndex = 0;
            }
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // When the list holds only the not-found message, SelectedItem is a string, so the
            // cast yields null and the property keeps its default.
            AudioDeviceInfo device = cbMicrophones.SelectedItem as AudioDeviceInfo;

            if (device != null)
            {
                this.CaptureDevice = device;
            }

            device = cbSpeakers.SelectedItem as AudioDeviceInfo;

            if (device != null)
            {
                this.RenderDevice = device;
            }
        }
    }
}
