/*
 * Drives the firmware upgrade of one networked device. ShowDialog loads the node's IP addresses;
 * Load fills default credentials and selects the first address, whose change handler builds the
 * camera object and subscribes to its status and error events. The user checks credentials and
 * chooses firmware files in the grid, and Start runs UpdateFirmware on a pool task. That task
 * uploads the files in grid order, reboots and reconnects, applies default settings and, when
 * cbIpHold is checked, restores the saved network settings. Worker and camera callbacks share
 * flags and two ManualResetEventSlim signals, touch the UI only through syncContext.Send, and
 * SetControlsEnabled rebuilds every control state from those flags.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Peldatro;
using Peldatro.CamManager;
using Peldatro.CamSearch;
using Peldatro.NetworkDeviceInfo;
using log4net;
using Peldatro.Camera;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Net.NetworkInformation;
using Peldatro.ApplicationLog;
using Peldatro.BSeries;
using VideoSource;
using System.Linq;
using System.Drawing;
using Peldatro.ApplicationEnviroment;

namespace ElbeTo {
    public partial class UpdateFirmwareForm : Form {

        #region Constructors

        /// <summary>
        /// Sets the culture before InitializeComponent so that ComponentResourceManager loads texts
        /// for the application culture. It also keeps the designer colour of lbEnterLoginPassword
        /// (Blue) as the normal colour that the blink timer alternates against.
        /// </summary>
        public UpdateFirmwareForm() {
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.AppCulture;
            InitializeComponent();
            lbCheckForeColor = lbEnterLoginPassword.ForeColor;
        }

        #endregion

        #region Internal and Private Methods

        /// <summary>
        /// Callers must use this overload and not plain ShowDialog, because it captures the UI
        /// SynchronizationContext that every later Send depends on. Ethernet addresses are inserted
        /// at index 0 and all others are appended, so Load's SelectedIndex = 0 picks an Ethernet
        /// address first. Example: a Wi-Fi address A followed by an Ethernet address B gives the
        /// items [B, A].
        /// </summary>
        public DialogResult ShowDialog(IWin32Window owner, DeviceNode deviceNode, CamsBackgroundSearch searcher = null) {
            syncContext = SynchronizationContext.Current;
            // The token comes from the form's single token source, so the Cancel call in
            // FormClosing reaches every Wait that uses it.
            updateFirmwareWaitCancelToken = updateFirmwareWaitTokenSource.Token;
            errorMessageText = "";

            this.deviceNode = deviceNode;
            this.searcher = searcher;

            var deviceInfoList = deviceNode.GetDeviceInfo(false, true);

            foreach (DeviceInfo deviceInfo in deviceInfoList) {
                if (deviceInfo.MainNetworkInterfaceType == ConnectionType.Ethernet) {
                    cbIPAddress.Items.Insert(0, deviceInfo.IPAddress);
                } else {
                    cbIPAddress.Items.Add(deviceInfo.IPAddress);
                }
            }

            // The blink starts before the dialog opens; tbLogin_EnabledChanged later stops or
            // restarts it as the credential fields are locked and unlocked.
            tmCheckBlink.Start();
            return ShowDialog(owner);
        }

        /// <summary>
        /// The order matters here. Defaults must exist before the text boxes are filled. Once both
        /// texts equal the defaults, SetControlsEnabled ticks cbDefault, and
        /// cbDefault_CheckedChanged copies the defaults into deviceNode.Login and Password, which
        /// CreateDevice prefers. Setting SelectedIndex last fires cbIPAddress_SelectedIndexChanged,
        /// which creates the device. At least one address must be present.
        /// </summary>
        private void UpdateFirmwareForm_Load(object sender, EventArgs e) {
            FillDefaultParamsValues();

            tbLogin.Text = defaultLogin;
            tbPassword.Text = defaultPassword;

            SetControlsEnabled();

            cbIPAddress.SelectedIndex = 0;
        }

        /// <summary>
        /// btExit is disabled only while isUploadInProgress is set, so the form refuses to close
        /// during a file upload. At other times of the upgrade the user must confirm. Closing
        /// cancels the shared token, so a blocked worker Wait throws OperationCanceledException and
        /// ends quietly, and the device is then disposed.
        /// </summary>
        private void UpdateFirmwareForm_FormClosing(object sender, FormClosingEventArgs e) {
            if (!btExit.Enabled) {
                MessageBox.Show(Messages.Msg_UpdateFirnwareFormCloseBan,
                    Messages.OperationInterruption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                e.Cancel = true;
            } else {
                if (isFirmwareUpgradeInProgress) {
                    if (MessageBox.Show(Messages.OperationInterruptionConfirm,
                        Messages.OperationInterruption, MessageBoxButtons.YesNo, MessageBoxIcon.Question)
                        == DialogResult.No) {
                        e.Cancel = true;
                        return;
                    }
                }

                updateFirmwareWaitTokenSource.Cancel();
                DisposeDevice();
            }            
        }

        /// <summary>
        /// At Load the device field is still null, because CreateDevice runs later from the address
        /// change. So this usually builds a temporary camera for the first listed address, with
        /// that address's data and web ports. An empty list gives ip "" and both ports 0. Any
        /// failure is swallowed, and empty results fall back to the ConstantApp values.
        /// </summary>
        private void FillDefaultParamsValues() {
            defaultLogin = defaultPassword = "";

            try {
                if (device != null) {
                    FillDefaultParamsValuesFromDevice(device);
                } else {
                    string deviceIp = cbIPAddress.Items != null && cbIPAddress.Items.Count > 0 ? (string)cbIPAddress.Items[0] : "";

                    ConString conString = new ConString() {
                        ip = deviceIp,
                        port = !string.IsNullOrEmpty(deviceIp) ? (ushort)(deviceNode[deviceIp].DataPort) : (ushort)0,
                        HttpPort = !string.IsNullOrEmpty(deviceIp) ? (ushort)(deviceNode[deviceIp].WebPort) : (ushort)0,
                    };

                    // The temporary camera is used only to read the default connection options and
                    // the support flag, and the using block disposes it straight away.
                    using (IAMCamera dev = CamManager.CreateCam(deviceNode.Series, conString, deviceNode.Model)) {
                        FillDefaultParamsValuesFromDevice(dev);
                    }
                }
            }
            catch {;}

            if (string.IsNullOrEmpty(defaultLogin)) {
                defaultLogin = ConstantApp.DefaultLogin;
            }

            if (string.IsNullOrEmpty(defaultPassword)) {
                defaultPassword = ConstantApp.DefaultPassword;
            }
        }

        /// <summary>
        /// Leaves the defaults untouched when the device reports no options or no default
        /// connection string; the caller then replaces the empty values. It also records whether
        /// the device supports default network settings, which gates cbIpHold.
        /// </summary>
        private void FillDefaultParamsValuesFromDevice(IAMCamera device) {
            IAMDefaultConnectOptions defaultConnectOptions = device.GetDefaultConnectOptions();
            if (defaultConnectOptions != null && defaultConnectOptions.DefaultConString != null) {
                defaultLogin = defaultConnectOptions.DefaultConString.login;
                defaultPassword = defaultConnectOptions.DefaultConString.password;
            }

            isDefaultNetworkSettingsSupported = device.IsDefaultNetworkSettingsSupported;
        }
        
        /// <summary>
        /// Credentials are chosen in this order: deviceNode values first, then the text boxes, then
        /// the defaults. Example: deviceNode.Login empty and tbLogin "x" gives login "x". Any
        /// previous camera is disposed first so that its event handlers are detached. When
        /// CamManager returns null, UpgradeDeviceCreateException is thrown, and
        /// cbIPAddress_SelectedIndexChanged publishes it.
        /// </summary>
        private void CreateDevice() {
            if (device != null) {
                DisposeDevice();
            }

            device = CamManager.CreateCam(deviceNode.Series, new ConString() {
                ip = cbIPAddress.Text,
                port = (ushort)(deviceNode[cbIPAddress.Text].DataPort),
                HttpPort = (ushort)(deviceNode[cbIPAddress.Text].WebPort),
                login = !string.IsNullOrEmpty(deviceNode.Login) ? deviceNode.Login : !string.IsNullOrEmpty(tbLogin.Text) ? tbLogin.Text : defaultLogin,
                password = !string.IsNullOrEmpty(deviceNode.Password) ? deviceNode.Password : !string.IsNullOrEmpty(tbPassword.Text) ? tbPassword.Text : defaultPassword
            }, deviceNode.Model);

            if (device == null) {
                throw new UpgradeDeviceCreateException(deviceNode.IPAddressPresent, deviceNode[cbIPAddress.Text].MacAddress, deviceNode.Series);
            }

            // Both handlers can run off the UI thread, so they reach controls only through
            // syncContext.
            device.CamStatusChanged += device_CamStatusChanged;
            device.AsyncCallException += device_AsyncCallException;
        }

        /// <summary>
        /// Handlers are detached before Dispose so that no status or error callback reaches the
        /// form during teardown, and exceptions from Dispose are ignored.
        /// </summary>
        private void DisposeDevice() {
            if (device != null) {
                device.AsyncCallException -= device_AsyncCallException;
                device.CamStatusChanged -= device_CamStatusChanged;

                try {
                    device.Dispose();
                }
                catch { ;}
            }
        }

        /// <summary>
        /// Keeps the shared connection state. On Connected it clears the error text, keeps the
        /// per-file message while an upload runs, fills in missing camera info, caches the network
        /// settings and the support flag once, and then releases deviceConnectEvent. Any other
        /// status resets the event, so the worker's next Wait blocks until a reconnection. Every
        /// path ends by refreshing the controls on the UI thread.
        /// </summary>
        private void device_CamStatusChanged(object sender, object status) {
            IAMCamera deviceSender = sender as IAMCamera;

            if (log.IsDebugEnabled) {
                log.DebugFormat(LogMessages.Log_DeviceStatusChanged, deviceSender.conString.ip, MACAddress.MacAddressToString(deviceSender.MacAddress, ":"), status);
            }

            // The status is stored before the event is set, so a worker released by
            // deviceConnectEvent reads the new value of deviceConStatus.
            deviceConStatus = (ConStatus)status;                

            switch ((ConStatus)status) {
                case ConStatus.Connected:

                errorMessageText = "";

                if (!isUploadInProgress) {
                    messageText = "";
                }

                // Failures of FillCamInfo are ignored; the firmware box is simply not filled in.
                if (deviceSender.FirmwareVersion == null || deviceSender.MacAddress == null) {
                    try {
                        deviceSender.FillCamInfo();
                    }
                    catch {;}
                }

                if (deviceSender.FirmwareVersion != null) {
                    syncContext.Send(x => {
                        tbCurrentFirmware.Text = deviceSender.FirmwareVersion.ToString();
                    }, null);
                }

                // The settings are fetched on the first connection, so they hold the values from
                // before the upgrade; SetNetworkConfig later writes them back when cbIpHold is
                // checked.
                if (networkConfig == null) {
                    try {
                        networkConfig = device.GetNetworkConfig();
                    }
                    catch {;}
                }

                if (!isDefaultNetworkSettingsSupported.HasValue) {
                    try {
                        isDefaultNetworkSettingsSupported = device.IsDefaultNetworkSettingsSupported;
                    }
                    catch {;}
                }

                deviceConnectEvent.Set();

                break;

                default:

                // Resetting here means a wait that starts after a drop stays blocked until the
                // next Connected status.
                deviceConnectEvent.Reset();

                if (!isUploadInProgress) {                    
                    messageText = Messages.Msg_DeviceConnection;
                }
                
                break;
            }

            syncContext.Send(x => SetControlsEnabled(), null);
        }

        /// <summary>
        /// Shows the exception message and, if present, its inner message. It then walks the
        /// inner-exception chain. Example: a wrapper whose inner exception is CameraAuthException
        /// matches on the second pass and unlocks the address and credential fields. Enabling
        /// tbLogin also restarts the blink. The event is set at the end so that a waiting worker
        /// resumes; deviceConStatus is unchanged, so the worker still sees the last status.
        /// </summary>
        private void device_AsyncCallException(IAMCamera sender, ExceptionDescription description) {
            syncContext.Send(x => {
                lblErrorMessage.Text = description.Exception.Message;
                if (description.Exception.InnerException != null) {
                   lblErrorMessage.Text += $"{Environment.NewLine} - {description.Exception.InnerException.Message}";
                }

                Exception ex = description.Exception;
                while (ex != null) {
                    if (ex is CameraConnectParamsInvalidException || ex is CameraAuthException || ex is CameraUnauthorizedResponseException) {
                        cbIPAddress.Enabled = tbPassword.Enabled = tbLogin.Enabled = cbDefault.Enabled = true;
                        break;
                    }

                    ex = ex.InnerException;
                }
            }, null);

            deviceConnectEvent.Set();
        }

        private void btExit_Click(object sender, EventArgs e) {
            Close();
        }

        /// <summary>
        /// Marks the check as done, which disables this button on the next SetControlsEnabled. It
        /// locks the credential fields, which stops the blink through tbLogin_EnabledChanged,
        /// writes the typed values into the camera's connection string and connects. An
        /// authentication error reported through device_AsyncCallException unlocks the fields
        /// again.
        /// </summary>
        private void btAuthenticationCheck_Click(object sender, EventArgs e) {
            try {
                isAuthenticationChecked = true;

                cbIPAddress.Enabled = tbPassword.Enabled = tbLogin.Enabled = cbDefault.Enabled = false;
                errorMessageText = "";

                if (device != null) {
                    device.conString.login = tbLogin.Text;
                    device.conString.password = tbPassword.Text;
                    CheckAuthentication();
                }
            }
            catch (Exception ex) {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// The upgrade flag is set before the task starts, so the SetControlsEnabled call in the
        /// finally block keeps the controls locked. The same call enables Exit again, because
        /// isUploadInProgress is still false at that point. The task is not awaited; UpdateFirmware
        /// handles its own exceptions.
        /// </summary>
        private void btStart_Click(object sender, EventArgs e) {
            try {
                btExit.Enabled = btStart.Enabled = btFirmwareFileAdd.Enabled = btFirmwareFileRemove.Enabled
                    = cbIpHold.Enabled = cbIPAddress.Enabled = tbLogin.Enabled = tbPassword.Enabled = cbDefault.Enabled = false;
                deviceNode.Login = tbLogin.Text;
                deviceNode.Password = tbPassword.Text;
                
                isFirmwareUpgradeInProgress = true;
                var task = Task.Factory.StartNew(() => UpdateFirmware());
            }
            catch (Exception ex) {
                ExceptionManager.Publish(ex);
            }
            finally {
                SetControlsEnabled();
            }
        }

        /// <summary>
        /// Connects with a 15-second timeout and no extra function. The outcome reaches the form
        /// through the camera's status and error events.
        /// </summary>
        private void CheckAuthentication() {
            device.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, new TimeSpan(0, 0, 15));
        }

        /// <summary>
        /// Runs on a pool thread and sets its culture so that Messages texts load in the
        /// application culture. Work happens only while the device is Connected. The steps are:
        /// cache the settings, upload all files, wait for reconnection, apply defaults, optionally
        /// restore the network settings, then report. Cancellation and thread aborts end it
        /// quietly, and the finally block always clears the upgrade flag and refreshes the
        /// controls.
        /// </summary>
        private void UpdateFirmware() {
            try {
                Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.AppCulture;
                string files = string.Join(";", dgvFirmwareFiles.Rows.Cast<DataGridViewRow>().Select(row => $"[{row.Tag}]"));

                messageText = "";

                if (device.status == ConStatus.Connected) {
                    isFirmwareUpgradeInProgress = true;
                    syncContext.Send(x => SetControlsEnabled(), null);

                    if (networkConfig == null) {
                        networkConfig = device.GetNetworkConfig();
                    }

                    isUploadInProgress = true;
                    syncContext.Send(x => SetControlsEnabled(), null);

                    if (log.IsDebugEnabled) {
                        log.DebugFormat(LogMessages.Log_FirmwareUpgradeBegin, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));
                    }

                    isDHCPOnAfterDefaultReset = networkConfig != null ? networkConfig.DefaultDHCPOn : false;

                    // A false result means no file was uploaded successfully; the message is set
                    // and the finally block still runs.
                    if (!UploadFirmware()) {
                        messageText = Messages.Msg_FirmwareUpgradeFailure;
                        return;
                    }

                    syncContext.Send(x => SetControlsEnabled(), null);

                    // After the form starts closing the token is cancelled, so the post-upload
                    // steps are skipped.
                    if (!updateFirmwareWaitCancelToken.IsCancellationRequested) {
                        messageText = Messages.Msg_DeviceConnection;
                        // Blocks until device_CamStatusChanged reports Connected or
                        // device_AsyncCallException fires, so the status is checked straight
                        // after.
                        deviceConnectEvent.Wait(updateFirmwareWaitCancelToken);
                          
                        if (deviceConStatus != ConStatus.Connected) {
                            messageText = Messages.Msg_FirmwareUpgradeFailure;
                            return;
                        }

                        SetDefaultSettings();

                        if (cbIpHold.Checked) {
                            // This check is repeated because SetDefaultSettings reboots the device
                            // and can return while it is disconnected.
                            if (deviceConStatus != ConStatus.Connected) {
                                messageText = Messages.Msg_FirmwareUpgradeFailure;
                                return;
                            }

                            SetNetworkConfig(networkConfig);
                        }
                    }

                    if (!updateFirmwareWaitCancelToken.IsCancellationRequested) {
                        if (deviceConStatus == ConStatus.Connected) {
                            messageText = Messages.Msg_FirmwareUpgradeSuccess;
                        } else {
                            // If the device is no longer connected, a search by MAC address
                            // decides between the success message and the not-available message.
                            bool isCheckSuccess = device.MacAddress != null && CheckDeviceAvailabilityByMac(device);
                            messageText = isCheckSuccess ? Messages.Msg_OperationSuccess : Messages.NotAwailableAfterOperation;
                        }

                        if (log.IsDebugEnabled) {
                            log.DebugFormat(LogMessages.Log_FirmwareUpgradeSuccess, networkConfig?.IP, MACAddress.MacAddressToString(device.MacAddress, ":"));
                        }
                    }                    
                }
            }
            catch (OperationCanceledException) {
                ;
            }
            catch (ThreadAbortException) {
                ;
            }
            catch (Exception ex) {
                ExceptionManager.Publish(ex);
            }
            finally {
                isFirmwareUpgradeInProgress = false;
                syncContext.Send(x => SetControlsEnabled(), null);
            }
        }

        /// <summary>
        /// Searches for the device by MAC address, waiting up to three reboot intervals. Example:
        /// RebootInterval 60 s gives 60000 * 3 = 180000 ms. A failed search is logged, and the
        /// method returns whether any device info was found.
        /// </summary>
        private bool CheckDeviceAvailabilityByMac(IAMCamera device) {
            int timeout = (int)device.RebootInterval.TotalMilliseconds * 3;
            DeviceInfo info = null;

            try {
                IAMDeviceFinder deviceFinder = new DeviceFinderOnMacAddress(device.MacAddress);
                info = deviceFinder.Find(default(CancellationToken), null, timeout);
            }
            catch {
                log.Error(new FindDeviceException(MACAddress.MacAddressToString(device.MacAddress, ":")));
            }

            return info != null;
        }

        /// <summary>
        /// Restores the cached network settings and routes the restorer's status texts to
        /// lblMessage. After a one-second pause, which ends early on cancel, it waits for the
        /// device to report Connected again; a cancelled token makes that Wait throw.
        /// </summary>
        private void SetNetworkConfig(IAMNetworkOptions networkConfig) {
            NetworkSettingsRestorer networkSettingsRestorer = new NetworkSettingsRestorer();
            try {
                networkSettingsRestorer.ShowMessage += text => messageText = text;
                networkSettingsRestorer.SetNetworkConfig(device, networkConfig, log, updateFirmwareWaitCancelToken, searcher);

                //#МБ.Примечание: Предполагается, что теоретически может и отсоединиться от сети камера. Но мы здесь ждем только сигнал: что камера на сети.
                updateFirmwareWaitCancelToken.WaitHandle.WaitOne(1000);
                deviceConnectEvent.Wait(updateFirmwareWaitCancelToken);
            }
            finally {
                networkSettingsRestorer = null;
            }
        }

        /// <summary>
        /// Applies defaults (cbIpHold.Checked is passed on), pauses one second, then reboots and
        /// reconnects if the device needs it. If the device is still not reachable after the wait,
        /// DeviceConnectRestorer tries to recover it. Every exception is handled here, so callers
        /// must check deviceConStatus afterwards instead of relying on an exception.
        /// </summary>
        private void SetDefaultSettings() {
            try {
                messageText = Messages.Msg_SetDefaultSettings;

                if (log.IsDebugEnabled) {
                    log.DebugFormat(LogMessages.Log_SetDeviceDefaultSettings, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));
                }

                device.SetDefaultParameter(cbIpHold.Checked, true);

                updateFirmwareWaitCancelToken.WaitHandle.WaitOne(1000);
                RebootDevice();
                ReconnectDevice();
                deviceConnectEvent.Wait(updateFirmwareWaitCancelToken);

                if (!device.IsAccessibleCamera(false)) {
                    DeviceConnectRestorer deviceConnectRestorer = new DeviceConnectRestorer(log);
                    deviceConnectRestorer.Restore(device, updateFirmwareWaitCancelToken, searcher);
                }

                deviceConnectEvent.Wait(updateFirmwareWaitCancelToken);
            }
            catch (OperationCanceledException) {
                ;
            }
            catch (ThreadAbortException) {
                ;
            }
            catch (Exception ex) {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Uploads the files in grid order, using the full path kept in each row's Tag. For each
        /// file it resets fileUploadEvent, starts the upload and waits for
        /// device_FileUploadFinished. An upload that fails on an unreachable device counts as
        /// successful if DeviceConnectRestorer recovers it. The loop stops at the first failure.
        /// The method returns true once any file has succeeded, then reboots and reconnects.
        /// </summary>
        private bool UploadFirmware() {
            bool uploadSuccess = false;

            try {
                device.FileUploadInProgress += device_FileUploadInProgress;
                device.FileUploadFinished += device_FileUploadFinished;

                if (log.IsDebugEnabled) {
                    log.DebugFormat(LogMessages.Log_FirmwareFilesUploadBegin, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));
                }

                var filesInfo = dgvFirmwareFiles.Rows.Cast<DataGridViewRow>().Select(row => (string)row.Tag).ToArray();
                foreach (var fwFile in filesInfo) {
                    // On a B900Cam, a path containing ".fm" anywhere, not only as the extension,
                    // that is not first in the list needs a reconnect and default settings before
                    // it is uploaded. Array.IndexOf returns the first position of that path.
                    if (fwFile.Contains(".fm") && Array.IndexOf(filesInfo, fwFile) > 0 && device is Peldatro.BSeries.B900Cam) {
                        if (!ReconnectAndSetDefaultSettings()) {
                            return false;
                        }
                    }

                    // The label shows the current file name, shortened to fit lblMessage, and the
                    // bar restarts from zero for each file.
                    syncContext.Send(x => {
                        messageText = GetFileShortName(fwFile, lblMessage);
                        pBar.Value = 0;
                    }, null);

                    AppEvents.OnAppEvent(new LogEvents.DeviceFirmwareUpgradeStartSuccessful(device, fwFile));

                    // The reset must come before the upload starts, or the signal left by the
                    // previous file would release the wait at once.
                    fileUploadEvent.Reset();
                    DateTime startUploadTime = DateTime.UtcNow;
                    device.UpdateFirmware(fwFile);
                    fileUploadEvent.Wait(updateFirmwareWaitCancelToken);

                    if (!isUploadSuccess && !device.IsAccessibleCamera(false)) {
                        DeviceConnectRestorer deviceConnectRestorer = new DeviceConnectRestorer(log);
                        isUploadSuccess = deviceConnectRestorer.Restore(device, updateFirmwareWaitCancelToken, searcher);
                    }

                    // Success accumulates: once any file succeeds, uploadSuccess stays true even
                    // if a later file fails and ends the loop.
                    uploadSuccess = uploadSuccess || isUploadSuccess;
                    if (isUploadSuccess) {
                        AppEvents.OnAppEvent(new LogEvents.DeviceFirmwareUpgradeFinishSuccessful(device, fwFile));
                    } else {
                        AppEvents.OnAppEvent(new LogEvents.DeviceFirmwareUpgradeFinishFailure(device, fwFile));
                    }

                    if (log.IsDebugEnabled) {
                        log.DebugFormat(LogMessages.Log_FirmwareFileUploadSuccess, fwFile, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"), isUploadSuccess, (DateTime.UtcNow - startUploadTime).ToString("c"));
                    }

                    if (!isUploadSuccess) {
                        break;
                    }
                }

                // Both calls act only when the device reports NeedReboot or NeedReconnect.
                RebootDevice();
                ReconnectDevice();

                return uploadSuccess;
            }
            finally {
                // The finally block detaches the upload handlers and clears the upload flag, so
                // the next SetControlsEnabled enables Exit and the grid again.
                device.FileUploadInProgress -= device_FileUploadInProgress;
                device.FileUploadFinished -= device_FileUploadFinished;

                syncContext.Send(x => pBar.Value = 0, null);
                isUploadInProgress = false;

                if (log.IsDebugEnabled) {
                    log.DebugFormat(LogMessages.Log_FirmwareFilesUploadEnd, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));
                }
            }
        }

        /// <summary>
        /// Reconnects only when the device reports it needs it, allowing five minutes. Errors are
        /// published or swallowed, so callers learn the result from deviceConStatus.
        /// </summary>
        private void ReconnectDevice() {
            if (device.NeedReconnect) {
                try {
                    messageText = Messages.Msg_DeviceConnection;

                    if (log.IsDebugEnabled) {
                        log.DebugFormat(LogMessages.Log_DeviceReconnect, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));
                    }

                    device.ConnectWithAdditionalFunction(ConnectAdditionalFunction.None, new TimeSpan(0, 5, 0));
                }
                catch (OperationCanceledException) {
                    ;
                }
                catch (ThreadAbortException) {
                    ;
                }
                catch (Exception ex) {
                    ExceptionManager.Publish(ex);
                }
            }
        }

        /// <summary>
        /// Reboots only when the device reports NeedReboot, passing a 30-second and a one-minute
        /// interval. Errors are published or swallowed rather than rethrown.
        /// </summary>
        private void RebootDevice() {
            if (device.NeedReboot) {
                try {
                    messageText = Messages.Msg_DeviceRebooting;

                    if (log.IsDebugEnabled) {
                        log.DebugFormat(LogMessages.Log_DeviceReboot, device.conString.ip, MACAddress.MacAddressToString(device.MacAddress, ":"));
                    }

                    device.Reboot(new TimeSpan(0, 0, 30), new TimeSpan(0, 1, 0), true, true);
                }
                catch (OperationCanceledException) {
                    ;
                }
                catch (ThreadAbortException) {
                    ;
                }
                catch (Exception ex) {
                    ExceptionManager.Publish(ex);
                }
            }
        }

        /// <summary>
        /// Used between firmware files on B900Cam: reconnect, wait, apply defaults, and check the
        /// connection after each stage. It returns false with the failure message when the device
        /// is not connected.
        /// </summary>
        private bool ReconnectAndSetDefaultSettings() {
            ReconnectDevice();
            deviceConnectEvent.Wait(updateFirmwareWaitCancelToken);

            if (deviceConStatus != ConStatus.Connected) {
                messageText = Messages.Msg_FirmwareUpgradeFailure;
                return false;
            }

            SetDefaultSettings();

            if (deviceConStatus != ConStatus.Connected) {
                messageText = Messages.Msg_FirmwareUpgradeFailure;
                return false;
            }

            return true;
        }

        /// <summary>
        /// ProgressBar.Value throws if percent lies outside pBar's Minimum and Maximum.
        /// </summary>
        private void device_FileUploadInProgress(IAMCamera sender, string path, int percent) {
            syncContext.Send(x => pBar.Value = percent, null);
        }

        /// <summary>
        /// The result is stored before the event is set, so the worker reads this file's status.
        /// The event is set inside Send, so the bar shows full before the worker moves on.
        /// </summary>
        private void device_FileUploadFinished(IAMCamera sender, string path, bool status) {
            isUploadSuccess = status;
            syncContext.Send(x => {
                pBar.Value = pBar.Maximum;
                fileUploadEvent.Set();
            }, null);
        }

        /// <summary>
        /// Works only while the device is connected. The dialog filter is built from the device's
        /// file types. Example: the types "A" with *.bin and "B" with *.fm give "A, B|*.bin;*.fm".
        /// Paths already in the grid are skipped. The last added row is selected; if nothing was
        /// added, newRowIndex stays 0 and the first row is selected.
        /// </summary>
        private void btFirmwareFileAdd_Click(object sender, EventArgs e) {
            try {
                if (device != null && device.status == ConStatus.Connected) {
                    FirmwareFileType[] firmwareFileTypes = device.GetFirmwareFileTypes();

                    if (firmwareFileTypes == null || firmwareFileTypes.Length == 0) {
                        MessageBox.Show(Messages.Msg_FirmwareUpdatingNotImplemented,
                            Messages.FirmwareUpdating, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }

                    string typeTitleList = "", fileTemplateList = "";
                    foreach (FirmwareFileType firmwareFileType in firmwareFileTypes) {
                        typeTitleList = (string.IsNullOrWhiteSpace(typeTitleList) ? "" : typeTitleList + ", ") + firmwareFileType.TypeTitle;
                        fileTemplateList = (string.IsNullOrWhiteSpace(fileTemplateList) ? "" : fileTemplateList + ";") + firmwareFileType.FileTemplate;
                    }

                    fileDialog.Filter = typeTitleList + "|" + fileTemplateList;

                    if (fileDialog.ShowDialog() == DialogResult.OK && fileDialog.FileNames.Length > 0) {
                        int newRowIndex = 0;

                        foreach (string fwFile in fileDialog.FileNames) {
                            //#МБ.Примечание: Проверить, не добавлялся ли такой файл.
                            if (!dgvFirmwareFiles.Rows.Cast<DataGridViewRow>().Any(dgvRow => ((string)dgvRow.Tag ?? (string)dgvRow.Cells[colFirmwareFileName.Name].Value) == fwFile)) {
                                newRowIndex = dgvFirmwareFiles.Rows.Add();
                                dgvFirmwareFiles.Rows[newRowIndex].Cells[colFirmwareFileName.Name].Value = fwFile;
                            }
                        }

                        //#МБ.Примечание: Установка фокуса.
                        if (dgvFirmwareFiles.Rows.Count > newRowIndex) {
                            dgvFirmwareFiles.Rows[newRowIndex].Selected = true;
                        }
                    }
                }

                SetControlsEnabled();
            }
            catch (Exception ex) {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// After a confirmed removal the same index stays selected, clamped to the last row.
        /// Example: removing index 2 of three rows leaves two rows, and Min(2, 1) selects index 1.
        /// </summary>
        private void btFirmwareFileRemove_Click(object sender, EventArgs e) {
            try {
                if (dgvFirmwareFiles.SelectedRows != null && dgvFirmwareFiles.SelectedRows.Count > 0 && MessageBox.Show(
                        Messages.AskFirmwareFileRemoveContinue, Messages.FirmwareFileRemove, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) {
                    int selectedRowIndex = dgvFirmwareFiles.SelectedRows[0].Index;

                    dgvFirmwareFiles.Rows.Remove(dgvFirmwareFiles.SelectedRows[0]);

                    if (dgvFirmwareFiles.Rows.Count > 0) {
                        dgvFirmwareFiles.Rows[Math.Min(selectedRowIndex, dgvFirmwareFiles.Rows.Count - 1)].Selected = true;
                    }
                }

                SetControlsEnabled();
            }
            catch (Exception ex) {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// The first time a row is formatted, the full path in the cell is moved into Tag, and the
        /// cell then shows the shortened form. From then on Tag is what the upload and the
        /// duplicate check read.
        /// </summary>
        private void dgvFirmwareFiles_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            if (e.RowIndex > -1) {
                DataGridView dgv = (DataGridView)sender;

                if (dgv.Rows[e.RowIndex].Tag == null) {
                    dgv.Rows[e.RowIndex].Tag = dgv.Rows[e.RowIndex].Cells[colFirmwareFileName.Name].Value;
                }

                dgv.Rows[e.RowIndex].Cells[colFirmwareFileName.Name].Value = GetFileShortName(e.RowIndex);
            }
        }

        /// <summary>
        /// Fits the path into the column width minus 46. When the path is too wide, every
        /// occurrence of the file name is removed, the last three characters are dropped, and
        /// "...\" plus the file name is appended. The base is then trimmed one character at a time
        /// until it fits or only three characters remain. Example: "C:\fw\long\img.bin" becomes
        /// "C:\fw\lo...\img.bin" on the first pass.
        /// </summary>
        private string GetFileShortName(int index) {
            string fileName = (string)dgvFirmwareFiles.Rows[index].Tag;

            if (!string.IsNullOrWhiteSpace(fileName)) {
                int columnWidth = colFirmwareFileName.Width - 46; //#Примечание: Ширина колонки минус ширина скролбара и немного для красоты.

                using (Graphics g = dgvFirmwareFiles.CreateGraphics()) {
                    int cellWidth = DataGridViewCell.MeasureTextWidth(g, fileName, dgvFirmwareFiles.DefaultCellStyle.Font, dgvFirmwareFiles.Rows[index].Cells[colFirmwareFileName.Name].Size.Height,
                        TextFormatFlags.Default);

                    if (cellWidth > columnWidth) {
                        string[] words = fileName.Split(new String[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);

                        if (words.Length > 1 && fileName.Length > 3) {
                            fileName = fileName.Replace(words[words.Length - 1], "");

                            string fileNameBase = fileName.Substring(0, fileName.Length - 3);

                            fileName = fileNameBase + "...\\" + words[words.Length - 1];
                            while (DataGridViewCell.MeasureTextWidth(g, fileName, dgvFirmwareFiles.DefaultCellStyle.Font, dgvFirmwareFiles.Rows[index].Cells[colFirmwareFileName.Name].Size.Height,
                                TextFormatFlags.Default) > columnWidth && fileNameBase.Length > 3) {
                                fileNameBase = fileNameBase.Substring(0, fileNameBase.Length - 1);
                                fileName = fileNameBase + "...\\" + words[words.Length - 1];
                            }
                        }
                    }
                }
            }

            return fileName;
        }

        /// <summary>
        /// Uses the same shortening steps as the grid version, but measures with
        /// Graphics.MeasureString against the full width of the given control.
        /// </summary>
        private string GetFileShortName(string fileName, Control control) {
            string resultName = fileName;

            if (!string.IsNullOrWhiteSpace(fileName)) {
                int controlWidth = control.Width;

                using (Graphics g = control.CreateGraphics()) {
                    float fileNameWidth = g.MeasureString(resultName, control.Font).Width;

                    if (fileNameWidth > controlWidth) {
                        string[] words = resultName.Split(new string[] { "\\" }, StringSplitOptions.RemoveEmptyEntries);

                        if (words.Length > 1 && resultName.Length > 3) {
                            resultName = resultName.Replace(words[words.Length - 1], "");

                            string fileNameBase = resultName.Substring(0, resultName.Length - 3);

                            resultName = fileNameBase + "...\\" + words[words.Length - 1];
                            while (g.MeasureString(resultName, control.Font).Width > controlWidth && fileNameBase.Length > 3) {
                                fileNameBase = fileNameBase.Substring(0, fileNameBase.Length - 1);
                                resultName = fileNameBase + "...\\" + words[words.Length - 1];
                            }
                        }
                    }
                }
            }

            return resultName;
        }

        /// <summary>
        /// While the box is enabled, editing it re-enables the check button. Text set while the box
        /// is disabled leaves the check marked as done.
        /// </summary>
        private void tbLogin_TextChanged(object sender, EventArgs e) {
            isAuthenticationChecked = !((TextBox)sender).Enabled;
            SetControlsEnabled();
        }

        /// <summary>
        /// Enabled restores the normal colour and restarts the blink. Disabled stops the timer and
        /// paints both labels in SystemColors.Control.
        /// </summary>
        private void tbLogin_EnabledChanged(object sender, EventArgs e) {
            if (((TextBox)sender).Enabled) {
                lbEnterLoginPassword.ForeColor = lbCheck.ForeColor = lbCheckForeColor;
                tmCheckBlink.Start();
            } else {
                tmCheckBlink.Stop();
                lbEnterLoginPassword.ForeColor = lbCheck.ForeColor = lbCheckAlternativeColor;
            }
        }

        /// <summary>
        /// Follows the same rule as tbLogin_TextChanged.
        /// </summary>
        private void tbPassword_TextChanged(object sender, EventArgs e) {
            isAuthenticationChecked = !((TextBox)sender).Enabled;
            SetControlsEnabled();
        }

        /// <summary>
        /// A new camera is built only when the selected address differs from the current device's
        /// address. The check stays marked as done only while the combo box is disabled.
        /// </summary>
        private void cbIPAddress_SelectedIndexChanged(object sender, EventArgs e) {
            if (device == null || device.conString.ip != cbIPAddress.Text) {
                try {
                    CreateDevice();
                }
                catch (ThreadAbortException) {
                    ;
                }
                catch (Exception ex) {
                    ExceptionManager.Publish(ex);
                }
            }

            isAuthenticationChecked = isAuthenticationChecked && !((ComboBox)sender).Enabled;
            SetControlsEnabled();
        }
       
        /// <summary>
        /// Also called directly from SetControlsEnabled. With fewer than two rows both buttons are
        /// off; otherwise the first row cannot move up and the last cannot move down. With no
        /// selected row the buttons keep their previous state.
        /// </summary>
        private void dgvFirmwareFiles_SelectionChanged(object sender, EventArgs e) {
            DataGridView dgvFirmwareFiles = (DataGridView)sender;

            if (dgvFirmwareFiles.Rows.Count < 2) {
                btUp.Enabled = btDown.Enabled = false;
            } else {
                if (dgvFirmwareFiles.SelectedRows.Count > 0) {
                    btUp.Enabled = (dgvFirmwareFiles.SelectedRows[0] != dgvFirmwareFiles.Rows[0]);
                    btDown.Enabled = (dgvFirmwareFiles.SelectedRows[0] != dgvFirmwareFiles.Rows[dgvFirmwareFiles.Rows.Count - 1]);
                }
            }
        }

        /// <summary>
        /// Inserting at index - 1 shifts the original row to index + 1, which is then removed.
        /// Example: index 2 puts the copy at 1, the original moves to 3, and RemoveAt(3) removes
        /// it.
        /// </summary>
        private void btUp_Click(object sender, EventArgs e) {
            if (dgvFirmwareFiles.SelectedRows != null && dgvFirmwareFiles.SelectedRows.Count > 0) {
                int index = dgvFirmwareFiles.SelectedRows[0].Index;
                dgvFirmwareFiles.Rows.InsertCopy(index, index - 1);
                dgvFirmwareFiles.Rows[index - 1].Selected = true;
                dgvFirmwareFiles.Rows.RemoveAt(index + 1);
            }
        }

        /// <summary>
        /// A copy of the row below is inserted at index, which shifts the selected row to index + 1
        /// and the old row below to index + 2, where it is removed. Example: index 0 removes row 2
        /// and ends with row 1 selected.
        /// </summary>
        private void btDown_Click(object sender, EventArgs e) {
            if (dgvFirmwareFiles.SelectedRows != null && dgvFirmwareFiles.SelectedRows.Count > 0) {
                int index = dgvFirmwareFiles.SelectedRows[0].Index;
                dgvFirmwareFiles.Rows.InsertCopy(index + 1, index);
                dgvFirmwareFiles.Rows[index].Selected = true;
                dgvFirmwareFiles.Rows.RemoveAt(index + 2);
                dgvFirmwareFiles.Rows[index + 1].Selected = true;
            }
        }

        /// <summary>
        /// Also fires when SetControlsEnabled ticks the box because both texts equal the defaults.
        /// Unchecking changes nothing.
        /// </summary>
        private void cbDefault_CheckedChanged(object sender, EventArgs e) {
            if (((CheckBox)sender).Checked) {
                tbLogin.Text = deviceNode.Login = defaultLogin;
                tbPassword.Text = deviceNode.Password = defaultPassword;
            }
        }

        /// <summary>
        /// Must run on the UI thread; workers call it through syncContext. The address list is
        /// enabled only when more than one address exists. Start needs a connected device, at least
        /// one file and non-blank credentials. Exit and the grid are locked only during an upload.
        /// The last line can fire cbDefault_CheckedChanged.
        /// </summary>
        private void SetControlsEnabled() {
            cbIPAddress.Enabled = cbIPAddress.Items.Count > 1 && !isFirmwareUpgradeInProgress;
            btAuthenticationCheck.Enabled = !isAuthenticationChecked;
            btFirmwareFileAdd.Enabled = !isFirmwareUpgradeInProgress && device != null && device.status == ConStatus.Connected;
            btFirmwareFileRemove.Enabled = btFirmwareFileAdd.Enabled && dgvFirmwareFiles.Rows.Count > 0;
            btStart.Enabled = !isFirmwareUpgradeInProgress && device != null && device.status == ConStatus.Connected && dgvFirmwareFiles.Rows.Count > 0
                && !string.IsNullOrWhiteSpace(tbLogin.Text) && !string.IsNullOrWhiteSpace(tbPassword.Text) && dgvFirmwareFiles.Rows.Count > 0;
            cbIpHold.Enabled = !isFirmwareUpgradeInProgress && isDefaultNetworkSettingsSupported.HasValue && isDefaultNetworkSettingsSupported.Value;
            btExit.Enabled = dgvFirmwareFiles.Enabled = !isUploadInProgress;

            if (isUploadInProgress) {
                btUp.Enabled = btDown.Enabled = false;
            } else {
                dgvFirmwareFiles_SelectionChanged(dgvFirmwareFiles, EventArgs.Empty);
            }

            cbDefault.Checked = tbLogin.Text == defaultLogin && tbPassword.Text == defaultPassword;
        }

        /// <summary>
        /// Every 500 ms, while tbLogin is enabled, lbCheck alternates between the normal and the
        /// alternative colour.
        /// </summary>
        private void tmCheckBlink_Tick(object sender, EventArgs e) {
            lbCheck.ForeColor = tbLogin.Enabled && lbCheck.ForeColor == lbCheckForeColor ?
                lbCheckAlternativeColor : lbCheckForeColor;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Write-only helper. Send updates the label on the UI thread, and DoEvents then pumps the
        /// calling thread's pending messages so the change can paint during long synchronous work.
        /// </summary>
        private string messageText {
            set {
                syncContext.Send(x => lblMessage.Text = value, null);
                Application.DoEvents();
            }
        }

        private string errorMessageText {
            set {
                syncContext.Send(x => lblErrorMessage.Text = value, null);
                Application.DoEvents();
            }
        }

        #endregion

        #region Fields

        private DeviceNode deviceNode;
        private CamsBackgroundSearch searcher;

        /// <summary>
        /// Start from the ConstantApp values; FillDefaultParamsValues overwrites them with the
        /// device's defaults when it can read them.
        /// </summary>
        public string defaultLogin = ConstantApp.DefaultLogin;
        public string defaultPassword = ConstantApp.DefaultPassword;

        private IAMCamera device;
        /// <summary>
        /// Null until a device reports it; cbIpHold is enabled only when the value is true.
        /// </summary>
        private bool? isDefaultNetworkSettingsSupported;
        private bool isDHCPOnAfterDefaultReset;
        /// <summary>
        /// Network settings captured before the upgrade and restored afterwards when cbIpHold is
        /// checked.
        /// </summary>
        private IAMNetworkOptions networkConfig;

        /// <summary>
        /// Cancelled in FormClosing; every worker wait uses its token.
        /// </summary>
        private CancellationTokenSource updateFirmwareWaitTokenSource = new CancellationTokenSource();
        private CancellationToken updateFirmwareWaitCancelToken;

        /// <summary>
        /// Set by device_FileUploadFinished and reset by UploadFirmware before each file.
        /// </summary>
        private ManualResetEventSlim fileUploadEvent = new ManualResetEventSlim(false); //#МБ.Примечание: Для того чтобы контроллировать завершение загрузки файлов в камеру.
        /// <summary>
        /// Set on Connected status or on an async error, and reset on any other status.
        /// </summary>
        private volatile ManualResetEventSlim deviceConnectEvent = new ManualResetEventSlim(false); //#МБ.Примечание: Для того чтобы контроллировать состояние соединения с камерой.

        private Color lbCheckForeColor;
        /// <summary>
        /// Alternative blink colour, also used when the credential fields are locked.
        /// </summary>
        private Color lbCheckAlternativeColor = SystemColors.Control;

        /// <summary>
        /// True after a credential check until the credentials or the address change; while true
        /// the check button is disabled.
        /// </summary>
        private bool isAuthenticationChecked;
        /// <summary>
        /// True only while UploadFirmware runs; it locks Exit, the grid and the move buttons.
        /// </summary>
        private bool isUploadInProgress;
        private bool isFirmwareUpgradeInProgress;
        /// <summary>
        /// Result of the last finished file upload, written by device_FileUploadFinished.
        /// </summary>
        private bool isUploadSuccess;

        private SynchronizationContext syncContext;

        /// <summary>
        /// Undefined until the first status event arrives.
        /// </summary>
        private ConStatus deviceConStatus = ConStatus.Undefined;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #endregion
    }
}
