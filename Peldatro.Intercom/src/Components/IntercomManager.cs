/*
 * Keeps the application's single set of intercom devices and coordinates them with the intercom
 * list window, audio playback and the display manager. Devices enter the shared list from the
 * settings database in LoadSettings or through AddIntercom, and leave it through DeleteIntercom.
 * Lookups and snapshots read that list under one lock object. Selection moves through the Select
 * overloads, which also switch incoming audio on a pool thread and repaint the highlighted panel
 * by posting to the list form's UI context. Incoming calls from every device pass through one
 * handler that wakes screens, plays a sound and passes the call on to subscribers and the event
 * manager. Ring-file uploads and device settings updates are packaged as ThreadController work for
 * the caller to start.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.Linq;
using Peldatro;
using Forms = Peldatro.Intercom.Forms;
using Peldatro.Camera;
using AppEnv = Peldatro.ApplicationEnviroment.ApplicationEnviroment;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;
using VideoSource;
using System.ComponentModel;
using Peldatro.Intercom.Settings;
using Peldatro.IPVisorMultiplayer;
using Peldatro.Intercom.Forms;
using Peldatro.Intercom.Controls;
using Peldatro.Intercom.EventManagement;

namespace Peldatro.Intercom.Components
{
    public class IntercomManager : IDisposable
    {
        /// <summary>
        /// Raised from intercom_IncomingCall after the screens are on and any separate window has
        /// been opened, so a subscriber can rely on that display state.
        /// </summary>
        public event IncomingCallHandler IncomingCall;
        /// <summary>
        /// Raised with the new visibility and a vertical position: the list form's Top in most
        /// cases, but the primary working-area height when the list is embedded full screen.
        /// </summary>
        public event IntercomListVisibleChangedHandler IntercomListVisibleChanged;

        private void OnIncomingCall(Intercom sender)
        {
            if (IncomingCall != null)
            {
                // Each subscriber is called on its own so that one handler throwing is published
                // and does not stop the remaining handlers from receiving the call.
                foreach (IncomingCallHandler handler in IncomingCall.GetInvocationList())
                    try
                    {
                        handler(sender);
                    }
                    catch (Exception ex)
                    {
                        ExceptionManager.Publish(new Exception("IntercomManager.OnIncomingCall", ex));
                    }
            }
        }

        /// <summary>
        /// Created lazily on first access of Instance without locking, so the first access should
        /// happen on the thread that is meant to own the list form, because the constructor builds
        /// that form.
        /// </summary>
        static IntercomManager instance = null;
        public static IntercomManager Instance
        {
            get
            {
                if (instance == null) instance = new IntercomManager();

                return instance;
            }
        }

        /// <summary>
        /// Shared device list; every add, remove and enumeration in this class takes
        /// _intercomListLock except ConnectAll, DisconnectAll, the IntercomCount getter and the
        /// count check in ShowOrHideIntercomListInFullscreen.
        /// </summary>
        private List<Intercom> _intercomList = new List<Intercom>();
        private readonly Object _intercomListLock = new Object();
        public int IntercomCount { get { return _intercomList.Count; } }

        /// <summary>
        /// Backing field for Selected; it is written by both Select overloads, DeleteIntercom and
        /// LoadSettings, and stays null until the first device is added or loaded.
        /// </summary>
        private Intercom _selected;
        public Intercom Selected { get { return _selected; } private set { _selected = value; } }

        /// <summary>
        /// Задается в конструкторах окон, где доступ к выделенному аппарату запрещен
        /// и действует в течении жизни окна. Позволяет избежать ошибок синхронизации.
        /// </summary>
        public bool CanSelect {get; set;}

        /// <summary>
        /// Returns null when nothing is selected, which IsMute and the first-run wizard in
        /// LoadSettings both depend on.
        /// </summary>
        public IntercomSettings SelectedSettings
        {
            get 
            {
                if (this.Selected == null) return null;
                else return this.Selected.Settings; 
            }
        }

        public Forms.MainForm IntercomListForm {get; private set;}

        public FileAudioPlayer AudioPlayer { get; private set; }

        public bool IsTalkOn { get; set; }

        public DateTime LastTalkStateChangeTime {get; set;}

        // Не позволяет часто гонять звук во время нажатия и отпускания кнопки Talk
        public int TalkStateChangeTimeout { get { return 1000; } }

        private bool _isMute = false;
        /// <summary>
        /// Muting forces audio off on the selected device. Unmuting restores the device's
        /// IncomingSoundOn setting instead of blindly turning audio on. With no selection only the
        /// flag is stored.
        /// </summary>
        public bool IsMute
        {
            get { return _isMute; }

            set
            {
                _isMute = value;

                if (this.SelectedSettings != null)
                {
                    if (_isMute)
                    {
                        this.Selected.IsAudioOn = false;
                    }
                    else
                    {
                        this.Selected.IsAudioOn = this.SelectedSettings.IncomingSoundOn;
                    }
                }
            }
        }

        public IntPtr MainFormHandle { get; private set; }

        /// <summary>
        /// The constructor must run on the UI thread: it creates the list form and hands that
        /// form's UI context to DisplayManager, so every later Post or Send in this class lands on
        /// that thread.
        /// </summary>
        public IntercomManager()
        {
            this.CanSelect = true;

            this.IntercomListForm = new MainForm();
            this.IntercomListForm.ClickedPast += IntercomListForm_ClickedPast;
            DisplayManager.Instance.UIContext = this.IntercomListForm.UIContext;
            // Reading Handle makes WinForms create the window handle now, so IsHandleCreated
            // checks and posted UI work can succeed before the form is first shown.
            this.MainFormHandle = this.IntercomListForm.Handle;

            // The audio player shares the list form's UI context, the same one used for panel
            // updates.
            this.AudioPlayer = new FileAudioPlayer(this.IntercomListForm.UIContext);
        }

        /// <summary>
        /// The previous device is passed as the Post state rather than being captured later, so the
        /// unhighlight targets the device that was selected when this was called, even if Selected
        /// changes before the posted work runs.
        /// </summary>
        private void SwitchHighlighted(Intercom oldi, Intercom newi)
        {
            DisplayManager.Instance.UIContext.Post(
                new SendOrPostCallback((object prevSelected) =>
                {
                    if (prevSelected != null) this.IntercomListForm.UnhighlightPanel((Intercom)prevSelected);
                    if (newi != null) this.IntercomListForm.HighlightPanel(newi);
                }), oldi);
        }

        /// <summary>
        /// Создает объект Intercom, но не регистрирует его в менеджере.
        /// </summary>
        private Intercom CreateIntercom_internal(IntercomSettings settings)
        {
            // Wiring IncomingCall here means every device created through this helper reports
            // calls to intercom_IncomingCall; DeleteIntercom removes that subscription again.
            Intercom inter = new Intercom(settings);
            inter.IncomingCall += new IncomingCallHandler(intercom_IncomingCall);

            return inter;
        }

        public Intercom AddIntercom(IntercomSettings settings)
        {
            Intercom inter = null;

            try
            {
                // Blocks Select(string) for the duration of the add. The finally block restores it
                // even when the add fails.
                this.CanSelect = false;

                lock (this._intercomListLock)
                {
                    // Creation, insertion and selection happen under one lock. Select(Intercom)
                    // only accepts devices already in the list, so the Add must come first.
                    inter = CreateIntercom_internal(settings);
                    _intercomList.Add(inter);

                    this.Select(inter, true);
                }

                // Settings are saved after the lock is released. Selected is the new device here
                // because Select just assigned it.
                this.Selected.SaveSettings(null);

                this.ShowOrHideIntercomListInFullscreen();

                // In fullscreen mode the panel refresh is left to the posted work of
                // ShowOrHideIntercomListInFullscreen, so it is done directly only in windowed
                // mode.
                if (!DisplayManager.Instance.IsFullscreenMode) this.UpdateIntercomPanels();
            }

            catch (Exception ex)
            {
                // Any failure is rethrown wrapped with the device's text, or with an empty string
                // if creation itself failed and inter is still null.
                throw new Exception(
                    string.Format(ErrorMessages.IntercomManagerAddIntercomError, inter == null ? "" : inter.ToString()),
                    ex);
            }

            finally
            {
                this.CanSelect = true;
            }

            return inter;
        }

        public void EditIntercom(IntercomSettings newSettings)
        {
            Intercom intercom = null;

            try
            {
                this.CanSelect = false;

                lock (this._intercomListLock)
                {
                    // Devices are matched by settings Id, not by name. If no device has the new
                    // settings' Id, the method does nothing.
                    foreach (Intercom inter in _intercomList)
                    {
                        if (inter.Settings.Id == newSettings.Id)
                        {
                            intercom = inter;
                            break;
                        }
                    }
                }

                // Reconnection runs outside the lock so that the possibly slow connect does not
                // block other list readers.
                if (intercom != null) intercom.ConnectWithNewSettings(newSettings);
            }

            catch (Exception ex)
            {
                throw new Exception(
                    string.Format(ErrorMessages.IntercomManagerEditIntercomError, intercom.ToString()), ex);
            }

            finally
            {
                this.CanSelect = true;
            }
        }

        public void DeleteIntercom(Intercom inter)
        {
            if (inter == null) return;

            try
            {
                this.CanSelect = false;

                // The device is removed before a replacement is chosen, so the search below can
                // never pick the device being deleted.
                lock (this._intercomListLock) _intercomList.Remove(inter);

                if (inter == Selected)
                {
                    Selected = null;

                    lock (this._intercomListLock)
                    {
                        // Prefers the first device in list order that is not suspended. For
                        // example, with devices A (suspended) and B left, B becomes selected.
                        foreach (Intercom nextInter in _intercomList)
                        {
                            if (!nextInter.Settings.Suspended)
                            {
                                this.Select(nextInter, true);
                                break;
                            }
                        }
                    }

                    // Fallback when every remaining device is suspended: the first one is selected
                    // anyway. If the list is now empty, Selected stays null.
                    if (Selected == null && _intercomList.Count > 0) this.Select(_intercomList[0], true);
                }

                // A new delegate built from the same method and target compares equal to the one
                // added in CreateIntercom_internal, so this removes that subscription.
                inter.IncomingCall -= new IncomingCallHandler(intercom_IncomingCall);
                // Settings are deleted and the device disposed only after it has left the list and
                // selection has moved on.
                inter.DeleteSettings();
                inter.Dispose();

                this.ShowOrHideIntercomListInFullscreen();

                if (!DisplayManager.Instance.IsFullscreenMode) this.UpdateIntercomPanels();
            }

            catch (Exception ex)
            {
                throw new Exception(
                    string.Format(ErrorMessages.IntercomManagerDeleteIntercomError, inter.ToString()), ex);
            }

            finally
            {
                this.CanSelect = true;
            }
        }

        void intercom_IncomingCall(Intercom sender)
        {
            // Screens are woken before any window is shown, so the incoming-call form appears on a
            // lit display.
            DisplayManager.Instance.TurnScreensOn();

            if (sender.Settings.ShowWindowOnIncomingCall)
                DisplayManager.Instance.ShowInSeparateForm(sender, IntercomForm.IntercomFormExpandReason.IncomingCall);
            
            // Subscribers are notified before the call sound starts. A sound failure below
            // therefore cannot prevent notification.
            this.OnIncomingCall(sender);

            try
            {
                // Any current playback is interrupted before the call sound starts. The call sound
                // is started under the key "IntercomManager", while door sounds use the device
                // name.
                this.AudioPlayer.TryInterrupt("", true);

                if (MainSettingsForm.Instance.AppSettings.PlayCallSound)
                {
                    Instance.AudioPlayer.StartPlaying(
                        MainSettingsForm.Instance.AppSettings.CallSoundFile,
                        MainSettingsForm.Instance.AppSettings.CallSoundDuration,
                        "IntercomManager");
                }
            }

            catch (Exception ex)
            {
                // Sound errors are only published. The method goes on to publish the
                // IncomingCallEvent regardless.
                ExceptionManager.Publish(new Exception(ErrorMessages.AlarmOnPlaySoundError, ex));
            }

            EventManager.Publish(new IncomingCallEvent(sender));
        }

        /// <summary>
        /// Соединяется с интеркомами.
        /// </summary>
        public void ConnectAll()
        {
            // Devices are connected one after another in list order. An exception from one device
            // leaves the rest unconnected and propagates to the caller.
            foreach (Intercom inter in _intercomList)
            {
                inter.Connect();
            }
        }

        public void DisconnectAll()
        {
            // Online checks on all devices are paused in a first pass before any device is
            // disconnected in the second pass. A failure on one device is published and the loop
            // continues.
            foreach (Intercom inter in _intercomList)
                try { inter.PauseOnlineCheck(); }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(
                        new Exception(
                        string.Format(
                        ErrorMessages.PanelDisconnectionError,
                        inter.Settings.GetShortNeworkString()),
                        ex));
                }

            foreach (Intercom inter in _intercomList)
                try { inter.Disconnect(true); }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(
                        new Exception(
                        string.Format(
                        ErrorMessages.PanelDisconnectionError,
                        inter.Settings.GetShortNeworkString()),
                        ex));
                }
        }

        /// <summary>
        /// Выбирает аппарат с указанным именем и отдает его ссылку.
        /// </summary>
        public Intercom Select(string name)
        {
            // Returns null both when selection is blocked and when no device has the name. Unlike
            // the other overload, this one neither switches audio nor updates the highlight.
            if (!this.CanSelect) return null;

            Intercom result = null;

            lock (this._intercomListLock)
            {
                foreach (Intercom inter in this._intercomList)
                {
                    // Names are compared with ordinal, case-sensitive equality. The first match in
                    // list order wins.
                    if (inter.Settings.Name == name)
                    {
                        result = inter;
                        break;
                    }
                }
            }            

            if (result != null) Selected = result;

            return result;
        }

        /// <summary>
        /// Returns the newly selected device, or null when it is not in the list. Lookup and
        /// assignment happen under the list lock so the device cannot be removed in between.
        /// </summary>
        public Intercom Select(Intercom inter, bool switchAudio = false)
        {
            lock (this._intercomListLock)
            {
                if (this._intercomList.Contains(inter))
                {
                    if (switchAudio)
                    {
                        //по идее это не нужно, но лучше повторил выключение звука, чтобы было
                        WaitCallback switchAudioOff = (prevSelected) =>
                        {
                            if (prevSelected != null) ((Intercom)prevSelected).IsAudioOn = false;
                            inter.IsAudioOn = inter.Settings.IncomingSoundOn;
                        };

                        // The current Selected is passed as state before it is reassigned below,
                        // so the pool thread turns off audio on the previous device and then
                        // applies the new device's IncomingSoundOn value.
                        ThreadPool.QueueUserWorkItem(switchAudioOff, Selected);
                    }
                    
                    // Keeps the settings window's selection in step when that window is open.
                    if (MainSettingsForm.Instance.Visible)
                        MainSettingsForm.Instance.SelectIntercom(inter.Settings.Name);

                    // Called before the assignment, so Selected still holds the old device here.
                    this.SwitchHighlighted(Selected, inter);

                    return Selected = inter;
                }
                else return null;
            }
        }

        /// <summary>
        /// Загружает объекты Intercom из базы и регистрирует их в менеджере.
        /// </summary>
        public bool LoadSettings()
        {
            DBManager.DBManager db = null;

            try
            {
                // The DB manager is disposed in the finally block, even when reading fails part
                // way.
                db = AppEnv.GetSettingsDBManager("");
                // One settings object is reused for each row until a device is created from it. A
                // skipped row's object is simply overwritten by the next Read.
                IntercomSettings settings = new IntercomSettings(-1);

                if (db.ExistsTable(settings.TableName))
                {
                    // Only IDs are fetched; each row's full settings are loaded by settings.Read.
                    // The last argument, 15, is passed through to the query call as given.
                    DataSet data = (DataSet)db.QuerryExecuteSellect("select ID from IntercomSettings", new object[0], 15);

                    foreach (DataRow row in data.Tables[0].Rows)
                    {
                        settings.Id = Convert.ToInt32(row["ID"]);
                        settings.Read();

                        // A row whose IP and web port match an already registered device is
                        // skipped, so the same device is never registered twice.
                        if (!IsConnected(settings))
                        {
                            // A duplicate name is replaced by the host. For example, a second row
                            // also named "Door" is registered under its HttpHost value instead.
                            if (!this.IsUniqueName(settings.Name)) settings.Name = settings.HttpHost;

                            // Each new device becomes Selected, so after the loop the last loaded
                            // device is the selection.
                            this.Selected = this.CreateIntercom_internal(settings);

                            this.Selected.LoadSettings();

                            lock (this._intercomListLock) _intercomList.Add(this.Selected);

                            // A fresh object is needed because the created device keeps the
                            // previous one as its Settings.
                            settings = new IntercomSettings(-1);
                        }
                    }
                }

            }

            catch (Exception er)
            {
                // Database errors are published, not thrown. Execution still reaches the first-run
                // check below, which then starts the wizard if nothing was loaded.
                ExceptionManager.Publish(new Exception(ErrorMessages.LoadCamDataError, er));
            }

            finally
            {
                if (db != null) db.Dispose();
            }

            try
            {
                // Если Selected == null, запускается мастер создания первого интеркома
                if (this.Selected == null)
                {
                    // SelectedSettings is null at this point because Selected is null, so the
                    // wizard starts without existing settings.
                    using (Forms.WizardForm wf = new Forms.WizardForm(Instance.SelectedSettings, WizardRunMode.FirstRunWizard))
                    {
                        wf.Owner = Program.MainWindow;

                        // Cancelling the first-run wizard closes all forms and is the only path
                        // that returns false.
                        if (wf.ShowDialog() == DialogResult.Cancel)
                        {
                            DisplayManager.Instance.CloseAllFormsAndExit();

                            return false;
                        }

                        foreach (IntercomSettings inter in wf.NewSettings)
                        {
                            //по дефолту Location присваивается интеркому в конструкторе, красивше - сейчас.
                            inter.WindowLocation =
                                new Point(
                                (Screen.PrimaryScreen.WorkingArea.Width - IntercomForm.FirstStartSize.Width) / 2,
                                (Screen.PrimaryScreen.WorkingArea.Height - IntercomForm.FirstStartSize.Height) / 2);

                            // Each wizard result goes through AddIntercom, so it is saved and
                            // selected like a manually added device. The last one ends up
                            // selected.
                            this.AddIntercom(inter);
                        }
                    }
                }

                this.UpdateIntercomPanels();
            }

            catch (Exception er)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.LoadCamDataError, er));
            }

            return true;
        }


        /// <summary>
        /// возвращает список имён интеркомов
        /// </summary>
        /// <returns></returns>
        public List<string> GetIntercomNames()
        {
            // The returned list is a snapshot copy taken under the lock. It can be used after
            // devices are added or removed without affecting the manager.
            List<string> result = new List<string>();

            lock (this._intercomListLock)
            {
                foreach (Intercom inter in this._intercomList)
                {
                    result.Add(inter.Settings.Name);
                }
            }

            return result;
        }

        public List<bool> GetCallLogEnabledStates()
        {
            // Values are in list order, the same order as GetIntercomNames, so the two lists can
            // be paired by index.
            List<bool> result = new List<bool>();

            lock (this._intercomListLock)
            {
                foreach (Intercom inter in this._intercomList)
                {
                    result.Add(inter.Settings.IsCallLogEnabled);
                }
            }

            return result;
        }

        public List<IntercomSettings> GetIntercomSettings()
        {
            // The list is a new copy, but its items are the devices' live settings objects, not
            // copies.
            List<IntercomSettings> result = new List<IntercomSettings>();

            lock (this._intercomListLock)
            {
                foreach (Intercom inter in this._intercomList)
                {
                    result.Add(inter.Settings);
                }
            }

            return result;
        }

        /// <summary>
        /// Только по IP и порту. Возвращает первый попавшийся аппарат с такими IP и портом.
        /// </summary>
        /// <param name="ip"></param>
        /// <param name="webPort"></param>
        /// <returns></returns>
        public Intercom GetByIpAndWebPort(string ip, ushort webPort)
        {
            lock (this._intercomListLock)
            {
                // Both the IP text and the web port must match. The first match in list order is
                // returned, or null if none matches.
                foreach (Intercom inter in this._intercomList)
                    if (inter.Settings.GetIp() == ip && inter.Settings.WebPort == webPort) return inter;
            }

            return null;
        }

        public Intercom GetByHost(string host)
        {
            // Expects the form "host:port", for example "door:8080" to look up IP "door" and port
            // 8080. Without a colon, indexing hostArr[1] throws. A port that is not a number from
            // 0 to 65535 makes UInt16.Parse throw.
            string[] hostArr = host.Split(':');
            return this.GetByIpAndWebPort(hostArr[0], UInt16.Parse(hostArr[1]));
        }

        public Intercom GetByCamera(IAMCamera cam)
        {
            lock (this._intercomListLock)
            {
                // Comparison is by reference on the interface type, so only the exact camera
                // object held by a device matches.
                foreach (Intercom inter in this._intercomList)
                    if (inter.Camera == cam) return inter;
            }

            return null;
        }

        public Intercom GetByName(string name)
        {
            lock (this._intercomListLock)
            {
                // Exact, case-sensitive match. The first device with the name is returned.
                foreach (Intercom inter in this._intercomList)
                    if (inter.Settings.Name == name) return inter;
            }

            return null;
        }

        private bool UpdateIntercomPanels()
        {
            bool hasChanges = false;

            // Send runs the lambda synchronously on the UI thread, which is why hasChanges has its
            // final value when the method returns.
            DisplayManager.Instance.UIContext.Send(
                new SendOrPostCallback((obj) =>
            {
                try
                {
                    // Nothing can be changed on a form that is missing, has no handle or is
                    // disposed, so the method reports no changes.
                    if (this.IntercomListForm == null || !this.IntercomListForm.IsHandleCreated || this.IntercomListForm.IsDisposed)
                    {
                        hasChanges = false;
                        return;
                    }

                    lock (this._intercomListLock)
                    {
                        foreach (Intercom inter in this._intercomList)
                        {
                            // First pass: adds a panel for each registered device that lacks one.
                            if (!this.IntercomListForm.HasPanelFor(inter))
                            {
                                this.IntercomListForm.AddPanel(inter.GetIntercomPanel());
                                hasChanges = true;
                            }
                        }
                    }

                    if (this.IntercomListForm.GetIntercomPanels() != null)
                    {
                        // Second pass removes panels whose device is no longer registered. The
                        // ToArray copy lets RemovePanel change the form's panel collection while
                        // this loop runs.
                        foreach (IntercomPanel panel in this.IntercomListForm.GetIntercomPanels().ToArray())
                        {
                            lock (this._intercomListLock)
                            {
                                if (!this._intercomList.Contains(panel.ParentIntercom))
                                {
                                    this.IntercomListForm.RemovePanel(panel);
                                    hasChanges = true;
                                }
                            }
                        }
                    }

                    // After reconciling, the current selection is highlighted again, because newly
                    // added panels start unhighlighted.
                    this.IntercomListForm.HighlightPanel(Selected);
                }

                catch (Exception er)
                {
                    ExceptionManager.Publish(new Exception(ErrorMessages.IntercomManagerUpdateIntercomPanelsError, er));
                }
            }), null);

            return hasChanges;
        }

        private void ShowOrHideIntercomListInFullscreen()
        {
            // The work is posted, not sent, so callers such as AddIntercom and DeleteIntercom
            // return without waiting for the layout change.
            this.IntercomListForm.UIContext.Post(
                new SendOrPostCallback((o) =>
            {
                if (this.IntercomListForm == null) return;
                if (!this.IntercomListForm.IsHandleCreated || this.IntercomListForm.IsDisposed) return;
                if (!DisplayManager.Instance.IsFullscreenMode) return;

                // The layout is only switched when panels were actually added or removed. An
                // unchanged set leaves the fullscreen arrangement as it is.
                if (this.UpdateIntercomPanels())
                {
                    // With fewer than two devices the list is pulled out of the fullscreen form
                    // and hidden. The form it was embedded in may be its direct parent or its
                    // parent's parent, and both are checked.
                    if (this._intercomList.Count < 2)
                    {
                        IntercomForm parentOfPanels = 
                            this.IntercomListForm.Parent as IntercomForm;

                        if (parentOfPanels == null) parentOfPanels = 
                            this.IntercomListForm.Parent == null ? 
                            null : this.IntercomListForm.Parent.Parent as IntercomForm;
                        
                        this.SetIntercomListAboveTrayIcon(parentOfPanels);

                        this.IntercomListForm.Hide();
                    }
                    else
                    {
                        // With two or more devices the list is embedded into the currently active
                        // display form.
                        this.SetIntercomListFullScreen(
                            DisplayManager.Instance.ActiveForm);
                    }
                }
            }), null);
        }

        public void ShowOrHideIntercomList()
        {
            try
            {
                lock (this._intercomListLock)
                {
                    // A list with fewer than two devices is never toggled, since there is nothing
                    // to switch between.
                    if (this._intercomList.Count < 2) return;
                }

                // The 0.2 second guard stops a click that just hid the list from immediately
                // reopening it. For example, a list hidden 0.1 s ago stays hidden, but one hidden
                // 0.3 s ago is shown.
                if (this.IntercomListForm.Visible == false
                    && DateTime.Now.Subtract(this.IntercomListForm.LastHidden).TotalSeconds > 0.2)
                {
                    ShowIntercomList_Internal();
                }
                else
                {
                    // An embedded full-screen list is never hidden by the toggle; only the
                    // floating list is.
                    if (!this.IntercomListForm.IsFullScreen)
                    {
                        this.IntercomListForm.Hide();

                        if (this.IntercomListVisibleChanged != null)
                            this.IntercomListVisibleChanged(false, this.IntercomListForm.Top);
                    }
                }
            }

            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(
                    ErrorMessages.IntercomManagerShowOrHideIntercomListError, ex));
            }
        }

        /// <summary>
        /// эта функция нужна, чтобы показать список интеркомов,
        /// когда он, вдруг, уже не висит поверх всех окон
        /// </summary>
        public void ShowIntercomList()
        {
            try
            {
                lock (this._intercomListLock)
                {
                    if (this._intercomList.Count < 2) return;
                }
                
                if (this.IntercomListForm.Visible == false)
                {
                    // A longer 0.5 second guard than the toggle uses. A list that is already
                    // visible is left alone, so this only shows, never hides.
                    if (DateTime.Now.Subtract(this.IntercomListForm.LastHidden).TotalSeconds > 0.5)
                    {
                        ShowIntercomList_Internal();
                    }
                }
            }

            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(
                    ErrorMessages.IntercomManagerShowOrHideIntercomListError, ex));
            }
        }

        public void HideIntercomList()
        {
            try
            {
                // As with the toggle, only the floating list is hidden. An embedded full-screen
                // list stays visible.
                if (!this.IntercomListForm.IsFullScreen)
                {
                    this.IntercomListForm.Hide();

                    if (this.IntercomListVisibleChanged != null)
                        this.IntercomListVisibleChanged(false, this.IntercomListForm.Top);
                }
            }

            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(
                    ErrorMessages.IntercomManagerShowOrHideIntercomListError, ex));
            }
        }

        private void ShowIntercomList_Internal()
        {
            try
            {
                // Panels are reconciled before Show, so the list never appears with stale entries.
                this.UpdateIntercomPanels();

                this.IntercomListForm.Show();
                this.IntercomListForm.TopMost = true;

                // Subscribers are told only about the floating list. An embedded list reports its
                // change through SetIntercomListFullScreen instead.
                if (!this.IntercomListForm.IsFullScreen && this.IntercomListVisibleChanged != null)
                    this.IntercomListVisibleChanged(true, this.IntercomListForm.Top);
            }

            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception("ShowIntercomList_Internal", ex));
            }
        }

        public void SetIntercomListFullScreen(IntercomForm parent)
        {
            try
            {
                // Does nothing when the list is already embedded or fewer than two devices exist.
                if (this.IntercomListForm.IsFullScreen) return;

                lock (this._intercomListLock)
                {
                    if (this._intercomList.Count < 2) return;
                }

                // A WinForms form must stop being top-level before it can be hosted inside another
                // form, so TopLevel is cleared before the parent adopts it.
                this.IntercomListForm.TopLevel = false;
                this.IntercomListForm.TopMost = false;
                this.IntercomListForm.IsFullScreen = true;

                parent.AddIntercomListForm();                

                this.UpdateIntercomPanels();
                this.IntercomListForm.Show();

                if (this.IntercomListVisibleChanged != null)
                    this.IntercomListVisibleChanged(true, Screen.PrimaryScreen.WorkingArea.Height);
            }

            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(
                    ErrorMessages.IntercomManagerSetIntercomListFullScreenError, ex));
            }
        }

        public void SetIntercomListAboveTrayIcon(IntercomForm formerParent)
        {
            try
            {
                if (this.IntercomListForm.IsFullScreen == false) return;

                // Hidden first, so the form is not visible while it is detached and turned back
                // into a top-level window.
                this.IntercomListForm.Visible = false;

                // The former host is only touched if it still exists. A null or disposed parent is
                // skipped and the list is detached on its own.
                if (formerParent != null && !formerParent.IsDisposed) 
                    formerParent.RemoveIntercomListForm();

                this.IntercomListForm.IsFullScreen = false;
                this.IntercomListForm.TopLevel = true;
                this.IntercomListForm.TopMost = true;

                // When the ShowTopMost setting is off, owned windows lose TopMost unless
                // maximized, so only the list itself stays above other windows.
                if (!MainSettingsForm.Instance.AppSettings.ShowTopMost)
                {
                    foreach (Form form in this.IntercomListForm.OwnedForms)
                    {
                        if (form.WindowState != FormWindowState.Maximized)
                            form.TopMost = false;
                    }
                }

                // Visible was set to false above, so this reports the list as hidden at its
                // current Top.
                if (this.IntercomListVisibleChanged != null)
                    this.IntercomListVisibleChanged(this.IntercomListForm.Visible, this.IntercomListForm.Top);
            }

            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(
                    ErrorMessages.IntercomManagerSetIntercomListAboveTrayIconError, ex));
            }
        }

        void IntercomListForm_ClickedPast()
        {
            // A click outside the floating list is reported as the list becoming hidden. Nothing
            // is reported while the list is embedded full screen.
            if (!this.IntercomListForm.IsFullScreen && this.IntercomListVisibleChanged != null) 
                this.IntercomListVisibleChanged(false, this.IntercomListForm.Top);
        }

        /// <summary>
        /// Эта функция нужна для
        /// правильной расстановки форм в последовательном порядке при старте программы.
        /// NOTE: параметры командной строки проверяються, поскольку
        /// одновременно из-за задержек форма может нарисоваться лишь в одном месте.
        /// Если, например, запускать из планировщика с параметром -last, то
        /// если не проверять параметры, показываются все формы в одном и
        /// том же месте, хз как этого избежать.
        /// Тоже самое с кириллицей в пути программы.
        /// </summary>
        /// <param name="appRunArgs"></param>
        public void ShowNotSuspended(string[] appRunArgs)
        {
            try
            {
                List<Intercom> interList = new List<Intercom>();

                bool launchedFromSchedulerSpecial = false;

                // Any argument containing the text "-a" as a substring sets the flag. In that case
                // no device is collected, and ShowInSeparateForms receives an empty list.
                foreach (string param in appRunArgs)
                    if (param.Contains("-a")) { launchedFromSchedulerSpecial = true; break;}

                if (!launchedFromSchedulerSpecial)
                {
                    lock (this._intercomListLock)
                    {
                        foreach (Intercom inter in this._intercomList)
                        {
                            // Suspended devices are not shown at startup.
                            if (!inter.Settings.Suspended) interList.Add(inter);
                        }
                    }
                }

                // If every device is suspended, the last one in the list is unsuspended and shown,
                // so at least one window opens on a normal start.
                if (!launchedFromSchedulerSpecial && interList.Count == 0)
                {
                    this._intercomList.Last().Settings.Suspended = false;
                    interList.Add(this._intercomList.Last());
                }

                DisplayManager.Instance.ShowInSeparateForms(interList);
            }

            catch (Exception ex)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomManagerShowNotSuspendedError, ex));
            }
        }

        public bool IsUniqueName(string name)
        {
            lock (this._intercomListLock)
            {
                // Exact, case-sensitive comparison. For example, "Door" and "door" count as
                // different names.
                foreach (Intercom inter in this._intercomList)
                    if (name == inter.Settings.Name) return false;
            }

            return true;
        }

        public bool IsConnected(IntercomSettings sett)
        {
            // Requires the IP and web port to match together. An exception from reading an
            // existing device's IP is ignored, and that device counts as not matching.
            string ip = sett.GetIp();

            lock (this._intercomListLock)
            {
                foreach (Intercom inter in this._intercomList)
                {
                    try { if (ip == inter.Settings.GetIp() && sett.WebPort == inter.Settings.WebPort) return true;}
                    catch { ;}
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike the bool overload, this matches by IP alone and ignores the port. It builds a
        /// temporary settings object so the given text is turned into an IP the same way stored
        /// settings are.
        /// </summary>
        public Intercom IsConnected(string IPorURLparam)
        {
            IntercomSettings sett = new IntercomSettings(-1);
            sett.IPorURL = IPorURLparam;
            string ip = sett.GetIp();

            lock (this._intercomListLock)
            {
                foreach (Intercom inter in this._intercomList)
                {
                    try { if (ip == inter.Settings.GetIp()) return inter; }
                    catch { ;}
                }
            }

            return null;
        }

        public bool HasIntercom(Intercom query)
        {
            lock (this._intercomListLock)
            {
                // Reference comparison, so an equal-looking but separate device object is not
                // found.
                foreach (Intercom inter in this._intercomList)
                    if (inter == query) return true;
            }

            return false;
        }

        public ThreadController GetUploadFilesController(List<Intercom.RingFile> files, out List<Intercom> scippedInters, bool selectedOnly = true)
        {
            scippedInters = new List<Intercom>();

            // No files, or no affected devices, gives null rather than a controller. Callers must
            // check before running it.
            if (files.Count == 0)
                return null;

            List<Intercom> interList = this.GetAffectedDeviceList(selectedOnly);

            if (interList.Count == 0)
                return null;


            foreach (Intercom inter in interList)
            {
                // Devices whose firmware lacks audio-file support are reported through
                // scippedInters but stay in interList. The worker checks the same flag and skips
                // them.
                if (!inter.IsAudiofilesSupportedByFirmware)
                {
                    scippedInters.Add(inter);
                }
            }

            // The estimate scales with device count. For example, three affected devices give 15 ×
            // 3 = 45 seconds.
            int estimatedTimePerIntercomSec = 15;

            // в этом контроллере не нужны ReportsPerSecond, AllowCancel, CanPauseAndResume
            ThreadController transUpdController = new ThreadController(
                new TimeSpan(0, 0, estimatedTimePerIntercomSec * interList.Count),
                new DoWorkEventHandler(
            (sender, eventArgs) =>
            {
                // необходимо взять i18n для нового потока
                System.Threading.Thread.CurrentThread.CurrentUICulture =
                System.Threading.Thread.CurrentThread.CurrentCulture = AppEnv.AppCulture;

                ThreadController.Context context = (ThreadController.Context)eventArgs.Argument;
                
                string error = "";

                foreach (Intercom inter in interList)
                {
                    if (inter.IsAudiofilesSupportedByFirmware)
                    {
                        context.ReportProgress(
                            string.Format(Messages.UploadingFiles, inter.Settings.IPorURL));

                        // Every supported device is attempted even after another fails. Failures
                        // accumulate as " address - error" pairs.
                        string interError = inter.UploadRingFiles(files);

                        if (!string.IsNullOrEmpty(interError)) error += " " + inter.Settings.IPorURL + " - " + interError;
                    }   
                }

                // The collected errors are thrown once at the end, so the controller sees one
                // failure covering all devices that failed.
                if (!string.IsNullOrEmpty(error)) throw new Exception(string.Format(ErrorMessages.UploadFilesError, error));

                context.JobFinishedMessage = Messages.UploadingFilesSuccess;
            }));

            return transUpdController;
        }

        public ThreadController GetUpdateDeviceSettingsController(IntercomSettings newInterSettings, bool selectedOnly = true)
        {
            if (newInterSettings == null)
                return null;

            List<Intercom> interList = this.GetAffectedDeviceList(selectedOnly);

            if (interList.Count == 0)
                return null;

            // Three minutes per device, in milliseconds. For example, two affected devices give
            // 180000 × 2 = 360000 ms, which is six minutes.
            int estimatedTimePerIntercomMs = 180000;

            // в этом контроллере не нужны ReportsPerSecond, AllowCancel, CanPauseAndResume
            ThreadController ctrl = new ThreadController(
                new TimeSpan(0, 0, 0, 0, estimatedTimePerIntercomMs * interList.Count),
                new DoWorkEventHandler(
            (sender, eventArgs) =>
            {
                // необходимо взять i18n для нового потока
                System.Threading.Thread.CurrentThread.CurrentUICulture =
                System.Threading.Thread.CurrentThread.CurrentCulture = AppEnv.AppCulture;

                ThreadController.Context context = (ThreadController.Context)eventArgs.Argument;

                foreach (Intercom inter in interList)
                {
                    // Devices are updated one at a time on the worker thread. An exception from
                    // one ends the job, so the devices after it are not updated.
                    inter.UpdateDeviceSettings(newInterSettings, context);
                }
            }));

            return ctrl;
        }

        private List<Intercom> GetAffectedDeviceList(bool selectedOnly)
        {
            List<Intercom> interList = new List<Intercom>();

            // This reads the singleton's selection, not this object's, so the list holds just that
            // one device.
            if (selectedOnly)
                interList.Add(Instance.Selected);
            else
            {
                lock (this._intercomListLock)
                {
                    foreach (Intercom i in this._intercomList)
                    {
                        interList.Add(i);
                    }
                }
            }

            return interList;
        }


        public List<SearchRecordRequest> GetSDCardRecordSearchRequests(
            List<TimeSpanBound> intervals, List<string> interNames,
            out Dictionary<IAMCamera, DateTime> interTimes)
        {
            try
            {
                // The out dictionary is assigned before any early return, so callers always
                // receive a dictionary, even when the method returns null.
                interTimes = new Dictionary<IAMCamera,DateTime>();

                if (intervals == null || interNames == null) return null;
                if (intervals.Count == 0 || interNames.Count == 0) return null;

                List<SearchRecordRequest> result = new List<SearchRecordRequest>();
                Dictionary<string, IAMCamera> interDic = new Dictionary<string, IAMCamera>();

                for (int i = 0; i < interNames.Count; i++)
                {
                    Intercom inter = this.GetByName(interNames[i]);

                    if (inter != null)
                    {
                        // A camera qualifies only when it exists, its IsZenrorelEnabled is false
                        // and its model is neither of the two listed names.
                        if (inter.Camera != null && !inter.Camera.IsZenrorelEnabled
                            && inter.Camera.CamModel  != "DS03M(P)" && inter.Camera.CamModel != "S03M") // плюсик потом добавят, так что пока без разницы, откуда
                        {
                            DateTime interTime = DateTime.MinValue;
                            try
                            {
                                // A camera whose clock cannot be read keeps DateTime.MinValue and
                                // is skipped by the next check.
                                interTime = inter.Camera.GetDateTime();
                            }

                            catch { ;}

                            if (interTime == DateTime.MinValue) continue;

                            // вычитаем пять секунд, чтобы с запасом захватить запись
                            interTimes.Add(inter.Camera, interTime.AddSeconds(-5));
                            
                            // Names are dictionary keys. The same name appearing twice in
                            // interNames makes Add throw, and that exception is rethrown wrapped
                            // by the catch below.
                            interDic.Add(inter.Settings.Name, inter.Camera);
                        }
                    }
                }

                if (interDic.Count == 0) return null;
 
                // Requests come out as every video search first, interval by interval, then every
                // snapshot search. For example, 2 intervals and 3 cameras give 6 video requests
                // followed by 6 snapshot requests.
                foreach (TimeSpanBound bound in intervals)
                {
                    foreach (KeyValuePair<string, IAMCamera> pair in interDic)
                    {
                        result.Add(new SearchRecordRequest(pair.Value, bound,
                            StorageType.SDCard, pair.Key + " (" + Messages.Video + ")"));
                    }
                }

                foreach (TimeSpanBound bound in intervals)
                {
                    foreach (KeyValuePair<string, IAMCamera> pair in interDic)
                    {
                        result.Add(new SearchRecordRequest(pair.Value, bound,
                            StorageType.StorageOnDeviceSnapShot, pair.Key + " (" + Messages.Snapshots + ")"));
                    }
                }

                return result;
            }

            catch (Exception ex)
            {
                // Any failure, including a duplicate name, is rethrown wrapped with a
                // manager-specific message.
                throw new Exception(
                    ErrorMessages.IntercomManagerGetSDCardRecordSearchRequestsError, ex);
            }
        }

        public void OpenDoorAsync(Intercom inter, int contactNum, 
            Form callerForm = null, ThreadController.JobFinishedHandler jobFinishedCallback = null)
        {
            try
            {
                // The caller's callback runs first on completion. Only a failed result then stops
                // the door sound and shows an error box.
                inter.OpenDoorAsync(contactNum, new ThreadController.JobFinishedHandler(
                    (ThreadController.Context sndr, ThreadController.JobFinishedArgs args) =>
                    {
                        if (jobFinishedCallback != null) jobFinishedCallback(sndr, args);

                        if (!args.Success)
                        {
                            this.AudioPlayer.TryInterrupt(inter.Settings.Name, true);

                            IOutputContactProgram[] progs = inter.GetOutputContactProgramList();
                            // The contact's program decides whether the message speaks of closing
                            // or opening, and contactNum indexes the program array directly.
                            string messageFormat = progs[contactNum].Closure 
                                ? Peldatro.Camera.Messages.FailedToCloseOutputContact : Peldatro.Camera.Messages.FailedToOpenOutputContact;
                            // The message uses a one-based contact number. For example, contactNum
                            // 0 is shown as contact 1.
                            string message = String.Format(messageFormat, contactNum + 1, inter.Settings.Name);

                            if (args.Error != null) ExceptionManager.Publish(args.Error);
                            MsgBox.Show(callerForm, message, MsgBoxLevel.Error, null, MessageBoxButtons.OK, args.Error);
                        }
                    }));


                // The door sound starts as soon as the request is issued, without waiting for the
                // result. It is keyed by the device name, so the failure path can stop this
                // device's sound.
                this.AudioPlayer.TryInterrupt(inter.Settings.Name, true);

                if (MainSettingsForm.Instance.AppSettings.PlayOpenSound)
                {
                    AudioPlayer.StartPlaying(
                        MainSettingsForm.Instance.AppSettings.OpenSoundFile,
                        MainSettingsForm.Instance.AppSettings.OpenSoudDuration, inter.Settings.Name);
                }
            }

            catch (Exception er)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.OpenPressedError, er));
            }
        }

        public void Publish(BaseEvent evt)
        {
            // Events are forwarded to the list form, which shows or removes them on its panels.
            if (this.IntercomListForm != null) this.IntercomListForm.Publish(evt);
        }

        public void Unpublish(BaseEvent evt, bool reorderPanels = true)
        {
            // reorderPanels is passed through to the list form unchanged.
            if (this.IntercomListForm != null) this.IntercomListForm.Unpublish(evt, reorderPanels);
        }

        public void Dispose()
        {
            try
            {
                this.CanSelect = false;

                // All devices are disposed under the lock before the list is cleared. After this,
                // lookups and selection find nothing.
                lock (this._intercomListLock) 
                    foreach (Intercom inter in _intercomList) inter.Dispose();
                _intercomList.Clear();

                // IsShutDown is set before Close, so the form can tell a real shutdown apart from
                // an ordinary close.
                this.IntercomListForm.IsShutDown = true;
                this.IntercomListForm.Close();
                this.IntercomListForm.Dispose();

                // The audio player is disposed last, after the list form. Any failure along the
                // way is published, and the steps after the failing one are skipped.
                Instance.AudioPlayer.Dispose();
            }

            catch (Exception er)
            {
                ExceptionManager.Publish(new Exception(ErrorMessages.IntercomManagerDisposeError, er));
            }
        }
    }
}
