/*
 * Runs a borderless window for a second screen: it holds the layout buttons, the pan/tilt/zoom
 * buttons with a speed bar, and a focus menu. The constructor applies branding and subscribes to
 * application, view-manager and security events. The Load handler builds the tooltips and then
 * waits in the background for the shortcut manager before binding commands to the buttons. Every
 * camera action goes to the camera that ViewManager.instance currently has selected: mouse-down
 * starts a move and mouse-up stops it, while the focus steps are short pulses ended by a 200 ms
 * timer. A close is cancelled unless the exit path has already run, and every close attempt raises
 * the AppExit event.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Threading.Tasks;

using VideoSource;

using Peldatro.Camera;
using Peldatro.HotKeysManagement;
using Peldatro.HotKeysManagement.WinFormsSupport;
using Peldatro.ApplicationEnviroment;
using Peldatro.ApplicationLog;
using Peldatro.Security;
using XCtrls;

namespace Peldatro.ViewManager
{
    public partial class SecondMainForm : KeyPreviewForm
    {
        /// <summary>
        /// Starts at 1 and is replaced by the constructor argument. ViewManager_CurViewListChanged
        /// compares it with the monitor number so that only this screen's layout changes move the
        /// active-button marker.
        /// </summary>
        public int ScreenID { get; private set; } = 1;

        /// <summary>
        /// Read again from the shared ViewManager on every access, never cached. A handler that
        /// uses it several times can therefore see a different camera if the selection changes in
        /// between.
        /// </summary>
        private IAMCamera SelectedCamera
        {
            get { return ViewManager.instance.SelectedCamera; }
        }

        /// <summary>
        /// InitializeComponent must run first, because the branding code below writes to pLogo,
        /// notifyIconSMon and Text, which the designer creates.
        /// </summary>
        public SecondMainForm(int screenID)
        {
            InitializeComponent();

            // Any exception thrown while loading branding resources is swallowed. The form then
            // keeps the designer icon and titles, and the event subscriptions below still run.
            try
            {
                //Иконка формы
                this.Icon = OEMResources.Items.FormIcon;
                //Логотип
                pLogo.BackgroundImage = OEMResources.Items.LogoImage;
                //Иконка в трее
                notifyIconSMon.Icon = OEMResources.Items.NotifyIconSecondMon;

                //Текст заголовка формы (title bar)
                if (OEMResources.Items.OemVersion != OEMResources.VersionItems.BUH_debug)
                {
                    // The UOS build takes both titles from localized text. The other builds keep
                    // the designer titles with "PELDATRO" removed.
                    if (OEMResources.Items.OemVersion == OEMResources.VersionItems.UOS)
                    {
                        //Текст берётся из _OEM.lng
                        this.Text = OEMResources.Items.GetLocalizedText("VisorHeaderText", System.Threading.Thread.CurrentThread.CurrentUICulture);

                        //Текст берётся из _OEM.lng
                        this.notifyIconSMon.Text = OEMResources.Items.GetLocalizedText("VisorSecondHeaderText", System.Threading.Thread.CurrentThread.CurrentUICulture);
                    }
                    else
                    {
                        //Удалить "PELDATRO" из имени программы в случае несекреной версии 
                        this.Text = this.Text.Replace("PELDATRO", "");

                        // In the PELDATRO_debug build the logo panel is hidden as well as the name
                        // being removed from the titles.
                        if (OEMResources.Items.OemVersion == OEMResources.VersionItems.PELDATRO_debug)
                        {
                            pLogo.Visible = false;
                        }

                        //Replace "PELDATRO" with "" in the notification 
                        this.notifyIconSMon.Text = this.notifyIconSMon.Text.Replace("PELDATRO", "");
                    }
                }
            }
            catch (Exception)
            {
            }

            // Set after the branding block, so a failure there does not prevent the screen number
            // from being stored.
            this.ScreenID = screenID;

            // The language handler rebuilds tooltips and menu texts and rebinds commands. The
            // settings handler only updates the video panel background colour.
            AppEvents.LanguageChanged += AppEvents_LanguageChanged;
            AppEvents.AppSettingsChanged += AppEvents_AppSettingsChanged;

            // This subscription marks the active layout button whenever the view list changes on
            // this screen.
            ViewManager.instance.CurViewListChanged += ViewManager_CurViewListChanged;

            // Меняем доступ к функциям работающим с локальным автоматом
            CheckRulesAccess();
            // CheckRulesAccess runs once immediately and again on every role change, so the
            // minimize and exit buttons always follow the current role.
            SecuritySettings.OnRoleChanged += SecuritySettings_OnRoleChanged;

            // Меняем доступ к функциям работающим с камерами
            ViewManager.instance.SelectedCameraChanged += new SelectedCameraChangedHandler(ViewManager_SelectedCameraChanged);
        }

        // ToolTip feature replacing an tips
        private ToolTip _ToolTipForButtons = new ToolTip();

        /// <summary>
        /// Called by SecuritySettings when the user role changes. It only recomputes the state of
        /// the minimize and exit buttons.
        /// </summary>
        private void SecuritySettings_OnRoleChanged(object sender, EventArgs e)
        {
            // Меняем доступ к функциям работающим с локальным автоматом
            CheckRulesAccess();
        }

        /// <summary>
        /// The argument is ignored, and InitForm passes null. The method recreates the ToolPanel
        /// tooltip if it is missing, fills it with localized texts, and finally rebinds commands.
        /// </summary>
        private void AppEvents_LanguageChanged(object settings)
        {
            if (_ToolTipForButtons == null)
            {
                _ToolTipForButtons = new ToolTip();
            }

            // Clears the old texts first, so no tooltip from the previous language stays on a
            // control that is not set again below.
            _ToolTipForButtons.RemoveAll();
            _ToolTipForButtons.SetToolTip(btUserView, Messages.UserGridToolTip);
            _ToolTipForButtons.SetToolTip(FullScreen, Messages.FullScreenToolTip);
            _ToolTipForButtons.SetToolTip(btExit, Messages.ExitToolTip);
            _ToolTipForButtons.SetToolTip(btMin, Messages.MinToolTip);
            _ToolTipForButtons.SetToolTip(PTZSpeed, Messages.PTZSpeedToolTip);

            // The layout tooltips put the literal number given here into the Messages.ChannelOv
            // format string. For example, VT5x5 shows the text formatted with 25.
            _ToolTipForButtons.SetToolTip(VT1x1, string.Format(Messages.ChannelOv, 1));
            _ToolTipForButtons.SetToolTip(VT2x2, string.Format(Messages.ChannelOv, 4));
            _ToolTipForButtons.SetToolTip(VT2x4in1_4x4, string.Format(Messages.ChannelOv, 10));
            _ToolTipForButtons.SetToolTip(VT3x3, string.Format(Messages.ChannelOv, 9));
            _ToolTipForButtons.SetToolTip(VT4in1_3x3, string.Format(Messages.ChannelOv, 6));
            _ToolTipForButtons.SetToolTip(VT4in1_4x4c, string.Format(Messages.ChannelOv, 13));
            _ToolTipForButtons.SetToolTip(VT4x4, string.Format(Messages.ChannelOv, 16));
            _ToolTipForButtons.SetToolTip(VT5x5, string.Format(Messages.ChannelOv, 25));
            _ToolTipForButtons.SetToolTip(VT9in1_5x5c, string.Format(Messages.ChannelOv, 17));
            _ToolTipForButtons.SetToolTip(VT6x6, string.Format(Messages.ChannelOv, 36));

            _ToolTipForButtons.SetToolTip(PTZ_left, Messages.PTZLeftToolTip);
            _ToolTipForButtons.SetToolTip(PTZ_right, Messages.PTZRightToolTip);
            _ToolTipForButtons.SetToolTip(PTZ_up, Messages.PTZUpToolTip);
            _ToolTipForButtons.SetToolTip(PTZ_down, Messages.PTZDownToolTip);

            // The wide-screen layout buttons get their own counts. For example, VT7x5Wide is
            // formatted with 35.
            _ToolTipForButtons.SetToolTip(VT1x1Wide, string.Format(Messages.ChannelOv, 1));
            _ToolTipForButtons.SetToolTip(VT4in1_3x2Wide, string.Format(Messages.ChannelOv, 3));
            _ToolTipForButtons.SetToolTip(VT3x2Wide, string.Format(Messages.ChannelOv, 6));
            _ToolTipForButtons.SetToolTip(VT2x9in1_6x4Wide, string.Format(Messages.ChannelOv, 8));
            _ToolTipForButtons.SetToolTip(VT16in1_6x4Wide, string.Format(Messages.ChannelOv, 9));
            _ToolTipForButtons.SetToolTip(VT4x3Wide, string.Format(Messages.ChannelOv, 12));
            _ToolTipForButtons.SetToolTip(VT3x4in1_6x4Wide, string.Format(Messages.ChannelOv, 15));
            _ToolTipForButtons.SetToolTip(VT2c_6x4Wide, string.Format(Messages.ChannelOv, 18));
            _ToolTipForButtons.SetToolTip(VT4in1c_6x4Wide, string.Format(Messages.ChannelOv, 21));
            _ToolTipForButtons.SetToolTip(VT6x4Wide, string.Format(Messages.ChannelOv, 24));
            _ToolTipForButtons.SetToolTip(VT7x5Wide, string.Format(Messages.ChannelOv, 35));

            // The delay is in milliseconds, so moving between buttons waits one second before the
            // next tooltip appears.
            _ToolTipForButtons.ReshowDelay = 1000;

            AutoFocusMenuItem.Text = Messages.AutoFocusMenuItem;
            FocusPlusMenuItem.Text = Messages.FocusPlusMenuItem;
            FocusMinusMenuItem.Text = Messages.FocusMinusMenuItem;

            // Rebinding after the tooltips are reset hands the freshly filled ToolTip to the
            // shortcut manager again.
            BindControls();
        }

        private void AppEvents_AppSettingsChanged(object settings)
        {
            // Only the video panel background colour follows application settings here.
            this.mainVideoPanel.BackColor = Settings.instance.videoPanelBackColor;
        }

        /// <summary>
        /// Load handler. It builds the tooltips, hooks key and PTZ-speed events, and schedules a
        /// command binding that waits for the shortcut manager.
        /// </summary>
        private void InitForm(object sender, EventArgs e)
        {
            // Calls the language handler directly, which also calls BindControls once before the
            // shortcut manager is known to be initialized.
            AppEvents_LanguageChanged(null);

            KeyUp += Process_KeyUp;
            // Keeps PTZSpeed in step when the speed changes elsewhere. FormClosing removes this
            // handler again.
            Settings.instance.PtzSpeedUpdated += SyncPtzSpeed;

            // Runs on the thread pool so the UI thread is not blocked. The loop checks the
            // initialized flag every 800 ms with no upper limit.
            Task.Run(() =>
            {
                while (!WinFormsShortcutManager.Instance.IsInitialized)
                {
                    Thread.Sleep(800);
                }

                // BeginInvoke moves BindControls back onto the UI thread, because it touches
                // controls created on that thread.
                BeginInvoke(new Action(BindControls));
            });
        }

        /// <summary>
        /// Binds shortcut commands to buttons. The Visible state of VT1x1Wide chooses between the
        /// wide button set and the square button set; the general buttons after the branch are
        /// bound in either case.
        /// </summary>
        private void BindControls()
        {
            WinFormsShortcutManager manager = WinFormsShortcutManager.Instance;

            // Only one of the two layout button sets receives the layout commands. For example,
            // ScreenLayout_1x1 goes to VT1x1Wide when it is visible and to VT1x1 otherwise.
            if (VT1x1Wide.Visible)
            {
                manager.BindCommandToControl(Commands.ScreenLayout_1x1, VT1x1Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_4in1_3x2, VT4in1_3x2Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_3x2, VT3x2Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_18in1_6x4, VT2x9in1_6x4Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_16in1_6x4, VT16in1_6x4Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_4x3, VT4x3Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_2in1c_6x4, VT2c_6x4Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_4in1c_6x4, VT4in1c_6x4Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_6x4, VT6x4Wide, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_7x5, VT7x5Wide, _ToolTipForButtons);
            }
            else
            {
                manager.BindCommandToControl(Commands.ScreenLayout_1x1, VT1x1, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_2x2, VT2x2, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_4in1_3x3, VT4in1_3x3, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_3x3, VT3x3, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_4in1c_4x4, VT4in1_4x4c, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_9in1c_5x5, VT9in1_5x5c, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_2in1_4x4, VT2x4in1_4x4, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_4x4, VT4x4, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_5x5, VT5x5, _ToolTipForButtons);
                manager.BindCommandToControl(Commands.ScreenLayout_6x6, VT6x6, _ToolTipForButtons);
        }

            manager.BindCommandToControl(Commands.ScreenSizeChange, FullScreen, _ToolTipForButtons);
            manager.BindCommandToControl(Commands.UserGridChange, btUserView, _ToolTipForButtons);
            manager.BindCommandToControl(Commands.SetPtzPointMoveLeft, PTZ_left, _ToolTipForButtons);
            manager.BindCommandToControl(Commands.SetPtzPointMoveRight, PTZ_right, _ToolTipForButtons);
            manager.BindCommandToControl(Commands.SetPtzPointMoveUp, PTZ_up, _ToolTipForButtons);
            manager.BindCommandToControl(Commands.SetPtzPointMoveDown, PTZ_down, _ToolTipForButtons);
            // Both the speed-up and the speed-down commands are bound to the same speed bar.
            manager.BindCommandToControl(Commands.PtzSpeedUp, PTZSpeed, _ToolTipForButtons);
            manager.BindCommandToControl(Commands.PtzSpeedDown, PTZSpeed, _ToolTipForButtons);
        }

        /// <summary>
        /// Handler for Settings.instance.PtzSpeedUpdated. It writes the value only when it differs,
        /// which avoids needless ValueChanged events. TrackBar throws ArgumentOutOfRangeException
        /// for values outside its range, which is 0 to 100 by default.
        /// </summary>
        private void SyncPtzSpeed(int newValue)
        {
            if (PTZSpeed.Value != newValue)
            {
                PTZSpeed.Value = newValue;
        }
        }

        /// <summary>
        /// The layout button that is currently disabled to show the active layout. It is null until
        /// the first matching view-list change.
        /// </summary>
        private Control _activeVideoButton;

        // Update LayoutButtons on ViewList change
        void ViewManager_CurViewListChanged(int monitorNum, ViewList oldViewList, ViewList newViewList)
        {
            // View-list changes for other monitors are ignored.
            if (monitorNum == ScreenID)
            {
                // Looks up the button whose Name equals the template name. The Controls string
                // indexer returns null when no control matches, for example template "VT3x3" finds
                // the VT3x3 button.
                Control newVideoButton = ToolPanelBottom.Controls[newViewList.Template.Name];

                // A template name beginning with "UG" and matching no button maps to btUserView,
                // so a name such as "UG1" marks the user-view button. The length check prevents an
                // index error on names shorter than two characters.
                if ((newVideoButton == null)
                    && (newViewList.Template.Name.Length >= 2)
                    && ((newViewList.Template.Name[0] == 'U') && (newViewList.Template.Name[1] == 'G')))
                    newVideoButton = ToolPanelBottom.Controls["btUserView"];

                // When no button matches, nothing changes and the previous button stays disabled.
                if (newVideoButton != null)
                {
                    // Mark old button as deactivated (clickable)
                    if (_activeVideoButton != null)
                    {
                        // Re-enables the previous button and repaints it immediately, so it shows
                        // its normal image again.
                        _activeVideoButton.Enabled = true;
                        _activeVideoButton.Invalidate();
                    }

                    // Remembered so the next change can re-enable it.
                    _activeVideoButton = newVideoButton;

                    // Mark new button as activated (unclickable)
                    newVideoButton.Enabled = false;
                    // Invalidate makes the bitmap button redraw in its inactive look at once.
                    newVideoButton.Invalidate();
                }
            }
        }

        /// <summary>
        /// Every PTZ handler returns silently when no camera is selected or the camera has no PTZ
        /// controller. Otherwise it stamps the user action time before sending the command.
        /// </summary>
        private void PTZ_up_MouseDown(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // The speed is the speed bar value, 0 to 100 with a designer default of 50, read at
            // the moment of the press.
            SelectedCamera.ptzCtrl.Up(PTZSpeed.Value);
        }

        private void PTZ_up_MouseUp(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // The stop goes to whichever camera is selected at release time.
            SelectedCamera.ptzCtrl.StopUp();
        }

        private void PTZ_down_MouseDown(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // Same pattern as up: movement starts on press using the current speed bar value.
            SelectedCamera.ptzCtrl.Down(PTZSpeed.Value);
        }

        private void PTZ_down_MouseUp(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopDown();
        }

        private void PTZ_left_MouseDown(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // Horizontal movement also takes its speed from the speed bar.
            SelectedCamera.ptzCtrl.Left(PTZSpeed.Value);
        }

        private void PTZ_left_MouseUp(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopLeft();
        }

        private void PTZ_right_MouseDown(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.Right(PTZSpeed.Value);
        }

        private void PTZ_right_MouseUp(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopRight();
        }

        private void btPTZPlus_MouseDown(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // Zoom takes no speed value. It runs from press until StopZoomPlus is sent on release.
            SelectedCamera.ptzCtrl.ZoomPlus();
        }

        private void btPTZPlus_MouseUp(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopZoomPlus();
        }

        private void btPTZMinus_MouseDown(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // Zoom out mirrors zoom in and is stopped by StopZoomMinus on mouse-up.
            SelectedCamera.ptzCtrl.ZoomMinus();
        }

        private void btPTZMinus_MouseUp(object sender, MouseEventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopZoomMinus();
        }

#region Smart management feature

        /// <summary>
        /// Wired to btMin. It raises the minimize event, shows the tray icon before hiding the form
        /// so the window can be restored from the tray, and then hands the form to ViewManager with
        /// the configured minimize mode.
        /// </summary>
        public void MinimizeToTray(object sender, EventArgs e)
        {
            AppEvents.OnAppMinimizeEvent();
            this.notifyIconSMon.Visible = true;
            this.Hide();
            ViewManager.instance.ToTray(this, Settings.instance.MinimizeMod);
        }

        /// <summary>
        /// Raised by any mouse click on the tray icon. It reverses MinimizeToTray: ViewManager
        /// first, then the tray icon is hidden, the form is shown and activated, and the maximize
        /// event is raised last.
        /// </summary>
        public void RestoreFromTray(object sender, MouseEventArgs e)
        {
            ViewManager.instance.FromTray(this, Settings.instance.MinimizeMod);
            this.notifyIconSMon.Visible = false;
            this.Show();
            this.Activate();
            // Clears TopMost after activation, so the restored window does not stay above other
            // windows.
            this.TopMost = false;
            AppEvents.OnAppMaximizeEvent();
        }

#endregion

        /// <summary>
        /// Set only by btExit_Click. Once true, FormClosing lets the close proceed instead of
        /// cancelling it.
        /// </summary>
        private bool isExitButtonClose;

        private void btExit_Click(object sender, EventArgs e)
        {
            // The flag is set before AppExit is raised, so a close that follows from that event is
            // not cancelled.
            isExitButtonClose = true;

            AppEvents.OnAppEvent(new Event(EventMessage.AppExit, EventType.UserAction, "AppExit"));
        }

        /// <summary>
        /// MouseEnter handler for both tool panels. It gives this form keyboard focus when the
        /// pointer moves over a panel.
        /// </summary>
        private void ActivateForm(object sender, EventArgs e)
        {
            Focus();
        }

        /// <summary>
        /// Places the focus menu just below the button and centred on it, in the button's parent
        /// coordinates. Example: button at X 100, width 40, menu width 120 gives X = 100 - (120 -
        /// 40) / 2 = 60, so both centres fall at 120.
        /// </summary>
        private void btPTZFocus_Click(object sender, EventArgs e)
        {
            var ctrl = sender as Control;
            FocusContextMenu.Show(ctrl.Parent, ctrl.Location.X - (FocusContextMenu.Width - ctrl.Width) / 2, ctrl.Location.Y + ctrl.Height);
        }

        /// <summary>
        /// Set when an item is clicked and read when the menu then closes, so the focus step items
        /// can keep the menu open.
        /// </summary>
        private bool doNotCloseFocusContextMenu = false;

        private void FocusContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // ItemClicked fires before Closing. The flag is true for the focus plus and minus
            // items and false for auto focus, using the In extension.
            doNotCloseFocusContextMenu = e.ClickedItem.In(FocusPlusMenuItem, FocusMinusMenuItem);
        }

        private void FocusContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Only an item-click close can be cancelled here. Clicking outside the menu or
            // pressing Escape still closes it.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && doNotCloseFocusContextMenu == true)
                e.Cancel = true;
        }

        /// <summary>
        /// Auto focus is a single command with no matching stop call.
        /// </summary>
        private void AutoFocusMenuItem_Click(object sender, EventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;
            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.AutoFocus();
        }

        /// <summary>
        /// The camera that received FocusPlus. It is kept so the timer can stop the same camera
        /// even if the selection changes, and reset to null when the pulse ends.
        /// </summary>
        private IAMCamera _focusPlusCamera;

        private IAMCamera _focusMinusCamera;

        /// <summary>
        /// Sends a focus step lasting 200 ms. Each click creates its own timer, and disabling the
        /// menu item blocks a second pulse until this one ends, so _focusPlusCamera is not
        /// overwritten.
        /// </summary>
        private void FocusPlusMenuItem_Click(object sender, EventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;

            // With SynchronizingObject set to the form, Elapsed runs on the UI thread, which is
            // why the handler can re-enable the menu item directly.
            var timer = new System.Timers.Timer
            {
                Interval = 200,
                SynchronizingObject = this
            };
            timer.Elapsed += FocusPlusTimer_Elapsed;

            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.FocusPlus();
            _focusPlusCamera = SelectedCamera;
            FocusPlusMenuItem.Enabled = false;
            timer.Start();
        }

        /// <summary>
        /// Runs once per pulse: it stops and disposes the timer that raised the event, so Elapsed
        /// does not fire again.
        /// </summary>
        private void FocusPlusTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var timer = sender as System.Timers.Timer;

            timer.Stop();
            timer.Dispose();

            // The stop goes to the camera that started the pulse, even if the selection changed
            // meanwhile, and the menu item is enabled again in every case.
            var cam = _focusPlusCamera;
            _focusPlusCamera = null;
            FocusPlusMenuItem.Enabled = true;
            if ((cam == null) || (cam.ptzCtrl == null)) return;
            // Control cammera make it active 
            cam.UserPTZLastTimeAction = DateTime.Now;
            cam.ptzCtrl.StopFocusPlus();
        }

        /// <summary>
        /// Mirrors FocusPlusMenuItem_Click with its own camera field and menu item, so a plus pulse
        /// and a minus pulse do not disturb each other.
        /// </summary>
        private void FocusMinusMenuItem_Click(object sender, EventArgs e)
        {
            if ((SelectedCamera == null) || (SelectedCamera.ptzCtrl == null)) return;

            var timer = new System.Timers.Timer
            {
                Interval = 200,
                SynchronizingObject = this
            };
            timer.Elapsed += FocusMinusTimer_Elapsed;

            // Control cammera make it active 
            this.SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.FocusMinus();
            _focusMinusCamera = SelectedCamera;
            FocusMinusMenuItem.Enabled = false;
            timer.Start();
        }

        /// <summary>
        /// Ends the minus pulse in the same way as FocusPlusTimer_Elapsed: it disposes the timer,
        /// re-enables the item, and stops focus on the stored camera.
        /// </summary>
        private void FocusMinusTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            var timer = sender as System.Timers.Timer;

            timer.Stop();
            timer.Dispose();

            var cam = _focusMinusCamera;
            _focusMinusCamera = null;
            FocusMinusMenuItem.Enabled = true;
            if ((cam == null) || (cam.ptzCtrl == null)) return;
            // Control cammera make it active 
            cam.UserPTZLastTimeAction = DateTime.Now;
            cam.ptzCtrl.StopFocusMinus();
        }

        /// <summary>
        /// Only hides the tray icon when the form is disabled. Re-enabling the form does not show
        /// it again.
        /// </summary>
        private void SecondMainForm_EnabledChanged(object sender, EventArgs e)
        {
            // Make invisible while second monitor is disabled
            if (!this.Enabled)
            {
                this.notifyIconSMon.Visible = false;
            }
        }

        /// <summary>
        /// Handles every close request, including Alt+F4. The first attempt without the exit flag
        /// is cancelled, but btExit_Click then sets the flag and raises AppExit.
        /// </summary>
        private void SecondMainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Block FormClosed event for alt F4 keybord command and exclude 
            // disposing of the form. If this block was activated we will thin 
            // form twice and the access to it will be block
            if (!isExitButtonClose)
            {
                // Cancelling keeps the form alive, so it is not disposed by a close that did not
                // go through the exit path.
                e.Cancel = true;
            }

            // Exit communication ...for alt F4 too
            btExit_Click(btExit, null);

            // Remove security rules event handler

            SecuritySettings.OnRoleChanged -= SecuritySettings_OnRoleChanged;
            // These unsubscriptions run whether or not the close was cancelled above.
            KeyUp -= Process_KeyUp;
            Settings.instance.PtzSpeedUpdated -= SyncPtzSpeed;
        }

#region Check rules 

        // Checks rules
        private void CheckRulesAccess()
        {
            // super user have such rights
            if (SecuritySettings.CurrentRole == UserRole.Operator)
            {
                // Just for admin mode
                btMin.Enabled = SecuritySettings.GetRight(UserFunctions.IsEnableMinMainForm);
                // For operators, both buttons depend on their individual rights. Other roles get
                // both buttons enabled, and in shell mode the minimize button is then restricted
                // by its right again.
                btExit.Enabled = SecuritySettings.GetRight(UserFunctions.IsEnableExitMainForm);
            }
            else
            {
                // This buttons are still workable for STB users
                btMin.Enabled = btExit.Enabled = true;

                // KIOSK in standard mode could minimize window to desktop
                if (SecuritySettings.IsShellMode)
                {
                    // In shell mode only minimize is restricted. Exit stays enabled for
                    // non-operator roles.
                    btMin.Enabled = SecuritySettings.GetRight(UserFunctions.IsEnableMinMainForm);
                }
            }
        }

        //Active camera has been changed 
        private void ViewManager_SelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
        {
            // Updates the controls for the new camera, then moves the status subscription from the
            // old camera to the new one, so only the selected camera's status changes update the
            // buttons.
            CheckControlsGroops(newCam);

            // Подписаться на события nam
            if (newCam != null) newCam.CamStatusChanged += SelectedCamera_CheckControlsGroopsOnCamStatusChanged;
            if (oldCam != null) oldCam.CamStatusChanged -= SelectedCamera_CheckControlsGroopsOnCamStatusChanged;
        }

        /// <summary>
        /// Re-checks the controls for the camera that reported a status change. Senders that are
        /// not cameras are ignored.
        /// </summary>
        private void SelectedCamera_CheckControlsGroopsOnCamStatusChanged(object sender, object status)
        {
            if (sender is IAMCamera)
            {
                IAMCamera cam = sender as IAMCamera;
                CheckControlsGroops(cam);
            }
        }

        /// <summary>
        /// Enables controls only for a Connected camera. Each group needs camera support combined
        /// with the PTZ right using a non-short-circuit &amp;. Example: an operator without
        /// IsEnablePTZControl on a zoom camera gets true &amp; false, so the zoom buttons stay
        /// disabled.
        /// </summary>
        private void CheckControlsGroops(IAMCamera cam)
        {
            // Стабилный коннект
            if (cam != null && cam.status == ConStatus.Connected)
            {
                // Only the operator is limited by the PTZ right. Every other role is treated as
                // having it.
                bool anybodyTokenOnPtzExist = true;

                // Cтанд. пользователь не просмотре
                if (SecuritySettings.CurrentRole == UserRole.Operator)
                {
                    // Only the operator role is checked against the PTZ right.
                    anybodyTokenOnPtzExist = SecuritySettings.GetRight(UserFunctions.IsEnablePTZControl);
                }

                EnableFocusControls((cam.isFocusSupported & anybodyTokenOnPtzExist));

                // AutoFocus visibility depends only on camera support, not on the PTZ right, and
                // the disconnected branch leaves it as it was.
                AutoFocusMenuItem.Visible = cam.isAutoFocusSupported;

                EnableZoomControls((cam.isZoomSupported & anybodyTokenOnPtzExist));
                // Pan and tilt buttons, including the speed bar, are keyed on tilt support alone.
                EnablePanTiltControls((cam.isTiltSupported & anybodyTokenOnPtzExist));
            }
            else // Кам не подключена или есть проблемы с соеденением
            {
                EnableFocusControls(false);
                EnableZoomControls(false);
                EnablePanTiltControls(false);
            }
        }

        private void EnableFocusControls(bool Enable)
        {
            btPTZFocus.Enabled = Enable;
        }

        private void EnableZoomControls(bool Enable)
        {
            // Zoom in and zoom out are always enabled or disabled together.
            btPTZPlus.Enabled = btPTZMinus.Enabled = Enable;
        }

        private void EnablePanTiltControls(bool Enable)
        {
            BitmapButton buttonUp = this.PTZ_up;
            BitmapButton buttonDown = this.PTZ_down;
            BitmapButton buttonLeft = this.PTZ_left;

            // The chained assignment sets the right button and the speed bar, and its result then
            // drives the left, up and down buttons, so all four directions and the speed bar share
            // one state.
            bool isTiltButtonsEnabled = PTZ_right.Enabled = PTZSpeed.Enabled = Enable;

            buttonLeft.Enabled = isTiltButtonsEnabled;
            buttonDown.Enabled = buttonUp.Enabled = isTiltButtonsEnabled;
        }
#endregion
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a new delegate instance works because delegates compare equal when
                // their target and method match.
                ViewManager.instance.SelectedCameraChanged -= new SelectedCameraChangedHandler(ViewManager_SelectedCameraChanged);

                // components holds the tray icon and the focus menu created by the designer, so
                // disposing it releases them too.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            // The base Dispose runs in both the disposing and finalizing paths.
            base.Dispose(disposing);
        }
    }
}
