/*
 * Shows one intercom's live video and its controls in a window, and keeps the window, the
 * intercom's settings and its playback in step. SetIntercom subscribes to the intercom's events
 * and Unbind detaches them. Every handler hands its work to Post, which runs it later on the
 * shared UI context and drops it once the form is disposed. Playback follows visibility:
 * minimizing is turned into hiding, hiding suspends playback, and ExpandAndRestoreInteraction
 * shows the window again and calls SetIntercom to restore drawing into pnlVideo. The button bar is
 * rebuilt whenever the connection state changes or the width crosses SmallWidth. Moves and size
 * changes are written to the intercom's settings or reported through the form's events.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Recording;
using XCtrls_i;

namespace Peldatro.Intercom.Forms
{
    /// <summary>
    /// The video window of one intercom. The player draws into pnlVideo; the button bar holds talk,
    /// the door and the extra relays, snapshot, the user's own recording, sound and settings.
    /// Hiding the window suspends its intercom's playback.
    /// </summary>
    public partial class IntercomForm : Form
    {
        public enum IntercomFormExpandReason
        {
            Unknown,
            IncomingCall,
            NotificationClicked,
            TrayIconClick
        }

        /// <summary>
        /// Minimizing is set only while OnSizeChanged turns a minimize into a hide, so
        /// FormMinimized handlers can tell that sequence apart from an ordinary hide.
        /// </summary>
        public enum IntercomFormState
        {
            Normal,
            Minimizing
        }

        /// <summary>
        /// Below this width the talk, door and relay buttons are built 48x48 from the small image
        /// sets instead of 96x48; OnSizeChanged rebuilds them only when the width crosses this
        /// value.
        /// </summary>
        private const int SmallWidth = 640;

        private static readonly Color ActiveBorderColor = Color.FromArgb(0, 122, 204);
        private static readonly Color InactiveBorderColor = Color.FromArgb(45, 45, 45);

        /// <summary>
        /// Relay buttons built for the current intercom; kept here so SetFuncButtons can remove and
        /// dispose them before building the next set.
        /// </summary>
        private List<BitmapButton> _extraButtons = new List<BitmapButton>();
        /// <summary>
        /// The size class the current buttons were built for, compared against the width on every
        /// size change.
        /// </summary>
        private bool _forSmall;
        /// <summary>
        /// The last state other than Minimized; a minimize restores this state, and
        /// maximize/unmaximize events fire only when it changes.
        /// </summary>
        private FormWindowState _lastWindowState = FormWindowState.Normal;
        /// <summary>
        /// Cursor position in screen coordinates when the resize grip was pressed; null whenever no
        /// grip drag is in progress.
        /// </summary>
        private Point? _resizeGrab;
        private Size _resizeGrabSize;

        public event FormMinimizedHandler FormMinimized;
        public event FormMaximizedHandler FormMaximized;
        public event FormUnmaximizedHandler FormUnmaximized;
        public event IntercomFormResizedHandler FormResized;
        public event IntercomFormScreenChangedHandler ScreenChanged;

        /// <summary>
        /// Empty until InitFirstStartSize has run.
        /// </summary>
        public static Size FirstStartSize { get; private set; }

        public Components.Intercom Intercom { get; private set; }

        public Screen UsedScreen { get; set; }

        public IntercomFormState CurrentState { get; private set; }

        /// <summary>
        /// A 4:3 picture a third of the primary working area wide, plus the header and the buttons.
        /// </summary>
        public static void InitFirstStartSize()
        {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            // A third of the working area, but never under 480 px: a 1920 px wide area gives 640,
            // and a 1280 px one gives 480.
            int width = Math.Max(480, area.Width / 3);
            // The 90 px holds the header and button bar; a width of 640 gives 640×3/4+90 = 570, so
            // 640x570.
            FirstStartSize = new Size(width, width * 3 / 4 + 90);
        }

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public IntercomForm()
        {
            InitializeComponent();
            UsedScreen = Screen.PrimaryScreen;
            // GetHicon creates an unmanaged icon handle that an Icon made by FromHandle does not
            // own, so the form keeps a clone and the handle is released right after.
            IntPtr hIcon = Resources.SettingsNormal.GetHicon();
            using (Icon tmpIcon = Icon.FromHandle(hIcon))
                Icon = (Icon)tmpIcon.Clone();
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                DestroyIcon(hIcon);
            TopMost = MainSettingsForm.Instance.AppSettings.ShowTopMost;
            tooltip.SetToolTip(btSnapshot, Messages.MakeSnapshot);
            tooltip.SetToolTip(btSettings, Messages.Settings);
            tooltip.SetToolTip(btExit, Messages.Exit);
            // No intercom is bound yet, so these show recording off and sound on, and with no
            // intercom every function button starts disabled.
            UpdateRecordButton();
            UpdateSoundButton();
            SetFuncButtons();
        }

        #region Intercom binding

        /// <summary>
        /// Binds the form to inter and draws its video here. The previous intercom, if another one,
        /// is suspended. onSwitched runs on the UI context once the playback is restored.
        /// </summary>
        public void SetIntercom(Components.Intercom inter, IntercomFormSwitchedToIntercom onSwitched)
        {
            try
            {
                // Rebinding the same intercom skips the subscriptions, so no handler is attached
                // twice; playback is restored in either case, which is what lets
                // ExpandAndRestoreInteraction reuse this method.
                if (!ReferenceEquals(Intercom, inter))
                {
                    // Suspends and detaches the previous intercom before the new one's handlers
                    // are attached.
                    ResetIntercom();
                    Intercom = inter;
                    inter.StatusStringChanged += Intercom_StatusStringChanged;
                    inter.ConnectionStateChanged += Intercom_ConnectionStateChanged;
                    inter.NameChanged += Intercom_NameChanged;
                    inter.IncomingCall += Intercom_IncomingCall;
                    inter.RecordStatusChanged += Intercom_RecordStatusChanged;
                    inter.TalkProcessingFailed += Intercom_TalkProcessingFailed;
                    inter.TalkModeTimedOut += Intercom_TalkModeTimedOut;
                    // The handlers are called once by hand so the caption, status and buttons show
                    // the new intercom without waiting for its first event.
                    Intercom_NameChanged();
                    UpdateStatusText(inter.LastStatusString);
                    SetFuncButtons();
                    UpdateTalkButton();
                    UpdateRecordButton();
                    UpdateSoundButton();
                }
                // pnlVideo's window handle is the surface the player draws into.
                inter.RestorePlaybackAsync(true, null, () =>
                {
                    if (onSwitched != null)
                        Post(() => onSwitched(this, inter));
                }, pnlVideo.Handle);
            }
            catch (Exception ex)
            {
                // Failures are wrapped and published; the caller sees no exception.
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomFormSwitchError, ex));
            }
        }

        /// <summary>
        /// Unbinds the intercom. A shown form suspends it first; a hidden one did so when it hid.
        /// </summary>
        public void ResetIntercom()
        {
            if (Intercom == null)
                return;
            // A hidden form already suspended playback in OnVisibleChanged, so it is suspended
            // here only while shown.
            if (Visible)
                Intercom.SuspendPlaybackAsync(null);
            Unbind();
        }

        /// <summary>
        /// Must detach exactly the handlers SetIntercom attaches, or the form keeps reacting to an
        /// intercom it no longer shows. OnFormClosed calls this directly, which does not suspend
        /// playback.
        /// </summary>
        private void Unbind()
        {
            if (Intercom == null)
                return;
            Intercom.StatusStringChanged -= Intercom_StatusStringChanged;
            Intercom.ConnectionStateChanged -= Intercom_ConnectionStateChanged;
            Intercom.NameChanged -= Intercom_NameChanged;
            Intercom.IncomingCall -= Intercom_IncomingCall;
            Intercom.RecordStatusChanged -= Intercom_RecordStatusChanged;
            Intercom.TalkProcessingFailed -= Intercom_TalkProcessingFailed;
            Intercom.TalkModeTimedOut -= Intercom_TalkModeTimedOut;
            Intercom = null;
        }

        /// <summary>
        /// Queues the action on DisplayManager's UI context instead of running it on the calling
        /// thread; the IsDisposed check drops actions that arrive after the form is closed.
        /// </summary>
        private void Post(Action action)
        {
            DisplayManager.Instance.UIContext.Post(o =>
            {
                if (!IsDisposed)
                    action();
            }, null);
        }

        private void Intercom_StatusStringChanged(Components.Intercom sender, string status)
        {
            // Not posted, because UpdateStatusText marshals to the UI thread itself.
            UpdateStatusText(status);
        }

        private void Intercom_ConnectionStateChanged(Components.Intercom sender, Components.Intercom.ConnectionStates state)
        {
            Post(SetFuncButtons);
        }

        private void Intercom_NameChanged()
        {
            Post(() =>
            {
                // Checked when the action runs, since the form may have been unbound after the
                // event was posted.
                if (Intercom != null)
                    header.Caption = Text = Intercom.Settings.Name;
            });
        }

        private void Intercom_IncomingCall(Components.Intercom sender)
        {
            Post(() => ShowIncomingSoundState(true));
        }

        private void Intercom_RecordStatusChanged(BaseRecord rec)
        {
            Post(UpdateRecordButton);
        }

        private bool Intercom_TalkProcessingFailed(Exception ex)
        {
            // The talk stop and the message box run later on the UI context, while the handler
            // returns true at once.
            Post(() =>
            {
                StopTalk(Components.Intercom.StopOutAudioReason.TalkProcessingFailed);
                MsgBox.Show(this, Messages.ProcessAudioOutError, MsgBoxLevel.Error, null, MessageBoxButtons.OK, ex);
            });
            return true;
        }

        private void Intercom_TalkModeTimedOut()
        {
            Post(UpdateTalkButton);
        }

        #endregion

        #region State shown to the user

        public void UpdateStatusText(string text)
        {
            if (InvokeRequired)
            {
                // Called off the UI thread, it queues itself with BeginInvoke and returns without
                // waiting.
                BeginInvoke(new Action<string>(UpdateStatusText), text);
                return;
            }
            lblStatus.Text = text;
            // A null or empty status hides the label instead of showing a blank line.
            lblStatus.Visible = !string.IsNullOrEmpty(text);
        }

        /// <summary>
        /// Shows or clears the sign that this intercom is calling.
        /// </summary>
        public void ShowIncomingSoundState(bool isCalling)
        {
            pbIncoming.Visible = isCalling;
        }

        /// <summary>
        /// Rebuilds the door and extra relay buttons for the bound intercom and the window width,
        /// and enables them while the intercom is online.
        /// </summary>
        public void SetFuncButtons()
        {
            try
            {
                // The old relay buttons are removed and disposed first; without this, each rebuild
                // would leave another set in flpLeft.
                foreach (BitmapButton button in _extraButtons)
                {
                    flpLeft.Controls.Remove(button);
                    button.Dispose();
                }
                _extraButtons.Clear();
                _forSmall = Width < SmallWidth;
                Size size = _forSmall ? new Size(48, 48) : new Size(96, 48);
                SetImages(btTalk, ButtonImageSet.GetImageSet(ButtonsImageSets.Talk, _forSmall), size, Messages.btTalkText);
                SetImages(btOpen, ButtonImageSet.GetImageSet(ButtonsImageSets.Open, _forSmall), size, Messages.btOpenText);
                if (Intercom != null && Intercom.ExtraButtons != null)
                {
                    ButtonsImageSets[] imageSets;
                    // pins and captions are indexed with the same i as buttons, so each must be at
                    // least as long as buttons and in the same order.
                    BitmapButton[] buttons = Intercom.ExtraButtons.CreateButtons(_forSmall, out imageSets);
                    int[] pins = Intercom.ExtraButtons.GetEnabledPins();
                    string[] captions;
                    Intercom.ExtraButtons.GetEnabledButtons(out captions);
                    for (int i = 0; buttons != null && i < buttons.Length; i++)
                    {
                        buttons[i].Size = size;
                        // btOpen_Click casts Tag to int for every sender, so each relay button
                        // carries its contact number here.
                        buttons[i].Tag = pins[i];
                        buttons[i].AutoUnclampOnTimeout = true;
                        buttons[i].ForeColor = btOpen.ForeColor;
                        // Relay buttons share the door button's click handler and differ only in
                        // their Tag.
                        buttons[i].Click += btOpen_Click;
                        buttons[i].Text = captions[i];
                        tooltip.SetToolTip(buttons[i], captions[i]);
                        flpLeft.Controls.Add(buttons[i]);
                        _extraButtons.Add(buttons[i]);
                    }
                }
                // Online only in the Normal connection state. With no intercom, every control in
                // flpLeft, including the new relay buttons, is disabled along with snapshot and
                // record.
                bool online = Intercom != null && Intercom.ConnectionState == Components.Intercom.ConnectionStates.Normal;
                foreach (Control control in flpLeft.Controls)
                    control.Enabled = online;
                btSnapshot.Enabled = btRecord.Enabled = online;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomFormUpdateButtonsError, ex));
            }
        }

        private void SetImages(BitmapButton button, ButtonImageSet set, Size size, string caption)
        {
            button.ImageInactive = set.ImageInactive;
            button.ImageNormal = set.ImageNormal;
            button.ImageMouseOver = set.ImageMouseOver;
            button.ImagePressed = set.ImagePressed;
            button.ImageClampedMouseOver = set.ImageClampedOver;
            button.Size = size;
            button.Text = caption;
            tooltip.SetToolTip(button, caption);
        }

        private void UpdateTalkButton()
        {
            if (Intercom != null && Intercom.IsTalkOn)
                btTalk.MakeClamped();
            else
                btTalk.MakeUnclamped();
        }

        private void UpdateRecordButton()
        {
            // RecordingManager decides the state, so the button matches recordings started or
            // stopped elsewhere.
            bool recording = Intercom != null && RecordingManager.Instance.IsRecording(Intercom);
            if (recording)
                btRecord.MakeClamped();
            else
                btRecord.MakeUnclamped();
            tooltip.SetToolTip(btRecord, recording ? Messages.RecordVideoOff : Messages.RecordVideoOn);
        }

        private void UpdateSoundButton()
        {
            // With no intercom bound, the sound-on images are shown.
            bool soundOn = Intercom == null || Intercom.Settings.IncomingSoundOn;
            btSound.ImageNormal = soundOn ? Resources.SoundOnNormal : Resources.SoundOffNormal;
            btSound.ImageMouseOver = btSound.ImagePressed = soundOn ? Resources.SoundOnOver_Pressed : Resources.SoundOffOver_Pressed;
        }

        #endregion

        #region Activation and placement

        public void MakeActive(bool bringToFront = false, IntercomFormExpandReason reason = IntercomFormExpandReason.Unknown)
        {
            try
            {
                if (Intercom != null)
                    IntercomManager.Instance.Select(Intercom, true);
                BackColor = ActiveBorderColor;
                if (bringToFront)
                {
                    BringToFront();
                    Activate();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomFormMakeActiveError, ex));
            }
        }

        public void MakeInactive()
        {
            try
            {
                BackColor = InactiveBorderColor;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomFormMakeInactiveError, ex));
            }
        }

        /// <summary>
        /// Shows a hidden or minimized window again on its screen and restores its playback.
        /// </summary>
        public void ExpandAndRestoreInteraction(IntercomFormSwitchedToIntercom onRestored, IntercomFormExpandReason reason)
        {
            try
            {
                // Restoring from Minimized first lets PlaceWindowInUsedScreen act, since it
                // ignores any window that is not Normal.
                if (WindowState == FormWindowState.Minimized)
                    WindowState = FormWindowState.Normal;
                PlaceWindowInUsedScreen();
                Show();
                // Passing the bound intercom again only restores its playback into pnlVideo.
                if (Intercom != null)
                    SetIntercom(Intercom, onRestored);
                MakeActive(true, reason);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomFormSwitchRestoreError, ex));
            }
        }

        public void ResizeTo(Size size)
        {
            // Ignored while maximized or minimized, so external layout cannot overwrite the bounds
            // used in those states.
            if (WindowState == FormWindowState.Normal)
                Size = size;
        }

        public void SetLocation(int x, int y)
        {
            if (WindowState == FormWindowState.Normal)
                Location = new Point(x, y);
        }

        /// <summary>
        /// Moves a normal window into the working area of UsedScreen.
        /// </summary>
        public void PlaceWindowInUsedScreen()
        {
            if (WindowState != FormWindowState.Normal || UsedScreen == null)
                return;
            Rectangle area = UsedScreen.WorkingArea;
            // Clamps each axis into the working area: with the area spanning 0..1920, a 640 px
            // window at Left 1500 moves to min(1500, 1280) = 1280. A window wider than the area is
            // aligned to its left edge.
            Location = new Point(
                Math.Max(area.Left, Math.Min(Left, area.Right - Width)),
                Math.Max(area.Top, Math.Min(Top, area.Bottom - Height)));
        }

        public void ToWindow()
        {
            if (WindowState == FormWindowState.Maximized)
                WindowState = FormWindowState.Normal;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The non-overlapping placement comes first and is then clamped onto the used screen.
            DisplayManager.Instance.PlaceNonOverlaping(this);
            PlaceWindowInUsedScreen();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // No suspend while the application is closing.
            if (!Visible && Intercom != null && !DisplayManager.Instance.IsApplicationClosing)
                Intercom.SuspendPlaybackAsync(null);
        }

        /// <summary>
        /// Minimizing hides the window; maximizing is the full screen mode.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Setting WindowState back re-enters this method in a non-minimized state equal to
            // _lastWindowState, so no maximize or unmaximize event fires. Hide then suspends
            // playback through OnVisibleChanged.
            if (WindowState == FormWindowState.Minimized)
            {
                CurrentState = IntercomFormState.Minimizing;
                WindowState = _lastWindowState;
                Hide();
                if (FormMinimized != null)
                    FormMinimized(this);
                CurrentState = IntercomFormState.Normal;
                return;
            }
            // Maximize and unmaximize events fire only on a real transition, not on every resize.
            if (WindowState != _lastWindowState)
            {
                _lastWindowState = WindowState;
                if (WindowState == FormWindowState.Maximized)
                {
                    if (FormMaximized != null)
                        FormMaximized(this);
                }
                else if (FormUnmaximized != null)
                    FormUnmaximized(this);
            }
            // Rebuilds the buttons only when the width crosses SmallWidth, e.g. going from 700 to
            // 600 px.
            if ((Width < SmallWidth) != _forSmall)
                SetFuncButtons();
        }

        /// <summary>
        /// Keeps the intercom's window location and display, and reports a move to another screen.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            // Only a visible, normal window with an intercom stores its position, so maximized
            // positions are never saved.
            if (!Visible || WindowState != FormWindowState.Normal || Intercom == null)
                return;
            Intercom.Settings.WindowLocation = Location;
            Screen screen = Screen.FromControl(this);
            // Screens are compared by device name. DisplayId is stored as the screen's index in
            // Screen.AllScreens, and ScreenChanged receives the screen being left.
            if (UsedScreen != null && screen.DeviceName != UsedScreen.DeviceName)
            {
                Screen oldScreen = UsedScreen;
                UsedScreen = screen;
                Intercom.Settings.DisplayId = Array.IndexOf(Screen.AllScreens, screen);
                if (ScreenChanged != null)
                    ScreenChanged(this, oldScreen);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Unbind();
            base.OnFormClosed(e);
        }

        private void child_MouseEnter(object sender, EventArgs e)
        {
            OnMouseEnter(e);
        }

        private void pnlVideo_DoubleClick(object sender, EventArgs e)
        {
            // Double-click toggles full screen; OnSizeChanged then raises FormMaximized or
            // FormUnmaximized.
            WindowState = WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
        }

        private void pbResize_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && WindowState == FormWindowState.Normal)
            {
                _resizeGrab = Cursor.Position;
                _resizeGrabSize = Size;
            }
        }

        private void pbResize_MouseMove(object sender, MouseEventArgs e)
        {
            if (_resizeGrab.HasValue)
                Size = new Size(_resizeGrabSize.Width + Cursor.Position.X - _resizeGrab.Value.X,
                    _resizeGrabSize.Height + Cursor.Position.Y - _resizeGrab.Value.Y);
        }

        private void pbResize_MouseUp(object sender, MouseEventArgs e)
        {
            if (_resizeGrab.HasValue)
            {
                _resizeGrab = null;
                // FormResized is raised once, on release, not on every move.
                if (FormResized != null)
                    FormResized(this);
            }
        }

        #endregion

        #region Embedded windows of the full screen mode

        public void AddNotificationForm(Form form)
        {
            // The holder panel takes the embedded form's size and is brought above the video.
            pnlNotification.Size = form.Size;
            form.Parent = pnlNotification;
            pnlNotification.Visible = true;
            pnlNotification.BringToFront();
            form.Show();
        }

        /// <summary>
        /// Returns false when the form is not held here.
        /// </summary>
        public bool RemoveNotificationForm(Form form)
        {
            // Only a form actually held by pnlNotification is detached; for any other form nothing
            // changes.
            if (form.Parent != pnlNotification)
                return false;
            form.Parent = null;
            pnlNotification.Visible = false;
            return true;
        }

        public void AddIntercomListForm()
        {
            Form list = IntercomManager.Instance.IntercomListForm;
            list.Parent = pnlVideo;
            // Centered on the video: a 300x400 list on an 800x600 panel goes to (250,100).
            list.Location = new Point((pnlVideo.Width - list.Width) / 2, (pnlVideo.Height - list.Height) / 2);
            list.BringToFront();
        }

        public void RemoveIntercomListForm()
        {
            IntercomManager.Instance.IntercomListForm.Parent = null;
        }

        #endregion

        #region Buttons

        private void btTalk_Click(object sender, EventArgs e)
        {
            try
            {
                // Clicks within TalkStateChangeTimeout ms of the last talk change are ignored. The
                // click has already toggled btTalk's clamp, so UpdateTalkButton puts it back to
                // match IsTalkOn.
                if (Intercom == null || DateTime.Now.Subtract(IntercomManager.Instance.LastTalkStateChangeTime).TotalMilliseconds < IntercomManager.Instance.TalkStateChangeTimeout)
                {
                    UpdateTalkButton();
                    return;
                }
                ShowIncomingSoundState(false);
                // After the click, the clamp shows the requested state: clamped means start
                // talking.
                if (btTalk.IsClamped)
                {
                    // The result callback is posted to the UI context, which resyncs the button
                    // and reports a failed start.
                    Intercom.StartOutAudioAsync(10, (context, args) => Post(() =>
                    {
                        UpdateTalkButton();
                        if (!args.Success)
                            MsgBox.Show(this, Messages.ProcessAudioOutError, MsgBoxLevel.Error, null, MessageBoxButtons.OK, args.Error);
                    }));
                }
                else
                    StopTalk(Components.Intercom.StopOutAudioReason.UserRequest);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.TalkOnOffPressedError, ex));
            }
        }

        /// <summary>
        /// Callers check that Intercom is not null first.
        /// </summary>
        private void StopTalk(Components.Intercom.StopOutAudioReason reason)
        {
            Intercom.StopOutAudioAsync(10, (context, args) => Post(UpdateTalkButton), reason);
        }

        /// <summary>
        /// The door button and the extra relay buttons; Tag holds the output contact number.
        /// </summary>
        private void btOpen_Click(object sender, EventArgs e)
        {
            if (Intercom == null)
                return;
            ShowIncomingSoundState(false);
            // An active talk is stopped before the door or relay command is sent.
            if (Intercom.IsTalkOn)
                StopTalk(Components.Intercom.StopOutAudioReason.OpenDoor);
            // The contact number comes from the clicked button's Tag.
            IntercomManager.Instance.OpenDoorAsync(Intercom, (int)((Control)sender).Tag, this);
        }

        private void btSnapshot_Click(object sender, EventArgs e)
        {
            StartUserRecord(RecordingType.SnapshotSeries);
        }

        private void btRecord_Click(object sender, EventArgs e)
        {
            // A second press stops the user's recording; otherwise a video recording starts.
            if (Intercom != null && RecordingManager.Instance.IsRecording(Intercom))
                RecordingManager.Instance.StopRecording(Intercom);
            else
                StartUserRecord(RecordingType.Video);
            UpdateRecordButton();
        }

        private void StartUserRecord(RecordingType type)
        {
            try
            {
                // Start failures are shown to the user in a message box instead of being
                // published.
                if (Intercom != null)
                    RecordingManager.Instance.StartUserRecord(Intercom, type);
            }
            catch (Exception ex)
            {
                MsgBox.Show(this, Messages.FailedToCreateRecord, MsgBoxLevel.Error, null, MessageBoxButtons.OK, ex);
            }
        }

        private void btSound_Click(object sender, EventArgs e)
        {
            if (Intercom == null)
                return;
            // The flag is flipped and applied to the live audio at once; settings are written only
            // when they report IsWriteNeeded.
            Intercom.Settings.IncomingSoundOn = !Intercom.Settings.IncomingSoundOn;
            Intercom.IsAudioOn = Intercom.Settings.IncomingSoundOn;
            if (Intercom.Settings.IsWriteNeeded)
                Intercom.Settings.Write();
            UpdateSoundButton();
        }

        private void btSettings_Click(object sender, EventArgs e)
        {
            if (!MainSettingsForm.Instance.Visible)
                MainSettingsForm.Instance.Show();
            // Opens the settings on this window's intercom, found by its name.
            if (Intercom != null)
                MainSettingsForm.Instance.SelectIntercom(Intercom.Settings.Name);
            MainSettingsForm.Instance.Activate();
        }

        private void btExit_Click(object sender, EventArgs e)
        {
            using (Form form = new CloseQuestionForm(this))
            {
                // Exits only on Yes; the dialog is disposed either way.
                if (form.ShowDialog(this) == DialogResult.Yes)
                    DisplayManager.Instance.CloseAllFormsAndExit();
            }
        }

        #endregion
    }
}
