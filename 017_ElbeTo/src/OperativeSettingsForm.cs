/*
 * Shows the network settings of one DeviceInfo handed to the constructor. The constructor builds
 * the controls, attaches the shadow effect and takes the token from the shared source. On Load,
 * the device's fields are copied into the read-only boxes. Closing the form by any route cancels
 * that source.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using Peldatro.Camera;
using Peldatro.CamSearch;

namespace ElbeTo
{
    public partial class OperativeSettingsForm : Form
    {
        public OperativeSettingsForm(DeviceInfo deviceInfo)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because shadowComponent is created there and is
            // null before it.
            shadowComponent.Initialize(this);

            // Field initializers run before this body, so cancelTokenSource already exists here.
            cancelToken = cancelTokenSource.Token;
            DeviceInfo = deviceInfo;
        }

        private Dictionary<string, string> cameraParameters = new Dictionary<string, string>();

        private CancellationTokenSource
            cancelTokenSource = new CancellationTokenSource();

        public DeviceInfo DeviceInfo { get; set; }

        private void NetworkSettingsForm_Load(object sender, EventArgs e)
        {
            if (DeviceInfo != null)
            {
                try
                {
                    iptbIP.Text = DeviceInfo.IPAddress;
                    tbHTTP.Text = DeviceInfo.WebPort.ToString();
                    tbData.Text = DeviceInfo.DataPort.ToString();

                    tbModel.Text = DeviceInfo.Model;
                    tbName.Text = DeviceInfo.Name;
                    iptbGateway.Text = DeviceInfo.Gateway;
                    iptbDNS.Text = DeviceInfo.DNS;
                    iptbMask.Text = DeviceInfo.Mask;
                    tbMAC.Text = DeviceInfo.MacAddressPresent;
                }
                catch (Exception exc)
                {
                    // Any failure while filling the boxes is rethrown with the device address and
                    // data port. The port is cast to ushort unchecked, so for example 65536
                    // becomes 0.
                    throw new ShowNetworkConfigException(
                        new VideoSource.ConString
                        {
                            ip = DeviceInfo.IPAddress,
                            port = (ushort)DeviceInfo.DataPort
                        }, exc);
                }
            }
        }

        private void OperativeSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close path, including the Exit button and Escape.
            cancelTokenSource.Cancel();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, which cancels the token source.
            Close();
        }
    }
}
