/*
 * Declares and builds the controls of a fixed-size dialog that shows one device's network
 * parameters. Every text box and IP box is set read-only, so the form only displays values. The
 * Exit button is also the form's CancelButton, so pressing Escape closes the form too. The Load
 * and FormClosing handlers that fill and tear down the form are wired here to methods in the other
 * part of the class.
 */
namespace ElbeTo
{
    partial class OperativeSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
        private System.Windows.Forms.Label DNSLabel;
        private System.Windows.Forms.Label HTTPPortLabel;
        private System.Windows.Forms.Label DataPortLabel;
        private System.Windows.Forms.Label IPLabel;
        private VisualComponents.IPTextBox iptbIP;
        private VisualComponents.IPTextBox iptbMask;
        private VisualComponents.IPTextBox iptbGateway;
        private VisualComponents.IPTextBox iptbDNS;


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns shadowComponent, which InitializeComponent constructs with
            // this.components, so disposing the container releases it as well.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperativeSettingsForm));
            this.ModelLabel = new System.Windows.Forms.Label();
            this.btnExit = new System.Windows.Forms.Button();
            this.NameLabel = new System.Windows.Forms.Label();
            this.MACLabel = new System.Windows.Forms.Label();
            this.SubnetLabel = new System.Windows.Forms.Label();
            this.GatewayLabel = new System.Windows.Forms.Label();
            this.DNSLabel = new System.Windows.Forms.Label();
            this.HTTPPortLabel = new System.Windows.Forms.Label();
            this.DataPortLabel = new System.Windows.Forms.Label();
            this.IPLabel = new System.Windows.Forms.Label();
            this.tbData = new System.Windows.Forms.TextBox();
            this.tbHTTP = new System.Windows.Forms.TextBox();
            this.tbMAC = new System.Windows.Forms.TextBox();
            this.tbName = new System.Windows.Forms.TextBox();
            this.tbModel = new System.Windows.Forms.TextBox();
            this.iptbDNS = new VisualComponents.IPTextBox();
            this.iptbGateway = new VisualComponents.IPTextBox();
            this.iptbMask = new VisualComponents.IPTextBox();
            this.iptbIP = new VisualComponents.IPTextBox();
            this.shadowComponent = new VisualComponents.ShadowedComponents.ShadowComponent(this.components);
            this.SuspendLayout();
            // 
            // ModelLabel
            // 
            this.ModelLabel.AutoSize = true;
            this.ModelLabel.Location = new System.Drawing.Point(12, 18);
            this.ModelLabel.Name = "ModelLabel";
            this.ModelLabel.Size = new System.Drawing.Size(49, 13);
            this.ModelLabel.TabIndex = 0;
            this.ModelLabel.Text = "Модель:";
            // 
            // btnExit
            // 
            this.btnExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnExit.Location = new System.Drawing.Point(163, 267);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 13;
            this.btnExit.Text = "Выйти";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // NameLabel
            // 
            this.NameLabel.AutoSize = true;
            this.NameLabel.Location = new System.Drawing.Point(12, 46);
            this.NameLabel.Name = "NameLabel";
            this.NameLabel.Size = new System.Drawing.Size(60, 13);
            this.NameLabel.TabIndex = 14;
            this.NameLabel.Text = "Название:";
            // 
            // MACLabel
            // 
            this.MACLabel.AutoSize = true;
            this.MACLabel.Location = new System.Drawing.Point(12, 74);
            this.MACLabel.Name = "MACLabel";
            this.MACLabel.Size = new System.Drawing.Size(66, 13);
            this.MACLabel.TabIndex = 15;
            this.MACLabel.Text = "MAC-адрес:";
            // 
            // SubnetLabel
            // 
            this.SubnetLabel.AutoSize = true;
            this.SubnetLabel.Location = new System.Drawing.Point(12, 130);
            this.SubnetLabel.Name = "SubnetLabel";
            this.SubnetLabel.Size = new System.Drawing.Size(87, 13);
            this.SubnetLabel.TabIndex = 16;
            this.SubnetLabel.Text = "Маска подсети:";
            // 
            // GatewayLabel
            // 
            this.GatewayLabel.AutoSize = true;
            this.GatewayLabel.Location = new System.Drawing.Point(12, 158);
            this.GatewayLabel.Name = "GatewayLabel";
            this.GatewayLabel.Size = new System.Drawing.Size(39, 13);
            this.GatewayLabel.TabIndex = 17;
            this.GatewayLabel.Text = "Шлюз:";
            // 
            // DNSLabel
            // 
            this.DNSLabel.AutoSize = true;
            this.DNSLabel.Location = new System.Drawing.Point(12, 186);
            this.DNSLabel.Name = "DNSLabel";
            this.DNSLabel.Size = new System.Drawing.Size(33, 13);
            this.DNSLabel.TabIndex = 18;
            this.DNSLabel.Text = "DNS:";
            // 
            // HTTPPortLabel
            // 
            this.HTTPPortLabel.AutoSize = true;
            this.HTTPPortLabel.Location = new System.Drawing.Point(12, 214);
            this.HTTPPortLabel.Name = "HTTPPortLabel";
            this.HTTPPortLabel.Size = new System.Drawing.Size(65, 13);
            this.HTTPPortLabel.TabIndex = 19;
            this.HTTPPortLabel.Text = "HTTP-порт:";
            // 
            // DataPortLabel
            // 
            this.DataPortLabel.AutoSize = true;
            this.DataPortLabel.Location = new System.Drawing.Point(12, 242);
            this.DataPortLabel.Name = "DataPortLabel";
            this.DataPortLabel.Size = new System.Drawing.Size(75, 13);
            this.DataPortLabel.TabIndex = 20;
            this.DataPortLabel.Text = "Порт данных:";
            // 
            // IPLabel
            // 
            this.IPLabel.AutoSize = true;
            this.IPLabel.Location = new System.Drawing.Point(12, 102);
            this.IPLabel.Name = "IPLabel";
            this.IPLabel.Size = new System.Drawing.Size(53, 13);
            this.IPLabel.TabIndex = 23;
            this.IPLabel.Text = "IP-адрес:";
            // 
            // tbData
            // 
            this.tbData.Location = new System.Drawing.Point(106, 236);
            this.tbData.Name = "tbData";
            this.tbData.ReadOnly = true;
            this.tbData.Size = new System.Drawing.Size(126, 20);
            this.tbData.TabIndex = 9;
            // 
            // tbHTTP
            // 
            this.tbHTTP.Location = new System.Drawing.Point(106, 208);
            this.tbHTTP.Name = "tbHTTP";
            this.tbHTTP.ReadOnly = true;
            this.tbHTTP.Size = new System.Drawing.Size(126, 20);
            this.tbHTTP.TabIndex = 8;
            // 
            // tbMAC
            // 
            this.tbMAC.Location = new System.Drawing.Point(106, 68);
            this.tbMAC.Name = "tbMAC";
            this.tbMAC.ReadOnly = true;
            this.tbMAC.Size = new System.Drawing.Size(126, 20);
            this.tbMAC.TabIndex = 3;
            // 
            // tbName
            // 
            this.tbName.Location = new System.Drawing.Point(106, 40);
            this.tbName.Name = "tbName";
            this.tbName.ReadOnly = true;
            this.tbName.Size = new System.Drawing.Size(126, 20);
            this.tbName.TabIndex = 2;
            // 
            // tbModel
            // 
            this.tbModel.Location = new System.Drawing.Point(106, 12);
            this.tbModel.Name = "tbModel";
            this.tbModel.ReadOnly = true;
            this.tbModel.Size = new System.Drawing.Size(126, 20);
            this.tbModel.TabIndex = 1;
            // 
            // iptbDNS
            // 
            this.iptbDNS.Location = new System.Drawing.Point(106, 180);
            this.iptbDNS.Maximum = "255.255.255.255";
            this.iptbDNS.MaximumSize = new System.Drawing.Size(1000, 200);
            this.iptbDNS.Minimum = "0.0.0.0";
            this.iptbDNS.MinimumSize = new System.Drawing.Size(128, 20);
            this.iptbDNS.Name = "iptbDNS";
            this.iptbDNS.ReadOnly = true;
            this.iptbDNS.Size = new System.Drawing.Size(128, 20);
            this.iptbDNS.TabIndex = 7;
            this.iptbDNS.Text = "0.0.0.0";
            // 
            // iptbGateway
            // 
            this.iptbGateway.Location = new System.Drawing.Point(106, 152);
            this.iptbGateway.Maximum = "255.255.255.255";
            this.iptbGateway.Minimum = "0.0.0.0";
            this.iptbGateway.MinimumSize = new System.Drawing.Size(128, 20);
            this.iptbGateway.Name = "iptbGateway";
            this.iptbGateway.ReadOnly = true;
            this.iptbGateway.Size = new System.Drawing.Size(128, 20);
            this.iptbGateway.TabIndex = 6;
            this.iptbGateway.Text = "0.0.0.0";
            // 
            // iptbMask
            // 
            this.iptbMask.Location = new System.Drawing.Point(106, 124);
            this.iptbMask.Maximum = "255.255.255.255";
            this.iptbMask.Minimum = "0.0.0.0";
            this.iptbMask.MinimumSize = new System.Drawing.Size(128, 20);
            this.iptbMask.Name = "iptbMask";
            this.iptbMask.ReadOnly = true;
            this.iptbMask.Size = new System.Drawing.Size(128, 20);
            this.iptbMask.TabIndex = 5;
            this.iptbMask.Text = "0.0.0.0";
            // 
            // iptbIP
            // 
            this.iptbIP.Location = new System.Drawing.Point(106, 96);
            this.iptbIP.Maximum = "255.255.255.255";
            this.iptbIP.Minimum = "0.0.0.0";
            this.iptbIP.MinimumSize = new System.Drawing.Size(128, 20);
            this.iptbIP.Name = "iptbIP";
            this.iptbIP.ReadOnly = true;
            this.iptbIP.Size = new System.Drawing.Size(128, 20);
            this.iptbIP.TabIndex = 4;
            this.iptbIP.Text = "0.0.0.0";
            // 
            // shadowComponent
            // 
            this.shadowComponent.ControlsTypes = ((System.Collections.Generic.List<string>)(resources.GetObject("shadowComponent.ControlsTypes")));
            this.shadowComponent.ShadowColor = System.Drawing.Color.Gold;
            this.shadowComponent.ShadowSize = new System.Drawing.Size(2, 2);
            // 
            // OperativeSettingsForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnExit;
            this.ClientSize = new System.Drawing.Size(248, 300);
            this.Controls.Add(this.iptbDNS);
            this.Controls.Add(this.iptbGateway);
            this.Controls.Add(this.iptbMask);
            this.Controls.Add(this.iptbIP);
            this.Controls.Add(this.IPLabel);
            this.Controls.Add(this.DataPortLabel);
            this.Controls.Add(this.HTTPPortLabel);
            this.Controls.Add(this.DNSLabel);
            this.Controls.Add(this.GatewayLabel);
            this.Controls.Add(this.SubnetLabel);
            this.Controls.Add(this.MACLabel);
            this.Controls.Add(this.NameLabel);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.tbData);
            this.Controls.Add(this.tbHTTP);
            this.Controls.Add(this.tbMAC);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.tbModel);
            this.Controls.Add(this.ModelLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OperativeSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Сетевые параметры";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OperativeSettingsForm_FormClosing);
            this.Load += new System.EventHandler(this.NetworkSettingsForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Set in the constructor from cancelTokenSource, so it becomes cancelled once FormClosing
        /// cancels that source.
        /// </summary>
        private System.Threading.CancellationToken cancelToken;
        private VisualComponents.ShadowedComponents.ShadowComponent shadowComponent;
    }
}
