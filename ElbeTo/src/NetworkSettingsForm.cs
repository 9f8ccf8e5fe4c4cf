/*
 * Shows, read-only, the network settings a device node reports, with one tab per entry returned by
 * GetDeviceInfo. On Load, entries fill the designer's tab pages in order, and then copies of the
 * first page built by CreateTabPage once those run out. Each page's controls are matched to fields
 * by name prefix, so copies keep the original name followed by a suffix. Closing the form by any
 * route cancels the token source created with it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Linq;
using Peldatro.Camera;

namespace ElbeTo
{
    public class NetworkSettingsForm : Form
    {
        /// <summary>
        /// Source of the data shown. It may be null, and then Load leaves the designer page as it
        /// is.
        /// </summary>
        private DeviceNode deviceNode;
        private CancellationTokenSource cancelTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Taken from cancelTokenSource in the constructor, so it is cancelled when the form starts
        /// closing.
        /// </summary>
        CancellationToken cancelToken;
        
        public NetworkSettingsForm(DeviceNode deviceNode)
        {
            InitializeComponent();

            // Must follow InitializeComponent, because that is where shadowComponent is created.
            shadowComponent.Initialize(this);
            cancelToken = cancelTokenSource.Token;
            this.deviceNode = deviceNode;
        }

        private void NetworkSettingsForm_Load(object sender, EventArgs e)
        {
            if(deviceNode != null)
            {
                int index = 0;
                // index counts the pages already used. With one designer page and three entries,
                // the first entry fills page 0 and the other two get new pages.
                foreach(var info in deviceNode.GetDeviceInfo())
                {
                    try
                    {
                        TabPage page = null;
                        if (index < tabControl.TabPages.Count)
                        {
                            page = tabControl.TabPages[index++];
                        }
                        else
                        {
                            // сам TabPage не копируется (его при добавлении к коллекции
                            // устанавливает и отслеживает сам класс), поэтому создаст
                            // максимальную копию первой страницы...
                            page = CreateTabPage(tabControl.TabPages[0], info.MainNetworkInterfaceType == Peldatro.NetworkDeviceInfo.ConnectionType.Ethernet);
                            index++;
                        }

                        // The tab caption is the name of the interface type's enum value.
                        page.Text = info.MainNetworkInterfaceType.ToString();
                        foreach (Control item in page.Controls)
                        {
                            // StartsWith rather than equality lets copied controls, such as
                            // iptbIP_2, match too. Labels match none of these prefixes and keep
                            // their text.
                            if (item.Name.StartsWith("iptbIP"))
                                item.Text = info.IPAddress;
                            else if (item.Name.StartsWith("tbHTTP"))
                                item.Text = info.WebPort.ToString();
                            else if (item.Name.StartsWith("tbData"))
                                item.Text = info.DataPort.ToString();
                            else if (item.Name.StartsWith("tbModel"))
                                item.Text = info.Model;
                            else if (item.Name.StartsWith("tbName"))
                                item.Text = info.Name;
                            else if (item.Name.StartsWith("iptbGateway"))
                                item.Text = info.Gateway;
                            else if (item.Name.StartsWith("iptbMask"))
                                item.Text = info.Mask;
                            else if (item.Name.StartsWith("tbMAC"))
                                item.Text = info.MacAddressPresent;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while filling a page is rethrown as
                        // ShowNetworkConfigException. It carries the entry's IP address and data
                        // port together with the original exception.
                        var conString = new VideoSource.ConString() { ip = info.IPAddress, port = (ushort)info.DataPort };
                        throw new ShowNetworkConfigException(conString, ex);
                    }
                }
            }
        }

        private void NetworkSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs on every close, including the Exit button and the Escape key, which is mapped
            // to it through CancelButton.
            cancelTokenSource.Cancel();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Builds a page that mimics sample by recreating each of its controls from its runtime
        /// type and copying common properties. firstInOrder puts the page in front, and otherwise
        /// it goes at the end. The page is attached to tabControl before any controls are added, so
        /// the Count read below already includes it.
        /// </summary>
        private TabPage CreateTabPage(TabPage sample, bool firstInOrder)
        {
            var newPage = new TabPage { Top = sample.Top, Left = sample.Left, Width = sample.Width, Height = sample.Height, BackColor = sample.BackColor };
            if(firstInOrder)
                tabControl.TabPages.Insert(0, newPage);
            else
                tabControl.TabPages.Add(newPage);

            foreach (Control control in sample.Controls)
            {
                var type = control.GetType();
                // Each control type needs a public parameterless constructor, or Activator throws.
                // Applied resources, fonts and type-specific settings such as the IPTextBox
                // Minimum, Maximum and ReadOnlyColor are not carried over.
                var newControl = Activator.CreateInstance(type) as Control;
                // The name suffix is TabPages.Count after the new page has joined. With one
                // designer page, the first copy's controls therefore end in _2, for example
                // tbMAC_2.
                newPage.Controls.Add(newControl);

                // генерируем уникальное имя для контрола
                newControl.Name = $"{control.Name}_{tabControl.TabPages.Count}";
                newControl.Top = control.Top;
                newControl.Left = control.Left;
                newControl.Width = control.Width;
                newControl.Height = control.Height;
                newControl.ForeColor = control.ForeColor;
                newControl.BackColor = control.BackColor;
                newControl.Text = control.Text;
                newControl.Enabled = control.Enabled;
                newControl.Visible = control.Visible;

                // ReadOnly is copied by reflection for any type that exposes a public instance
                // property of that name, such as TextBox and IPTextBox here. Taking the first
                // match avoids the ambiguity error that GetProperty raises when a type declares
                // the name at more than one level.
                if (type.GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(p => p.Name == "ReadOnly") is PropertyInfo pi)
                    pi.SetValue(newControl, pi.GetValue(control));
            }

            return newPage;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkSettingsForm));
            this.ModelLabel = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.NameLabel = new System.Windows.Forms.Label();
            this.MACLabel = new System.Windows.Forms.Label();
            this.SubnetLabel = new System.Windows.Forms.Label();
            this.GatewayLabel = new System.Windows.Forms.Label();
            this.HTTPPortLabel = new System.Windows.Forms.Label();
            this.DataPortLabel = new System.Windows.Forms.Label();
            this.IPLabel = new System.Windows.Forms.Label();
            this.tbData = new System.Windows.Forms.TextBox();
            this.tbHTTP = new System.Windows.Forms.TextBox();
            this.tbMAC = new System.Windows.Forms.TextBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tbModel = new System.Windows.Forms.TextBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabPage = new System.Windows.Forms.TabPage();
            this.iptbGateway = new VisualComponents.IPTextBox();
            this.iptbMask = new VisualComponents.IPTextBox();
            this.iptbIP = new VisualComponents.IPTextBox();
            this.shadowComponent = new VisualComponents.ShadowedComponents.ShadowComponent(this.components);
            this.tabControl.SuspendLayout();
            this.tabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // ModelLabel
            // 
            resources.ApplyResources(this.ModelLabel, "ModelLabel");
            this.ModelLabel.Name = "ModelLabel";
            // 
            // btnExit
            // 
            resources.ApplyResources(this.btnExit, "btnExit");
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Name = "btnExit";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // NameLabel
            // 
            resources.ApplyResources(this.NameLabel, "NameLabel");
            this.NameLabel.Name = "NameLabel";
            // 
            // MACLabel
            // 
            resources.ApplyResources(this.MACLabel, "MACLabel");
            this.MACLabel.Name = "MACLabel";
            // 
            // SubnetLabel
            // 
            resources.ApplyResources(this.SubnetLabel, "SubnetLabel");
            this.SubnetLabel.Name = "SubnetLabel";
            // 
            // GatewayLabel
            // 
            resources.ApplyResources(this.GatewayLabel, "GatewayLabel");
            this.GatewayLabel.Name = "GatewayLabel";
            // 
            // HTTPPortLabel
            // 
            resources.ApplyResources(this.HTTPPortLabel, "HTTPPortLabel");
            this.HTTPPortLabel.Name = "HTTPPortLabel";
            // 
            // DataPortLabel
            // 
            resources.ApplyResources(this.DataPortLabel, "DataPortLabel");
            this.DataPortLabel.Name = "DataPortLabel";
            // 
            // IPLabel
            // 
            resources.ApplyResources(this.IPLabel, "IPLabel");
            this.IPLabel.Name = "IPLabel";
            // 
            // tbData
            // 
            resources.ApplyResources(this.tbData, "tbData");
            this.tbData.Name = "tbData";
            this.tbData.ReadOnly = true;
            // 
            // tbHTTP
            // 
            resources.ApplyResources(this.tbHTTP, "tbHTTP");
            this.tbHTTP.Name = "tbHTTP";
            this.tbHTTP.ReadOnly = true;
            // 
            // tbMAC
            // 
            resources.ApplyResources(this.tbMAC, "tbMAC");
            this.tbMAC.Name = "tbMAC";
            this.tbMAC.ReadOnly = true;
            // 
            // tbName
            // 
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            this.tbName.ReadOnly = true;
            // 
            // tbModel
            // 
            resources.ApplyResources(this.tbModel, "tbModel");
            this.tbModel.Name = "tbModel";
            this.tbModel.ReadOnly = true;
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.tabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPage
            // 
            resources.ApplyResources(this.tabPage, "tabPage");
            this.tabPage.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage.Controls.Add(this.ModelLabel);
            this.tabPage.Controls.Add(this.tbModel);
            this.tabPage.Controls.Add(this.iptbGateway);
            this.tabPage.Controls.Add(this.tbName);
            this.tabPage.Controls.Add(this.iptbMask);
            this.tabPage.Controls.Add(this.tbMAC);
            this.tabPage.Controls.Add(this.iptbIP);
            this.tabPage.Controls.Add(this.tbHTTP);
            this.tabPage.Controls.Add(this.IPLabel);
            this.tabPage.Controls.Add(this.tbData);
            this.tabPage.Controls.Add(this.DataPortLabel);
            this.tabPage.Controls.Add(this.NameLabel);
            this.tabPage.Controls.Add(this.HTTPPortLabel);
            this.tabPage.Controls.Add(this.MACLabel);
            this.tabPage.Controls.Add(this.SubnetLabel);
            this.tabPage.Controls.Add(this.GatewayLabel);
            this.tabPage.Name = "tabPage";
            // 
            // iptbGateway
            // 
            resources.ApplyResources(this.iptbGateway, "iptbGateway");
            this.iptbGateway.Maximum = "255.255.255.255";
            this.iptbGateway.Minimum = "0.0.0.0";
            this.iptbGateway.Name = "iptbGateway";
            this.iptbGateway.ReadOnly = true;
            this.iptbGateway.ReadOnlyColor = System.Drawing.SystemColors.Control;
            // 
            // iptbMask
            // 
            resources.ApplyResources(this.iptbMask, "iptbMask");
            this.iptbMask.Maximum = "255.255.255.255";
            this.iptbMask.Minimum = "0.0.0.0";
            this.iptbMask.Name = "iptbMask";
            this.iptbMask.ReadOnly = true;
            this.iptbMask.ReadOnlyColor = System.Drawing.SystemColors.Control;
            // 
            // iptbIP
            // 
            resources.ApplyResources(this.iptbIP, "iptbIP");
            this.iptbIP.Maximum = "255.255.255.255";
            this.iptbIP.Minimum = "0.0.0.0";
            this.iptbIP.Name = "iptbIP";
            this.iptbIP.ReadOnly = true;
            this.iptbIP.ReadOnlyColor = System.Drawing.SystemColors.Control;
            // 
            // shadowComponent
            // 
            this.shadowComponent.ControlsTypes = ((System.Collections.Generic.List<string>)(resources.GetObject("shadowComponent.ControlsTypes")));
            this.shadowComponent.ShadowColor = System.Drawing.Color.Gold;
            this.shadowComponent.ShadowSize = new System.Drawing.Size(2, 2);
            // 
            // NetworkSettingsForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnExit;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.btnExit);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NetworkSettingsForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.NetworkSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.NetworkSettingsForm_Load);
            this.tabControl.ResumeLayout(false);
            this.tabPage.ResumeLayout(false);
            this.tabPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label ModelLabel;
        private System.Windows.Forms.TextBox tbModel;
        private System.Windows.Forms.TextBox tbName;
        private System.Windows.Forms.TextBox tbMAC;
        private System.Windows.Forms.TextBox tbHTTP;
        private System.Windows.Forms.TextBox tbData;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Label NameLabel;
        private System.Windows.Forms.Label MACLabel;
        private System.Windows.Forms.Label SubnetLabel;
        private System.Windows.Forms.Label GatewayLabel;
        private System.Windows.Forms.Label HTTPPortLabel;
        private System.Windows.Forms.Label DataPortLabel;
        private System.Windows.Forms.Label IPLabel;
        private VisualComponents.IPTextBox iptbIP;
        private VisualComponents.IPTextBox iptbMask;
        private VisualComponents.IPTextBox iptbGateway;
        private VisualComponents.ShadowedComponents.ShadowComponent shadowComponent;
        private System.Windows.Forms.TabControl tabControl;
        /// <summary>
        /// The designer page is the template that CreateTabPage copies and the first page that Load
        /// fills.
        /// </summary>
        private System.Windows.Forms.TabPage tabPage;
    }
}
#endregion
