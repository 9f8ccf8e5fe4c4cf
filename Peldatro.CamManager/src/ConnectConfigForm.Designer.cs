namespace Peldatro.CamManager
{
   partial class ConnectConfigForm
   {
      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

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
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectConfigForm));
         this.label9 = new System.Windows.Forms.Label();
         this.tbDDNSPass = new System.Windows.Forms.TextBox();
         this.label8 = new System.Windows.Forms.Label();
         this.tbDDNSRegName = new System.Windows.Forms.TextBox();
         this.label7 = new System.Windows.Forms.Label();
         this.tbDDNSProvider = new System.Windows.Forms.TextBox();
         this.cbEnableDDNS = new System.Windows.Forms.CheckBox();
         this.label3 = new System.Windows.Forms.Label();
         this.label2 = new System.Windows.Forms.Label();
         this.lbIPAddress = new System.Windows.Forms.Label();
         this.gbProtocol = new System.Windows.Forms.GroupBox();
         this.rbMulticast = new System.Windows.Forms.RadioButton();
         this.rbUDP = new System.Windows.Forms.RadioButton();
         this.rbTCP = new System.Windows.Forms.RadioButton();
         this.ipMask = new VisualComponents.IPTextBox();
         this.tbDataPort = new System.Windows.Forms.TextBox();
         this.ipDeviceIp = new VisualComponents.IPTextBox();
         this.btOk = new System.Windows.Forms.Button();
         this.btCancel = new System.Windows.Forms.Button();
         this.gbBasicParam = new System.Windows.Forms.GroupBox();
         this.lbURL = new System.Windows.Forms.Label();
         this.ipDNS = new VisualComponents.IPTextBox();
         this.label16 = new System.Windows.Forms.Label();
         this.ipGateway = new VisualComponents.IPTextBox();
         this.label15 = new System.Windows.Forms.Label();
         this.tbWebPort = new System.Windows.Forms.TextBox();
         this.label11 = new System.Windows.Forms.Label();
         this.tbURL = new System.Windows.Forms.TextBox();
         this.lbEnterURL = new System.Windows.Forms.Label();
         this.cbEnterURL = new System.Windows.Forms.CheckBox();
         this.gbDDNS = new System.Windows.Forms.GroupBox();
         this.label17 = new System.Windows.Forms.Label();
         this.tbDDNSServerPort = new System.Windows.Forms.TextBox();
         this.label6 = new System.Windows.Forms.Label();
         this.tbDDNSDomainName = new System.Windows.Forms.TextBox();
         this.tabCNetConfig = new System.Windows.Forms.TabControl();
         this.tpBasicNet = new System.Windows.Forms.TabPage();
         this.gbDetector = new System.Windows.Forms.GroupBox();
         this.lbDetectorPort = new System.Windows.Forms.Label();
         this.tbDetectorPort = new System.Windows.Forms.TextBox();
         this.gbUserSettings = new System.Windows.Forms.GroupBox();
         this.tbDeviceName = new System.Windows.Forms.TextBox();
         this.label10 = new System.Windows.Forms.Label();
         this.tbUserName = new System.Windows.Forms.TextBox();
         this.label13 = new System.Windows.Forms.Label();
         this.label12 = new System.Windows.Forms.Label();
         this.tbPassword = new System.Windows.Forms.TextBox();
         this.tpAdvanced = new System.Windows.Forms.TabPage();
         this.gbNetworkAdvance = new System.Windows.Forms.GroupBox();
         this.tbMulticastPort = new System.Windows.Forms.TextBox();
         this.label5 = new System.Windows.Forms.Label();
         this.label4 = new System.Windows.Forms.Label();
         this.label14 = new System.Windows.Forms.Label();
         this.ipMulticast = new VisualComponents.IPTextBox();
         this.gbProtocol.SuspendLayout();
         this.gbBasicParam.SuspendLayout();
         this.gbDDNS.SuspendLayout();
         this.tabCNetConfig.SuspendLayout();
         this.tpBasicNet.SuspendLayout();
         this.gbDetector.SuspendLayout();
         this.gbUserSettings.SuspendLayout();
         this.tpAdvanced.SuspendLayout();
         this.gbNetworkAdvance.SuspendLayout();
         this.SuspendLayout();
         // 
         // label9
         // 
         resources.ApplyResources(this.label9, "label9");
         this.label9.Name = "label9";
         // 
         // tbDDNSPass
         // 
         resources.ApplyResources(this.tbDDNSPass, "tbDDNSPass");
         this.tbDDNSPass.Name = "tbDDNSPass";
         // 
         // label8
         // 
         resources.ApplyResources(this.label8, "label8");
         this.label8.Name = "label8";
         // 
         // tbDDNSRegName
         // 
         resources.ApplyResources(this.tbDDNSRegName, "tbDDNSRegName");
         this.tbDDNSRegName.Name = "tbDDNSRegName";
         // 
         // label7
         // 
         resources.ApplyResources(this.label7, "label7");
         this.label7.Name = "label7";
         // 
         // tbDDNSProvider
         // 
         resources.ApplyResources(this.tbDDNSProvider, "tbDDNSProvider");
         this.tbDDNSProvider.Name = "tbDDNSProvider";
         // 
         // cbEnableDDNS
         // 
         resources.ApplyResources(this.cbEnableDDNS, "cbEnableDDNS");
         this.cbEnableDDNS.Name = "cbEnableDDNS";
         this.cbEnableDDNS.UseVisualStyleBackColor = true;
         this.cbEnableDDNS.CheckedChanged += new System.EventHandler(this.EnableDisableDDNS);
         // 
         // label3
         // 
         resources.ApplyResources(this.label3, "label3");
         this.label3.Name = "label3";
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.Name = "label2";
         // 
         // lbIPAddress
         // 
         resources.ApplyResources(this.lbIPAddress, "lbIPAddress");
         this.lbIPAddress.Name = "lbIPAddress";
         // 
         // gbProtocol
         // 
         resources.ApplyResources(this.gbProtocol, "gbProtocol");
         this.gbProtocol.Controls.Add(this.rbMulticast);
         this.gbProtocol.Controls.Add(this.rbUDP);
         this.gbProtocol.Controls.Add(this.rbTCP);
         this.gbProtocol.Name = "gbProtocol";
         this.gbProtocol.TabStop = false;
         // 
         // rbMulticast
         // 
         resources.ApplyResources(this.rbMulticast, "rbMulticast");
         this.rbMulticast.Name = "rbMulticast";
         this.rbMulticast.TabStop = true;
         this.rbMulticast.UseVisualStyleBackColor = true;
         // 
         // rbUDP
         // 
         resources.ApplyResources(this.rbUDP, "rbUDP");
         this.rbUDP.Name = "rbUDP";
         this.rbUDP.TabStop = true;
         this.rbUDP.UseVisualStyleBackColor = true;
         // 
         // rbTCP
         // 
         resources.ApplyResources(this.rbTCP, "rbTCP");
         this.rbTCP.Name = "rbTCP";
         this.rbTCP.TabStop = true;
         this.rbTCP.UseVisualStyleBackColor = true;
         // 
         // ipMask
         // 
         resources.ApplyResources(this.ipMask, "ipMask");
         this.ipMask.Maximum = "255.255.255.255";
         this.ipMask.Minimum = "0.0.0.0";
         this.ipMask.Name = "ipMask";
         // 
         // tbDataPort
         // 
         resources.ApplyResources(this.tbDataPort, "tbDataPort");
         this.tbDataPort.Name = "tbDataPort";
         // 
         // ipDeviceIp
         // 
         resources.ApplyResources(this.ipDeviceIp, "ipDeviceIp");
         this.ipDeviceIp.Maximum = "255.255.255.255";
         this.ipDeviceIp.Minimum = "0.0.0.0";
         this.ipDeviceIp.Name = "ipDeviceIp";
         // 
         // btOk
         // 
         resources.ApplyResources(this.btOk, "btOk");
         this.btOk.DialogResult = System.Windows.Forms.DialogResult.OK;
         this.btOk.Name = "btOk";
         this.btOk.UseVisualStyleBackColor = true;
         this.btOk.Click += new System.EventHandler(this.btOk_Click);
         // 
         // btCancel
         // 
         resources.ApplyResources(this.btCancel, "btCancel");
         this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btCancel.Name = "btCancel";
         this.btCancel.UseVisualStyleBackColor = true;
         // 
         // gbBasicParam
         // 
         resources.ApplyResources(this.gbBasicParam, "gbBasicParam");
         this.gbBasicParam.Controls.Add(this.lbIPAddress);
         this.gbBasicParam.Controls.Add(this.lbURL);
         this.gbBasicParam.Controls.Add(this.ipDNS);
         this.gbBasicParam.Controls.Add(this.label16);
         this.gbBasicParam.Controls.Add(this.ipGateway);
         this.gbBasicParam.Controls.Add(this.label15);
         this.gbBasicParam.Controls.Add(this.tbWebPort);
         this.gbBasicParam.Controls.Add(this.label11);
         this.gbBasicParam.Controls.Add(this.tbDataPort);
         this.gbBasicParam.Controls.Add(this.ipMask);
         this.gbBasicParam.Controls.Add(this.label2);
         this.gbBasicParam.Controls.Add(this.label3);
         this.gbBasicParam.Controls.Add(this.ipDeviceIp);
         this.gbBasicParam.Controls.Add(this.tbURL);
         this.gbBasicParam.Name = "gbBasicParam";
         this.gbBasicParam.TabStop = false;
         // 
         // lbURL
         // 
         resources.ApplyResources(this.lbURL, "lbURL");
         this.lbURL.Name = "lbURL";
         // 
         // ipDNS
         // 
         resources.ApplyResources(this.ipDNS, "ipDNS");
         this.ipDNS.Maximum = "255.255.255.255";
         this.ipDNS.Minimum = "0.0.0.0";
         this.ipDNS.Name = "ipDNS";
         // 
         // label16
         // 
         resources.ApplyResources(this.label16, "label16");
         this.label16.Name = "label16";
         // 
         // ipGateway
         // 
         resources.ApplyResources(this.ipGateway, "ipGateway");
         this.ipGateway.Maximum = "255.255.255.255";
         this.ipGateway.Minimum = "0.0.0.0";
         this.ipGateway.Name = "ipGateway";
         // 
         // label15
         // 
         resources.ApplyResources(this.label15, "label15");
         this.label15.Name = "label15";
         // 
         // tbWebPort
         // 
         resources.ApplyResources(this.tbWebPort, "tbWebPort");
         this.tbWebPort.Name = "tbWebPort";
         // 
         // label11
         // 
         resources.ApplyResources(this.label11, "label11");
         this.label11.Name = "label11";
         // 
         // tbURL
         // 
         resources.ApplyResources(this.tbURL, "tbURL");
         this.tbURL.Name = "tbURL";
         // 
         // lbEnterURL
         // 
         resources.ApplyResources(this.lbEnterURL, "lbEnterURL");
         this.lbEnterURL.Name = "lbEnterURL";
         // 
         // cbEnterURL
         // 
         resources.ApplyResources(this.cbEnterURL, "cbEnterURL");
         this.cbEnterURL.Name = "cbEnterURL";
         this.cbEnterURL.UseVisualStyleBackColor = true;
         this.cbEnterURL.CheckedChanged += new System.EventHandler(this.cbEnterURL_CheckedChanged);
         // 
         // gbDDNS
         // 
         resources.ApplyResources(this.gbDDNS, "gbDDNS");
         this.gbDDNS.Controls.Add(this.label17);
         this.gbDDNS.Controls.Add(this.tbDDNSServerPort);
         this.gbDDNS.Controls.Add(this.label6);
         this.gbDDNS.Controls.Add(this.tbDDNSDomainName);
         this.gbDDNS.Controls.Add(this.label9);
         this.gbDDNS.Controls.Add(this.label7);
         this.gbDDNS.Controls.Add(this.tbDDNSPass);
         this.gbDDNS.Controls.Add(this.cbEnableDDNS);
         this.gbDDNS.Controls.Add(this.label8);
         this.gbDDNS.Controls.Add(this.tbDDNSProvider);
         this.gbDDNS.Controls.Add(this.tbDDNSRegName);
         this.gbDDNS.Name = "gbDDNS";
         this.gbDDNS.TabStop = false;
         // 
         // label17
         // 
         resources.ApplyResources(this.label17, "label17");
         this.label17.Name = "label17";
         // 
         // tbDDNSServerPort
         // 
         resources.ApplyResources(this.tbDDNSServerPort, "tbDDNSServerPort");
         this.tbDDNSServerPort.Name = "tbDDNSServerPort";
         // 
         // label6
         // 
         resources.ApplyResources(this.label6, "label6");
         this.label6.Name = "label6";
         // 
         // tbDDNSDomainName
         // 
         resources.ApplyResources(this.tbDDNSDomainName, "tbDDNSDomainName");
         this.tbDDNSDomainName.Name = "tbDDNSDomainName";
         // 
         // tabCNetConfig
         // 
         resources.ApplyResources(this.tabCNetConfig, "tabCNetConfig");
         this.tabCNetConfig.Controls.Add(this.tpBasicNet);
         this.tabCNetConfig.Controls.Add(this.tpAdvanced);
         this.tabCNetConfig.Name = "tabCNetConfig";
         this.tabCNetConfig.SelectedIndex = 0;
         this.tabCNetConfig.TabStop = false;
         // 
         // tpBasicNet
         // 
         resources.ApplyResources(this.tpBasicNet, "tpBasicNet");
         this.tpBasicNet.Controls.Add(this.gbDetector);
         this.tpBasicNet.Controls.Add(this.gbUserSettings);
         this.tpBasicNet.Controls.Add(this.lbEnterURL);
         this.tpBasicNet.Controls.Add(this.gbBasicParam);
         this.tpBasicNet.Controls.Add(this.cbEnterURL);
         this.tpBasicNet.Controls.Add(this.gbProtocol);
         this.tpBasicNet.Name = "tpBasicNet";
         this.tpBasicNet.UseVisualStyleBackColor = true;
         // 
         // gbDetector
         // 
         resources.ApplyResources(this.gbDetector, "gbDetector");
         this.gbDetector.Controls.Add(this.lbDetectorPort);
         this.gbDetector.Controls.Add(this.tbDetectorPort);
         this.gbDetector.Name = "gbDetector";
         this.gbDetector.TabStop = false;
         // 
         // lbDetectorPort
         // 
         resources.ApplyResources(this.lbDetectorPort, "lbDetectorPort");
         this.lbDetectorPort.Name = "lbDetectorPort";
         // 
         // tbDetectorPort
         // 
         resources.ApplyResources(this.tbDetectorPort, "tbDetectorPort");
         this.tbDetectorPort.Name = "tbDetectorPort";
         // 
         // gbUserSettings
         // 
         resources.ApplyResources(this.gbUserSettings, "gbUserSettings");
         this.gbUserSettings.Controls.Add(this.tbDeviceName);
         this.gbUserSettings.Controls.Add(this.label10);
         this.gbUserSettings.Controls.Add(this.tbUserName);
         this.gbUserSettings.Controls.Add(this.label13);
         this.gbUserSettings.Controls.Add(this.label12);
         this.gbUserSettings.Controls.Add(this.tbPassword);
         this.gbUserSettings.Name = "gbUserSettings";
         this.gbUserSettings.TabStop = false;
         // 
         // tbDeviceName
         // 
         resources.ApplyResources(this.tbDeviceName, "tbDeviceName");
         this.tbDeviceName.Name = "tbDeviceName";
         this.tbDeviceName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.AcceptChar2);
         // 
         // label10
         // 
         resources.ApplyResources(this.label10, "label10");
         this.label10.Name = "label10";
         // 
         // tbUserName
         // 
         resources.ApplyResources(this.tbUserName, "tbUserName");
         this.tbUserName.Name = "tbUserName";
         this.tbUserName.TextChanged += new System.EventHandler(this.UserOptChanged);
         this.tbUserName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.AcceptChar2);
         // 
         // label13
         // 
         resources.ApplyResources(this.label13, "label13");
         this.label13.Name = "label13";
         // 
         // label12
         // 
         resources.ApplyResources(this.label12, "label12");
         this.label12.Name = "label12";
         // 
         // tbPassword
         // 
         resources.ApplyResources(this.tbPassword, "tbPassword");
         this.tbPassword.Name = "tbPassword";
         this.tbPassword.TextChanged += new System.EventHandler(this.UserPassChanged);
         // 
         // tpAdvanced
         // 
         resources.ApplyResources(this.tpAdvanced, "tpAdvanced");
         this.tpAdvanced.Controls.Add(this.gbNetworkAdvance);
         this.tpAdvanced.Controls.Add(this.gbDDNS);
         this.tpAdvanced.Name = "tpAdvanced";
         this.tpAdvanced.UseVisualStyleBackColor = true;
         // 
         // gbNetworkAdvance
         // 
         resources.ApplyResources(this.gbNetworkAdvance, "gbNetworkAdvance");
         this.gbNetworkAdvance.Controls.Add(this.tbMulticastPort);
         this.gbNetworkAdvance.Controls.Add(this.label5);
         this.gbNetworkAdvance.Controls.Add(this.label4);
         this.gbNetworkAdvance.Controls.Add(this.label14);
         this.gbNetworkAdvance.Controls.Add(this.ipMulticast);
         this.gbNetworkAdvance.Name = "gbNetworkAdvance";
         this.gbNetworkAdvance.TabStop = false;
         // 
         // tbMulticastPort
         // 
         resources.ApplyResources(this.tbMulticastPort, "tbMulticastPort");
         this.tbMulticastPort.Name = "tbMulticastPort";
         // 
         // label5
         // 
         resources.ApplyResources(this.label5, "label5");
         this.label5.Name = "label5";
         // 
         // label4
         // 
         resources.ApplyResources(this.label4, "label4");
         this.label4.ForeColor = System.Drawing.Color.RoyalBlue;
         this.label4.Name = "label4";
         // 
         // label14
         // 
         resources.ApplyResources(this.label14, "label14");
         this.label14.Name = "label14";
         // 
         // ipMulticast
         // 
         resources.ApplyResources(this.ipMulticast, "ipMulticast");
         this.ipMulticast.Maximum = "255.255.255.255";
         this.ipMulticast.Minimum = "0.0.0.0";
         this.ipMulticast.Name = "ipMulticast";
         // 
         // ConnectConfigForm
         // 
         this.AcceptButton = this.btOk;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.btCancel;
         this.Controls.Add(this.tabCNetConfig);
         this.Controls.Add(this.btCancel);
         this.Controls.Add(this.btOk);
         this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
         this.MaximizeBox = false;
         this.MinimizeBox = false;
         this.Name = "ConnectConfigForm";
         this.ShowInTaskbar = false;
         this.Load += new System.EventHandler(this.InitFormComponents);
         this.gbProtocol.ResumeLayout(false);
         this.gbProtocol.PerformLayout();
         this.gbBasicParam.ResumeLayout(false);
         this.gbBasicParam.PerformLayout();
         this.gbDDNS.ResumeLayout(false);
         this.gbDDNS.PerformLayout();
         this.tabCNetConfig.ResumeLayout(false);
         this.tpBasicNet.ResumeLayout(false);
         this.tpBasicNet.PerformLayout();
         this.gbDetector.ResumeLayout(false);
         this.gbDetector.PerformLayout();
         this.gbUserSettings.ResumeLayout(false);
         this.gbUserSettings.PerformLayout();
         this.tpAdvanced.ResumeLayout(false);
         this.gbNetworkAdvance.ResumeLayout(false);
         this.gbNetworkAdvance.PerformLayout();
         this.ResumeLayout(false);

      }      

      #endregion
      
      private System.Windows.Forms.Button btOk;
      private System.Windows.Forms.Button btCancel;
      private System.Windows.Forms.GroupBox gbProtocol;
      private VisualComponents.IPTextBox ipMask;
      private System.Windows.Forms.TextBox tbDataPort;
      private VisualComponents.IPTextBox ipDeviceIp;
      private System.Windows.Forms.RadioButton rbTCP;
      private System.Windows.Forms.Label label3;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.Label lbIPAddress;
      private System.Windows.Forms.RadioButton rbMulticast;
      private System.Windows.Forms.RadioButton rbUDP;
      private System.Windows.Forms.Label label9;
      private System.Windows.Forms.TextBox tbDDNSPass;
      private System.Windows.Forms.Label label8;
      private System.Windows.Forms.TextBox tbDDNSRegName;
      private System.Windows.Forms.Label label7;
      private System.Windows.Forms.TextBox tbDDNSProvider;
      private System.Windows.Forms.CheckBox cbEnableDDNS;
      private System.Windows.Forms.GroupBox gbBasicParam;
      private System.Windows.Forms.GroupBox gbDDNS;
      private System.Windows.Forms.TabControl tabCNetConfig;
      private System.Windows.Forms.TabPage tpBasicNet;
      private System.Windows.Forms.TabPage tpAdvanced;
      private System.Windows.Forms.GroupBox gbUserSettings;
      private System.Windows.Forms.Label label13;
      private System.Windows.Forms.Label label12;
      private System.Windows.Forms.TextBox tbPassword;
      private System.Windows.Forms.GroupBox gbNetworkAdvance;
      private System.Windows.Forms.Label label14;
      private VisualComponents.IPTextBox ipMulticast;
      private System.Windows.Forms.TextBox tbUserName;
      private System.Windows.Forms.TextBox tbDeviceName;
      private System.Windows.Forms.Label label10;
      private VisualComponents.IPTextBox ipDNS;
      private System.Windows.Forms.Label label16;
      private VisualComponents.IPTextBox ipGateway;
      private System.Windows.Forms.Label label15;
      private System.Windows.Forms.TextBox tbWebPort;
      private System.Windows.Forms.Label label11;
      private System.Windows.Forms.TextBox tbMulticastPort;
      private System.Windows.Forms.Label label5;
      private System.Windows.Forms.Label label4;
      private System.Windows.Forms.Label label17;
      private System.Windows.Forms.TextBox tbDDNSServerPort;
      private System.Windows.Forms.Label label6;
      private System.Windows.Forms.TextBox tbDDNSDomainName;
      private System.Windows.Forms.CheckBox cbEnterURL;
      private System.Windows.Forms.TextBox tbURL;
      private System.Windows.Forms.Label lbURL;
      private System.Windows.Forms.Label lbEnterURL;
      private System.Windows.Forms.GroupBox gbDetector;
      private System.Windows.Forms.Label lbDetectorPort;
      private System.Windows.Forms.TextBox tbDetectorPort;
   }
}
