/*
 * Dialog for editing a camera's network, DDNS, login, device-name and detector-port settings. The
 * constructor stores the option objects and the camera, then enables, disables or removes controls
 * by camera series. The Load handler copies the stored values into the controls and only
 * afterwards attaches change handlers, so loading does not count as editing. The OK handler
 * validates the numeric and IP fields before writing them back into the option objects and the
 * camera. The public flags report which groups of settings were edited.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using VisualComponents;
using VideoSource;
using PELDATRO;

namespace Peldatro.CamManager
{
	public partial class ConnectConfigForm : Form
	{
		/// <summary>
		/// Change flags, each set by a handler and read through the matching read-only property.
		/// </summary>
		bool _NetworkConfigChanged = false;
		bool _VideoConfigChanged = false;
		bool _UserConfigChanged = false;
		bool _SysConfigChanged = false;
		/// <summary>
		/// Set true at the end of Load; the user-name and password handlers wired in the designer
		/// ignore edits made before this, so filling the boxes from the camera is not recorded as a
		/// change.
		/// </summary>
		bool _isInit = false;
		string uName;
		string uPass;
		/// <summary>
		/// Set on any edit of the detector port box; btOk_Click validates and writes that port only
		/// when this is true.
		/// </summary>
		bool detectorPortChanged = false;

		public VideoSource.IAMVideoOptions vOptions;
		/// <summary>
		/// Network options that btOk_Click writes back into; when null, Load disables the network
		/// groups.
		/// </summary>
		public VideoSource.IAMNetworkOptions opt;
		public Peldatro.Camera.IAMCamera camera;
		public List<VideoSource.IAMUserOptions> uOptions;
		public VideoSource.IAMSysOptions sOptions;

		public bool NetworkConfigChanged
		{
			get { return _NetworkConfigChanged; }
		}
		public bool VideoConfigChanged
		{
			get { return _VideoConfigChanged; }
		}
		public bool UserConfigChanged
		{
			get { return _UserConfigChanged; }
		}
		public bool SysConfigChanged
		{
			get { return _SysConfigChanged; }
		}
		public bool DetectorPortChanged
		{
			get { return detectorPortChanged; }
		}

		public ConnectConfigForm(VideoSource.IAMNetworkOptions options, VideoSource.IAMSysOptions sysOpt, Peldatro.Camera.IAMCamera cam)
		{
			// Must run first, because InitForm reads and changes the designer-created controls.
			InitializeComponent();

			Icon = OEMResources.Items.FormIcon;

			InitForm(options, sysOpt, cam);

            AppEvents.LanguageChanged += new AppSettingsChanged(AppEvents_LanguageChanged);
			this.TopMost = true;
		}

        void AppEvents_LanguageChanged(object settings)
        {
        }

		private void InitForm(VideoSource.IAMNetworkOptions options, VideoSource.IAMSysOptions sysOpt, Peldatro.Camera.IAMCamera cam)
		{
			opt = options;
			sOptions = sysOpt;
			camera = cam;

			// Setting the box to true and then false raises CheckedChanged whatever its starting
			// state, so EnableDisableDDNS ends with the DDNS fields disabled and the IP and data
			// port boxes enabled.
			cbEnableDDNS.Checked = true;
			cbEnableDDNS.Checked = false;

			// Calls the handler directly so the IP and URL boxes match the checkbox's starting
			// state.
			cbEnterURL_CheckedChanged(this.cbEnterURL, null);

      // This runs after the DDNS toggle above, so the data port box disabled here stays disabled;
      // for these series the Advanced tab (index 1) is removed.
      if (this.camera.type == CamType.NSeries ||
        this.camera.type == CamType.BDSeries ||
        this.camera.type == CamType.BSSeries)
			{
        this.tbDataPort.Enabled = false;
        this.tbWebPort.Enabled = false;
        this.tbDeviceName.Enabled = false;

        this.tabCNetConfig.TabPages.RemoveAt(1);
        this.gbProtocol.Enabled = false;
        // Detector settings are enabled only for a connected camera: N series other than N13100
        // and N13100W, or BD series, and only when its type-specific parameters exist.
        if (this.camera.status == ConStatus.Connected)
        {
          if ((this.camera.type == CamType.NSeries && this.camera.CamModel != "N13100" && camera.CamModel != "N13100W") ||
            this.camera.type == CamType.BDSeries)
          {
            if (this.camera.type == CamType.NSeries && ((Peldatro.NSeries.Camera)camera).cameraTypeSpecificParameters != null)
            {
              gbDetector.Enabled = true;
            }
            if (this.camera.type == CamType.BDSeries && ((Peldatro.BDSeries.Camera)camera).cameraTypeSpecificParameters != null)
            {
              gbDetector.Enabled = true;
            }
          }
        }
      }
      if (this.camera.type == CamType.BSSeries)
      {
        this.gbNetworkAdvance.Enabled = false;
        this.tbDeviceName.Enabled = false;
      }
		}

		private void InitFormComponents(object sender, EventArgs e)
		{
			// Without a camera the login fields cannot be edited.
			if (camera != null)
			{
				tbUserName.Text = camera.conString.login;
				tbPassword.Text = camera.conString.password;
			}
			else
			{
				gbUserSettings.Enabled = false;
			}

			if (opt != null)
			{
				this.ipDeviceIp.Text = opt.IP;
				this.ipDNS.Text = opt.DNS;
				this.ipGateway.Text = opt.Gateway;

				this.tbWebPort.Text = opt.WebPort.ToString();
				this.tbDDNSProvider.Text = opt.DDNSProvider;
				this.tbDDNSRegName.Text = opt.DDNSRegname;
				this.tbDDNSPass.Text = opt.DDNSPass;

				this.cbEnableDDNS.Checked = opt.DDNSOn;

				this.ipMask.Text = opt.Subnet;

				this.ipMulticast.Text = opt.MulticastIP;
				this.tbMulticastPort.Text = Convert.ToString(opt.MulticastPort);

				this.tbDDNSServerPort.Text = Convert.ToString(opt.DDNSServerPort);
				this.tbDDNSDomainName.Text = opt.DDNSDomainName;

        // Users below ADMIN level can view but not edit the network, DDNS and device-name fields.
        if (camera.SecurityLevel != Peldatro.Camera.AccessLevel.ADMIN)
        {
          gbNetworkAdvance.Enabled = false;
          gbDDNS.Enabled = false;
          gbBasicParam.Enabled = false;
          this.tbDeviceName.Enabled = false;
        }

				// The data port is only filled for B series cameras.
				if (camera.type == CamType.BSeries)
				{
					this.tbDataPort.Text = opt.Port.ToString();
				}
			}
			else
			{
				gbNetworkAdvance.Enabled = false;
        gbDDNS.Enabled = false;
        gbBasicParam.Enabled = false;
        this.tbDeviceName.Enabled = false;
			}

      // && binds tighter than ||, so this matches N series cameras other than N13100 and N13100W,
      // or any BD series camera, the same cases InitForm checks.
      if (camera.type == CamType.NSeries && camera.CamModel != "N13100" && camera.CamModel != "N13100W" ||
        this.camera.type == CamType.BDSeries)
      {
        if (camera.type == CamType.NSeries && ((Peldatro.NSeries.Camera)camera).cameraTypeSpecificParameters != null)
        {          
          this.tbDetectorPort.Text = ((Peldatro.NSeries.Camera)camera).cameraTypeSpecificParameters.detectorPort.ToString();
        }
        if (camera.type == CamType.BDSeries && ((Peldatro.BDSeries.Camera)camera).cameraTypeSpecificParameters != null)
        {         
          this.tbDetectorPort.Text = ((Peldatro.BDSeries.Camera)camera).cameraTypeSpecificParameters.detectorPort.ToString();
        }
      }

			// Any other protocol value leaves every radio button unchecked.
			switch (camera.Protocol)
			{
				case NET_PROTOCOL_TYPE.TCP: this.rbTCP.Checked = true;
					break;
				case NET_PROTOCOL_TYPE.UDP: this.rbUDP.Checked = true;
					break;
				case NET_PROTOCOL_TYPE.MULTICAST: this.rbMulticast.Checked = true;
					break;
			}

			if (sOptions != null)
			{
				// When the stored system name is null, the camera model is shown instead.
				this.tbDeviceName.Text = sOptions.SysName ?? camera.CamModel;
			}

			// Handlers are attached only after every box has been filled, so the values loaded
			// above do not set the change flags.
			ipDeviceIp.TextChanged += new EventHandler(this.NetConfChanged);
			ipDNS.TextChanged += new EventHandler(this.NetConfChanged);
			ipGateway.TextChanged += new EventHandler(this.NetConfChanged);
			ipMask.TextChanged += new EventHandler(this.NetConfChanged);
			ipMulticast.TextChanged += new EventHandler(this.NetConfChanged);

			tbDataPort.TextChanged += new EventHandler(this.NetConfChanged);
			tbDDNSPass.TextChanged += new EventHandler(this.NetConfChanged);
			tbDDNSProvider.TextChanged += new EventHandler(this.NetConfChanged);
			tbDDNSRegName.TextChanged += new EventHandler(this.NetConfChanged);
			tbWebPort.TextChanged += new EventHandler(this.NetConfChanged);
			tbDeviceName.TextChanged += new EventHandler(this.SysConfChanged);
			tbDDNSDomainName.TextChanged += new EventHandler(this.NetConfChanged);
			tbDDNSServerPort.TextChanged += new EventHandler(this.NetConfChanged);
			tbMulticastPort.TextChanged += new EventHandler(this.NetConfChanged);
			cbEnableDDNS.CheckedChanged += new EventHandler(this.NetConfChanged);
      tbDetectorPort.TextChanged += new EventHandler(this.tbDetectorPort_TextChanged);

			// From here on, the designer-wired user-name and password handlers record edits.
			_isInit = true;
			AppEvents_LanguageChanged(null);
		}

    void tbDetectorPort_TextChanged(object sender, EventArgs e)
    {
      detectorPortChanged = true;
    }

		private void NetConfChanged(Object sender, EventArgs e)
		{
			_NetworkConfigChanged = true;
		}
		private void SysConfChanged(Object sender, EventArgs e)
		{
			_SysConfigChanged = true;
		}

		private void btOk_Click(object sender, EventArgs e)
		{
			bool failed = false;
			// The OK button closes the dialog by default through its DialogResult; resetting it to
			// None keeps the dialog open on each early return, and only the last line sets OK.
			this.DialogResult = DialogResult.None;
			if (opt != null)
			{
				int port;
				// The three ports are parsed before any of them is stored, so a bad port leaves
				// opt unchanged; for example "8o" in the web port stops here.
				failed = testInt(tbWebPort.Text, out port);
				if (failed)
				{
					MessageBox.Show(string.Format(Messages.InputError, "Web port"));
					return;
				}
				int webPort = port;
				failed = testInt(tbMulticastPort.Text, out port);
				if (failed)
				{
					MessageBox.Show(string.Format(Messages.InputError, "Multicast Port"));
					return;
				}
				int multicastPort = port;
				failed = testInt(tbDDNSServerPort.Text, out port);
				if (failed)
				{
					MessageBox.Show(string.Format(Messages.InputError, "DDNS server port"));
					return;
				}
				opt.WebPort = webPort;
				opt.MulticastPort = multicastPort;
				// Here port holds the DDNS server port, the last value parsed.
				opt.DDNSServerPort = port;

				opt.Subnet = this.ipMask.Text;
				opt.Gateway = this.ipGateway.Text;
				opt.DNS = ipDNS.Text;

				opt.DDNSDomainName = this.tbDDNSDomainName.Text;

				// With DDNS on, the device IP and data port are neither checked nor stored.
				if (cbEnableDDNS.Checked)
				{
					opt.DDNSProvider = this.tbDDNSProvider.Text;
					opt.DDNSRegname = this.tbDDNSRegName.Text;
					opt.DDNSPass = this.tbDDNSPass.Text;
					opt.DDNSOn = true;
				}
				else
				{
					opt.DDNSOn = false;

					// A failed IP check returns after the ports, subnet, gateway, DNS and domain
					// name above have already been written to opt.
					failed = checkDeviceIP(this.ipDeviceIp.Text);
					if (failed)
					{
						MessageBox.Show(string.Format(Messages.InputError, "IP"));
						return;
					}

					opt.IP = this.ipDeviceIp.Text;

					if (camera.type == CamType.BSeries)
					{
						failed = testInt(tbDataPort.Text, out port);
						if (failed)
						{
							MessageBox.Show(string.Format(Messages.InputError, "Data port"));
							return;
						}
						opt.Port = port;
					}
          // Only a port that can be edited and has been edited is checked and stored.
          if (tbDetectorPort.Enabled && detectorPortChanged)
          {
            failed = testInt(tbDetectorPort.Text, out port);
            if (failed)
            {
              MessageBox.Show(string.Format(Messages.InputError, Messages.DetectorPort));
              return;
            }
            // Only 1..65535 fits the ushort cast; other numbers are rejected.
            if (port > 0 && port < 65536)
            {
              if (camera is Peldatro.NSeries.Camera)
              {
                ((Peldatro.NSeries.Camera)camera).cameraTypeSpecificParameters.detectorPort = (ushort)port;
              }
              else if (camera is Peldatro.BDSeries.Camera)
              {
                ((Peldatro.BDSeries.Camera)camera).cameraTypeSpecificParameters.detectorPort = (ushort)port;
              }
              else
              {
                // For a camera that is neither N nor BD series, the flag is cleared before the
                // dialog reports the error.
                detectorPortChanged = false;
                MessageBox.Show(string.Format(Messages.InputError, Messages.DetectorPort));
                return;
              }
            }
            else
            {
              MessageBox.Show(string.Format(Messages.InputError, Messages.DetectorPort));
              return;
            }
          }
				}

				// The three radio buttons share one group box, so at most one is checked; with
				// none checked, opt.Protocol keeps its value.
				if (this.rbTCP.Checked)
				{
					opt.Protocol = NET_PROTOCOL_TYPE.TCP;
				}
				if (this.rbUDP.Checked)
				{
					opt.Protocol = NET_PROTOCOL_TYPE.UDP;
				}
				if (this.rbMulticast.Checked)
				{
					opt.Protocol = NET_PROTOCOL_TYPE.MULTICAST;
				}
			}

			// Login and password are copied even when opt is null.
			camera.conString.login = this.tbUserName.Text;
			camera.conString.password = this.tbPassword.Text;

			if (sOptions != null)
			{
				camera.DeviceName = this.tbDeviceName.Text;
				sOptions.SysName = this.tbDeviceName.Text;
			}

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// The DDNS fields and the device IP and data port boxes are enabled in opposite states.
		/// </summary>
		private void EnableDisableDDNS(object sender, EventArgs e)
		{
			CheckBox ddns = sender as CheckBox;
			if (ddns.Checked)
			{
				this.tbDDNSProvider.Enabled = true;
				this.tbDDNSRegName.Enabled = true;
				tbDDNSDomainName.Enabled = true;
				tbDDNSServerPort.Enabled = true;
				this.tbDDNSPass.Enabled = true;
				this.ipDeviceIp.Enabled = false;
				this.tbDataPort.Enabled = false;
			}
			else
			{
				tbDDNSDomainName.Enabled = false;
				tbDDNSServerPort.Enabled = false;
				this.tbDDNSProvider.Enabled = false;
				this.tbDDNSRegName.Enabled = false;
				this.tbDDNSPass.Enabled = false;
				this.ipDeviceIp.Enabled = true;
				this.tbDataPort.Enabled = true;
			}
		}

		/// <summary>
		/// Returns true on failure. For example "554" gives false and 554; "abc", an empty string
		/// or a number beyond Int32 range gives true and Int32.MinValue.
		/// </summary>
		bool testInt(string inTxt, out int outInt)
		{
			bool failed = false;
			try
			{
				outInt = Convert.ToInt32(inTxt);
			}
			catch
			{
				failed = true;
				outInt = Int32.MinValue;
			}
			return failed;
		}

		bool checkDeviceIP(string ip)
		{
			string[] spt = ip.Split('.');
			int i = 0;
			if (spt.Length < 4)
			{
				return true;
			}
			int[] Byte = new int[4];

			foreach (string s in spt)
			{
				if (s == "")
				{
					return true;
				}
				try
				{
					Byte[i] = Convert.ToInt32(s);
					if (Byte[i] >= 255 || Byte[i] < 0)
					{
						return true;
					}
					else if (Byte[i] == 0)
					{
						if (i == 0 || i == 3)
						{
							return true;
						}
					}
				}
				catch
				{
					return true;
				}
				i++;
			}
			if (Byte[0] == 127)
			{
				return true;
			}
			return false;

		}

		/// <summary>
		/// Records both name and password, while UserPassChanged records only the password.
		/// </summary>
		private void UserOptChanged(object sender, EventArgs e)
		{
			if (_isInit)
			{
				_UserConfigChanged = true;
				uName = tbUserName.Text;
				uPass = tbPassword.Text;
			}
		}

		private void UserPassChanged(object sender, EventArgs e)
		{
			if (_isInit)
			{
				_UserConfigChanged = true;
				uPass = tbPassword.Text;
			}
		}

		/// <summary>
		/// Allows digits, lowercase letters, Backspace (8), Enter (13) and Esc (27); any other key
		/// is suppressed and a message is shown.
		/// </summary>
		private void AcceptChar(object sender, KeyPressEventArgs e)
		{
			if (
				 ((e.KeyChar >= '0') && (e.KeyChar <= '9')) ||
				 ((e.KeyChar >= 'a') && (e.KeyChar <= 'z')) ||
				 (e.KeyChar == 8) || (e.KeyChar == 13) || (e.KeyChar == 27)
				)
			{
				e.Handled = false;
				return;
			}
			else
			{
				e.Handled = true;
				MessageBox.Show(Messages.IncorrectChar);
			}

		}

		/// <summary>
		/// Key filter for the device-name and user-name boxes; typed input may be letters, digits,
		/// underscore and the listed control keys.
		/// </summary>
		private void AcceptChar2(object sender, KeyPressEventArgs e)
		{
			if (
				 ((e.KeyChar >= '0') && (e.KeyChar <= '9')) ||
				 ((e.KeyChar >= 'a') && (e.KeyChar <= 'z')) ||
				 ((e.KeyChar >= 'A') && (e.KeyChar <= 'Z')) ||
				 (e.KeyChar == 8) || (e.KeyChar == 13) || (e.KeyChar == 27) || // Backspace, Enter, Esc
				 (e.KeyChar == 1) || (e.KeyChar == 3) || (e.KeyChar == 26) || (e.KeyChar == 24) || // Ctrl+A, Ctrl+C, Ctrl+Z, Ctrl+X
				 (e.KeyChar == '_')
				)
			{
				e.Handled = false;
				return;
			}
			// Ctrl+V (22) is let through only if every clipboard character is a letter, a digit, 8
			// or 13; an underscore in the clipboard rejects the paste, and so does an empty
			// clipboard.
			if (e.KeyChar == 22)
			{
				string val = Clipboard.GetText();
				if (val != null && val.Length > 0)
				{
					Char[] text = new char[val.Length];
					val.CopyTo(0, text, 0, text.Length);
					foreach (Char ch in text)
					{
						if (((ch >= '0') && (ch <= '9')) ||
							((ch >= 'a') && (ch <= 'z')) ||
							((ch >= 'A') && (ch <= 'Z')) ||
							(ch == 8) || (ch == 13)) continue;
						else
						{
							e.Handled = true;
							MessageBox.Show(Messages.IncorrectChar2);
							return;
						}
					}
					return;
				}
				else
				{
					e.Handled = true;
					MessageBox.Show(Messages.IncorrectChar2);
					return;
				}
			}
			else
			{
				e.Handled = true;
				MessageBox.Show(Messages.IncorrectChar2);
			}
		}

		/// <summary>
		/// Sets _VideoConfigChanged, which no other method in this class sets.
		/// </summary>
		private void SysNameChanged(object sender, EventArgs e)
		{
			_VideoConfigChanged = true;
		}

		private void cbEnterURL_CheckedChanged(object sender, EventArgs e)
		{
			// A sender that is not a CheckBox is ignored. InitForm passes the checkbox itself, so
			// the startup call still applies.
			CheckBox cb = sender as CheckBox;
			if (cb != null)
			{
				// When checked, the URL box replaces the IP box and its label.
				if (cb.Checked)
				{
					ipDeviceIp.Visible = false;
					lbIPAddress.Visible = false;
					tbURL.Visible = true;
					lbURL.Visible = true;
				}
				else
				{
					ipDeviceIp.Visible = true;
					lbIPAddress.Visible = true;
					tbURL.Visible = false;
					lbURL.Visible = false;
				}
			}
		}
	}
}
