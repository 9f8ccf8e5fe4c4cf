/*
 * Main window that lists devices found by a background search and runs commands on the selected
 * one. OnLoad subscribes to the SharedConfig device list and starts a CamsBackgroundSearch that
 * feeds that list. List events come from search threads and reach the UI thread through
 * InvokeOnForm, where UpdateNodeItem adds, refreshes or removes the row whose Tag is the
 * DeviceNode. Reboot and reset to defaults run on a Task, one at a time; the operation field gates
 * menu items and closing. OnFormClosed unsubscribes, stops the search and logger, then disposes
 * the shared config.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using log4net;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.CamSearch;
using Peldatro.NetworkDeviceInfo;

namespace ElbeTo
{
    /// <summary>
    /// Главное окно: список устройств, найденных фоновым поиском, операции с выбранным устройством,
    /// журналы и настройки программы.
    /// </summary>
    public partial class MainForm : Form
    {
        /// <summary>
        /// Class-wide log4net logger; in this class only ApplyShortKeys writes to it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Created in OnLoad, and disposed and set to null in OnFormClosed. It is also handed to
        /// the firmware upgrade window and given new subnets after the settings dialog.
        /// </summary>
        private CamsBackgroundSearch searcher;
        /// <summary>
        /// Stays null if its construction in OnLoad throws, which is why OnFormClosed checks it
        /// before disposing.
        /// </summary>
        private EventLogger.Logger eventLogger;

        /// <summary>Отмена выполняемой операции с устройством.</summary>
        private CancellationTokenSource operationCancel;
        /// <summary>
        /// The latest reboot or reset task, null until the first one starts. While it is not
        /// completed, RunOperation refuses a new operation, UpdateOperationItems disables the
        /// device commands and OnFormClosing asks for confirmation.
        /// </summary>
        private Task operation;

        public MainForm()
        {
            // This must run first, because ApplyShortKeys and InitNotifyIcon use the menu items
            // and the tray context menu it creates.
            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;
            Text = OEMResources.Items.ShortProductName;
            Peldatro.ApplicationEnviroment.ApplicationEnviroment.MainFormHandle = Handle;

            ApplyShortKeys();
            // InitNotifyIcon copies Icon and Text onto the tray icon, so it has to run after both
            // are set above.
            InitNotifyIcon();
        }

        #region Запуск и завершение

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // If the event log database cannot be opened or the cleaner cannot start, the error is
            // published and the window still loads.
            try
            {
                eventLogger = new EventLogger.Logger(ConstantApp.SysLogDB);
                LogCleaner.LogCleaner.instance.Start(ConstantApp.SysLogDB);
            }
            catch (Exception exc)
            {
                ExceptionManager.Publish(exc);
            }

            SharedConfig config = SharedConfig.Instance;
            // The handlers are attached before the search starts, so nodes added from its first
            // results are not missed.
            config.Devices.DeviceNodeAdded += Devices_DeviceNodeAdded;
            config.Devices.DeviceNodeChanged += Devices_DeviceNodeChanged;
            config.Devices.DevicesCleaned += Devices_DevicesCleaned;

            searcher = CreateSearcher(config);
            searcher.StartBackgroundSearch();

            UpdateStatus();
        }

        /// <summary>
        /// Фоновый поиск, питающий список устройств (политика добавления программы).
        /// </summary>
        internal static CamsBackgroundSearch CreateSearcher(SharedConfig config)
        {
            CamsBackgroundSearch backgroundSearch = new CamsBackgroundSearch(config.SearchSubnets.ToArray(), !config.IsSubnetFilteringDisabled,
                                                                             new IPSearcherDeviceAddingPolicy());
            // Search results go to the shared device list, not to the form directly.
            backgroundSearch.DeviceFound += config.Devices.DeviceFinded;
            backgroundSearch.DeviceRemoved += config.Devices.DeviceLost;
            backgroundSearch.DeviceUpdated += config.Devices.DeviceUpdated;
            return backgroundSearch;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a running reboot or reset is guarded here. Any answer but Yes keeps the window
            // open. Yes requests cancellation and lets the window close without waiting for the
            // task.
            if (operation != null && !operation.IsCompleted)
            {
                if (MessageBox.Show(this, Messages.OperationInterruptionConfirm, Messages.OperationInterruption,
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    e.Cancel = true;
                    return;
                }
                operationCancel.Cancel();
            }

            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            SharedConfig config = SharedConfig.Instance;
            // The handlers are detached from the singleton list first, so it stops calling into
            // this form while everything else is torn down.
            config.Devices.DeviceNodeAdded -= Devices_DeviceNodeAdded;
            config.Devices.DeviceNodeChanged -= Devices_DeviceNodeChanged;
            config.Devices.DevicesCleaned -= Devices_DevicesCleaned;

            if (searcher != null)
            {
                // The search is stopped before it is disposed, and the field is cleared so the
                // form holds no reference to it afterwards.
                searcher.StopBackgroundSearch();
                searcher.Dispose();
                searcher = null;
            }

            LogCleaner.LogCleaner.instance.Stop();
            if (eventLogger != null)
            {
                eventLogger.Dispose();
                eventLogger = null;
            }

            // The tray icon belongs to SharedConfig, so it is hidden explicitly before the shared
            // config is disposed.
            config.NotifyIcon.Visible = false;

            // сохранение настроек
            config.Dispose();

            base.OnFormClosed(e);
        }

        #endregion

        #region Значок в области уведомлений

        private void InitNotifyIcon()
        {
            // The form's icon, title and cmsNotifyIcon menu are reused for the tray icon. A
            // double-click on the icon and a restore request from SingleInstance both lead to
            // ShowFromTray.
            NotifyIcon notifyIcon = SharedConfig.Instance.NotifyIcon;
            notifyIcon.Icon = Icon;
            notifyIcon.Text = Text;
            notifyIcon.ContextMenuStrip = cmsNotifyIcon;
            notifyIcon.DoubleClick += (s, e) => ShowFromTray();
            notifyIcon.Visible = true;
            Peldatro.SingleInstance.ApplicationRestored = ShowFromTray;
        }

        /// <summary>Окно возвращается из области уведомлений: под Mono Show() сначала снова сворачивает его, и OnResize не прячет его при этом.</summary>
        private bool restoring;

        private void ShowFromTray()
        {
            // restoring stays true across Show and the state change. OnResize may fire while the
            // window is still minimized, and this flag stops it from hiding the window again.
            restoring = true;
            Show();
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
            Activate();
            restoring = false;
        }

        /// <summary>
        /// The window is hidden only while the tray icon is visible, so a minimized window can
        /// always be brought back from the icon.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // свёрнутое окно уходит в область уведомлений
            if (WindowState == FormWindowState.Minimized && SharedConfig.Instance.NotifyIcon.Visible && !restoring)
                Hide();
        }

        #endregion

        #region Список устройств

        private void Devices_DeviceNodeAdded(DeviceNode deviceNode)
        {
            // Added and changed nodes take the same path, because UpdateNodeItem finds or creates
            // the row itself; oldDeviceInfo is not needed.
            InvokeOnForm(() => UpdateNodeItem(deviceNode));
        }

        private void Devices_DeviceNodeChanged(DeviceInfo oldDeviceInfo, DeviceNode deviceNode)
        {
            InvokeOnForm(() => UpdateNodeItem(deviceNode));
        }

        private void Devices_DevicesCleaned()
        {
            InvokeOnForm(() =>
            {
                // The rows are cleared and the count is refreshed together, so the status label
                // matches the empty list.
                lvDevices.Items.Clear();
                UpdateStatus();
            });
        }

        /// <summary>События списка приходят из потоков поиска при захваченном списке: в окно - асинхронно.</summary>
        private void InvokeOnForm(Action action)
        {
            // Events can arrive after closing or before the handle exists, and BeginInvoke needs a
            // handle, so such updates are dropped. Invoke would instead block the search thread
            // until the UI thread ran the update.
            if (IsDisposed || !IsHandleCreated)
                return;

            try
            {
                // The catch covers the case where the window closes between the check above and
                // this call.
                BeginInvoke(action);
            }
            catch (InvalidOperationException) { } // окно уже закрыто
        }

        /// <summary>
        /// Строка устройства: добавляется, обновляется; устройство, все интерфейсы которого потеряны,
        /// из списка убирается (вернётся, когда поиск найдёт его снова).
        /// </summary>
        internal void UpdateNodeItem(DeviceNode deviceNode)
        {
            // Rows are matched by reference to the DeviceNode stored in Tag, so each node has at
            // most one row; finding it scans all rows.
            ListViewItem item = lvDevices.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Tag == deviceNode);
            // A node with no interfaces counts as lost. For example, with DeviceInfoTotal 2 the
            // row stays as long as index 0 or index 1 is not lost.
            bool allLost = deviceNode.DeviceInfoTotal == 0 ||
                           Enumerable.Range(0, deviceNode.DeviceInfoTotal).All(i => deviceNode.IsDeviceInfoLost(i));

            if (allLost)
            {
                if (item != null)
                    lvDevices.Items.Remove(item);
            }
            else
            {
                if (item == null)
                {
                    item = new ListViewItem { Tag = deviceNode };
                    // The loop starts at 1 because a new ListViewItem already has one subitem for
                    // the first column. Afterwards there is one subitem per column, so
                    // SubItems[column.Index] below is valid.
                    for (int i = 1; i < lvDevices.Columns.Count; i++)
                        item.SubItems.Add("");
                    lvDevices.Items.Add(item);
                }

                item.SubItems[chModel.Index].Text = deviceNode.Model;
                item.SubItems[chName.Index].Text = deviceNode.Name;
                item.SubItems[chFirmware.Index].Text = deviceNode.FirmwareVersion;
                item.SubItems[chIP.Index].Text = Line(deviceNode.IPAddressPresent);
                item.SubItems[chMac.Index].Text = Line(deviceNode.MacAddressPresent);
                item.SubItems[chPort.Index].Text = Line(deviceNode.DataPortPresent);
                item.SubItems[chSeries.Index].Text = deviceNode.Series.ToString();
                // The row is greyed whenever the first interface is lost, even if another
                // interface is still present.
                item.ForeColor = deviceNode.IsDeviceInfoLost(0) ? SystemColors.GrayText : SystemColors.WindowText;
            }

            UpdateStatus();
        }

        private static string Line(string multiLine)
        {
            // The present values hold one line per interface. For example, two ports on two lines
            // become "p1; p2" in a single cell.
            return multiLine.Replace(Environment.NewLine, "; ");
        }

        private void UpdateStatus()
        {
            tsslDevices.Text = string.Format(Messages.DevicesFound, lvDevices.Items.Count);
        }

        private DeviceNode SelectedNode
        {
            // MultiSelect is off, so the first selected item is the only one; the result is null
            // when nothing is selected.
            get { return lvDevices.SelectedItems.Count > 0 ? (DeviceNode)lvDevices.SelectedItems[0].Tag : null; }
        }

        /// <summary>Адрес, по которому устройство сейчас доступно (первый не потерянный интерфейс).</summary>
        private static string PresentIPAddress(DeviceNode deviceNode)
        {
            // The result is null when GetDeviceInfo(false, true) yields nothing, and then
            // RunOperation does nothing.
            DeviceInfo info = deviceNode.GetDeviceInfo(false, true).FirstOrDefault();
            return info != null ? info.IPAddress : null;
        }

        private void lvDevices_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateOperationItems();
        }

        private void UpdateOperationItems()
        {
            // Device commands need a selected device and no running operation. This runs on
            // selection change, when an operation starts and, through ContinueWith, when it ends.
            bool enabled = SelectedNode != null && (operation == null || operation.IsCompleted);
            foreach (ToolStripItem item in new ToolStripItem[] { tsmiOpenIE, tsmiReboot, tsmiSetDefault, tsmiFirmwareUpgrade, tsmiNetworkSettings,
                                                                 cmiOpenIE, cmiReboot, cmiSetDefault, cmiFirmwareUpgrade, cmiNetworkSettings })
                item.Enabled = enabled;
        }

        #endregion

        #region Пункты меню

        /// <summary>Горячие клавиши пунктов меню из настроек.</summary>
        private void ApplyShortKeys()
        {
            // Only these five items take shortcuts from the settings; an item with no entry keeps
            // the keys it already has.
            foreach (ToolStripMenuItem item in new[] { tsmiExit, tsmiOpenIE, tsmiAppConfiguration, tsmiEventsJournal, tsmiErrorsJournal })
            {
                ShortKeyItem keyItem = SharedConfig.Instance.GetShortKeyByName(item.Name);
                if (keyItem == null)
                    continue;

                try
                {
                    // ShortcutKeys rejects combinations not allowed for a menu item. Catching that
                    // exception means one bad setting only clears that item's shortcut.
                    item.ShortcutKeys = keyItem.Keys;
                }
                catch (System.ComponentModel.InvalidEnumArgumentException exc)
                {
                    // сочетание, недопустимое для пункта меню
                    log.Warn(exc.Message);
                    item.ShortcutKeys = Keys.None;
                }
            }
        }

        private void tsmiExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tsmiOpenIE_Click(object sender, EventArgs e)
        {
            DeviceNode node = SelectedNode;
            // This handler is also reached by double-clicking the list and from the context menu.
            // A double-click with nothing selected does nothing.
            if (node != null)
                SharedConfig.Instance.OpenDeviceWeb(node);
        }

        private void tsmiAppConfiguration_Click(object sender, EventArgs e)
        {
            SharedConfig config = SharedConfig.Instance;
            // Only after OK are the shortcuts reapplied and the running search given the new
            // subnet list.
            if (config.ShowAppConfig(this) == DialogResult.OK)
            {
                ApplyShortKeys();
                searcher.UpdateSubnets(config.SearchSubnets.ToArray(), config.IsSubnetFilteringDisabled);
            }
        }

        private void tsmiEventsJournal_Click(object sender, EventArgs e)
        {
            SharedConfig.Instance.ShowEventJournal();
        }

        private void tsmiErrorsJournal_Click(object sender, EventArgs e)
        {
            SharedConfig.Instance.ShowErrorJournal();
        }

        private void tsmiNetworkSettings_Click(object sender, EventArgs e)
        {
            DeviceNode node = SelectedNode;
            if (node == null)
                return;

            // The dialog is modal, and the form is disposed when it closes.
            using (NetworkSettingsForm form = new NetworkSettingsForm(node))
                form.ShowDialog(this);
        }

        private void tsmiReboot_Click(object sender, EventArgs e)
        {
            RunOperation(DeviceOperation.Reboot);
        }

        private void tsmiSetDefault_Click(object sender, EventArgs e)
        {
            RunOperation(DeviceOperation.SetDefaultSettings);
        }

        private void tsmiFirmwareUpgrade_Click(object sender, EventArgs e)
        {
            RunOperation(DeviceOperation.FirmwareUpgrade);
        }

        private void tsmiShow_Click(object sender, EventArgs e)
        {
            ShowFromTray();
        }

        #endregion

        #region Операции с устройством

        private void RunOperation(DeviceOperation deviceOperation)
        {
            DeviceNode node = SelectedNode;
            string ipAddress = node != null ? PresentIPAddress(node) : null;
            // Nothing happens without a reachable address, or while an earlier reboot or reset is
            // still running.
            if (ipAddress == null || (operation != null && !operation.IsCompleted))
                return;

            if (deviceOperation == DeviceOperation.FirmwareUpgrade)
            {
                // обновление ПО ведёт своё окно (выбор файлов, ход операции, поиск после перезагрузки)
                using (UpdateFirmwareForm form = new UpdateFirmwareForm())
                    form.ShowDialog(this, node, searcher);
                // Firmware upgrade never sets operation. Its dialog is modal, so this window takes
                // no input until it closes.
                return;
            }

            string operationName = deviceOperation == DeviceOperation.Reboot ? Messages.Reboot : Messages.SetDefaultSettings;
            // The confirmation text is built from the operation name, the device model and the
            // address the command will use.
            DialogResult answer = MessageBox.Show(this, string.Format(Messages.OperationConfirm, operationName, node.Model, ipAddress),
                                                  Messages.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (answer != DialogResult.Yes)
                return;

            // при сбросе настроек сетевые настройки устройства сохраняются, чтобы оно осталось доступным по прежнему адресу
            bool saveNetworkSettings = true;

            // учётные данные, заданные для устройства (окно обновления ПО), иначе - по умолчанию
            var conString = DeviceFinderByMac.CreateConString(node, ipAddress);
            // An empty or null login means no stored credentials, so both the login and the
            // password are replaced with the defaults.
            if (string.IsNullOrEmpty(conString.login))
            {
                conString.login = ConstantApp.DefaultLogin;
                conString.password = ConstantApp.DefaultPassword;
            }
            // The camera object is created on the UI thread, and the task's finally block disposes
            // it whether the operation succeeds or throws.
            IAMCamera device = CamManager.CreateCam(node.Series, conString, node.Model);
            // A new source is created for each operation; OnFormClosing cancels the latest one.
            operationCancel = new CancellationTokenSource();
            CancellationToken token = operationCancel.Token;
            // The worker thread calls state, which posts each status-label update to the form
            // through InvokeOnForm.
            StateCallback state = text => InvokeOnForm(() => tsslState.Text = text);

            operation = Task.Run(() =>
            {
                try
                {
                    if (deviceOperation == DeviceOperation.Reboot)
                        RebootOperation.Execute(device, token, state);
                    else
                    {
                        // When the reset returns new device info, it goes into the shared list
                        // through the same DeviceUpdated handler the search uses, so the row
                        // refreshes. Null leaves the list untouched.
                        DeviceInfo newDeviceInfo = SetDefaultOperation.Execute(device, saveNetworkSettings, token, state);
                        if (newDeviceInfo != null)
                            SharedConfig.Instance.Devices.DeviceUpdated(this, newDeviceInfo);
                    }
                }
                catch (Exception exc)
                {
                    // Exceptions are published and shown in the status bar instead of being left
                    // on the task.
                    ExceptionManager.Publish(exc);
                    state(Messages.Msg_OperationFailure);
                }
                finally
                {
                    device.Dispose();
                }
            });
            // Once the task ends, in any state, the menu items are re-enabled on the UI thread.
            operation.ContinueWith(t => InvokeOnForm(UpdateOperationItems));
            // operation is now running, so this call disables the device commands until the
            // continuation above re-enables them.
            UpdateOperationItems();
        }

        #endregion
    }
}
