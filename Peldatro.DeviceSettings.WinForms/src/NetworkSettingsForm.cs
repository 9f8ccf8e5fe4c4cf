/*
 * A modal dialog that shows a camera's network settings and login, and writes edited values back
 * to that camera. On load it fills the boxes from cam.NetworkSettings, connecting first when
 * stored credentials exist, and only then wires change handlers so Save is enabled only when a
 * field differs from the stored values. Save checks the credentials, refreshes the host ARP table
 * for the camera, and applies name and network changes. After a network change it waits up to 90
 * seconds for a reconnect signal. The cam field is shared by every handler; when it is null, Load
 * does nothing and Save just closes with OK.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VisualComponents;
using VisualComponents.ShadowedComponents;
using Peldatro.Core;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using VideoSource;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.DeviceSettings.WinForms
{
	public class NetworkSettingsForm : Form
	{
		/// <summary>
		/// Camera being edited; every handler reads and changes its connection string and
		/// NetworkSettings.
		/// </summary>
		private IAMCamera cam = null;
		/// <summary>
		/// Set while cbDefault writes the login boxes, so tbLogin_TextEntered does not uncheck the
		/// box that caused the change.
		/// </summary>
		private bool isCheckChanging = false; 

		private IContainer components = null;
		private Label ModelLabel;
		private TextBoxShadowed tbModel;
		private TextBoxShadowed tbName;
		private TextBoxShadowed tbMAC;
		private TextBoxShadowed tbHTTP;
		private TextBoxShadowed tbData;
		private TextBoxShadowed tbLogin;
		private TextBoxShadowed tbPwd;
		private Button btCancel;
		private Button btSave;
		private Label NameLabel;
		private Label MACLabel;
		private Label SubnetLabel;
		private Label GatewayLabel;
		private Label DNSLabel;
		private Label HTTPPortLabel;
		private Label DataPortLabel;
		private Label LoginLabel;
		private Label PwdLabel;
		private Label IPLabel;
		private IPTextBoxShadowed iptbIP;
		private IPTextBoxShadowed iptbMask;
		private IPTextBoxShadowed iptbGateway;
		private IPTextBoxShadowed iptbDNS;
		private GroupBox groupBox1;
		private CheckBox cbDefault;

		public IAMCamera Cam
		{
			get
			{
				return this.cam;
			}
			set
			{
				this.cam = value;
			}
		}

		public NetworkSettingsForm(IAMCamera cam)
		{
			InitializeComponent();
			this.Icon = OEMResources.Items.FormIcon;

			this.cam = cam;
		}
		
		private void btCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
		}

		/// <summary>
		/// Raised with true before the save starts talking to the camera and with false in the
		/// finally block, so subscribers can bracket the whole save.
		/// </summary>
		public event RebootStateChangedHandler CamNetworkSettingsSaveChanged;

		public delegate void RebootStateChangedHandler(bool isSaveStart);
		
		private void btSave_Click(object sender, EventArgs e)
		{
			if (cam != null)
			{
				try
				{
					// The return still runs the finally block: the event fires with false and the
					// camera is disconnected. DialogResult stays unset, so the dialog remains
					// open.
					if (tbLogin.Text == "" || tbPwd.Text == "")
					{
						MessageBox.Show(Messages.EnterUserAndPass, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					//полная очистка ARP таблицы
					Win32NetApi.FlushARPTable();
					// The ARP entry pairs the stored camera IP with the camera MAC and is added
					// right after the table is flushed.
					Win32NetApi.Add2ARPTable(cam.NetworkSettings.conString.ip, cam.MacAddress, null);

					if (CamNetworkSettingsSaveChanged != null)
					{
						CamNetworkSettingsSaveChanged(true);
					}
					// Dimmed and disabled for the whole save; the finally block restores both.
					this.Opacity = 0.8;
					this.Enabled = false;

					bool needReconnect = false;
					bool camName = false;
					if (cam.NetworkSettings.CameraName != tbName.Text)
					{
						camName = true;
					}
					if (iptbIP.Text != cam.NetworkSettings.conString.ip && iptbIP.Text != "..." && iptbIP.Text != "0.0.0.0")
					{
						needReconnect = true;
					}
					if (iptbMask.Text != cam.NetworkSettings.Mask && iptbMask.Text != "..." && iptbMask.Text != "0.0.0.0")
					{
						needReconnect = true;
					}
					if (iptbGateway.Text != cam.NetworkSettings.Gateway && iptbGateway.Text != "..." && iptbGateway.Text != "0.0.0.0")
					{
						needReconnect = true;
					}
					if (iptbDNS.Text != cam.NetworkSettings.DNS && iptbDNS.Text != "..." && iptbDNS.Text != "0.0.0.0")
					{
						needReconnect = true;
					}
					int port;
					if (tbHTTP.Text != cam.NetworkSettings.WebPort.ToString() && tbHTTP.Text != "" && tbHTTP.Text != "0" && int.TryParse(tbHTTP.Text, out port))
					{
						needReconnect = true;
					}
					if (tbData.Text != cam.NetworkSettings.Port.ToString() && tbData.Text != "" && tbData.Text != "0" && int.TryParse(tbData.Text, out port))
					{
						needReconnect = true;
					}

					if(cam.status == ConStatus.Disconnected)
					{
						if(cam.conString.login != tbLogin.Text || cam.conString.password!= tbPwd.Text)
						{
							cam.conString.login = tbLogin.Text;
							cam.conString.password = tbPwd.Text;
							cam.Disconnect();
						}
					}
					// A connected camera is reconnected with the typed credentials before anything
					// is written. On failure the thrown exception skips every later step and goes
					// to the catch, so no name or network change is sent.
					if (camName || needReconnect)
					{
						if (cam.status != ConStatus.Disconnected)
						{
							cam.conString.login = tbLogin.Text;
							cam.conString.password = tbPwd.Text;

							if (cam.Connect() == 0)
							{
								cam.NetworkSettings.conString.login = tbLogin.Text;
								cam.NetworkSettings.conString.password = tbPwd.Text;
							}
							else
							{
								throw new CameraConnectionException(cam.conString.ip, cam.conString.login);
							}
						}
					}

					if (camName)
					{
						IAMSysOptions sysOpt = cam.GetSysConfig();
						sysOpt.SysName = tbName.Text;
						cam.SetSysConfig(sysOpt);
					
						// Mirrors the new name locally so tb_TextChanged compares against it from
						// now on.
						cam.NetworkSettings.CameraName = tbName.Text;
					}

					if (needReconnect)
					{
						// Cloned before SetNetworkConfig so the reboot below can use the
						// connection details from before the change.
						ConString oldConString = (ConString)cam.conString.Clone();

						// Every usable field overwrites the value read from the camera, changed or
						// not; skipped fields keep the camera's own value.
						IAMNetworkOptions netOpt = cam.GetNetworkConfig();
						if (iptbIP.Text != "..." && iptbIP.Text != "0.0.0.0")
						{
							netOpt.IP = iptbIP.Text;
						}
						if (iptbMask.Text != "..." && iptbMask.Text != "0.0.0.0")
						{
							netOpt.Subnet = iptbMask.Text;
						}
						if (iptbGateway.Text != "..." && iptbGateway.Text != "0.0.0.0")
						{
							netOpt.Gateway = iptbGateway.Text;
						}
						if (iptbDNS.Text != "..." && iptbDNS.Text != "0.0.0.0")
						{
							netOpt.DNS = iptbDNS.Text;
						}
						if (tbHTTP.Text != "" && tbHTTP.Text != "0" && int.TryParse(tbHTTP.Text, out port))
						{
							netOpt.WebPort = Convert.ToInt32(tbHTTP.Text);
						}
						if (tbData.Text != "" && tbData.Text != "0" && int.TryParse(tbData.Text, out port))
						{
							netOpt.DataPort = Convert.ToInt32(tbData.Text);
						}

						// Reset before SetNetworkConfig so the wait loop only reacts to a signal
						// raised after the new config is sent.
						cam.AwaitReconnectEvent.Reset();
						cam.SetNetworkConfig(netOpt);
						
						//если серия N, пытаемся перезагрузить
						if (cam.CamModel.Substring(0, 1) == "N")
						{
							// Applies to models whose name starts with "N". When NeedReboot is
							// set, the reboot runs with the pre-change connection string and the
							// UI one is restored afterwards. Reboot exceptions are swallowed so
							// the ARP refresh and the wait still happen.
							ConString oldConStringFromUI = (ConString)cam.conString.Clone();
							cam.conString = oldConString;
							if (cam.NeedReboot)
							{
								try
								{
									cam.Reboot(cam.RebootInterval, cam.ConnectInterval, true, true);
								}
								catch { }
							}
							cam.conString = oldConStringFromUI;

							//полная очистка ARP таблицы
							Win32NetApi.FlushARPTable();
							Win32NetApi.Add2ARPTable(cam.NetworkSettings.conString.ip, cam.MacAddress, null);

							if (cam.status != ConStatus.Disconnected)
							{
								cam.Connect();
							}
						}
						else
						{
							//полная очистка ARP таблицы
							Win32NetApi.FlushARPTable();
							Win32NetApi.Add2ARPTable(cam.NetworkSettings.conString.ip, cam.MacAddress, null);
						}

						//ожидаем переподключения
						DateTime dt = DateTime.Now;
						// Polls every 200 ms and calls DoEvents so the disabled form keeps
						// repainting. It stops on the signal or once 90 seconds have passed, which
						// is about 450 polls.
						var elapsedtime = DateTime.Now - dt;
						var maxtime = new TimeSpan(0, 0, 90);
						while(!cam.AwaitReconnectEvent.Wait(200))
						{
							if (elapsedtime >= maxtime)
								break;
							Application.DoEvents();
							elapsedtime = DateTime.Now - dt;
						}
					}
				}
				catch (Exception exception)
				{
					// Any failure, including a rejected connection, is published and swallowed;
					// the dialog then still closes with OK.
					ExceptionManager.Publish(exception);
				}
				finally
				{
					if (CamNetworkSettingsSaveChanged != null)
					{
						CamNetworkSettingsSaveChanged(false);
					}
					this.Opacity = 1;
					this.Enabled = true;

					//отключаемся от камеры
					if (cam.status != ConStatus.Reconnect)
					{
						// The disconnect is skipped only while the camera status is Reconnect.
						cam.Disconnect();
					}
				}
			}
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Connects only when the camera is not Disconnected and both stored credentials are
		/// non-empty. Invalid parameters clear the credentials, so the login boxes show empty. Any
		/// other error is rethrown as ShowNetworkConfigException carrying the connection string.
		/// </summary>
		private void NetworkSettingsForm_Load(object sender, EventArgs e)
		{
			if (cam != null)
			{
				try
				{
					try
					{
						if (cam.status != ConStatus.Disconnected)
						{
							if (cam.conString.login != "" && cam.conString.password != "")
							{
								cam.Connect();
							}
						}
					}
					catch(CameraConnectParamsInvalidException)
					{
						cam.conString.login = "";
						cam.conString.password = "";
					}
					if (cam.status == ConStatus.Disconnected)
					{
						// Disconnected cameras fetch info and network config only if they were not
						// filled earlier.
						if(!cam.NetworkSettings.infoFilled)
						{
							cam.FillCamInfo();
						}
						if(!cam.NetworkSettings.networkFilled)
						{
							//то же самое с сетевыми настройками
							cam.GetNetworkConfig();
						}
					}

					iptbIP.Text = cam.NetworkSettings.conString.ip;
					// For B series the data port comes from the connection string, and a web port
					// of 0 is shown as an empty box.
					if (cam.NetworkSettings.CameraSeries == CamType.BSeries)
					{
						tbData.Text = cam.NetworkSettings.conString.port.ToString();
						if (cam.NetworkSettings.WebPort != 0)
						{
							tbHTTP.Text = cam.NetworkSettings.WebPort.ToString();
						}
						else
						{
							tbHTTP.Text = "";
						}
					}
					else
					{
						tbHTTP.Text = cam.NetworkSettings.WebPort.ToString();
						tbData.Text = cam.NetworkSettings.Port.ToString();
					}
					tbLogin.Text = cam.NetworkSettings.conString.login.ToString();
					tbPwd.Text = cam.NetworkSettings.conString.password.ToString();
					if (cam.NetworkSettings.MACAddress != null)
					{
						tbMAC.Text = ToolsClass.ByteToStr(cam.NetworkSettings.MACAddress);
					}
					tbModel.Text = cam.NetworkSettings.CameraModel;
					if (cam.NetworkSettings.CameraSeries == CamType.NSeries)
					{
						tbModel.ReadOnly = true;
					}
					tbName.Text = cam.NetworkSettings.CameraName;
					iptbGateway.Text = cam.NetworkSettings.Gateway;
					iptbDNS.Text = cam.NetworkSettings.DNS;
					iptbMask.Text = cam.NetworkSettings.Mask;
					// Replaces the earlier MAC text with an upper-case, colon-separated form. If
					// the helper returns "0a-1b-2c-3d-4e-5f", the box shows "0A:1B:2C:3D:4E:5F".
					tbMAC.Text = MACAddress.MacAddressToString(cam.NetworkSettings.MACAddress, "-").ToUpper().Replace('-', ':');
				
					// Handlers are attached only after the boxes are filled, so loading neither
					// enables Save nor runs the comparison. Each box is hooked to both TextEntered
					// and TextChanged.
					btSave.Enabled = false;
					this.tbName.TextEntered += new EventHandler(this.tb_TextChanged);
					this.iptbIP.TextEntered += new EventHandler(this.tb_TextChanged);
					this.iptbMask.TextEntered += new EventHandler(this.tb_TextChanged);
					this.iptbGateway.TextEntered += new EventHandler(this.tb_TextChanged);
					this.iptbDNS.TextEntered += new EventHandler(this.tb_TextChanged);
					this.tbHTTP.TextEntered += new EventHandler(this.tb_TextChanged);
					this.tbData.TextEntered += new EventHandler(this.tb_TextChanged);
					this.tbName.TextChanged += new EventHandler(this.tb_TextChanged);
					this.iptbIP.TextChanged += new EventHandler(this.tb_TextChanged);
					this.iptbMask.TextChanged += new EventHandler(this.tb_TextChanged);
					this.iptbGateway.TextChanged += new EventHandler(this.tb_TextChanged);
					this.iptbDNS.TextChanged += new EventHandler(this.tb_TextChanged);
					this.tbHTTP.TextChanged += new EventHandler(this.tb_TextChanged);
					this.tbData.TextChanged += new EventHandler(this.tb_TextChanged);
				}
				catch (Exception ex)
				{
					throw new ShowNetworkConfigException(cam.conString, ex);
				}
			}
		}

		private void tb_TextChanged(object sender, EventArgs e)
		{
			bool enableSave = false;
			if (cam.NetworkSettings.CameraName != tbName.Text)
			{
				enableSave = true;
			}
			if (iptbIP.Text != cam.NetworkSettings.conString.ip)
			{
				enableSave = true;
			}
			if (iptbMask.Text != cam.NetworkSettings.Mask)
			{
				enableSave = true;
			}
			if (iptbGateway.Text != cam.NetworkSettings.Gateway)
			{
				enableSave = true;
			}
			if (iptbDNS.Text != cam.NetworkSettings.DNS)
			{
				enableSave = true;
			}
			if (tbHTTP.Text != cam.NetworkSettings.WebPort.ToString())
			{
				enableSave = true;
			}
			if (tbData.Text != cam.NetworkSettings.Port.ToString())
			{
				enableSave = true;
			}
			
			this.btSave.Enabled = enableSave;
		}
		/// <summary>
		/// Checking fills the camera's default credentials, or "admin"/"admin" when cam is null.
		/// Unchecking leaves the text as it is.
		/// </summary>
		private void cbDefault_CheckedChanged(object sender, EventArgs e)
		{
			if(cbDefault.Checked)
			{
				isCheckChanging = true;
				string defLogin = "admin";
				string defPwd = "admin";
	
				if(cam != null)
				{
					IAMDefaultConnectOptions defaultOptions = cam.GetDefaultConnectOptions();
					defLogin = defaultOptions.DefaultConString.login;
					defPwd = defaultOptions.DefaultConString.password;
				}

				this.tbLogin.Text = defLogin;
				this.tbPwd.Text = defPwd;
				isCheckChanging = false;
			}
		}

		/// <summary>
		/// Hooked to TextChanged of both tbLogin and tbPwd, so any manual edit unchecks the default
		/// box.
		/// </summary>
		private void tbLogin_TextEntered(object sender, EventArgs e)
		{
			if(isCheckChanging) return;
			cbDefault.Checked = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// AcceptButton makes Enter run btSave_Click. CancelButton and btCancel's own DialogResult
		/// close the dialog with Cancel without touching the camera.
		/// </summary>
		private void InitializeComponent()
		{
			this.ModelLabel = new Label();
			this.btCancel = new Button();
			this.btSave = new Button();
			this.NameLabel = new Label();
			this.MACLabel = new Label();
			this.SubnetLabel = new Label();
			this.GatewayLabel = new Label();
			this.DNSLabel = new Label();
			this.HTTPPortLabel = new Label();
			this.DataPortLabel = new Label();
			this.LoginLabel = new Label();
			this.PwdLabel = new Label();
			this.IPLabel = new Label();
			this.iptbDNS = new IPTextBoxShadowed();
			this.iptbGateway = new IPTextBoxShadowed();
			this.iptbMask = new IPTextBoxShadowed();
			this.iptbIP = new IPTextBoxShadowed();
			this.tbPwd = new TextBoxShadowed();
			this.tbLogin = new TextBoxShadowed();
			this.tbData = new TextBoxShadowed();
			this.tbHTTP = new TextBoxShadowed();
			this.tbMAC = new TextBoxShadowed();
			this.tbName = new TextBoxShadowed();
			this.tbModel = new TextBoxShadowed();
			this.groupBox1 = new GroupBox();
			this.cbDefault = new CheckBox();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// ModelLabel
			// 
			this.ModelLabel.AutoSize = true;
			this.ModelLabel.Location = new Point(12, 18);
			this.ModelLabel.Name = "ModelLabel";
			this.ModelLabel.Size = new Size(49, 13);
			this.ModelLabel.TabIndex = 0;
			this.ModelLabel.Text = "Модель:";
			// 
			// btCancel
			// 
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(163, 379);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(75, 23);
			this.btCancel.TabIndex = 13;
			this.btCancel.Text = "Отмена";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new EventHandler(this.btCancel_Click);
			// 
			// btSave
			// 
			this.btSave.Location = new Point(80, 379);
			this.btSave.Name = "btSave";
			this.btSave.Size = new Size(75, 23);
			this.btSave.TabIndex = 12;
			this.btSave.Text = "Сохранить";
			this.btSave.UseVisualStyleBackColor = true;
			this.btSave.Click += new EventHandler(this.btSave_Click);
			// 
			// NameLabel
			// 
			this.NameLabel.AutoSize = true;
			this.NameLabel.Location = new Point(12, 46);
			this.NameLabel.Name = "NameLabel";
			this.NameLabel.Size = new Size(60, 13);
			this.NameLabel.TabIndex = 14;
			this.NameLabel.Text = "Название:";
			// 
			// MACLabel
			// 
			this.MACLabel.AutoSize = true;
			this.MACLabel.Location = new Point(12, 74);
			this.MACLabel.Name = "MACLabel";
			this.MACLabel.Size = new Size(66, 13);
			this.MACLabel.TabIndex = 15;
			this.MACLabel.Text = "MAC-адрес:";
			// 
			// SubnetLabel
			// 
			this.SubnetLabel.AutoSize = true;
			this.SubnetLabel.Location = new Point(12, 130);
			this.SubnetLabel.Name = "SubnetLabel";
			this.SubnetLabel.Size = new Size(87, 13);
			this.SubnetLabel.TabIndex = 16;
			this.SubnetLabel.Text = "Маска подсети:";
			// 
			// GatewayLabel
			// 
			this.GatewayLabel.AutoSize = true;
			this.GatewayLabel.Location = new Point(12, 158);
			this.GatewayLabel.Name = "GatewayLabel";
			this.GatewayLabel.Size = new Size(39, 13);
			this.GatewayLabel.TabIndex = 17;
			this.GatewayLabel.Text = "Шлюз:";
			// 
			// DNSLabel
			// 
			this.DNSLabel.AutoSize = true;
			this.DNSLabel.Location = new Point(12, 186);
			this.DNSLabel.Name = "DNSLabel";
			this.DNSLabel.Size = new Size(33, 13);
			this.DNSLabel.TabIndex = 18;
			this.DNSLabel.Text = "DNS:";
			// 
			// HTTPPortLabel
			// 
			this.HTTPPortLabel.AutoSize = true;
			this.HTTPPortLabel.Location = new Point(12, 214);
			this.HTTPPortLabel.Name = "HTTPPortLabel";
			this.HTTPPortLabel.Size = new Size(65, 13);
			this.HTTPPortLabel.TabIndex = 19;
			this.HTTPPortLabel.Text = "HTTP-порт:";
			// 
			// DataPortLabel
			// 
			this.DataPortLabel.AutoSize = true;
			this.DataPortLabel.Location = new Point(12, 242);
			this.DataPortLabel.Name = "DataPortLabel";
			this.DataPortLabel.Size = new Size(75, 13);
			this.DataPortLabel.TabIndex = 20;
			this.DataPortLabel.Text = "Порт данных:";
			// 
			// LoginLabel
			// 
			this.LoginLabel.AutoSize = true;
			this.LoginLabel.Location = new Point(7, 25);
			this.LoginLabel.Name = "LoginLabel";
			this.LoginLabel.Size = new Size(32, 13);
			this.LoginLabel.TabIndex = 21;
			this.LoginLabel.Text = "Имя:";
			// 
			// PwdLabel
			// 
			this.PwdLabel.AutoSize = true;
			this.PwdLabel.Location = new Point(7, 53);
			this.PwdLabel.Name = "PwdLabel";
			this.PwdLabel.Size = new Size(48, 13);
			this.PwdLabel.TabIndex = 22;
			this.PwdLabel.Text = "Пароль:";
			// 
			// IPLabel
			// 
			this.IPLabel.AutoSize = true;
			this.IPLabel.Location = new Point(12, 102);
			this.IPLabel.Name = "IPLabel";
			this.IPLabel.Size = new Size(53, 13);
			this.IPLabel.TabIndex = 23;
			this.IPLabel.Text = "IP-адрес:";
			// 
			// iptbDNS
			// 
			this.iptbDNS.BackColor = Color.Transparent;
			this.iptbDNS.Location = new Point(106, 180);
			this.iptbDNS.MaximumSize = new Size(1000, 200);
			this.iptbDNS.MinimumSize = new Size(128, 18);
			this.iptbDNS.Name = "iptbDNS";
			this.iptbDNS.ShadowColor = Color.Goldenrod;
			this.iptbDNS.ShadowSize = new Size(2, 2);
			this.iptbDNS.Size = new Size(132, 24);
			this.iptbDNS.TabIndex = 7;
			// 
			// iptbGateway
			// 
			this.iptbGateway.BackColor = Color.Transparent;
			this.iptbGateway.Location = new Point(106, 152);
			this.iptbGateway.MaximumSize = new Size(1000, 200);
			this.iptbGateway.MinimumSize = new Size(128, 20);
			this.iptbGateway.Name = "iptbGateway";
			this.iptbGateway.ShadowColor = Color.Goldenrod;
			this.iptbGateway.ShadowSize = new Size(2, 2);
			this.iptbGateway.Size = new Size(132, 24);
			this.iptbGateway.TabIndex = 6;
			// 
			// iptbMask
			// 
			this.iptbMask.BackColor = Color.Transparent;
			this.iptbMask.Location = new Point(106, 124);
			this.iptbMask.MaximumSize = new Size(1000, 200);
			this.iptbMask.MinimumSize = new Size(128, 20);
			this.iptbMask.Name = "iptbMask";
			this.iptbMask.ShadowColor = Color.Goldenrod;
			this.iptbMask.ShadowSize = new Size(2, 2);
			this.iptbMask.Size = new Size(132, 24);
			this.iptbMask.TabIndex = 5;
			// 
			// iptbIP
			// 
			this.iptbIP.BackColor = Color.Transparent;
			this.iptbIP.Location = new Point(106, 96);
			this.iptbIP.MaximumSize = new Size(1000, 200);
			this.iptbIP.MinimumSize = new Size(128, 20);
			this.iptbIP.Name = "iptbIP";
			this.iptbIP.ShadowColor = Color.Goldenrod;
			this.iptbIP.ShadowSize = new Size(2, 2);
			this.iptbIP.Size = new Size(132, 24);
			this.iptbIP.TabIndex = 4;
			// 
			// tbPwd
			// 
			this.tbPwd.BackColor = Color.Transparent;
			this.tbPwd.Location = new Point(102, 47);
			this.tbPwd.MaxLength = 32767;
			this.tbPwd.MultiLine = false;
			this.tbPwd.Name = "tbPwd";
			this.tbPwd.ReadOnly = false;
			this.tbPwd.ShadowColor = Color.Goldenrod;
			this.tbPwd.ShadowSize = new Size(2, 2);
			this.tbPwd.Size = new Size(132, 24);
			this.tbPwd.TabIndex = 11;
			this.tbPwd.UseSystemPasswordChar = true;
			this.tbPwd.TextChanged += new EventHandler(this.tbLogin_TextEntered);
			// 
			// tbLogin
			// 
			this.tbLogin.BackColor = Color.Transparent;
			this.tbLogin.Location = new Point(102, 19);
			this.tbLogin.MaxLength = 32767;
			this.tbLogin.MultiLine = false;
			this.tbLogin.Name = "tbLogin";
			this.tbLogin.ReadOnly = false;
			this.tbLogin.ShadowColor = Color.Goldenrod;
			this.tbLogin.ShadowSize = new Size(2, 2);
			this.tbLogin.Size = new Size(132, 24);
			this.tbLogin.TabIndex = 10;
			this.tbLogin.UseSystemPasswordChar = false;
			this.tbLogin.TextChanged += new EventHandler(this.tbLogin_TextEntered);
			// 
			// tbData
			// 
			this.tbData.BackColor = Color.Transparent;
			this.tbData.Location = new Point(106, 236);
			this.tbData.MaxLength = 32767;
			this.tbData.MultiLine = false;
			this.tbData.Name = "tbData";
			this.tbData.ReadOnly = false;
			this.tbData.ShadowColor = Color.Goldenrod;
			this.tbData.ShadowSize = new Size(2, 2);
			this.tbData.Size = new Size(132, 24);
			this.tbData.TabIndex = 9;
			this.tbData.UseSystemPasswordChar = false;
			// 
			// tbHTTP
			// 
			this.tbHTTP.BackColor = Color.Transparent;
			this.tbHTTP.Location = new Point(106, 208);
			this.tbHTTP.MaxLength = 32767;
			this.tbHTTP.MultiLine = false;
			this.tbHTTP.Name = "tbHTTP";
			this.tbHTTP.ReadOnly = false;
			this.tbHTTP.ShadowColor = Color.Goldenrod;
			this.tbHTTP.ShadowSize = new Size(2, 2);
			this.tbHTTP.Size = new Size(132, 24);
			this.tbHTTP.TabIndex = 8;
			this.tbHTTP.UseSystemPasswordChar = false;
			// 
			// tbMAC
			// 
			this.tbMAC.BackColor = Color.Transparent;
			this.tbMAC.Location = new Point(106, 68);
			this.tbMAC.MaxLength = 32767;
			this.tbMAC.MultiLine = false;
			this.tbMAC.Name = "tbMAC";
			this.tbMAC.ReadOnly = true;
			this.tbMAC.ShadowColor = Color.Goldenrod;
			this.tbMAC.ShadowSize = new Size(2, 2);
			this.tbMAC.Size = new Size(132, 24);
			this.tbMAC.TabIndex = 3;
			this.tbMAC.UseSystemPasswordChar = false;
			// 
			// tbName
			// 
			this.tbName.BackColor = Color.Transparent;
			this.tbName.Location = new Point(106, 40);
			this.tbName.MaxLength = 32767;
			this.tbName.MultiLine = false;
			this.tbName.Name = "tbName";
			this.tbName.ReadOnly = false;
			this.tbName.ShadowColor = Color.Goldenrod;
			this.tbName.ShadowSize = new Size(2, 2);
			this.tbName.Size = new Size(132, 24);
			this.tbName.TabIndex = 2;
			this.tbName.UseSystemPasswordChar = false;
			// 
			// tbModel
			// 
			this.tbModel.BackColor = Color.Transparent;
			this.tbModel.Location = new Point(106, 12);
			this.tbModel.MaxLength = 32767;
			this.tbModel.MultiLine = false;
			this.tbModel.Name = "tbModel";
			this.tbModel.ReadOnly = true;
			this.tbModel.ShadowColor = Color.Goldenrod;
			this.tbModel.ShadowSize = new Size(2, 2);
			this.tbModel.Size = new Size(132, 24);
			this.tbModel.TabIndex = 1;
			this.tbModel.UseSystemPasswordChar = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbDefault);
			this.groupBox1.Controls.Add(this.LoginLabel);
			this.groupBox1.Controls.Add(this.tbLogin);
			this.groupBox1.Controls.Add(this.tbPwd);
			this.groupBox1.Controls.Add(this.PwdLabel);
			this.groupBox1.Location = new Point(5, 268);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(238, 105);
			this.groupBox1.TabIndex = 24;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Пользователь";
			// 
			// cbDefault
			// 
			this.cbDefault.AutoSize = true;
			this.cbDefault.Location = new Point(105, 78);
			this.cbDefault.Name = "cbDefault";
			this.cbDefault.Size = new Size(100, 17);
			this.cbDefault.TabIndex = 23;
			this.cbDefault.Text = " по умолчанию";
			this.cbDefault.UseVisualStyleBackColor = true;
			this.cbDefault.CheckedChanged += new EventHandler(this.cbDefault_CheckedChanged);
			// 
			// NetworkSettingsForm
			// 
			this.AcceptButton = this.btSave;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(248, 412);
			this.Controls.Add(this.groupBox1);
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
			this.Controls.Add(this.btSave);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.tbData);
			this.Controls.Add(this.tbHTTP);
			this.Controls.Add(this.tbMAC);
			this.Controls.Add(this.tbName);
			this.Controls.Add(this.tbModel);
			this.Controls.Add(this.ModelLabel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NetworkSettingsForm";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Сетевые параметры";
			this.Load += new EventHandler(this.NetworkSettingsForm_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
