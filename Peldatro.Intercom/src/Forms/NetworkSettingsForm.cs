/*
 * Shows the network parameters of one intercom in a borderless dialog and writes changed values
 * back to the device. The constructor copies the given settings and captures the original address
 * and the camera's connection method. It then locks the form entirely, or locks only the DNS
 * fields, depending on that camera state. Each TextChanged handler writes its box's value into the
 * copy and re-enables Save from IsWriteNeeded. Save checks for an address conflict and may ask for
 * confirmation. It then runs a device-update controller behind a ProgressBox and closes with OK
 * only if the job succeeded.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.BSeries;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Settings;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Intercom.Forms {
	public partial class NetworkSettingsForm : Form {
		/// <summary>
		/// Working copy that all handlers edit and that NetworkSettings returns. It stays null
		/// until the constructor reaches the copy step, so every TextChanged handler checks for
		/// null before writing to it.
		/// </summary>
		private IntercomSettings _currentSettingsCopy = null;
		/// <summary>
		/// Address as it was before any edit. Save compares it with the edited address, and
		/// ipTb_TextChanged resolves it through DNS.
		/// </summary>
		private string _currentSettingsIPorURL;
		private ConnectionMethods _connectionMethod;
		/// <summary>
		/// HICON created by GetHicon. Icon.FromHandle does not take ownership of it, so Dispose
		/// releases it with DestroyIcon.
		/// </summary>
		private IntPtr _iconHandle = IntPtr.Zero;

		[DllImport ("user32.dll")]
		private static extern bool DestroyIcon (IntPtr hIcon);


		public IntercomSettings NetworkSettings {
			get { return _currentSettingsCopy; }
		}

		/// <summary>
		/// Any exception is published and not rethrown, so the form can still open after a partial
		/// setup. The early returns mean that a Zenrorel lock skips the connection-method checks.
		/// </summary>
		public NetworkSettingsForm (B900Cam camera, IntercomSettings curSet) {
			try {
				#region init form
				// текущая культура формы = культура приложения
				Thread.CurrentThread.CurrentUICulture =
				Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;

				InitializeComponent();
				_iconHandle = Resources.SettingsNormal.GetHicon ();
				Icon = Icon.FromHandle (_iconHandle);
				// сообщения в элементах формы
				header.Caption = Messages.IntercomNetworkSettingsHeader;
				Text = Messages.IntercomNetworkSettingsHeader;
				#endregion
				#region init text boxes
				// These colours are set again in code on top of the designer values, so the IP
				// boxes match the plain port text boxes.
				ipTb.BackColor =
				maskTb.BackColor =
				gateTb.BackColor =
				preferredDnsTb.BackColor =
				alternativeDnsTb.BackColor = Color.FromArgb (81, 81, 81);

				ipTb.ReadOnlyColor =
				maskTb.ReadOnlyColor =
				gateTb.ReadOnlyColor =
				preferredDnsTb.ReadOnlyColor =
				alternativeDnsTb.ReadOnlyColor = Color.FromArgb (81, 81, 81);

				ipTb.ForeColor =
				maskTb.ForeColor =
				gateTb.ForeColor =
				preferredDnsTb.ForeColor =
				alternativeDnsTb.ForeColor = SystemColors.Control;
				#endregion


				// текущая конфигурация камеры определяет настраиваемые параметры
				_currentSettingsCopy = new IntercomSettings (curSet);

				// Captured before Load fills the boxes, because filling them fires the handlers
				// that may change IPorURL on the copy.
				_currentSettingsIPorURL = _currentSettingsCopy.IPorURL;

				_connectionMethod = camera.ConnectionMethod;
				// если включен zenrorel запрещаем запись
				if (camera.IsZenrorelEnabled) {
					lblZenroRelWarning.Visible = true;
					// All eight inputs become read-only and both buttons are disabled, so nothing
					// can be written while Zenrorel is on.
					ipTb.ReadOnly = maskTb.ReadOnly = gateTb.ReadOnly = preferredDnsTb.ReadOnly = alternativeDnsTb.ReadOnly =
					httpPortTb.ReadOnly = dataPortTb.ReadOnly = rtspPortTb.ReadOnly = true;
					btDefault.Enabled = btSave.Enabled = false;
					return;
				}
				// через кличку запись запрещена
				if (_connectionMethod == ConnectionMethods.Hostname || _connectionMethod == ConnectionMethods.WebSite) {
					// The same full lock applies when the device is reached by Hostname or
					// WebSite.
					lblConnectionMethodWarning.Visible = true;
					ipTb.ReadOnly = maskTb.ReadOnly = gateTb.ReadOnly = preferredDnsTb.ReadOnly = alternativeDnsTb.ReadOnly =
					httpPortTb.ReadOnly = dataPortTb.ReadOnly = rtspPortTb.ReadOnly = true;
					btDefault.Enabled = btSave.Enabled = false;
					return;
				}
				// через www запрещена запись DNS
				if (_connectionMethod == ConnectionMethods.WWW) {
					// With WWW only the two DNS boxes are locked; IP, mask, gateway and ports stay
					// editable.
					preferredDnsTb.ReadOnly = alternativeDnsTb.ReadOnly = true;
				}
			}
			catch (Exception e) {
				ExceptionManager.Publish (new Exception (ErrorMessages.NetworkSettingsFormCreateError, e));
			}
		}

		/// <summary>
		/// Setting each box's Text here fires its TextChanged handler, which writes the value back
		/// into the copy and sets the enabled state of Save.
		/// </summary>
		private void NetworkSettingsForm_Load (object sender, EventArgs e) {
			IntercomSettingsToForm (_currentSettingsCopy);
		}

		/// <summary>
		/// For any method other than LAN the DNS boxes are cleared instead of filled. Their
		/// handlers then copy whatever text the boxes hold into PreferredDns and AlternativeDns.
		/// </summary>
		private void IntercomSettingsToForm (IntercomSettings settings) {

			try {
				if (settings != null) {
					ipTb.Text = settings.GetIp ();
					maskTb.Text = settings.Mask;
					gateTb.Text = settings.Gate;
					if (_connectionMethod == ConnectionMethods.LAN) {
						preferredDnsTb.Text = settings.PreferredDns;
						alternativeDnsTb.Text = settings.AlternativeDns;
					}
					else {
						preferredDnsTb.Clear ();
						alternativeDnsTb.Clear ();
					}
					httpPortTb.Text = settings.WebPort.ToString ();
					dataPortTb.Text = settings.DataPort.ToString ();
					rtspPortTb.Text = settings.RtspPort.ToString ();
				}
				else {
					ipTb.Text = "";
					maskTb.Text = "";
					gateTb.Text = "";
					preferredDnsTb.Text = "";
					alternativeDnsTb.Text = "";
					httpPortTb.Text = "";
					dataPortTb.Text = "";
					rtspPortTb.Text = "";
				}
			}
			catch (Exception ex) {
				ExceptionManager.Publish (new Exception (string.Format (
					ErrorMessages.NetworkSettingsFormSettingsToFormError,
					settings.GetShortNeworkString ()), ex));
			}
		}

		/// <summary>
		/// Overwrites all eight network values in the copy with the IntercomSettings defaults and
		/// refreshes the boxes. Save is then enabled without consulting IsWriteNeeded.
		/// </summary>
		private void btDefault_Click (object sender, EventArgs e) {
			try {
				_currentSettingsCopy.IPorURL = IntercomSettings.DefaultIp;
				_currentSettingsCopy.Mask = IntercomSettings.DefaultMask;
				_currentSettingsCopy.Gate = IntercomSettings.DefaultGate;
				_currentSettingsCopy.PreferredDns = IntercomSettings.DefaultPreferredDns;
				_currentSettingsCopy.AlternativeDns = IntercomSettings.DefaultAlternativeDns;
				_currentSettingsCopy.WebPort = IntercomSettings.DefaultWebPort;
				_currentSettingsCopy.DataPort = IntercomSettings.DefaultDataPort;
				_currentSettingsCopy.RtspPort = IntercomSettings.DefaultRtspPort;
				IntercomSettingsToForm (_currentSettingsCopy);
				btSave.Enabled = true;
			}
			catch (Exception ex) {
				ExceptionManager.Publish (new Exception (ErrorMessages.NetworkSettingsFormDefaultError, ex));
			}
		}

		private void btSave_Click (object sender, EventArgs e) {
			// The new address must not be used by another connected intercom
			Components.Intercom intercom = IntercomManager.Instance.IsConnected (_currentSettingsCopy.IPorURL);
			if (intercom != null && intercom.Settings.Id != _currentSettingsCopy.Id) {
				MsgBox.Show (this, string.Format (Messages.AddressNotAvailable, _currentSettingsCopy.IPorURL,
					string.Format ("\"{0}\" MAC={1}", intercom.Settings.Name, intercom.Settings.MacAddress)), MsgBoxLevel.Warning, null, MessageBoxButtons.OK);
				return;
			}
			IPAddress ipAddress;
			bool wasIpConfigChanged = _currentSettingsIPorURL != _currentSettingsCopy.IPorURL;
			bool isIPorURLChanged = !IPAddress.TryParse (_currentSettingsIPorURL, out ipAddress);
			if (wasIpConfigChanged && isIPorURLChanged) {
				MsgBox.Show (this, string.Format (Messages.IPorURLwarning, _currentSettingsIPorURL, _currentSettingsCopy.IPorURL), MsgBoxLevel.Warning, result => {
					if (result == DialogResult.Yes) {
						StartNetworkSettingsChange ();
					}
				}, MessageBoxButtons.YesNo);
			}
			else {
				StartNetworkSettingsChange ();
			}
		}

		/// <summary>
		/// Save is disabled first so a second click cannot start another job. The success flag is
		/// written by JobFinished and read by TaskFinishedHandler, so the form closes with OK only
		/// after a successful job. All handlers are attached before Start so that no progress or
		/// finish event is missed.
		/// </summary>
		private void StartNetworkSettingsChange () {
			try {
				btSave.Enabled = false;
				bool success = false;
				// сохраняем настройки параметров устройства и сбрасываем соединение
				ThreadController updateController = IntercomManager.Instance.GetUpdateDeviceSettingsController (_currentSettingsCopy, true);

				ProgressBox pBox = new ProgressBox ("", Messages.Message);
				// A cancel request aborts the controller only while the progress box reports it is
				// busy.
				pBox.PogressCancelRequestHandler += isBusy => {
					if (isBusy) {
						updateController.Abort ();
					}
				};
				pBox.TaskFinishedHandler += () => {
					if (success) {
						DialogResult = DialogResult.OK;
						Close ();
					}
				};
				updateController.ReportProgress += (controllerContext, message) => {
					pBox.ChangeText (message, "");
				};
				updateController.JobFinished += (controllerContext, args) => {
					string finishedMsg = "";
					// On timeout the fixed timeout message replaces the controller's own finish
					// message.
					if (args.TimedOut) {
						finishedMsg = Messages.OperationCancelledByTimeout;
					}
					else {
						finishedMsg = controllerContext.JobFinishedMessage;
					}
					success = args.Success;
					pBox.StopReportProgress (finishedMsg, "");
				};
				updateController.Start ();
				pBox.Show (this);
			}
			catch (Exception ex) {
				ExceptionManager.Publish (new Exception (ErrorMessages.NetworkSettingsFormSaveError, ex));
			}
		}

		private void ipTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				// When the stored address is a host name and the entered IP is the one it resolves to,
				// the host name is kept as the device address.
				string ipHostAddressString = null;
				try {
					IPAddress[] ipHostAddresses = Dns.GetHostAddresses(_currentSettingsIPorURL);
					IPAddress ipHostAddress = ipHostAddresses.FirstOrDefault (add => add.AddressFamily == AddressFamily.InterNetwork) ?? ipHostAddresses.FirstOrDefault();
					if (ipHostAddress != null) {
						ipHostAddressString = ipHostAddress.ToString ();
					}
				}
				catch (SocketException) {
				}
				if (ipHostAddressString != _currentSettingsIPorURL && ipHostAddressString == ipTb.Text) {
					_currentSettingsCopy.IPorURL = _currentSettingsIPorURL;
				}
				// otherwise the entered address is used
				else {
					_currentSettingsCopy.IPorURL = ipTb.Text;
				}
				btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
			}
		}

		/// <summary>
		/// Mask, gateway and both DNS handlers share one pattern: copy the text unchanged, with no
		/// validation here, then let IsWriteNeeded decide whether Save is enabled.
		/// </summary>
		private void maskTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				_currentSettingsCopy.Mask = maskTb.Text;
				btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
			}
		}

		private void gateTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				_currentSettingsCopy.Gate = gateTb.Text;
				btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
			}
		}

		private void preferredDnsTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				_currentSettingsCopy.PreferredDns = preferredDnsTb.Text;
				btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
			}
		}

		private void alternativeDnsTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				_currentSettingsCopy.AlternativeDns = alternativeDnsTb.Text;
				btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
			}
		}

		/// <summary>
		/// ushort accepts 0 to 65535. Empty input, non-digits or "70000" put the default port back
		/// and show a warning. Setting Text re-enters this handler, which then parses and stores
		/// the default. Deleting every digit therefore resets the box at once.
		/// </summary>
		private void httpPortTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				ushort p;
				if (ushort.TryParse (httpPortTb.Text, out p)) {
					_currentSettingsCopy.WebPort = p;
					btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
				}
				else {
					httpPortTb.Text = IntercomSettings.DefaultWebPort.ToString ();
					MsgBox.Show (this, Messages.IntercomSettingsIncorrectHttpPort, MsgBoxLevel.Warning, null, MessageBoxButtons.OK);
				}
			}
		}

		private void dataPortTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				ushort p;
				if (ushort.TryParse (dataPortTb.Text, out p)) {
					_currentSettingsCopy.DataPort = p;
					btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
				}
				else {
					dataPortTb.Text = IntercomSettings.DefaultDataPort.ToString ();
					MsgBox.Show (this, Messages.IntercomSettingsIncorrectDataPort, MsgBoxLevel.Warning, null, MessageBoxButtons.OK);
				}
			}
		}

		private void rtspPortTb_TextChanged (object sender, EventArgs e) {
			if (_currentSettingsCopy != null) {
				ushort p;
				if (ushort.TryParse (rtspPortTb.Text, out p)) {
					_currentSettingsCopy.RtspPort = p;
					btSave.Enabled = _currentSettingsCopy.IsWriteNeeded;
				}
				else {
					rtspPortTb.Text = IntercomSettings.DefaultRtspPort.ToString ();
					MsgBox.Show (this, Messages.IntercomSettingsIncorrectRtspPort, MsgBoxLevel.Warning, null, MessageBoxButtons.OK);
				}
			}
		}

		/// <summary>
		/// Escape and F1 are handled and are still passed to the base class for normal processing.
		/// </summary>
		protected override bool ProcessCmdKey (ref Message msg, Keys keyData) {
			// обработчик кнопки Esc
			if (keyData == Keys.Escape) {
				Close ();
			}
			// обработчик кнопки F1
			if (keyData == Keys.F1) {
				FileAssoc.OpenPdfDoc (this);
			}
			return base.ProcessCmdKey (ref msg, keyData);
		}

		/// <summary>
		/// Draws a 4-pixel frame inset by 2, then a 1-pixel dark line on the outer edge. Width
		/// minus 1 is used because DrawRectangle covers one pixel more than its size.
		/// </summary>
		private void NetworkSettingsForm_Paint (object sender, PaintEventArgs e) {
			try {
				// Рамка окна с окантовкой
				Rectangle rect = new Rectangle (2, 2, this.Width - 4, this.Height - 4);
				Graphics g = e.Graphics;
				using (Pen p = new Pen (Color.FromArgb (81, 81, 81), 4f)) {
					g.DrawRectangle (p, rect);
				}
				Rectangle rect2 = new Rectangle (0, 0, this.Width - 1, this.Height - 1);
				using (Pen p = new Pen (Color.FromArgb (32, 32, 32), 1f)) {
					g.DrawRectangle (p, rect2);
				}
			}
			catch (Exception ex) {
				ExceptionManager.Publish (new Exception (ErrorMessages.NetworkSettingsFormPaintError, ex));
			}
		}

		#region disposing
		/// <summary>
		/// The icon handle is freed after base disposal, only on Win32NT, and is zeroed so a
		/// repeated Dispose does not free it twice.
		/// </summary>
		protected override void Dispose (bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose ();
			}
			base.Dispose (disposing);
			if (_iconHandle != IntPtr.Zero && Environment.OSVersion.Platform == PlatformID.Win32NT) {
				DestroyIcon (_iconHandle);
				_iconHandle = IntPtr.Zero;
			}
		}

		#endregion
	}
}
