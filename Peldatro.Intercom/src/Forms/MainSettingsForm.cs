/*
 * Keeps one lazily created settings window that edits both the application settings and the
 * per-intercom settings of whichever intercom is selected in the list. Each time the window
 * becomes visible it reloads the stored values, and it rebuilds the list from IntercomManager.
 * Changing the list selection also selects that intercom in IntercomManager, and the device
 * buttons and ring uploads act on that intercom. LoadAppSettings has to run before the window is
 * first shown, because showing and saving both read AppSettings without a null check. Most
 * failures are passed to ExceptionManager.Publish and then swallowed; only Save and some device
 * reads also show them to the user.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Intercom.Components;
using Peldatro.Intercom.Properties;
using Peldatro.Intercom.Settings;

namespace Peldatro.Intercom.Forms
{
    /// <summary>
    /// The settings window: the intercoms list (add, edit, delete and the device dialogs of the
    /// selected one), the selected intercom's window options and the application settings. One
    /// instance lives for the whole run; closing it only hides it.
    /// </summary>
    public partial class MainSettingsForm : Form
    {
        /// <summary>
        /// Created on the first read of Instance; the getter takes no lock, so two threads reading
        /// it at the same time could each build a form.
        /// </summary>
        private static MainSettingsForm instance;

        public static MainSettingsForm Instance
        {
            get
            {
                if (instance == null)
                    instance = new MainSettingsForm();
                return instance;
            }
        }

        /// <summary>
        /// Stays null until LoadAppSettings runs; MainSettingsForm_VisibleChanged and btSave_Click
        /// dereference it directly.
        /// </summary>
        public AppSettings AppSettings { get; private set; }

        /// <summary>
        /// Looked up by the list's current text on every read rather than cached, so it follows the
        /// list after FillIntercoms rebuilds it; every caller checks the result for null.
        /// </summary>
        private Components.Intercom SelectedIntercom
        {
            get { return IntercomManager.Instance.GetByName(lbIntercoms.SelectedItem as string); }
        }

        /// <summary>
        /// Reached only through Instance. If initialization throws, the error is published and
        /// swallowed, so a partly built form can still be returned.
        /// </summary>
        private MainSettingsForm()
        {
            try
            {
                InitializeComponent();
                Icon = Icon.FromHandle(Resources.SettingsNormal.GetHicon());
                // The six device buttons get their captions here at run time, because the designer
                // code gives them none.
                Text = Messages.Settings;
                btNetwork.Text = Messages.IntercomNetworkSettingsHeader;
                btPassword.Text = Messages.ChangePasswordHeader;
                btImage.Text = Messages.ImageSettings;
                btOutputs.Text = Messages.OutputPinsSettingsFormHeader;
                btRing1.Text = Messages.IntercomRing1FileDialogTitle;
                btRing2.Text = Messages.IntercomRing2FileDialogTitle;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.MainSettingsFormCreationError, ex));
            }
        }

        public void LoadAppSettings()
        {
            try
            {
                // The object is assigned before Read, so a failing Read still leaves a non-null
                // AppSettings holding whatever its constructor set.
                AppSettings = new AppSettings();
                AppSettings.Read();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.LoadAppSettingsError, ex));
            }
        }

        /// <summary>
        /// Selects the intercom with this name in the list.
        /// </summary>
        public void SelectIntercom(string name)
        {
            try
            {
                // IndexOf returns -1 for a name that is not in the list, and then the selection
                // stays as it is; an index that already matches is not assigned again.
                int index = lbIntercoms.Items.IndexOf(name);
                if (index >= 0 && index != lbIntercoms.SelectedIndex)
                    lbIntercoms.SelectedIndex = index;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ListViewSelectItemError, ex));
            }
        }

        /// <summary>
        /// The user's close only hides the window; the program's exit passes CloseReason.None.
        /// </summary>
        public void MainSettingsForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Cleared on every close attempt, so the hidden window is no longer tied to the
                // form that last showed it.
                Owner = null;
                // Any other close reason is left uncancelled, so the form really closes.
                if (e.CloseReason == CloseReason.UserClosing)
                {
                    e.Cancel = true;
                    Hide();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.HideMainSettingsFormError, ex));
            }
        }

        private void MainSettingsForm_VisibleChanged(object sender, EventArgs e)
        {
            // Runs only when the window is shown, so edits left unsaved in the controls are
            // replaced by the stored values the next time it opens.
            if (!Visible)
                return;
            TopMost = AppSettings.ShowTopMost;
            cbRunOnStartup.Checked = AppSettings.RunOnWindowsStartUp;
            cbTopMost.Checked = AppSettings.ShowTopMost;
            cbPlayCallSound.Checked = AppSettings.PlayCallSound;
            tbCallSound.Text = AppSettings.CallSoundFile;
            cbPlayOpenSound.Checked = AppSettings.PlayOpenSound;
            tbOpenSound.Text = AppSettings.OpenSoundFile;
            // Rebuilding the list fires lbIntercoms_SelectedIndexChanged, which refills the
            // right-hand intercom controls.
            FillIntercoms();
        }

        private void FillIntercoms()
        {
            try
            {
                // Clearing the list drops its selection. Afterwards IntercomManager's current
                // intercom is reselected, or else the first item; because selecting the first item
                // goes through the change handler, it also becomes IntercomManager's selection.
                lbIntercoms.Items.Clear();
                lbIntercoms.Items.AddRange(IntercomManager.Instance.GetIntercomNames().ToArray());
                if (IntercomManager.Instance.Selected != null)
                    SelectIntercom(IntercomManager.Instance.Selected.Settings.Name);
                else if (lbIntercoms.Items.Count > 0)
                    lbIntercoms.SelectedIndex = 0;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.FillIntercomsComboError, ex));
            }
        }

        private void lbIntercoms_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                Components.Intercom inter = SelectedIntercom;
                // When nothing resolves, the intercom checkboxes keep the values of the previously
                // shown intercom.
                if (inter == null)
                    return;
                IntercomManager.Instance.Select(inter);
                IntercomSettings settings = inter.Settings;
                cbShowWindowOnCall.Checked = settings.ShowWindowOnIncomingCall;
                cbHideOnInactivity.Checked = settings.HideOnInactivity;
                // Assigning a value outside Minimum..Maximum to a NumericUpDown throws, so the
                // stored time is clamped to 1..3600: a stored 0 shows as 1 and 7200 shows as 3600.
                nudHideTime.Value = Math.Max(nudHideTime.Minimum, Math.Min(nudHideTime.Maximum, settings.HideOnInactivityTime));
                // Each assignment fires the CheckedChanged handlers, so the order matters: if both
                // flags are stored true, checking the window first clears the notification, and
                // then checking the notification clears the window, so only the notification is
                // shown.
                cbShowCallNotification.Checked = settings.ShowCallNotification;
                cbShowMissedNotification.Checked = settings.ShowMissedCallsNotification;
                cbIncomingSound.Checked = settings.IncomingSoundOn;
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ShowSelectedIntercomSettingsError, ex));
            }
        }

        /// <summary>
        /// The window and the call notification exclude each other, and switching back needs the
        /// window, as IntercomSettings keeps them when read.
        /// </summary>
        private void cbShowWindowOnCall_CheckedChanged(object sender, EventArgs e)
        {
            if (cbShowWindowOnCall.Checked)
                cbShowCallNotification.Checked = false;
            // Unchecking the window only disables the two controls and keeps their values, which
            // is why btSave_Click ANDs HideOnInactivity with the window flag.
            cbHideOnInactivity.Enabled = nudHideTime.Enabled = cbShowWindowOnCall.Checked;
        }

        private void cbShowCallNotification_CheckedChanged(object sender, EventArgs e)
        {
            // The handlers don't loop: only a box being checked clears the other one, and the
            // other box's handler does nothing further when it becomes unchecked.
            if (cbShowCallNotification.Checked)
                cbShowWindowOnCall.Checked = false;
        }

        private void btSave_Click(object sender, EventArgs e)
        {
            try
            {
                Components.Intercom inter = SelectedIntercom;
                // With no intercom selected, the per-intercom part is skipped but the application
                // settings below are still saved.
                if (inter != null)
                {
                    IntercomSettings settings = inter.Settings;
                    settings.ShowWindowOnIncomingCall = cbShowWindowOnCall.Checked;
                    settings.HideOnInactivity = cbHideOnInactivity.Checked && cbShowWindowOnCall.Checked;
                    // The cast can't overflow because the control limits the value to 1..3600.
                    settings.HideOnInactivityTime = (int)nudHideTime.Value;
                    settings.ShowCallNotification = cbShowCallNotification.Checked;
                    settings.ShowMissedCallsNotification = cbShowMissedNotification.Checked;
                    settings.IncomingSoundOn = cbIncomingSound.Checked;
                    // The settings are written only when IsWriteNeeded reports a change.
                    if (settings.IsWriteNeeded)
                        settings.Write();
                }
                AppSettings.RunOnWindowsStartUp = cbRunOnStartup.Checked;
                AppSettings.ShowTopMost = cbTopMost.Checked;
                AppSettings.PlayCallSound = cbPlayCallSound.Checked;
                AppSettings.PlayOpenSound = cbPlayOpenSound.Checked;
                // The duration is measured only when the path text has changed. It is stored in
                // milliseconds after rounding to a tenth of a second, so 2.347 s becomes 2.3 and
                // is stored as 2300.
                if (AppSettings.CallSoundFile != tbCallSound.Text)
                {
                    AppSettings.CallSoundFile = tbCallSound.Text;
                    AppSettings.CallSoundDuration = (int)(Math.Round(FileAudioPlayer.GetFileDuration(tbCallSound.Text), 1) * 1000);
                }
                if (AppSettings.OpenSoundFile != tbOpenSound.Text)
                {
                    AppSettings.OpenSoundFile = tbOpenSound.Text;
                    AppSettings.OpenSoudDuration = (int)(Math.Round(FileAudioPlayer.GetFileDuration(tbOpenSound.Text), 1) * 1000);
                }
                if (AppSettings.IsWriteNeeded)
                    AppSettings.Write();
                // Applies the top-most choice both to this window and to the windows handled by
                // DisplayManager.
                TopMost = AppSettings.ShowTopMost;
                DisplayManager.Instance.UpdateTopMostProperty(AppSettings.ShowTopMost);
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, a save failure is both published and shown to the
                // user.
                ExceptionManager.Publish(new Exception(ErrorMessages.SaveSettingsActionException, ex));
                MsgBox.Show(this, ErrorMessages.SaveSettingsActionException, MsgBoxLevel.Error, null, MessageBoxButtons.OK, ex);
            }
        }

        private void btCallSound_Click(object sender, EventArgs e)
        {
            ChooseFile(tbCallSound, Messages.RingSoundFileDialogTitle, Messages.SoundFileFilterMp3Wav);
        }

        private void btOpenSound_Click(object sender, EventArgs e)
        {
            ChooseFile(tbOpenSound, Messages.DoorOpeningSoundFileDialogTitle, Messages.SoundFileFilterMp3Wav);
        }

        /// <summary>
        /// Returns null on cancel and leaves target untouched; target is null when only the chosen
        /// path is needed, as in UploadRing.
        /// </summary>
        private string ChooseFile(TextBox target, string title, string filter)
        {
            using (OpenFileDialog dlg = new OpenFileDialog())
            {
                dlg.Title = title;
                dlg.Filter = filter;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return null;
                if (target != null)
                    target.Text = dlg.FileName;
                return dlg.FileName;
            }
        }

        #region Intercoms

        private void btAdd_Click(object sender, EventArgs e)
        {
            try
            {
                using (WizardForm wf = new WizardForm(null, WizardRunMode.AddIntercomWizard))
                {
                    // Cancelling returns before FillIntercoms, so the list is rebuilt only after
                    // the wizard succeeds.
                    if (wf.ShowDialog(this) != DialogResult.OK)
                        return;
                    // The add wizard can return several settings; each one becomes an intercom
                    // that is connected and opened in its own window.
                    foreach (IntercomSettings settings in wf.NewSettings)
                    {
                        Components.Intercom inter = IntercomManager.Instance.AddIntercom(settings);
                        inter.Connect();
                        DisplayManager.Instance.ShowInSeparateForm(inter);
                    }
                }
                FillIntercoms();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.AddCameraError, ex));
            }
        }

        private void btEdit_Click(object sender, EventArgs e)
        {
            Components.Intercom inter = SelectedIntercom;
            if (inter == null)
                return;
            try
            {
                using (WizardForm wf = new WizardForm(inter.Settings, WizardRunMode.ConnectionParamChangeWizard))
                {
                    // Only the first returned settings entry is applied, and an empty result is
                    // ignored; the list below is rebuilt whether or not the user confirmed.
                    if (wf.ShowDialog(this) == DialogResult.OK && wf.NewSettings.Count > 0)
                        IntercomManager.Instance.EditIntercom(wf.NewSettings[0]);
                }
                FillIntercoms();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ChangeConnectionError, ex));
            }
        }

        private void btDelete_Click(object sender, EventArgs e)
        {
            Components.Intercom inter = SelectedIntercom;
            if (inter == null)
                return;
            // inter is captured before the prompt, so the callback removes the intercom that was
            // selected at click time even if the list changes meanwhile.
            MsgBox.Show(this, string.Format(Messages.RemoveIntercomConfirmation, inter.Settings.Name), MsgBoxLevel.Confirmation, result =>
            {
                if (result != DialogResult.Yes)
                    return;
                try
                {
                    // The intercom is removed from the manager and its window is closed, then the
                    // list is rebuilt so a remaining intercom can be selected.
                    IntercomManager.Instance.DeleteIntercom(inter);
                    DisplayManager.Instance.CloseFormFor(inter);
                    FillIntercoms();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(new Exception(ErrorMessages.RemoveIntercomError, ex));
                }
            }, MessageBoxButtons.YesNo);
        }

        /// <summary>
        /// The device dialogs act on IntercomManager's selected intercom, which follows the list.
        /// </summary>
        private void btNetwork_Click(object sender, EventArgs e)
        {
            Components.Intercom inter = SelectedIntercom;
            if (inter == null)
                return;
            // Without a camera the network settings can't be read, so the user is warned before
            // any device call is made.
            if (inter.Camera == null)
            {
                MsgBox.Show(this, Messages.IntercomNetSettingsGetFailure, MsgBoxLevel.Warning);
                return;
            }
            // Works on a new settings object built from inter.Settings; the device values are
            // filled into this copy, and the copy is what the dialog receives.
            IntercomSettings settings = new IntercomSettings(inter.Settings);
            try
            {
                inter.FillNetworkAndRtspSettings(ref settings);
            }
            catch (Exception ex)
            {
                MsgBox.Show(this, Messages.IntercomNetSettingsGetFailure, MsgBoxLevel.Error, null, MessageBoxButtons.OK, ex);
                return;
            }
            using (NetworkSettingsForm form = new NetworkSettingsForm(inter.Camera, settings))
                form.ShowDialog(this);
        }

        private void btPassword_Click(object sender, EventArgs e)
        {
            Components.Intercom inter = SelectedIntercom;
            if (inter == null)
                return;
            using (ChangePasswordForm form = new ChangePasswordForm(inter.Settings))
                form.ShowDialog(this);
        }

        private void btImage_Click(object sender, EventArgs e)
        {
            Components.Intercom inter = SelectedIntercom;
            if (inter == null)
                return;
            if (inter.Camera == null)
            {
                MsgBox.Show(this, Messages.FeatureUnavailableAtTheMoment, MsgBoxLevel.Warning);
                return;
            }
            using (ImageSettingsForm form = new ImageSettingsForm(inter.Camera, inter.Camera.IsZenrorelEnabled))
                form.ShowDialog(this);
        }

        private void btOutputs_Click(object sender, EventArgs e)
        {
            Components.Intercom inter = SelectedIntercom;
            if (inter == null)
                return;
            // The contact list is read before the multi-door check, so a device that is not
            // multi-door is still queried, and a failed read gets its own warning.
            var contacts = inter.GetOutputContactProgramList();
            if (contacts == null)
            {
                MsgBox.Show(this, Messages.IntercomOutputPinsSettingsGetFailure, MsgBoxLevel.Warning);
                return;
            }
            if (!inter.IsMultiDoorEnabled)
            {
                MsgBox.Show(this, Messages.AvailableForMultidoorController, MsgBoxLevel.Warning);
                return;
            }
            using (OutputPinsSettingsForm form = new OutputPinsSettingsForm(inter, contacts))
                form.ShowDialog(this);
        }

        private void btRing1_Click(object sender, EventArgs e)
        {
            UploadRing(Components.Intercom.RingFileType.WaitForResponce, Messages.IntercomRing1FileDialogTitle);
        }

        private void btRing2_Click(object sender, EventArgs e)
        {
            UploadRing(Components.Intercom.RingFileType.Autoreply, Messages.IntercomRing2FileDialogTitle);
        }

        /// <summary>
        /// Converts the chosen file to the intercom's format, lets the user cut a fragment of it
        /// and uploads that to the selected intercom.
        /// </summary>
        private void UploadRing(Components.Intercom.RingFileType type, string title)
        {
            Components.Intercom inter = SelectedIntercom;
            if (inter == null)
                return;
            // Firmware support is checked before the file dialog opens, so an unsupported device
            // never asks for a file.
            if (!inter.IsAudiofilesSupportedByFirmware)
            {
                MsgBox.Show(this, Messages.FirmwareDoesntSupportAudioFiles, MsgBoxLevel.Warning);
                return;
            }
            string file = ChooseFile(null, title, Messages.SoundFileFilterMp3WavAvi);
            if (file == null)
                return;
            IntercomAudioPrepair prepair = new IntercomAudioPrepair();
            try
            {
                Cursor = Cursors.WaitCursor;
                prepair.PrepairFile(file, 1, 16, 8000);
            }
            catch (Exception ex)
            {
                // On failure the preparer is disposed here, because no form will take it over.
                prepair.Dispose();
                ExceptionManager.Publish(new Exception(ErrorMessages.AudioPreparationError, ex));
                MsgBox.Show(this, Messages.CantReadAudioFile, MsgBoxLevel.Error, null, MessageBoxButtons.OK, ex);
                return;
            }
            finally
            {
                // Restores the cursor whether the conversion succeeds or fails, including on the
                // early return in the catch.
                Cursor = Cursors.Default;
            }
            try
            {
                // The Autoreply ring is passed the name "bells2" and the other ring type "bells1".
                using (IntercomAudioForm form = new IntercomAudioForm(file, type == Components.Intercom.RingFileType.Autoreply ? "bells2" : "bells1",
                    prepair, IntercomManager.Instance.AudioPlayer))
                {
                    if (form.ShowDialog(this) != DialogResult.OK)
                        return;
                    List<Components.Intercom> skipped;
                    // The upload job covers a single ring file, the fragment the form wrote to
                    // OutFilePath; the skipped list is not examined.
                    ThreadController controller = IntercomManager.Instance.GetUploadFilesController(
                        new List<Components.Intercom.RingFile> { new Components.Intercom.RingFile(type, form.OutFilePath) }, out skipped);
                    ProgressBox pBox = new ProgressBox(string.Format(Messages.UploadingFiles, inter.Settings.IPorURL), Messages.UploadingFilesHeader);
                    controller.ReportProgress += (context, message) => pBox.ChangeText(message, Messages.UploadingFilesHeader);
                    // The final text is chosen in order: a timeout message first, then the job's
                    // own finish message on success, otherwise the error's message.
                    controller.JobFinished += (context, args) => pBox.StopReportProgress(
                        args.TimedOut ? Messages.OperationCancelledByTimeout : args.Success ? context.JobFinishedMessage : args.Error.Message,
                        Messages.UploadingFilesHeader);
                    // The job starts before the progress box is shown. The audio form is disposed
                    // when the using block ends, after its OutFilePath has already been passed to
                    // the job.
                    controller.Start();
                    pBox.Show(this);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.ShowIntercomAudioFormError, ex));
            }
        }

        #endregion
    }
}
