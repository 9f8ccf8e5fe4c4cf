/*
 * Drives the main window's camera-control panel: pan/tilt, zoom and focus buttons send commands to
 * the selected camera's PTZ control, preset and tour buttons start presets and tours, and the
 * Enable* helpers switch groups of controls on or off. Most handlers read SelectedCamera when they
 * run, return if it or its ptzCtrl is null, and stamp UserPTZLastTimeAction before sending a
 * command. The tour buttons swap their own images in place, and GroupTourStarted and
 * _TourButtonState record which image set is showing. Load connects shortcut and joystick support,
 * Dispose detaches the handlers held by the shared instances, and the options, events and log
 * buttons pause AlarmFormController while their windows are open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

using log4net;

using Peldatro.ApplicationLog;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.DeviceSettings.WinForms;
using Peldatro.ExceptionHandling;
using Peldatro.HotKeysManagement;
using Peldatro.HotKeysManagement.WinFormsSupport;
using Peldatro.JoystickManagement;
using Peldatro.Security;
using Peldatro.ViewManager;

using EventManager;
using VideoSource;
using XCtrls;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Timer = System.Timers.Timer;

namespace RenveBex
{
    public partial class MainForm : KeyPreviewForm, IDisposable
    {
        /// <summary>
        /// Removes this form's handlers from the static instance objects (alarm controller,
        /// connection pool, view manager, settings) so they stop calling into the form. It then
        /// clears deviceAction and calls mainApp.StopAll last, once no more tour or selection
        /// events can arrive here.
        /// </summary>
        private void Dispose()
        {
            AlarmFormController.IsPopupFormsDisplayed -= AlarmFormController_IsPopupFormsDisplayed;
            CamConnectionPool.instance.AnyTourStarted -= ccPull_AnyTourStarted;
            CamConnectionPool.instance.AnyTourStoped -= ccPull_AnyTourStoped;

            ViewManager.instance.CurViewListChanged -= ViewManager_CurViewListChanged;
            ViewManager.instance.SelectedCameraChanged -= ViewManager_SelectedCameraChanged;

            // Removes the pair that MainForm_Load adds, so connections added or removed from now
            // on no longer reach the shortcut manager.
            CamConnectionPool.instance.ConnectionsRemoved -= WinFormsShortcutManager.Instance.HandleDeviceRemoving;
            CamConnectionPool.instance.ConnectionsAdded -= WinFormsShortcutManager.Instance.HandleDeviceAdding;

            Peldatro.ApplicationEnviroment.Settings.instance.PtzSpeedUpdated -= SyncPtzSpeed;

            deviceAction.Clear();
            mainApp.StopAll();
        }

        private void MainFormSizeChanged(object sender, EventArgs e)
        {
            // Only the minimized state is acted on and handed to MinimizeToTray; every other size
            // change is ignored.
            if (WindowState == System.Windows.Forms.FormWindowState.Minimized)
            {
                MinimizeToTray(sender, e);
            }
        }

        /// <summary>
        /// Pan/tilt is hold-to-move: a left-button press starts the move and the left-button
        /// release sends the matching stop. Other buttons are ignored on both press and release, so
        /// a right click neither starts nor stops motion. The Start and Finish halves take no event
        /// arguments.
        /// </summary>
        private void PTZ_up_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_up_Start();
        }

        private void PTZ_up_Start()
        {
            // With no selected camera, or a camera without PTZ control, the press does nothing.
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            // Marks the time of the user's last PTZ action on the camera; most commands in this
            // file refresh it, but btPTZHome_Click does not.
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // The speed is read from PTZSpeed once, at press time; the stop calls take no speed.
            SelectedCamera.ptzCtrl.Up(PTZSpeed.Value);
        }

        private void PTZ_up_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_up_Finish();
        }

        private void PTZ_up_Finish()
        {
            // The release reads SelectedCamera again and does not remember which camera was
            // pressed, so if the selection changes while the button is held, StopUp goes to the
            // newly selected camera.
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopUp();
        }

        private void PTZ_down_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_down_Start();
        }

        private void PTZ_down_Start()
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // Same pattern as Up: Down starts on press and StopDown is sent on release to
            // whichever camera is selected then.
            SelectedCamera.ptzCtrl.Down(PTZSpeed.Value);
        }

        private void PTZ_down_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_down_Finish();
        }

        private void PTZ_down_Finish()
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopDown();
        }

        private void PTZ_left_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_left_Start();
        }

        private void PTZ_left_Start()
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // Left and Right follow the same press/release pairing as Up and Down, each with its
            // own stop call.
            SelectedCamera.ptzCtrl.Left(PTZSpeed.Value);
        }

        private void PTZ_left_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_left_Finish();
        }

        private void PTZ_left_Finish()
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
            {
                return;
            }
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopLeft();
        }

        private void PTZ_right_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_right_Start();
        }

        private void PTZ_right_Start()
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.Right(PTZSpeed.Value);
        }

        private void PTZ_right_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            PTZ_right_Finish();
        }

        private void PTZ_right_Finish()
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
            {
                return;
            }
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopRight();
        }

        private void btPTZPlus_MouseDown(object sender, MouseEventArgs e)
        {
            // Zoom folds the null checks and the left-button check into one condition. A press
            // starts ZoomPlus and the release sends StopZoomPlus, the same hold-to-move pattern as
            // pan/tilt.
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null || e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.ZoomPlus();
        }

        private void btPTZPlus_MouseUp(object sender, MouseEventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null || e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopZoomPlus();
        }

        private void btPTZMinus_MouseDown(object sender, MouseEventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null || e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            // Zooming out mirrors zooming in, with ZoomMinus on press and StopZoomMinus on
            // release.
            SelectedCamera.ptzCtrl.ZoomMinus();
        }

        private void btPTZMinus_MouseUp(object sender, MouseEventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null || e.Button != System.Windows.Forms.MouseButtons.Left)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.StopZoomMinus();
        }

        private void btPTZFocus_Click(object sender, EventArgs e)
        {
            var btn = (Control)sender;
            // Centres the menu horizontally under the button in parent coordinates. Example:
            // button at X=100 and 40 wide with a 120-wide menu gives X = 100 - (120-40)/2 = 60, so
            // both centres sit at 120.
            FocusContextMenu.Show(btn.Parent, btn.Location.X - (FocusContextMenu.Width - btn.Width) / 2, btn.Location.Y + btn.Height);
        }

        private void FocusContextMenu_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // ItemClicked runs before the menu's Closing handler. The flag is set only when the
            // clicked item is a focus step item, so the menu stays open for repeated steps, while
            // AutoFocus closes it. The flag is recomputed on every item click.
            doNotCloseFocusContextMenu = e.ClickedItem.In(FocusPlusMenuItem, FocusMinusMenuItem);
        }

        private void FocusContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e)
        {
            // Only closes caused by an item click are cancelled; clicking elsewhere or pressing
            // Escape still closes the menu.
            if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && doNotCloseFocusContextMenu)
                e.Cancel = true;
        }

        private void AutoFocusMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.AutoFocus();
        }

        /// <summary>
        /// The camera that received FocusPlus and still waits for its StopFocusPlus; it is null
        /// while no focus-in pulse is pending.
        /// </summary>
        private IAMCamera focusPlusCamera;

        /// <summary>
        /// Same as focusPlusCamera, for a pending focus-out pulse.
        /// </summary>
        private IAMCamera focusMinusCamera;

        private void FocusPlusMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            // Focus steps are timed pulses, not hold-to-move: the click starts focusing and a
            // one-shot 200 ms System.Timers.Timer sends the matching stop, so each click focuses
            // for about 0.2 s. The timer fires on this form's thread.
            var timer = new Timer { Interval = 200, SynchronizingObject = this };
            timer.Elapsed += FocusPlusTimer_Elapsed;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.FocusPlus();
            focusPlusCamera = SelectedCamera;
            // Disabling the item blocks a second pulse while one is pending, so focusPlusCamera
            // cannot be overwritten before its stop is sent.
            FocusPlusMenuItem.Enabled = false;
            timer.Start();
        }

        private void FocusPlusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AutoReset keeps its default, so the handler itself stops and disposes the timer.
            // Each click creates a fresh timer.
            var t = sender as Timer;
            t.Stop();
            t.Dispose();
            // The stop goes to the camera that started focusing, even if the selection changed
            // in between, and the item is enabled again in every case.
            var camera = focusPlusCamera;
            focusPlusCamera = null;
            FocusPlusMenuItem.Enabled = true;
            if (camera == null || camera.ptzCtrl == null)
                return;
            camera.UserPTZLastTimeAction = DateTime.Now;
            camera.ptzCtrl.StopFocusPlus();
        }

        private void FocusMinusMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            // Focus-out mirrors the focus-in pulse with its own field, item and handler, so one
            // pulse of each kind can be pending at the same time.
            var timer = new Timer { Interval = 200, SynchronizingObject = this };
            timer.Elapsed += FocusMinusTimer_Elapsed;
            SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
            SelectedCamera.ptzCtrl.FocusMinus();
            focusMinusCamera = SelectedCamera;
            FocusMinusMenuItem.Enabled = false;
            timer.Start();
        }

        private void FocusMinusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            var t = sender as Timer;
            t.Stop();
            t.Dispose();
            var camera = focusMinusCamera;
            focusMinusCamera = null;
            FocusMinusMenuItem.Enabled = true;
            if (camera == null || camera.ptzCtrl == null)
                return;
            camera.UserPTZLastTimeAction = DateTime.Now;
            camera.ptzCtrl.StopFocusMinus();
        }

        private void btPresetOptions_Click(object sender, EventArgs e)
        {
            // One SetPresetForm is reused while it exists; SetPresetForm_Disposed clears the
            // field, so the next click builds a new one.
            if (setPresetForm == null)
            {
                setPresetForm = new SetPresetForm();
                setPresetForm.Disposed += SetPresetForm_Disposed;
            }
            var resolution = Monitor.GetHardwareScreenResolution(Screen.PrimaryScreen);
            var location = Monitor.GetHardwareScreenLocation(Screen.PrimaryScreen);
            setPresetForm.StartPosition = FormStartPosition.Manual;
            // The camera is assigned on every click, so a form that is already open is pointed at
            // the current selection.
            setPresetForm.Camera = SelectedCamera;
            // Example: a 1920-wide primary screen at Y=0 and a 300x400 form give the location
            // (1620, 200), against the right edge and half the form's height below the top.
            setPresetForm.Location = new Point(resolution.Width - setPresetForm.Width, location.Y + setPresetForm.Height / 2);
            setPresetForm.Show();
        }

        private void SetPresetForm_Disposed(object sender, EventArgs e)
        {
            // After the field is cleared, the selection-changed handler runs again with the
            // current camera as both the old and the new value.
            setPresetForm = null;
            ViewManager_SelectedCameraChanged(SelectedCamera, SelectedCamera, new CancelEventArgs());
        }

        private void btTourStartStop_Click(object sender, EventArgs e)
        {
            // The default-tour item is disabled before any check, so it stays disabled unless the
            // rebuild below finds an available default tour.
            StartDefaultTourMenuItem.Enabled = false;
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            // A TourStarted value of -1 is treated as no tour running, which opens the menu; any
            // other value makes the click stop the running tour.
            if (SelectedCamera.TourStarted == -1)
            {
                var tourList = SelectedCamera.PtzController.GetTourNameList(SelectedCamera);
                StartTourMenuItem.Enabled = false;
                // The submenu is rebuilt from the controller's tour list on every opening. Each
                // item's Tag holds its tour number for TourItem_Click.
                StartTourMenuItem.DropDownItems.Clear();
                int defaultTourNum = -1;
                foreach (var tourInfo in tourList)
                {
                    ToolStripItem newItem = new ToolStripMenuItem();
                    newItem.Text = tourInfo.Name;
                    newItem.Tag = tourInfo.NumT;
                    newItem.Click += TourItem_Click;
                    StartTourMenuItem.DropDownItems.Add(newItem);
                    // Unavailable tours are still listed, but disabled.
                    if (!SelectedCamera.PtzController.TourIsAvaliable(SelectedCamera, tourInfo.NumT))
                        newItem.Enabled = false;
                    else
                        newItem.Enabled = true;
                    // If several tours are flagged ByDefault, the last one in the list wins.
                    if (tourInfo.ByDefault)
                        defaultTourNum = tourInfo.NumT;
                }
                if(StartTourMenuItem.DropDownItems.Count > 0)
                    StartTourMenuItem.Enabled = true;
                // Only a default tour number above 0 that is currently available enables the item.
                // Example: a ByDefault tour with NumT=2 that is available enables it, and NumT=0
                // never does.
                if (defaultTourNum > 0 && SelectedCamera.PtzController.TourIsAvaliable(SelectedCamera, defaultTourNum))
                    StartDefaultTourMenuItem.Enabled = true;
                var btn = (Control)sender;
                // Opens the menu to the left of the button, level with its top.
                TourContextMenu.Show(btn.Parent, btn.Location.X - TourContextMenu.Width, btn.Location.Y);
            }
            else
            {
                SelectedCamera.StopTour();
            }
        }

        private void TourItem_Click(object sender, EventArgs e)
        {
            var cam = SelectedCamera;
            // Finds the clicked item by reference among the submenu items and starts the tour
            // number taken from its Tag on the camera selected at click time. A failure is
            // published as a StartTourException and not rethrown.
            for (int i = 0; i < StartTourMenuItem.DropDownItems.Count; i++)
                if (StartTourMenuItem.DropDownItems[i] == sender)
                {
                    cam = SelectedCamera;
                    if (cam == null || cam.ptzCtrl == null)
                        return;
                    try
                    {
                        cam.PtzController.StartTour(cam, Convert.ToInt32(StartTourMenuItem.DropDownItems[i].Tag));
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new StartTourException(SelectedCamera.conString, ex));
                    }
                    break;
                }
        }

        private void btTourGroupStartStop_Click(object sender, EventArgs e)
        {
            // Toggles a tour on all cameras. Starting swaps the button's normal and pressed images
            // to show it pushed, disables the single-camera tour button, and puts every connected
            // PTZ camera on its default tour.
            var btn = sender as BitmapButton;
            if (!GroupTourStarted)
            {
                var img = btn.ImageNormal;
                btn.ImageNormal = btn.ImagePressed;
                btn.ImagePressed = img;
                btn.ImageMouseOver = null;
                btTourStartStop.ImageInactive = MainFormResources.btTourStartStop_ImagePressed;
                btTourStartStop.Enabled = false;
                var camerasList = CamConnectionPool.instance.GetConnectionList();

                foreach (var con in camerasList)
                {
                    if (con.Status == ConStatus.Connected && con.Camera.ptzCtrl != null)
                    {
                        // Any tour already running is stopped first, so the default tour replaces
                        // it.
                        if (con.Camera.TourStarted != -1)
                            con.Camera.StopTour();

                        try
                        {
                            con.Camera.PtzController.StartDefaultTour(con.Camera);
                        }
                        catch (Exception)
                        { }
                    }
                }
                // Set only after the loop; SetTourButtonState reads this flag to pick the
                // single-camera button's inactive image.
                GroupTourStarted = true;
            }
            else
            {
                // Stopping swaps the images back, restores the mouse-over image, stops tours on
                // every connected PTZ camera whichever tour each runs, and enables the
                // single-camera tour button again.
                var img = btn.ImagePressed;
                btn.ImagePressed = btn.ImageNormal;
                btn.ImageNormal = img;
                btn.ImageMouseOver = MainFormResources.btTourGroupStartStop_ImageMouseOver;

                btTourStartStop.ImageInactive = MainFormResources.btTourStartStop_ImageInactive;

                var camerasList = CamConnectionPool.instance.GetConnectionList();
                foreach (var con in camerasList)
                {
                    if (con.Status == ConStatus.Connected && con.Camera.ptzCtrl != null)
                    {
                        con.Camera.StopTour();
                    }
                }
                btTourStartStop.Enabled = true;
                GroupTourStarted = false;
            }
        }

        private void btPositionN_Click(object sender, EventArgs e)
        {
            if (sender is BitmapButton btn)
            {
                // The preset number is the button name after its first 10 characters:
                // "btPosition3".Remove(0, 10) gives "3". A suffix that is not a number makes
                // Convert.ToInt32 throw.
                int presetNumber = Convert.ToInt32(btn.Name.Remove(0, 10));
                SetPreset(presetNumber);
            }
        }

        /// <summary>
        /// Needs only a selected camera. Unlike the PTZ buttons it does not check ptzCtrl; it goes
        /// through PtzController and publishes any exception instead of throwing it.
        /// </summary>
        public void SetPreset(int presetNumber)
        {
            if (SelectedCamera != null)
            {
                try
                {
                    SelectedCamera.UserPTZLastTimeAction = DateTime.Now;
                    SelectedCamera.PtzController.GoToPresetFromButton(SelectedCamera, presetNumber);
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }
        }

        private void EnablePresetButtons(bool Enable)
        {
            // These are the nine fixed buttons that btPositionN_Click maps to presets 1 to 9 by
            // name.
            btPosition1.Enabled = Enable;
            btPosition2.Enabled = Enable;
            btPosition3.Enabled = Enable;
            btPosition4.Enabled = Enable;
            btPosition5.Enabled = Enable;
            btPosition6.Enabled = Enable;
            btPosition7.Enabled = Enable;
            btPosition8.Enabled = Enable;
            btPosition9.Enabled = Enable;
        }

        private void EnablePresetSetupControls(bool Enable)
        {
            // The chained assignment sets both buttons to the same value.
            btTourGroupStartStop.Enabled = btPresetOptions.Enabled = Enable;
        }

        private void EnableBrushControls(bool Enable)
        {
            btPTZBrushOn.Enabled = Enable;
        }

        private void EnableLampControls(bool Enable)
        {
            btPTZlampOn.Enabled = Enable;
        }

        private void EnableWasherControls(bool Enable)
        {
            btStartWasher.Enabled = Enable;
        }

        private void EnableFocusControls(bool Enable)
        {
            btPTZFocus.Enabled = Enable;
        }

        private void EnableZoomControls(bool Enable)
        {
            btPTZPlus.Enabled = btPTZMinus.Enabled = Enable;
        }

        private void EnablePanTiltControls(bool Enable)
        {
            // The home button and the speed control are switched together with the four direction
            // buttons.
            btPTZHome.Enabled = PTZSpeed.Enabled = Enable;

            PTZ_right.Enabled = Enable;
            PTZ_left.Enabled = Enable;
            PTZ_down.Enabled = Enable;
            PTZ_up.Enabled = Enable;
        }

        private void btPTZHome_Click(object sender, EventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
            {
                return;
            }
            // Home means preset 1, sent straight to ptzCtrl without refreshing
            // UserPTZLastTimeAction.
            SelectedCamera.ptzCtrl.GoToPreset(1);
        }

        /// <summary>
        /// Drop down menu method
        /// </summary>
        private void StartDefaultTourMenuItem_Click(object sender, EventArgs e)
        {
            if (SelectedCamera == null || SelectedCamera.ptzCtrl == null)
                return;
            try
            {
                // Starts whichever tour the controller treats as the camera's default; a failure
                // is published as a StartTourException and not rethrown.
                SelectedCamera.PtzController.StartDefaultTour(SelectedCamera);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new StartTourException(SelectedCamera.conString, ex));
            }
        }

        private void ccPull_AnyTourStoped(IAMCamera sender)
        {
            // The pool raises this for every camera. Only the selected camera updates the button,
            // and only while the button is enabled, which it is not during a group tour.
            if (sender == SelectedCamera && btTourStartStop.Enabled)
                SetTourButtonState(sender);
        }

        private void ccPull_AnyTourStarted(IAMCamera sender, int tourNum)
        {
            // The start event is handled the same way as the stop event; the button state comes
            // from the camera's TourStarted value, not from tourNum.
            if (sender == SelectedCamera && btTourStartStop.Enabled)
                SetTourButtonState(sender);
        }

        private void SetTourButtonState(IAMCamera cam)
        {
            // Disabled button: only the inactive image changes, showing the pressed look when a
            // group tour runs and the camera supports tilt. Enabled with a camera: pushed or
            // normal look, depending on whether a tour runs. No camera: reset to the normal look.
            if (!btTourStartStop.Enabled)
            {
                btTourStartStop.ImageInactive = GroupTourStarted && cam != null && cam.isTiltSupported ?
                        MainFormResources.btTourStartStop_ImagePressed :
                        MainFormResources.btTourStartStop_ImageInactive;
                btTourStartStop.Invalidate();
            }
            else if (cam != null)
            {
                btTourStartStop.ImageInactive = GroupTourStarted && cam.isTiltSupported ?
                            MainFormResources.btTourStartStop_ImagePressed :
                            MainFormResources.btTourStartStop_ImageInactive;

                // Here only tour numbers above 0 count as a running tour.
                if (cam.TourStarted > 0)
                {
                    // The image swap is a toggle, so _TourButtonState guards it; running it twice
                    // would undo it.
                    if (_TourButtonState != ButtonState.Pushed)
                    {
                        var img = btTourStartStop.ImageNormal;
                        btTourStartStop.ImageNormal = btTourStartStop.ImagePressed;
                        btTourStartStop.ImagePressed = img;
                        // In the pushed look the inactive image takes the mouse-over image, and
                        // the mouse-over image is cleared.
                        btTourStartStop.ImageInactive = btTourStartStop.ImageMouseOver;
                        btTourStartStop.ImageMouseOver = null;
                        btTourStartStop.Invalidate();

                        _TourButtonState = ButtonState.Pushed;
                    }
                }
                else if (_TourButtonState != ButtonState.Normal)
                {
                    SetNormalStateForBtTourStartStop();
                }
            }
            else
            {
                btTourStartStop.ImageInactive = MainFormResources.btTourStartStop_ImageInactive;
                if (_TourButtonState != ButtonState.Normal)
                {
                    SetNormalStateForBtTourStartStop();
                }
            }
        }

        /// <summary>
        /// Reverses the pushed swap and reloads the mouse-over image from resources. Callers check
        /// _TourButtonState first, because a second call would swap the images back.
        /// </summary>
        private void SetNormalStateForBtTourStartStop()
        {
            var img = btTourStartStop.ImagePressed;
            btTourStartStop.ImagePressed = btTourStartStop.ImageNormal;
            btTourStartStop.ImageNormal = img;
            btTourStartStop.ImageMouseOver = MainFormResources.btTourStartStop_ImageMouseOver;
            btTourStartStop.Invalidate();

            _TourButtonState = ButtonState.Normal;
        }

        private void BtOptionsClick(object sender, EventArgs e)
        {
            try
            {
                // While the modal options dialog is open the button is disabled, video display is
                // off and alarm forms are paused if any are shown. The inner finally restores
                // video, the button and alarm handling even when the dialog throws.
                btOptions.Enabled = false;
                CamConnectionPool.instance.DisplayVideo = false;
                try
                {
                    ViewManager.instance.EnableDataConstraint = false;
                    if (AlarmFormController.DisplayFormCount > 0)
                        AlarmFormController.Pause();

                    using (var frmOptions = new Options.OptionsForms())
                    {
                        frmOptions.StartPosition = FormStartPosition.CenterParent;
                        frmOptions.ShowDialog(this);
                    }

                    // After the dialog closes, deviceAction is cleared and the selected camera's
                    // buttons, including output contacts where supported, are worked out again.
                    deviceAction.Clear();

                    if (SelectedCamera != null)
                    {
                        if (OutputContactButtonSupport(SelectedCamera))
                        {
                            RegulateOutputContactButtons(SelectedCamera, false);
                        }
                        RegulateFormButtons(SelectedCamera);
                    }
                    btOptions.Enabled = true;
                    Focus();
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
                finally
                {
                    btOptions.Enabled = true;
                    AlarmFormController.Resume();
                    CamConnectionPool.instance.DisplayVideo = true;
                }

                // Restarts audio on the selected camera according to its audio and talk flags;
                // talk mode also restarts duplex recording. Errors here are swallowed, unlike the
                // outer catch, which publishes them.
                try
                {
                    if (SelectedCamera != null)
                    {
                        if (SelectedCamera.IsAudioOn)
                        {
                            SelectedCamera.StartAudio();
                        }

                        if (SelectedCamera.IsTalkOn)
                        {
                            SelectedCamera.StartOutAudio(global::RenveBex.Common.TalkModeManager.GetMicrophoneFrameProviderFactory());
                            global::EventManager.DuplexAudioRecordingController.StartDuplexAudioRecording(SelectedCamera);
                        }
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        private void btEvents_Click(object sender, EventArgs e)
        {
            EventForm frm = null;
            //в таблице 'Groups' хранятся все группы камер(Quad,Multiscreen,менеджерские...)
            try
            {
                var groups = ViewManager.instance.GetTableRows("Groups", "");
                var enable = false;
                //ищем в таблице "CameraMonitor" есть ли камеры в какой либо группе
                foreach (var group in groups)
                {
                    // The filter is built as text, for example "GroupID = 5"; the first group with
                    // at least one camera row is enough to open the form.
                    if (ViewManager.instance.FindTableRow("CameraMonitor", "GroupID = " + Convert.ToString(group["GroupID"])))
                    {
                        enable = true;
                        break;
                    }
                }
                //если группа камер пуста - выходим
                if (!enable)
                {
                    // This early return still passes through finally, which resumes alarms and
                    // re-enables the button; frm is null there, hence the null-conditional
                    // Dispose.
                    return;
                }
                frm = new EventForm();
                frm.StartPosition = FormStartPosition.Manual;
                var resolution = Monitor.GetHardwareScreenResolution(Screen.PrimaryScreen);
                // Centres the form on the primary screen's hardware resolution. Example: 1920x1080
                // with an 800x600 form gives (560, 240).
                frm.Location = new Point((resolution.Width - frm.Width) / 2, (resolution.Height - frm.Height) / 2);
                AlarmFormController.Pause();
                btEvents.Enabled = false;


                // Only OK applies the settings: they go to EventManager, the CameraSignalAction
                // data is synced, the pool's camera info is refreshed and unused connections are
                // checked.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    AlarmFormController.Resume();
                    EventManager.EventManager.Instance.UpdateSettings(frm.Settings);
                    ViewManager.instance.SyncData("CameraSignalAction", "CameraSignalAction2");
                    CamConnectionPool.instance.UpdateCameraInfo();
                    mainApp.CheckUnusedConnectionsWithEvents();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                AlarmFormController.Resume();
                btEvents.Enabled = true;
                frm?.Dispose();
            }
        }

        private void btLog_Click(object sender, EventArgs e)
        {
            btLog.Enabled = false;
            LogViewer.MainLogViewer.KillIntervalChanged += MainLogViewer_KillIntervalChanged;
            AlarmFormController.Pause();
            // AlarmFormController is paused only for the duration of the ShowViewer call on the
            // system log database.
            LogViewer.MainLogViewer.ShowViewer(ConstantApp.SysLogDB);
            AlarmFormController.Resume();
        }

        private void MainLogViewer_KillIntervalChanged(int newInterval)
        {
            // A new kill interval in the viewer makes the log cleaner read its interval again; the
            // value passed in is not used.
            LogCleaner.LogCleaner.instance.RefreshKillInterval();
        }

        private void AppEvents_AppEventOccur(IAMAppEvent Event)
        {
            // Only the "AppExit" event is handled. It goes through the exit button's click handler
            // with btExit as sender and null event arguments.
            if (Event.Name == "AppExit")
            {
                btExit_Click(btExit, null);
            }
        }

        private void ActivateForm(object sender, EventArgs e)
        {
            Focus();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Shortcuts are loaded from the settings database for the current camera list. The
            // pool's add and remove events then keep them in step, and Dispose detaches those two
            // handlers.
            WinFormsShortcutManager.Instance.InitializeApplicationShortcuts(new DBSettingsReaderWriter(ConstantApp.SettingsDB),
                                                                            new IPVShortCutFactory(),
                                                                            CamConnectionPool.instance.GetCameraList());
            CamConnectionPool.instance.ConnectionsRemoved += WinFormsShortcutManager.Instance.HandleDeviceRemoving;
            CamConnectionPool.instance.ConnectionsAdded += WinFormsShortcutManager.Instance.HandleDeviceAdding;
            // The joystick is connected only for administrators, or for operators holding the
            // AdvMonitormanagment right.
            if (SecuritySettings.CurrentRole == UserRole.Administrator
                || (SecuritySettings.CurrentRole == UserRole.Operator
                && SecuritySettings.GetRight(UserFunctions.AdvMonitormanagment)))
            {
                JoystickController.instance.ConnectJoystick();
            }
            // The rest of startup runs in this order: the CheckMonopolyWorking check, the KeyUp
            // handler, ProductionLoad and then BindControls.
            ForMonoWork.CheckMonopolyWorking();
            KeyUp += Process_KeyUp;
            ProductionLoad();
            BindControls();
        }
    }
}
