/*
 * Implements the application's main window. The constructor builds the designer controls, applies
 * role-based enabling, applies branding from OEM resources, and then calls InitApp. InitApp
 * subscribes to application-wide events (settings, language, alarm popups, tours, view lists,
 * selected camera, PTZ speed), creates MainApp and the event logger, and starts with the PTZ,
 * preset, tour and accessory controls disabled. After that the handlers keep the UI in step: role
 * changes re-run CheckRulesAccess, alarm popups mute or restore audio, layout changes mark the
 * active layout button, and minimizing to the tray or restoring from it switches outgoing talk
 * audio off or back on.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DigitalClock;
using Peldatro.ApplicationEnviroment;
using Peldatro.ApplicationLog;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.DeviceSettings.WinForms;
using Peldatro.FilePlayerEx;
using Peldatro.HotKeysManagement;
using Peldatro.HotKeysManagement.WinFormsSupport;
using RenveBex.Common;
using Peldatro.IPVisorMultiplayer;
using Peldatro.JoystickManagement;
using Peldatro.Security;
using Peldatro.ViewManager;
using Peldatro.WaveWrapper;
using EventManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VisualComponents;
using VideoSource;

using UserRole = Peldatro.Security.UserRole;

namespace RenveBex
{
	public partial class MainForm : KeyPreviewForm
	{
		#region Constants

		private const int doorOpenningTimeout = 2000;

		#endregion

		#region Fields

		/// <summary>
		/// Created in InitApp with this form passed in; stays null until the constructor has
		/// reached InitApp.
		/// </summary>
		public MainApp mainApp;
		/// <summary>
		/// Opened in InitApp on the system log database named by ConstantApp.SysLogDB.
		/// </summary>
		EventLogger.Logger logger;

		/// <summary>
		/// The layout button that marks the current monitor-0 view. It is held disabled as the
		/// highlight and re-enabled when another layout takes over.
		/// </summary>
		Control _activeVideoButton = null;

		/// <summary>
		/// Created lazily on the first language change. Every later language change clears and
		/// rebuilds all of its tips.
		/// </summary>
		ToolTip _ToolTipForButtons = null;

		bool GroupTourStarted = false;

		[NonSerialized]
		SetPresetForm setPresetForm = null;

		/// <summary>
		/// Read through to the view manager singleton on every access, so two reads can return
		/// different cameras. Methods here copy it into a local once and work with that.
		/// </summary>
		IAMCamera SelectedCamera { get { return Peldatro.ViewManager.ViewManager.instance.SelectedCamera; } }

		/// <summary>
		/// When this is non-null, RestoreFromTray restores this player window instead of the main
		/// form.
		/// </summary>
		Form playerForm = null;

		bool isClosingMethodNeed = true;
		ButtonState _TourButtonState = ButtonState.Normal;

		bool doNotCloseFocusContextMenu;
		/// <summary>
		/// Set by MinimizeToTray when talk was on for the selected camera; RestoreFromTray reads it
		/// to switch outgoing audio back on.
		/// </summary>
		bool SelectedCameraHasEnabledDuplexAudioBeforeMinimizeToTray;
		List<CamConnection> camerasForConnect;
		int LastPTZSpeedValue;

		Dictionary<IAMCamera, OutAudioParams> outAudioStateDict = new Dictionary<IAMCamera, OutAudioParams>();
		DeviceActionSynchronizer deviceAction = new DeviceActionSynchronizer();
		/// <summary>
		/// Created signaled, so the first wait on it passes without blocking.
		/// </summary>
		AutoResetEvent playerDisconnectEvent = new AutoResetEvent(true);
		object regulateLock = new object();

		#endregion

		#region Designer fields

		/// <summary>
		/// All controls below are created by InitializeComponent. Nothing may touch them before
		/// that call has run.
		/// </summary>
		private IContainer components;
		private Panel ToolPanelBottom;
		private Panel ToolPanelRight;
		private NotifyIcon notifyIcon;
		private XCtrls.BitmapButton VT1x1;
		private XCtrls.BitmapButton VT2x2;
		private XCtrls.BitmapButton VT3x3;
		private XCtrls.BitmapButton VT4in1_3x3;
		private XCtrls.BitmapButton VT4in1_4x4c;
		private XCtrls.BitmapButton VT9in1_5x5c;
		private XCtrls.BitmapButton VT2x4in1_4x4;
		private XCtrls.BitmapButton VT6x6;
		private XCtrls.BitmapButton VT5x5;
		private XCtrls.BitmapButton VT4x4;
		private XCtrls.BitmapButton btUserView;
		private XCtrls.BitmapButton FullScreen;
		private XCtrls.BitmapButton btLog;
		private XCtrls.BitmapButton btEvents;
		private XCtrls.BitmapButton btMin;
		private XCtrls.BitmapButton btOptions;
		private XCtrls.BitmapButton PTZ_left;
		private XCtrls.BitmapButton PTZ_right;
		private XCtrls.BitmapButton PTZ_down;
		private XCtrls.BitmapButton PTZ_up;
		private XCtrls.BitmapButton btExit;
		private AnalogClockControl.AnalogClock analogClock;
		private XCtrls.BitmapButton btPTZMinus;
		private XCtrls.BitmapButton btPTZPlus;
		private XCtrls.BitmapButton btPTZFocus;
		private XCtrls.BitmapButton btTourGroupStartStop;
		private XCtrls.BitmapButton btTourStartStop;
		private XCtrls.BitmapButton btPresetOptions;
		private ContextMenuStrip FocusContextMenu;
		private ToolStripMenuItem AutoFocusMenuItem;
		private ToolStripMenuItem FocusPlusMenuItem;
		private ToolStripMenuItem FocusMinusMenuItem;
		private ContextMenuStrip TourContextMenu;
		private ToolStripMenuItem StartDefaultTourMenuItem;
		private ToolStripMenuItem StartTourMenuItem;
		private Panel mainVideoPanel;
		private XCtrls.BitmapButton VT6x4Wide;
		private XCtrls.BitmapButton VT4in1c_6x4Wide;
		private XCtrls.BitmapButton VT3x4in1_6x4Wide;
		private XCtrls.BitmapButton VT2x9in1_6x4Wide;
		private XCtrls.BitmapButton VT2c_6x4Wide;
		private XCtrls.BitmapButton VT4x3Wide;
		private XCtrls.BitmapButton VT16in1_6x4Wide;
		private XCtrls.BitmapButton VT3x2Wide;
		private XCtrls.BitmapButton VT4in1_3x2Wide;
		private XCtrls.BitmapButton VT1x1Wide;
		private XCtrls.BitmapButton btPosition7;
		private XCtrls.BitmapButton btPosition8;
		private XCtrls.BitmapButton btPosition9;
		private XCtrls.BitmapButton btPosition4;
		private XCtrls.BitmapButton btPosition5;
		private XCtrls.BitmapButton btPosition6;
		private XCtrls.BitmapButton btPosition3;
		private XCtrls.BitmapButton btPosition2;
		private XCtrls.BitmapButton btPosition1;
		private XCtrls.BitmapButton btPlayerStart;
		private Label lbSelectedCamera;
		private DigitalClock.Clock digitalClock;
		public TrackBar PTZSpeed;
		private XCtrls.BitmapButton VT7x5Wide;
		private Button btnStartTestPTZ;
		private Button btnStopTestPTZ;
		private XCtrls.BitmapButton btSecure;
		private PressableBitmapButton btPTZBrushOn;
		private PressableBitmapButton btPTZlampOn;
		private XCtrls.BitmapButton btStartWasher;
		private TableLayoutPanel tableLayoutPanel3;
		private TableLayoutPanel tableLayoutPanel1;
		private TableLayoutPanel PresetLayoutPanel;
		private TableLayoutPanel tableLayoutPanel4;
		private TableLayoutPanel PTZGroupLayoutPanel5;
		private XCtrls.BitmapButton btPTZHome;
		private TableLayoutPanel tableLayoutPanel2;
		private XCtrls.BitmapButton btPositionHeader;
		private Button btnPeriscope;
		private BitmapButtonEx btOutputContact1;
		private BitmapButtonEx btIntercomTalk;
		private TableLayoutPanel intercomButtonsTLP;
		private BitmapButtonEx btOutputContact2;
		private BitmapButtonEx btOutputContact3;
		private Panel clockPanel;
		private BitmapButtonEx btTalk;
		private BitmapButtonEx btAudio;
		private TableLayoutPanel productionButtonsTLP;
		private Panel pLogo;

		#endregion

		#region Interface

		/// <summary>
		/// The order of calls matters: controls must exist before rights are applied, and rights
		/// are applied before InitApp subscribes to application events.
		/// </summary>
		public MainForm()
		{
			InitializeComponent();

			// Besides enabling buttons, this also connects or disconnects the joystick, so
			// joystick state follows the role from startup on.
			CheckRulesAccess();

			// Every later role change re-applies the same rules, including the joystick
			// connection.
			SecuritySettings.OnRoleChanged += SecuritySettings_OnRoleChanged;

			#region set Logos

			// Any failure while reading OEM resources is swallowed. The designer defaults stay in
			// place and startup continues into InitApp.
			try
			{
				Icon = OEMResources.Items.FormIcon;

				Text = OEMResources.Items.IPVisorName;
				pLogo.BackgroundImage = OEMResources.Items.LogoImage;

				notifyIcon.Icon = OEMResources.Items.NotifyIcon;
				notifyIcon.Text = OEMResources.Items.IPVisorName;
				if (OEMResources.Items.OemVersion == OEMResources.VersionItems.NoLogo ||
					OEMResources.Items.OemVersion == OEMResources.VersionItems.EntireNoLogo)
				{
					pLogo.Visible = false;
				}
				// For every version except Entire, the tray balloon text is set to the window
				// title.
				if (OEMResources.Items.OemVersion != OEMResources.VersionItems.Entire)
				{
					notifyIcon.Text = notifyIcon.BalloonTipText = Text;
				}

			}
			catch (Exception)
			{
			}

			#endregion

			InitApp();
		}

		void SecuritySettings_OnRoleChanged(object sender, EventArgs e)
		{
			CheckRulesAccess();
		}

		/// <summary>
		/// Applies the current role's rights to the buttons and the joystick. For an Operator, each
		/// button follows its own right.
		/// </summary>
		private void CheckRulesAccess()
		{
			if (SecuritySettings.CurrentRole == UserRole.Operator)
			{
				btLog.Enabled = SecuritySettings.GetRight(UserFunctions.ViewLog);

				btMin.Enabled = SecuritySettings.GetRight(UserFunctions.IsEnableMinMainForm);
				btExit.Enabled = SecuritySettings.GetRight(UserFunctions.IsEnableExitMainForm);

				btEvents.Enabled = SecuritySettings.GetRight(UserFunctions.ViewEvents);

				// Every PTZ and tour control shares this one right, so an operator without it
				// loses pan, tilt, zoom, focus, home, speed and both tour buttons together.
				btPTZHome.Enabled = PTZSpeed.Enabled = btPTZFocus.Enabled = btPTZMinus.Enabled =
				btPTZPlus.Enabled = PTZ_right.Enabled = PTZ_left.Enabled = PTZ_up.Enabled = PTZ_down.Enabled =
				btTourGroupStartStop.Enabled = btTourStartStop.Enabled =
				SecuritySettings.GetRight(UserFunctions.IsEnablePTZControl);

				btPresetOptions.Enabled = SecuritySettings.GetRight(UserFunctions.IsEnablePTZSetup);

				// The joystick is gated by the same PTZ-control right as the on-screen PTZ
				// buttons, so an operator without that right cannot move a camera either way.
				if (SecuritySettings.GetRight(UserFunctions.IsEnablePTZControl))
				{
					JoystickController.instance.ConnectJoystick();
				}
				else
				{
					JoystickController.instance.DisconnectJoystick();
				}
			}
			else
			{
				// For any role other than Operator, log, minimize, exit, events, tours,
				// presets and PTZ buttons are enabled unconditionally, with no right being
				// checked.
				btLog.Enabled = btMin.Enabled = btExit.Enabled = btEvents.Enabled =
				btTourStartStop.Enabled = btTourGroupStartStop.Enabled = btPresetOptions.Enabled = PTZ_down.Enabled =
				PTZ_up.Enabled = PTZ_left.Enabled = PTZ_right.Enabled = btPTZPlus.Enabled = btPTZMinus.Enabled =
				btPTZFocus.Enabled = true;

				// Home and the speed trackbar are enabled here; the chain above does not include
				// them.
				PTZ_left.Enabled = PTZ_right.Enabled = btPTZPlus.Enabled = btPTZMinus.Enabled =
				btPTZFocus.Enabled = btPTZHome.Enabled = PTZSpeed.Enabled = true;

				// Регулировка доступа к управлению доступна из оболочки
				// только в профиле "Администратор"
				if (SecuritySettings.IsShellMode)
				{
					// In shell mode the minimize button is the one control that still depends on a
					// right outside the Operator role.
					btMin.Enabled = SecuritySettings.GetRight(UserFunctions.IsEnableMinMainForm);
				}

				// For any non-Operator role the joystick is always connected.
				JoystickController.instance.ConnectJoystick();
			}

			// Both branches end here, re-enabling talk, intercom-talk and output-contact buttons
			// with no camera given.
			SetEnabledTalkButtons(null, true);
			SetEnabledIntercomTalkButtons(true);
			SetEnabledOutputContactButtons(true);
		}

		/// <summary>
		/// Subscribes to every event the form reacts to, then creates MainApp and the logger, then
		/// puts the camera controls into their initial state.
		/// </summary>
		public void InitApp()
		{
			AppEvents.AppEventOccur += new AppEvent(AppEvents_AppEventOccur);
			AppEvents.LanguageChanged += new AppSettingsChanged(AppEvents_LanguageChanged);
			AppEvents.AppSettingsChanged += new AppSettingsChanged(AppEvents_AppSettingsChanged);

			// Naming the thread makes it identifiable in logs and debuggers.
			Thread.CurrentThread.Name = "MainForm Thread";

			// Отключение иконки Ffdshow
			ToolsClass.DisableFFDShowTrayIcon();

			// Отключаем метки времени, постобработку.
			EnableFFDShowPostProcessing();

			// Включаем работу ffdshow H.264
			EnableFFDShowH264Key();

			// This event can arrive from another thread, so its handler marshals the call onto the
			// UI thread itself.
			AlarmFormController.IsPopupFormsDisplayed += new IsPopupFormsDisplayedHandler(AlarmFormController_IsPopupFormsDisplayed);

			CamConnectionPool.instance.AnyTourStarted += new TourStartedHandler(ccPull_AnyTourStarted);
			CamConnectionPool.instance.AnyTourStoped += new TourStopedHandler(ccPull_AnyTourStoped);

			Peldatro.ViewManager.ViewManager.instance.CurViewListChanged += new CurViewListChangedHandler(ViewManager_CurViewListChanged);
			Peldatro.ViewManager.ViewManager.instance.SelectedCameraChanged += ViewManager_SelectedCameraChanged;
			Settings.instance.PtzSpeedUpdated += SyncPtzSpeed;

			mainApp = new MainApp(this);

			logger = new EventLogger.Logger(ConstantApp.SysLogDB);

			// Re-enables the log button once the log viewer window closes.
			LogViewer.MainLogViewer.FormClosed += MainLogViewer_FormClosed;

			// Preset, tour, focus, zoom, pan/tilt, brush, lamp and washer controls all start
			// disabled.
			SetEnabledAudioButtons(null, true);
			SetEnabledTalkButtons(null, true);
			EnablePresetButtons(false);
			btTourStartStop.Enabled = false;
			EnablePresetSetupControls(false);
			EnableFocusControls(false);
			EnableZoomControls(false);
			EnablePanTiltControls(false);
			EnableBrushControls(false);
			EnableLampControls(false);
			EnableWasherControls(false);
		}

		/// <summary>
		/// Thread entry point for the alarm popup event. It returns at once if the form is disposed
		/// or being disposed. Off the UI thread it calls Invoke synchronously and then returns, so
		/// the body never runs twice.
		/// </summary>
		void AlarmFormController_IsPopupFormsDisplayed(bool displayed, IAMCamera cam = null)
		{
			if (IsDisposed || Disposing) return;

			if (this.InvokeRequired)
			{
				try
				{
					// The form can be disposed between the check above and this call, so
					// ObjectDisposedException is ignored.
					this.Invoke(new IsPopupFormsDisplayedInvokeHandler(AlarmFormController_IsPopupFormsDisplayed_method), new object[] { displayed, cam });
				}
				catch (ObjectDisposedException)
				{ }
				return;
			}

			AlarmFormController_IsPopupFormsDisplayed_method(displayed, cam);
		}

		/// <summary>
		/// Runs on the UI thread. While any popup is displayed, all audio is turned off and the
		/// renderer is reset. When popups close, audio returns only for the selected camera, and
		/// only if its audio or talk flag is still on.
		/// </summary>
		void AlarmFormController_IsPopupFormsDisplayed_method(bool displayed, IAMCamera camera = null)
		{
			// Reading SelectedCamera once keeps both button updates and the audio decision on the
			// same camera.
			IAMCamera selectedCamera = SelectedCamera;
			RegulateAudioFormButtons(selectedCamera, displayed);
			RegulateOutputContactButtons(selectedCamera, displayed);

			if (displayed)
			{
				Peldatro.ViewManager.ViewManager.instance.SetAudioState(false);
				//если верно, что есть хоть одна включенная камера в попапах, то отключим аудио.
				AudioDirectRenderer renderer = AudioDirectRenderer.GetInstance(Handle);
				if (renderer != null) renderer.Reset();
			}
			else if (selectedCamera != null)
			{
				// Example: camera A is selected with audio on and a popup closes. SetAudioState(A,
				// true) restores A's sound. If A had audio and talk off, it stays silent.
				if (selectedCamera.IsAudioOn || selectedCamera.IsTalkOn)
				{
					Peldatro.ViewManager.ViewManager.instance.SetAudioState(selectedCamera, true);
				}
			}

			// The camera argument is optional; when given, that camera's display-video state is
			// set to match the popup state.
			if (camera != null)
			{
				Peldatro.ViewManager.ViewManager.instance.SetCameraDisplayVideoState(camera, displayed);
			}
		}

		/// <summary>
		/// только применение изменений после закрытия окна настроек (по кнопке cancel/Ok не проверяется) 
		/// </summary>
		void AppEvents_AppSettingsChanged(object settings)
		{
			// None is rewritten as Analog in the settings themselves, so the switch below only
			// needs the two visible kinds.
			if (Settings.instance.ClockType == (int)EnumClockType.None)
			{
				// For backtrack to "No image" profile
				Settings.instance.ClockType = (int)EnumClockType.Analog;
			}

			// Choice type of the clock
			switch (Settings.instance.ClockType)
			{
				case (int)EnumClockType.Digital:
					analogClock.Visible = false;
					digitalClock.Visible = true;
					break;
				case (int)EnumClockType.Analog:
					analogClock.Visible = true;
					digitalClock.Visible = false;
					break;
			}

			mainVideoPanel.BackColor = Settings.instance.videoPanelBackColor;
		}

		/// <summary>
		/// Rebuilds all localized tooltips and menu texts when the language changes, then rebinds
		/// the controls.
		/// </summary>
		void AppEvents_LanguageChanged(object settings)
		{
			if (_ToolTipForButtons == null)
				_ToolTipForButtons = new ToolTip();
			_ToolTipForButtons.RemoveAll();
			_ToolTipForButtons.SetToolTip(btUserView, MainAppMessages.UserGridToolTip);
			_ToolTipForButtons.SetToolTip(FullScreen, MainAppMessages.FullScreenToolTip);
			_ToolTipForButtons.SetToolTip(btLog, MainAppMessages.LogToolTip);
			_ToolTipForButtons.SetToolTip(btSecure, MainAppMessages.SecureToolTip);
			_ToolTipForButtons.SetToolTip(btPlayerStart, MainAppMessages.btPlayerStartToolTip);
			_ToolTipForButtons.SetToolTip(btEvents, MainAppMessages.EventsToolTip);
			_ToolTipForButtons.SetToolTip(btOptions, MainAppMessages.OptionsToolTip);
			_ToolTipForButtons.SetToolTip(btExit, MainAppMessages.ExitToolTip);
			_ToolTipForButtons.SetToolTip(btMin, MainAppMessages.MinToolTip);
			_ToolTipForButtons.SetToolTip(PTZSpeed, MainAppMessages.PTZSpeedToolTip);
			// ChannelOv is formatted with the number of panes in the layout; for example VT2x2
			// shows 4 and VT9in1_5x5c shows 17.
			_ToolTipForButtons.SetToolTip(VT1x1, string.Format(MainAppMessages.ChannelOv, 1));
			_ToolTipForButtons.SetToolTip(VT2x2, string.Format(MainAppMessages.ChannelOv, 4));
			_ToolTipForButtons.SetToolTip(VT2x4in1_4x4, string.Format(MainAppMessages.ChannelOv, 10));
			_ToolTipForButtons.SetToolTip(VT3x3, string.Format(MainAppMessages.ChannelOv, 9));
			_ToolTipForButtons.SetToolTip(VT4in1_3x3, string.Format(MainAppMessages.ChannelOv, 6));
			_ToolTipForButtons.SetToolTip(VT4in1_4x4c, string.Format(MainAppMessages.ChannelOv, 13));
			_ToolTipForButtons.SetToolTip(VT4x4, string.Format(MainAppMessages.ChannelOv, 16));
			_ToolTipForButtons.SetToolTip(VT5x5, string.Format(MainAppMessages.ChannelOv, 25));
			_ToolTipForButtons.SetToolTip(VT9in1_5x5c, string.Format(MainAppMessages.ChannelOv, 17));
			_ToolTipForButtons.SetToolTip(VT6x6, string.Format(MainAppMessages.ChannelOv, 36));
			_ToolTipForButtons.SetToolTip(PTZ_left, MainAppMessages.PTZLeftToolTip);
			_ToolTipForButtons.SetToolTip(PTZ_right, MainAppMessages.PTZRightToolTip);
			_ToolTipForButtons.SetToolTip(PTZ_up, MainAppMessages.PTZUpToolTip);
			_ToolTipForButtons.SetToolTip(PTZ_down, MainAppMessages.PTZDownToolTip);
			_ToolTipForButtons.SetToolTip(btPosition1, string.Format(MainAppMessages.btPositionToolTip, 1));
			_ToolTipForButtons.SetToolTip(btPosition2, string.Format(MainAppMessages.btPositionToolTip, 2));
			_ToolTipForButtons.SetToolTip(btPosition3, string.Format(MainAppMessages.btPositionToolTip, 3));
			_ToolTipForButtons.SetToolTip(btPosition4, string.Format(MainAppMessages.btPositionToolTip, 4));
			_ToolTipForButtons.SetToolTip(btPosition5, string.Format(MainAppMessages.btPositionToolTip, 5));
			_ToolTipForButtons.SetToolTip(btPosition6, string.Format(MainAppMessages.btPositionToolTip, 6));
			_ToolTipForButtons.SetToolTip(btPosition7, string.Format(MainAppMessages.btPositionToolTip, 7));
			_ToolTipForButtons.SetToolTip(btPosition8, string.Format(MainAppMessages.btPositionToolTip, 8));
			_ToolTipForButtons.SetToolTip(btPosition9, string.Format(MainAppMessages.btPositionToolTip, 9));
			_ToolTipForButtons.SetToolTip(btTourStartStop, MainAppMessages.btStartTourToolTip);
			_ToolTipForButtons.SetToolTip(btTourGroupStartStop, MainAppMessages.btStartGroupTourToolTip);
			_ToolTipForButtons.SetToolTip(btPTZFocus, MainAppMessages.btFocusToolTip);
			_ToolTipForButtons.SetToolTip(btPTZPlus, MainAppMessages.btZoomPlusToolTip);
			_ToolTipForButtons.SetToolTip(btPTZMinus, MainAppMessages.btZoomMinusToolTip);
			_ToolTipForButtons.SetToolTip(btPresetOptions, MainAppMessages.btPresetSetupToolTip);
			_ToolTipForButtons.SetToolTip(btPTZHome, MainAppMessages.btHomeToolTip);
			_ToolTipForButtons.SetToolTip(btPTZBrushOn, MainAppMessages.btPTZBrushOnToolTip);
			_ToolTipForButtons.SetToolTip(btPTZlampOn, MainAppMessages.btPTZlampOnToolTip);
			_ToolTipForButtons.SetToolTip(btStartWasher, MainAppMessages.btStartWasherToolTip);

			_ToolTipForButtons.SetToolTip(VT1x1Wide, string.Format(MainAppMessages.ChannelOv, 1));
			_ToolTipForButtons.SetToolTip(VT4in1_3x2Wide, string.Format(MainAppMessages.ChannelOv, 3));
			_ToolTipForButtons.SetToolTip(VT3x2Wide, string.Format(MainAppMessages.ChannelOv, 6));
			_ToolTipForButtons.SetToolTip(VT2x9in1_6x4Wide, string.Format(MainAppMessages.ChannelOv, 8));
			_ToolTipForButtons.SetToolTip(VT16in1_6x4Wide, string.Format(MainAppMessages.ChannelOv, 9));
			_ToolTipForButtons.SetToolTip(VT4x3Wide, string.Format(MainAppMessages.ChannelOv, 12));
			_ToolTipForButtons.SetToolTip(VT3x4in1_6x4Wide, string.Format(MainAppMessages.ChannelOv, 15));
			_ToolTipForButtons.SetToolTip(VT2c_6x4Wide, string.Format(MainAppMessages.ChannelOv, 18));
			_ToolTipForButtons.SetToolTip(VT4in1c_6x4Wide, string.Format(MainAppMessages.ChannelOv, 21));
			_ToolTipForButtons.SetToolTip(VT6x4Wide, string.Format(MainAppMessages.ChannelOv, 24));
			_ToolTipForButtons.SetToolTip(VT7x5Wide, string.Format(MainAppMessages.ChannelOv, 35));
			_ToolTipForButtons.SetToolTip(btTalk, MainAppMessages.btOutAudioToggleToolTip);
			_ToolTipForButtons.SetToolTip(btIntercomTalk, MainAppMessages.btOutAudioToggleToolTip);
			// ReshowDelay is in milliseconds, so moving between buttons shows the next tip after
			// one second.
			_ToolTipForButtons.ReshowDelay = 1000;

			AutoFocusMenuItem.Text = MainAppMessages.AutoFocusMenuItem;
			FocusPlusMenuItem.Text = MainAppMessages.FocusPlusMenuItem;
			FocusMinusMenuItem.Text = MainAppMessages.FocusMinusMenuItem;

			StartDefaultTourMenuItem.Text = MainAppMessages.StartDefaultTourMenuItem;
			StartTourMenuItem.Text = MainAppMessages.StartTourMenuItem;

			// BindControls runs only after all texts are set.
			BindControls();
		}

		private void MainLogViewer_FormClosed(object sender, EventArgs e)
		{
			btLog.Enabled = true;
		}

		/// <summary>
		/// Reacts only to monitor 0. It finds the layout button whose control name matches the new
		/// template's name.
		/// </summary>
		void ViewManager_CurViewListChanged(int monitorNum, ViewList oldViewList, ViewList newViewList)
		{
			if (monitorNum == 0)
			{
				// Подсветка нав. кнопки соответствующей выбранному режиму отображения
				Control layoutButton = ToolPanelBottom.Controls[newViewList.Template.Name];
				// Example: a template named "UG3" has no button of its own, so it falls back to
				// btUserView. Names shorter than two characters skip the check.
				if (layoutButton == null && newViewList.Template.Name.Length >= 2 && newViewList.Template.Name[0] == 'U' && newViewList.Template.Name[1] == 'G')
				{
					layoutButton = ToolPanelBottom.Controls["btUserView"];
				}

				// If no button matches, the previous highlight stays as it was.
				if (layoutButton != null)
				{
					if (_activeVideoButton != null)
					{
						// The old button is re-enabled and redrawn before the new one is disabled,
						// so only one layout button is ever held disabled.
						_activeVideoButton.Enabled = true;
						_activeVideoButton.Invalidate();
					}

					_activeVideoButton = layoutButton;
					layoutButton.Enabled = false;
					layoutButton.Invalidate();
				}
			}
		}

		/// <summary>
		/// Outgoing audio to the selected camera is switched off before the form closes.
		/// </summary>
		void btExit_Click(object sender, EventArgs e)
		{
			OutAudioOffAsync(SelectedCamera, true);
			Close();
		}

		/// <summary> Минимизация в трей </summary>
		public void MinimizeToTray(object sender, EventArgs e)
		{
			notifyIcon.Visible = true;
			Hide();

			try
			{
				IAMCamera camera = SelectedCamera;
				// Talk is switched off while the form is hidden, and the flag records that it
				// should come back on restore.
				if (camera != null && camera.IsTalkOn)
				{
					OutAudioOffAsync(camera, true);
					RegulateAudioFormButtons(camera, false);
					SelectedCameraHasEnabledDuplexAudioBeforeMinimizeToTray = true;
				}
				else
				{
					SelectedCameraHasEnabledDuplexAudioBeforeMinimizeToTray = false;
				}
			}
			catch (Exception ex)
			{
				// A failure here is published and not rethrown, so minimizing still completes.
				ExceptionManager.Publish(ex);
			}

			// How the view manager minimizes to the tray is governed by the MinimizeMod setting.
			Peldatro.ViewManager.ViewManager.instance.ToTray(this, Settings.instance.MinimizeMod);

			AudioDirectRenderer renderer = AudioDirectRenderer.GetInstance(Handle);
			if (renderer != null) renderer.Reset();

			// Приведение состояния голубой рамки соответствующего окна с камерой в актуальное состояние 
			if (AlarmFormController.DisplayFormCount != 0)
			{
				foreach (IAMCamera cam in AlarmFormController.AllAlarmCameras)
				{
					Peldatro.ViewManager.ViewManager.instance.SetCameraDisplayVideoState(cam, true);
				}
			}

		}

		/// <summary> Восстановление окна программы </summary>
		public void RestoreFromTray(object sender, MouseEventArgs e)
		{
			if (this.playerForm != null)
			{
				if (!this.playerForm.Visible)
				{
					MonthGridPlayerForm playerFormEx = playerForm as MonthGridPlayerForm;
					if (playerFormEx != null)
					{
						playerFormEx.RestoreFromTray();
					}
					else
					{
						MultiPlayerForm multiPlayerForm = playerForm as MultiPlayerForm;
						if (multiPlayerForm != null) multiPlayerForm.RestoreFromTray(sender, e);
					}
				}
				return;
			}

			// Restores the views using the same MinimizeMod setting that minimizing used.
			Peldatro.ViewManager.ViewManager.instance.FromTray(this, Settings.instance.MinimizeMod);

			try
			{
				IAMCamera camera = SelectedCamera;
				// Talk is resumed only when it was on before minimizing and the camera is not an
				// intercom.
				if (camera != null && !camera.IsIntercom && SelectedCameraHasEnabledDuplexAudioBeforeMinimizeToTray)
				{
					OutAudioOnAsync(camera);
					RegulateAudioFormButtons(camera, false);
				}
			}
			catch (Exception ex)
			{
				ExceptionManager.Publish(ex);
			}

			// The tray icon is hidden before the form is shown and activated.
			notifyIcon.Visible = false;
			Show();
			Activate();
			// TopMost is cleared after Activate, so the restored window does not keep floating
			// above other windows.
			TopMost = false;
		}

		#endregion
	}
}
