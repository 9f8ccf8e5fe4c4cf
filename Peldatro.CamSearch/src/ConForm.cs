/*
 * A WinForms dialog that collects a login, a password, either an IP address or a URL, and HTTP and
 * data ports, connects to a device off the UI thread, shows the device's model, MAC address and
 * firmware, and lets the user pick channels before accepting. connectButton_Click creates a fresh
 * CancellationTokenSource and starts the BackgroundWorker. DoWork throttles attempts, validates
 * the input through its own reachability probes or CheckConnectionStringCallback, then creates the
 * device through CreateDeviceCallback or IPRangeSearcher and filters it through
 * DeviceAddingPolicy. RunWorkerCompleted runs on the UI thread, stores the result in Device and
 * fills in the description and channel list. Any edit clears the description and status text, so
 * OK is enabled only while the status label shows the success message for the current address and
 * Device is set. After OK, callers read ConectionString and DevicesByChannels.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.NVR;
using OEMResources;
using VideoSource;
using VisualComponents;

namespace Peldatro.CamSearch
{
    public class ConForm : Form
    {
        /// <summary>
        /// The most device-creation attempts allowed inside one 60-second window before
        /// dDoSPreventionMethod blocks the worker.
        /// </summary>
        private const int maxCountAttemptCreateDevicePerMinute = 5;
        /// <summary>
        /// Static, so the count and the window start are shared by every ConForm in the process; a
        /// newly opened dialog continues the window that an earlier one started.
        /// </summary>
        private static int countAttemptCreateDevicePerMinute;
        private static DateTime firstTimeAttemptCreateDevice;

        /// <summary>
        /// True while the form fills its own fields (Load, default settings), so the change
        /// handlers return at once instead of clearing the result and unticking the
        /// default-settings box.
        /// </summary>
        private bool initMode = false;
        /// <summary>
        /// Runs the connect sequence off the UI thread; it is started from a button click, so
        /// RunWorkerCompleted comes back on the UI thread.
        /// </summary>
        private System.ComponentModel.BackgroundWorker connectBackgroundWorker;
        /// <summary>
        /// Replaced on each connect click and passed to the check and create callbacks; it is
        /// cancelled by a second click on the connect button or by closing the form.
        /// </summary>
        private CancellationTokenSource connectTokenSource;

        private ToolTip toolTip;
        private NetworkTimeoutAggregator networkTimeouts;

        #region public members

        #region delegates and events
        /// <summary>
        /// A non-empty UserMessage.text is shown to the user; an empty text means carry on. With
        /// MessageBoxIcon.Question the user may pick OK to continue, and any other message stops
        /// the attempt.
        /// </summary>
        public delegate UserMessage CheckConnectionString(ConString conString, 
            CancellationTokenSource connectTokenSource  = null);
        /// <summary>
        /// Returns the created device, or null when none was created; DoWork treats null as an
        /// unsuccessful connection.
        /// </summary>
        public delegate IAMCamera CreateDevice(ConString conString, 
            CancellationTokenSource connectTokenSource = null);
        #endregion

        #region properties
        /// <summary>
        /// Object determines the delay between
        /// network operations (in milliseconds) for devices.
        /// </summary>
        public NetworkTimeoutAggregator NetworkTimeouts
        {
            get
            {
                return networkTimeouts;
            }
            set
            {
                // Rejected because checkAndCreateConnectionString reads the timeouts from this
                // object without a null check.
                if (value == null)
                {
                    throw new ArgumentNullException("NetworkTimeouts");
                }
                networkTimeouts = value;
            }
        }

        /// <summary>Параметры подключения к устройству</summary>
        public ConString ConectionString { get; set; }

        /// <summary>Устройство</summary>
        public IAMCamera Device { get; private set; }

        /// <summary>
        /// Builds one per-channel copy of Device for each ticked channel box, passing the 0-based
        /// channel number kept in the box's Tag. Returns an empty list when Device is null.
        /// Example: ticked boxes tagged 0, 2 and 3 give three copies, for channels 0, 2 and 3.
        /// </summary>
        public List<IAMCamera> DevicesByChannels
        {
            get
            {
                List<IAMCamera> devices = new List<IAMCamera>();
                if (Device != null)
                {
                    lock (this.channelListFLP.Controls)
                    {
                        foreach (var item in this.channelListFLP.Controls)
                        {
                            try
                            {
                                CheckBox channelCheckBox = item as CheckBox;
                                if (channelCheckBox != null && 
                                    channelCheckBox.CheckState == CheckState.Checked)
                                {
                                    devices.Add(Device.GetCopyForChannel(
                                        Convert.ToUInt32(channelCheckBox.Tag)));
                                }
                            }
                            catch { }
                        }
                    }
                    // Falls back to the single Device when no copy resulted: no channel boxes (one
                    // channel, or selection disabled), none ticked, or every copy failed.
                    if (devices.Count == 0)
                    {
                        devices.Add(Device); 
                    }
                }
                return devices;
            }
        }

        /// <summary>
        /// When false, updateChannelList keeps the channel group hidden, so DevicesByChannels
        /// returns only Device.
        /// </summary>
        public bool ChannelSelectionEnabled { get; set; }

        /// <summary>
        /// Null selects the built-in reachability probes in checkAndCreateConnectionString.
        /// </summary>
        public CheckConnectionString CheckConnectionStringCallback { get; set; }
        /// <summary>
        /// Null selects IPRangeSearcher.CreateDevice.
        /// </summary>
        public CreateDevice CreateDeviceCallback { get; set; }

        /// <summary>
        /// When set, a created device whose MarketingModel it refuses is disposed and reported as
        /// an unsuccessful connection.
        /// </summary>
        public IDeviceAddingPolicy DeviceAddingPolicy { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// Форма подключения к устройству с параметрами подключения по умолчанию
        /// </summary>
        public ConForm()
        {
            InitializeComponent();

            this.networkTimeouts = NetworkTimeoutAggregator.Default;
            this.ChannelSelectionEnabled = true;

            // Only TextChanged is wired here; the designer wires ValueChanged and KeyPress on the
            // same two boxes.
            this.httpPortNUD.TextChanged += controlNUD_TextChanged;
            this.dataPortNUD.TextChanged += controlNUD_TextChanged;

            this.connectBackgroundWorker = new System.ComponentModel.BackgroundWorker();
            this.connectBackgroundWorker.WorkerSupportsCancellation = true;
            this.connectBackgroundWorker.DoWork += connectBackgroundWorker_DoWork;
            this.connectBackgroundWorker.RunWorkerCompleted += connectBackgroundWorker_RunWorkerCompleted;
            // The button shows state one while idle and state two while a connection runs;
            // connectButton_Click and RunWorkerCompleted switch it.
            this.connectButton.Text = Messages.ConnectButtonStateOne;

            this.toolTip = new ToolTip();
            this.toolTip.IsBalloon = true;
            this.toolTip.SetToolTip(this.dataPortPanel, Messages.DataPortToolTip);
            this.toolTip.SetToolTip(this.dataPortLabel, Messages.DataPortToolTip);
            this.toolTip.SetToolTip(this.dataPortNUD, Messages.DataPortToolTip);

            this.Icon = OEMResources.Items.FormIcon;
        }

        /// <summary>Конструктор форма подключения к устройству с определенными параметрами подключения</summary>
        public ConForm(ConString conString)
            : this()
        {
            // The values are copied into the controls in ConForm_Load, not here.
            this.ConectionString = conString;
        }
        #endregion
        #endregion

        protected override void Dispose(bool disposing)
        {
            // Makes a second Dispose call a no-op.
            if (this.IsDisposed) { return; }

            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                    components = null;
                }
                if (this.connectBackgroundWorker != null)
                {
                    // With the handlers detached, a worker that finishes after disposal no longer
                    // runs RunWorkerCompleted on this form.
                    this.connectBackgroundWorker.DoWork -= connectBackgroundWorker_DoWork;
                    this.connectBackgroundWorker.RunWorkerCompleted -= connectBackgroundWorker_RunWorkerCompleted;
                }

                this.ConectionString = null;
                // The reference is only dropped; Device is not disposed here, so a device the
                // caller already took keeps working.
                this.Device = null;
            }
            base.Dispose(disposing);
        }

        #region private methods

        #region GUI methods
        /// <summary>
        /// Shows exactly one of the URL and IP panels; layout is suspended so the flow panel
        /// reflows once.
        /// </summary>
        private void setAddressControlsVisible(bool useURL)
        {
            this.connectionSettingsFLP.SuspendLayout();
            this.ipAddressPanel.Visible = !useURL;
            this.urlPanel.Visible = useURL;
            this.connectionSettingsFLP.ResumeLayout(true);
        }

        private void setControlsEnabled()
        {
            // "..." is the IP box's text when nothing is entered, which is how ConForm_Load leaves
            // an empty box.
            bool validAddress = useUrlCheckBox.Checked ? 
                !String.IsNullOrEmpty(urlTextBox.Text) :
                ipAddressTextBox.Text != "...";
            // Connect needs a login, a password, an address and an HTTP port above 0.
            // Non-short-circuit & evaluates every operand, which does no harm here.
            connectButton.Enabled = (!String.IsNullOrEmpty(loginTextBox.Text)) &
                                     !String.IsNullOrEmpty(passwordTextBox.Text) & 
                                     validAddress & 
                                     this.httpPortNUD.Value > 0;
            // OK also needs the exact success text for the current deviceAddress and a Device.
            // Example: after connecting to one IP, editing the IP clears the label in
            // control_Changed, so OK stays off until a new connection succeeds.
            okButton.Enabled = connectButton.Enabled &
                               ((this.сonnectMessageLabel.Text == String.Format(Messages.ConnectToDevicePerformed, deviceAddress)) &
                                (this.Device != null));
        }

        /// <summary>
        /// Called without an argument by every change handler to clear the shown result. Called
        /// with a device after a successful connect.
        /// </summary>
        private void setDescriptionDevice(IAMCamera value = null)
        {
            if (value != null)
            {
                this.modelTextBox.Text = value.MarketingModel;
                // The MAC address is formatted with "-" between its parts.
                this.macAddressTextBox.Text = MACAddress.MacAddressToString(value.MacAddress, "-");
                this.firmwareVersionTextBox.Text = value.FirmwareVersion != null ? 
                    value.FirmwareVersion.String : String.Empty;
            }
            else
            {
                this.modelTextBox.Text = String.Empty;
                this.macAddressTextBox.Text = String.Empty;
                this.firmwareVersionTextBox.Text = String.Empty;
            }

            updateChannelList(value);
        }

        /// <summary>
        /// Rebuilds the channel boxes from scratch. NVRs list the SequenceNumber of each connected
        /// channel, other devices list 0 to ChannelNum−1, and the group stays visible only for more
        /// than one channel.
        /// </summary>
        private void updateChannelList(IAMCamera value = null)
        {
            this.channelListGroupBox.Visible = value != null && ChannelSelectionEnabled;
            // Resets the master box before the old channel boxes are removed, so a new device
            // always starts with every channel ticked.
            this.allChannelCheckBox.CheckState = CheckState.Checked;
            lock (this.channelListFLP.Controls) { this.channelListFLP.Controls.Clear(); }
            // Returning here guarantees that value is non-null in the branches below.
            if (!this.channelListGroupBox.Visible) { return; }
            List<int> channels = new List<int>();
            try
            {
                if (value is IAMNVR)
                {
                    try
                    {
                        foreach (var cs in ((IAMNVR)value).ConnectedChannels)
                        {
                            channels.Add(cs.SequenceNumber);
                        }
                    }
                    catch { }
                }
                else
                {
                    for (int i = 0; i < value.ChannelNum; i++)
                    {
                        channels.Add(i);
                    }
                }
            }
            finally
            {
                // Runs even if enumeration throws, so visibility reflects whatever was collected;
                // an exception from the non-NVR branch still propagates afterwards.
                this.channelListGroupBox.Visible = channels.Count > 1;
            }
            // More than 6 channels give 3 columns, 4 to 6 give 2, and fewer give 1. Example: 8
            // channels give 3 columns, each (allChannelCheckBox.Width − 30) / 3 wide.
            int countColumn = channels.Count > 6 ? 3 : (channels.Count > 3 ? 2 : 1);
            for (int i = 0; i < channels.Count; i++)
            {
                // The displayed text is 1-based while Tag keeps the 0-based number for
                // GetCopyForChannel. Example: SequenceNumber 2 is shown as "3".
                CheckBox channelCheckBox = new CheckBox()
                {
                    AutoSize = false,
                    Checked = true,
                    Name = String.Format("channel{0}CheckBox", i),
                    UseVisualStyleBackColor = true,
                    Size = new Size((this.allChannelCheckBox.Width - 30) / countColumn, 
                        this.allChannelCheckBox.Height),
                    TextAlign = ContentAlignment.MiddleCenter,
                    Text = (channels[i] + 1).ToString(),
                    Tag = channels[i]
                };
                // Each box updates the master box's state when toggled.
                channelCheckBox.CheckedChanged += channelNCheckBox_CheckedChanged;
                lock (this.channelListFLP.Controls)
                {
                    this.channelListFLP.Controls.Add(channelCheckBox);
                }
            }
        }

        /// <summary>The address the status messages name: the URL or the IP address entered.</summary>
        private string deviceAddress => useUrlCheckBox.Checked ? urlTextBox.Text : ipAddressTextBox.Text;

        /// <summary>
        /// Builds a ConString from the current controls. A data port of 0 means "use the HTTP
        /// port". Example: HTTP 80 and data 0 give port 80, while data 8000 gives port 8000. Any
        /// exception during building yields null.
        /// </summary>
        private ConString createConnectionString()
        {
            ConString conString;
            try
            {
                conString = ConStringFactory.FromIpOrUrl(
                    useUrlCheckBox.Checked ? urlTextBox.Text : ipAddressTextBox.Text);
                conString.login = loginTextBox.Text;
                conString.password = passwordTextBox.Text;
                conString.HttpPort = Convert.ToUInt16(httpPortNUD.Value);
                conString.port = dataPortNUD.Value == 0 ?
                    Convert.ToUInt16(httpPortNUD.Value) : Convert.ToUInt16(dataPortNUD.Value);
            }
            catch
            {
                conString = null;
            }
            return conString;
        }

        /// <summary>
        /// Probes the host, then the HTTP port and (if non-zero) the data port over TCP, collecting
        /// the names of the items that failed. With no failures it returns
        /// createConnectionString(). It runs on the worker thread, so the warning box goes through
        /// Invoke. It returns null on cancellation or when the user stops.
        /// </summary>
        private ConString checkAndCreateConnectionString(
            CancellationTokenSource disposeTokenSource = null)
        {
            DialogResult dr;
            string message;
            MessageBoxButtons mbox;

            bool accessibleIP = false;
            bool accessiblePort = false;
            string errDescription = string.Empty;
            string hostIPOrName = string.Empty;

            // URL input uses the global timeout; IP input replaces it below with a per-IP value.
            var globalHostAccessibleTimeout = this.networkTimeouts.GlobalHostAccessibleTimeout;
            if (this.useUrlCheckBox.Checked)
            {
                try
                {
                    accessibleIP = ConString.IsHostAccessible(urlTextBox.Text,
                        globalHostAccessibleTimeout);
                    hostIPOrName = urlTextBox.Text;
                }
                catch
                {
                    accessibleIP = false;
                }
                finally
                {
                    if (!accessibleIP) { errDescription += Messages.Url + ", "; }
                }
            }
            else
            {
                try
                {
                    // Text that does not parse as an IP throws, and the catch counts that as an
                    // unreachable address.
                    IPAddress ip = IPAddress.Parse(ipAddressTextBox.Text);
                    globalHostAccessibleTimeout = 
                        this.networkTimeouts.GetHostAccessibleTimeoutByIP(ipAddressTextBox.Text);
                    accessibleIP = ConString.IsHostAccessible(ipAddressTextBox.Text,
                        globalHostAccessibleTimeout);
                    hostIPOrName = ipAddressTextBox.Text;
                }
                catch
                {
                    accessibleIP = false;
                }
                finally
                {
                    if (!accessibleIP) { errDescription += Messages.IP + ", "; }
                }
            }
            // Ports are probed only when the host answered, so an unreachable host reports only
            // the address item.
            if (accessibleIP)
            {
                if (disposeTokenSource == null || !disposeTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        UInt16 httpPort = Convert.ToUInt16(httpPortNUD.Value);
                        accessiblePort = ConString.IsHostAndPortAccessible(hostIPOrName, httpPort,
                        globalHostAccessibleTimeout, AddressFamily.InterNetwork,
                        SocketType.Stream, ProtocolType.Tcp);
                    }
                    catch
                    {
                        accessiblePort = false;
                    }
                    finally
                    {
                        // The data-port probe below reuses accessiblePort, but an HTTP failure has
                        // already been recorded in errDescription.
                        if (!accessiblePort) { errDescription += Messages.HttpPort + ", "; }
                    }
                    if (dataPortNUD.Value > 0)
                    {
                        try
                        {
                            UInt16 dataPort = Convert.ToUInt16(dataPortNUD.Value);
                            accessiblePort = ConString.IsHostAndPortAccessible(hostIPOrName, dataPort,
                                globalHostAccessibleTimeout, AddressFamily.InterNetwork,
                                SocketType.Stream, ProtocolType.Tcp);
                        }
                        catch
                        {
                            accessiblePort = false;
                        }
                        finally
                        {
                            if (!accessiblePort) { errDescription += Messages.DataPort + ", "; }
                        }
                    }
                }
            }
            // Checked after the probes, so a cancel during a long probe still ends the method
            // without a message box.
            if (disposeTokenSource != null && disposeTokenSource.IsCancellationRequested) 
            { return null; }

            if (errDescription != String.Empty)
            {
                dr = System.Windows.Forms.DialogResult.Cancel;
                mbox = MessageBoxButtons.OK;
                // Strips the trailing ", ". Example: "IP, " becomes "IP", and "HTTP port, data
                // port, " loses only its final separator.
                errDescription = errDescription.Remove(errDescription.Length - 2);
                message = String.Format(Messages.EnteredIncorrectlyParams, errDescription);
                // Only an unreachable address offers OK/Cancel. When only ports failed, the box
                // has just OK and the method always returns null.
                if (!accessibleIP)
                {
                    mbox = MessageBoxButtons.OKCancel;
                    message = message + " " + Messages.QuestionContinueChecking;
                }
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() =>
                    {
                        dr = MessageBox.Show(this, message, Messages.Warning,
                            mbox, MessageBoxIcon.Warning);
                    }));
                }
                else
                {
                    dr = MessageBox.Show(this, message, Messages.Warning,
                        mbox, MessageBoxIcon.Warning);
                }
                // Continues to build the connection string only when the user chose OK on an
                // OK/Cancel prompt.
                if (dr != DialogResult.OK || mbox == MessageBoxButtons.OK) { return null; }
            }

            return createConnectionString();
        }

        /// <summary>
        /// This method was added to prevent DDoS attacks and 
        /// detect device as BlackList after several attempts 
        /// to connect to the device in short period of time.
        /// </summary>
        private void dDoSPreventionMethod()
        {
            if (countAttemptCreateDevicePerMinute >= maxCountAttemptCreateDevicePerMinute)
            {
                int currentTimeout = Convert.ToInt32(60000 - 
                    (DateTime.Now - firstTimeAttemptCreateDevice).TotalMilliseconds);
                // When the window has already passed, the remainder is zero or negative and no
                // sleep happens; the count is still reset.
                if (currentTimeout > 0) { Thread.Sleep(currentTimeout); }
                countAttemptCreateDevicePerMinute = 0;
            }
            if (countAttemptCreateDevicePerMinute == 0)
            {
                firstTimeAttemptCreateDevice = DateTime.Now;
            }
            countAttemptCreateDevicePerMinute++;
        }
        #endregion

        #region connectBackgroundWorker
        private void connectBackgroundWorker_DoWork(object sender,
            System.ComponentModel.DoWorkEventArgs e)
        {
            // The worker thread otherwise keeps the default culture, so these lines make the
            // Messages texts and formatting follow the application culture.
            Thread.CurrentThread.CurrentCulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            Thread.CurrentThread.CurrentUICulture = ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            // Without a window handle the UI update is skipped, but the connect sequence still
            // runs.
            if (this.IsHandleCreated)
            {
                this.BeginInvoke(new Action(() => 
                {
                    connectionSettingsFLP.Enabled = false;
                    descriptionFLP.Enabled = false;
                    this.Cursor = Cursors.WaitCursor;
                    сonnectMessageLabel.Text = String.Format(Messages.ConnectToDeviceTrying, deviceAddress);
                    сonnectMessageLabel.ForeColor = Color.Blue;
                    // Pumps pending messages so the disabled panels and the status text paint
                    // before the long work starts.
                    Application.DoEvents();
                }));
            }

            {
                // The throttle runs before the cancellation check, so even a cancelled attempt is
                // counted and may sleep.
                dDoSPreventionMethod();
                if (connectTokenSource == null || !connectTokenSource.IsCancellationRequested)
                {
                    if (CheckConnectionStringCallback == null)
                    {
                        // Built-in path: probes the host and ports, then builds the connection
                        // string.
                        ConectionString = checkAndCreateConnectionString(connectTokenSource);
                    }
                    else
                    {
                        DialogResult dr;
                        MessageBoxButtons mbox;

                        // Callback path: the string is built without probes and handed to the
                        // callback, which may receive null if building failed.
                        ConectionString = createConnectionString();
                        UserMessage message = CheckConnectionStringCallback(ConectionString, connectTokenSource);
                        if (message.text != String.Empty)
                        {
                            dr = DialogResult.Cancel;
                            mbox = MessageBoxButtons.OK;
                            if (message.messageView == MessageBoxIcon.Question)
                            {
                                mbox = MessageBoxButtons.OKCancel;
                            }
                            // Without a handle no box is shown and dr stays Cancel, so any
                            // non-empty message ends the attempt.
                            if (this.IsHandleCreated)
                            {
                                this.Invoke(new Action(() => 
                                {
                                    dr = MessageBox.Show(this, message.text, Messages.Warning,
                                    mbox, MessageBoxIcon.Warning);                                  
                                }));
                            }
                            // The same rule as in checkAndCreateConnectionString: only OK on a
                            // Question (OK/Cancel) prompt continues.
                            if (dr != DialogResult.OK || mbox == MessageBoxButtons.OK) { ConectionString = null; }
                        }
                    }
                    if (ConectionString != null)
                    {
                        // ConectionString is assigned on the worker thread, so after a rejected
                        // attempt the public property reads null.
                        var createdDevice = (CreateDeviceCallback == null) ?
                            IPRangeSearcher.CreateDevice(ConectionString, connectTokenSource) :
                            CreateDeviceCallback.Invoke(ConectionString, connectTokenSource);
                        try
                        {
                            // If CanAdd or Dispose throws, the exception is swallowed. When CanAdd
                            // throws, the device is kept and becomes the result.
                            if (createdDevice != null &&
                                DeviceAddingPolicy != null &&
                                !DeviceAddingPolicy.CanAdd(createdDevice.MarketingModel))
                            {
                                createdDevice.Dispose();
                                createdDevice = null;
                            }
                        }
                        catch { }
                        e.Result = createdDevice;
                    }
                }
            }
            var worker = sender as System.ComponentModel.BackgroundWorker;
            // A cancel requested during the work marks the result as cancelled. Reading Result on
            // a cancelled run throws in RunWorkerCompleted, so a created device is disposed here
            // instead.
            e.Cancel = worker.CancellationPending;
            if (e.Cancel && e.Result is IAMCamera) { ((IAMCamera)e.Result).Dispose(); }
        }

        /// <summary>
        /// Re-enables the input and returns the button to its idle text, then handles one of three
        /// outcomes: cancelled, failed with an exception, or completed with or without a device.
        /// </summary>
        private void connectBackgroundWorker_RunWorkerCompleted(Object sender,
            RunWorkerCompletedEventArgs e)
        {
            this.connectionSettingsFLP.Enabled = true;
            this.descriptionFLP.Enabled = true;
            this.connectButton.Text = Messages.ConnectButtonStateOne;
            this.connectButton.Enabled = true;
            this.Cursor = Cursors.Default;
            if (e.Cancelled)
            {
                сonnectMessageLabel.Text = Messages.ConnectToDeviceCanceled;
                сonnectMessageLabel.ForeColor = Color.Red;
            }
            else if (e.Error != null)
            {
                сonnectMessageLabel.Text = String.Format(Messages.ConnectToDeviceFailed, deviceAddress);
                сonnectMessageLabel.ForeColor = Color.Red;
                // Exceptions thrown inside DoWork arrive here as e.Error and are published through
                // the ExceptionManager.
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(e.Error);
            }
            else // Finished without error
            {
                // The previous device is disposed before it is replaced, unless the worker
                // returned the same object. A failed attempt leaves Device null.
                if (Device != null && !ReferenceEquals(Device, e.Result)) { Device.Dispose(); }
                Device = (IAMCamera)e.Result;
                try
                {
                    if (Device != null)
                    {
                        сonnectMessageLabel.Text = String.Format(Messages.ConnectToDevicePerformed, deviceAddress);
                        сonnectMessageLabel.ForeColor = System.Drawing.Color.Blue;

                        setDescriptionDevice(Device);
                        // Called after the label holds the success text, so OK becomes enabled.
                        setControlsEnabled();
                    }
                    else
                    {
                        сonnectMessageLabel.Text = String.Format(Messages.ConnectToDeviceUnsuccessful, deviceAddress);
                        сonnectMessageLabel.ForeColor = System.Drawing.Color.Red;
                    }
                }
                catch (Exception ex)
                {
                    сonnectMessageLabel.Text = String.Format(Messages.ConnectToDeviceUnsuccessful, deviceAddress);
                    сonnectMessageLabel.ForeColor = System.Drawing.Color.Red;
                    Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(ex);
                }
            }
        }
        #endregion
        #endregion

        #region event handlers
        /// <summary>
        /// Copies ConectionString into the controls under initMode so the change handlers don't
        /// clear anything. Without one, it fills empty fields, "..." for the IP, and HTTP port 80.
        /// </summary>
        private void ConForm_Load(object sender, EventArgs e)
        {
            this.initMode = true;
            if (ConectionString != null)
            {
                loginTextBox.Text = ConectionString.login;
                passwordTextBox.Text = ConectionString.password;
                useUrlCheckBox.Checked = (ConectionString is UrlConString);
                if (useUrlCheckBox.Checked)
                {
                    // In URL mode the ip value is still copied into the hidden IP box.
                    ipAddressTextBox.Text = ConectionString.ip;
                    urlTextBox.Text = ((UrlConString)ConectionString).Url;
                }
                else
                {
                    urlTextBox.Text = String.Empty;
                    ipAddressTextBox.Text = ConectionString.ip;
                }
                dataPortNUD.Value = (decimal)ConectionString.port;
                httpPortNUD.Value = ConectionString.HttpPort;
                setControlsEnabled();
            }
            else
            {
                loginTextBox.Text = String.Empty;
                passwordTextBox.Text = String.Empty;
                useUrlCheckBox.Checked = false;
                urlTextBox.Text = String.Empty;
                ipAddressTextBox.Text = "...";
                dataPortNUD.Value = 0;
                httpPortNUD.Value = 80;
                connectButton.Enabled = false;
                okButton.Enabled = false;
            }
            setAddressControlsVisible(useUrlCheckBox.Checked);
            // Focus starts on the login box.
            this.loginTextBox.Select();
            this.initMode = false;
        }

        /// <summary>
        /// Signals both cancellation paths. The worker may still be running after the form closes;
        /// any device it then creates is disposed in DoWork because CancellationPending is set.
        /// </summary>
        private void ConForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.connectBackgroundWorker.CancelAsync();
            if (this.connectTokenSource != null) { this.connectTokenSource.Cancel(); }
        }

        /// <summary>
        /// Switching between URL and IP invalidates the shown result and unticks the
        /// default-settings box.
        /// </summary>
        private void useUrlCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (initMode) { return; }
            setAddressControlsVisible(useUrlCheckBox.Checked);
            setDescriptionDevice();
            сonnectMessageLabel.Text = String.Empty;
            setControlsEnabled();
            this.defaultSettingsCheckBox.Checked = false;
        }

        /// <summary>
        /// Acts only when the box is ticked; unticking changes nothing. initMode keeps the
        /// assignments below from firing control_Changed, which would untick the box again.
        /// </summary>
        private void defaultSettingsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (!defaultSettingsCheckBox.Checked) { return; }
            initMode = true;
            loginTextBox.Text = "admin";
            passwordTextBox.Text = "admin";
            useUrlCheckBox.Checked = false;
            urlTextBox.Text = String.Empty;
            ipAddressTextBox.Text = "0.0.0.0";
            dataPortNUD.Value = 0;
            httpPortNUD.Value = 80;
            connectButton.Enabled = false;
            okButton.Enabled = false;
            setAddressControlsVisible(useUrlCheckBox.Checked);
            setDescriptionDevice();
            сonnectMessageLabel.Text = String.Empty;
            // The status label was just cleared, so this can enable Connect but never OK.
            setControlsEnabled();
            initMode = false;
        }

        /// <summary>
        /// Any edit invalidates the shown device. Device itself is not cleared here, but OK stays
        /// off because the status label no longer matches.
        /// </summary>
        private void control_Changed(object sender, EventArgs e)
        {
            if (initMode) { return; }
            setDescriptionDevice();
            сonnectMessageLabel.Text = String.Empty;
            setControlsEnabled();
            this.defaultSettingsCheckBox.Checked = false;
        }

        /// <summary>
        /// Typed digits do not raise ValueChanged until the value is committed, so key presses
        /// invalidate the result here as well. The port boxes' Value is not read here: reading it
        /// commits the text typed so far, without the pending key.
        /// </summary>
        private void controlNUD_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (initMode) { return; }
            setDescriptionDevice();
            сonnectMessageLabel.Text = String.Empty;
            // Sets OK directly because setControlsEnabled is not called here; Connect keeps its
            // previous state.
            okButton.Enabled = false;
            this.defaultSettingsCheckBox.Checked = false;
        }

        /// <summary>
        /// An emptied numeric box is refilled with its Minimum so it never shows a blank value; the
        /// refill is selected, so the digits typed next replace it.
        /// </summary>
        private void controlNUD_TextChanged(object sender, EventArgs e)
        {
            if (initMode) { return; }
            // Wired in the constructor for the two port boxes only, so sender is always a
            // NumericUpDown.
            NumericUpDown nud = sender as NumericUpDown;
            if (nud.Text == String.Empty)
            {
                nud.Text = nud.Minimum.ToString();
                nud.Select(0, nud.Text.Length);
            }
        }

        /// <summary>
        /// Copies the master state to every channel box. Indeterminate copies nothing, so a mixed
        /// selection is never overwritten by that state.
        /// </summary>
        private void allChannelCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (this.initMode) { return; }
            CheckBox allChannelCheckBox = sender as CheckBox;
            if (allChannelCheckBox == null) { return; }
            // Tag true tells channelNCheckBox_CheckedChanged to skip recomputing the master box
            // while it is being propagated.
            this.channelListFLP.Tag = true;
            lock (this.channelListFLP.Controls)
            {
                foreach (var item in this.channelListFLP.Controls)
                {
                    CheckBox channelCheckBox = item as CheckBox;
                    if (channelCheckBox != null && 
                        allChannelCheckBox.CheckState != CheckState.Indeterminate)
                    {
                        channelCheckBox.Checked = allChannelCheckBox.Checked;
                    }
                }
            }
            // Restores per-channel recomputation once every box has been set.
            this.channelListFLP.Tag = false;
        }

        /// <summary>
        /// Recomputes the master box: all ticked gives Checked, none gives Unchecked, and a mix
        /// gives Indeterminate. Example: four channels with one unticked give Indeterminate.
        /// </summary>
        private void channelNCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if(this.initMode) { return; }
            if (!(sender is CheckBox) || (this.channelListFLP.Tag is bool && 
                (bool)this.channelListFLP.Tag)) { return; }
            bool anyChecked = false;
            bool anyNotChecked = false;
            lock (this.channelListFLP.Controls)
            {
                foreach (var item in this.channelListFLP.Controls)
                {
                    CheckBox itemAsCheckBox = item as CheckBox;
                    if (itemAsCheckBox != null)
                    {
                        if (itemAsCheckBox.Checked) { anyChecked = true; }
                        else { anyNotChecked = true; }
                    }
                    // Once both kinds are seen the answer is Indeterminate, so the scan stops.
                    if (anyChecked & anyNotChecked) { break; }
                }
            }
            CheckState state = CheckState.Indeterminate;
            if (anyChecked && !anyNotChecked) { state = CheckState.Checked; }
            else if (!anyChecked && anyNotChecked) { state = CheckState.Unchecked; }
            // Any master handler this raises changes nothing: it skips Indeterminate, and for
            // Checked or Unchecked every box already matches.
            allChannelCheckBox.CheckState = state;
        }

        /// <summary>
        /// Toggles between starting and cancelling. A cancel disables the button until
        /// RunWorkerCompleted re-enables it, so a new start can't overlap the still-busy worker.
        /// </summary>
        private void connectButton_Click(object sender, EventArgs e)
        {
            if (!this.connectBackgroundWorker.IsBusy)
            {
                this.connectButton.Text = Messages.ConnectButtonStateTwo;
                this.connectTokenSource = new CancellationTokenSource();
                this.connectBackgroundWorker.RunWorkerAsync();
            }
            else
            {
                this.connectBackgroundWorker.CancelAsync();
                this.connectTokenSource.Cancel();
                this.connectButton.Text = Messages.ConnectButtonStateOne;
                this.connectButton.Enabled = false;
            }
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Checked is false only in the Unchecked state (Indeterminate counts as checked), so
            // OK is refused just when no channel is ticked. With a single channel the box stays
            // Checked from updateChannelList.
            if (!allChannelCheckBox.Checked)
            {
                MessageBox.Show(this, Messages.NoChannelSelected, 
                    Messages.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
            {
                this.DialogResult = DialogResult.OK;
            }
        }
        #endregion

        #region Windows Form Designer generated code
        /// <summary>
        /// Disposed and set to null in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label ipAddressLabel;
        private System.Windows.Forms.Label dataPortLabel;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.TextBox passwordTextBox;
        private System.Windows.Forms.TextBox loginTextBox;
        private System.Windows.Forms.Label passwordLabel;
        private System.Windows.Forms.Label loginLabel;
        private VisualComponents.IPTextBox ipAddressTextBox;
        private System.Windows.Forms.GroupBox connectionSettingsGroupBox;
        private System.Windows.Forms.CheckBox useUrlCheckBox;
        private System.Windows.Forms.Label urlLabel;
        private System.Windows.Forms.TextBox urlTextBox;
        private System.Windows.Forms.Label httpPortLabel;
        private System.Windows.Forms.NumericUpDown dataPortNUD;
        private System.Windows.Forms.NumericUpDown httpPortNUD;
        private System.Windows.Forms.Label modelLabel;
        private System.Windows.Forms.Label macAddressLabel;
        private System.Windows.Forms.GroupBox descriptionGroupBox;
        private System.Windows.Forms.FlowLayoutPanel descriptionFLP;
        private System.Windows.Forms.Label firmwareVersionLabel;
        private System.Windows.Forms.Panel macAddressPanel;
        private System.Windows.Forms.TextBox macAddressTextBox;
        private System.Windows.Forms.Panel modelPanel;
        private System.Windows.Forms.TextBox modelTextBox;
        private System.Windows.Forms.Panel firmwareVersionPanel;
        private System.Windows.Forms.TextBox firmwareVersionTextBox;
        private System.Windows.Forms.FlowLayoutPanel connectionSettingsFLP;
        private System.Windows.Forms.Panel urlPanel;
        private System.Windows.Forms.Panel ipAddressPanel;
        private System.Windows.Forms.Panel httpPortPanel;
        private System.Windows.Forms.Panel dataPortPanel;
        private System.Windows.Forms.Button connectButton;
        private System.Windows.Forms.Label сonnectMessageLabel;
        private System.Windows.Forms.Panel loginPanel;
        private System.Windows.Forms.Panel passwordPanel;
        private System.Windows.Forms.CheckBox defaultSettingsCheckBox;
        private System.Windows.Forms.GroupBox channelListGroupBox;
        private System.Windows.Forms.FlowLayoutPanel channelListFLP;
        private System.Windows.Forms.CheckBox allChannelCheckBox;

        /// <summary>
        /// Designer layout: texts, sizes and positions come from the form's resources. Port boxes
        /// are capped at 65535 and wired to control_Changed and controlNUD_KeyPress, and the text
        /// inputs to control_Changed. Enter presses OK (only while it is enabled), Escape closes
        /// with Cancel, and the dialog stays on top.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConForm));
            this.okButton = new System.Windows.Forms.Button();
            this.ipAddressLabel = new System.Windows.Forms.Label();
            this.dataPortLabel = new System.Windows.Forms.Label();
            this.cancelButton = new System.Windows.Forms.Button();
            this.dataPortNUD = new System.Windows.Forms.NumericUpDown();
            this.httpPortNUD = new System.Windows.Forms.NumericUpDown();
            this.httpPortLabel = new System.Windows.Forms.Label();
            this.ipAddressTextBox = new VisualComponents.IPTextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.urlLabel = new System.Windows.Forms.Label();
            this.useUrlCheckBox = new System.Windows.Forms.CheckBox();
            this.passwordTextBox = new System.Windows.Forms.TextBox();
            this.loginTextBox = new System.Windows.Forms.TextBox();
            this.passwordLabel = new System.Windows.Forms.Label();
            this.loginLabel = new System.Windows.Forms.Label();
            this.connectionSettingsGroupBox = new System.Windows.Forms.GroupBox();
            this.connectionSettingsFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.loginPanel = new System.Windows.Forms.Panel();
            this.passwordPanel = new System.Windows.Forms.Panel();
            this.defaultSettingsCheckBox = new System.Windows.Forms.CheckBox();
            this.urlPanel = new System.Windows.Forms.Panel();
            this.ipAddressPanel = new System.Windows.Forms.Panel();
            this.httpPortPanel = new System.Windows.Forms.Panel();
            this.dataPortPanel = new System.Windows.Forms.Panel();
            this.modelLabel = new System.Windows.Forms.Label();
            this.macAddressLabel = new System.Windows.Forms.Label();
            this.descriptionGroupBox = new System.Windows.Forms.GroupBox();
            this.descriptionFLP = new System.Windows.Forms.FlowLayoutPanel();
            this.modelPanel = new System.Windows.Forms.Panel();
            this.modelTextBox = new System.Windows.Forms.TextBox();
            this.macAddressPanel = new System.Windows.Forms.Panel();
            this.macAddressTextBox = new System.Windows.Forms.TextBox();
            this.firmwareVersionPanel = new System.Windows.Forms.Panel();
            this.firmwareVersionTextBox = new System.Windows.Forms.TextBox();
            this.firmwareVersionLabel = new System.Windows.Forms.Label();
            this.connectButton = new System.Windows.Forms.Button();
            this.сonnectMessageLabel = new System.Windows.Forms.Label();
            this.channelListGroupBox = new System.Windows.Forms.GroupBox();
            this.allChannelCheckBox = new System.Windows.Forms.CheckBox();
            this.channelListFLP = new System.Windows.Forms.FlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.dataPortNUD)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.httpPortNUD)).BeginInit();
            this.connectionSettingsGroupBox.SuspendLayout();
            this.connectionSettingsFLP.SuspendLayout();
            this.loginPanel.SuspendLayout();
            this.passwordPanel.SuspendLayout();
            this.urlPanel.SuspendLayout();
            this.ipAddressPanel.SuspendLayout();
            this.httpPortPanel.SuspendLayout();
            this.dataPortPanel.SuspendLayout();
            this.descriptionGroupBox.SuspendLayout();
            this.descriptionFLP.SuspendLayout();
            this.modelPanel.SuspendLayout();
            this.macAddressPanel.SuspendLayout();
            this.firmwareVersionPanel.SuspendLayout();
            this.channelListGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // ipAddressLabel
            // 
            resources.ApplyResources(this.ipAddressLabel, "ipAddressLabel");
            this.ipAddressLabel.Name = "ipAddressLabel";
            // 
            // dataPortLabel
            // 
            resources.ApplyResources(this.dataPortLabel, "dataPortLabel");
            this.dataPortLabel.Name = "dataPortLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // dataPortNUD
            // 
            resources.ApplyResources(this.dataPortNUD, "dataPortNUD");
            this.dataPortNUD.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.dataPortNUD.Name = "dataPortNUD";
            this.dataPortNUD.ValueChanged += new System.EventHandler(this.control_Changed);
            this.dataPortNUD.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.controlNUD_KeyPress);
            // 
            // httpPortNUD
            // 
            resources.ApplyResources(this.httpPortNUD, "httpPortNUD");
            this.httpPortNUD.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.httpPortNUD.Name = "httpPortNUD";
            this.httpPortNUD.ValueChanged += new System.EventHandler(this.control_Changed);
            this.httpPortNUD.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.controlNUD_KeyPress);
            // 
            // httpPortLabel
            // 
            resources.ApplyResources(this.httpPortLabel, "httpPortLabel");
            this.httpPortLabel.Name = "httpPortLabel";
            // 
            // ipAddressTextBox
            // 
            resources.ApplyResources(this.ipAddressTextBox, "ipAddressTextBox");
            this.ipAddressTextBox.Maximum = "255.255.255.255";
            this.ipAddressTextBox.Minimum = "0.0.0.0";
            this.ipAddressTextBox.Name = "ipAddressTextBox";
            this.ipAddressTextBox.TextChanged += new System.EventHandler(this.control_Changed);
            // 
            // urlTextBox
            // 
            resources.ApplyResources(this.urlTextBox, "urlTextBox");
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.TextChanged += new System.EventHandler(this.control_Changed);
            // 
            // urlLabel
            // 
            resources.ApplyResources(this.urlLabel, "urlLabel");
            this.urlLabel.Name = "urlLabel";
            // 
            // useUrlCheckBox
            // 
            resources.ApplyResources(this.useUrlCheckBox, "useUrlCheckBox");
            this.useUrlCheckBox.Name = "useUrlCheckBox";
            this.useUrlCheckBox.UseVisualStyleBackColor = true;
            this.useUrlCheckBox.CheckedChanged += new System.EventHandler(this.useUrlCheckBox_CheckedChanged);
            // 
            // passwordTextBox
            // 
            resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
            this.passwordTextBox.Name = "passwordTextBox";
            this.passwordTextBox.TextChanged += new System.EventHandler(this.control_Changed);
            // 
            // loginTextBox
            // 
            resources.ApplyResources(this.loginTextBox, "loginTextBox");
            this.loginTextBox.Name = "loginTextBox";
            this.loginTextBox.TextChanged += new System.EventHandler(this.control_Changed);
            // 
            // passwordLabel
            // 
            resources.ApplyResources(this.passwordLabel, "passwordLabel");
            this.passwordLabel.Name = "passwordLabel";
            // 
            // loginLabel
            // 
            resources.ApplyResources(this.loginLabel, "loginLabel");
            this.loginLabel.Name = "loginLabel";
            // 
            // connectionSettingsGroupBox
            // 
            resources.ApplyResources(this.connectionSettingsGroupBox, "connectionSettingsGroupBox");
            this.connectionSettingsGroupBox.Controls.Add(this.connectionSettingsFLP);
            this.connectionSettingsGroupBox.Name = "connectionSettingsGroupBox";
            this.connectionSettingsGroupBox.TabStop = false;
            // 
            // connectionSettingsFLP
            // 
            resources.ApplyResources(this.connectionSettingsFLP, "connectionSettingsFLP");
            this.connectionSettingsFLP.Controls.Add(this.loginPanel);
            this.connectionSettingsFLP.Controls.Add(this.passwordPanel);
            this.connectionSettingsFLP.Controls.Add(this.defaultSettingsCheckBox);
            this.connectionSettingsFLP.Controls.Add(this.useUrlCheckBox);
            this.connectionSettingsFLP.Controls.Add(this.urlPanel);
            this.connectionSettingsFLP.Controls.Add(this.ipAddressPanel);
            this.connectionSettingsFLP.Controls.Add(this.httpPortPanel);
            this.connectionSettingsFLP.Controls.Add(this.dataPortPanel);
            this.connectionSettingsFLP.Name = "connectionSettingsFLP";
            // 
            // loginPanel
            // 
            resources.ApplyResources(this.loginPanel, "loginPanel");
            this.loginPanel.Controls.Add(this.loginLabel);
            this.loginPanel.Controls.Add(this.loginTextBox);
            this.loginPanel.Name = "loginPanel";
            // 
            // passwordPanel
            // 
            resources.ApplyResources(this.passwordPanel, "passwordPanel");
            this.passwordPanel.Controls.Add(this.passwordLabel);
            this.passwordPanel.Controls.Add(this.passwordTextBox);
            this.passwordPanel.Name = "passwordPanel";
            // 
            // defaultSettingsCheckBox
            // 
            resources.ApplyResources(this.defaultSettingsCheckBox, "defaultSettingsCheckBox");
            this.defaultSettingsCheckBox.Name = "defaultSettingsCheckBox";
            this.defaultSettingsCheckBox.UseVisualStyleBackColor = true;
            this.defaultSettingsCheckBox.CheckedChanged += new System.EventHandler(this.defaultSettingsCheckBox_CheckedChanged);
            // 
            // urlPanel
            // 
            resources.ApplyResources(this.urlPanel, "urlPanel");
            this.urlPanel.Controls.Add(this.urlTextBox);
            this.urlPanel.Controls.Add(this.urlLabel);
            this.urlPanel.Name = "urlPanel";
            // 
            // ipAddressPanel
            // 
            resources.ApplyResources(this.ipAddressPanel, "ipAddressPanel");
            this.ipAddressPanel.Controls.Add(this.ipAddressLabel);
            this.ipAddressPanel.Controls.Add(this.ipAddressTextBox);
            this.ipAddressPanel.Name = "ipAddressPanel";
            // 
            // httpPortPanel
            // 
            resources.ApplyResources(this.httpPortPanel, "httpPortPanel");
            this.httpPortPanel.Controls.Add(this.httpPortLabel);
            this.httpPortPanel.Controls.Add(this.httpPortNUD);
            this.httpPortPanel.Name = "httpPortPanel";
            // 
            // dataPortPanel
            // 
            resources.ApplyResources(this.dataPortPanel, "dataPortPanel");
            this.dataPortPanel.Controls.Add(this.dataPortNUD);
            this.dataPortPanel.Controls.Add(this.dataPortLabel);
            this.dataPortPanel.Name = "dataPortPanel";
            // 
            // modelLabel
            // 
            resources.ApplyResources(this.modelLabel, "modelLabel");
            this.modelLabel.Name = "modelLabel";
            // 
            // macAddressLabel
            // 
            resources.ApplyResources(this.macAddressLabel, "macAddressLabel");
            this.macAddressLabel.Name = "macAddressLabel";
            // 
            // descriptionGroupBox
            // 
            resources.ApplyResources(this.descriptionGroupBox, "descriptionGroupBox");
            this.descriptionGroupBox.Controls.Add(this.descriptionFLP);
            this.descriptionGroupBox.Name = "descriptionGroupBox";
            this.descriptionGroupBox.TabStop = false;
            // 
            // descriptionFLP
            // 
            resources.ApplyResources(this.descriptionFLP, "descriptionFLP");
            this.descriptionFLP.Controls.Add(this.modelPanel);
            this.descriptionFLP.Controls.Add(this.macAddressPanel);
            this.descriptionFLP.Controls.Add(this.firmwareVersionPanel);
            this.descriptionFLP.Name = "descriptionFLP";
            // 
            // modelPanel
            // 
            resources.ApplyResources(this.modelPanel, "modelPanel");
            this.modelPanel.Controls.Add(this.modelTextBox);
            this.modelPanel.Controls.Add(this.modelLabel);
            this.modelPanel.Name = "modelPanel";
            // 
            // modelTextBox
            // 
            resources.ApplyResources(this.modelTextBox, "modelTextBox");
            this.modelTextBox.Name = "modelTextBox";
            this.modelTextBox.ReadOnly = true;
            this.modelTextBox.TabStop = false;
            // 
            // macAddressPanel
            // 
            resources.ApplyResources(this.macAddressPanel, "macAddressPanel");
            this.macAddressPanel.Controls.Add(this.macAddressTextBox);
            this.macAddressPanel.Controls.Add(this.macAddressLabel);
            this.macAddressPanel.Name = "macAddressPanel";
            // 
            // macAddressTextBox
            // 
            resources.ApplyResources(this.macAddressTextBox, "macAddressTextBox");
            this.macAddressTextBox.Name = "macAddressTextBox";
            this.macAddressTextBox.ReadOnly = true;
            this.macAddressTextBox.TabStop = false;
            // 
            // firmwareVersionPanel
            // 
            resources.ApplyResources(this.firmwareVersionPanel, "firmwareVersionPanel");
            this.firmwareVersionPanel.Controls.Add(this.firmwareVersionTextBox);
            this.firmwareVersionPanel.Controls.Add(this.firmwareVersionLabel);
            this.firmwareVersionPanel.Name = "firmwareVersionPanel";
            // 
            // firmwareVersionTextBox
            // 
            resources.ApplyResources(this.firmwareVersionTextBox, "firmwareVersionTextBox");
            this.firmwareVersionTextBox.Name = "firmwareVersionTextBox";
            this.firmwareVersionTextBox.ReadOnly = true;
            this.firmwareVersionTextBox.TabStop = false;
            // 
            // firmwareVersionLabel
            // 
            resources.ApplyResources(this.firmwareVersionLabel, "firmwareVersionLabel");
            this.firmwareVersionLabel.Name = "firmwareVersionLabel";
            // 
            // connectButton
            // 
            resources.ApplyResources(this.connectButton, "connectButton");
            this.connectButton.Name = "connectButton";
            this.connectButton.UseVisualStyleBackColor = true;
            this.connectButton.Click += new System.EventHandler(this.connectButton_Click);
            // 
            // сonnectMessageLabel
            // 
            resources.ApplyResources(this.сonnectMessageLabel, "сonnectMessageLabel");
            this.сonnectMessageLabel.BackColor = System.Drawing.SystemColors.ControlLight;
            this.сonnectMessageLabel.Name = "сonnectMessageLabel";
            // 
            // channelListGroupBox
            // 
            resources.ApplyResources(this.channelListGroupBox, "channelListGroupBox");
            this.channelListGroupBox.Controls.Add(this.allChannelCheckBox);
            this.channelListGroupBox.Controls.Add(this.channelListFLP);
            this.channelListGroupBox.Name = "channelListGroupBox";
            this.channelListGroupBox.TabStop = false;
            // 
            // allChannelCheckBox
            // 
            resources.ApplyResources(this.allChannelCheckBox, "allChannelCheckBox");
            this.allChannelCheckBox.Checked = true;
            this.allChannelCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.allChannelCheckBox.Name = "allChannelCheckBox";
            this.allChannelCheckBox.UseVisualStyleBackColor = true;
            this.allChannelCheckBox.CheckedChanged += new System.EventHandler(this.allChannelCheckBox_CheckedChanged);
            // 
            // channelListFLP
            // 
            resources.ApplyResources(this.channelListFLP, "channelListFLP");
            this.channelListFLP.Name = "channelListFLP";
            // 
            // ConForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.channelListGroupBox);
            this.Controls.Add(this.сonnectMessageLabel);
            this.Controls.Add(this.connectButton);
            this.Controls.Add(this.descriptionGroupBox);
            this.Controls.Add(this.connectionSettingsGroupBox);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConForm";
            this.TopMost = true;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.ConForm_FormClosed);
            this.Load += new System.EventHandler(this.ConForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataPortNUD)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.httpPortNUD)).EndInit();
            this.connectionSettingsGroupBox.ResumeLayout(false);
            this.connectionSettingsGroupBox.PerformLayout();
            this.connectionSettingsFLP.ResumeLayout(false);
            this.connectionSettingsFLP.PerformLayout();
            this.loginPanel.ResumeLayout(false);
            this.loginPanel.PerformLayout();
            this.passwordPanel.ResumeLayout(false);
            this.passwordPanel.PerformLayout();
            this.urlPanel.ResumeLayout(false);
            this.urlPanel.PerformLayout();
            this.ipAddressPanel.ResumeLayout(false);
            this.ipAddressPanel.PerformLayout();
            this.httpPortPanel.ResumeLayout(false);
            this.httpPortPanel.PerformLayout();
            this.dataPortPanel.ResumeLayout(false);
            this.dataPortPanel.PerformLayout();
            this.descriptionGroupBox.ResumeLayout(false);
            this.descriptionGroupBox.PerformLayout();
            this.descriptionFLP.ResumeLayout(false);
            this.descriptionFLP.PerformLayout();
            this.modelPanel.ResumeLayout(false);
            this.modelPanel.PerformLayout();
            this.macAddressPanel.ResumeLayout(false);
            this.macAddressPanel.PerformLayout();
            this.firmwareVersionPanel.ResumeLayout(false);
            this.firmwareVersionPanel.PerformLayout();
            this.channelListGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
